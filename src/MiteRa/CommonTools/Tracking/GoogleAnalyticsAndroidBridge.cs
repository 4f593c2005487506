/*
 * Forwards each analytics call to a static method of the same name on a Java class through Unity's
 * JNI wrapper, passing the arguments in the order received. The static front end builds this
 * bridge only when running on Android.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Tracking
{
	internal class GoogleAnalyticsAndroidBridge : IGoogleAnalyticsBridge
	{
		private AndroidJavaClass javaClass;

		public GoogleAnalyticsAndroidBridge ()
		{
			// Loading the Java class happens once here and is reused by every call; it succeeds
			// only where that class exists on the device.
			javaClass = new AndroidJavaClass("com.mitera.tracking.GoogleAnalytics");
		}

		public void Init(string trackerId)
		{
			// The Java side must expose static methods whose names and parameter types match these
			// calls, or the call fails at run time.
			javaClass.CallStatic("Init", trackerId);
		}

		public void SetView(string viewName, bool send)
		{
			javaClass.CallStatic("SetView", viewName, send);
		}

		public void SendEvent(string category, string action, string label)
		{
			javaClass.CallStatic("SendEvent", category, action, label);
		}
		
		public void SendEventWithNumericValue(string category, string action, string label, int value)
		{
			javaClass.CallStatic("SendEventWithNumericValue", category, action, label, value);
		}
		
		public void SendEventWithBooleanValue(string category, string action, string label, bool value)
		{
			javaClass.CallStatic("SendEventWithBooleanValue", category, action, label, value);
		}
	}
}
