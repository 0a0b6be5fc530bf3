/*
 * Records a chromatic transposition for each measure and global staff. For each measure,
 * Initialize takes the first transpose stated for each staff; staff numbers are 1-based and
 * default to 1. It then fills unset staves from the previous measure, so a value carries forward
 * until changed. Get returns 0 for a staff with no value. Staves must already be initialized.
 */
#region Imported Namespaces

using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace Component_Gakufu
{
	public class TransposeData
	{
		private const int DefaultTranspose = 0;

		private readonly List<StaffTranspose> measures = new List<StaffTranspose>();

		public int Get(int measure, int staff)
		{
			var result = measures[measure].Get(staff);
			return result != null ? result.Value : DefaultTranspose;
		}

		public void Initialize(IEnumerable<MeasureData> measuresData)
		{
			StaffTranspose last = null;

			foreach (var measureData in measuresData)
			{
				var t = new StaffTranspose();
				measures.Add(t);

				foreach (var element in measureData.Elements)
				{
					var attributes = element.Object as Attributes;
					if (attributes == null || attributes.Transposes == null)
					{
						continue;
					}

					foreach (var transposeElement in attributes.Transposes)
					{
						var staff = measureData.ScoreData.Staves.GetIndex(element.Part,
							(transposeElement.Number ?? 1) - 1);

						// Within one measure the first transpose stated for a staff wins.
						if (!t.ContainsKey(staff))
						{
							t[staff] = transposeElement.ChromaticWithOctave();
						}
					}
				}

				//always use the last used transpose if another measure doesn't specify a different value
				for (var staff = 0; staff < measureData.ScoreData.Staves.Count; staff++)
				{
					if (t.ContainsKey(staff) || last == null)
					{
						continue;
					}
					// The previous measure already holds carried values, so a -2 set in measure 0
					// lasts through every later measure until a new value appears.
					if (last.ContainsKey(staff))
					{
						t[staff] = last[staff];
					}
				}
				last = t;
			}
		}

		private class StaffTranspose : Dictionary<int, int>
		{
			public int? Get(int staff)
			{
				int result;
				return TryGetValue(staff, out result) ? result : (int?) null;
			}
		}
	}
}
