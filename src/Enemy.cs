/*
 * Enemy that reacts to gestures on its child button. The gesture that matches behavior either
 * pushes it along the drag or, for a tap, sends it away from the submarine. The wrong gesture also
 * sends it away, but logs an analytics event and spawns a damage cloud. Touching the submarine
 * spawns a cloud too. Every reaction is ignored while the component is disabled.
 */
using UnityEngine;

using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Tracking;

public class Enemy : MonoBehaviour
{
	public enum Behavior {
		OnTap,
		OnDrag
	}

	public Behavior behavior;
    public float speed = 10;

    public EnemyGeneratedCloud generatedCloud;

    private Vector3 downOrigin;
    private AbstractButton button;

	void Awake()
	{
		button = this.GetComponentInChildren<AbstractButton>();
		button.Clicked += OnButtonClicked;
        button.InputDown += OnButtonDown;
		button.DragStart += OnDragStart;

		transform.localRotation = Quaternion.Euler (0,0,Random.Range(0, 360));
	}

    void OnButtonDown(AbstractButton sender, Vector2 position)
    {
        // The press point is stored only for drag enemies, because only OnDragStart's drag branch
        // reads it.
        if (enabled && behavior == Behavior.OnDrag)
        {
			downOrigin = ScreenToWorldPoint(position); 
        }
    }

    void OnButtonClicked(AbstractButton sender, Vector2 position)
    {
        if (enabled)
        {
            FlyAwayFromSubmarine(position);

            // A tap on an OnTap enemy only pushes it away. Any other behavior also counts as a
            // wrong gesture.
            if (behavior != Behavior.OnTap)
            {
                GoogleAnalytics.SendEvent("game_event", "enemy_wrong_behavior", behavior.ToString());
                PopCloud();
            }
        }
	}

	void OnDragStart(AbstractButton sender, Vector2 position)
	{
        if (enabled)
        {
            if (behavior == Behavior.OnDrag)
            {
                Vector3 endPos = ScreenToWorldPoint(position);
                LookAt(endPos, -90, 0, 0);

                // Subtracting the press point turns the drag-start point into a drag vector. For
                // example, a press at (1,1) and a drag at (3,2) push along (2,1).
                endPos.x -= downOrigin.x;
                endPos.y -= downOrigin.y;

                ApplyForce(endPos);
            }
            else
            {
                FlyAwayFromSubmarine(position);

                GoogleAnalytics.SendEvent("game_event", "enemy_wrong_behavior", behavior.ToString());
                PopCloud();
            }

			// Reset the button to allow other dragging controls of the enemy
			button.Reset();
        }
	}

    /// <summary>
    /// Pushes the enemy away from the submarine, or from the touched point when there is no
    /// submarine, along its position minus that source.
    /// </summary>
    void FlyAwayFromSubmarine(Vector2 position)
    {
		Vector3 from;
		SubmarineController submarine = GameObject.FindObjectOfType<SubmarineController>();
        if (submarine != null)
        {
        	from = submarine.transform.position;
        }
        else
        {
        	from = ScreenToWorldPoint(position); 
		}
		LookAt(from);

        ApplyForce(this.transform.position - from);
    }

	Vector3 ScreenToWorldPoint(Vector2 position)
	{
		Vector3 worldPos = Camera.main.ScreenToWorldPoint (position);
		// Copying the enemy's z keeps the look target in the enemy's plane.
		worldPos.z = this.transform.position.z;

		return worldPos;
	}

    void LookAt(Vector3 worldPos, float xAngle = -90, float yAngle = 180, float zAngle = 0)
    {
		this.transform.LookAt (worldPos, Vector3.forward);
        // The fixed rotation after LookAt orients the sprite. The drag case passes y 0 instead of
        // the default 180.
        this.transform.Rotate(xAngle, yAngle, zAngle);
    }

    void ApplyForce(Vector3 pos)
    {
		// Only the direction of pos counts, because it is normalized. Every push therefore has
		// magnitude speed.
		this.rigidbody2D.AddForce(pos.normalized * speed);
    }

    void PopCloud()
    {
		Instantiate(generatedCloud.gameObject, transform.position, Quaternion.identity);
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.GetComponent<SubmarineController>() != null)
		{
			GoogleAnalytics.SendEvent("game_event", "enemy_collided", behavior.ToString());
            PopCloud();
		}
    }
}
