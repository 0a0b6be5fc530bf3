/*
 * Shows a song's metadata and cover art in a popup that opens and closes through an Animator. Show
 * activates the object and plays "Open"; Hide cross-fades to "Close", and OnAnimationClosed,
 * called when that animation ends, deactivates the object. Both opening and closing report the
 * popup's state through PlaybackEvents. isHiding ties Hide to OnAnimationClosed, so repeated Hide
 * calls play one sound and one fade.
 */
using System;
using Ongaku.Data;
using Ongaku.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class SongInfoPopup : MonoBehaviour
	{
		[SerializeField]
		private RawImage AlbumCover;

		[SerializeField]
		private Image DefaultCover;

		/// <summary>
		/// True from Hide until the close animation ends; Show resets it, so reopening during the
		/// fade stops the pending deactivation.
		/// </summary>
		private bool isHiding;

		[SerializeField]
		private Text Lyricist;

		[SerializeField]
		private Text Movie;

		[SerializeField]
		private Text MusicDirector;

		[SerializeField]
		private Text Singer;

		[SerializeField]
		private Text SongName;

		[SerializeField]
		private Text TabCreator;

		[SerializeField]
		private Text Year;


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

		public void OnAnimationClosed()
		{
			if (isHiding)
			{
				gameObject.SetActive(false);
				isHiding = false;
				PlaybackEvents.Trigger(PlaybackEvents.Events.SongInfoPopup, false);
			}
		}

		public void OnAnimationOpened()
		{
		}

		/// <summary>
		/// A null package or empty fields show "N/A" for each text, and the default cover stays
		/// visible.
		/// </summary>
		public void SetSongPackage(SongPackage package)
		{
			String songName = package?.MetaData.SongName;
			String lyricist = package?.MetaData.Lyricist;
			String artist = package?.MetaData.Artist;
			String movieName = package?.MetaData.MovieName;
			String musicDirector = package?.MetaData.MusicDirector;
			String year = package?.MetaData.Year;
			String producerName = package?.MetaData.ProducerName;
			SongName.text = !String.IsNullOrEmpty(songName) ? songName : "N/A";
			Lyricist.text = !String.IsNullOrEmpty(lyricist) ? lyricist : "N/A";
			Singer.text = !String.IsNullOrEmpty(artist) ? artist : "N/A";
			MusicDirector.text = !String.IsNullOrEmpty(musicDirector) ? musicDirector : "N/A";
			Movie.text = !String.IsNullOrEmpty(movieName) ? movieName : "N/A";
			Year.text = !String.IsNullOrEmpty(year) ? year : "N/A";
			TabCreator.text = !String.IsNullOrEmpty(producerName) ? producerName : "N/A";
			// The default cover is shown first; SetTexture swaps it out only when cover bytes are
			// present.
			DefaultCover.gameObject.SetActive(true);
			AlbumCover.gameObject.SetActive(false);
			if (package?.CoverBytes != null)
			{
				// The 2x2 size is only a starting size; LoadImage resizes the texture to the
				// decoded image.
				var texture = new Texture2D(2, 2);
				texture.LoadImage(package.CoverBytes);
				SetTexture(texture);
			}
		}


		public void SetTexture(Texture2D texture)
		{
			// Any previous texture is destroyed, so a texture passed here is owned by the popup
			// afterwards and must not be used elsewhere.
			if (AlbumCover.texture != null)
			{
				Texture old = AlbumCover.texture;
				AlbumCover.texture = null;
				Destroy(old);
			}
			AlbumCover.texture = texture;
			DefaultCover.gameObject.SetActive(false);
			AlbumCover.gameObject.SetActive(true);
		}

		public void Show()
		{
			Sounds.WindowOpen();
			isHiding = false;
			gameObject.SetActive(true);
			GetComponent<Animator>().Play("Open");
			PlaybackEvents.Trigger(PlaybackEvents.Events.SongInfoPopup, true);
		}
	}
}
