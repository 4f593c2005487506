/*
 * Scales sizes and positions laid out for a 1024x768 reference screen to the current screen and
 * back, by multiplying or dividing by one ratio. The ratio is the smaller of the width and height
 * scale factors. It is cached in a static field and recomputed whenever Time.frameCount has moved
 * on. Every conversion can raise the ratio to a floor the caller gives. A separate helper switches
 * a fullscreen game to the last resolution Unity lists.
 */
using UnityEngine;

namespace MiteRa.CommonTools
{
    public class ScreenTools
	{

        /// <summary>
        /// Cached result of screenRatio; a value of zero also forces a recompute.
        /// </summary>
        private static float _screenRatio;


        // This fonction transforms a value from pixels to screenRatio
        private static float pixelRefWidth = 1024.0f;
        private static float pixelRefHeight = 768.0f;

        public static Rect PixelsToScreenRatio(Rect pixels, float minimumScreenRatio = 0)
        {
            float ratio = screenRatioWithMinimum(minimumScreenRatio);
            return new Rect(pixels.x * ratio, pixels.y * ratio, pixels.width * ratio, pixels.height * ratio);
        }

        public static Vector2 PixelsToScreenRatio(Vector2 pixels, float minimumScreenRatio = 0)
        {
            return pixels * screenRatioWithMinimum(minimumScreenRatio);
        }

        public static Vector3 PixelsToScreenRatio(Vector3 pixels, float minimumScreenRatio = 0)
        {
            return pixels * screenRatioWithMinimum(minimumScreenRatio);
        }

        public static float PixelToScreenRatio(float pixel, float minimumScreenRatio = 0)
        {
            return pixel * screenRatioWithMinimum(minimumScreenRatio);
        }

		// This fonction transforms a value from screenRatio to pixels
		public static Rect ScreenToPixelsRatio (Rect screen, float minimumScreenRatio = 0) {
            // Divides by the same ratio, so it undoes PixelsToScreenRatio when both use the same
            // minimum within one frame.
            float ratio = screenRatioWithMinimum(minimumScreenRatio);
			return new Rect (screen.x / ratio, screen.y / ratio, screen.width / ratio, screen.height / ratio);
		}

		public static Vector2 ScreenToPixelsRatio (Vector2 screen, float minimumScreenRatio = 0) {
			return screen / screenRatioWithMinimum(minimumScreenRatio);
		}

		public static Vector3 ScreenToPixelsRatio (Vector3 screen, float minimumScreenRatio = 0) {
			return screen / screenRatioWithMinimum(minimumScreenRatio);
		}

		public static float ScreenToPixelsRatio (float screen, float minimumScreenRatio = 0) {
			return screen / screenRatioWithMinimum(minimumScreenRatio);
		}


        public static float screenRatio
        {
            get {
                if (_screenRatio == 0 || lastFrameCount != Time.frameCount)
                {
                    // Taking the smaller factor keeps a scaled 1024x768 layout inside both
                    // dimensions: at 1920x1080, 1920/1024 = 1.875 and 1080/768 = 1.40625, so the
                    // ratio is 1.40625.
                    _screenRatio = Mathf.Min(Screen.width / pixelRefWidth, Screen.height / pixelRefHeight);
                    lastFrameCount = Time.frameCount;
                }
                return _screenRatio;
            }
        }

        private static int lastFrameCount;


        /// <summary>
        /// A negative floor is clamped to zero, so the default of 0 leaves screenRatio as it is; a
        /// floor of 2 at 1920x1080 lifts 1.40625 to 2.
        /// </summary>
        private static float screenRatioWithMinimum(float min)
        {
            return Mathf.Max(screenRatio, Mathf.Max(0, min));
        }


		// Utilitary function
		// To be called at the start of a game if you need to set the screen to its maximum resolution in fullscreen
		public static void SetScreenToHighestResolution() {
			if (Screen.fullScreen) {
				Resolution[] resolutions = Screen.resolutions;
				if (resolutions.Length > 0) {
					// Takes the final entry as the highest, relying on the order of
					// Screen.resolutions; nothing happens outside fullscreen or when the list is
					// empty.
					Resolution highestResolution = resolutions[resolutions.Length - 1];
					Screen.SetResolution(highestResolution.width, highestResolution.height, true, highestResolution.refreshRate);
				}
			}
		}
	}
}
