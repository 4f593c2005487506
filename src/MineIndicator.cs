/*
 * Switches a sprite between on and off images only when the state changes, and hides its renderer
 * while the component is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class MineIndicator : MonoBehaviour
{
	public Sprite offSprite;
	public Sprite onSprite;
	
	public bool IsOn
	{
		set
		{
			if (_isOn != value)
			{
				_isOn = value;
				GetComponent<SpriteRenderer>().sprite = _isOn ? onSprite : offSprite;
			}
		}
	}
	
	private bool _isOn = false;
	
	protected void OnDisable()
	{
		renderer.enabled = false;
	}
	
	protected void OnEnable()
	{
		renderer.enabled = true;
	}
}
