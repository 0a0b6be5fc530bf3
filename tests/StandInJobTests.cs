/*
 * Checks that selecting a premium song while logged in as an unpaid user opens the subscription
 * purchase panel, with priced options, instead of the song player. It also checks that pressing a
 * purchase button closes that panel without granting premium access. It relies on helpers from
 * AppStartTests and the PlaybackScene fixture.
 */
using System.Linq;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static briraTix.Tests.AppStartTests;

namespace briraTix.Tests
{
	[Collection("PlayerLoop")]
	public class StandInJobTests : IClassFixture<OpenSongTests.PlaybackScene>
	{
		[Fact]
		public void PremiumSongOfAnUnpaidUserOpensThePricedSubscriptionsInsteadOfThePlayerAndAPressEndsUnpaid()
		{
			LogIn();
			// First throws if the popular results hold no premium song.
			SongInfo premium = Results<SongInfo, OnRequestPopular>(new OnRequestPopular(), SearchTypes.Popular, DisplayObjectType.SONG_INFO).First(s => s.IsPremium);
			var subscriptions = Gui.GetPanel<SubscriptionPurchasePanel>(PanelType.PurchaseSubscription);
			Gui.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);

			SongSelectionManager.Instance.SelectSongInfo(premium);
			Until(() => subscriptions.IsActive);
			var buttons = subscriptions.GetComponentsInChildren<SubscriptionPurchaseButton>();
			// Expects exactly these two buttons, in this order, reading each label from its child
			// named subscriptionText.
			Assert.Equal(new[] { "premium_monthly - ₹99.00", "premium_yearly - ₹999.00" }, buttons.Select(b => ScreensTests.Get<Text>(b, "subscriptionText").text));
			buttons[0].OnClicked();
			// Runs the player loop for one second so the press can take effect before the checks.
			PlayerLoop.Run(1f);

			Assert.False(subscriptions.IsActive);
			Assert.False(Gui.UserProfile.HasAcessToPremiumSongs(true));
			Assert.False(OpenSongTests.Panel.IsActive);
		}
	}
}
