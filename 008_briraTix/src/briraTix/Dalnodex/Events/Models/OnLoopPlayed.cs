/*
 * Two integer bounds, loopStart and loopEnd; nothing here orders or checks them.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnLoopPlayed
	{
		public int loopStart;
		public int loopEnd;
	}
}
