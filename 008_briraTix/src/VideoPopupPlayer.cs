/*
 * Opens the video panel, forces landscape and passes the URL to the shared VideoPlayer. When that
 * player raises OnClosed, the panel unsubscribes, restores portrait and closes itself.
 */
using Component_VideoPlayer;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

public class VideoPopupPlayer : BasePanel
{
	public static void ShowVideo(string url, VideoType videoType)
	{
		var videoPopupPlayer = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<VideoPopupPlayer>(PanelType.Video);
		if (videoPopupPlayer != null)
		{
			MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.Video);
			videoPopupPlayer.PlayVideo(url, videoType);
		}
	}

	private void PlayVideo(string url, VideoType videoType)
	{
		ScreenHelper.ForceLandscape();
		// Removing the handler before adding it keeps exactly one subscription, even if PlayVideo
		// runs twice before a close.
		VideoPlayer.Instance.OnClosed -= HadleCloseVideo;
		VideoPlayer.Instance.OnClosed +=  HadleCloseVideo;

		VideoPlayer.Instance.PlayVideo(url, videoType);
	}

	private void HadleCloseVideo()
	{
		VideoPlayer.Instance.OnClosed -= HadleCloseVideo;
		
		ScreenHelper.ForcePortrait();
		Close();
	}
}
