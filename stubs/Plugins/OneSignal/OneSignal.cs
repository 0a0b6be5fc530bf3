// Stand-in for the OneSignal push plug-in: initialising registers this device under an id made for the
// run; no push token is issued and nothing is pushed or received.
using System;
using System.Collections.Generic;

public class OneSignal
{
	public enum OSInFocusDisplayOption
	{
		None,
		InAppAlert,
		Notification
	}

	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

	private static string userId;

	public static UnityBuilder StartInit(string appID)
	{
		return new UnityBuilder();
	}

	public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
	{
		return new OSPermissionSubscriptionState { subscriptionStatus = new OSSubscriptionState { userId = userId } };
	}

	public class UnityBuilder
	{
		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			return this;
		}

		public UnityBuilder Settings(Dictionary<string, bool> settings)
		{
			return this;
		}

		public void EndInit()
		{
			if (userId == null)
				userId = Guid.NewGuid().ToString();
		}
	}
}
