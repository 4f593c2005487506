/*
 * An Activable that clears a fog-of-war circle around itself the first time it is activated, or on
 * Awake when revealed starts true.
 */
using MiteRa.CommonTools.Controllers.Activators;
using UnityEngine;

public class Revealable : Activable
{
    public bool revealed = true;
    public float revealMultiplier = 4;

    public delegate void RevelationHandler(object sender);
    public event RevelationHandler OnRevealed;

    protected virtual void Awake()
    {
        if(revealed) Reveal();
    }

    public override void SetActive(bool active)
    {
        // Only a first activation reveals; deactivation and later activations do nothing.
        if (!revealed && active)
        {
            Reveal();
        }
    }

    protected virtual float Radius
    {
        get
        {
            var circleCollider = GetComponent<CircleCollider2D>();
            // Objects without a CircleCollider2D report radius 0.
            return (circleCollider != null) ? circleCollider.radius : 0;
        }
    }

    void Reveal()
    {
        revealed = true;
        // With a zero multiplier, neither the fog call nor OnRevealed happens; otherwise a radius
        // of 16 and a multiplier of 4 clear a circle of 64.
        if (!Mathf.Approximately(revealMultiplier, 0))
        {
            var fogOfWarManager = FindObjectOfType<FogOfWarManager>();
            if(fogOfWarManager != null)
            {
                fogOfWarManager.RevealCircleArea(transform.position, Radius*revealMultiplier);
            }
            if (OnRevealed != null) OnRevealed(this);
        }
    }
}
