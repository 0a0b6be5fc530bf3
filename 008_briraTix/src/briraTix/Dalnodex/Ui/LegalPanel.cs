using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Shows the latest legal text that the profile page asked for; back returns to the profile.
	/// </summary>
	public class LegalPanel : BasePanel, EscapePossibleInterface, IEventListener<OnSendLegalText>
	{
		[SerializeField]
		private Text legalText;

		public override void Setup()
		{
			base.Setup();
			EventBus.Instance.Subscribe(this);
		}

		void IEventListener<OnSendLegalText>.HandleEvent(OnSendLegalText message)
		{
			legalText.text = message.LegalText;
		}

		public void Escape()
		{
			GuiManager.Instance.ActivateExclusivePanel(PanelType.UserPanel, PanelType.MenuPanel);
		}
	}
}
