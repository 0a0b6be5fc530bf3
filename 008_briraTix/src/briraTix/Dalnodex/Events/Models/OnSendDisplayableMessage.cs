/*
 * Bundles a DisplayableMessage, a Data string and an Action; PlaybackController sets only
 * TheMessage.
 */
using System;
using briraTix.Dalnodex.Enum;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendDisplayableMessage
	{
		public DisplayableMessage TheMessage;
		public string Data;
		public Action CallBack;
	}
}
