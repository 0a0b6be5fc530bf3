/*
 * One run of score parts, with the part group that opened it, or null for an ungrouped part.
 */
#region Imported Namespaces

using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;

#endregion

namespace Component_Gakufu
{
	public class PartGroupData
	{
		public bool CompleteGroup;
		public PartGroup Group;
		public List<ScorePart> Parts;
	}
}
