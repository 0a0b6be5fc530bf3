/*
 * Connects the video player's on-screen controls to code. Clicks on the play, pause and close
 * buttons, and the slider's down, up and change gestures, are re-raised as this component's
 * events. Callers set what is visible and pass playback and buffer progress through its public
 * methods, which forward the progress to the slider. Each frame it also watches for input: after
 * three seconds without any, it sets the animator's "Hidden" bool, and it clears the bool as soon
 * as input returns.
 */
namespace Component_VideoPlayer
{
  using System;
  using JetBrains.Annotations;
  using UnityEngine;
  using UnityEngine.UI;

  public class VideoDisplayController : MonoBehaviour, IVideoSlider, ILoadingDisplay
  {
    public event Action OnPlayButton;
    public event Action OnPauseButton;
    public event Action<float> OnSliderDown;
    public event Action<float> OnSliderUp;
    public event Action<float> OnSliderChanged;
    public event Action OnAudioChanged;
    public event Action OnCloseButton;

    /// <summary>
    /// Seconds without input before the controls are hidden.
    /// </summary>
    private const float autoHideControlsTime = 3.0f;

    [SerializeField]
    private GameObject loadingImage;
    [SerializeField]
    private Button     playButton;
    [SerializeField]
    private Button     pauseButton;
    [SerializeField]
    private Button     closeButton;
    [SerializeField]
    private VideoSlider slider;
    [SerializeField]
    private Animator    controllerAnimator;
    
    float hideScreenTime;
    /// <summary>
    /// Holds the last value sent to the animator, so SetBool is called only when the state flips.
    /// </summary>
    bool  isHidden;

    public void Awake()
    {
      playButton .onClick.AddListener(HandlePlayButton);
      pauseButton.onClick.AddListener(HandlePauseButton);
      closeButton.onClick.AddListener(HandleCloseButton);

      // Forwards at invoke time, so handlers subscribed to this controller
      // after Awake also receive slider events.
      slider.OnSliderChanged += value => OnSliderChanged?.Invoke(value);
      slider.OnSliderDown += value => OnSliderDown?.Invoke(value);
      slider.OnSliderUp += value => OnSliderUp?.Invoke(value);
    }

    private void Update()
    {
      if(HasUserInteract())
      {
        // Any input restarts the idle countdown, even while the controls are already visible.
        hideScreenTime = 0.0f;
        if(isHidden)
        {
          isHidden = false;
          controllerAnimator.SetBool("Hidden", isHidden);
        }
      }
      else
      {
        // At 60 frames per second, about 180 idle frames add up to the 3.0 second limit.
        hideScreenTime += Time.deltaTime;
        if(hideScreenTime >= autoHideControlsTime && !isHidden)
        {
          isHidden   = true;
          // Trims the overshoot of the frame that crossed the limit, so 3.01 becomes 3.0.
          hideScreenTime = autoHideControlsTime;
          controllerAnimator.SetBool("Hidden", isHidden);
        }
      }
    }

    private void HandleCloseButton()
    {
      OnCloseButton?.Invoke();
    }

    private void HandlePauseButton()
    {
      OnPauseButton?.Invoke();
    }

    private void HandlePlayButton()
    {
      OnPlayButton?.Invoke();
    }

    private bool HasUserInteract()
    {
      if(Application.isMobilePlatform)
      {
        // A touch held down counts on every frame, so the controls stay visible while a finger
        // rests on the screen.
        if(Input.touches.Length >= 1)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      else
      {
        // Only the frame when the left button goes down counts, so holding it still without moving
        // the mouse lets the timer run.
        if(Input.GetMouseButtonDown(0))
        {
          return true;
        }

        if(Input.GetAxis("Mouse X") != 0.0f || Input.GetAxis("Mouse Y") != 0.0f)
        {
          return true;
        }
      }

      return false;
    }


    public void Reset()
    {
      // Hides both buttons and the slider and clears the slider's progress. Callers must show them
      // again through ShowPlayButton, ShowPauseButton and EnableSlider.
      playButton .gameObject.SetActive(false);
      pauseButton.gameObject.SetActive(false); 
      slider     .gameObject.SetActive(false);
      slider.Reset();
    }

    public void ShowPlayButton(bool show)
    {
      playButton.gameObject.SetActive(show);
    }

    public void ShowPauseButton(bool show)
    {
      pauseButton.gameObject.SetActive(show);
    }

    public void EnableSlider(bool enable)
    {
      slider.gameObject.SetActive(enable);
    }

    public void EnableLoading(bool loading)
    {
      this.loadingImage.SetActive(loading);
    }

    public void SetBufferProgress(float progress, float t1, float t2)
    {
      slider.SetBufferProgress(progress, t1, t2);
    }

    public void SetCurrentProgress(float progress)
    {
      slider.SetCurrentProgress(progress);
    }
  }
}
