/*
 * Shows a panel with one button per channel of the loaded song for picking a channel. Initialize
 * stores the controller and hides the template button and the panel, and it must run before
 * SongLoaded. SongLoaded clears the old buttons and clones the template once per channel in
 * controller.SongChannels. Pressing a button closes the panel and raises Pressed with that
 * button's channel number, and SetSelected marks the matching button and copies its text to the
 * label.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Ongaku.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class ChannelToggle : MonoBehaviour
	{
		[SerializeField]
		private Text label;

		[SerializeField]
		private GameObject panel;

		[SerializeField]
		private ToggleButton prototype;

		/// <summary>
		/// buttons and channels are parallel lists: the channel at index i belongs to the button at
		/// index i.
		/// </summary>
		private readonly List<ToggleButton> buttons = new List<ToggleButton>();
		private readonly List<int> channels = new List<int>();
		private PlaybackController controller;

		public event Action Closed;
		public event Action Opened;
		public event Action<int> Pressed;

		public void ClosePanel()
		{
			// Closed and Opened fire only when the panel's state really changes.
			if (panel.activeSelf)
			{
				panel.SetActive(false);
				Closed?.Invoke();
			}
		}

		public void Initialize(PlaybackController controller)
		{
			this.controller = controller;
			prototype.gameObject.SetActive(false);
			panel.SetActive(false);
		}

		[UsedImplicitly]
		public void OpenPanel()
		{
			if (!panel.activeSelf)
			{
				panel.SetActive(true);
				Opened?.Invoke();
			}
		}

		public void SetSelected(int channel)
		{
			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].SetToggle(channels[i] == channel);
				// With no button for the channel, the label keeps its previous text.
				if (channels[i] == channel)
				{
					label.text = buttons[i].GetComponentInChildren<Text>(true).text;
				}
			}
		}

		public void SongLoaded()
		{
			ClosePanel();
			foreach (ToggleButton button in buttons)
			{
				Destroy(button.gameObject);
			}
			buttons.Clear();
			channels.Clear();
			foreach (SongData.Channel channel in controller.SongChannels)
			{
				// Copied into a local so that each button's listener keeps its own channel number.
				int number = channel.ChannelNumber;
				ToggleButton button = Instantiate(prototype, prototype.transform.parent, false);
				button.GetComponentInChildren<Text>(true).text = VolumePopup.GetLabelForChannel(channel, controller.DalnodexPlayer.Song);
				button.onClick.AddListener(() =>
				{
					ClosePanel();
					Pressed?.Invoke(number);
				});
				button.gameObject.SetActive(true);
				buttons.Add(button);
				channels.Add(number);
			}
		}
	}
}
