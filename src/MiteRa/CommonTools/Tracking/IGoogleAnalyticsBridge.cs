/*
 * Internal bridge to an analytics tracker: Init takes the tracker id, and views and events,
 * optionally with a numeric or boolean value, are sent afterwards.
 */
namespace MiteRa.CommonTools.Tracking
{
    internal interface IGoogleAnalyticsBridge
    {
        void Init(string trackerId);

        void SetView(string viewName, bool send);
        void SendEvent(string category, string action, string label);
        void SendEventWithNumericValue(string category, string action, string label, int value);
        void SendEventWithBooleanValue(string category, string action, string label, bool value);
    }
}
