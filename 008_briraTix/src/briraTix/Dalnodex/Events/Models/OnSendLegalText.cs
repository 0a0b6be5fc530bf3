/*
 * Carries the LegalText string as its single field.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendLegalText
	{
		public string LegalText;
	}
}
