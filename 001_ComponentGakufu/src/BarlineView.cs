/*
 * Builds a barline from one or two vertical strokes across staves, plus optional repeat dots. The
 * constructor draws either one barline over all staves or one per staff group, sizes the group,
 * then adds the dots. RenderBarline sets OffsetLeft and OffsetRight to half the thickness of the
 * outer strokes. The dot step has to follow SizeToFit, because it reads the width of the strokes
 * already drawn.
 */
using Component_MusicXml;
using Component_Vector;
using UnityEngine;
namespace Component_Gakufu
{
	public class BarlineView: VectorGroup
	{
		public readonly BarStyle BarStyle;
		public readonly bool HasDots;
		
		public BarlineView(MusicFont musicFont, BarStyle barStyle, Repeat repeat, PartsData staves, bool onePiece)
		{
			BarStyle = barStyle;
			HasDots = repeat != null;
			
			// One-piece barline.
			if (onePiece)
			{
				float top = staves[0].Top;
				float bottom = staves[staves.Count - 1].Bottom;
				
				// A one-line staff has equal top and bottom, so the barline reaches one space past
				// it.
				if (staves[0].Lines == 1)
					top -= musicFont.SpaceHeight;
				if (staves[staves.Count - 1].Lines == 1)
					bottom += musicFont.SpaceHeight;
				
				RenderBarline(musicFont, barStyle, top, bottom);
			}
			// Independent barlines.
			else
			{
				// Each group gets its own barline, from its first staff's top to its last staff's
				// bottom.
				foreach (var group in staves.Groups)
				{
					float top = staves[group.Offset].Top;
					float bottom = staves[group.Offset + group.Count - 1].Bottom;
					
					RenderBarline(musicFont, barStyle, top, bottom);
				}
			}
			
			SizeToFit();
			
			float dotSeparation = musicFont.EngravingDefaults.RepeatBarlineDotSeparation * musicFont.SpaceHeight;
			
			CreateRepeatDotsIfNeeded(repeat, staves, musicFont, dotSeparation);
		}
		
		public float OffsetLeft { get; private set; }
		public float OffsetRight { get; private set; }
		
		private void CreateRepeatDotsIfNeeded(Repeat repeat, PartsData staves, MusicFont musicFont, float dotSeparation)
		{
			if (repeat == null)
				return;
			
			float barlineWidth = Size.x;
			var dotSprite = musicFont.Dots.RepeatSprite;
			float dotWidth = SpriteHelper.GetSize(dotSprite).x;
			
			// Forward repeats put the dots right of the strokes after the gap; backward repeats
			// put them left, shifted by the dot width so the gap stays on the dot's right side.
			float offsetX = repeat.Direction == BackwardForward.Forward
				? barlineWidth + dotSeparation
				: -dotSeparation - dotWidth;
			
			for (int i = 0; i < staves.Count; i += 1)
			{
				var staff = staves[i];
				// Each dot is centred between its staff's top and bottom.
				float offsetY = (staff.Top + staff.Bottom) / 2;
				Items.Add(new VectorSprite(dotSprite, new Vector2(offsetX, offsetY)));
			}
			
			SizeToFit();
			
			// The offset is counted from the actual barline, not the "fake" transparent one.
			AlignLeft();
		}
		
		private void RenderBarline(MusicFont renderer, BarStyle barStyle, float top, float bottom)
		{
			// A zero-height span, such as a group holding only one one-line staff, is stretched by
			// one space at each end.
			if (Mathf.Approximately(top, bottom))
			{
				top -= renderer.SpaceHeight;
				bottom += renderer.SpaceHeight;
			}
			
			// Both ends grow by half a staff line thickness, so the stroke covers the outer staff
			// lines.
			top -= renderer.SpaceHeight * renderer.EngravingDefaults.StaffLineThickness * 0.5f;
			bottom += renderer.SpaceHeight * renderer.EngravingDefaults.StaffLineThickness * 0.5f;
			
			// This is "local" offset.
			var offsetTop = new Vector2(0, top);
			var offsetBottom = new Vector2(0, bottom);
			
			float thin = renderer.EngravingDefaults.ThinBarlineThickness * renderer.SpaceHeight;
			float thick = renderer.EngravingDefaults.ThickBarlineThickness * renderer.SpaceHeight;
			float separation = renderer.EngravingDefaults.BarlineSeparation * renderer.SpaceHeight;
			
			// left and right are stroke codes: 2 is thick, 1 is thin, and any other value draws no
			// stroke.
			barStyle.GetLeftRight(out int left, out int right);
			
			// offsetX grows to the gap plus the left stroke's width, which places the right stroke
			// after the gap.
			var offsetX = new Vector2(separation, 0);
			
			if (left == 2) // Thick.
			{
				// Lines are placed by their centre, so adding half the thickness makes the stroke
				// start at x = 0.
				var offsetHalfThick = new Vector2(thick / 2, 0);
				Items.Add(VectorLine.Vertical(offsetTop + offsetHalfThick, offsetBottom + offsetHalfThick, thick));
				
				offsetX.x += thick;
				OffsetLeft = thick * 0.5f;
				OffsetRight = OffsetLeft;
			}
			else if (left == 1) // Thin.
			{
				var offsetHalfThin = new Vector2(thin / 2, 0);
				Items.Add(VectorLine.Vertical(offsetTop + offsetHalfThin, offsetBottom + offsetHalfThin, thin));
				
				offsetX.x += thin;
				OffsetLeft = thin * 0.5f;
				OffsetRight = OffsetLeft;
			}
			else
			{
				// With no left stroke the right one is skipped too, and the offsets keep their
				// earlier values.
				return;
			}
			
			// Right side.
			if (right == 2) // Thick.
			{
				var offsetHalfThick = new Vector2(thick / 2, 0);
				Items.Add(VectorLine.Vertical(offsetTop + offsetX + offsetHalfThick, offsetBottom + offsetX + offsetHalfThick, thick));
				
				// For a thin-thick style, OffsetLeft ends up as thin / 2 and OffsetRight as thick
				// / 2.
				OffsetRight = thick * 0.5f;
			}
			else if (right == 1) // Thin.
			{
				var offsetHalfThin = new Vector2(thin / 2, 0);
				Items.Add(VectorLine.Vertical(offsetTop + offsetX + offsetHalfThin, offsetBottom + offsetX + offsetHalfThin, thin));
				
				OffsetRight = thin * 0.5f;
			}
		}
	}
}
