/*
 * Its only field is a finishCallback taking a bool, null unless set.
 */
using System;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnRequestRestoreProducts
	{
		public Action<bool> finishCallback;
	}
}
