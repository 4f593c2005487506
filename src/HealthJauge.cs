/*
 * Shows health on the renderer's material by putting the health-to-maximum ratio into its _Fill
 * float. When health drops, _SecondaryTex switches back and forth between damageTexture and the
 * texture cached in Awake for half a second. Both setters act only on a changed value. Update runs
 * the blink and puts the original texture back once it ends.
 */
using UnityEngine;

public class HealthJauge : MonoBehaviour {
	// Damage texture
	public Texture2D damageTexture;

	// Health jauge original texture
	private Texture originalTexture;

	// Internal HP tracking
	private int _maxHealthPoints;
	private int _healthPoints;

	// Blinking tracking
	private bool blinking;
	private float startBlinkingAt;
	private bool blinkingTextureSet;
	private int blinkingLastKeyFrame;

	private void Awake () {
		originalTexture = renderer.material.GetTexture("_SecondaryTex");
		UpdateMaterial();
	}

	private void Update () {
		if (blinking) {
			if ((blinking = Time.realtimeSinceStartup - startBlinkingAt < 0.5f)) {
				// The texture switches every fifth frame after the last switch, so a hit at frame
				// 100 switches it at 105, 110 and so on until 0.5 s have passed.
				if (Time.frameCount - blinkingLastKeyFrame == 5) {
					blinkingLastKeyFrame = Time.frameCount;
					blinkingTextureSet = !blinkingTextureSet;
					renderer.material.SetTexture("_SecondaryTex", blinkingTextureSet ? damageTexture : originalTexture);
				}
			}
		} else {
			if (blinkingTextureSet) {
				renderer.material.SetTexture("_SecondaryTex", originalTexture);
				blinkingTextureSet = false;
			}
		}
	}

	public int MaxHealthPoints {
		get { return _maxHealthPoints; }
		set {
			if (_maxHealthPoints != value) {
				_maxHealthPoints = value;
				UpdateMaterial();
			}
		}
	}
	public int HealthPoints {
		get { return _healthPoints; }
		set {
			if (_healthPoints != value) {
				if (value < _healthPoints) {
					blinking = true;
					startBlinkingAt = Time.realtimeSinceStartup;
					blinkingLastKeyFrame = Time.frameCount;
				}
				_healthPoints = value;
				UpdateMaterial();
			}
		}
	}

	private void UpdateMaterial () {
		// A maximum of zero gives an empty bar rather than a division by zero; 30 of 120 gives
		// 0.25.
		float ratio = _maxHealthPoints == 0 ? 0 : (float)_healthPoints / _maxHealthPoints;
		renderer.material.SetFloat("_Fill", ratio);
	}
}
