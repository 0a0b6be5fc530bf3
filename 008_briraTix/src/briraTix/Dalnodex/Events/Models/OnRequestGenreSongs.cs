/*
 * Carries one string, Genre; no other data travels with it.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestGenreSongs
	{
		public string Genre;
	}
}
