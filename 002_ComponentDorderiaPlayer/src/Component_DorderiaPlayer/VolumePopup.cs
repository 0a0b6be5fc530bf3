/*
 * Builds a popup with one volume slider per song channel, cloned from a hidden prototype. When a
 * song loads, GetVolumeConfiguration gathers the controller's declared channels plus any other
 * channel with notes except the metronome, drops channels whose first volume is zero, names each,
 * and numbers repeated names; Set then replaces the old sliders. Each LateUpdate feeds the
 * player's current peak levels into the sliders. Show and Hide animate the popup and report its
 * state through PlaybackEvents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Component_SongPlayer;
using JetBrains.Annotations;
using Ongaku.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class VolumePopup : MonoBehaviour
	{
		private PlaybackController controller;

		private bool isHiding;

		[SerializeField]
		private VolumeSlider prototype;

		[SerializeField]
		private ScrollRect scrollRect;

		private readonly List<VolumeSlider> sliders = new List<VolumeSlider>();


		/// <summary>
		/// A non-blank label wins, trimmed; otherwise voice notations map to part names and
		/// anything else to the category of the channel's first program, or "Voice" with no song.
		/// For example, a label of "  " with notation "VoiceA" gives "Alto".
		/// </summary>
		public static String GetLabelForChannel(SongData.Channel channel, Song song)
		{
			if (channel.Label != null)
			{
				String trimmedLabel = channel.Label.Trim();
				if (!String.IsNullOrEmpty(trimmedLabel))
				{
					return trimmedLabel;
				}
			}
			String result;
			switch (channel.Notation)
			{
				case "Voice":
					result = "Voice";
					break;
				case "VoiceS":
					result = "Soprano";
					break;
				case "VoiceA":
					result = "Alto";
					break;
				case "VoiceT":
					result = "Tenor";
					break;
				case "VoiceB":
					result = "Bass";
					break;
				default:
					result = song == null ? "Voice" : song.GetFirstProgramInChannel(channel.ChannelNumber).GetCategoryName();
					break;
			}
			result = SanitizeLabel(result);
			return result;
		}

		/// <summary>
		/// Renames repeats in order and leaves the first untouched: Guitar, Guitar, Guitar become
		/// Guitar, Guitar 2, Guitar 3. Labels are changed in place.
		/// </summary>
		public static void IncrementDuplicates(IEnumerable<Input> configuration)
		{
			var labels = new Dictionary<String, Int32>();
			foreach (Input part in configuration)
			{
				String label = part.Label;
				Int32 duplicateCounter;
				if (labels.TryGetValue(label, out duplicateCounter))
				{
					duplicateCounter++;
					labels[label] = duplicateCounter;
					part.Label = part.Label + " " + duplicateCounter;
				}
				else
				{
					labels[label] = 1;
				}
			}
		}

		public bool Escape()
		{
			Hide();
			return true;
		}

		public void Hide()
		{
			if (!this.isHiding)
			{
				this.isHiding = true;
				Sounds.WindowClose();
				var animator = GetComponent<Animator>();
				animator.CrossFade("Close", 0.1f);
			}
		}

		/// <summary>
		/// Hides the prototype so only clones show, and starts with no sliders.
		/// </summary>
		public void Initialize(PlaybackController controller)
		{
			this.controller = controller;
			this.prototype.gameObject.SetActive(false);
			this.Set(null);
		}

		[UsedImplicitly]
		public void OnAnimationClosed()
		{
			if (this.isHiding)
			{
				this.gameObject.SetActive(false);
				this.isHiding = false;
				PlaybackEvents.Trigger(PlaybackEvents.Events.VolumePopup, false);
			}
		}

		[UsedImplicitly]
		public void OnAnimationOpened()
		{
		}

		/// <summary>
		/// Each slider receives the peak of its own channel.
		/// </summary>
		public void SetPeaks(Func<int, float> peakFunction)
		{
			for (var i = 0; i < this.sliders.Count; i++)
			{
				this.sliders[i].SetPeak(peakFunction.Invoke(this.sliders[i].Channel));
			}
		}

		public void Show()
		{
			Sounds.WindowOpen();
			this.isHiding = false;
			this.gameObject.SetActive(true);
			var animator = GetComponent<Animator>();
			animator.Play("Open");
			var contentSizeFitter = GetComponentInChildren<CustomContentSizeFitter>(true);
			// Caps the content width at 80% of the popup's width, then forces a relayout.
			contentSizeFitter.maxSize = GetComponent<RectTransform>().rect.width * 0.8f;
			contentSizeFitter.ForceDirty();
			StartCoroutine(ScrollToStart());
			PlaybackEvents.Trigger(PlaybackEvents.Events.VolumePopup, true);
		}

		/// <summary>
		/// With no controller or no loaded song, the popup is emptied rather than rebuilt.
		/// </summary>
		public void SongLoaded()
		{
			if (controller == null || controller.DalnodexPlayer.Song == null)
			{
				this.Clear();
				return;
			}
			this.Set(this.GetVolumeConfiguration());
		}

		public void UpdateMute(Int32 channel, Boolean enabled)
		{
			for (var i = 0; i < this.sliders.Count; i++)
			{
				if (this.sliders[i].Channel == channel)
				{
					this.sliders[i].SetMute(enabled);
				}
			}
		}

		public void UpdateSliderVisibility()
		{
			foreach (VolumeSlider volumeSlider in sliders)
			{
				volumeSlider.UpdateSliderVisibility();
			}
		}

		/// <summary>
		/// Drums and percussive share one icon, guitar and bass each have their own, and everything
		/// else falls back to a common one.
		/// </summary>
		private static Int32 GetIcon(Boolean isDrum, String categoryName)
		{
			if (isDrum || categoryName == "Percussive")
			{
				return 8;
			}
			if (categoryName == "Guitar")
			{
				return 5;
			}
			if (categoryName == "Bass")
			{
				return 6;
			}
			return 7;
		}

		/// <summary>
		/// Shortens some category names; any other name passes through unchanged.
		/// </summary>
		private static String SanitizeLabel(String label)
		{
			switch (label)
			{
				case "Synth Pad":
					return "Pads";
				case "Synth Lead":
					return "Lead";
				case "Synth Effects":
					return "Synth";
				case "Sound Effects":
					return "SFX";
				case "Ensemble":
					return "Strings";
				case "Chromatic Percussion":
					return "Percussive";
			}
			return label;
		}

		/// <summary>
		/// Metronome entries are dropped; each clone is parented beside the prototype without
		/// keeping its world position, so it lays out among the prototype's siblings.
		/// </summary>
		private void Add(Int32 channel, String label, Int32 iconIndex, Boolean isMetronome)
		{
			if (isMetronome)
			{
				return;
			}
			VolumeSlider slider = Instantiate(this.prototype);
			slider.Initialize(controller);
			slider.transform.SetParent(this.prototype.transform.parent, false);
			slider.Channel = channel;
			slider.SetIcon(iconIndex);
			slider.SetLabel(label);
			this.sliders.Add(slider);
			slider.gameObject.SetActive(true);
		}

		private void Clear()
		{
			foreach (VolumeSlider slider in this.sliders)
			{
				Destroy(slider.gameObject);
			}
			this.sliders.Clear();
		}

		private IEnumerable<Input> GetVolumeConfiguration()
		{
			if (controller == null || controller.DalnodexPlayer.Song == null)
			{
				return null;
			}
			var notations = new List<Input>();
			var song = controller.DalnodexPlayer.Song;
			foreach (SongData.Channel channel in controller.SongChannels)
			{
				String label = GetLabelForChannel(channel, song);
				// Declared channels use SongData.GetNotationOrder of their notation as the icon
				// index.
				notations.Add(new Input(channel.ChannelNumber, SongData.GetNotationOrder(channel.Notation), label));
			}
			// Channels with notes but no declared entry are added from their first program, unless
			// already listed or the metronome channel.
			var arr = song.GetChannelsWithNotes();
			foreach (Int32 channel in arr)
			{
				Input existing = notations.FirstOrDefault(c => c.Channel == channel);
				if (existing != null)
				{
					continue;
				}
				if (channel == Synth.MetronomeChannel)
				{
					continue;
				}
				BankProgramIndex programInfo = song.GetFirstProgramInChannel(channel);
				String category = programInfo.GetCategoryName();
				notations.Add(new Input(channel, GetIcon(programInfo.IsDrum, category), SanitizeLabel(category)));
			}
			// Zero-volume channels, declared ones included, are removed before numbering, so
			// duplicate numbers count only the sliders shown.
			notations.RemoveAll(c => song.GetFirstVolumeInChannel(c.Channel) == 0);
			IncrementDuplicates(notations);
			return notations;
		}

		[UsedImplicitly]
		private void LateUpdate()
		{
			// Peaks are skipped until the controller reports Initialized.
			if (controller == null || !controller.Initialized)
			{
				return;
			}
			this.SetPeaks(this.controller.DalnodexPlayer.GetPeak);
		}

		private IEnumerator ScrollToStart()
		{
			// Waits a short delay and the end of a frame so the resized content has laid out
			// before scrolling to the left edge.
			yield return new WaitForSeconds(0.1f);
			yield return new WaitForEndOfFrame();
			scrollRect.horizontalNormalizedPosition = 0;
		}

		private void Set(IEnumerable<Input> channels)
		{
			this.Clear();
			if (channels == null)
			{
				return;
			}
			foreach (Input ch in channels)
			{
				this.Add(ch.Channel, ch.Label, ch.Icon, false);
			}
		}

		/// <summary>
		/// Label is mutable so IncrementDuplicates can rename entries; Channel and Icon stay fixed.
		/// </summary>
		public class Input
		{
			public readonly Int32 Channel;

			public readonly Int32 Icon;

			public String Label;

			public Input(Int32 channel, Int32 icon, String label)
			{
				this.Channel = channel;
				this.Icon = icon;
				this.Label = label;
			}
		}
	}
}
