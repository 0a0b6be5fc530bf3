/*
 * Carries only a finishCallback taking a bool, which may be left null.
 */
using System;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestClassInfoDataForUser
	{
		public Action<bool> finishCallback;
	}
}
