/*
 * Video slider contract: press, release and drag events carry a float, and methods set buffered
 * and current progress.
 */
namespace Component_VideoPlayer
{
  using System;

  public interface IVideoSlider
  {
    event Action<float> OnSliderDown;
    event Action<float> OnSliderUp;
    event Action<float> OnSliderChanged;
    void SetBufferProgress(float progress, float t1, float t2);
    void SetCurrentProgress(float progress);
    void Reset();
  }
}
