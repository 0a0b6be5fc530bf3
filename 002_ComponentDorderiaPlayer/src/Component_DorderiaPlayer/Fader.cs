/*
 * Fades the interface out after three seconds without a tap while the song plays and auto-hide is
 * on, and fades it back in otherwise.
 */
using UnityEngine;

namespace Component_DorderiaPlayer
{
	public class Fader : MonoBehaviour
	{
		private const float HideDelay = 3f;

		[SerializeField]
		private CanvasGroup canvasGroup;

		private PlaybackController controller;

		private float idleTime;

		public void Initialize(PlaybackController controller)
		{
			this.controller = controller;
			controller.MusicView.OnTapped += () => idleTime = 0;
		}

		private void Update()
		{
			// Does nothing until Initialize has run.
			if (controller == null)
			{
				return;
			}
			bool playing = controller.DalnodexPlayer.IsPlaying;
			// Idle time counts only during playback; stopping or a tap resets it.
			idleTime = playing ? idleTime + Time.deltaTime : 0;
			bool hide = controller.AutoHideInterface && idleTime > HideDelay;
			// Alpha moves by 4 per second, so a full fade takes a quarter second.
			canvasGroup.alpha = Mathf.Clamp01(canvasGroup.alpha + (hide ? -4f : 4f) * Time.deltaTime);
			// While hidden, the group stops catching pointer events.
			canvasGroup.blocksRaycasts = !hide;
		}
	}
}
