/*
 * Draws an octave-shift marking as one vector group: the number glyph at the start, optional
 * parentheses around it, an optional vertical hook at the end, and a dashed horizontal line
 * between them. Only end.x is used, so the marking is always horizontal at start's height. The up
 * flag flips the text and line offsets, so the dashes and hook sit on the other side of start.
 * CreateDashedLine adds its segments to the same Items list, and SizeToFit runs last so the bounds
 * include every item.
 */
using Component_Vector;

using UnityEngine;

namespace Component_Gakufu
{
	public class OctaveShiftView : VectorGroup
	{
		public OctaveShiftView(MusicFont musicFont, Vector2 start, Vector2 end, int number, bool up, bool hasEndLine = true, bool hasParen = false)
		{
			float basicTextOffset = 6;
			float lineThickness = musicFont.SpaceHeight * musicFont.EngravingDefaults.OctaveLineThickness;

			// Create text
			var textOffset = new Vector2(0, musicFont.SpaceHeight * 1.5f * (up ? -1 : 1));
			var lineOffset = new Vector2(0, lineThickness * 0.5f * (up ? 1 : -1));

			Vector2 startPoint = start;
			// Takes start's y so the bracket stays level even when the end point sits at another
			// height.
			Vector2 endPoint = new Vector2(end.x, startPoint.y);

			Vector2 textStartPoint = startPoint + textOffset;
			Vector2 textEndPoint = endPoint + textOffset;

			// The glyph is anchored at startPoint, not textStartPoint, with the pivot's y switched
			// between 1 and 0 by up.
			var text = new VectorSprite(musicFont.Octaves.GetSprite(number) , startPoint, 1, new Vector2(0, up ?1 : 0));
			Items.Add(text);

			if (hasParen)
			{
				Sprite openParenSprite = musicFont.Accidentals.Font.GetSprite('(');
				Sprite closeParenSprite = musicFont.Accidentals.Font.GetSprite(')');

				float upDown = up ? -1 : 1;

				var openParen = new VectorSprite(openParenSprite, text.Position + new Vector2(0, text.Size.y * 0.5f * upDown), 1, new Vector2(1, 0.5f));
				var closeParen = new VectorSprite(closeParenSprite, text.Position + new Vector2(text.Size.x, text.Size.y * 0.5f * upDown), 1, new Vector2(0, 0.5f));

				Items.Add(openParen);
				Items.Add(closeParen);

				// A wider gap is needed so the dashes start after the closing parenthesis instead
				// of 6 units after the number.
				basicTextOffset = 24;
			}

			if (hasEndLine)
			{
				// The hook runs from the baseline to the dash height, 1.5 spaces long, pointing
				// the way textOffset points.
				Items.Add(VectorLine.Vertical(endPoint, textEndPoint, lineThickness));
			}

			// Create dashed line
			var defaultXStartOffset = new Vector2(text.Size.x + basicTextOffset, 0);
			CreateDashedLine(textStartPoint + lineOffset + defaultXStartOffset, textEndPoint + lineOffset, lineThickness);

			// Size to fit
			SizeToFit();
		}

		void CreateDashedLine(Vector2 start, Vector2 end, float thickness)
		{
			// Each dash is 20 long and followed by a 15 gap, which repeats every 35. For example,
			// start.x 0 and end.x 50 gives dashes 0–20 and 35–50, with the last one clamped. No
			// dashes are drawn when start.x is already at or past end.x.
			for (float x = start.x; x < end.x; x += 15 + 20)
			{
				var startPoint = new Vector2(x, start.y);
				var endPoint = new Vector2(Mathf.Min(x + 20, end.x), start.y);
				Items.Add(VectorLine.Horizontal(startPoint, endPoint, thickness));
			}
		}
	}
}
