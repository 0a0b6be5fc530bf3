// Stand-in for the video renderer behind the video popup: it drives the display's buttons and raises OnClosed;
// no video is fetched, decoded or shown.
namespace Component_VideoPlayer
{
  using System;
  using UnityEngine;

  /// <summary>
  /// Video playback behind the video popup: drives the display's buttons and raises OnClosed when the user closes it.
  /// No video is decoded here.
  /// </summary>
  public class VideoPlayer : MonoBehaviour
  {
    public static VideoPlayer Instance { get; private set; }

    public event Action OnClosed;

    [SerializeField]
    private VideoDisplayController display;

    private void Awake()
    {
      Instance = this;
      display.OnPlayButton += () => SetPlaying(true);
      display.OnPauseButton += () => SetPlaying(false);
      display.OnCloseButton += Close;
    }

    public void PlayVideo(string url, VideoType videoType)
    {
      display.Reset();
      display.EnableSlider(true);
      display.EnableLoading(false);
      SetPlaying(true);
    }

    private void SetPlaying(bool playing)
    {
      display.ShowPlayButton(!playing);
      display.ShowPauseButton(playing);
    }

    private void Close()
    {
      SetPlaying(false);
      OnClosed?.Invoke();
    }
  }
}
