/*
 * Pitch and tempo values, each paired with a color string.
 */
namespace briraTix.Dalnodex.Models
{
	public class BarPerformance
	{
		public float pitchValue;
		public float tempoValue;
		public string pitchColor;
		public string tempoColor;
	}
}
