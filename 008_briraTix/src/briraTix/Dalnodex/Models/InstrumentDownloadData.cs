/*
 * Reply listing instrument files; PlaybackController downloads each entry's url and saves it under
 * its fileName.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class InstrumentDownloadData
	{
		public class Entry
		{
			public string fileName;
			public int fileSize;
			public string program;
			public string url;
		}

		public List<Entry> Entries = new List<Entry>();
	}
}
