/*
 * Two floats, speedValue and tempoValue; no range is enforced here.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnSpeedChanged
	{
		public float speedValue;
		public float tempoValue;
	}
}
