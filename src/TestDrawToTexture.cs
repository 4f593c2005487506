/*
 * Paints into a full-screen GUITexture with the mouse. Left click adds a green 20x20 square that
 * blends in under a HOTween tween, and right click stamps a soft-edged circle at once. Finished
 * shapes go into the primary texture. While any square is still pending, each frame copies the
 * primary into the secondary buffer, blends every pending square over it and shows that buffer
 * instead. The tween's completion callback commits the square to the primary texture and drops it
 * from the pending list.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

public class TestDrawToTexture : MonoBehaviour {

	public Vector2 textureSize = new Vector2(256, 256);

	private Texture2D primaryTexture, secondaryTexture;
	private GUITexture gTexture;
	private List<ProgressiveRect> progressiveRects = new List<ProgressiveRect>();

	private class ProgressiveRect {
		public int left, top, width, height;
		public Color col;
		public float phase;
		
		public ProgressiveRect(int left, int top, int width, int height, Color col) {
			this.left = left;
			this.top = top;
			this.width = width;
			this.height = height;
			this.col = col;
			this.phase = 0;
		}
	}

	void Awake() {
		// Get texture dimensions
		int width = Mathf.Max(1, Mathf.RoundToInt(textureSize.x));
		// Each side is rounded to the nearest power of two, e.g. 300 becomes 256, and is never
		// below 1.
		width = Mathf.ClosestPowerOfTwo(width);
		int height = Mathf.Max(1, Mathf.RoundToInt(textureSize.y));
		height = Mathf.ClosestPowerOfTwo(height);

		// Get this instance into screen space
		transform.localPosition = new Vector3(0, 0, 0);
		// With x/y scale zero at position 0,0, the GUITexture's screen rect comes from pixelInset
		// alone, which is sized to the screen once and not updated afterwards.
		transform.localScale = new Vector3(0, 0, 1);
		gTexture = gameObject.AddComponent<GUITexture>();
		gTexture.pixelInset = new Rect(0, 0, Camera.main.pixelWidth, Camera.main.pixelHeight);

		// Create texture
		primaryTexture = CreateTexture(width, height, TextureFormat.RGBA32);

		// Create a second as back-buffer for drawing progressive rects
		secondaryTexture = CreateTexture(width, height, TextureFormat.RGBA32);

		// Create a GUITexture with this texture
		gTexture.texture = primaryTexture;
	}

	/// <summary>
	/// Every texture starts fully white without mipmaps, so later multiplications and lerps start
	/// from white.
	/// </summary>
	private static Texture2D CreateTexture(int width, int height, TextureFormat format) {
		Texture2D texture = new Texture2D(width, height, format, false);
		Color[] colors = texture.GetPixels();
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = Color.white;
		}		
		texture.SetPixels(colors);
		texture.Apply();
		return texture;
	}

	private static void CopyTexturePixels(Texture2D source, Texture2D destination) {
		destination.SetPixels(source.GetPixels());
		destination.Apply();
	}

	void Update () {
		Vector3 cursorPosInViewport = Camera.main.ScreenToViewportPoint(Input.mousePosition);
		// Maps the viewport cursor (0..1) to texel indices, e.g. x 0.5 on a 256-wide texture gives
		// 128; texture rows count upward from the bottom, so "top" is the higher row.
		int left = Mathf.FloorToInt(primaryTexture.width * cursorPosInViewport.x);
		int top = Mathf.FloorToInt(primaryTexture.height * cursorPosInViewport.y);

		// Progressive draw of new rects
		if (Input.GetMouseButtonDown(0)) {
			// FillRect walks rows downward from top, so this covers columns left-10..left+9 and
			// rows top+10..top-9, a square centred on the cursor.
			ProgressiveRect progressiveRect = new ProgressiveRect(left - 10, top + 10, 20, 20, Color.green);
			progressiveRects.Add(progressiveRect);
			// phase tweens linearly to 5 over 10 s, but Color.Lerp clamps its factor to 1, so the
			// square reaches full green after 2 s and stays pending until the tween ends.
			TweenParms parms = new TweenParms()
				.Prop("phase", 5)
				.OnComplete(OnProgressiveRectComplete, progressiveRect)
				.Ease(EaseType.Linear);
			HOTween.To(progressiveRect, 10f, parms);
		}

		// Immediate draw of circles
		if (Input.GetMouseButtonDown(1)) {
			FillCircle(primaryTexture, left - 5, top + 5, 10, 5);
		}

		// The copy into the back buffer each frame discards the blends of the previous frame, so
		// each pending square is redrawn at its current phase.
		if (progressiveRects.Count > 0) {
			CopyTexturePixels(primaryTexture, secondaryTexture);
			foreach (ProgressiveRect progressiveRect in progressiveRects) {
				FillRect(secondaryTexture, progressiveRect.left, progressiveRect.top, progressiveRect.width, progressiveRect.height, progressiveRect.col, true, progressiveRect.phase);
			}
			gTexture.texture = secondaryTexture;
		}
		else {
			gTexture.texture = primaryTexture;
		}
	}

	void OnProgressiveRectComplete(TweenEvent data) {
		// The rect was passed as the OnComplete parameter and arrives as the first element of
		// data.parms.
		ProgressiveRect progressiveRect = ((object[])data.parms)[0] as ProgressiveRect;
		FillRect(primaryTexture, progressiveRect.left, progressiveRect.top, progressiveRect.width, progressiveRect.height, progressiveRect.col);
		progressiveRects.Remove(progressiveRect);
	}
	
	// Destructive
	void SetPixelInTexture(Texture2D _tex,  Color[] colors, int x, int y, Color col) {
		if (x < 0 || y < 0 || x >= _tex.width || y >= _tex.height) {
			return;
		}
		// Multiplies rather than replaces, so Color.clear zeroes the pixel and a white colour with
		// alpha a only scales its alpha; out-of-range coordinates are ignored.
		colors[y * _tex.width + x] *= col;
	}

	// Destructive. Blur Edge is expressed in pixels.
	void FillCircle(Texture2D _tex, int centerX, int centerY, int radius, int blurEdge) {
		// Midpoint circle fill: x steps outward one row at a time while d is the half-width of the
		// span; sqE, dE and dSE form an integer error term updated by additions, and when it turns
		// positive d shrinks by one.
		int d = radius;
		int x = 0;
		int dE = 0;
		int dSE = 1 - (radius << 1);
		int sqE = 0;
		// With blurEdge 0 the colour is never recomputed and every pixel keeps the initial 0.25
		// alpha factor. With radius 10 and blur 5, pixels nearer than 5 get Color.clear, one at
		// distance 7.5 gets alpha 1-(10-7.5)/5 = 0.5, and the rim gets 1.
		float maxBlur = Mathf.Clamp(blurEdge, 0, radius);
		
		Color[] colors = _tex.GetPixels();
		Color lineCol = new Color(1.0f, 1.0f, 1.0f, 0.25f);

		while (d >= x) {
			for (int i = -d; i <= 0; i++) {
				if (maxBlur > 0) {
					float curDist = Mathf.Sqrt(i * i + x * x);
					if (curDist < radius - maxBlur) {
						lineCol = Color.clear;
					}
					else {
						lineCol = new Color(1.0f, 1.0f, 1.0f, 1.0f - (radius - curDist) / maxBlur);
					}
				}
				SetPixelInTexture(_tex, colors, centerX + i, centerY + x, lineCol);
				// The mirror checks keep the centre row and centre column from being written
				// twice, which would multiply those pixels twice.
				if (x != 0) {
					SetPixelInTexture(_tex, colors, centerX + i, centerY - x, lineCol);
				}
				if (i != 0) {
					SetPixelInTexture(_tex, colors, centerX - i, centerY + x, lineCol);
					if (x != 0) {
						SetPixelInTexture(_tex, colors, centerX - i, centerY - x, lineCol);
					}
				}
			}

			sqE += dE;
			dE  += 2;
			// Before d shrinks, the rows at ±d are filled across the current x span so the top and
			// bottom caps are covered.
			if ((((sqE) << 1) + dSE) > 0) {
				for (int i = -x; i <= 0; i++) {
					if (maxBlur > 0) {
						float curDist = Mathf.Sqrt(i * i + d * d);
						if (curDist < radius - maxBlur) {
							lineCol = Color.clear;
						}
						else {
							lineCol = new Color(1.0f, 1.0f, 1.0f, 1.0f - (radius - curDist) / maxBlur);
						}
					}
					SetPixelInTexture(_tex, colors, centerX + i, centerY + d, lineCol);
					SetPixelInTexture(_tex, colors, centerX + i, centerY - d, lineCol);
					if (i != 0) {
						SetPixelInTexture(_tex, colors, centerX - i, centerY + d, lineCol);
						SetPixelInTexture(_tex, colors, centerX - i, centerY - d, lineCol);
					}
				}
				d--;
				sqE += dSE;
				dSE += 2;
			}
			x++;
		}

		_tex.SetPixels(colors);
		_tex.Apply();
	}

	/// <summary>
	/// Without interpolation the pixel is overwritten with col; with it, col is blended in by
	/// phase. Pixels are read lazily, so a rect wholly outside the texture skips GetPixels and
	/// Apply.
	/// </summary>
	void FillRect(Texture2D _tex, int left, int top, int width, int height, Color col, bool interpolateFromSource = false, float phase = 1f) {
		Color[] colors = null;

		// y runs downward from top; rows at or above the texture height are skipped but still
		// count toward height, and the loop stops at row 0.
		for (int i = 0, y = top; i < height && y >= 0; i++, y--) {
			if (y >= _tex.height) {
				continue;
			}
			// Columns stop at the right edge; those left of 0 are skipped but still counted in
			// width.
			for (int j = 0, x = left; j < width && x < _tex.width; j++, x++) {
				if (x < 0) {
					continue;
				}
				if (colors == null) {
					colors = _tex.GetPixels();
				}
				int pos = y * _tex.width + x;
				if (interpolateFromSource) {
					colors[pos] = Color.Lerp(colors[pos], col, phase);
				}
				else {
					colors[pos] = col;
				}
			}
		}

		if (colors != null) {
			_tex.SetPixels(colors);
			_tex.Apply();
		}
	}

}
