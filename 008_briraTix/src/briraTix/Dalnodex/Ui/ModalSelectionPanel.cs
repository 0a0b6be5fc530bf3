/*
 * A dropdown popup. Setup replaces the title, body, button text, callback and option list.
 * ButtonPressed passes the chosen index, the position in p_options, to the callback and then
 * deactivates the panel. The callback is called with no null check, so Setup must run first.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Enum;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
  public class ModalSelectionPanel : BasePanel
  {
    private Action<int> SelectionAction;
    [SerializeField] private Text TitleText, BodyText, ButtonText;
    [SerializeField] private Dropdown Dropdown;

    public void Setup(string p_title, string p_body, string p_button, List<string> p_options, Action<int> p_selectionAction)
    {
      TitleText.text = p_title;
      BodyText.text = p_body;
      ButtonText.text = p_button;
      SelectionAction = p_selectionAction;
      Dropdown.ClearOptions();
      Dropdown.AddOptions(p_options);
    }

    public void ButtonPressed()
    {
      SelectionAction(Dropdown.value);
      Utilities.MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.ModalSelectionPanel);
    }
  }
}
