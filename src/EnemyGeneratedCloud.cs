/*
 * Damage cloud that starts at a random rotation. It tweens Phase to 1 with ease-in over duration
 * seconds, then destroys its GameObject. If it is destroyed earlier, the tween is killed.
 */
using UnityEngine;
using Holoville.HOTween;

public class EnemyGeneratedCloud : DamageGenerator
{
    public float duration = 10f;

    Tweener tweener;

    protected override void Awake()
    {
        base.Awake();

		transform.localRotation = Quaternion.Euler (0,0,Random.Range(0, 360));

		TweenParms parms = new TweenParms();
        parms.OnComplete( ( TweenEvent data ) => {
            Object.Destroy( (data.parms[0] as GameObject) ); 
        }, this.gameObject );
        parms.Prop("Phase", 1);
        parms.Ease(EaseType.EaseInCirc);
        tweener = HOTween.To(this, duration, parms);
    }

    void OnDestroy()
    {
        if (tweener != null)
            tweener.Kill();
    }

    /// <summary>
    /// Phase is the inverse of the material's _Opacity. For example, Phase 0.25 sets opacity 0.75,
    /// so reaching 1 makes the cloud fully transparent.
    /// </summary>
    public float Phase {
        get {
            return 1f - renderer.material.GetFloat("_Opacity");
        }
        set {
            renderer.material.SetFloat("_Opacity", 1f - value);
        }
    }
}
