/*
 * Position and size of one staff, with lines counted from 1 at the bottom up to Lines at the top.
 */
#region Imported Namespaces

using Component_MusicXml;
using UnityEngine;

#endregion

namespace Component_Gakufu
{
	public class StaffData
	{
		public ClefSign ClefSign;
		public bool IsBracketed;
		public int Lines;
		public int LocalIndex;
		public float Multiplier = 1;
		public int Part;
		public float SpaceHeight;
		public float Y;


		public float Bottom { get { return Y + Height; } }
		public float Height { get { return SpaceHeight * (Lines - 1); } }
		public float Middle { get { return (Top + Bottom) / 2; } }
		public float Top { get { return Y; } }


		public float LineToY(float line)
		{
			return Top + (Lines - line) * SpaceHeight;
		}

		public float YToLine(float y)
		{
			return Lines - ((y - Top) / SpaceHeight);
		}

		public float YToLineRound(float y)
		{
			// Truncates toward zero in half-line steps: 2.7 becomes 2.5 and -0.3 becomes 0.
			return ((int) (YToLine(y) * 2)) / 2f;
		}
	}
}
