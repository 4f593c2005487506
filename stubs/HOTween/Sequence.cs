// Part of the small working replacement of Holoville.HOTween (stubs/HOTween), written from its
// callers and HOTween's documented behaviour, not from its source: a timeline of tweens and
// callbacks. It waits, paused, until Play() is called.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween {
	public class Sequence : ABSTweenComponent {
		class Item {
			internal float time;
			internal ABSTweenComponent component;
			internal TweenDelegate.TweenCallback callback;
			internal TweenDelegate.TweenCallbackWParms callbackWParms;
			internal object[] parms;
			internal bool fired;
		}

		readonly List<Item> items = new List<Item>();
		float duration;

		public Sequence() : this(null) {
		}

		public Sequence(SequenceParms parms) {
			if (parms != null) {
				parms.ApplyTo(this);
			}
			loops = 1;
			paused = true;
		}

		internal override float Duration {
			get { return duration; }
		}

		// The component stops running on its own: from now on the sequence drives it, and a To
		// tween takes its start values when the sequence first reaches it.
		public float Insert(float time, IHOTweenComponent twMember) {
			ABSTweenComponent component = twMember as ABSTweenComponent;
			if (component == null || component.killed) {
				return duration;
			}
			HOTween.Unregister(component);
			component.owner = this;
			double length = component.FullDuration;
			if (double.IsInfinity(length)) {
				length = component.Duration;
			}
			return Add(new Item { time = time, component = component }, time + (float)length);
		}

		public float InsertCallback(float time, TweenDelegate.TweenCallback callback) {
			return Add(new Item { time = time, callback = callback }, time);
		}

		public float InsertCallback(float time, TweenDelegate.TweenCallbackWParms callback, params object[] callbackParms) {
			return Add(new Item { time = time, callbackWParms = callback, parms = callbackParms }, time);
		}

		float Add(Item item, float end) {
			items.Add(item);
			duration = Math.Max(duration, end);
			return duration;
		}

		internal override void Apply(float loopTime) {
			int move = moves;
			for (int i = 0; i < items.Count; i++) {
				Item item = items[i];
				double local = loopTime - item.time;
				ABSTweenComponent c = item.component;
				if (c == null) {
					if (local < 0) {
						item.fired = false;
					} else if (!item.fired) {
						item.fired = true;
						HOTween.Call(item.callback, item.callbackWParms, item.parms);
					}
				} else if (local < 0) {
					// Going back before a component that has run puts it back to its start.
					if (c.applied && (c.elapsed > 0 || c.completedLoops > 0)) {
						c.GoTo(0);
					}
				} else if (!c.complete || local < c.FullDuration) {
					c.GoTo(local);
				}
				if (killed || move != moves) {
					return;
				}
			}
		}

		internal override void OnKilled() {
			foreach (Item item in items) {
				if (item.component != null) {
					item.component.Kill();
				}
			}
		}
	}
}
