/*
 * Implements the bridge interface with empty methods, so analytics calls made off Android are
 * accepted and do nothing.
 */
namespace MiteRa.CommonTools.Tracking
{
	public class GoogleAnalyticsDummyBridge : IGoogleAnalyticsBridge
	{
		public void Init(string trackerId) { }
		
		public void SetView(string viewName, bool send) { }

		public void SendEvent(string category, string action, string label) { }

		public void SendEventWithNumericValue(string category, string action, string label, int value) { }

		public void SendEventWithBooleanValue(string category, string action, string label, bool value) { }
	}
}
