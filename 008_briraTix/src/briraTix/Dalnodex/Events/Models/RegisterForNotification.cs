/*
 * No fields; an instance conveys nothing beyond its own type.
 */
namespace briraTix.Dalnodex.Events.Models
{
	public class RegisterForNotification
	{
	}
}
