// Part of the small working replacement of Holoville.HOTween (stubs/HOTween), written from its
// callers and HOTween's documented behaviour, not from its source: the enums, delegates and the
// fluent TweenParms and SequenceParms.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween {
	/// <summary>
	/// Only eleven ease types are defined in this stub, while HOTween's own EaseType also has the
	/// in-out variants and the quart, quint, expo and elastic families, among others.
	/// </summary>
	public enum EaseType {
		Linear,
		EaseInSine,
		EaseOutSine,
		EaseInQuad,
		EaseOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCubic,
		EaseInCirc,
		EaseOutBack,
		EaseOutBounce
	}

	// Update runs on scaled time, FixedUpdate on fixed steps, TimeScaleIndependentUpdate on
	// unscaled time, so it keeps running while Time.timeScale is 0.
	public enum UpdateType {
		/// <summary>
		/// HOTween's own UpdateType also has LateUpdate, which this stub leaves out.
		/// </summary>
		Update,
		FixedUpdate,
		TimeScaleIndependentUpdate
	}

	public class TweenDelegate {
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent data);
	}

	public class TweenEvent {
		internal TweenEvent(object[] parms) {
			this.parms = parms;
		}

		public object[] parms { get; private set; }
	}

	public interface IHOTweenComponent {
	}

	public class TweenParms : ABSTweenComponentParms {
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.EaseOutQuad;

		public TweenParms Prop(string propName, object endValue) {
			props.Add(new KeyValuePair<string, object>(propName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType) {
			this.easeType = easeType;
			return this;
		}

		// -1 loops forever, each loop starting over from the start values.
		public TweenParms Loops(int loops) {
			this.loops = loops;
			return this;
		}

		public TweenParms AutoKill(bool active) {
			autoKill = active;
			return this;
		}

		public TweenParms UpdateType(UpdateType updateType) {
			this.updateType = updateType;
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback function) {
			onUpdate = function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback function) {
			onComplete = function;
			onCompleteWParms = null;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms) {
			onCompleteWParms = function;
			onCompleteParms = funcParms;
			onComplete = null;
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms {
		public SequenceParms UpdateType(UpdateType updateType) {
			this.updateType = updateType;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback function) {
			onComplete = function;
			onCompleteWParms = null;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms) {
			onCompleteWParms = function;
			onCompleteParms = funcParms;
			onComplete = null;
			return this;
		}
	}
}

namespace Holoville.HOTween.Core {
	public abstract class ABSTweenComponentParms {
		internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal bool autoKill = true;
		internal int loops = 1;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		internal ABSTweenComponentParms() {
		}

		internal void ApplyTo(ABSTweenComponent c) {
			c.updateType = updateType;
			c.autoKill = autoKill;
			c.loops = loops;
			c.onUpdate = onUpdate;
			c.onComplete = onComplete;
			c.onCompleteWParms = onCompleteWParms;
			c.onCompleteParms = onCompleteParms;
		}
	}
}
