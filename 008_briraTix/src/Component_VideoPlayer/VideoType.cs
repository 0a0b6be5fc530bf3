/*
 * Video sources for playback; YOUTUBE is the zero value, SERVER the other.
 */
namespace Component_VideoPlayer
{
  public enum VideoType
  {
    YOUTUBE,
    SERVER
  }
}
