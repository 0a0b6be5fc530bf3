/*
 * A progress popup driven by static methods that look up the panel in GuiManager once and cache
 * it. SetProgress writes the bar and percent label at once, so it belongs on Unity's main thread.
 * SetProgressFromAnotherThread only stores the value and sets isDirty, and Update applies it on
 * the next frame. Hide deactivates the panel at once with no animation, and Escape does nothing,
 * so the user cannot dismiss it.
 */
using briraTix.Dalnodex.Enum;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
  public class ModalProgressPanel : BasePanel, EscapePossibleInterface
  {
    [SerializeField] private Text bodyLabel;
    [SerializeField] private Image progressBar;
    [SerializeField] private Text progressLabel;
    [SerializeField] private Text titleLabel;
    private bool isDirty;
    private float nextValue;
    private bool isHiding;
    /// <summary>
    /// Unity's null check is true for a destroyed panel, so the next static call looks it up again.
    /// </summary>
    private static ModalProgressPanel panel;

    public void Escape()
    {
    }

    public static void Hide()
    {
      if (panel == null)
      {
        panel = Utilities.MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
      }

      if (panel != null)
      {
        panel.ClosePopup();
      }
    }

    public static void SetProgress(float t)
    {
      if (panel == null)
      {
        panel = Utilities.MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
      }

      if (panel != null)
      {
        t = Mathf.Clamp01(t);

        // Drops any pending background value so it cannot overwrite this one on the next frame.
        panel.isDirty = false;
        panel.nextValue = t;

        panel.progressBar.fillAmount = t;
        // For example 0.456 becomes 45.6, rounds to 46 and shows "46%".
        panel.progressLabel.text = Mathf.RoundToInt(t * 100) + "%";
      }
    }

    public static void SetProgressFromAnotherThread(float t)
    {
      if (panel == null)
      {
        panel = Utilities.MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
      }

      if (panel != null)
      {
        t = Mathf.Clamp01(t);

        // Only plain fields are written, because Unity components such as Image and Text may be
        // touched only on the main thread.
        panel.nextValue = t;
        panel.isDirty = true;
      }
    }

    public static void Show(string title = null, string body = null)
    {
      if (panel == null)
      {
        panel = Utilities.MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalProgressPanel>(PanelType.ModalProgress);
      }

      if (panel != null)
      {
        panel.Setup(title, body);
        Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.ModalProgress);
      }
    }

    private void Update()
    {
      if (isDirty)
      {
        var t = nextValue;

        // If several background updates arrive between frames, only the last stored value is
        // shown.
        isDirty = false;

        panel.progressBar.fillAmount = t;
        panel.progressLabel.text = Mathf.RoundToInt(t * 100) + "%";
      }
    }

    private void Setup(string title, string body)
    {

      // A null or empty title hides the label instead of showing blank text.
      if (!string.IsNullOrEmpty(title))
      {
        titleLabel.text = title;
        titleLabel.gameObject.SetActive(true);
      }
      else
      {
        titleLabel.gameObject.SetActive(false);
      }

      if (!string.IsNullOrEmpty(body))
      {
        bodyLabel.text = body;
        bodyLabel.gameObject.SetActive(true);
      }
      else
      {
        bodyLabel.gameObject.SetActive(false);
      }
    }

    public override void Open()
    {
      base.Open();
    }

    private void ClosePopup()
    {
      if (!isHiding)
      {
        isHiding = true;

        // No close animation is played; OnAnimationClosed is called directly to deactivate the
        // panel now.
        OnAnimationClosed();
      }
    }

    public void OnAnimationOpened()
    {
    }

    public void OnAnimationClosed()
    {
      if (isHiding)
      {
        Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.ModalProgress);
        isHiding = false;
      }
    }
  }
}
