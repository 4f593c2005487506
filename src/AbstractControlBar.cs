using UnityEngine;

/// <summary>
/// Base for on-screen steering bars; subclasses report the bar state that drives the submarine.
/// </summary>
public abstract class AbstractControlBar : MonoBehaviour {
	// should reset internal state; control has been released
	public abstract void Reset ();

	// returns the value of the bar position in [-1; 1]
	public abstract float Position { get; }

	// can be used to decouple the two main bars
	public virtual float Propulsion { get { return Position; } }
	public virtual float Direction { get { return Position; } }
}
