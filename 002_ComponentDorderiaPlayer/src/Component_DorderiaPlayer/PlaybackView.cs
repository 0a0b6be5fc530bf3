/*
 * Drives the player screen. It turns header button presses into calls on the controller's player
 * (DalnodexPlayer) and music view, keeps the labels and toggles in step with player state, and
 * raises a PlaybackEvents entry for each change the user makes. Initialize must run first: it
 * stores the controller, wires the player, view and child-control events, and initializes the
 * popups. Until the player has a song, HasSong makes most handlers do nothing. SongLoaded resets
 * the channel, mode and buttons for each new song. Open and Close show and hide the screen, and
 * each resets the notation-only transpose offset.
 */
using System;
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using Component_MusicView.Viewer;
using Ongaku.Data;
using Ongaku.IO;

namespace Component_DorderiaPlayer
{
    public class PlaybackView : MonoBehaviour
    {
        [NonSerialized]
        public bool CountdownEnabled = true;

        [SerializeField]
        public GameObject pageModeButton;

        private PlaybackController controller;

        /// <summary>
        /// The channel being viewed. SongLoaded replaces it with the song's first channel, and
        /// instrument presses change it. It drives both the notation lookup and MusicView.Show.
        /// </summary>
        private int channel = 4;

        [SerializeField]
        private Countdown countdown;

        [SerializeField]
        private Fader fader;

        [SerializeField]
        private GameObject headerLeftBlocker;

        [SerializeField]
        private GameObject headerRight;

        [SerializeField]
        private HelpPopup helpPopup;

        [SerializeField]
        private GameObject infoButton;

        [SerializeField]
        private InfoPopup infoPopup;

        [SerializeField]
        private ChannelToggle instrumentButtons;

        [SerializeField]
        private GameObject loading;

        [SerializeField]
        private ToggleButton loopButton;

        [SerializeField]
        private Text loopLabel;

        [SerializeField]
        private Metronome metronome;

        [SerializeField]
        private ToggleButton metronomeButton;

        /// <summary>
        /// Stored as an int but always read as the Mode enum (Score=0, Tab=1, Lyrics=2).
        /// ChangeChannel may overwrite it to fit the selected instrument.
        /// </summary>
        private int mode;

        [SerializeField]
        private ModeToggle modeButtons;

        [SerializeField]
        private ToggleButton playButton;

        [SerializeField]
        private ToggleButton recordButton;

        [SerializeField]
        private SettingsPopup settingsPopup;

        [SerializeField]
        private SongInfoPopup songInfoPopup;

        private SongPackage songPackage;

        [SerializeField]
        private Text speedLabel;

        [SerializeField]
        private Text transposeLabel;

        [SerializeField]
        private GameObject volumeButton;

        [SerializeField]
        private VolumePopup volumesPopup;

        /// <summary>
        /// Limit, in semitones in either direction, for both audio transpose and the notation-only
        /// offset, so each stays within -12..12.
        /// </summary>
        private const int MaxTranspose = 12;

        /// <summary>
        /// A notation-only shift that is added on top of the audio transpose when the music view is
        /// transposed. For example, audio transpose 2 with an offset of -1 displays the notes at 1.
        /// SettingsPopup reads it for its label.
        /// </summary>
        public int notationTransposeOffset = 0;

        public enum LoopMode
        {
            Off,
            Selection,
            All
        }

        public enum Mode
        {
            Score,
            Tab,
            Lyrics
        }

        [UsedImplicitly]
        public void ButtonHeaderLeftBlocker()
        {
            this.instrumentButtons.ClosePanel();
        }

        [UsedImplicitly]
        public void ButtonHelpPressed()
        {
            this.helpPopup.Show();
        }

        [UsedImplicitly]
        public void ButtonInfoPressed()
        {
            this.infoPopup.Show();
        }

        [UsedImplicitly]
        public void ButtonSettingsPressed()
        {
            this.settingsPopup.Show();
        }

        [UsedImplicitly]
        public void ButtonSongInfoPressed()
        {
            this.songInfoPopup.Show();
        }

        [UsedImplicitly]
        public void ButtonVolumePressed()
        {
            this.volumesPopup.Show();
        }

        public void Close()
        {
            // Velocity is cleared first, then any loop is cleared and playback is stopped, so the
            // view is left still and at rest before it is hidden. The notation transpose then
            // falls back to the audio transpose alone.
            this.controller.MusicView.ZeroVelocity();
            this.StopLooping();
            this.PlaybackStop();
            base.gameObject.SetActive(false);
            notationTransposeOffset = 0;
            this.controller.MusicView.SetTranspose(this.controller.DalnodexPlayer.Transpose);
        }

        public void CloseWithoutStop()
        {
            this.controller.MusicView.ZeroVelocity();
            base.gameObject.SetActive(false);
        }

        public bool Escape()
        {
            // Each open popup is tried in a fixed order, and the first active one consumes the
            // escape. The countdown is tried last. Returns false when nothing is open, which
            // leaves the escape for the caller to handle.
            if (this.songInfoPopup.gameObject.activeInHierarchy && this.songInfoPopup.Escape())
            {
                return true;
            }
            if (this.helpPopup.gameObject.activeInHierarchy && this.helpPopup.Escape())
            {
                return true;
            }
            if (this.volumesPopup.gameObject.activeInHierarchy && this.volumesPopup.Escape())
            {
                return true;
            }
            if (this.settingsPopup.gameObject.activeInHierarchy && this.settingsPopup.Escape())
            {
                return true;
            }
            if (this.infoPopup.gameObject.activeInHierarchy && this.infoPopup.Escape())
            {
                return true;
            }
            return this.countdown.gameObject.activeInHierarchy && this.countdown.Escape();
        }

        public void FocusOnMarker()
        {
            this.controller.MusicView.FocusOnMarker();
        }

        public void Initialize(PlaybackController controller)
        {
            this.controller = controller;
            this.controller.SetLoading += this.SetLoading;
            // When playback ends, a stopped state is reported with B set to the song's measure
            // count rather than to the current position.
            this.controller.DalnodexPlayer.PlaybackEnded += delegate
            {
                this.OnPlaybackEnded();
                int measureCount = this.controller.MusicView.Notation.Song.Measures.Count;
                PlaybackEvents.Trigger(PlaybackEvents.Events.PlaybackState, new PlaybackEvents.Pair<bool, int> { A = false, B = measureCount });
            };
            this.controller.DalnodexPlayer.PlaybackLooped += delegate
            {
                PlaybackEvents.Trigger(PlaybackEvents.Events.PlaybackLooped, null);
            };
            this.controller.MusicView.OnTapped += delegate
            {
                Sounds.Tap();
                // In karaoke mode a tap still plays the tap sound but raises no Seek event.
                // Otherwise the player's position, truncated to int, is reported.
                if (!this.controller.InKaraokeMode)
                {
                    int position = (int)this.controller.DalnodexPlayer.CurrentPosition;
                    PlaybackEvents.Trigger(PlaybackEvents.Events.Seek, position);
                }
            };
            this.controller.MusicView.LoopMeasure += delegate(bool value, int startMeasure, int endMeasure)
            {
                PlaybackEvents.Trigger(PlaybackEvents.Events.LoopRange, new PlaybackEvents.Pair<int, int> { A = startMeasure, B = endMeasure });
            };
            this.instrumentButtons.Initialize(this.controller);
            this.instrumentButtons.Pressed += this.OnInstrumentButtonPressed;
            this.instrumentButtons.Opened += delegate
            {
                OnInstrumentOpenedOrClosed(true);
            };
            this.instrumentButtons.Closed += delegate
            {
                OnInstrumentOpenedOrClosed(false);
            };
            this.modeButtons.Pressed += this.OnModeButtonPressed;
            this.fader.Initialize(this.controller);
            this.metronome.Initialize(this.controller);
            this.recordButton.SetToggle(true);
            this.settingsPopup.Initialize(this.controller);
            this.infoPopup.Initialize(this.controller);
            this.volumesPopup.Initialize(this.controller);
            this.songInfoPopup.SetSongPackage(null);
            // The loading indicator starts visible. The controller's SetLoading event, subscribed
            // above, turns it on and off after that.
            this.SetLoading(true);
        }

        public void OnInstrumentButtonPressed(int channel)
        {
            if (!this.HasSong())
            {
                return;
            }
            Sounds.Tap();
            this.ChangeChannel(channel, true);
            // The event carries this.channel after ChangeChannel has stored it, which is the value
            // just pressed.
            PlaybackEvents.Trigger(PlaybackEvents.Events.Channel, this.channel);
        }

        public void OnLoopButtonPressed()
        {
            if (!this.HasSong())
            {
                return;
            }
            Sounds.Tap();
            this.ToggleLoop();
            // Maps player and view state to LoopMode after the toggle: not looping gives Off (0),
            // looping all gives All (2), and any other looping gives Selection (1).
            LoopMode a = (LoopMode)(controller.DalnodexPlayer.IsLooping ? (controller.MusicView.IsLoopingAll ? 2 : 1) : 0);
            PlaybackEvents.Trigger(PlaybackEvents.Events.LoopMode, a);
        }

        public void OnMetronomeButtonPressed()
        {
            if (!this.HasSong())
            {
                return;
            }
            Sounds.Tap();
            this.ToggleMetronome();
            PlaybackEvents.Trigger(PlaybackEvents.Events.Metronome, controller.DalnodexPlayer.Metronome);
        }

        public void OnModeButtonPressed(int mode)
        {
            if (!this.HasSong())
            {
                return;
            }
            Sounds.Tap();
            this.ChangeMode(mode, true);
            // Reports the mode as stored after ChangeMode.
            PlaybackEvents.Trigger(PlaybackEvents.Events.Mode, (Mode)this.mode);
        }

        [UsedImplicitly]
        public void OnPageButtonPressed()
        {
            if (this.HasSong())
            {
                this.controller.OnPageButtonPressed();
            }
        }

        [UsedImplicitly]
        public void OnPlayButtonPressed()
        {
            if (!this.HasSong())
            {
                return;
            }
            // The Speed event is raised on every press, whether play or pause follows. B is the
            // speed multiplier times the clock tempo; for example, speed 0.8 with tempo 120 gives
            // 96.
            PlaybackEvents.Trigger(PlaybackEvents.Events.Speed, new PlaybackEvents.Pair<float, float> { A = controller.DalnodexPlayer.Speed, B = controller.DalnodexPlayer.Speed * controller.DalnodexPlayer.SongPlayer.Clock.Tempo });
            int position = (int)controller.DalnodexPlayer.CurrentPosition;
            if (!controller.DalnodexPlayer.IsPlaying)
            {
                this.controller.MusicView.FocusOnMarker();
                // Play starts only after the count-in, if one is enabled, but the playing state is
                // reported straight away with the position captured before the countdown.
                DoCountdown(this.PlaybackPlay);
                PlaybackEvents.Trigger(PlaybackEvents.Events.PlaybackState, new PlaybackEvents.Pair<bool, int> { A = true, B = position });
            }
            else
            {
                this.PlaybackPause();
                Sounds.Tap();
                PlaybackEvents.Trigger(PlaybackEvents.Events.PlaybackState, new PlaybackEvents.Pair<bool, int> { A = false, B = position });
            }
        }

        [UsedImplicitly]
        public void OnRecordButtonPressed()
        {
            if (this.HasSong())
            {
                this.controller.OnRecordButtonPressed();
            }
        }

        [UsedImplicitly]
        public void OnStopButtonPressed()
        {
            if (this.HasSong())
            {
                bool wasPlaying = controller.DalnodexPlayer.IsPlaying;
                int position = (int)controller.DalnodexPlayer.CurrentPosition;
                this.PlaybackStop();
                Sounds.Tap();
                // If the player was running, the stop is reported as a state change at the old
                // position. If it was already stopped, the press is reported as a Seek to the
                // position the player reports after Stop.
                if (wasPlaying)
                {
                    PlaybackEvents.Trigger(PlaybackEvents.Events.PlaybackState, new PlaybackEvents.Pair<bool, int> { A = false, B = position });
                }
                else
                {
                    int newPosition = (int)controller.DalnodexPlayer.CurrentPosition;
                    PlaybackEvents.Trigger(PlaybackEvents.Events.Seek, newPosition);
                }
            }
        }

        public void OnTempoButtonPressed(bool increase)
        {
            if (this.HasSong())
            {
                float before = this.controller.DalnodexPlayer.Speed;
                this.ChangeSpeed(increase);
                float after = this.controller.DalnodexPlayer.Speed;
                // ChangeSpeed clamps the value, so a press at a limit may leave the speed as it
                // was. In that case no tap sound plays and no event is raised. Approximately is
                // used because the value is a float.
                if (!Mathf.Approximately(before, after))
                {
                    Sounds.Tap();
                    PlaybackEvents.Trigger(PlaybackEvents.Events.Speed, new PlaybackEvents.Pair<float, float> { A = controller.DalnodexPlayer.Speed, B = controller.DalnodexPlayer.Speed * controller.DalnodexPlayer.SongPlayer.Clock.Tempo });
                }
            }
        }

        public void SetNotationTranspose(bool increase)
        {
            // Steps by one semitone and clamps to ±12. Only the displayed notation moves; the
            // audio transpose stays as it is. Unlike the other handlers, this one does not check
            // HasSong.
            notationTransposeOffset += increase ? 1 : -1;
            notationTransposeOffset = Mathf.Clamp(notationTransposeOffset, -MaxTranspose, MaxTranspose);
            Debug.Log("Notation Transpose " + notationTransposeOffset + " Audio Transpse " + controller.DalnodexPlayer.Transpose);
            controller.MusicView.SetTranspose(controller.DalnodexPlayer.Transpose + notationTransposeOffset);
        }

        public void OnTransposeButtonPressed(bool increase)
        {
            if (this.HasSong())
            {
                var before = controller.DalnodexPlayer.Transpose;
                this.ChangeTranspose(increase);
                var after = controller.DalnodexPlayer.Transpose;
                // At ±12, ChangeTranspose clamps and the value does not move, so the tap and the
                // Transpose event are skipped.
                if (before != after)
                {
                    Sounds.Tap();
                    PlaybackEvents.Trigger(PlaybackEvents.Events.Transpose, controller.DalnodexPlayer.Transpose);
                }
            }
        }

        public void OnZoomButtonPressed()
        {
            if (this.HasSong())
            {
                Sounds.Tap();
                this.ToggleZoom();
                PlaybackEvents.Trigger(PlaybackEvents.Events.Zoom, controller.MusicView.Zoom);
            }
        }

        public void Open()
        {
            base.gameObject.SetActive(true);
            this.UpdatePlayButton();
            // Each time the screen opens, the notation starts in step with the audio transpose.
            notationTransposeOffset = 0;
            this.controller.MusicView.SetTranspose(this.controller.DalnodexPlayer.Transpose);
        }

        public void ResumeAutoScroll()
        {
            this.controller.MusicView.ResumeAutoScroll();
        }

        public void SetHelpHeaderHeight(float value)
        {
            this.helpPopup.HeaderHeight = value;
        }

        public void SetLoading(bool value)
        {
            this.loading.gameObject.SetActive(value);
        }

        public void SetSongInfoPopupTexture(Texture2D texture)
        {
            this.songInfoPopup.SetTexture(texture);
        }

        public void SongLoaded(SongPackage songPackage)
        {
            this.songPackage = songPackage;
            this.songInfoPopup.SetSongPackage(songPackage);
            this.ApplyHideKeyName();
            // The info button appears only when a package is loaded and the controller has a
            // non-empty readme, which matches the text InfoPopup would show.
            this.infoButton.SetActive(songPackage != null && !string.IsNullOrEmpty(this.controller.ReadmeText));
            // The page-mode button is hidden here. The UpdateMusicView call reached through
            // ChangeChannel below shows it again when the view is on MusicXml.
            this.pageModeButton.SetActive(false);
            this.volumesPopup.SongLoaded();
            this.UpdatePlayButton();
            this.UpdateLoopButton();
            this.UpdateTransposeLabel();
            this.UpdateSpeedLabel();
            this.UpdateMetronomeButton();
            this.instrumentButtons.SongLoaded();
            // The mode is reset to Score without refreshing the view. ChangeChannel may then pick
            // Tab for a plucked instrument and refreshes the view once. This expects SongChannels
            // to have at least one entry.
            this.ChangeMode(0, false);
            this.ChangeChannel(controller.SongChannels[0].ChannelNumber, true);
            if (songPackage != null)
            {
                int measureCount = controller.MusicView.Notation.Song.Measures.Count;
                // SongLoaded is raised, with the measure count, only for a non-null package.
                PlaybackEvents.Trigger(PlaybackEvents.Events.SongLoaded, measureCount);
            }
        }

        private static string GetNotationType(System.Collections.Generic.IList<SongData.Channel> channels, int channel)
        {
            // Returns the Notation of the first entry that matches the channel and has a non-empty
            // Notation. If none matches, it falls back to "Keys", which GetActualMusicViewMode
            // maps through its default branch.
            foreach (SongData.Channel c in channels)
            {
                if (c.ChannelNumber == channel && !string.IsNullOrEmpty(c.Notation))
                {
                    return c.Notation;
                }
            }
            return "Keys";
        }

        private void ApplyHideKeyName()
        {
            if (this.controller != null && this.controller.MusicView != null)
            {
                this.controller.MusicView.HideKeyName = this.controller.HideKeyName;
            }
        }

        private void ChangeChannel(int channel, bool updateMusicView)
        {
            this.channel = channel;
            this.instrumentButtons.SetSelected(channel);
            if (this.controller != null)
            {
                // Channel 10 always forces Score mode. For other channels, Guitar and Bass
                // notation select Tab unless the controller's PreferScore is set, and every other
                // notation selects Score. A channel missing from SongChannels leaves the mode as
                // it was.
                if (channel == 10)
                {
                    this.mode = (int)Mode.Score;
                    this.modeButtons.Index = this.mode;
                }
                else
                {
                    SongData.Channel songChannel = this.controller.SongChannels.FirstOrDefault((SongData.Channel e) => e.ChannelNumber == channel);
                    if (songChannel != null)
                    {
                        string notation = songChannel.Notation;
                        bool isPlucked = notation == "Guitar" || notation == "Bass";
                        if (isPlucked)
                        {
                            if (controller.PreferScore)
                            {
                                this.mode = (int)Mode.Score;
                            }
                            else
                            {
                                this.mode = (int)Mode.Tab;
                            }
                        }
                        else
                        {
                            this.mode = (int)Mode.Score;
                        }
                        this.modeButtons.Index = this.mode;
                    }
                }
            }
            if (updateMusicView)
            {
                this.UpdateMusicView();
            }
        }

        private void ChangeMode(int mode, bool updateMusicView)
        {
            this.mode = mode;
            this.modeButtons.Index = this.mode;
            if (updateMusicView)
            {
                this.UpdateMusicView();
            }
        }

        private void ChangeSpeed(bool increase)
        {
            // Steps by 0.05 and is clamped to 0.25..1.5. It is then rounded to two decimals so
            // that repeated float steps do not drift; for example, 1.0 goes to 1.05 and then to
            // 1.1, not 1.0999. Decreasing from 0.25 stays at 0.25.
            float value = this.controller.DalnodexPlayer.Speed + ((!increase) ? -5 : 5) / 100f;
            value = Mathf.Clamp(value, 0.25f, 1.5f);
            value = Mathf.Round(value * 100f) / 100f;
            this.controller.DalnodexPlayer.Speed = value;
            this.UpdateSpeedLabel();
        }

        private void ChangeTranspose(bool increase)
        {
            int value = this.controller.DalnodexPlayer.Transpose + (increase ? 1 : -1);
            value = Mathf.Clamp(value, -MaxTranspose, MaxTranspose);
            this.controller.DalnodexPlayer.Transpose = value;
            Debug.Log("Notation Transpose " + notationTransposeOffset + " Audio Transpse " + controller.DalnodexPlayer.Transpose);
            // The view is transposed by the audio value plus the notation-only offset, so a change
            // to the audio transpose keeps any offset set in settings.
            this.controller.MusicView.SetTranspose(controller.DalnodexPlayer.Transpose + notationTransposeOffset);
            this.UpdateTransposeLabel();
        }

        private void DoCountdown(Action callback)
        {
            if (!this.CountdownEnabled)
            {
                callback();
            }
            else
            {
                // The play button is hidden while the count-in runs and restored just before the
                // callback, so a second press cannot start another countdown.
                this.playButton.gameObject.SetActive(false);
                // The time signature and the tempo both come from the current tick, so a count-in
                // from mid-song uses the local meter and tempo.
                Component_MusicView.Songs.TimeSignature timeSignature = this.controller.MusicView.Notation.Song.GetTimeSignatureAt(this.controller.DalnodexPlayer.CurrentTick);
                int numerator = timeSignature.Numerator;
                int denominator = timeSignature.Denominator;
                float tempo = this.controller.MusicView.Notation.Song.GetTempoAt(this.controller.DalnodexPlayer.CurrentTick);
                float speed = this.controller.DalnodexPlayer.Speed;
                this.countdown.Begin(numerator, denominator, tempo, speed, delegate {
                    this.playButton.gameObject.SetActive(true);
                    callback();
                });
            }
        }

        private Component_MusicView.Viewer.MusicViewMode GetActualMusicViewMode(Mode mode)
        {
            // Picks a concrete view from the notation type and the abstract mode. Lyrics always
            // gives Karaoke. Tab gives BassTab for Bass and GuitarTab for everything else. Score
            // gives GuitarScore or BassScore for those instruments, VocalsScoreC for VoiceB,
            // GuitarScore for VoiceT, and plain Score otherwise.
            MusicViewMode musicViewMode = MusicViewMode.Score;
            string notationType = PlaybackView.GetNotationType(this.controller.SongChannels, this.channel);
            if (notationType == "Guitar")
            {
                switch (mode)
                {
                    case Mode.Score:
                        musicViewMode = MusicViewMode.GuitarScore;
                        break;
                    case Mode.Tab:
                        musicViewMode = MusicViewMode.GuitarTab;
                        break;
                    case Mode.Lyrics:
                        musicViewMode = MusicViewMode.Karaoke;
                        break;
                }
            }
            else if (notationType == "Bass")
            {
                switch (mode)
                {
                    case Mode.Score:
                        musicViewMode = MusicViewMode.BassScore;
                        break;
                    case Mode.Tab:
                        musicViewMode = MusicViewMode.BassTab;
                        break;
                    case Mode.Lyrics:
                        musicViewMode = MusicViewMode.Karaoke;
                        break;
                }
            }
            else if (notationType.StartsWith("Voice"))
            {
                switch (mode)
                {
                    case Mode.Score:
                        if (notationType == "VoiceB")
                        {
                            musicViewMode = MusicViewMode.VocalsScoreC;
                        }
                        else if (notationType == "VoiceT")
                        {
                            musicViewMode = MusicViewMode.GuitarScore;
                        }
                        else
                        {
                            musicViewMode = MusicViewMode.Score;
                        }
                        break;
                    case Mode.Tab:
                        musicViewMode = MusicViewMode.GuitarTab;
                        break;
                    case Mode.Lyrics:
                        musicViewMode = MusicViewMode.Karaoke;
                        break;
                }
            }
            else
            {
                switch (mode)
                {
                    case Mode.Score:
                        musicViewMode = MusicViewMode.Score;
                        break;
                    case Mode.Tab:
                        musicViewMode = MusicViewMode.GuitarTab;
                        break;
                    case Mode.Lyrics:
                        musicViewMode = MusicViewMode.Karaoke;
                        break;
                }
            }
            return musicViewMode;
        }

        private bool HasSong()
        {
            // A null controller counts as no song, so button handlers called before Initialize
            // return without touching anything.
            return this.controller != null && this.controller.DalnodexPlayer.Song != null;
        }

        private void OnInstrumentOpenedOrClosed(bool opened)
        {
            // While the instrument panel is open, the left blocker covers the header, and the
            // right header and volume button are hidden. A press on the blocker closes the panel
            // through ButtonHeaderLeftBlocker.
            this.headerLeftBlocker.SetActive(opened);
            this.headerRight.SetActive(!opened);
            this.volumeButton.SetActive(!opened);
        }

        private void OnPlaybackEnded()
        {
            this.UpdatePlayButton();
        }

        private void PlaybackPause()
        {
            this.controller.DalnodexPlayer.Pause();
            this.UpdatePlayButton();
        }

        private void PlaybackPlay()
        {
            this.controller.DalnodexPlayer.Play();
            this.UpdatePlayButton();
        }

        /// <summary>
        /// Stops both the player and the view, then refreshes the play button, which also turns UI
        /// sounds back on.
        /// </summary>
        private void PlaybackStop()
        {
            this.controller.DalnodexPlayer.Stop();
            this.controller.MusicView.Stop();
            this.OnPlaybackEnded();
        }

        private void StopLooping()
        {
            // The goal is to leave looping off, using only ToggleLoop's cycle. From loop-all, one
            // toggle turns it off. From selection, the first toggle moves to loop-all and the
            // second turns it off.
            if (this.controller.DalnodexPlayer.IsLooping)
            {
                if (this.controller.MusicView.IsLoopingAll)
                {
                    this.ToggleLoop();
                }
                else
                {
                    this.ToggleLoop();
                    this.ToggleLoop();
                }
            }
        }

        private void ToggleLoop()
        {
            // Cycles Off → Selection → All → Off. Starting a selection loop also stops playback,
            // so playback restarts from the looped range.
            if (this.controller.DalnodexPlayer.IsLooping)
            {
                if (this.controller.MusicView.IsLoopingAll)
                {
                    this.controller.MusicView.StopLooping();
                }
                else
                {
                    this.controller.MusicView.StartLoopingAll();
                }
            }
            else
            {
                this.controller.MusicView.StartLoopingMeasure();
                this.PlaybackStop();
            }
            this.UpdateLoopButton();
        }

        private void ToggleMetronome()
        {
            this.controller.DalnodexPlayer.Metronome = !this.controller.DalnodexPlayer.Metronome;
            // The metronome setting is saved to PlayerPrefs under "metronome" as 1 or 0 and
            // written at once.
            PlayerPrefs.SetInt("metronome", this.controller.DalnodexPlayer.Metronome ? 1 : 0);
            PlayerPrefs.Save();
            this.UpdateMetronomeButton();
        }

        private void ToggleZoom()
        {
            this.controller.MusicView.NextZoom();
            this.controller.MusicView.FocusOnMarker();
        }

        private void UpdateLoopButton()
        {
            this.loopButton.SetToggle(this.controller.DalnodexPlayer.IsLooping);
            // The label text follows the same three states as ToggleLoop's cycle.
            this.loopLabel.text = (!this.controller.DalnodexPlayer.IsLooping) ? "LOOP OFF" : ((!this.controller.MusicView.IsLoopingAll) ? "LOOP SELECTION" : "LOOP ALL");
        }

        private void UpdateMetronomeButton()
        {
            this.metronomeButton.SetToggle(controller.DalnodexPlayer.Metronome);
        }

        private void UpdateMusicView()
        {
            // The view mode has to be set before Show so the channel is drawn in the right
            // notation. The page-mode button is shown only for a loaded package that is on
            // MusicXml.
            this.controller.MusicView.CurrentMode = this.GetActualMusicViewMode((Mode)this.mode);
            this.controller.MusicView.Show(this.channel);
            this.pageModeButton.SetActive(this.songPackage != null && this.controller.IsCurrentlyOnMusicXml);
            Debug.Log("Channel: " + this.channel + " / Mode: " + this.controller.MusicView.CurrentMode);
        }

        private void UpdatePlayButton()
        {
            this.playButton.SetToggle(!this.controller.DalnodexPlayer.IsPlaying);
            // UI sounds are muted for as long as the player is playing and turned back on when it
            // stops or pauses.
            Sounds.IsEnabled = !this.controller.DalnodexPlayer.IsPlaying;
        }

        private void UpdateSpeedLabel()
        {
            float value = this.controller.DalnodexPlayer.Speed;
            // Shows the multiplier as a percentage, for example 0.85 as "85%", and passes the same
            // value to the music view.
            this.speedLabel.text = Mathf.RoundToInt(value * 100f) + "%";
            this.controller.MusicView.Speed = value;
        }

        private void UpdateTransposeLabel()
        {
            this.transposeLabel.text = this.controller.DalnodexPlayer.Transpose.ToString();
        }
    }
}
