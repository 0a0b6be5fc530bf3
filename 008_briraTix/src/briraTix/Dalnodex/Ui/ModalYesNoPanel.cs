/*
 * A two-button confirmation popup. The static Show fills the labels and stores a callback. A
 * button or escape records the answer and plays the close animation once. OnAnimationClosed then
 * deactivates the panel and passes that answer to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex;
using briraTix.Dalnodex.Enum;

namespace briraTix.Dalnodex.Ui
{
  public class ModalYesNoPanel : BasePanel, EscapePossibleInterface
  {
    [SerializeField] private Text bodyLabel;
    private Action<bool> callback;
    [SerializeField] private Text noLabel;
    [SerializeField] private Text titleLabel;
    [SerializeField] private Text yesLabel;
    /// <summary>
    /// Holds the answer from ButtonPressed until the close animation ends.
    /// </summary>
    private bool callbackYes;
    private bool isHiding;

    public static void Show(string title = null, string body = null, string yes = null, string no = null, Action<bool> callback = null)
    {
      var panel = Utilities.MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ModalYesNoPanel>(PanelType.ModalYesNoPanel);
      if (panel != null)
      {
        panel.Setup(title, body, yes, no, callback);
        Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.ModalYesNoPanel);
      }
    }

    private void TriggerCallback()
    {
      var pending = callback;

      // Cleared before calling so a repeated close event cannot deliver the answer twice.
      callback = null;

      if (pending != null)
      {
        pending(callbackYes);
      }
    }

    public void ButtonPressed(bool yes)
    {
      callbackYes = yes;
      // A second press before the close ends still updates callbackYes without restarting the
      // animation, so the last press wins.
      ClosePopup();
    }

    public void Escape()
    {
      // Escape counts as a No answer.
      ButtonPressed(false);
    }

    private void Setup(string title, string body, string yes, string no, Action<bool> callback)
    {
      // A null or empty title or body hides that label.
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


      // Only null gets the default; an empty string leaves the button blank.
      yesLabel.text = yes ?? "Yes";
      noLabel.text = no ?? "Cancel";

      this.callback = callback;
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
      if (isHiding)
      {
        Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.ModalYesNoPanel);
        isHiding = false;
        TriggerCallback();
      }
    }
  }
}
