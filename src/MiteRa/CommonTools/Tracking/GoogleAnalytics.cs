using UnityEngine;
using MiteRa.CommonTools;

namespace MiteRa.CommonTools.Tracking
{
	/// <summary>
	/// Static front end for analytics. The bridge is created on first use: the Android one on
	/// Android, the dummy one elsewhere.
	/// </summary>
	public class GoogleAnalytics
	{
		private static IGoogleAnalyticsBridge _bridge = null;
		private static IGoogleAnalyticsBridge Bridge {
			get {
				if (_bridge == null) {
					// Creating the Android bridge loads the Java class, which only Android has.
					_bridge = (Application.platform == RuntimePlatform.Android) ? (IGoogleAnalyticsBridge) new GoogleAnalyticsAndroidBridge() : new GoogleAnalyticsDummyBridge();
				}
				return _bridge;
			}
		}

		public static void Init(string trackerId)
		{
			Bridge.Init(trackerId);
		}

		public static void SetView(string viewName, bool send = true)
		{
			Bridge.SetView(viewName, send);
		}

		public static void ResetView()
		{
			// A null view name with send false clears the current view without reporting a hit.
			SetView(null, false);
		}

		public static void SendEvent(string category, string action, string label = null)
		{
			Bridge.SendEvent(category, action, label);
		}

		public static void SendEventWithNumericValue(string category, string action, string label, int value)
		{
			Bridge.SendEventWithNumericValue(category, action, label, value);
		}

		public static void SendEventWithBooleanValue(string category, string action, string label, bool value)
		{
			Bridge.SendEventWithBooleanValue(category, action, label, value);
		}
	}
}
