/*
 * A full-page score view. Open loads the player's current channel into the ScoreView as a score or
 * as tablature, following the music view's mode, with the player's transpose (plus the channel's
 * tab transpose for tabs) and its note-name mode, then reports true through OnOpenOrClose. Close
 * hides the page and reports false. Initialize must run before Open, because Open reads the
 * controller. The back button and Escape both play a tap and raise RequestGotoPlayback.
 */
using System;
using Component_Gakufu;
using Component_MusicView.Viewer;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class PageView : MonoBehaviour
	{
		[SerializeField]
		private HeaderAdjustment header;

		[SerializeField]
		private MusicFont musicFont;

		[SerializeField]
		private ScoreView scoreView;

		[SerializeField]
		private Text watermark;

		private PlaybackController controller;

		public event Action RequestGotoPlayback;

		public float HeaderHeight
		{
			set => header.SetHeight(value);
		}

		public Action<bool> OnOpenOrClose { get; set; }

		public ScoreView ScoreView => scoreView;

		[UsedImplicitly]
		public void ButtonBackPressed()
		{
			Sounds.Tap();
			RequestGotoPlayback?.Invoke();
		}

		public void Close()
		{
			// Closing a page that is already hidden returns early, so listeners never get a second
			// false.
			if (!gameObject.activeSelf)
			{
				return;
			}
			gameObject.SetActive(false);
			OnOpenOrClose?.Invoke(false);
		}

		public bool Escape()
		{
			ButtonBackPressed();
			// Escape always reports the key as handled.
			return true;
		}

		public void Initialize(PlaybackController controller)
		{
			this.controller = controller;
			scoreView.Layout = ScoreView.LayoutMode.Vertical;
		}

		public void Open()
		{
			gameObject.SetActive(true);
			MusicView musicView = controller.MusicView;
			bool isTab = MusicViewModeHelper.IsTab(musicView.CurrentMode);
			ScoreData scoreData = isTab ? musicView.Notation.GetTab(musicView.Channel) : musicView.Notation.GetScore(musicView.Channel);
			int transpose = controller.DalnodexPlayer.Transpose + (isTab ? musicView.Notation.GetTabTranspose(musicView.Channel) : 0);
			scoreView.Load(musicFont, scoreData, transpose, GetScoreViewMode(musicView.NoteNameMode));
			OnOpenOrClose?.Invoke(true);
		}

		public void SetWatermarkText(string value)
		{
			watermark.text = value;
		}

		private static ScoreViewMode GetScoreViewMode(ScoreNoteNameMode mode)
		{
			switch (mode)
			{
				case ScoreNoteNameMode.Indian:
					return ScoreViewMode.Indian;
				case ScoreNoteNameMode.Western:
					return ScoreViewMode.Western;
				default:
					// Any note-name mode other than Indian or Western shows plain notation.
					return ScoreViewMode.Normal;
			}
		}
	}
}
