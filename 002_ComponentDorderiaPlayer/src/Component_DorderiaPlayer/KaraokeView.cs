/*
 * Runs karaoke mode on the controller's audio mixer, with the backing track made from the song in
 * layer 0 and the recorded voice in layer 1. Initialize must run first. Open builds the backing
 * track in the background behind a progress panel. Recording starts the microphone, drops any old
 * take, and plays from the start after warmupDuration. StopRecording, reached from the record
 * button, Escape, Close or the mixer's Finished event, ends the microphone, puts the take in layer
 * 1 shifted back by the warmup, and refreshes the buttons. Play, share and analysis are refused
 * while recording or without the layers they need.
 */
using System;
using System.Collections;
using System.IO;
using briraTix.Dalnodex.Ui;
using Component_Ongaku;
using JetBrains.Annotations;
using UnityEngine;

namespace Component_DorderiaPlayer
{
	public class KaraokeView : MonoBehaviour
	{
		private const string FileName = "Karaoke.mp3";
		private const string TakeFileName = "Take.wav";

		[SerializeField]
		private GameObject analysisButton;

		[SerializeField]
		private HelpPopup helpPopup;

		[SerializeField]
		private ToggleButton playButton;

		[SerializeField]
		private ToggleButton recordButton;

		[SerializeField]
		private KaraokeTracksView tracksView;

		[SerializeField]
		private float warmupDuration = 0.5f;

		private PlaybackController controller;
		private bool isRecording;

		public event Action<string, float> Analyse;
		public event Action RequestGotoPlayback;
		public event Action<string> Share;

		public float HeaderHeight
		{
			set => helpPopup.HeaderHeight = value;
		}

		private AudioMixer Mixer => controller.AudioPlayer.Mixer;

		[UsedImplicitly]
		public void ButtonHelpPressed()
		{
			helpPopup.Show();
		}

		public void Close()
		{
			// Closing an inactive view returns at once, so a second Close makes no calls.
			if (!gameObject.activeSelf)
			{
				return;
			}
			StopRecording();
			Mixer.Stop();
			controller.InKaraokeMode = false;
			gameObject.SetActive(false);
		}

		public void EnableSongAnalysis(bool value)
		{
			analysisButton.SetActive(value);
		}

		public bool Escape()
		{
			// The help popup takes Escape first. Otherwise a recording is stopped, and only
			// without one does the view close.
			if (helpPopup.gameObject.activeInHierarchy)
			{
				return helpPopup.Escape();
			}
			if (isRecording)
			{
				StopRecording();
			}
			else
			{
				OnBackButtonPressed();
			}
			return true;
		}

		public void Initialize(PlaybackController controller)
		{
			this.controller = controller;
			tracksView.Initialize(Mixer, () => isRecording, () => warmupDuration);
			tracksView.Seeked += value => PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeSeek, value);
			// The handler is queued through Dispatcher rather than run inside the Finished
			// callback.
			Mixer.Finished += () => Dispatcher.Run(OnMixerFinished);
		}

		public void Open()
		{
			gameObject.SetActive(true);
			controller.InKaraokeMode = true;
			Mixer.Stop();
			Mixer.Clear();
			tracksView.SetBackingTrack(0, 0, 0);
			tracksView.SetVoiceTrack(1, 0, 0);
			UpdateButtons();
			ModalProgressPanel.Show("Preparing", "Creating the backing track");
			Karaoke.CreateBackingTrack(controller.DalnodexPlayer, backingTrack =>
			{
				ModalProgressPanel.Hide();
				Karaoke.SetBackingTrack(controller.AudioPlayer, backingTrack, new AudioMixerEffect[0]);
				tracksView.SetBackingTrack(0, 0, 1);
			}, ModalProgressPanel.SetProgressFromAnotherThread);
		}

		[UsedImplicitly]
		public void OnAnalysisButtonPressed()
		{
			// Fewer than two layers means no take has been recorded yet.
			if (isRecording || Mixer.Layers.Count < 2)
			{
				return;
			}
			Sounds.Tap();
			AudioData take = Mixer.Layers[1].AudioData;
			string path = Path.Combine(Application.persistentDataPath, TakeFileName);
			take.ToWave(path);
			Analyse?.Invoke(path, take.Duration);
		}

		[UsedImplicitly]
		public void OnBackButtonPressed()
		{
			Sounds.Tap();
			Close();
			PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeMode, false);
			RequestGotoPlayback?.Invoke();
		}

		[UsedImplicitly]
		public void OnPlayButtonPressed()
		{
			if (isRecording || Mixer.Layers.Count == 0)
			{
				return;
			}
			Sounds.Tap();
			if (Mixer.IsPlaying)
			{
				Mixer.Pause();
			}
			else
			{
				// At the end, play starts again from the top.
				if (Mixer.HasReachedEnd)
				{
					Mixer.Seek(0);
				}
				Mixer.Play();
			}
			UpdateButtons();
			PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokePlaybackState, Mixer.IsPlaying);
		}

		[UsedImplicitly]
		public void OnRecordButtonPressed()
		{
			if (isRecording)
			{
				StopRecording();
				return;
			}
			if (Mixer.Layers.Count == 0)
			{
				return;
			}
			Mixer.Stop();
			// The microphone runs for the song plus the warmup, because playback starts only after
			// the warmup.
			if (!DalnodexMicrophone.BeginRecording(Mixer.Duration + warmupDuration))
			{
				ModalPanel.Show("Microphone", "Recording could not start. Please check the microphone.");
				return;
			}
			// An earlier take in layer 1 is removed before the new one is recorded.
			if (Mixer.Layers.Count > 1)
			{
				Mixer.RemoveAt(1);
			}
			isRecording = true;
			tracksView.SetVoiceTrack(1, 0, 0);
			tracksView.ShowRecordingShadow(true);
			UpdateButtons();
			StartCoroutine(PlayAfterWarmup());
			PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeRecord, true);
		}

		[UsedImplicitly]
		public void OnShareButtonPressed()
		{
			if (isRecording || Mixer.Layers.Count == 0)
			{
				return;
			}
			Sounds.Tap();
			Mixer.Pause();
			UpdateButtons();
			ModalProgressPanel.Show("Saving", "Mixing the recording");
			Karaoke.SaveMix(controller.AudioPlayer, Path.Combine(Application.persistentDataPath, FileName), (success, path) =>
			{
				ModalProgressPanel.Hide();
				if (!success)
				{
					ModalPanel.Show("Saving", "The recording could not be saved.");
					return;
				}
				PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeShare, path);
				Share?.Invoke(path);
			}, ModalProgressPanel.SetProgressFromAnotherThread);
		}

		private void OnMixerFinished()
		{
			StopRecording();
			UpdateButtons();
		}

		private IEnumerator PlayAfterWarmup()
		{
			yield return new WaitForSeconds(warmupDuration);
			// If recording ended during the warmup, playback does not start.
			if (isRecording)
			{
				Mixer.Seek(0);
				Mixer.Play();
			}
		}

		private void StopRecording()
		{
			if (!isRecording)
			{
				return;
			}
			isRecording = false;
			// Cancels any pending PlayAfterWarmup.
			StopAllCoroutines();
			Mixer.Stop();
			AudioData take = DalnodexMicrophone.EndRecording();
			tracksView.ShowRecordingShadow(false);
			if (take != null)
			{
				Karaoke.SetVocalTrack(controller.AudioPlayer, take, new AudioMixerEffect[0]);
				// The take began warmupDuration before playback, so this offset pulls it back by
				// that much to line up with the backing track.
				Mixer.Layers[1].OffsetInSeconds = -warmupDuration;
				// Example: a 60 s mix, a 0.5 s warmup and a 60.5 s take give (60.5 - 0.5) / 60 = 1
				// for the last value.
				tracksView.SetVoiceTrack(1, warmupDuration, (take.Duration - warmupDuration) / Mixer.Duration);
			}
			UpdateButtons();
			PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeRecord, false);
		}

		private void UpdateButtons()
		{
			playButton.SetToggle(!Mixer.IsPlaying);
			recordButton.SetToggle(!isRecording);
		}
	}
}
