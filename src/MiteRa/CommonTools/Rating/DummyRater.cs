/*
 * No-op IRaterBridge that Rater selects outside Android builds; every member ignores its
 * arguments, so calls through Rater are silently dropped.
 */
namespace MiteRa.CommonTools.Rating
{
	class DummyRater : IRaterBridge {
		public void SetAppId(string id) {}

		public void SetDaysUntilPrompt (float days) {}

		public void SetUsesUntilPrompt (int uses) {}

		public void SetSignificantEventsUntilPrompt (int events) {}

		public void SetTimeBeforeReminding (float time) {}

		public void SetDebug (bool debug) {}

		public void UserDidSignificantEvent (bool canPromptForRating) {}

		public void AppLaunched (bool canPromptForRating) {}

		public void AppEnteredForeground (bool canPromptForRating) {}
	}
}
