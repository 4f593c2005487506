using UnityEngine;

namespace MiteRa.CommonTools.Messaging
{
    public class APNSNotificationsManager : AbstractNotificationsManager
    {
        protected override void Awake ()
        {
        }

        #region registration

        private static string[] notificationTypeNames;
        private static System.Array notificationTypeValues;

        /// <summary>
        /// Always null here, so no token is offered.
        /// </summary>
        protected override byte[] Token
        {
            get { return null; }
        }

        #endregion
    }
}
