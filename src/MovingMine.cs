using UnityEngine;
using MiteRa.CommonTools.Pools;

public class MovingMine : Mine
{
	// Trigger zone that starts the timer when the submarine enters it
	public CircleCollider2D detectionZone;
	// Maximum indirect damage count
	public int maxIndirectDamageCount = 0;
	// Timer value in seconds
	public float explosionDelay = 0;
	
	#region Members
	private GameObject timerCounter;
	
	// Used by timer
	private float timerStart = 0;
	#endregion // Members
	
	#region Overrides
	/// <summary>
	/// Uses the inspector value instead of the base damage count.
	/// </summary>
	public override int IndirectDamageCount
	{
		get
		{
			return maxIndirectDamageCount;
		}
	}

	protected void Update()
	{
		if (timerCounter != null)
		{
			// Clamped at 0 and rounded up, so with a 3 second delay and 0.2 elapsed it shows 3.
			float time = Mathf.Max(explosionDelay - (Time.time - timerStart), 0);
			
			timerCounter.guiText.text = Mathf.CeilToInt(time).ToString();
			Vector3 position = Camera.main.WorldToViewportPoint(transform.position);
			// The counter uses viewport coordinates, so the mine's screen position is tracked
			// every frame.
			position.z = 0; // This is a 2D GUI
			timerCounter.transform.position = position;
		}
	}

	protected void OnDestroy()
	{
		if (timerCounter != null)
		{
			GameObjectPool.GetInstance("MineCounter").Deallocate(timerCounter);
			timerCounter = null;
		}
	}
	#endregion // Overrides

	#region Messages
	protected void OnTriggerEnter2D(Collider2D other)
	{
		if(other.GetComponent<SubmarineController>() != null)
		{
			StartTimer();
			// The detection zone is disabled so the timer starts only once.
			detectionZone.enabled = false;
		}
	}
	#endregion // Messages
	
	#region Methods
	private void StartTimer()
	{
		timerStart = Time.time;

		Vector3 position = Camera.main.WorldToViewportPoint(transform.position);
		position.z = 0; // This is a 2D GUI
		timerCounter = GameObjectPool.GetInstance("MineCounter").Allocate(position, Quaternion.identity);
		timerCounter.guiText.color = Color.red;

		// The mine detonates after the delay without needing contact.
		Invoke("DetonateWithoutDirectContact", explosionDelay);
	}
	#endregion // Methods
}
