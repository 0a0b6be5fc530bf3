/*
 * Modal panel that sends the user to the store: Show activates it through GuiManager only when a
 * panel is registered for PanelType.ForceUpdate, its button opens the store link, and Escape is
 * overridden with an empty body.
 */
namespace briraTix.Dalnodex.Ui
{
    using UnityEngine;

    using briraTix.Dalnodex.Enum;
    using briraTix.Dalnodex.Utilities;

    public class ForceUpdatePanel : ModalPanel
    {
        public ForceUpdatePanel()
        {

        }

        public static void Show()
        {
            ForceUpdatePanel panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<ForceUpdatePanel>(PanelType.ForceUpdate);
            if (panel != null)
            {
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.ForceUpdate);
            }
        }

        public override void ButtonPressed()
        {
            Application.OpenURL(Utilities.GetStoreLink());
        }

        public override void Escape()
        {

        }
    }
}
