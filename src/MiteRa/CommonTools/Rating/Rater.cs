namespace MiteRa.CommonTools.Rating
{
	public class Rater {
		private static IRaterBridge _bridge;
		private static IRaterBridge Bridge {
			get {
				if (_bridge == null) {
#if UNITY_ANDROID
					_bridge = new AndroidRater();
#else
					_bridge = new DummyRater();
#endif
				}
				return _bridge;
			}
		}

		public static void Setup(string id,
		                    float days = 3, int uses = 3, int events = -1, float time = 3, bool debug = false) {
			SetAppId(id);
			SetDaysUntilPrompt(days);
			SetUsesUntilPrompt(uses);
			SetSignificantEventsUntilPrompt(events);
			SetTimeBeforeReminding(time);
			SetDebug(debug);
		}

		public static void SetAppId(string id) {
			Bridge.SetAppId(id);
		}

		public static void SetDaysUntilPrompt (float days) {
			Bridge.SetDaysUntilPrompt(days);
		}

		public static void SetUsesUntilPrompt (int uses) {
			Bridge.SetUsesUntilPrompt(uses);
		}

		public static void SetSignificantEventsUntilPrompt (int events) {
			Bridge.SetSignificantEventsUntilPrompt(events);
		}

		public static void SetTimeBeforeReminding (float time) {
			Bridge.SetTimeBeforeReminding(time);
		}

		public static void SetDebug (bool debug) {
			Bridge.SetDebug(debug);
		}

		public static void UserDidSignificantEvent (bool canPromptForRating = true) {
			Bridge.UserDidSignificantEvent(canPromptForRating);
		}

		public static void AppLaunched (bool canPromptForRating = true) {
			Bridge.AppLaunched(canPromptForRating);
		}
		public static void AppEnteredForeground (bool canPromptForRating = true) {
			Bridge.AppEnteredForeground(canPromptForRating);
		}
	}
}
