/*
 * Internal bridge to a rating prompt: setters configure app id, prompt thresholds, reminder time
 * and debug mode, and three calls report app events, each saying whether prompting is allowed.
 */
namespace MiteRa.CommonTools.Rating
{
    internal interface IRaterBridge
    {
        void SetAppId(string id);
        void SetDaysUntilPrompt(float days);
        void SetUsesUntilPrompt(int uses);
        void SetSignificantEventsUntilPrompt(int events);
        void SetTimeBeforeReminding(float time);
        void SetDebug(bool debug);

        void UserDidSignificantEvent(bool canPromptForRating);
        void AppLaunched(bool canPromptForRating);
        void AppEnteredForeground(bool canPromptForRating);
    }
}
