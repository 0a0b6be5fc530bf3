/*
 * Marker attribute allowed only on properties; it carries no data.
 */
using System;

namespace briraTix.Dalnodex.Utilities.Annotations
{
	[AttributeUsage(AttributeTargets.Property)]
	public class Inject : Attribute
	{
	}
}
