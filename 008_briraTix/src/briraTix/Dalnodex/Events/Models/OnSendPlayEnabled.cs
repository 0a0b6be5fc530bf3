/*
 * One bool, Enabled, which defaults to false when left unset.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSendPlayEnabled
	{
		public bool Enabled;
	}
}
