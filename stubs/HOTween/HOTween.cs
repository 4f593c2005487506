// Part of the small working replacement of Holoville.HOTween (stubs/HOTween), written from its
// callers and HOTween's documented behaviour, not from its source: HOTween.To/From and the hidden
// DontDestroyOnLoad behaviour that updates every running tween and sequence.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween {
	public static class HOTween {
		static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
		static HOTweenDriver driver;

		// Starts at once: the tween is registered and plays from its first update.
		public static Tweener To(object target, float duration, TweenParms parms) {
			return Start(new Tweener(target, duration, parms, false));
		}

		public static Tweener To(object target, float duration, string propName, object endValue) {
			return To(target, duration, new TweenParms().Prop(propName, endValue));
		}

		// Sets the target to the given values at once and tweens back to the values it had.
		public static Tweener From(object target, float duration, TweenParms parms) {
			return Start(new Tweener(target, duration, parms, true));
		}

		static Tweener Start(Tweener tweener) {
			Register(tweener);
			return tweener;
		}

		internal static void Register(ABSTweenComponent component) {
			// The engine's tests destroy every object between tests: a destroyed driver is
			// replaced and the tweens it drove are dropped.
			if (driver == null) {
				GameObject go = new GameObject("HOTween");
				driver = go.AddComponent<HOTweenDriver>();
				UnityEngine.Object.DontDestroyOnLoad(go);
				running.Clear();
			}
			if (!running.Contains(component)) {
				running.Add(component);
			}
		}

		internal static void Unregister(ABSTweenComponent component) {
			running.Remove(component);
		}

		internal static void Step(HOTweenDriver from, bool fixedStep) {
			if (from != driver || running.Count == 0) {
				return;
			}
			// Callbacks may create or kill tweens meanwhile, so a copy is walked.
			ABSTweenComponent[] copy = running.ToArray();
			foreach (ABSTweenComponent c in copy) {
				if (c.owner != null || fixedStep != (c.updateType == UpdateType.FixedUpdate)) {
					continue;
				}
				float dt;
				if (fixedStep) {
					dt = Time.fixedDeltaTime;
				} else if (c.updateType == UpdateType.TimeScaleIndependentUpdate) {
					dt = Time.unscaledDeltaTime;
				} else {
					dt = Time.deltaTime;
				}
				try {
					c.Update(dt);
				} catch (Exception e) {
					// As in Unity, an error in a tween or its callback is logged and play goes on.
					Debug.LogError(e.ToString());
				}
			}
		}

		internal static void Call(TweenDelegate.TweenCallback callback, TweenDelegate.TweenCallbackWParms callbackWParms, object[] parms) {
			if (callback != null) {
				callback();
			}
			if (callbackWParms != null) {
				callbackWParms(new TweenEvent(parms ?? new object[0]));
			}
		}
	}

	// The hidden behaviour on the "HOTween" object, kept across level loads.
	internal class HOTweenDriver : MonoBehaviour {
		void Update() {
			HOTween.Step(this, false);
		}

		void FixedUpdate() {
			HOTween.Step(this, true);
		}
	}
}
