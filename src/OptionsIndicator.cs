/*
 * Shows or hides a sprite through its alpha. Visible applies the change instantly, while
 * ToggleDisplay flips the flag and tweens the colour to the new alpha over half a second. That
 * tween ignores time scale, so it runs even while the game is paused.
 */
using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(SpriteRenderer))]
public class OptionsIndicator : MonoBehaviour
{
	public bool Visible
	{
		get
		{
			return _visible;
		}
		set
		{
			if (value != _visible)
			{
				_visible = value;
				Color col = GetComponent<SpriteRenderer>().color;
				if (_visible)
				{
					col.a = 1;
				}
				else
				{
					col.a = 0;
				}
				GetComponent<SpriteRenderer>().color = col;
			}
		}
	}
	private bool _visible = true;
	
	private Tweener tweener;
	
	public void ToggleDisplay()
	{
		// A running tween is killed so two tweens do not fight over the colour.
		if
		(
			(tweener != null) &&
			!tweener.isPaused
		)
		{
			tweener.Kill();
		}
		
		// The field is flipped directly, not through Visible, so the tween rather than the setter
		// changes the alpha; Visible already reports the target state.
		_visible = !_visible;
		
		TweenParms pars = new TweenParms();
		Color targetColor = GetComponent<SpriteRenderer>().color;
		targetColor.a = Visible ? 1 : 0;
		pars.Prop("color", targetColor);
		pars.Ease(Visible ? EaseType.EaseInQuad : EaseType.EaseOutQuad);
		pars.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		tweener = HOTween.To(GetComponent<SpriteRenderer>(), .5f, pars);
	}
}
