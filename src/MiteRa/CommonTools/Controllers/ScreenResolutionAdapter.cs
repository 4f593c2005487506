/*
 * Rescales a GUITexture's pixel inset, a GUIText's font size and pixel offset, and optionally the
 * transform's local scale to the current screen. Each frame starts from the values captured in
 * ResetOriginalValues, so the scaling never compounds. After changing those values by hand, call
 * ResetOriginalValues again, or Update overwrites them.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Controllers
{
	public class ScreenResolutionAdapter : MonoBehaviour
	{
		private bool updated;
		private Rect originalTexturePixelInset;
		private int originalTextFontSize;
		private Vector2 originalTextPixelOffset;
		public int minimalTextFontSize;
		
		// Adjust transform stuff
		public float minimumScreenRatio;
		public bool applyToTransform;
		private Vector3 originalLocalScale;
		
		private void Awake()
		{
			ResetOriginalValues();
		}
		
		private void Update()
		{
			if (GetComponent<GUITexture>() != null)
			{
				GetComponent<GUITexture>().pixelInset = ScreenTools.PixelsToScreenRatio(originalTexturePixelInset, minimumScreenRatio);
			}
			if (GetComponent<GUIText>() != null)
			{
				// The scaled font size never drops below minimalTextFontSize.
				GetComponent<GUIText>().fontSize = Mathf.Max(minimalTextFontSize, (int)ScreenTools.PixelToScreenRatio(originalTextFontSize, minimumScreenRatio));
				GetComponent<GUIText>().pixelOffset = ScreenTools.PixelsToScreenRatio(originalTextPixelOffset, minimumScreenRatio);
			}
			if (applyToTransform)
			{
				// Example: minimumScreenRatio 1.5 and screenRatio 1.2 scale by 1.25; at or above
				// the minimum the original scale is used.
				if (ScreenTools.screenRatio < minimumScreenRatio)
				{
					transform.localScale = originalLocalScale * (minimumScreenRatio/ScreenTools.screenRatio);
				}
				else
				{
					transform.localScale = originalLocalScale;
				}
			}
		}
		
		public void ResetOriginalValues()
		{
			if (GetComponent<GUITexture>() != null)
			{
				originalTexturePixelInset = GetComponent<GUITexture>().pixelInset;
			}
			if (GetComponent<GUIText>() != null)
			{
				// A font size of 0 is recorded as 13.
				originalTextFontSize = (GetComponent<GUIText>().fontSize == 0) ? 13 : GetComponent<GUIText>().fontSize;
				originalTextPixelOffset = GetComponent<GUIText>().pixelOffset;
			}
			// Saved even when applyToTransform is off, so it can be turned on later.
			originalLocalScale = transform.localScale;
			Update();
		}
	}
}
