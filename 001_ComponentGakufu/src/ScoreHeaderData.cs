/*
 * Splits the header's part list into runs. A group start opens a PartGroupData that collects the
 * parts that follow, until a stop marks it complete. Each part outside an open run gets its own
 * completed run with a null Group. PartGroups keeps header order, which PartsData relies on when
 * mapping runs to staves.
 */
#region Imported Namespaces

using System.Collections.Generic;
using UnityEngine;
using Component_MusicXml;

#endregion

namespace Component_Gakufu
{
	public class ScoreHeaderData
	{
		public readonly List<PartGroupData> PartGroups = new List<PartGroupData>();

		public void Initialize(ScoreHeader scoreHeader)
		{
			// parts
			var objs = scoreHeader.PartList.Elements;
			foreach (var obj in objs)
			{
				var group = obj as PartGroup;
				if (group != null)
				{
					if (group.Type == StartStop.Start)
					{
						var pg = new PartGroupData();
						pg.Group = group;
						pg.Parts = new List<ScorePart>();
						PartGroups.Add(pg);
					}
					else
					{
						// A stop marks only the most recent run complete, whatever group it names.
						if (!PartGroups[PartGroups.Count - 1].CompleteGroup)
						{
							PartGroups[PartGroups.Count - 1].CompleteGroup = true;
						}
					}
				}

				var part = obj as ScorePart;
				if (part != null)
				{
					if (PartGroups.Count == 0 || PartGroups[PartGroups.Count - 1].CompleteGroup)
					{
						var pg = new PartGroupData();
						pg.Group = null;
						pg.Parts = new List<ScorePart>();
						pg.Parts.Add(part);
						pg.CompleteGroup = true;
						PartGroups.Add(pg);
					}
					else
					{
						PartGroups[PartGroups.Count - 1].Parts.Add(part);
					}
				}
			}
		}
	}
}
