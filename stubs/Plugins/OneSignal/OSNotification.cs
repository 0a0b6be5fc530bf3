// Stand-in for the OneSignal push plug-in: an opened notification as its handler receives it.
using System.Collections.Generic;

public class OSNotificationOpenedResult
{
	public OSNotification notification;
}

public class OSNotification
{
	public enum DisplayType
	{
		Notification,
		InAppAlert,
		None
	}

	public OSNotificationPayload payload;
	public DisplayType displayType;
}

public class OSNotificationPayload
{
	public string body;
	public Dictionary<string, object> additionalData;
}
