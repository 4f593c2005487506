/*
 * Supplies the push token from an Android Java helper class, for the base manager's polling.
 */
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Messaging;
using UnityEngine;

namespace MiteRa.CommonTools.Messaging
{
	public class GCMNotificationsManager : AbstractNotificationsManager {
        public string senderId;
        private AndroidJavaClass utilsClass;

        protected override byte[] Token { get {
			if (utilsClass == null)
				utilsClass = new AndroidJavaClass("com.mitera.messaging.GoogleCloudMessagingUtils");
			// The first poll sets the sender id, starts init and returns null; later polls return
			// the helper's token once it is non-empty.
			if (utilsClass.GetStatic<string>("senderId") == null) {
                utilsClass.SetStatic<string>("senderId", this.senderId);
				utilsClass.CallStatic("init");
				return null;
			} else {
				byte[] token = utilsClass.GetStatic<byte[]>("token");
				if (token.Length > 0)
					return token;
				else
					return null;
			}
		} }
	}
}
