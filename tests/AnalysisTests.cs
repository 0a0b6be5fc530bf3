/*
 * Runs one end-to-end scenario of the song analysis popup in a shared playback scene. The
 * AnalysisScene fixture adds an AnalysisPanel and its two row templates to the playback scene. The
 * test logs in, opens the stored lesson song with server GUID "107" and records a karaoke take
 * with a test microphone. It then opens the analysis, checks its bar rows and summary text,
 * confirms, and waits for a recording save request. xUnit builds the fixture once for the class
 * through IClassFixture and passes it to the constructor. The steps must run in this order,
 * because each screen is reached from the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using Component_DorderiaPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static briraTix.Tests.AppStartTests;
using static briraTix.Tests.ScreensTests;

namespace briraTix.Tests
{
	/// <summary>
	/// xUnit runs test classes that share a collection name one after another, never in parallel,
	/// so tests that drive the shared scene don't overlap.
	/// </summary>
	[Collection("PlayerLoop")]
	public class AnalysisTests : IClassFixture<AnalysisTests.AnalysisScene>
	{
		/// <summary>
		/// The playback scene (see OpenSongTests.PlaybackScene) with the song analysis popup and its row prefabs; the karaoke
		/// view's analysis button starts hidden.
		/// </summary>
		public class AnalysisScene : OpenSongTests.PlaybackScene
		{
			/// <summary>
			/// The base playback scene is built first, so the KaraokeView looked up at the end
			/// already exists.
			/// </summary>
			protected override void Scene(Transform gui)
			{
				base.Scene(gui);
				var prefabs = new GameObject("Prefabs");
				// The holder is made inactive, so the bar and data rows built under it stay
				// inactive templates for the panel to copy.
				prefabs.SetActive(false);
				var panel = (AnalysisPanel)PlayerTests.Build(typeof(AnalysisPanel), "SongAnalysis", gui, prefabs.transform);
				panel.Type = PanelType.SongAnalysis;
				panel.exibitionType = PanelExibitionType.ADDITIVE;
				Set(panel, "chartEntryPrefab", PlayerTests.Build(typeof(BarPerformanceDisplay), "Bar", prefabs.transform, prefabs.transform).gameObject);
				Set(panel, "additionalDataPrefab", PlayerTests.Build(typeof(AditionalDataDisplay), "Data", prefabs.transform, prefabs.transform).gameObject);
				// The button starts hidden, so the test can show that finishing a take is what
				// reveals it.
				Get<GameObject>(gui.GetComponentInChildren<KaraokeView>(true), "analysisButton").SetActive(false);
			}
		}

		readonly AnalysisScene app;

		public AnalysisTests(AnalysisScene app)
		{
			this.app = app;
		}

		[Fact]
		public void KaraokeTakeOfALessonSongIsAnalysedShownAndSavedOnConfirm()
		{
			LogIn();
			UserSong lesson = DataManager.Instance.MyLocalSongs(Gui.UserProfile).First(s => s.SongInfo.ServerGUID == "107");
			OpenSongTests.Open(() => SongSelectionManager.Instance.SelectUserSong(lesson));
			AnalysisPanel analysis = Gui.GetPanel<AnalysisPanel>(PanelType.SongAnalysis);
			// The microphone name is set only while the take is recorded. The finally block
			// removes the variable (setting null deletes it) even if recording throws, so later
			// tests start without a microphone.
			Environment.SetEnvironmentVariable("UNITY_MICROPHONE", "Test microphone");
			KaraokeView karaoke;
			try
			{
				karaoke = PlayerTests.RecordTake(OpenSongTests.Panel.Player);
			}
			finally
			{
				Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
			}

			Assert.True(Get<GameObject>(karaoke, "analysisButton").activeSelf);
			karaoke.OnAnalysisButtonPressed();
			Until(() => analysis.IsActive);
			List<BarPerformanceDisplay> bars = Get<List<BarPerformanceDisplay>>(analysis, "barPerformancesEntries");
			// A take with no bar played gives the summary "0 of 4 bars played", one row per bar,
			// and every row's pitch image pure red (RGBA 1, 0, 0, 1).
			Assert.Equal("0 of 4 bars played", Get<Text>(analysis, "messageText").text);
			Assert.Equal(4, bars.Count);
			Assert.All(bars, bar => Assert.Equal(new Color(1f, 0f, 0f, 1f), Get<Image>(bar, "pitch").color));

			// The save count is read before confirming, so the wait below passes only once a new
			// successful save request is logged, not because of an earlier one.
			int saved = app.Count("POST /api/recordings/save 200");
			analysis.ClosePerformance(true);
			Until(() => app.Count("POST /api/recordings/save 200") > saved);
		}
	}
}
