/*
 * Forwards rating-prompt settings and app events to a Java rater class. Settings become static
 * fields of the class, and events become calls on the object returned by its getInstance.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Rating
{
	class AndroidRater : IRaterBridge {
		/// <summary>
		/// Does nothing; the id is not passed to Java.
		/// </summary>
		public void SetAppId(string id) {}

		private AndroidJavaClass _javaClass;
		/// <summary>
		/// The Java class and the instance are each created on first use and then cached.
		/// </summary>
		private AndroidJavaClass JavaClass {
			get {
				if (_javaClass == null) {
					_javaClass = new AndroidJavaClass("com.mitera.appiraterlib.Appirater");
				}
				return _javaClass;
			}
		}

		private AndroidJavaObject _javaObject;
		private AndroidJavaObject JavaObject {
			get {
				if (_javaObject == null) {
					// The instance comes from the class's static getInstance, not from a
					// constructor.
					_javaObject = JavaClass.CallStatic<AndroidJavaObject> ("getInstance");
				}
				return _javaObject;
			}
		}

		/// <summary>
		/// Values are written to the Java static fields named here, with no range checks.
		/// </summary>
		public void SetDaysUntilPrompt (float days) {
			JavaClass.SetStatic<float>("DAYS_UNTIL_PROMPT", days);
		}

		public void SetUsesUntilPrompt (int uses) {
			JavaClass.SetStatic<int>("USES_UNTIL_PROMPT", uses);
		}

		public void SetSignificantEventsUntilPrompt (int events) {
			JavaClass.SetStatic<int>("SIG_EVENTS_UNTIL_PROMPT", events);
		}

		public void SetTimeBeforeReminding (float time) {
			JavaClass.SetStatic<float>("TIME_BEFORE_REMINDING", time);
		}

		public void SetDebug (bool debug) {
			JavaClass.SetStatic<bool>("DEBUG", debug);
		}

		public void UserDidSignificantEvent (bool canPromptForRating) {
			JavaObject.Call("userDidSignificantEvent", canPromptForRating);
		}

		public void AppLaunched (bool canPromptForRating) {
			JavaObject.Call("appLaunched", canPromptForRating);
		}

		public void AppEnteredForeground (bool canPromptForRating) {
			JavaObject.Call("appEnteredForeground", canPromptForRating);
		}
	}
}
