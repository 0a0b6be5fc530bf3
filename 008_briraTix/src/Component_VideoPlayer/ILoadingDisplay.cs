/*
 * Lets a player show or hide a loading indicator with one call.
 */
namespace Component_VideoPlayer
{
  public interface ILoadingDisplay
  {
    void EnableLoading(bool loading);
  }
}
