/*
 * Drives the song player through a hand-built scene. Build creates a component and fills its empty
 * serialized references with child objects, and Scene and Player assemble the player as the app
 * holds it. Song packages are written as zips into a temporary directory and opened from there.
 * Each test loads a package with Loaded, then presses view buttons and advances PlayerLoop so
 * playback, animations and background work run. The constructor points the persistent data path at
 * the temporary directory and records playback events; Dispose undoes this, resets the sound
 * switch and the player loop, and deletes the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using Component_DorderiaPlayer;
using Component_Ongaku;
using NAudio.Midi;
using NAudio.Wave;
using Ongaku.Data;
using Ongaku.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static briraTix.Tests.ScreensTests;

namespace briraTix.Tests
{
	[Collection("PlayerLoop")]
	public class PlayerTests : IDisposable
	{
		/// <summary>
		/// Output sample rate that Player sets before building the player.
		/// </summary>
		private const int Rate = 48000;
		/// <summary>
		/// A fresh temporary directory per test instance, holding the persistent data, instrument
		/// bundles, packages and saved takes.
		/// </summary>
		private readonly string dir = Directory.CreateTempSubdirectory("player-tests").FullName;
		/// <summary>
		/// Parent for objects built as prefabs; the constructor makes it inactive.
		/// </summary>
		private readonly GameObject prefabs = new GameObject("Prefabs");
		/// <summary>
		/// Every event type raised, in order and with repeats, while values keeps only the latest
		/// value for each type.
		/// </summary>
		private readonly List<PlaybackEvents.Events> events = new List<PlaybackEvents.Events>();
		private readonly Dictionary<PlaybackEvents.Events, object> values = new Dictionary<PlaybackEvents.Events, object>();

		public PlayerTests()
		{
			prefabs.SetActive(false);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
			PlaybackEvents.Event += OnEvent;
		}

		public void Dispose()
		{
			PlaybackEvents.Event -= OnEvent;
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
			Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
			Component_DorderiaPlayer.Sounds.IsEnabled = true;
			PlayerLoop.Reset();
			Directory.Delete(dir, true);
		}

		private void OnEvent(PlaybackEvents.Events type, object value)
		{
			events.Add(type);
			values[type] = value;
		}

		/// <summary>
		/// A 4 by 4 sprite over a new texture, used wherever a Sprite is needed.
		/// </summary>
		private static Sprite Blank() => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

		/// <summary>
		/// True for types in UnityEngine namespaces. Build stops walking base types at these, and
		/// Ancestor never searches for them.
		/// </summary>
		private static bool Engine(Type type) => (type.Namespace ?? "").StartsWith("UnityEngine");

		/// <summary>
		/// Returns the nearest component of the type on transform or its parents, or null. Engine
		/// types always give null, so Build always makes new ones for them.
		/// </summary>
		private static Component Ancestor(Type type, Transform transform)
		{
			for (; transform != null && !Engine(type); transform = transform.parent)
			{
				if (transform.gameObject.GetComponent(type) is Component component)
				{
					return component;
				}
			}
			return null;
		}

		/// <summary>
		/// What a scene or prefab would hold: every empty serialized reference gets a child object of its type (an ancestor
		/// of that type when there is one; prefabs under an inactive holder), sprites get blank sprites, music fonts
		/// a test font, and popups an Animator.
		/// </summary>
		internal static Component Build(Type type, string name, Transform parent, Transform prefabs)
		{
			// Created with a RectTransform so sizeDelta can be set and UI components fit.
			var gameObject = new GameObject(name, typeof(RectTransform));
			// Kept inactive while its references are filled, so activating it at the end happens
			// with every field set.
			gameObject.SetActive(false);
			gameObject.transform.SetParent(parent, false);
			((RectTransform)gameObject.transform).sizeDelta = new Vector2(600, 100);
			// Reuses a component the object already has, so asking for Transform returns the
			// existing RectTransform.
			var component = gameObject.GetComponent(type) ?? gameObject.AddComponent(type);
			if (component is Selectable selectable)
			{
				// Selectables get an Image child as their target graphic.
				selectable.targetGraphic = (Graphic)Build(typeof(Image), "image", gameObject.transform, prefabs);
			}
			// Covers the fields declared on the type and on each base type up to the first
			// UnityEngine one.
			for (var t = type; !Engine(t); t = t.BaseType)
			{
				foreach (var field in t.GetFields(Fields))
				{
					var current = field.GetValue(component);
					// Only public or SerializeField fields that are empty get filled. Unity
					// objects are tested with their own != so a destroyed object counts as empty.
					if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || (current is Object o ? o != null : current != null))
					{
						continue;
					}
					var fieldType = field.FieldType;
					var element = fieldType.GetElementType();
					object value = null;
					if (fieldType == typeof(Sprite))
					{
						value = Blank();
					}
					else if (fieldType == typeof(Sprite[]))
					{
						// Sprite arrays get sixteen blank sprites.
						value = Enumerable.Range(0, 16).Select(_ => Blank()).ToArray();
					}
					else if (fieldType == typeof(Component_Gakufu.MusicFont))
					{
						// Music fonts come from the test font that GakufuTests builds.
						value = GakufuTests.NewMusicFont();
					}
					else if (fieldType == typeof(GameObject))
					{
						// GameObject fields get a plain child named after the field.
						value = Build(typeof(Transform), field.Name, gameObject.transform, prefabs).gameObject;
					}
					else if (fieldType.IsArray && typeof(Component).IsAssignableFrom(element))
					{
						// Component arrays get three children, named by the field name plus 0, 1
						// and 2.
						var array = Array.CreateInstance(element, 3);
						for (var i = 0; i < 3; i++)
						{
							array.SetValue(Build(element, field.Name + i, gameObject.transform, prefabs), i);
						}
						value = array;
					}
					else if (typeof(Component).IsAssignableFrom(fieldType))
					{
						// An ancestor of the field's type is reused when there is one, which links
						// a child back to the object holding it. Otherwise a new one is built,
						// under the inactive prefabs holder when the field name ends in Prefab.
						value = Ancestor(fieldType, parent) ?? Build(fieldType, field.Name, field.Name.EndsWith("Prefab") ? prefabs : gameObject.transform, prefabs);
					}
					// Fields of any other type keep their empty value.
					if (value != null)
					{
						field.SetValue(component, value);
					}
				}
			}
			// A public OnAnimationClosed method marks a popup, which also gets an Animator; the
			// settings test relies on it.
			if (type.GetMethod("OnAnimationClosed") != null)
			{
				gameObject.AddComponent<Animator>();
			}
			gameObject.SetActive(true);
			return component;
		}

		/// <summary>
		/// A T holding the player as a scene holds it: the player's dialogs are the app's modal panels.
		/// </summary>
		internal static T Scene<T>(Transform parent, Transform prefabs) where T : Component
		{
			// The built T must hold a SongPackagePlayer among its children, active or not.
			var built = (T)Build(typeof(T), typeof(T).Name, parent, prefabs);
			var player = built.GetComponentInChildren<SongPackagePlayer>(true);
			// The controller's info, progress and question dialogs take the modal panel types, so
			// the app's Gui finds them as its modal panels.
			player.Controller.Info.Type = PanelType.ModalPanel;
			player.Controller.Progress.Type = PanelType.ModalProgress;
			player.Controller.Question.Type = PanelType.ModalYesNoPanel;
			// Adds a Text label under the prototype toggle of the instrument buttons.
			Build(typeof(Text), "label", Get<ToggleButton>(Get<ChannelToggle>(player.View, "instrumentButtons"), "prototype").transform, prefabs);
			return built;
		}

		/// <summary>
		/// The player as the app holds it: under the GuiManager that knows the player's dialogs as the app's modal panels.
		/// </summary>
		private SongPackagePlayer Player()
		{
			AudioSettings.outputSampleRate = Rate;
			// Writes a piano bundle and a metronome bundle into the Instruments/Windows folder of
			// the persistent data path.
			AudioTests.Bundles(Path.Combine(dir, "Instruments", "Windows"), "0-0 Piano", "d127-127 Metronome");
			var root = new GameObject("Gui");
			var player = Scene<SongPackagePlayer>(root.transform, prefabs.transform);
			// The GuiManager is added disabled, and every panel under the root, inactive ones
			// included, is then set up by hand.
			root.AddComponent<GuiManager>().enabled = false;
			Array.ForEach(root.GetComponentsInChildren<BasePanel>(true), panel => panel.Setup());
			player.Initialize(false, PlaybackLoader.Local(false));
			return player;
		}

		/// <summary>
		/// Opens the karaoke view from the playback view and records a take over the backing track (needs UNITY_MICROPHONE).
		/// </summary>
		internal static KaraokeView RecordTake(SongPackagePlayer player)
		{
			var controller = player.Controller;
			var karaoke = Get<KaraokeView>(player, "karaokeView");
			var mixer = controller.AudioPlayer.Mixer;
			// Pressing record asks a question first. Answering yes and ending its close animation
			// by hand switches to karaoke mode.
			player.View.OnRecordButtonPressed();
			controller.Question.ButtonPressed(true);
			controller.Question.OnAnimationClosed();
			Assert.True(karaoke.gameObject.activeSelf && controller.InKaraokeMode && !player.View.gameObject.activeSelf);
			// One mixer layer must be ready before recording starts, and the take adds a second.
			Assert.True(PlayerLoop.RunUntil(() => mixer.Layers.Count == 1));

			karaoke.OnRecordButtonPressed();
			// About 1.5 seconds of recording while the mixer plays.
			PlayerLoop.Run(1.5f);
			Assert.True(mixer.IsPlaying);
			karaoke.OnRecordButtonPressed();
			Assert.Equal(2, mixer.Layers.Count);
			return karaoke;
		}

		/// <summary>
		/// song.json with one channel, number 1, labelled Lead with Keys notation.
		/// </summary>
		private const string Lead = "{\"channels\":[{\"channel\":1,\"label\":\"Lead\",\"notation\":\"Keys\"}]}";

		/// <summary>
		/// A full package: metadata, the Lead channel, an eight-note MIDI scale from 60 to 72,
		/// lyrics whose first two lines are blank, and a readme.
		/// </summary>
		private string Song() => Package(
			Text("info.json", "{\"artist\":\"Singer\",\"songName\":\"Test\",\"year\":\"1999\"}"),
			Text("song.json", Lead),
			("song.mid", Midi(60, 62, 64, 65, 67, 69, 71, 72)),
			Text("lyrics.csv", "\n\nla,la"),
			Text("readme.txt", "Read me"));

		/// <summary>
		/// LoadSong reports through a callback. The loop runs until the callback has been called,
		/// and the load must have succeeded.
		/// </summary>
		private static SongPackagePlayer Loaded(SongPackagePlayer player, SongPackage package)
		{
			bool? loaded = null;
			player.LoadSong(package, ok => loaded = ok);
			Assert.True(PlayerLoop.RunUntil(() => loaded != null) && loaded.Value);
			return player;
		}

		private static byte[] Midi(params int[] notes) => AudioTests.Midi(false, notes);

		/// <summary>
		/// One middle C a beat at the given tempo, with time signatures as (tick, numerator, denominator as a power of two).
		/// </summary>
		private static byte[] Meters(int bpm, int beats, params (int tick, int numerator, int denominator)[] meters)
		{
			// Starts from the one-note-per-beat MIDI and adds meta events to its first track.
			var midi = new MidiFile(new MemoryStream(Midi(Enumerable.Repeat(60, beats).ToArray())), false);
			// Tempo is in microseconds per quarter note, so 120 bpm gives 500000.
			midi.Events[0].Add(new TempoEvent(60000000 / bpm, 0));
			foreach (var (tick, numerator, denominator) in meters)
			{
				// The denominator is a power of two, so (6, 3) is 6/8. 24 and 8 fill the MIDI
				// clocks-per-click and 32nds-per-quarter fields.
				midi.Events[0].Add(new TimeSignatureEvent(tick, numerator, denominator, 24, 8));
			}
			// Puts the added events in order before export.
			midi.Events.PrepareForExport();
			var stream = new MemoryStream();
			MidiFile.Export(stream, midi.Events);
			return stream.ToArray();
		}

		/// <summary>
		/// Each package is a new zip with a unique name in the test directory; the path is
		/// returned.
		/// </summary>
		private string Package(params (string name, byte[] data)[] entries) => AudioTests.Zip(Path.Combine(dir, Guid.NewGuid() + ".zip"), entries);

		private static (string, byte[]) Text(string name, string text) => (name, Encoding.UTF8.GetBytes(text));

		private static SongPackage Open(string path)
		{
			// The package is read while the zip is open, and the reader is disposed once
			// SongPackage.Open returns.
			using (var reader = new ZipReader(File.OpenRead(path)))
			{
				return SongPackage.Open(reader);
			}
		}

		[Fact]
		public void PackageOpensLoadsAndPlaysInThePlaybackView()
		{
			var player = Loaded(Player(), Open(Song()));
			var controller = player.Controller;
			var processed = 0;
			// Counts Processed callbacks to show audio was rendered.
			controller.DalnodexPlayer.Processed += () => processed++;

			Assert.NotNull(controller.MusicView.Notation);
			// The lyrics file starts with two blank lines, so a third argument of 0 gives nothing
			// and 2 gives both la syllables.
			Assert.Empty(controller.MusicView.Notation.GetLyrics(-1, 1, 0));
			Assert.Equal(new[] { "la", "la" }, controller.MusicView.Notation.GetLyrics(-1, 1, 2).Select(l => l.Text));
			Assert.Equal("Read me", controller.ReadmeText);
			Assert.Contains(PlaybackEvents.Events.SongLoaded, events);
			player.View.OnPlayButtonPressed();
			Assert.True(PlayerLoop.RunUntil(() => controller.DalnodexPlayer.IsPlaying));
			PlayerLoop.Run(0.5f);
			Assert.True(processed > 0 && controller.DalnodexPlayer.GetPeak(1) > 0f);
			// The play button is not toggled while playing; the next test shows it toggled when
			// paused.
			Assert.False(Get<ToggleButton>(player.View, "playButton").Toggled);
		}

		[Fact]
		public void ViewControlsDriveThePlayerAndTheViewsFollow()
		{
			var player = Loaded(Player(), Open(Song()));
			var view = player.View;
			var dalnodex = player.Controller.DalnodexPlayer;
			// Countdown is off, so playback starts on the first press.
			view.CountdownEnabled = false;

			view.OnPlayButtonPressed();
			PlayerLoop.Run(0.3f);
			Assert.True(dalnodex.IsPlaying && dalnodex.CurrentTick > 0);
			view.OnPlayButtonPressed();
			// The second press pauses, and the tick must not move during the next 0.1 seconds.
			var paused = dalnodex.CurrentTick;
			PlayerLoop.Run(0.1f);
			Assert.Equal(paused, dalnodex.CurrentTick);
			Assert.True(Get<ToggleButton>(view, "playButton").Toggled);

			var musicView = player.Controller.MusicView;
			var second = Get<System.Collections.IList>(musicView, "measures")[1] as Component_MusicView.Viewer.IMusicViewMeasure;
			// A click at the middle of the second measure, scaled by Zoom, seeks there. The
			// position lands between 2.2 and 2.8, and the Seek event carries 2.
			musicView.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2((second.X + second.Width / 2) * musicView.Zoom, 0) });
			Assert.InRange(dalnodex.CurrentPosition, 2.2f, 2.8f);
			Assert.Equal(2, values[PlaybackEvents.Events.Seek]);

			// The loop button cycles through selection, all and off.
			view.OnLoopButtonPressed();
			Assert.True(dalnodex.IsLooping);
			Assert.Equal("LOOP SELECTION", Get<Text>(view, "loopLabel").text);
			view.OnLoopButtonPressed();
			Assert.Equal("LOOP ALL", Get<Text>(view, "loopLabel").text);
			view.OnLoopButtonPressed();
			Assert.False(dalnodex.IsLooping);

			// Two steps down reach 90%, and twenty steps up stop at 150%.
			view.OnTempoButtonPressed(false);
			view.OnTempoButtonPressed(false);
			Assert.Equal(0.9f, dalnodex.Speed, 3);
			Assert.Equal("90%", Get<Text>(view, "speedLabel").text);
			for (var i = 0; i < 20; i++)
			{
				view.OnTempoButtonPressed(true);
			}
			Assert.Equal("150%", Get<Text>(view, "speedLabel").text);

			view.OnTransposeButtonPressed(true);
			Assert.Equal(1, dalnodex.Transpose);
			Assert.Equal("1", Get<Text>(view, "transposeLabel").text);
			// Notation transposition reaches the music view once the view is closed and reopened.
			view.SetNotationTranspose(true);
			view.Close();
			view.Open();
			Assert.Equal(1, Get<int>(musicView, "transpose"));

			var metronome = dalnodex.Metronome;
			view.OnMetronomeButtonPressed();
			Assert.Equal(!metronome, dalnodex.Metronome);
			// The metronome setting is saved in PlayerPrefs as 1 or 0.
			Assert.Equal(dalnodex.Metronome ? 1 : 0, PlayerPrefs.GetInt("metronome"));
			Assert.Equal(dalnodex.Metronome, Get<ToggleButton>(view, "metronomeButton").Toggled);
			Assert.Equal(16, events.Count(e => e == PlaybackEvents.Events.Speed));

			var hook = "";
			// The hook receives true when the page view opens and false when Escape returns to the
			// playback view; the bools appended to a string give TrueFalse.
			player.SetPageViewHook(open => hook += open);
			view.OnPageButtonPressed();
			Assert.True(Get<PageView>(player, "pageView").gameObject.activeSelf && !view.gameObject.activeSelf);
			Assert.True(player.Escape());
			Assert.True(view.gameObject.activeSelf);
			Assert.Equal("TrueFalse", hook);
		}

		[Fact]
		public void CountInAfterAMeterChangeCountsTheMeterAtThePlayhead()
		{
			// 4/4 from tick 0 and 6/8 from tick 1920, at 120 bpm over 16 beats.
			var player = Loaded(Player(), Open(Package(Text("song.json", Lead), ("song.mid", Meters(120, 16, (0, 4, 2), (1920, 6, 3))))));
			// Seeking to 2880, after the change at 1920, makes the count-in show 6, the numerator
			// of the meter at the playhead.
			player.Controller.DalnodexPlayer.Seek(2880);
			player.View.OnPlayButtonPressed();

			Assert.Equal("6", Get<Text>(Get<Countdown>(player.View, "countdown"), "label").text);
		}

		[Fact]
		public void VolumeSliderSetsTheChannelLevelAndSongInfoShowsTheInfoFields()
		{
			var player = Loaded(Player(), Open(Song()));
			var controller = player.Controller;
			var slider = Assert.Single(player.View.GetComponentsInChildren<VolumeSlider>(true), s => s.gameObject.activeSelf);

			Assert.Equal((1, "Lead"), (slider.Channel, slider.Label.text));
			slider.OnVolumeSliderValueChanged(0.5f);
			// A slider value of 0.5 gives a channel volume of about 0.316, not 0.5.
			Assert.Equal(0.316f, controller.GetVolume(1), 3);
			slider.OnMuteButtonPressed();
			Assert.True(controller.GetMute(1));
			// Moving the slider, even to 0, clears the mute and sets the volume.
			slider.OnVolumeSliderValueChanged(0f);
			Assert.False(controller.GetMute(1));
			Assert.Equal(0f, controller.GetVolume(1));

			player.View.ButtonSongInfoPressed();
			var info = Get<SongInfoPopup>(player.View, "songInfoPopup");
			// Fields absent from info.json, here the movie, show as N/A.
			Assert.Equal(("Test", "Singer", "1999", "N/A"), (Get<Text>(info, "SongName").text, Get<Text>(info, "Singer").text, Get<Text>(info, "Year").text, Get<Text>(info, "Movie").text));
			Assert.Contains(PlaybackEvents.Events.SongInfoPopup, events);
		}

		[Fact]
		public void KaraokeRecordsATakeShowsItInTheTracksAndSavesItAsWave()
		{
			// Recording needs a microphone name in UNITY_MICROPHONE, and Dispose clears it.
			Environment.SetEnvironmentVariable("UNITY_MICROPHONE", "Test microphone");
			// 76 bpm, five beats in 3/4.
			var player = Loaded(Player(), Open(Package(Text("song.json", Lead), ("song.mid", Meters(76, 5, (0, 3, 2))))));
			var mixer = player.Controller.AudioPlayer.Mixer;
			string shared = null;
			player.Share += path => shared = path;

			var karaoke = RecordTake(player);
			var voice = Get<KaraokeTracksViewItem>(Get<KaraokeTracksView>(karaoke, "tracksView"), "voiceTrack");
			Assert.NotEmpty(Get<List<float>>(Get<Waveform>(voice, "waveform"), "data"));

			karaoke.OnShareButtonPressed();
			// Sharing writes the mix in the background, with 30 passed to RunUntil as the limit
			// before the path must arrive.
			Assert.True(PlayerLoop.RunUntil(() => shared != null, 30));
			Assert.Equal(Path.Combine(dir, "Karaoke.wav"), shared);
			using (var reader = new WaveFileReader(shared))
			{
				Assert.Equal(2, reader.WaveFormat.Channels);
				// The file must be stereo, hold whole frames only, and match the mixer's duration
				// to one decimal place.
				Assert.Equal(0, reader.Length % reader.WaveFormat.BlockAlign);
				Assert.Equal(mixer.Duration, reader.TotalTime.TotalSeconds, 1);
			}
			Assert.Contains(PlaybackEvents.Events.KaraokeShare, events);
		}

		[Fact]
		public void PackageWithOnlyTheMidiLoadsDefaultsForTheMissingEntries()
		{
			// A package holding only song.mid.
			var package = Open(Package(("song.mid", Midi(60, 62))));

			Assert.Equal(Midi(60, 62), package.MidiBytes);
			// Without info.json, the language is Hindi, the genre Bollywood and the song name
			// empty. The other absent entries give zero counts or null.
			Assert.Equal("Hindi", package.MetaData.Language);
			Assert.Equal("Bollywood", package.MetaData.Genre);
			Assert.Equal("", package.MetaData.SongName);
			Assert.Equal(0, package.SongData.ChannelsCount);
			Assert.Equal(0, package.Chords.LineCount);
			Assert.Null(package.ReadmeText);
			Assert.Null(package.CoverBytes);
			Assert.Null(package.MusicXmlText);
		}

		[Fact]
		public void SavedPackageOpensAgainTheSame()
		{
			var package = Open(Package(
				Text("info.json", "{\"flg_premium\":1,\"artist\":\"Singer\",\"songName\":\"Test\",\"year\":\"1999\",\"tags\":[\"a\",\"b\"],\"version\":\"1.0\"}"),
				Text("song.json", "{\"preferScore\":true,\"channels\":[{\"channel\":1,\"label\":\"Lead\",\"notation\":\"Guitar\",\"tabTranspose\":2}],\"musicXml\":[{\"channel\":10,\"score\":[1],\"tab\":[]}]}"),
				("song.mid", Midi(60)),
				Text("chords.csv", "c;am|nc\n\ng#dim,Bbmaj7\n"),
				Text("lyrics.csv", "la\tla\n"),
				Text("readme.txt", "Read me")));
			var saved = new MemoryStream();
			using (var writer = new ZipWriter(saved))
			{
				package.Save(writer);
			}
			// Rewound only after the writer is disposed, so the zip is complete when read back.
			saved.Position = 0;
			using var reader = new ZipReader(saved);
			var again = SongPackage.Open(reader);

			// Save writes readme.txt before chords.csv and lyrics.csv, whatever order they came
			// in.
			Assert.Equal(new[] { "info.json", "song.json", "song.mid", "readme.txt", "chords.csv", "lyrics.csv" }, reader.FileNames);
			Assert.True(again.MetaData.IsPremium);
			// Version reads back as 3.2, not the 1.0 written in info.json.
			Assert.Equal(("Test", "Singer", "1999", "3.2"), (again.MetaData.SongName, again.MetaData.Artist, again.MetaData.Year, again.MetaData.Version));
			Assert.Equal(new[] { "a", "b" }, again.MetaData.Tags);
			Assert.True(again.SongData.PreferScore);
			var channel = Assert.Single(again.SongData.Channels);
			Assert.Equal((1, "Lead", "Guitar", 2), (channel.ChannelNumber, channel.Label, channel.Notation, channel.TabTranspose));
			// Channel 10 in the musicXml list makes HasMusicXmlDrums true.
			Assert.True(again.SongData.HasMusicXmlDrums());
			Assert.Equal(Midi(60), again.MidiBytes);
			Assert.Equal("Read me", again.ReadmeText);
			// Chords must be refreshed before reading. Semicolons, bars and commas all separate
			// chords, nc becomes N.C., a blank line gives an empty row, and names are spelled with
			// ♯, ♭, ° and M7.
			again.Chords.Refresh();
			Assert.Equal(new[] { "C", "Am", "N.C." }, again.Chords.Chords[0]);
			Assert.Empty(again.Chords.Chords[1]);
			Assert.Equal(new[] { "G♯°", "B♭M7" }, again.Chords.Chords[2]);
			// Lyrics are compared by their CSV form.
			Assert.Equal(package.Lyrics.ToCsv(), again.Lyrics.ToCsv());
		}

		[Fact]
		public void DispatcherRunsWorkInTheBackgroundAndItsResultOnTheMainThread()
		{
			var main = Thread.CurrentThread.ManagedThreadId;
			int worker = 0, done = 0;
			Dispatcher.Create();
			// The first action runs on a worker thread, and the second on the thread that runs the
			// player loop.
			Dispatcher.Run(() => worker = Thread.CurrentThread.ManagedThreadId, () => done = Thread.CurrentThread.ManagedThreadId);

			Assert.True(SpinWait.SpinUntil(() => worker != 0, 5000));
			// After the worker has finished, the completion still waits, because it runs only when
			// the player loop is advanced.
			Thread.Sleep(50);
			Assert.Equal(0, done);
			Assert.True(PlayerLoop.RunUntil(() => done != 0));
			Assert.NotEqual(main, worker);
			Assert.Equal(main, done);
		}

		[Fact]
		public void SettingsReopenedWhileClosingCloseAgain()
		{
			var view = Player().View;
			var settings = Get<SettingsPopup>(view, "settingsPopup");
			// A quarter-second close clip whose end event calls OnAnimationClosed, as the popup's
			// close animation would.
			var close = new AnimationClip { name = "Close", length = 0.25f };
			close.AddEvent(new AnimationEvent { functionName = "OnAnimationClosed", time = close.length });
			settings.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { close } };

			// Open, close, reopen while the close animation runs, then close again. After 0.5
			// seconds the popup must end up inactive.
			view.ButtonSettingsPressed();
			settings.Escape();
			view.ButtonSettingsPressed();
			settings.Escape();
			PlayerLoop.Run(0.5f);
			Assert.False(settings.gameObject.activeSelf);
		}
	}
}
