namespace Component_VideoPlayer
{
  using System;
  using JetBrains.Annotations;
  using UnityEngine;
  using UnityEngine.UI;

  /// <summary>
  /// Внимание! Целевое значение это 0..1, а не 0..100
  /// </summary>
  public class VideoSlider : MonoBehaviour, IVideoSlider
  {
    /// <summary>
    /// Если задано, то buffered будет позиционироваться по значению 0..1 слота
    /// Слот управляется программно за UI и слайдером видео
    /// </summary>
    [SerializeField]
    private RectTransform bufferedSliderRect;

    /// <summary>
    /// Слайдер перемотки видео.
    /// </summary>
    [SerializeField]
    private Slider videoSeekSlider;

    /// <summary>
    /// Without a Filled Image the anchor path is used.
    /// </summary>
    private void Awake()
    {
      if(bufferedSliderRect != null)
      {
        bufferedSliderImage = bufferedSliderRect.GetComponent<Image>();
      }
    }

    [UsedImplicitly]
    public void OnVideoSeekSlider() // callback от Slider
    {
      // Assigning value in SetCurrentProgress also fires this callback. Matching the last
      // programmatic value keeps playback updates from being reported as user seeks.
      if(videoSeekSlider.value != calculatedProgress)
      {
        OnSliderChanged?.Invoke(videoSeekSlider.value);
      }
    }

    [UsedImplicitly]
    public void OnVideoSliderDown() // callback от Slider
    {
      OnSliderDown?.Invoke(videoSeekSlider.value);
    }

    [UsedImplicitly]
    public void OnVideoSliderUp() // callback от Slider
    {
      OnSliderUp?.Invoke(videoSeekSlider.value);
    }
    
    public event Action<float> OnSliderDown;
    public event Action<float> OnSliderUp;
    public event Action<float> OnSliderChanged;

    /// <summary>
    /// A Filled image uses only progress. Otherwise t1 and t2 become the horizontal anchors, e.g.
    /// 0.2 and 0.5 span 20%–50% of the parent. Vertical anchors always stay 0..1.
    /// </summary>
    public void SetBufferProgress(float progress, float t1, float t2)
    {
      if(bufferedSliderRect != null)
      {
        var anchorMin = Vector2.zero;
        var anchorMax = Vector2.one;

        if(bufferedSliderImage != null && bufferedSliderImage.type == Image.Type.Filled)
        {
          bufferedSliderImage.fillAmount = progress; // Двигаем только точку конца
        } 
        else
        {
          anchorMin[0] = t1; // Двигаем точку начала
          anchorMax[0] = t2; // Двигаем точку конца
        }

        bufferedSliderRect.anchorMin = anchorMin;
        bufferedSliderRect.anchorMax = anchorMax;
      }
    }

    private float calculatedProgress;
    private Image bufferedSliderImage;

    public void SetCurrentProgress(float progress)
    {
      calculatedProgress   = progress;
      videoSeekSlider.value = progress;
    }

    public void Reset()
    {
      // Zero anchors or fill give an empty buffered bar.
      SetBufferProgress(0, 0, 0);
      calculatedProgress = 0;
      videoSeekSlider.value = 0;
    }
  }
}
