/*
 * Pooled explosion whose sound plays on the parent object. Allocate restarts the sound and resets
 * conservation to 1. Setting sourceIsMine to true pushes the player submarine with a force scaled
 * by conservation, so conservation must be set first.
 */
using UnityEngine;

using MiteRa.CommonTools.Pools;

public class Explosion : MonoBehaviour, IObjectPoolable
{
    public float conservation = 0;

    private bool _sourceIsMine;
	private AudioSource audioSource;

    void Awake()
    {
		audioSource = transform.parent.GetComponent<AudioSource> ();
        SoundManager.AddFxSource(audioSource, "default");
    }

	public void Allocate()
	{
		audioSource.time = 0f;
		audioSource.Play ();

		conservation = 1;
		sourceIsMine = false;
	}

	public void Deallocate()
	{
		audioSource.Stop ();
	}

	public bool sourceIsMine { 
		get {
			return _sourceIsMine;
		}
		set {
			this._sourceIsMine = value;
			if (this._sourceIsMine) {
				SubmarineController submarine = GameObject.FindObjectOfType<SubmarineController>();
				if (submarine != null) {
					Vector3 distance = (submarine.transform.position - transform.position);
					Vector2 direction = distance.normalized;
					// For example, conservation 0.5 gives 225 along the unit direction from the
					// explosion to the submarine, and conservation 0 gives no push.
					float multiplier = 450f * conservation;

					submarine.rigidbody2D.AddForce(direction * multiplier);
				}
			}
		}
	}

    void KillExplosion()
    {
		GameObjectPool.GetInstance ("Explosion").Deallocate (transform.parent.gameObject);
    }
}
