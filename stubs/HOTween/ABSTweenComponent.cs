// Part of the small working replacement of Holoville.HOTween (stubs/HOTween), written from its
// callers and HOTween's documented behaviour, not from its source: the base of Tweener and
// Sequence, with their time keeping, loops, callbacks and controls.
using System;

namespace Holoville.HOTween.Core {
	public abstract class ABSTweenComponent : IHOTweenComponent {
		internal UpdateType updateType = UpdateType.Update;
		internal bool autoKill = true;
		internal int loops = 1;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;
		// The sequence that took this component over, if any: it then drives it alone.
		internal Sequence owner;
		internal bool killed;
		internal bool paused;
		internal bool complete;
		internal bool applied;
		internal float elapsed;
		internal int completedLoops;
		// Counts the moves, so that a move started from a callback makes the one around it stop.
		internal int moves;

		public bool isPaused {
			get { return paused; }
		}

		public bool isComplete {
			get { return complete; }
		}

		// Elapsed time of the current loop.
		public float position {
			get { return elapsed; }
		}

		internal abstract float Duration { get; }

		internal double FullDuration {
			get { return loops < 0 ? double.PositiveInfinity : (double)Duration * Math.Max(loops, 1); }
		}

		internal virtual bool TargetGone {
			get { return false; }
		}

		// Sets what the component shows at the given time of its current loop.
		internal abstract void Apply(float loopTime);

		internal virtual void OnKilled() {
		}

		public void Play() {
			if (killed) {
				return;
			}
			paused = false;
			Resume();
		}

		public void Pause() {
			paused = true;
		}

		// Stops for good, without completing.
		public void Kill() {
			if (killed) {
				return;
			}
			killed = true;
			HOTween.Unregister(this);
			OnKilled();
		}

		public void Restart() {
			if (killed) {
				return;
			}
			paused = false;
			GoTo(0);
			Resume();
		}

		// Jumps to the end and fires OnComplete; a tween that loops forever has no end.
		public void Complete() {
			if (killed || complete || loops < 0) {
				return;
			}
			GoTo(FullDuration);
		}

		public void GoToAndPlay(float time) {
			if (killed) {
				return;
			}
			paused = false;
			GoTo(time);
			Resume();
		}

		void Resume() {
			if (owner == null && !killed && !complete) {
				HOTween.Register(this);
			}
		}

		internal void Update(float dt) {
			if (!killed && TargetGone) {
				// Also drops a kept, completed tween whose target is gone.
				Kill();
			}
			if (killed || paused || complete) {
				return;
			}
			GoTo(completedLoops * (double)Duration + elapsed + dt);
		}

		// Moves to the given time counted from the start of the first loop.
		internal void GoTo(double time) {
			if (killed) {
				return;
			}
			if (TargetGone) {
				Kill();
				return;
			}
			float duration = Duration;
			bool ends = time >= FullDuration || duration <= 0;
			if (ends) {
				completedLoops = loops < 0 ? 0 : Math.Max(loops, 1) - 1;
				elapsed = Math.Max(duration, 0);
			} else {
				if (time < 0) {
					time = 0;
				}
				completedLoops = (int)Math.Floor(time / duration);
				elapsed = Math.Min(Math.Max((float)(time - completedLoops * (double)duration), 0), duration);
			}
			int move = ++moves;
			applied = true;
			Apply(elapsed);
			if (killed || move != moves) {
				return;
			}
			HOTween.Call(onUpdate, null, null);
			if (killed || move != moves) {
				return;
			}
			if (!ends) {
				complete = false;
				return;
			}
			if (complete) {
				return;
			}
			complete = true;
			if (autoKill && owner == null) {
				Kill();
			}
			HOTween.Call(onComplete, onCompleteWParms, onCompleteParms);
		}
	}
}
