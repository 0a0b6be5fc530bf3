/*
 * A one-button message popup that the static Show fetches from GuiManager, fills and activates. A
 * button press or escape starts the close crossfade once, and isHiding ignores repeats.
 * OnAnimationClosed, once invoked, deactivates the panel and only then runs the stored callback.
 */
using System;
using briraTix.Dalnodex.Enum;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
  public class ModalPanel : BasePanel, EscapePossibleInterface
  {
    [SerializeField] private Text BodyText;
    [SerializeField] private Text TitleText;
    private Action SelectionAction;
    private bool isHiding;

    public static void Show(string title = null, string body = null, Action callback = null)
    {
      var panel = Utilities.MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalPanel>(PanelType.ModalPanel);
      // Without a registered panel, Show does nothing and the callback never runs.
      if (panel != null)
      {
        panel.Setup(title, body, callback);
        Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.ModalPanel);
      }
    }

    private void TriggerCallback()
    {
      var action = SelectionAction;

      // Cleared before running so a second close event cannot fire the same callback twice.
      SelectionAction = null;

      if (action != null)
      {
        action();
      }
    }

    public virtual void ButtonPressed()
    {
      ClosePopup();
    }

    public virtual void Escape()
    {
      ButtonPressed();
    }

    public void Setup(string title, string body, Action callback = null)
    {
      // A missing Text reference is skipped, so a layout without a title or body still works.
      if (TitleText != null)
      {
        TitleText.text = title;
      }

      if (BodyText != null)
      {
        BodyText.text = body;
      }

      // Replaces any callback still pending from an earlier Setup that has not closed.
      SelectionAction = callback;
    }

    public override void Open()
    {
      base.Open();
      AudioManager.PlaySFX(Sounds.WindowOpen);
      GetComponent<Animator>().Play("Open");
    }

    private void ClosePopup()
    {
      if (!isHiding)
      {
        isHiding = true;
        AudioManager.PlaySFX(Sounds.WindowClose);
        GetComponent<Animator>().CrossFade("Close", .1f);
      }
    }

    public void OnAnimationOpened()
    {
    }

    public void OnAnimationClosed()
    {
      // Ignored unless ClosePopup started the close, so an animation end from elsewhere runs no
      // callback.
      if (isHiding)
      {
        // Deactivated before the callback so that a callback calling Show again leaves the new
        // popup open.
        Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, Type);
        isHiding = false;
        TriggerCallback();
      }
    }
  }
}
