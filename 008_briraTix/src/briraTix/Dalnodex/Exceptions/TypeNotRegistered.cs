/*
 * Declares no constructors, so it is built only without arguments and carries no message.
 */
using System;

namespace briraTix.Dalnodex.Exceptions
{
	public class TypeNotRegistered : Exception
	{
	}
}
