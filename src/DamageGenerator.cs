/*
 * Damage source that reports hits to a GameManager shared by every instance. A detonation that
 * does not touch the player spawns a pooled explosion and pushes damage that scales with the
 * player's distance inside the deflagration zone. The zone collider is disabled on Awake and
 * serves only to hold a radius.
 */
using UnityEngine;

using MiteRa.CommonTools.Pools;

public class DamageGenerator : MonoBehaviour
{
    /// <summary>
    /// Static, so the first instance to wake looks up the GameManager once and every later instance
    /// reuses it.
    /// </summary>
    private static GameManager gameManager = null;
	public CircleCollider2D deflagrationZone;
	public bool generatingDust = false;

	public int DirectDamageCount { get { return damageCount; } }
    public int damageCount = 5;
    /// <summary>
    /// Subclasses can override this. By default, indirect hits deal the same count as direct ones.
    /// </summary>
    public virtual int IndirectDamageCount { get { return DirectDamageCount; } }


    protected virtual void Awake()
	{
        if (gameManager == null)
        {
            gameManager = GameObject.FindObjectOfType<GameManager>();
        }
		if (deflagrationZone != null)
			deflagrationZone.enabled = false;
	}

	public virtual void DetonateWithoutDirectContact()
	{
		float r = 0;
		if (deflagrationZone != null)
			r = deflagrationZone.radius;

		SubmarineController playerSubmarine = GameObject.FindObjectOfType<SubmarineController>();
		float playerDistance = ((Vector2)(playerSubmarine.transform.position - transform.position)).magnitude;
		float propagation = 0f;
		// A zone radius of zero, or a player outside it, gives propagation 0 and so no damage. For
		// example, r 2 at distance 0.5 gives 0.75, and 5 × 0.75 = 3.75 rounds up to 4.
		if (!Mathf.Approximately (r, 0f) && playerDistance <= r)
			propagation = (1f - (playerDistance / r));

		GameObject explosion = GameObjectPool.GetInstance ("Explosion").Allocate (
			transform.position,
			Quaternion.identity);

		Explosion explosionComponent = explosion.GetComponentInChildren<Explosion> ();
		explosionComponent.conservation = propagation;
		explosionComponent.sourceIsMine = true;

        PushDamages(Mathf.CeilToInt(IndirectDamageCount * propagation), false);
    }

    protected void PushDamages(int count, bool force = false)
    {
        gameManager.PushDamages(this, count, force);
    }
}
