/*
 * Manages the stem line of a note and its optional flag, and adds both to the owning NoteView's
 * items. The constructor places a zero-length line on the notehead's stem side, or at fixed tab
 * positions, and attaches a flag at the line's end. CalculateDefaultLength treats the first
 * notehead as top and the last as bottom. It moves the stem start to the far notehead and sets the
 * end from the anchor notehead. Assigning EndY keeps the flag on the stem tip.
 */
using Component_MusicXml;
using Component_Vector;
using System.Collections.Generic;
using UnityEngine;
namespace Component_Gakufu
{
	public class StemView
	{
		public readonly VectorLine line;
		public readonly NoteView NoteView;
		public int Direction;
		public Vector2 End => line.End;
		public Vector2 Start => line.Start;
		public float Length => Mathf.Abs(line.Start.y - line.End.y);
		
		public float EndY
		{
			get { return line.End.y; }
			set
			{
				line.End.y = value;
				
				if (flag != null)
					flag.Position.y = line.End.y;
			}
		}
		
		public float AnchorNoteY => anchor.Position.y;
		
		private readonly int flagCount;
		private NoteheadView anchor;
		private VectorSprite flag;
		
		// This is the farthest note (top or bottom).
		private NoteheadView tail;
		
		public StemView(NoteView noteView, NoteheadView notehead, int direction, int flagCount)
		{
			NoteView = noteView;
			Direction = direction;
			this.flagCount = flagCount;
			float stemThickness = noteView.MusicFont.SpaceHeight * noteView.MusicFont.EngravingDefaults.StemThickness;
			stemThickness *= noteView.ScaleModifier;
			
			// Direction 1 puts the stem at the notehead's right edge, inset by half the stem
			// thickness; any other direction puts it at the left edge.
			float halfStemThickness = Direction == 1 ? notehead.Size.x - stemThickness * 0.5f : stemThickness * 0.5f;
			
			Vector2 start = new Vector2(notehead.Position.x + halfStemThickness, notehead.Position.y);
			line = VectorLine.Vertical(start, start, stemThickness);
			
			// In tabs the stem runs from y = 0 to 128 past the staff's top or bottom, and
			// direction-1 stems sit at x = 18.5, the circle's centre.
			if (noteView.IsTab)
			{
				line.Start.x = Direction == 1
					? 18.5f :	// Always put it at the left.
					(line.Start.x + halfStemThickness * 8.65f);
				
				line.End.x = Direction == 1
					? 18.5f :	// Always put it at the left.
					(line.End.x + halfStemThickness * 8.65f);
				
				line.Start.y = 0;
				EndY = Direction == 1
					? NoteView.Staff.Top + (-128)
					: NoteView.Staff.Bottom + (128);
			}
			
			this.NoteView.Items.Insert(0, line);
			
			if (this.flagCount > 0)
			{
				var flagSprite = this.NoteView.MusicFont.Flags.GetSprite(this.flagCount, Direction == 1);
				
				// If the font returns no sprite for this flag count, the stem has no flag.
				if (flagSprite != null)
				{
					flag = new VectorSprite(flagSprite, line.End, new Vector2(1, 0.8f) * noteView.ScaleModifier);
					flag.Position.x -= (stemThickness * 0.5f);
					this.NoteView.Items.Add(flag);
				}
			}
		}
		
		public void AddSlash()
		{
			// Beamed notes shift the slash by 6 and -6, unbeamed ones by 4 and 6; the y shift is
			// signed by the stem direction.
			float offsetX = NoteView.Beamed ? 6 : 4;
			float offsetY = NoteView.Beamed ? -6 : 6;
			
			// Create unit vector that points towards the stem's direction.
			Vector2 direction = (Start - End).normalized;
			
			Vector2 end = End;
			end.x += offsetX;
			end.y += offsetY * direction.y;
			
			// Make the end a bit further tail (it gets cut)
			Vector2 start = end + direction * 28;
			start.x -= 17;
			end.x += 17;
			
			var vectorLine = VectorLine.Regular(start, end, 4.5f);
			
			NoteView.Items.Add(vectorLine);
		}
		
		public void CalculateDefaultLength(List<NoteheadView> noteheads)
		{
			if (noteheads.Count == 0)
				return;
			
			// A direction of 0 leaves the stem as it is.
			if (Direction == 0)
				return;
			
			var top = noteheads[0];
			var bottom = noteheads[noteheads.Count - 1];
			tail = Direction == 1 ? top : bottom;
			
			// Tab mode looks tail simpler.
			if (noteheads[0].NoteView.IsTab)
			{
				float tailY = 0;
				if (Direction == 1)
				{
					// Tab stems start 32 outside the staff, or 80 for half notes.
					tailY = NoteView.NoteType != NoteTypeValue.Half ? NoteView.Staff.Top - 32 : NoteView.Staff.Top - 80;
				}
				else
				{
					tailY = NoteView.NoteType != NoteTypeValue.Half ? NoteView.Staff.Bottom + 32 : NoteView.Staff.Bottom + 80;
				}
				line.Start.y = tailY;
			}
			else
			{
				var stemOffsetY = Direction == 1 ? tail.NoteheadStemUpOffsetY : tail.NoteheadStemDownOffsetY;
				// The notehead's stem offsets are fractions of its size, with the sign set by
				// direction.
				line.Start.y = tail.Position.y + stemOffsetY * tail.Size.y * Direction;
				
				if (!Mathf.Approximately(tail.NoteheadStemOffsetX, 0))
				{
					var offsetX = tail.NoteheadStemOffsetX * tail.Size.x * Direction;
					line.Start.x += offsetX;
					line.End.x += offsetX;
				}
			}
			
			// The anchor is the notehead opposite the tail, and the stem length is measured from
			// it.
			anchor = (Direction == 1 ? bottom : top);
			var anchorLine = anchor.Line;
			
			// Set steam length to a whole octave.
			float length = 3.5f;
			// Reduce distance from stem start to stem end if the bottom-most note is above the center.
			bool reduced = false;
			if (anchor.Staff.Lines == 5 && !this.NoteView.IsGrace && !this.NoteView.IsCue &&
				((Direction == 1 && anchorLine > 3) || (Direction == -1 && anchorLine < 3))
			   )
			{
				float diff = Mathf.Abs(anchorLine - 3);
				var scale = Mathf.Clamp(diff / 3, 0, 1);
				if (scale > 0.30f)
					length = 2.5f;
				else
					length = 3f;
				
				reduced = true;
			}
			
			var minLength = reduced ? 2 : 2.5f;
			// Raises length in half steps to at least minLength plus 0.5 per flag or tremolo: 3
			// flags, not reduced, need 4, so 3.5 becomes 4.
			for (var i = minLength + Mathf.Max(flagCount, this.NoteView.TremoloCount) * 0.5f; length < i; length += 0.5f)
			{
			}
			
			// Grace and cue stems are both cut to about 0.57 of the length.
			if (this.NoteView.IsGrace)
				length *= 0.5714286f;
			else if (this.NoteView.IsCue)
				length *= 0.5714286f;
			
			if (anchor.NoteView.IsRest)
				length = 2.5f;
			
			var lineEndGlobal = anchorLine + Direction * length;
			if (anchor.Staff.Lines == 5 && !this.NoteView.IsGrace)
			{
				if (Direction == 1 && lineEndGlobal < 3)
					lineEndGlobal = Mathf.RoundToInt(3);
				else if (Direction == -1 && lineEndGlobal > 3)
					lineEndGlobal = Mathf.RoundToInt(3);
			}
			
			// endY is the distance from the current end to the target line. Non-tab stems divide
			// it by the staff's Multiplier before adding it; tab stems add 0, so their fixed end
			// stays.
			float endY = anchor.Staff.LineToY(lineEndGlobal) - EndY;
			float endYLocal = NoteView.IsTab ? 0 : endY / anchor.Staff.Multiplier;
			
			EndY += endYLocal;
		}
		
		public void RemoveFlag()
		{
			if (flag != null)
			{
				NoteView.Items.Remove(flag);
				flag = null;
			}
		}
	}
}
