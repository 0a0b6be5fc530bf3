/*
 * Each frame, this lights one beat image for the player's position within the current measure. It
 * shows only as many images as the measure has beats, and does nothing until Initialize supplies a
 * controller with a loaded song.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class Metronome : MonoBehaviour
	{
		[SerializeField]
		private Image[] beats;

		private PlaybackController controller;

		public void Initialize(PlaybackController controller)
		{
			this.controller = controller;
		}

		private void Update()
		{
			if (controller == null || controller.DalnodexPlayer.Song == null)
			{
				return;
			}
			int count = controller.DalnodexPlayer.CurrentBeats;
			float position = controller.DalnodexPlayer.CurrentPosition;
			// The fractional part of the position picks the beat. For example, position 3.6 with 4
			// beats gives floor(0.6 × 4) = 2, the third image. When not playing, beat is -1, which
			// lights no image.
			int beat = controller.DalnodexPlayer.IsPlaying ? Mathf.FloorToInt((position - Mathf.Floor(position)) * count) : -1;
			for (int i = 0; i < beats.Length; i++)
			{
				beats[i].gameObject.SetActive(i < count);
				beats[i].enabled = i == beat;
			}
		}
	}
}
