/*
 * Playback panel that drives a SongPackagePlayer and turns what happens in it into app events.
 * LoadSong stores the song and the opening time and reports the opening. Close reports the closing
 * with that same time and unloads the song, and quitting the app reports how long the panel was
 * open. Player events arrive through a static hook that is subscribed only while the panel is
 * enabled. Lesson songs can be recorded and sent for analysis, with the result shown and the
 * recording saved on request.
 */
using System;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using Component_DorderiaPlayer;
using Ongaku.IO;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// The playback screen (PanelType.Playback), hosting the player; tells the app what the user does in it.
	/// </summary>
	public class PlaybackPanel : BasePanel, EscapePossibleInterface
	{
		[SerializeField]
		private SongPackagePlayer songPackagePlayer;

		private UserSong song;
		private DateTime openedTime;
		/// <summary>
		/// Last loop range the player reported; PlaybackLooped events send it, so before any range
		/// arrives they carry default values.
		/// </summary>
		private PlaybackEvents.Pair<int, int> loop;

		public SongPackagePlayer Player
		{
			get { return songPackagePlayer; }
		}

		public override void Setup()
		{
			songPackagePlayer.Initialize(ScreenHelper.IsTablet(), PlaybackLoader.Local(true), PlaybackLoader.Local(false));
			// The lambda reads the song field when playback ends, so it reports whichever song is
			// loaded at that moment.
			songPackagePlayer.Controller.DalnodexPlayer.PlaybackEnded += () => PostEvent(new OnSendPlayedFullSong { Song = song });
			songPackagePlayer.Analyse += Analyse;
			base.Setup();
		}

		public override void Open()
		{
			base.Open();
			ScreenHelper.ForceLandscape();
			ScreenTransition.Instance.FadeIn();
		}

		public override void Close()
		{
			// With no song loaded, nothing is reported or unloaded, so a second Close skips this
			// block.
			if (song != null)
			{
				// A song that is still playing first reports play turned off.
				if (songPackagePlayer.Controller.DalnodexPlayer.IsPlaying)
				{
					PostEvent(new OnSendPlayEnabled { Enabled = false });
				}
				PostEvent(new OnSendPlaybackPanelOpenedOrClosed { Opened = false, Song = song, DateTime = openedTime });
				// Clearing the song ends the session, so OnApplicationQuit reports nothing
				// afterwards.
				song = null;
				songPackagePlayer.UnloadSong();
			}
			base.Close();
		}

		public void Escape()
		{
			// The player gets the escape first; only when it returns false does back leave for the
			// main and menu panels.
			if (!songPackagePlayer.Escape())
			{
				GuiManager.Instance.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
			}
		}

		public void LoadSong(UserSong userSong, SongPackage songPackage)
		{
			song = userSong;
			openedTime = DateTime.Now;
			// The opening event carries the same time later sent on close, so the two can be
			// paired.
			PostEvent(new OnSendPlaybackPanelOpenedOrClosed { Opened = true, Song = song, DateTime = openedTime });
			// Analysis is enabled only for lesson songs.
			songPackagePlayer.EnableSongAnalysis(userSong.SongInfo.IsLessonFlag);
			songPackagePlayer.LoadSong(songPackage);
		}

		private void Analyse(string path, float duration)
		{
			// Profile and song are read when the recording arrives, so both must still be set. The
			// duration is rounded, so 12.6 seconds gives 13.
			string user = GuiManager.Instance.UserProfile.ProfileGuid;
			SongInfo info = song.SongInfo;
			int seconds = Mathf.RoundToInt(duration);
			DataManager.Instance.SendRecordingForAnalysis(user, info.LessonServerGUID, info.ServerGUID, seconds, "0", path, (success, performance) =>
			{
				if (!success)
				{
					// A failed upload shows the server error message and no analysis panel.
					PostEvent(new OnSendDisplayableMessage { TheMessage = DisplayableMessage.ServerError });
					return;
				}
				AnalysisPanel.Show(performance, save =>
				{
					if (save)
					{
						// Runs only if the user chooses to save in the analysis panel, and sends
						// the same user, IDs, seconds and path as the analysis call.
						DataManager.Instance.SaveRecording(user, info.LessonServerGUID, info.ServerGUID, seconds, "0", path, null);
					}
				});
			});
		}

		public void AutoShowHelp()
		{
			// The flag is cleared before help shows, so automatic help appears only the first
			// time.
			PlayerPreferencesManager.IsFirstTimeInPlayback = false;
			songPackagePlayer.View.ButtonHelpPressed();
		}

		private void OnEnable()
		{
			// Subscribed only while enabled, so a disabled panel ignores player events.
			PlaybackEvents.Event += OnPlaybackEvent;
		}

		private void OnDisable()
		{
			PlaybackEvents.Event -= OnPlaybackEvent;
		}

		private void OnApplicationQuit()
		{
			if (song != null)
			{
				// Duration runs from LoadSong to quit; opened 90.5 seconds earlier gives 90.5.
				PostEvent(new OnSendPlaybackPanelDuration { Duration = (float)(DateTime.Now - openedTime).TotalSeconds, Song = song, DateTime = openedTime });
			}
		}

		private void OnPlaybackEvent(PlaybackEvents.Events type, object value)
		{
			switch (type)
			{
				case PlaybackEvents.Events.PlaybackState:
					// Only the bool part of the pair is used.
					PostEvent(new OnSendPlayEnabled { Enabled = ((PlaybackEvents.Pair<bool, int>)value).A });
					break;
				case PlaybackEvents.Events.Speed:
					PlaybackEvents.Pair<float, float> speed = (PlaybackEvents.Pair<float, float>)value;
					PostEvent(new OnSpeedChanged { speedValue = speed.A, tempoValue = speed.B });
					break;
				case PlaybackEvents.Events.Metronome:
					// Only switching the metronome on is reported.
					if ((bool)value)
					{
						PostEvent(new OnMetronomeOn());
					}
					break;
				case PlaybackEvents.Events.LoopRange:
					loop = (PlaybackEvents.Pair<int, int>)value;
					break;
				case PlaybackEvents.Events.PlaybackLooped:
					PostEvent(new OnLoopPlayed { loopStart = loop.A, loopEnd = loop.B });
					break;
				case PlaybackEvents.Events.KaraokeShare:
					PostEvent(new OnKaroakeShare());
					break;
			}
		}
	}
}
