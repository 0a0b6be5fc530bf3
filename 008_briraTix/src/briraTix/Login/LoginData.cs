using briraTix.Dalnodex.Enum;

namespace briraTix.Login
{
	public class LoginData
	{
		public LoginType LoginType;
		public string Email;
		public string Password;
		public string NotificationId;
		public SocialNetwork SocialNetwork;
		public bool EmailInUse;

		public DisplayableMessage GetFailureMessageForLoginType(bool isInternetConnected)
		{
			if (!isInternetConnected)
			{
				return LoginType == LoginType.OFFLINE ? DisplayableMessage.NoConnectionNoUser : DisplayableMessage.NoConnection;
			}
			if (EmailInUse)
			{
				return DisplayableMessage.EmailInUse;
			}
			switch (LoginType)
			{
				case LoginType.SOCIAL_NETWORK:
					return DisplayableMessage.SocialNetworkLoginFailure;
				case LoginType.AUTO:
					return DisplayableMessage.EmailAutoLoginFailure;
				case LoginType.OFFLINE:
					return DisplayableMessage.NoConnectionNoUser;
				default:
					return DisplayableMessage.EmailPasswordMismatch;
			}
		}
	}
}
