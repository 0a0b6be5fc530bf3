/*
 * Holds a message, per-bar performance entries and extra key-value strings.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class SongPerformanceData
	{
		public string message;
		public BarPerformance[] barsData;
		public Dictionary<string, string> additionalData;
	}
}
