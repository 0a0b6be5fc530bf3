using Component_DorderiaPlayer;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// The playback screen (PanelType.Playback), hosting the player's view.
	/// </summary>
	public class PlaybackPanel : BasePanel
	{
		[SerializeField]
		private PlaybackView playbackView;

		public void AutoShowHelp()
		{
			PlayerPreferencesManager.IsFirstTimeInPlayback = false;
			playbackView.ButtonHelpPressed();
		}
	}
}
