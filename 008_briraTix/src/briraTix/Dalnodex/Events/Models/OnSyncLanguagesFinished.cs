/*
 * Carries one list of strings, ListOfLanguages, null until assigned.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Events.Models
{
	public class OnSyncLanguagesFinished
	{
		public List<string> ListOfLanguages;
	}
}
