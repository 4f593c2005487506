/*
 * Reports its name to the GameManager when a non-trigger collider with a submarine controller
 * enters, then fires any BasicActivator on the same object. With destroyOnTrigger it fades out
 * over half a second and destroys itself, and triggerAtAnimationEnd decides whether the activator
 * fires before or after the fade. Otherwise it fires at once, and triggerOnce disables the
 * collider.
 */
using UnityEngine;

using Holoville.HOTween;
using MiteRa.CommonTools.Controllers.Activators;
using MiteRa.CommonTools.Tracking;

[RequireComponent(typeof(CircleCollider2D))]
public class CheckPoint : Revealable {
	private GameManager gameManager;

	public bool triggerAtAnimationEnd = false;
	public bool triggerOnce = true;
	public bool destroyOnTrigger = true;

	protected override void Awake () {
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
		base.Awake ();
	}

	public override void SetActive (bool active) {
		base.SetActive (active);
		collider2D.enabled = active;
		renderer.enabled = active;
	}
	
	void OnTriggerEnter2D (Collider2D collider) {
		if (!collider.isTrigger) {
			SubmarineController submarine = collider.GetComponent<SubmarineController>();
			if (submarine != null) {
				gameManager.PushCheckPoint(name, 2f);
				if (destroyOnTrigger) {
					if (!triggerAtAnimationEnd) {
						TriggerActivatorIfAvailable();
					}
					// Disabling the collider first stops a second entry during the fade from
					// pushing the checkpoint again.
					collider2D.enabled = false;
					
					TweenParms animationParameters = new TweenParms ();
					animationParameters.Prop("color", new Color(1f, 1f, 1f, 0f));
					animationParameters.OnComplete(p_callbackData => {
						// parms[1] is triggerAtAnimationEnd and parms[0] is the object to destroy,
						// as packed below.
						if ((bool) ((object[]) p_callbackData.parms) [1]) {
							TriggerActivatorIfAvailable();
						}
						Destroy ((GameObject) ((object[]) p_callbackData.parms) [0]);
					}, new object[] {gameObject, triggerAtAnimationEnd});
					HOTween.To (GetComponent<SpriteRenderer> (), .5f, animationParameters);
				}
				else {
					TriggerActivatorIfAvailable();
					if (triggerOnce) {
						collider2D.enabled = false;
					}
				}
			
				GoogleAnalytics.SendEvent ("game_event", "checkpoint_reached", name);
			}
		}
	}
	
	private void TriggerActivatorIfAvailable () {
		BasicActivator ba = GetComponent<BasicActivator>();
		if (ba) {
			ba.Active = true;
		}
	}
}
