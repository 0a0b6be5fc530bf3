/*
 * Reads string tunings and capo settings from the first measure's attributes, keyed by global
 * staff index. For tunings the first staff-details entry for a staff wins; for capos a later entry
 * overwrites an earlier one. GetTunings returns a new array, or null for a staff without tunings.
 * GetCapo indexes the dictionary directly, so a staff with no recorded capo throws
 * KeyNotFoundException. Initialize returns false in every case.
 */
#region Imported Namespaces

using System;
using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;

#endregion

namespace Component_Gakufu
{
	public class TuningsData
	{
		private readonly Dictionary<int, int> capoDictionary = new Dictionary<int, int>();
		private readonly Dictionary<int, List<StaffTuning>> tuningDictionary = new Dictionary<int, List<StaffTuning>>();

		public int GetCapo(int staff)
		{
			return capoDictionary[staff];
		}

		public Tuning[] GetTunings(int staff)
		{
			return tuningDictionary.ContainsKey(staff) ? tuningDictionary[staff].ToArray() : null;
		}

		public bool Initialize(List<MeasureElementData> list, ScoreData scoreData)
		{
			if (list == null)
			{
				return false;
			}
			if (list.Count == 0)
			{
				return false;
			}
			foreach (var measureElement in list)
			{
				var attributes = measureElement.Object as Attributes;
				if (attributes == null)
				{
					continue;
				}

				if (attributes.StaffDetails == null)
				{
					continue;
				}
				foreach (var detail in attributes.StaffDetails)
				{
					if (detail.StaffTunings == null)
					{
						continue;
					}
					if (detail.StaffTunings.Length <= 0)
					{
						continue;
					}
					var tuningList = new List<StaffTuning>();
					// Staff-details numbers are 1-based and default to staff 1.
					var index = (detail.Number ?? 1) - 1;
					var staff = scoreData.Staves.GetIndex(measureElement.Part, index);

					foreach (var tuning in detail.StaffTunings)
					{
						tuningList.Add(tuning);
					}

					// The list is built before this check, so a later tuning for the same staff is
					// dropped.
					if (tuningDictionary.ContainsKey(staff))
					{
						continue;
					}

					tuningDictionary[staff] = tuningList;
				}

				foreach (var detail in attributes.StaffDetails)
				{
					if (detail.Capo == null)
					{
						continue;
					}
					var indexC = (detail.Number ?? 1) - 1;

					var staffC = scoreData.Staves.GetIndex(measureElement.Part, indexC);
					if (capoDictionary.ContainsKey(staffC))
					{
						capoDictionary[staffC] = 0;
					}
					capoDictionary[staffC] = detail.Capo.Value;
				}
			}
			return false;
		}
	}
}
