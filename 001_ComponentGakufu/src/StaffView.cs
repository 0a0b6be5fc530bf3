/*
 * Draws a staff as horizontal lines spaced spaceHeight apart, starting at y = 0 and running from x
 * to x + width. Line thickness comes from the font's staff line setting times its own space
 * height.
 */
using Component_Vector;
using UnityEngine;
namespace Component_Gakufu
{
	public class StaffView: VectorGroup
	{
		public StaffView(MusicFont renderer, float x, float width, float spaceHeight, int lines)
		{
			float thickness = renderer.EngravingDefaults.StaffLineThickness * renderer.SpaceHeight;
			float lineSpacing = spaceHeight;
			
			for (int i = 0; i < lines; i += 1)
			{
				var y = i * lineSpacing;
				var line = VectorLine.Horizontal(new Vector2(x, y), new Vector2(x + width, y), thickness);
				
				Items.Add(line);
			}
		}
	}
}
