/*
 * Runs the app end to end through its screens: a song is picked on the main screen, fetched from
 * the server or read from its stored file, then opened and played in the playback panel. The
 * PlaybackScene fixture adds the screen transition, the playback panel with its player, the
 * subscription purchase panel and a pooled purchase button to the start scene. That scene is
 * shared by every test in the class. Each test logs in first and uses Open to wait until the panel
 * is active with song data loaded. Request counts taken before an action let a later wait require
 * a new server request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using Component_DorderiaPlayer;
using UnityEngine;
using Xunit;
using static briraTix.Tests.AppStartTests;
using static briraTix.Tests.ScreensTests;

namespace briraTix.Tests
{
	/// <summary>
	/// The PlayerLoop collection keeps these tests from running in parallel with other classes in
	/// the same collection.
	/// </summary>
	[Collection("PlayerLoop")]
	public class OpenSongTests : IClassFixture<OpenSongTests.PlaybackScene>
	{
		/// <summary>
		/// The app's start scene (see AppStartTests.App) with the screen fade and the playback screen holding the player.
		/// </summary>
		public class PlaybackScene : App
		{
			protected override void Scene(Transform gui)
			{
				// The holder is inactive, so the pooled button prefab built under it stays
				// inactive.
				var prefabs = new GameObject("Prefabs");
				prefabs.SetActive(false);
				// The screen transition sits beside the GUI, under gui's parent, and carries an
				// Animator.
				PlayerTests.Build(typeof(ScreenTransition), "ScreenTransition", gui.parent, prefabs.transform).gameObject.AddComponent<Animator>();
				var panel = PlayerTests.Scene<PlaybackPanel>(gui, prefabs.transform);
				// The Panel property below finds this panel by the Playback type.
				panel.Type = PanelType.Playback;
				panel.exibitionType = PanelExibitionType.EXCLUSIVE;
				var purchase = (SubscriptionPurchasePanel)PlayerTests.Build(typeof(SubscriptionPurchasePanel), "PurchaseSubscription", gui, prefabs.transform);
				purchase.Type = PanelType.PurchaseSubscription;
				purchase.exibitionType = PanelExibitionType.ADDITIVE;
				var pool = new GameObject("Pool").AddComponent<PoolManager>();
				// The pool's private prefabs list is reached through Get and given a purchase
				// button prefab for the SUBSCRIPTION_PURCHASE_BUTTON pool type.
				Get<List<PoolManager.PoolPrefab>>(pool, "prefabs").Add(new PoolManager.PoolPrefab
				{
					type = PoolManager.PoolType.SUBSCRIPTION_PURCHASE_BUTTON,
					prefab = PlayerTests.Build(typeof(SubscriptionPurchaseButton), "SubscriptionPurchaseButton", prefabs.transform, prefabs.transform).gameObject
				});
			}
		}

		readonly PlaybackScene app;

		public OpenSongTests(PlaybackScene app)
		{
			this.app = app;
		}

		/// <summary>
		/// Looked up through the Gui by the Playback panel type on each access.
		/// </summary>
		internal static PlaybackPanel Panel
		{
			get { return Gui.GetPanel<PlaybackPanel>(PanelType.Playback); }
		}

		/// <summary>
		/// From the main screen, selects a song and waits until it is loaded in the playback screen's player.
		/// </summary>
		internal static PlaybackController Open(Action select)
		{
			// Each call starts from the main and menu panels, whatever screen the previous test
			// left open.
			Gui.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
			select();
			// Returns only once the panel is active and the controller holds SongData.
			Until(() => Panel.IsActive && Panel.Player.Controller.SongData != null);
			return Panel.Player.Controller;
		}

		[Fact]
		public void SelectedSongIsDownloadedOpenedAndPlaysInThePlaybackPanel()
		{
			LogIn();
			// Picks the song named Rain Song from the recently added search results.
			SongInfo rain = Results<SongInfo, OnRequestRecentlyAdded>(new OnRequestRecentlyAdded(), SearchTypes.RecentlyAdded, DisplayObjectType.SONG_INFO).First(s => s.SongName == "Rain Song");
			// The count is taken before opening, so the last wait needs a history request made by
			// this play and not one from an earlier test in the shared fixture.
			int played = app.Count("POST /api/history/add 200");

			PlaybackController controller = Open(() => SongSelectionManager.Instance.SelectSongInfo(rain));
			// Wait returns the OnSendPlayEnabled event raised while the play button is pressed.
			OnSendPlayEnabled enabled = Wait<OnSendPlayEnabled>(() => Panel.Player.View.OnPlayButtonPressed());
			Until(() => controller.DalnodexPlayer.IsPlaying);
			// Half a second of player loop gives the player audio to measure with GetPeak.
			PlayerLoop.Run(0.5f);

			Assert.True(enabled.Enabled && controller.DalnodexPlayer.GetPeak(1) > 0f);
			Assert.NotNull(controller.MusicView.Notation.GetScore(1));
			// Opening the song downloads the instrument bundle 0-0.zip under the persistent data
			// path.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Instruments", "Windows", "0-0.zip")));
			Until(() => app.Count("POST /api/history/add 200") > played);
		}

		[Fact]
		public void LessonPlayedToTheEndIsMarkedCompleted()
		{
			LogIn();
			UserSong lesson = DataManager.Instance.MyLocalSongs(Gui.UserProfile).First(s => s.SongInfo.ServerGUID == "107");
			// Giving the song a lesson id makes playing it to the end send a lesson-complete
			// request.
			lesson.SongInfo.LessonServerGUID = 1;
			int before = app.Count("POST /api/lessons/complete 200");

			Open(() => SongSelectionManager.Instance.SelectUserSong(lesson));
			Panel.Player.View.OnPlayButtonPressed();
			Until(() => app.Count("POST /api/lessons/complete 200") > before);

			// The song list is fetched again, so the check reads the stored completion flag.
			Assert.True(DataManager.Instance.MyLocalSongs(Gui.UserProfile).First(s => s.SongInfo.ServerGUID == "107").isCompleted);
		}

		[Fact]
		public void StoredSongOpensFromItsFileAndPlaysOffline()
		{
			LogIn();
			UserSong stored = null;
			// Waits for a non-premium song whose file is on disk; the assignment inside the
			// condition leaves it in stored.
			Until(() => (stored = DataManager.Instance.MyLocalSongs(Gui.UserProfile).FirstOrDefault(s => !s.SongInfo.IsPremium && File.Exists(s.LocalFilePath))) != null);
			Open(() => SongSelectionManager.Instance.SelectUserSong(stored));

			// Inside Offline, the song opens from its file and still plays, and the data manager
			// reports no connection.
			Offline(() =>
			{
				PlaybackController controller = Open(() => SongSelectionManager.Instance.SelectUserSong(stored));
				Panel.Player.View.OnPlayButtonPressed();
				Until(() => controller.DalnodexPlayer.IsPlaying);
				PlayerLoop.Run(0.5f);

				Assert.False(DataManager.Instance.IsInternetConnected);
				Assert.True(controller.DalnodexPlayer.GetPeak(1) > 0f);
			});
		}

		[Fact]
		public void StoredSongWhoseFileWasClearedClosesThePlayerWithTheReasonWhenTheServerCannotBeReached()
		{
			LogIn();
			UserSong stored = null;
			Until(() => (stored = DataManager.Instance.MyLocalSongs(Gui.UserProfile).FirstOrDefault(s => !s.SongInfo.IsPremium && File.Exists(s.LocalFilePath))) != null);
			byte[] file = File.ReadAllBytes(stored.LocalFilePath);
			// The bytes are read first so that finally can rewrite the file after the cache is
			// cleared.
			CacheClearer.Run();
			Gui.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
			string api = EnvironmentVariables.URLBase;
			// Port 1 on the loopback address points the API at a server that cannot be reached, so
			// asking for a download link fails.
			EnvironmentVariables.URLBase = "http://127.0.0.1:1/api";
			try
			{
				// Waits for the GetDownloadLinkFailure message, then for the playback panel to
				// close.
				Wait<OnSendDisplayableMessage>(() => SongSelectionManager.Instance.SelectUserSong(stored), m => m.TheMessage == DisplayableMessage.GetDownloadLinkFailure);
				Until(() => !Panel.IsActive);
			}
			finally
			{
				// Restoring the URL and the file keeps the stored song usable by later tests
				// sharing the fixture.
				EnvironmentVariables.URLBase = api;
				File.WriteAllBytes(stored.LocalFilePath, file);
			}
		}
	}
}
