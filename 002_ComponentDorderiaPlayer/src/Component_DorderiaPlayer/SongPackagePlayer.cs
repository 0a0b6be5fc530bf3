/*
 * Wires a playback controller to three views (playback, karaoke and page) and switches between
 * them. Initialize must run first: it creates the dispatcher, sets up the controller and each
 * view, then links their navigation requests so one view closes as another opens. LoadSong and
 * UnloadSong return to the playback view before changing the song, and Escape offers the key to
 * the controller and then to each active view. On setup and on re-enabling, a coroutine waits
 * before asking the controller to update its resolution.
 */
using System;
using System.Collections;
using Component_SongPlayer;
using JetBrains.Annotations;
using Ongaku.Data;
using Ongaku.IO;
using UnityEngine;

namespace Component_DorderiaPlayer
{
	public class SongPackagePlayer : MonoBehaviour
	{
		private bool initialized;

		[SerializeField]
		private KaraokeView karaokeView;

		[SerializeField]
		private PageView pageView;

		[SerializeField]
		private PlaybackController playbackController;

		[SerializeField]
		private PlaybackView playbackView;


		/// <summary>
		/// Both events forward subscriptions straight to the karaoke view, so handlers live on that
		/// view.
		/// </summary>
		public event Action<String> Share
		{
			add => karaokeView.Share += value;
			remove => karaokeView.Share -= value;
		}

		public event Action<string, float> Analyse
		{
			add => karaokeView.Analyse += value;
			remove => karaokeView.Analyse -= value;
		}

		public PlaybackController Controller => playbackController;

		/// <summary>
		/// Write-only; pushes the colour to the music view, the score's secondary colour and
		/// ThemeGraphic for this object.
		/// </summary>
		public Color ThemeColor
		{
			set
			{
				playbackController.MusicView.ChangeColor(value);
				pageView.ScoreView.SecondaryColor = value;
				ThemeGraphic.Apply(gameObject, value);
			}
		}

		public PlaybackView View => playbackView;

		/// <summary>
		/// Stops at the first handler that consumes the key; inactive views are skipped so hidden
		/// screens don't react.
		/// </summary>
		public bool Escape()
		{
			if (Controller.Escape())
			{
				return true;
			}
			if (karaokeView.gameObject.activeInHierarchy && karaokeView.Escape())
			{
				return true;
			}
			if (pageView.gameObject.activeInHierarchy && pageView.Escape())
			{
				return true;
			}
			if (View.gameObject.activeInHierarchy && View.Escape())
			{
				return true;
			}
			return false;
		}

		public void Initialize(bool isTablet, params InstrumentLoader[] loaders)
		{
			if (loaders == null)
			{
				loaders = new InstrumentLoader[0];
			}
			// Both secondary views start hidden, so only the playback view is open until a request
			// opens another.
			karaokeView.gameObject.SetActive(false);
			pageView.gameObject.SetActive(false);

			Dispatcher.Create();
			playbackController.Initialize(isTablet, loaders);
			playbackView.Initialize(playbackController);
			karaokeView.Initialize(playbackController);
			pageView.Initialize(playbackController);

			// Going to karaoke uses Close on the playback view, while going to the page view uses
			// CloseWithoutStop instead.
			playbackController.RequestGotoKaraoke += () =>
			{
				playbackView.Close();
				karaokeView.Open();
			};
			playbackController.RequestGotoPage += () =>
			{
				playbackView.CloseWithoutStop();
				pageView.Open();
			};
			karaokeView.RequestGotoPlayback += () =>
			{
				karaokeView.Close();
				playbackView.Open();
			};
			pageView.RequestGotoPlayback += () =>
			{
				pageView.Close();
				playbackView.Open();
				playbackView.FocusOnMarker();
				playbackView.ResumeAutoScroll();
			};

			WaitAndUpdateResolution();

			initialized = true;
		}

		public void LoadSong(SongPackage songPackage, Action<bool> callback = null)
		{
			karaokeView.Close();
			pageView.Close();
			playbackView.Open();

			// The view is given the package only on success and null otherwise, then the caller's
			// callback receives the result.
			playbackController.LoadSong(songPackage,
				success =>
				{
					playbackView.SongLoaded(success ? songPackage : null);
					callback?.Invoke(success);
				});
		}
		
		public void SetHeaderHeight(float value)
		{
			playbackView.SetHelpHeaderHeight(value);
			karaokeView.HeaderHeight = value;
			pageView.HeaderHeight = value;
			foreach (HeaderAdjustment adjustment in GetComponentsInChildren<HeaderAdjustment>(true))
			{
				adjustment.SetHeight(value);
			}
		}


		public void SetPageViewHook(Action<bool> onOpenOrClose)
		{
			pageView.OnOpenOrClose = onOpenOrClose;
		}

		public void SetSongInfoPopupTexture(Texture2D texture)
		{
			playbackView.SetSongInfoPopupTexture(texture);
		}

		public void SetWatermarkText(string value)
		{
			pageView.SetWatermarkText(value);
		}

		public void EnableSongAnalysis(bool p_enable)
		{
			this.karaokeView.EnableSongAnalysis(p_enable);
		}

		public void UnloadSong()
		{
			playbackView.Open();
			karaokeView.Close();
			pageView.Close();
			playbackController.UnloadSong();
			playbackView.SongLoaded(null);
		}


		[UsedImplicitly]
		private void OnEnable()
		{
			if (!initialized)
			{
				return;
			}
			WaitAndUpdateResolution();
		}


		/// <summary>
		/// A coroutine can't start on an inactive object, so in that case the update waits for
		/// OnEnable.
		/// </summary>
		private void WaitAndUpdateResolution()
		{
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(WaitAndUpdateResolutionCoroutine());
			}
		}

		private IEnumerator WaitAndUpdateResolutionCoroutine()
		{
			// Waits one frame and then for the end of the next, so layout has settled before the
			// resolution is read.
			yield return null;
			yield return new WaitForEndOfFrame();
			playbackController.UpdateResolution();
		}
	}
}
