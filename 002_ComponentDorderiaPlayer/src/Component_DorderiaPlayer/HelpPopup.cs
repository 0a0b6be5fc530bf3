/*
 * A popup that opens and closes with animations, raising popupEvent with true on open and with
 * false once it has closed.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Component_DorderiaPlayer
{
	public class HelpPopup : MonoBehaviour
	{
		[SerializeField]
		private HeaderAdjustment header;

		[SerializeField]
		private PlaybackEvents.Events popupEvent = PlaybackEvents.Events.HelpPopup;

		/// <summary>
		/// Set while the close animation plays, so repeated Hide calls start it only once.
		/// </summary>
		private bool isHiding;

		public float HeaderHeight
		{
			set => header.SetHeight(value);
		}

		public bool Escape()
		{
			Hide();
			return true;
		}

		public void Hide()
		{
			if (!isHiding)
			{
				isHiding = true;
				Sounds.WindowClose();
				GetComponent<Animator>().CrossFade("Close", 0.1f);
			}
		}

		[UsedImplicitly]
		public void OnAnimationClosed()
		{
			// Acts only when a close is pending. Show clears the flag, so a close notice that
			// arrives after reopening leaves the popup visible.
			if (isHiding)
			{
				gameObject.SetActive(false);
				isHiding = false;
				PlaybackEvents.Trigger(popupEvent, false);
			}
		}

		public void Show()
		{
			Sounds.WindowOpen();
			isHiding = false;
			gameObject.SetActive(true);
			GetComponent<Animator>().Play("Open");
			PlaybackEvents.Trigger(popupEvent, true);
		}
	}
}
