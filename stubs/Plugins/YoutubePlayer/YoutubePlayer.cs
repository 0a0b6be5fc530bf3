// Stand-in for the YoutubePlayer video asset (a video service, not rebuilt): no video is loaded or
// played, so there is no title, nothing to skip and no pause.
using UnityEngine;
using UnityEngine.EventSystems;

public class YoutubePlayer : MonoBehaviour
{
	public bool pauseCalled;

	public string GetVideoTitle()
	{
		return string.Empty;
	}

	public void TrySkip(PointerEventData eventData)
	{
	}
}
