/*
 * Coordinates song playback in a Unity scene by creating a DalnodexPlayer, a MusicView and an
 * AudioDataPlayer from prefabs and wiring them together. Initialize must run before any other
 * member, since nearly all of them dereference those instances. LoadSong first calls UnloadSong to
 * reset transport, notation and per-channel mixer state, then hands the package to
 * PlaybackLoader.Extract. After a successful extraction it may ask InstrumentDownloader for
 * missing instruments before loading the song into the player and the notation into the view.
 * SongData, ReadmeText and the cached channel list are only replaced when the player reports
 * success, and SetLoading(true) from UnloadSong is paired with SetLoading(false) on every path
 * that completes loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Component_Gakufu;
using Component_Ongaku;
using Component_SongPlayer;
using Component_MusicView.Notation;
using Component_MusicView.Viewer;
using JetBrains.Annotations;
using Ongaku.Data;
using Ongaku.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Component_DorderiaPlayer
{
	public class PlaybackController : MonoBehaviour
	{
		public event Action KaraokeModeChanged;
		public event Action RequestGotoKaraoke;
		public event Action RequestGotoPage;
		public event Action<bool> SetLoading;

		[SerializeField]
		AudioDataPlayer audioPlayerPrefab;

		public AudioDataPlayer AudioPlayer { get; private set; }

		public bool AutoHideInterface { get; set; }

		public bool HideKeyName { get; private set; }

		[SerializeField]
		InfoDialog info;

		public InfoDialog Info => info;

		bool inKaraokeMode;

		public bool Initialized { get; private set; }

		/// <summary>
		/// The setter raises KaraokeModeChanged on every assignment, even when the value does not
		/// change; while true, seeks requested by MusicView are ignored.
		/// </summary>
		public bool InKaraokeMode
		{
			get => inKaraokeMode;
			set
			{
				inKaraokeMode = value;
				KaraokeModeChanged?.Invoke();
			}
		}

		public Action<List<BankProgramIndex>, Action> InstrumentDownloader { get; set; }

		/// <summary>
		/// True only when the view has notation, the current mode is a score or tab mode, and that
		/// notation holds score or tab data for the current channel; any other mode returns false.
		/// </summary>
		public bool IsCurrentlyOnMusicXml
		{
			get
			{
				if (MusicView.Notation != null)
				{
					ScoreData score = null;
					if (MusicViewModeHelper.IsScore(MusicView.CurrentMode))
					{
						score = MusicView.Notation.GetScore(MusicView.Channel);
					}
					else if (MusicViewModeHelper.IsTab(MusicView.CurrentMode))
					{
						score = MusicView.Notation.GetTab(MusicView.Channel);
					}
					return score != null;
				}
				return false;
			}
		}

		[SerializeField]
		DalnodexPlayer dalnodexPlayerPrefab;

		public DalnodexPlayer DalnodexPlayer { get; private set; }

		[SerializeField]
		Transform musicViewContainer;
		[SerializeField]
		MusicView musicViewPrefab;

		public MusicView MusicView { get; private set; }

		/// <summary>
		/// Converts between an int and ScoreNoteNameMode, so it needs MusicView to exist and any
		/// int is cast without range checking.
		/// </summary>
		public int NoteNameMode
		{
			get => (int)MusicView.NoteNameMode;
			set => MusicView.NoteNameMode = (ScoreNoteNameMode)value;
		}

		public bool PreferScore { get; private set; }

		[SerializeField]
		ProgressDialog progress;

		public ProgressDialog Progress => progress;

		[SerializeField]
		QuestionDialog question;

		public QuestionDialog Question => question;

		public string ReadmeText { get; private set; }

		List<Ongaku.Data.SongData.Channel> songChannels;
		/// <summary>
		/// Built lazily and cached until LoadSong succeeds or UnloadSong runs, both of which reset
		/// the cache to null. Example: SongData with zero channels and MusicXML drums yields only a
		/// drums channel, while no SongData at all yields clones of the default channels. Defaults
		/// and the drums channel are cloned so that edits do not alter the shared static values.
		/// </summary>
		public IList<Ongaku.Data.SongData.Channel> SongChannels
		{
			get
			{
				if (songChannels != null)
				{
					return songChannels;
				}

				songChannels = new List<Ongaku.Data.SongData.Channel>();
				if (SongData == null)
				{
					songChannels.AddRange(Ongaku.Data.SongData.DefaultChannels.Select(c => c.Clone()));
				}
				else
				{
					bool hasNoChannels = SongData.Channels == null || SongData.ChannelsCount == 0;
					bool needsDrums = SongData.HasMusicXmlDrums();

					if (hasNoChannels)
					{
						if (!needsDrums)
						{
							songChannels.AddRange(Ongaku.Data.SongData.DefaultChannels.Select(c => c.Clone()));
						}
					}
					else
					{
						songChannels.AddRange(SongData.Channels);
					}

					if (needsDrums)
					{
						songChannels.Add(Ongaku.Data.SongData.DrumsChannel.Clone());
					}
				}
				return songChannels;
			}
		}

		public SongData SongData { [CanBeNull] get; private set; }

		/// <summary>
		/// The progress dialog gets the first chance to consume the escape, then the question
		/// dialog; false means neither was active or neither handled it.
		/// </summary>
		public bool Escape()
		{
			if (Progress.gameObject.activeInHierarchy)
			{
				if (Progress.Escape())
				{
					return true;
				}
			}
			if (Question.gameObject.activeInHierarchy)
			{
				if (Question.Escape())
				{
					return true;
				}
			}

			return false;
		}

		public bool GetAudible(int channel)
		{
			return DalnodexPlayer.GetAudible(channel);
		}

		public bool GetMute(int channel)
		{
			return DalnodexPlayer.GetMute(channel);
		}

		public bool GetSolo(int channel)
		{
			return DalnodexPlayer.GetSolo(channel);
		}

		public float GetVolume(int channel)
		{
			return DalnodexPlayer.GetVolume(channel);
		}

		/// <summary>
		/// Instances are created before InitializeMusic because it subscribes to their events, and
		/// Initialized is set only after all wiring has finished.
		/// </summary>
		public void Initialize(bool isTablet, [NotNull] InstrumentLoader[] loaders)
		{
			AutoHideInterface = true;

			DalnodexPlayer = Instantiate(dalnodexPlayerPrefab);
			MusicView = Instantiate(musicViewPrefab, musicViewContainer, false);
			AudioPlayer = Instantiate(audioPlayerPrefab);
			AudioPlayer.Initialize();

			InitializeMusic(isTablet, loaders);
			Initialized = true;
		}

		public void LoadSong(SongPackage songPackage, Action<bool> callback = null)
		{
			UnloadSong();

			PlaybackLoader.Extract(songPackage, (song, data, notation) =>
			{
				// Extraction failed; UnloadSong has already cleared the song state, so only
				// loading is ended and failure reported.
				if (song == null || data == null || notation == null)
				{
					SetLoading?.Invoke(false);
					callback?.Invoke(false);
					return;
				}

				// These two flags are assigned before the player load, so they change even when
				// DalnodexPlayer.LoadSong later fails.
				PreferScore = data.PreferScore;
				HideKeyName = data.HideKeyName;

				// Wrapped in a delegate so it can run either right away or after the instrument
				// download finishes.
				Action loadSong = () => DalnodexPlayer.LoadSong(song, success =>
				{
					if (success)
					{
						// Update our members only on success
						ReadmeText = songPackage.ReadmeText;
						SongData = data;
						songChannels = null;

						MusicView.SetNotation(notation);
					}
					else
					{
						Debug.Log("INFO: Failed to load song and instruments");
					}

					SetLoading?.Invoke(false);
					callback?.Invoke(success);
				});

				// Refresh loaders so the updated list contains any
				// newly added instruments
				DalnodexPlayer.RefreshLoaders();

				// From the data specified in SongData,
				// check for any instrument not yet downloaded
				List<BankProgramIndex> missingInstruments = DalnodexPlayer.CheckForMissingInstruments(song);
				// Ask the downloader to fetch them
				// and continue loading in its callback
				if (missingInstruments.Count > 0 && InstrumentDownloader != null)
				{
					// Loaders are refreshed again so that instruments fetched by the downloader
					// are visible to the player. Without a downloader the song loads even if
					// instruments are missing.
					InstrumentDownloader(missingInstruments, () =>
					{
						DalnodexPlayer.RefreshLoaders();
						loadSong();
					});
				}
				else
				{
					loadSong();
				}
			});
		}

		public void OnPageButtonPressed()
		{
			RequestGotoPage?.Invoke();
		}

		public void OnRecordButtonPressed()
		{
			// Asks for confirmation; only on a yes answer with a RequestGotoKaraoke subscriber is
			// navigation requested and the karaoke event triggered. InKaraokeMode itself is not
			// changed here.
			string title = $"Start Recording";
			Question.Show(title,
				"Do you want to record the song using the current audio and notation settings? "
				+ $"The use of headphones is recommended!",
				answer =>
				{
					if (answer && RequestGotoKaraoke != null)
					{
						// Switch to karaoke mode
						RequestGotoKaraoke();
						PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeMode, true);
					}
				});
		}

		public void SetMute(int channel, bool value)
		{
			DalnodexPlayer.SetMute(channel, value);
		}

		public void SetSolo(int channel, bool value)
		{
			DalnodexPlayer.SetSolo(channel, value);
		}

		public void SetVolume(int channel, float value)
		{
			DalnodexPlayer.SetVolume(channel, value);
		}

		public void UnloadSong()
		{
			SetLoading?.Invoke(true);

			// An active loop is ended through the view before playback is stopped.
			if (DalnodexPlayer.IsLooping)
			{
				MusicView.StopLooping();
			}

			// The metronome setting is read from PlayerPrefs on every unload: it is on only if the
			// "metronome" key exists with a value above zero.
			DalnodexPlayer.Metronome = PlayerPrefs.HasKey("metronome") && PlayerPrefs.GetInt("metronome") > 0;
			if (DalnodexPlayer.IsPlaying)
			{
				DalnodexPlayer.Stop();
			}

			MusicView.SetNotation(null);
			MusicView.Show(1);
			MusicView.SetTranspose(0);

			// Note: reset all song related members
			DalnodexPlayer.LoadSong(null, null);
			DalnodexPlayer.Transpose = 0;
			DalnodexPlayer.Speed = 1;
			// Resets the mixer for channels 1 through 16 inclusive: full volume, unmuted, no solo.
			for (int i = 1; i <= 16; i++)
			{
				DalnodexPlayer.SetVolume(i, 1);
				DalnodexPlayer.SetMute(i, false);
				DalnodexPlayer.SetSolo(i, false);
			}
			ReadmeText = null;
			SongData = null;
			songChannels = null;
		}

		[UsedImplicitly]
		public void UpdateResolution()
		{
			MusicView.UpdateResolution();
		}

		/// <summary>
		/// Routes view interaction to the player: seeks are forwarded unless in karaoke mode, and
		/// Loop's show flag chooses start or stop looping. The view polls playing state, position
		/// and beats through the given delegates, and each Processed event from the player triggers
		/// a view update.
		/// </summary>
		void InitializeMusic(bool isTablet, [NotNull] InstrumentLoader[] loaders)
		{
			DalnodexPlayer.Initialize(loaders);
			// Player Setup
			MusicView.Seek += tick =>
			{
				if (InKaraokeMode)
				{
					return;
				}
				DalnodexPlayer.Seek(tick);
			};
			MusicView.Loop += (show, start, end) =>
			{
				if (show)
				{
					DalnodexPlayer.StartLooping(start, end);
				}
				else
				{
					DalnodexPlayer.StopLooping();
				}
			};
			MusicView.Initialize(isTablet,
				() => DalnodexPlayer.IsPlaying,
				() => DalnodexPlayer.CurrentPosition,
				() => DalnodexPlayer.CurrentBeats);
			DalnodexPlayer.Processed += () => { MusicView.OnAudioProcessed(); };
		}
	}
}
