/*
 * Enumerates social network kinds; Email, value 0, is its only member.
 */
namespace briraTix.Dalnodex.Enum
{
	public enum SocialNetworkTypes
	{
		Email
	}
}
