// Stand-in for the OneSignal push plug-in: the device's subscription ids.
public class OSPermissionSubscriptionState
{
	public OSSubscriptionState subscriptionStatus;
}

public class OSSubscriptionState
{
	public string userId;
	public string pushToken;
}
