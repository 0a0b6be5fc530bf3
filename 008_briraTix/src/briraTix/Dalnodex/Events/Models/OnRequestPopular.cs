/*
 * The nested SearchOption has one member, Top, so SearchOptionType defaults to it.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestPopular
	{
		public enum SearchOption
		{
			Top
		}

		public SearchOption SearchOptionType;
	}
}
