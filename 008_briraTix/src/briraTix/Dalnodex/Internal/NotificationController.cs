/*
 * Connects the OneSignal push plugin to the app's event bus. RequestNotificationLogin starts the
 * plugin with an opened-notification handler, reads the current subscription state, stores its
 * user id and posts a RegisterForNotification event. When a notification is opened, its body and
 * additional data are logged and passed to HandleNotification. HandleNotification always posts the
 * recently-added request and, when the data has a "fulfillment" key, fills and posts
 * OnSendFulfilled. CurrentUserID stays empty until RequestNotificationLogin has run.
 */
using System.Collections.Generic;
using OneSignalPush.MiniJSON;

using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities.Annotations;
using briraTix.Dalnodex.Models;

using UnityEngine;

namespace briraTix.Dalnodex.Internal
{
    public class NotificationController : BaseController
    {
        #region fields
        private static readonly string OneSignalID = "YOUR_ONESIGNAL_APP_ID";

        private string currentUserID = string.Empty;
        #endregion

        #region constructor
        public NotificationController()
        {
            // Creating the instance here keeps OnSendFulfilled non-null before anything is
            // assigned through the internal setter.
            OnSendFulfilled = new OnSendFulfilled();
        }
        #endregion

        #region properties
        [Inject]
        public OnSendFulfilled OnSendFulfilled { get; internal set; }

        [Inject]
        public OnRequestRecentlyAdded OnRequestRecentlyAdded { get; internal set; }

        public string CurrentUserID { get { return currentUserID; } }
        #endregion


        /// <summary>
        /// Initializes the push notification plugin and registers the current user
        /// </summary>
        public void RequestNotificationLogin()
        {
            OneSignal.StartInit(OneSignalID)
                .HandleNotificationOpened(HandleNotificationOpened)
                .Settings(new Dictionary<string, bool>() { { "kOSSettingsAutoPrompt", true }, { "kOSSettingsInAppLaunchURL", false } })
                .EndInit();

            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

            // The state is read right after EndInit, so the user id is whatever the plugin reports
            // at that moment, possibly null or empty, and it is stored unchanged.
            var state = OneSignal.GetPermissionSubscriptionState();
            IdsAvailable(state.subscriptionStatus.userId, state.subscriptionStatus.pushToken);
        }

        private void IdsAvailable(string userID, string pushToken)
        {
            // Each call overwrites the stored id and posts a fresh RegisterForNotification event.
            currentUserID = userID;

            var newEvent = new RegisterForNotification();
            EventBus.Instance.PostEvent(newEvent);
        }

        private void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            var payload = result.notification.payload;
            string message = payload.body;

            Debug.Log("GameControllerExample:HandleNotificationReceived: " + message);
            Debug.Log("displayType: " + result.notification.displayType);

            Dictionary<string, object> additionalData = payload.additionalData;
            // Missing data is only logged; processing goes on and HandleNotification still runs
            // with null.
            if (additionalData == null)
            {
                Debug.Log("[HandleNotificationReceived] Additional Data == null");
            }

            Debug.Log(string.Format("[HandleNotificationReceived] message {0}, additionalData: {1}",
                message,
                Json.Serialize(additionalData)
            ));

            // The true flag is not read by HandleNotification.
            HandleNotification(message, additionalData, true);
        }

        /// <summary>
        /// The refresh is posted whether or not additional data is present.
        /// </summary>
        private void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
        {
            //always refresh the list when a notification is received
            EventBus.Instance.PostEvent(OnRequestRecentlyAdded);

            if (additionalData != null)
            {
                if (additionalData.ContainsKey("fulfillment"))
                {
                    // The value is converted with ToString, so any JSON type becomes the GUID
                    // string; the same event object is overwritten and reposted for every
                    // fulfillment notification.
                    OnSendFulfilled.FulfilledSongServerGUID = additionalData["fulfillment"].ToString();
                    EventBus.Instance.PostEvent(OnSendFulfilled);
                }
            }
        }

        public void SendLocalNotification(UserSong p_userSong)
        {
            
        }
    }
}
