/*
 * Sign-in panel that subscribes to login results at Setup and forwards them, along with connection
 * changes, to its LoginPage. It posts one offline-login request when three things hold: a check
 * finds the connection down while this panel is showing, no user is signed in, and AutoLoginData
 * has a stored e-mail. The try flag resets once the connection returns, so a later loss can try
 * again.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities;
using briraTix.Login;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// The sign-in screen: hosts the LoginPage, tells it how sign-in and the connection go, and signs in offline with the
	/// stored account when the connection is down.
	/// </summary>
	public class LoginPanel : BasePanel, InternetConnectionPanelInterface, IEventListener<OnUserLoginSuccess>, IEventListener<OnUserLoginFailure>
	{
		[SerializeField]
		private LoginPage loginPage;

		private bool triedOfflineLogin;

		public override void Setup()
		{
			base.Setup();
			EventBus.Instance.Subscribe(this);
		}

		public override void Open()
		{
			base.Open();
			loginPage.Open();
		}

		public void OpenSearchPanel()
		{
			// Goes to the main and menu panels, which closes this panel along with the other
			// exclusive ones.
			GuiManager.Instance.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
		}

		void IEventListener<OnUserLoginSuccess>.HandleEvent(OnUserLoginSuccess message)
		{
			loginPage.OnLoginSuccess();
		}

		void IEventListener<OnUserLoginFailure>.HandleEvent(OnUserLoginFailure message)
		{
			loginPage.OnLoginFailure();
		}

		public void InternetConnectionStatusChanged(bool p_isInternetUp)
		{
			loginPage.InternetConnectionStatusChanged(p_isInternetUp);

			string email, password;
			SocialNetwork network;
			if (!p_isInternetUp && !triedOfflineLogin && IsActive && !LoginInterface.Instance.UserLoggedIn && AutoLoginData.Get(out email, out password, out network))
			{
				triedOfflineLogin = true;
				PostEvent(new OnRequestOfflineLogin());
			}
			// Clears the flag only when the connection is up, so a run of down checks asks for
			// offline login just once.
			triedOfflineLogin &= !p_isInternetUp;
		}
	}
}
