/*
 * Builds the flat list of staves for the score and maps part-relative staff numbers to global
 * indices. Initialize reads each part's first measure for its staff count, line count and clef,
 * then appends that part's staves and records their Offset and Count in a Group. Afterwards it
 * turns header part groups into BraceGroups over consecutive staves and marks the staves under
 * brackets. GetIndex works only after Initialize. CalculateVerticalLayout then stacks the staves
 * top-down.
 */
#region Imported Namespaces

using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using UnityEngine;

#endregion

namespace Component_Gakufu
{
	public class PartsData
	{
		private readonly List<BraceGroup> braceGroups = new List<BraceGroup>();
		private readonly List<Group> parts = new List<Group>();
		private readonly List<StaffData> staves = new List<StaffData>();

		public List<BraceGroup> BraceGroups { get { return braceGroups; } }
		public int Count { get { return staves.Count; } }
		public List<Group> Groups { get { return parts; } }

		public StaffData this[int index] { get { return staves[index]; } }

		public void CalculateVerticalLayout(float spaceHeight)
		{
			// The gap between staves is seven base spaces and doesn't scale with a staff's
			// multiplier.
			var separation = spaceHeight * 7;
			var top = 0f;
			foreach (var staff in staves)
			{
				// TAB staves get 1.5 times the space height, and 2- or 3-line percussion staves
				// get double; with spaceHeight 10 a 6-line TAB staff has spaces of 15 and a height
				// of 75.
				var m = 1f;
				if (staff.ClefSign == ClefSign.TAB)
				{
					m = 1.5f;
				}
				else if (staff.ClefSign == ClefSign.Percussion)
				{
					if (staff.Lines == 2 || staff.Lines == 3)
					{
						m = 2;
					}
				}

				staff.Y = top;
				staff.SpaceHeight = spaceHeight*m;
				staff.Multiplier = m;
				// Height depends on the SpaceHeight set above, so this must come after it; a
				// 5-line staff at spaceHeight 10 is 40 high, so the next one starts at 40 + 70 =
				// 110.
				top += staff.Height + separation;
			}
		}

		public int GetIndex(int part, int staff)
		{
			// If part 1 starts at offset 2, its staff 1 is global index 3.
			return parts[part].Offset + staff;
		}

		public StaffData GetStaff(int part, int staff)
		{
			var index = GetIndex(part, staff);
			return this[index];
		}


		public void Initialize(MeasureData measure, ScoreHeaderData scoreHeaderData)
		{
			foreach (var part in measure.MeasureParts)
			{
				int staffCount, lineCount;
				GetStaffAndLineCount(part, out staffCount, out lineCount);
				ClefSign clefSign;
				// Every staff of the part gets the last clef sign found in its first measure, or
				// None if there is none.
				GetClefSign(part, out clefSign);

				var partStaves = new List<StaffData>();
				for (var staff = 0; staff < staffCount; staff++)
				{
					var staffData = new StaffData
					{
						Lines = lineCount, ClefSign = clefSign
					};
					partStaves.Add(staffData);
				}

				Add(partStaves, part.PartId);
			}

			CreateBraceGroups(scoreHeaderData);
			MarkStavesThatHaveBrackets();
		}

		private static void GetClefSign(Measure part, out ClefSign clefSign)
		{
			clefSign = ClefSign.None;
			foreach (var element in part.Elements)
			{
				var attributes = element as Attributes;
				if (attributes == null)
				{
					continue;
				}

				if (attributes.Clefs == null)
				{
					continue;
				}

				foreach (var clef in attributes.Clefs)
				{
					clefSign = clef.Sign;
				}
			}
		}

		private static void GetStaffAndLineCount(Measure part, out int staffCount, out int lineCount)
		{
			// Defaults to one staff of five lines; later attributes override earlier ones, and any
			// staff-lines value applies to all staves of the part.
			staffCount = 1; // USE DEFAULTS
			lineCount = 5;
			foreach (var element in part.Elements)
			{
				var attributes = element as Attributes;
				if (attributes == null)
				{
					continue;
				}

				if (attributes.Staves != null)
				{
					staffCount = attributes.Staves.Value;
				}
				if (attributes.StaffDetails == null)
				{
					continue;
				}

				foreach (var staff in attributes.StaffDetails)
				{
					if (staff.StaffLines != null)
					{
						lineCount = staff.StaffLines.Value;
					}
				}
			}
		}

		private void Add(IList<StaffData> partStaves, string id)
		{
			var partIndex = parts.Count;
			var staffIndex = staves.Count;

			parts.Add(new Group
			{
				Offset = staffIndex, Count = partStaves.Count, Id = id
			});
			for (var i = 0; i < partStaves.Count; i++)
			{
				partStaves[i].Part = partIndex;
				partStaves[i].LocalIndex = i;
			}

			staves.AddRange(partStaves);
		}

		private void CreateBraceGroups(ScoreHeaderData scoreHeaderData)
		{
			// Global staff position, advanced run by run in header order, which must match the
			// order parts were added; header parts absent from the filtered parts add nothing.
			var staffIndex = 0;
			foreach (var partGroup in scoreHeaderData.PartGroups)
			{
				if (partGroup.Group == null)
				{
					foreach (var part in partGroup.Parts)
					{
						var group = parts.FirstOrDefault(p => p.Id == part.Id);
						if (group == null)
						{
							continue;
						}

						staffIndex += group.Count; // just advance the index a full part
					}
					continue;
				}

				var count = 0;
				foreach (var part in partGroup.Parts)
				{
					var group = parts.FirstOrDefault(p => p.Id == part.Id);
					if (group == null)
					{
						continue;
					}
					count += group.Count;
				}

				// A group covering at most one staff gets no brace, but its staff still advances
				// the index.
				if (count <= 1)
				{
					staffIndex += count; // just advance the index 
					continue;
				}

				// A group of parts with 2 and 1 staves, following a 1-staff part, gets Offset 1
				// and Count 3.
				var braceGroup = new BraceGroup();
				braceGroup.Count = count;
				braceGroup.Offset = staffIndex;
				braceGroup.Type = partGroup.Group.GroupSymbol;
				staffIndex += count;
				BraceGroups.Add(braceGroup);
			}
		}

		private void MarkStavesThatHaveBrackets()
		{
			foreach (var group in braceGroups)
			{
				// Only bracket groups mark staves; braces and groups without a symbol are left
				// alone.
				if (group.Type == null || group.Type.Value != GroupSymbolValue.Bracket)
				{
					continue;
				}

				// An index past the staff list throws and is logged; staves marked before the
				// throw stay marked.
				try
				{
					for (var i = 0; i < group.Count; i++)
					{
						staves[i + group.Offset].IsBracketed = true;
					}
				}
				catch
				{
					Debug.LogWarning("Problem with brace group indices");
				}
			}
		}

		public class BraceGroup
		{
			public int Count;
			public int Offset;
			public GroupSymbol Type;
		}


		/// <summary>
		/// Offset is the part's first global staff index and Count is its number of staves.
		/// </summary>
		public class Group
		{
			public int Count;
			public string Id;
			public int Offset;
		}
	}
}
