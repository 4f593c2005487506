/*
 * iOS remote notification manager that, on Awake, asks for every remote notification type and
 * exposes the device token to its base class.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Messaging
{
    public class APNSNotificationsManager : AbstractNotificationsManager
    {
        protected override void Awake ()
        {
            // The enum's names and values are read once and shared by all instances through static
            // fields.
            if (notificationTypeNames == null)
            {
                notificationTypeNames = System.Enum.GetNames(typeof(RemoteNotificationType));
                notificationTypeValues = System.Enum.GetValues(typeof(RemoteNotificationType));
            }
            RemoteNotificationType types = RemoteNotificationType.None;
            // ORs every member of the enum into one mask, so every notification type is requested.
            for (int i = 0; i < notificationTypeNames.Length; i++)
                types |= (RemoteNotificationType) notificationTypeValues.GetValue(i);
            NotificationServices.RegisterForRemoteNotificationTypes(types);
            base.Awake();
        }

        #region registration

        private static string[] notificationTypeNames;
        private static System.Array notificationTypeValues;

        /// <summary>
        /// The device's token, null until the device has given one.
        /// </summary>
        protected override byte[] Token
        {
            get { return NotificationServices.deviceToken; }
        }

        #endregion
    }
}
