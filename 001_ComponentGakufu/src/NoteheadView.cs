/*
 * Builds the head of one note: a font notehead sprite on regular staves, or a circle with a fret
 * number on guitar or bass tabs. Both public constructors first run the private one, which stores
 * the note, owning NoteView, staff index and scale, and then they add items and call SizeToFit.
 * Later calls change the view in place: ChangeLine and UpdateFretPosition set the vertical
 * position through the staff's LineToY, and AddNoteheadText lays pitch text over the head.
 * Parenthesised noteheads set a request flag on the owning NoteView.
 */
using Component_MusicXml;
using Component_Vector;
using UnityEngine;
namespace Component_Gakufu
{
	public class NoteheadView: VectorGroup
	{
		private static readonly Color32 WhiteColor = new Color32(255, 255, 255, 255);										

		public float Line { get; set; }
		public readonly Note Note;
		public readonly float NoteheadStemDownOffsetY;
		public readonly float NoteheadStemOffsetX;
		public readonly float NoteheadStemUpOffsetY;
		public readonly NoteView NoteView;
		public readonly int StaffIndex;
		public int GuitarFret;
		public int GuitarString;
		public bool InvalidNote;
		public bool IsCluster;
		public bool IsGhostNote;
		/// <summary>
		/// The staff is looked up through the owning NoteView's measure on every read.
		/// </summary>
		public StaffData Staff => NoteView.MeasureView.Staves[StaffIndex];
		public Pitch TransposedPitch { get; set; }
		
		private readonly float scale;
		private VectorSprite circleSprite;
		private VectorText numberText;
		
		
		// Guitar/bass constructor.
		public NoteheadView(MusicFont musicFont, NoteView noteView, Note note, int staffIndex, int guitarString, int guitarFret, Notehead notehead)
			: this(noteView, note, staffIndex, 1)
		{
			// The circle is 60 by 60, centred on its pivot, then moved right by 18.5, the same
			// shift the fret text gets, so the two line up.
			circleSprite = new VectorSprite(musicFont.CircleSprite, Vector2.zero, new Vector2(60, 60), new Vector2(0.5f, 0.5f));

			// X noteheads mark ghost notes, which show "X" in place of a fret number.
			if (notehead != null && note.Notehead.Value == NoteheadValue.X)
			{
				IsGhostNote = true;
				GuitarFret = -2147483647;
			}
			
			circleSprite.Position.x += 18.5f;
			GuitarString = guitarString;
			GuitarFret = guitarFret;
			
			Items.Add(circleSprite);
			// The text is built after GuitarFret and IsGhostNote are set, because it reads both.
			CreateNumberText();
			SizeToFit();
			RequestParenthesesIfNeeded(notehead);
		}
		
		public NoteheadView(MusicFont musicFont, NoteView noteView, Note note, int staffIndex, NoteTypeValue noteType, bool isRest, Notehead notehead, float scale = 1)
			: this(noteView, note, staffIndex, scale)
		{
			// When the note has no notehead element, the font lookup gets null for both values.
			NoteheadValue? noteHeadValue = null;
			YesNo? filled = null;
			if (notehead != null)
			{
				noteHeadValue = notehead.Value;
				filled = notehead.Filled;
			}
			
			// The font also returns where the stem attaches. StemView.CalculateDefaultLength later
			// multiplies these offsets by the notehead size.
			var sprite = musicFont.GetNoteheadSprite(noteType, isRest, noteHeadValue, filled, out NoteheadStemUpOffsetY, 
				out NoteheadStemDownOffsetY, out NoteheadStemOffsetX);
			var vectorSprite = new VectorSprite(sprite, Vector2.zero, this.scale);
			Items.Add(vectorSprite);
			
			SizeToFit();
			RequestParenthesesIfNeeded(notehead);
		}
		
		private NoteheadView(NoteView noteView, Note note, int staffIndex, float scale)
		{
			NoteView = noteView;
			Note = note;
			StaffIndex = staffIndex;
			NoteheadStemUpOffsetY = 0f;
			NoteheadStemDownOffsetY = 0f;
			NoteheadStemOffsetX = 0f;
			this.scale = scale;
		}
		
		public void AddNoteheadText(MusicFont musicFont, string pitchText)
		{
			// Heads drawn below 0.95 scale get no text.
			if (scale < 0.95f)
				return;
			
			if (Items.Count == 0)
				return;
			
			if (!(Items[0] is VectorSprite vectorSprite))
				return;
			
			// Only render full text on regular noteheads.
			if (vectorSprite.Sprite != musicFont.Noteheads.BlackSprite &&
				vectorSprite.Sprite != musicFont.Noteheads.HalfSprite &&
				vectorSprite.Sprite != musicFont.Noteheads.WholeSprite)
			{
				return;
			}

			float offsetX = vectorSprite.Size.x * 0.5f;
			
			// Whole and half heads get an empty head in the paper colour plus a border laid over
			// them, so the text sits on a hollow shape; offsetX is then re-centred on that shape.
			if (vectorSprite.Sprite == musicFont.Noteheads.WholeSprite)
			{
				var emptyNoteheadSprite = new VectorSprite(musicFont.Noteheads.EmptyWholeSprite)
				{
					Color = musicFont.PaperColor,
				};
				
				Items.Add(emptyNoteheadSprite);
				
				var borderSprite = new VectorSprite(musicFont.Noteheads.EmptyWholeBorderSprite);
				
				Items.Add(borderSprite);
				SizeToFit();
				
				offsetX = emptyNoteheadSprite.Size.x * 0.5f;
			}
			else if (vectorSprite.Sprite == musicFont.Noteheads.HalfSprite)
			{
				var emptyNoteheadSprite = new VectorSprite(musicFont.Noteheads.EmptyHalfSprite)
				{
					Color = musicFont.PaperColor,
				};
				
				Items.Add(emptyNoteheadSprite);
				
				var borderSprite = new VectorSprite(musicFont.Noteheads.EmptyHalfBorderSprite);
				
				Items.Add(borderSprite);
				SizeToFit();
				
				offsetX = emptyNoteheadSprite.Size.x * 0.5f;
			}
			
			// Single characters get a larger text size, 0.3 instead of 0.25.
			float textScale = 0.25f;
			
			if (pitchText.Length == 1)
				textScale = 0.3f;
			
			var numberText = new VectorText(musicFont.EducationalFont, pitchText, textScale, TextAlignment.Center, VerticalTextAlignment.Auto);
			
			// Support whole/half notes.
			float yOffset = 0;
			// Text on whole and half notes keeps its default colour and moves by 1 in y; on all
			// other heads it is white.
			if (Note.Type != null && (Note.Type.Value == NoteTypeValue.Whole || Note.Type.Value == NoteTypeValue.Half))
			{
				yOffset = 1;
			}
			else
			{
				numberText.Color = WhiteColor;
			}
			
			numberText.Position.x += offsetX;
			// The shift grows with the text size: a head 40 tall with text scale 0.25 gives 40 *
			// 0.215 = 8.6, plus yOffset.
			numberText.Position.y += vectorSprite.Size.y * (textScale - 0.035f) + yOffset;
			
			Items.Add(numberText);
		}
		
		public void ChangeColor(Color32? color)
		{
			foreach (var item in Items)
			{
				item.Color = color;
			}
		}
		
		public void ChangeLine(float line)
		{
			Line = line;
			Position.y = Staff.LineToY(Line);
		}
		
		public void HideFret()
		{
			// The circle is made transparent rather than removed, so the items and size stay as
			// they were.
			if (circleSprite != null)
				circleSprite.Color = UnityEngine.Color.clear;
			
			if (numberText != null)
			{
				Items.Remove(numberText);
				numberText = null;
			}
		}
		
		public void UpdateFretPosition(int tuningsCount)
		{
			CreateNumberText();
			UpdateGuitarString(tuningsCount);
		}
		
		private void CreateNumberText()
		{
			// Any earlier text is removed first, so repeated calls keep only one number.
			if (numberText != null)
			{
				Items.Remove(numberText);
				numberText = null;
			}
			
			string text = IsGhostNote ? "X" : GuitarFret.ToString();
			
			numberText = new VectorText(NoteView.MusicFont.TextFont, text, 0.45f, TextAlignment.Center, VerticalTextAlignment.Center)
			{
				Color = WhiteColor
			};
			
			numberText.Position.x += 18.5f;
			Items.Add(numberText);
		}
		
		private void RequestParenthesesIfNeeded(Notehead notehead)
		{
			// Only an explicit parentheses value other than No sets the request.
			if (notehead?.Parentheses == null || notehead.Parentheses.Value == YesNo.No)
				return;
			
			NoteView.ParenthesesRequest = true;
		}
		
		private void UpdateGuitarString(int tuningsCount)
		{
			Line = tuningsCount - GuitarString + 1;
			Position.y = Staff.LineToY(Line);
		}
	}
}
