/*
 * Builds vector views for score markings: arpeggios, barre numerals, string bends, glissandi and
 * direction texts such as dynamics, wedges, pedals, fingerings and expressions. The renderer
 * classes work in two passes: Add or AddIfNeeded collects marks during layout into private lists
 * or dictionaries, and Render later turns them into VectorGroup or VectorText items on a staff's
 * items or a measure's vector canvas. Clear empties that state so a renderer can be reused for
 * another layout. Static Is* predicates on the text views decide which view a direction string
 * becomes, and CreateDirectionView tries them in a fixed order where the first match wins.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
	/// <summary>
	/// Groups arpeggiated noteheads that share a part and a column tick, so that Render draws one
	/// vertical arpeggio spanning the whole chord rather than one per notehead.
	/// </summary>
	public class ArpeggiateRenderer
	{
		/// <summary>
		/// Maps a "part_tick" key to the noteheads collected for that chord, kept in the order Add
		/// was called; Render relies on that order for the first and last entries.
		/// </summary>
		private Dictionary<string, List<ArpeggiateData>> DoubleDictionary = new Dictionary<string, List<ArpeggiateData>>();

		public ArpeggiateRenderer()
		{

		}

		/// <summary>
		/// Appends the notehead to the list for its chord, creating the list on the first notehead
		/// with that key.
		/// </summary>
		public void Add(NoteheadView noteheadView, Arpeggiate arpeggiate)
		{
			NoteView noteView = noteheadView.NoteView;
			ArpeggiateData data = new ArpeggiateData(arpeggiate, noteheadView);
			// The column's tick is passed as the second key part, so noteheads in different
			// columns never merge even within one part.
			string key = CreateKey(noteheadView.Staff.Part, noteView.Column.Tick);
			if (DoubleDictionary.ContainsKey(key))
			{
				DoubleDictionary[key].Add(data);
			} else
			{
				List<ArpeggiateData> list = new List<ArpeggiateData>();
				list.Add(data);
				DoubleDictionary.Add(key, list);
			}
		}
		
		/// <summary>
		/// Drops every collected chord; without this, a second Render would draw the arpeggios
		/// again.
		/// </summary>
		public void Clear()
		{
			DoubleDictionary.Clear();
		}

		/// <summary>
		/// For each chord, finds the vertical extent of its noteheads, builds an ArpeggioView
		/// across it, and places it to the left of the notes in the staff of the first notehead.
		/// </summary>
		public void Render(MusicFont musicFont)
		{
			foreach(KeyValuePair<string, List<ArpeggiateData>> pair in DoubleDictionary)
			{
				// upper ends as the smallest notehead y and lower as the largest; for noteheads at
				// y 30, 10 and 20, upper is 10 and lower is 30.
				float upper = pair.Value[0].NoteheadView.Position.y;
				float lower = pair.Value[0].NoteheadView.Position.y;
				foreach(ArpeggiateData data in pair.Value)
				{
					float middle = data.NoteheadView.Position.y;
					upper = middle < upper ? middle : upper;
					lower = middle > lower ? middle : lower;
				}
				

				// Create the ArpeggioView here
				float mirrorWidth = musicFont.SpaceHeight * 0.25f;
				float arpeggiateWidth = SpriteHelper.GetSize(musicFont.Notations.ArpeggiatoSprite).x;
				// Only the first notehead's Arpeggiate decides whether up or down arrowheads are
				// drawn.
				UpDown? arpeggiateDirection = pair.Value[0].Arpeggiate.UpDown;
				ArpeggioView arpeggio = new ArpeggioView(musicFont, upper, lower, arpeggiateDirection);
				// The column is re-fitted before LeftWidth is read, so the widths used for
				// placement are current.
				pair.Value[0].NoteView.Column.SizeToFit();
				float firstLeft = pair.Value[0].NoteView.LeftWidth;
				float lastLeft = pair.Value[pair.Value.Count - 1].NoteView.LeftWidth;
				// Only the first and last collected noteheads are compared, taking the wider left
				// extent of the two.
				float maxLeft = Mathf.Max(firstLeft, lastLeft);
				// Places the wavy line left of the notes with a quarter space of gap; with a space
				// height of 8, sprite width 6 and maxLeft 5, x is -5 - 2 - 6 = -13.
				arpeggio.Position.x = -maxLeft - mirrorWidth - arpeggiateWidth;
				pair.Value[0].NoteView.StaffView.Items.Add(arpeggio);
				// Re-fitted after the arpeggio joins the staff items, since it now extends the
				// column on the left.
				pair.Value[0].NoteView.Column.SizeToFit();
			}
		}

		/// <summary>
		/// Joins the two numbers with an underscore, so part 2 at tick 480 gives "2_480".
		/// </summary>
		private string CreateKey(int part, int columnIndex)
		{
			return part + "_" + columnIndex;
		}

		/// <summary>
		/// Pairs an Arpeggiate with its notehead and caches the notehead's NoteView for the layout
		/// reads in Render.
		/// </summary>
		class ArpeggiateData
		{
			public Arpeggiate Arpeggiate;
			public NoteheadView NoteheadView;
			public NoteView NoteView;

			public ArpeggiateData(Arpeggiate arpeggiate, NoteheadView noteheadView)
			{
				this.Arpeggiate = arpeggiate;
				this.NoteheadView = noteheadView;
				this.NoteView = noteheadView.NoteView;
			}
		}
	}

	/// <summary>
	/// Stacks copies of the arpeggiato sprite from upperY down to downY, swapping the top one for
	/// an up arrowhead or adding a down arrowhead at the bottom according to the direction.
	/// </summary>
	public class ArpeggioView : VectorGroup
	{
		public ArpeggioView(MusicFont musicFont, float upperY, float downY, UpDown? arpeggiateDirection)
		{
			Sprite arpeggiateSprite = musicFont.Notations.ArpeggiatoSprite;
			Sprite arpeggiateUpSprite = musicFont.Notations.ArpeggiatoUpSprite;
			Sprite arpeggiateDownSprite = musicFont.Notations.ArpeggiatoDownSprite;
			float arpeggiateHeight = SpriteHelper.GetSize(arpeggiateSprite).y;
			// Segments are spaced at 85 percent of the sprite height so neighbouring copies
			// overlap and read as one continuous wave.
			float segmentIncrease = arpeggiateHeight * 0.85f;
			// The top sprite is centred half a sprite below upperY, so its edge sits at the
			// highest notehead.
			Vector2 arpeggiatePosition = new Vector2(0, upperY + (arpeggiateHeight / 2.0f));
			VectorSprite upperSpriteView = arpeggiateDirection == UpDown.Up && arpeggiateDirection != null
				? new VectorSprite(arpeggiateUpSprite, arpeggiatePosition)
				: new VectorSprite(arpeggiateSprite, arpeggiatePosition);
			Items.Add(upperSpriteView);
			float y;
			// For a downward arpeggio the middle run stops one segment early, leaving room for the
			// down arrowhead.
			float cappedDownY = arpeggiateDirection == UpDown.Down && arpeggiateDirection != null
				? downY - segmentIncrease
				: downY;
			// With sprite height 10 (step 8.5), upperY 0 and downY 20 and no direction, middle
			// segments go at y 8.5 and 17, and 25.5 stops the run; with Down the limit becomes
			// 11.5, so only 8.5 is drawn and the arrowhead is centred at 30.
			DrawMiddle(upperY, cappedDownY, segmentIncrease, arpeggiateSprite, out y);

			if (arpeggiateDirection == UpDown.Down && arpeggiateDirection != null)
			{
				Vector2 downArpeggiatePosition = new Vector2(0, downY + arpeggiateHeight);
				VectorSprite downSpriteView = new VectorSprite(arpeggiateDownSprite, downArpeggiatePosition);
				Items.Add(downSpriteView);
			}
			// Sizes the group to the sprites just added.
			SizeToFit();
		}

		/// <summary>
		/// Adds sprites from one step below startY while y stays under endY plus half a step, so
		/// the run may overshoot endY by up to half a step but never by a whole one; y leaves
		/// holding the first position not drawn.
		/// </summary>
		void DrawMiddle(float startY, float endY, float spaceIncrease, Sprite drawnSprite, out float y)
		{
			y = startY + spaceIncrease;
			while (y < endY + spaceIncrease * 0.5f)
			{
				// Positions are sprite centres, so half the sprite height is added to each step.
				Vector2 position = new Vector2(0, y + SpriteHelper.GetSize(drawnSprite).y / 2);
				VectorSprite spriteView = new VectorSprite(drawnSprite, position);
				Items.Add(spriteView);
				y += spaceIncrease;
			}
		}
	}

    /// <summary>
    /// Text view for barre position numerals written with the letters C, I, V and X.
    /// </summary>
    public class BarreView : VectorText
    {
        static readonly char[] BarreChars = new char[]{ 'C', 'I', 'V', 'X' };
        const float Scale = 0.45f;

        public BarreView(MusicFont musicFont, string text)
                : base(musicFont.TextFont, text, Scale)
        {}

        /// <summary>
        /// Accepts only texts of two or more characters made entirely of C, I, V and X, so "IV" and
        /// "XII" match while a single "V" or "I" does not, and lower-case letters never match.
        /// </summary>
        public static bool IsBarre(string text)
        {
            if (text.Length <= 1)
                return false;
            foreach (var val in text)
            {
                if (!BarreChars.Contains(val))
                {
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Collects bend marks from notehead notations and draws each as a BendView on the measure's
    /// vector canvas.
    /// </summary>
    public class BendRenderer
    {
        List<BendHelper> bendList = new List<BendHelper>();

        public BendRenderer()
        {

        }
        /// <summary>
        /// Walks notations, then their values, then the values of every Technical element,
        /// recording a BendHelper for each Bend found; one notehead can yield several bends.
        /// </summary>
        public void AddIfNeeded(NoteheadView notehead)
        {
            Notations[] notationsArray = notehead.Note.Notations;
            if (notationsArray == null)
            {
                return;
            }
            foreach(var notations in notationsArray)
            {
                object[] values = notations.Values;
                // A notations entry without values ends the whole scan for this notehead, not only
                // this entry.
                if (values == null)
                {
                    return;
                }
                foreach (var value in values)
                {
                    Technical technical = value as Technical;
                    if (technical == null)
                    {
                        continue;
                    }
                    // Technical values are cast to an object array, so each entry is tested and
                    // anything that is not a Bend is skipped.
                    foreach (var innerValue in (object[])technical.Values)
                    {
                        Bend bend = innerValue as Bend;
                        if (bend == null)
                        {
                            continue;
                        }
                        var bendHelper = new BendHelper(notehead, bend);
                        bendList.Add(bendHelper);
                    }
                }
            }
        }
        public void Clear()
        {
            bendList.Clear();
        }

        /// <summary>
        /// Computes a start point beside the notehead and an end point above it for each bend, then
        /// lets BendView draw the curve, arrow and label.
        /// </summary>
        public void Render(MusicFont musicFont)
        {
            foreach(var n in bendList)
            {
                //is bend on the right side or left side of the notehead.
                float alterValue = n.Bend.BendAlter != null ? (float) n.Bend.BendAlter : 2;
                int direction = alterValue > 0 ? 1 : -1;
                float rightWidth = n.NoteheadView.NoteView.Column.RightWidth;
                float start = 0;
                float end = 0;
                if (direction == 1)
                {
                    // Upward bends start right of the notehead: the sum of the notehead, note and
                    // column x offsets plus three quarters of the notehead width and 10 more
                    // units, at the notehead's height.
                    start = n.NoteheadView.Position.x + n.NoteheadView.NoteView.Position.x + n.NoteheadView.NoteView.Column.Position.x + n.NoteheadView.NoteView.NoteheadWidth * 0.75f + 10;
                    end = n.NoteheadView.Position.y;
                }
                else
                {
                    // Releases start at the horizontal middle of the notehead and 65 percent of
                    // its height above it.
                    start = n.NoteheadView.Position.x + n.NoteheadView.NoteView.Position.x + n.NoteheadView.NoteView.Column.Position.x + (n.NoteheadView.Left + n.NoteheadView.Right) * 0.5f;
                    end = n.NoteheadView.Position.y - n.NoteheadView.Size.y * 0.65f;
                }

                // The end is shifted right by the column's right width, so the curve clears the
                // column before it rises.
                float realStart = start + rightWidth;
                float realEnd = 0;
                // A start at or below the staff top minus 0.1 lifts the end above the staff by the
                // bend's height; a start already above the staff rises a fixed 1.5 spaces.
                if (end >= n.NoteheadView.Staff.Top - 0.1f)
                {
                    realEnd = n.NoteheadView.Staff.Top - BendHeight(musicFont, alterValue) - 10;
                }
                else
                {
                    realEnd = end - musicFont.SpaceHeight * 1.5f - 10;
                }

                var bendView = BendView.Create(musicFont, new Vector2(start, end), new Vector2(realStart, realEnd), n.Bend, alterValue);
                n.NoteheadView.NoteView.MeasureView.VectorCanvas.Add(bendView);
            }
        }

        /// <summary>
        /// Maps the size of a bend-alter to a rise in staff spaces, close to 1.25 spaces per unit;
        /// alter 3 gives 3.75 spaces, and values not in the table fall back to the 2.5 spaces of a
        /// full bend.
        /// </summary>
        static float BendHeight(MusicFont musicFont, float alterValue)
        {
            float value = Mathf.Abs(alterValue);
            if (Mathf.Approximately(value, 0.5f))
            {
                return musicFont.SpaceHeight * 0.625f;
            }
            else if (Mathf.Approximately(value, 1))
            {
                return musicFont.SpaceHeight * 1.25f;
            }
            else if (Mathf.Approximately(value, 1.5f))
            {
                return musicFont.SpaceHeight * 1.8725f;
            }
            else if (Mathf.Approximately(value, 2))
            {
                return musicFont.SpaceHeight * 2.5f;
            }
            else if (Mathf.Approximately(value, 2.5f))
            {
                return musicFont.SpaceHeight * 3.125f;
            }
            else if (Mathf.Approximately(value, 3))
            {
                return musicFont.SpaceHeight * 3.75f;
            }
            else if (Mathf.Approximately(value, 3.5f))
            {
                return musicFont.SpaceHeight * 4.375f;
            }
            else if (Mathf.Approximately(value, 4))
            {
                return musicFont.SpaceHeight * 5;
            }
            //2 is the default
            return musicFont.SpaceHeight * 2.5f;
        }

        /// <summary>
        /// Holds a Bend with the notehead it belongs to until Render runs.
        /// </summary>
        class BendHelper
        {
            public Bend Bend;
            public NoteheadView NoteheadView;
            public BendHelper(NoteheadView noteheadView, Bend bend)
            {
                this.NoteheadView = noteheadView;
                this.Bend = bend;
            }
        }
    }

    /// <summary>
    /// Draws one bend: a Bezier curve rising toward the end point, or for a release an optional
    /// vertical line followed by a curve down again, plus an arrowhead and a text label giving the
    /// amount.
    /// </summary>
    public class BendView : VectorGroup
    {
        private BendView(MusicFont musicFont, Vector2 start, Vector2 end, Bend bend = null, float bendValue = 2)
        {
            float direction = bendValue < 0 ? -1 : 1;
            var realStart = start;
            // The control points pull the curve out horizontally first and then up toward the end,
            // each at 65 percent of the way along its axis.
            Vector2 controlOne = new Vector2(Mathf.Lerp(start.x, end.x, 0.65f), start.y);
            Vector2 controlTwo = new Vector2(end.x, Mathf.Lerp(end.y, start.y, 0.65f));
            Vector2 realEnd = end;
            float actualLineEndTrack = 0;
            // For a release the curve starts at the top of a vertical line above the start and
            // ends back at the start's height beside it, so the arrow points down there.
            if (bend != null && direction != 1)
            {
                Vector2 lineEnd = new Vector2(start.x, end.y);
                var bendLine = VectorLine.Regular(start, lineEnd, musicFont.SpaceHeight * 0.1f);
                // The line's end y is kept so the release label can sit above the top of the line
                // rather than above the curve's end.
                actualLineEndTrack = bendLine.End.y;
                controlOne = new Vector2(Mathf.Lerp(lineEnd.x, end.x, 0.65f), lineEnd.y);
                controlTwo = new Vector2(end.x, Mathf.Lerp(end.y, lineEnd.y, 0.65f));
                realEnd.y = start.y;

                var bendBezier = new VectorBezier(lineEnd, controlOne, controlTwo, realEnd, musicFont.SpaceHeight * 0.1f);
                // The vertical line is drawn only for a pre-bend; otherwise only the curve is
                // drawn.
                if (bend.PreBend)
                {
                    Items.Add(bendLine);
                }
                Items.Add(bendBezier);
            }
            else if (bend != null && direction == 1)
            {
                var bendBezier = new VectorBezier(realStart, controlOne, controlTwo, realEnd, musicFont.SpaceHeight * 0.1f);
                Items.Add(bendBezier);
            }
            // The arrow and label are added even when bend is null, in which case no curve is
            // drawn.
            Sprite arrow = musicFont.Notations.BendArrowSprite;
            var arrowView = new VectorSprite(arrow, realEnd);
            // Turned 180 degrees for a release so the arrowhead points back down.
            arrowView.Rotation = direction == -1 ? 180 : 0;
            Items.Add(arrowView);
            
            if (direction == 1)
            {
                AddBendText(musicFont, start, end, (int)direction, bendValue);
            }
            else
            {
                AddBendText(musicFont, start, end, (int)direction, bendValue, actualLineEndTrack);
            }
            SizeToFit();
        }

        static public BendView Create(MusicFont musicFont, Vector2 start, Vector2 end, Bend bend = null, float bendValue = 2)
        {
            return new BendView(musicFont, start, end, bend, bendValue);
        }

        /// <summary>
        /// Labels a full bend (absolute value 2) as "full" and other amounts as whole steps plus a
        /// quarter, half or three-quarter fraction, centred on end.x and 1.2 spaces toward smaller
        /// y from the curve end, or from lineEnd for a release.
        /// </summary>
        private void AddBendText(MusicFont musicFont, Vector2 start, Vector2 end, int direction = 1, float bendValue = 2, float lineEnd = 0)
        {
            if (Mathf.Approximately(Mathf.Abs(bendValue), 2))
            {
                var textView = new VectorText(musicFont.TextFont, "full", 0.45f, TextAlignment.Center);
                textView.Position.x = end.x;
                textView.Position.y = direction == 1 ? end.y - musicFont.SpaceHeight * 1.2f : lineEnd - musicFont.SpaceHeight * 1.2f;
                Items.Add(textView);
            }
            else
            {
                string final = string.Empty;
                // The alter counts semitones and the label counts whole steps, so the value is
                // halved: 3 gives 1.5 and the label "1 1/2", 1 gives " 1/2" which is trimmed to
                // "1/2", and -1.5 gives "3/4".
                float halves = bendValue * 0.5f;
                float truncated = (float)Math.Truncate(Mathf.Abs(halves));
                // Releases are negative, so the fraction is taken from the absolute halves.
                float fraction = Mathf.Abs(halves) - truncated;
                // A zero whole part is left out so fractions print without a leading "0".
                final = Mathf.Approximately(truncated, 0) ? string.Empty : truncated.ToString();
                if (fraction > 0)
                {
                    if (Mathf.Approximately(fraction, 0.25f))
                    {
                        final += " 1/4";
                    }
                    else if (Mathf.Approximately(fraction, 0.5f))
                    {
                        final += " 1/2";
                    }
                    else if (Mathf.Approximately(fraction, 0.75f))
                    {
                        final += " 3/4";
                    }
                }
                var textView = new VectorText(musicFont.TextFont, final.Trim(), 0.45f, TextAlignment.Center);
                textView.Position.x = end.x;
                textView.Position.y = direction == 1? end.y - musicFont.SpaceHeight * 1.2f : lineEnd - musicFont.SpaceHeight * 1.2f;
                Items.Add(textView);
            }
        }
    }

    /// <summary>
    /// Collects direction elements (texts, dynamics, pedals and wedges) per column and staff, and
    /// in Render positions and draws them on each measure's vector canvas.
    /// </summary>
    public class DirectionsRenderer
    {
        /// <summary>
        /// Direction items waiting for Render.
        /// </summary>
        readonly List<DirectionsInformation> directionList = new List<DirectionsInformation>();
        /// <summary>
        /// Wedges that have started but not yet stopped, keyed by wedge number and staff index.
        /// </summary>
        readonly Dictionary<string, WedgeInformation> tempWedges = new Dictionary<string, WedgeInformation>();
        /// <summary>
        /// Wedges with both a start and a stop, ready to draw.
        /// </summary>
        readonly List<WedgeInformation> wedges = new List<WedgeInformation>();

        public DirectionsRenderer()
        {
        }

        /// <summary>
        /// Converts a MusicXML position into canvas coordinates, where one unit of default-x or
        /// default-y is a tenth of a staff space and smaller y is higher on the page.
        /// </summary>
        public static Vector2 CalculateDirectionViewPosition(MusicFont musicFont, MeasureColumnView column, Position position, AboveBelow? placement, int staffIndex, float offsetX, float? defaultY)
        {
            var viewPosition = new Vector2(column.Position.x, 0);

            // Each 10 units is a line width
            float unit = -musicFont.SpaceHeight / 10.0f;
            // Default-x is sort of like an offset from the note that exists outside the column.
            if (position.DefaultX != null && column.Notes.Count > 0)
            {
                if (column.Notes[0].DefaultX != null)
                {
                    float dx = column.Notes[0].DefaultX.Value - position.DefaultX.Value;
                    viewPosition.x = column.Position.x + dx * unit;
                }
            }

            viewPosition.x += offsetX;

            // Vertical placement falls back in order: explicit default-y, then placement 3 spaces
            // above the staff or 3 spaces below its bottom, then the caller's defaultY, then one
            // space above.
            if (position.DefaultY != null)
            {
                viewPosition.y = position.DefaultY.Value * unit;
            }
            else if (placement != null)
            {
                float defaultDistance = musicFont.SpaceHeight * 3;

                if (placement == AboveBelow.Above)
                {
                    viewPosition.y = -defaultDistance;
                }
                else
                {
                    // Below placement is measured from the staff's height, so it sits under the
                    // bottom line.
                    viewPosition.y = column.MeasureView.Staves[staffIndex].Height + defaultDistance;
                }
            }
            else
            {
                viewPosition.y = defaultY != null ? defaultY.Value : -musicFont.SpaceHeight;
            }

            StaffData staffData = column.MeasureView.ScoreView.ScoreData.Staves[staffIndex];
            // All of the above is relative to the staff, so the staff's top in the score is added
            // last.
            viewPosition.y += staffData.Top;
            
            return viewPosition;
        }

        /// <summary>
        /// Records a formatted text direction, keeping its element name, enclosure and font style
        /// for the choice made later in CreateDirectionView.
        /// </summary>
        public void Add(Direction direction, FormattedText formattedText, MeasureColumnView column, int staffIndex)
        {
            directionList.Add(new DirectionsInformation
            {
                ElementName = formattedText.ElementName,
                Text = formattedText.Value,
                Position = formattedText.Position,
                Enclosure = formattedText.Enclosure,
                FontStyle = formattedText.FontStyle,
                MeasureColumnView = column,
                StaffIndex = staffIndex,
                IsDynamic = false,
                Direction = direction
            });
        }

        /// <summary>
        /// Records an other-direction under that element name so its text is matched against the
        /// ornament and articulation names first.
        /// </summary>
        public void Add(Direction direction, OtherDirection otherDirection, MeasureColumnView column, int staffIndex)
        {
            directionList.Add(new DirectionsInformation
            {
                ElementName = "other-direction",
                Text = otherDirection.Value,
                Position = otherDirection.Position,
                MeasureColumnView = column,
                StaffIndex = staffIndex,
                IsDynamic = false,
                Direction = direction
            });
        }

        /// <summary>
        /// Records a dynamics mark with the already resolved text; IsDynamic makes it a
        /// DynamicsView placed below the staff by default.
        /// </summary>
        public void Add(Direction direction, Dynamics dynamics, string text, MeasureColumnView column, int staffIndex)
        {
            directionList.Add(new DirectionsInformation
            {
                ElementName = "dynamics",
                Text = text,
                Position = dynamics.PrintStyleAlign,
                MeasureColumnView = column,
                StaffIndex = staffIndex,
                IsDynamic = true,
                Direction = direction
            });
        }

        /// <summary>
        /// A crescendo or diminuendo opens an entry under the key, replacing any open wedge with
        /// the same key; a stop closes that entry and moves it to the finished list, and a stop
        /// with no open entry is ignored, as are other wedge types.
        /// </summary>
        public void Add(Direction direction, Wedge wedge, string key, MeasureColumnView column, int staffIndex)
        {
            bool containsKey = tempWedges.ContainsKey(key);
            if (wedge.Type == WedgeType.Crescendo || wedge.Type == WedgeType.Diminuendo)
            {
                tempWedges[key] = new WedgeInformation
                {
                    StartWedge = wedge,
                    StartColumn = column,
                    Direction = direction,
                    StaffIndex = staffIndex
                };
            }
            else if (wedge.Type == WedgeType.Stop && containsKey)
            {
                tempWedges[key].EndWedge = wedge;
                tempWedges[key].EndColumn = column;
                wedges.Add(tempWedges[key]);
                tempWedges.Remove(key);
            }
        }

        /// <summary>
        /// Pedals are recognised in CreateDirectionView by the direction's first type being a
        /// Pedal.
        /// </summary>
        public void Add(Direction direction, Pedal pedal, MeasureColumnView column, int staffIndex)
        {
            directionList.Add(new DirectionsInformation()
                              {
                                  Text = "ThisIsAPedal",
                                  Position = pedal.Position,
                                  Direction = direction,
                                  MeasureColumnView = column,
                                  StaffIndex = staffIndex,
                                  IsDynamic = false
                              });
        }

        /// <summary>
        /// Ignores a null direction or wedge, otherwise files the wedge under its number and staff.
        /// </summary>
        public void AddIfNeeded(Direction direction, Wedge wedge, string text, MeasureColumnView column, int staffIndex)
        {
            if (direction == null)
            {
                return;
            }
            if (wedge == null)
            {
                return;
            }
            string key = CalculateKey(wedge, staffIndex);
            Add(direction, wedge, key, column, staffIndex);
        }

        /// <summary>
        /// Also discards wedges still open, so an unmatched start never carries over into the next
        /// layout.
        /// </summary>
        public void Clear()
        {
            directionList.Clear();
            tempWedges.Clear();
            wedges.Clear();
        }

        /// <summary>
        /// Direction views go first, each placed by CalculateDirectionViewPosition; finished wedges
        /// are then drawn across every measure between their start and end columns.
        /// </summary>
        public void Render(MusicFont musicFont)
        {
            foreach (DirectionsInformation directionsInformation in directionList)
            {
                float offsetX;
                float? defaultY;
                VectorItem directionView = CreateDirectionView(musicFont, directionsInformation, out offsetX, out defaultY);
                // Texts that match no view kind, and pedal marks that draw nothing, are skipped.
                if (directionView == null)
                {
                    continue;
                }
                MeasureColumnView column = directionsInformation.MeasureColumnView;
                Position position = directionsInformation.Position;
                AboveBelow? placement = directionsInformation.Direction.Placement;
                int staffIndex = directionsInformation.StaffIndex;
                directionView.Position = CalculateDirectionViewPosition(musicFont, column, position, placement, staffIndex, offsetX, defaultY);
                column.MeasureView.VectorCanvas.Add(directionView);

            }

            foreach(WedgeInformation wedge in wedges)
            {
                float defaultDistance = musicFont.SpaceHeight * 3;
                // Wedges default to 3 spaces below the staff when the direction has neither
                // default-y nor placement.
                float defaultY = wedge.StartColumn.MeasureView.Staves[wedge.StaffIndex].Height + defaultDistance;
                float? tempStartDefaultX = wedge.StartWedge.Position.DefaultX;
                float? tempEndDefaultX = wedge.EndWedge.Position.DefaultX;
                // Default-x is cleared during placement so both ends align with their columns,
                // then it is added back as a plain offset from the column and restored in the object.
                wedge.StartWedge.Position.DefaultX = null;
                wedge.EndWedge.Position.DefaultX = null;
                var startPosition = CalculateDirectionViewPosition(musicFont, wedge.StartColumn, wedge.StartWedge.Position, wedge.Direction.Placement, wedge.StaffIndex, 0, defaultY);
                var endPosition = CalculateDirectionViewPosition(musicFont, wedge.EndColumn, wedge.EndWedge.Position, wedge.Direction.Placement, wedge.StaffIndex, 0, defaultY);
                wedge.StartWedge.Position.DefaultX = tempStartDefaultX;
                wedge.EndWedge.Position.DefaultX = tempEndDefaultX;
                // Here default-x is added with a positive unit, as a plain offset from the column,
                // not relative to the first note as in CalculateDirectionViewPosition.
                var unit = musicFont.SpaceHeight / 10;
                if (tempStartDefaultX != null)
                {
                    startPosition.x += tempStartDefaultX.Value * unit;
                }
                if (tempEndDefaultX != null)
                {
                    endPosition.x += tempEndDefaultX.Value * unit;
                }
                // The start wedge's type decides whether each piece opens or closes.
                var wedgeType = wedge.StartWedge.Type;
                MeasureView.RenderMultiMeasureSpan(wedge.StartColumn.MeasureView, startPosition, wedge.EndColumn.MeasureView, endPosition, -musicFont.SpaceHeight * 4, -musicFont.SpaceHeight * 0.5f, (m, s, e, i, c) =>
                    {
                        // Called for each measure the span touches, adding one WedgeView per
                        // measure from s to e.
                        m.VectorCanvas.Add(new WedgeView(musicFont, s, e, wedgeType));
                    });
            }
        }

        /// <summary>
        /// A missing wedge number counts as 0, so number 1 on staff 0 gives "1_0" and unnumbered
        /// wedges on one staff share "0_0".
        /// </summary>
        static string CalculateKey(Wedge wedge, int staffIndex)
        {
            int number = wedge.Number != null ? wedge.Number.Value : 0;
            return number + "_" + staffIndex;
        }

        /// <summary>
        /// Chooses a view for one direction, trying kinds in a fixed order where the first match
        /// wins; it can also set an x offset and a default y for placement, and returns null when
        /// nothing matches.
        /// </summary>
        static VectorItem CreateDirectionView(MusicFont musicFont, DirectionsInformation directionsInformation, out float offsetX, out float? defaultY)
        {
            offsetX = 0;
            defaultY = null;
            string value = directionsInformation.Text;
            if (directionsInformation.IsDynamic)
            {
                float defaultDistance = musicFont.SpaceHeight * 3;
                // Dynamics default to 3 spaces below the bottom of their staff.
                defaultY = directionsInformation.MeasureColumnView.MeasureView.Staves[directionsInformation.StaffIndex].Height + defaultDistance;
                return new DynamicsView(musicFont, value);
            }
            else if (directionsInformation.ElementName == "other-direction")
            {
                if (value == "Reversed turn")
                {
                    return new OrnamentView(musicFont, value, 0.9f, new Vector2(0, 0.5f));
                }
                else if (value == "Trill")
                {
                    return new OrnamentView(musicFont, value, 0.9f, new Vector2(0, 1));
                }
                else if (value.StartsWith("Up-bow"))
                {
                    return new ArticulationView(musicFont, "up-bow", 1, 1.0f, new Vector2(0, 0.85f));
                }
                else if (value.StartsWith("Down-bow"))
                {
                    return new ArticulationView(musicFont, "down-bow", 1, 1.0f, new Vector2(0, 0.85f));
                }
                else if (value.StartsWith("Open"))
                {
                    return new ArticulationView(musicFont, "open", 1, 1.0f, new Vector2(0, 0.5f));
                }
                else if (value.StartsWith("Closed"))
                {
                    return new ArticulationView(musicFont, "closed", 1, 1.0f, new Vector2(0, 0.5f));
                }
                else if (value.StartsWith("Snap"))
                {
                    return new ArticulationView(musicFont, "snap-pizzicato", 1, 1.0f, new Vector2(0, 0.5f));
                }
                else if (value == "Thick caesura")
                {
                    return new ArticulationView(musicFont, "caesura", 1, 1.0f, new Vector2(0.5f, 0.5f));
                }
                else if (value == "Arrow up" || value == "Arrow down")
                {
                    return new SymbolView(musicFont, value, 1f);
                }
            }

            // Rehearsal marks are tested before the general checks so they keep their enclosure as
            // a WordsView.
            if (directionsInformation.ElementName == "rehearsal" && WordsView.IsWords(value))
            {
                return new WordsView(musicFont, value, directionsInformation.Enclosure);
            }
            else if (GuitarStringView.IsGuitarString(value))
            {
                // The last character is the string number, so "Circled 3" draws "3".
                string number = value[value.Length - 1].ToString();
                return new GuitarStringView(musicFont, number);
            }
            else if (FingeringView.IsFingering(value))
            {
                return new FingeringView(musicFont, value);
            }
            else if (PluckView.IsPluck(value, directionsInformation.FontStyle))
            {
                // Pluck and barre texts are shifted 18.5 units to the right of their computed
                // position.
                offsetX = 18.5f;
                return new PluckView(musicFont, value);
            }
            else if (BarreView.IsBarre(value))
            {
                offsetX = 18.5f;
                return new BarreView(musicFont, value);
            }
            else if (HarmonicView.IsHarmonic(directionsInformation.MeasureColumnView, directionsInformation.StaffIndex, value))
            {
                return new HarmonicView(musicFont, value);
            }
            else if (directionsInformation.Direction.DirectionTypes[0] is Pedal)
            {
                float defaultDistance = musicFont.SpaceHeight * 3;
                defaultY = directionsInformation.MeasureColumnView.MeasureView.Staves[directionsInformation.StaffIndex].Height + defaultDistance;
                // Change and continue pedals draw nothing.
                Pedal pedal = directionsInformation.Direction.DirectionTypes[0] as Pedal;
                // Pedals that IsPedal rejects return null, and Render then draws nothing for them.
                return PedalView.IsPedal(directionsInformation.Direction) ? PedalView.CreateSprite(musicFont, pedal) : null;
            }
            else if (StringTechniqueView.IsStringTechnique(value))
            {
                return new StringTechniqueView(musicFont, value);
            }
            else if (ExpressionView.IsExpression(value))
            {
                return new ExpressionView(musicFont, value);
            }
            else if (directionsInformation.ElementName != "other-direction" && WordsView.IsWords(value))
            {
                return new WordsView(musicFont, value, directionsInformation.Enclosure);
            }
            return null;
        }


        /// <summary>
        /// Everything Render needs about one collected direction.
        /// </summary>
        class DirectionsInformation
        {
            public Direction Direction;
            public string ElementName;
            public EnclosureShape? Enclosure;
            public Component_MusicXml.FontStyle? FontStyle;
            public bool IsDynamic;
            public MeasureColumnView MeasureColumnView;
            public Position Position;
            public int StaffIndex;
            public string Text;
        }

        /// <summary>
        /// A wedge's start and stop with the columns and staff they belong to.
        /// </summary>
        class WedgeInformation
        {
            public Direction Direction;
            public MeasureColumnView EndColumn;
            public Wedge EndWedge;
            public int StaffIndex;
            public MeasureColumnView StartColumn;
            public Wedge StartWedge;
        }
    }

    /// <summary>
    /// Dynamics text drawn with the dynamics font at 0.6 scale.
    /// </summary>
    public class DynamicsView : VectorText
    {
        const float Scale = 0.6f;

        public DynamicsView(MusicFont musicFont, string text)
            : base(musicFont.Dynamics.Font, text, Scale)
        {
        }
    }

    /// <summary>
    /// Expression words drawn in the text font; only the exact, case-sensitive entries listed here
    /// are recognised.
    /// </summary>
    public class ExpressionView : VectorText
    {
        static readonly string[] AllowedExpressions = new string[]
        {
            "cresc.",
            "dim.",
            "dolce",
            "express.",
            "legato",
            "leggiero",
            "marcato",
            "meno",
            "molto",
            "niente",
            "più",
            "poco",
            "sempre",
            "staccato",
            "subito",
			"con",
			"senza",
            "Ped",
            "tenuto"
        };

        const float Scale = 0.45f;

        public ExpressionView(MusicFont musicFont, string text)
            : base(musicFont.TextFont, text, Scale)
        {
        }

        public static bool IsExpression(string text)
        {
            return AllowedExpressions.Contains(text);
        }
    }

    /// <summary>
    /// Fingering text drawn with the fingering font.
    /// </summary>
    public class FingeringView : VectorText
    {
        const float Scale = 0.85f;

        public FingeringView(MusicFont musicFont, string text)
            : base(musicFont.Fingerings.Font, text, Scale)
        {
        }

        public static bool IsFingering(string text)
        {
            // Only single characters count: one digit, or "T".
            return text.Length == 1 && (Char.IsDigit(text[0]) || text == "T");
        }
    }

    /// <summary>
    /// Draws a glissando as repeated copies of the vibrato sprite along the straight line from
    /// start to end, each rotated to the line's angle.
    /// </summary>
    public class GlissandoView : VectorGroup
    {
        private GlissandoView(MusicFont musicFont, Vector2 start, Vector2 end)
        {
            Sprite glissandoSprite = musicFont.Notations.VibratoSprite;
			float glissandoSpriteWidth = SpriteHelper.GetSize(glissandoSprite).x;
			float spaceIncrease = glissandoSpriteWidth * 0.85f;
            // SignedAngle gives degrees for placing the sprites; the radian copy drives the cosine
            // and sine steps along the line.
            float spritePositionAngle = Vector2.SignedAngle(Vector2.right, (end - start).normalized);
            float rotationAngleAsRadians = spritePositionAngle * (float)Math.PI / 180;
            float targetDistance = Vector2.Distance(start, end);
            float progressAlongLine = start.x;
            float progressAlongLineY = start.y;
            // Sprites are spaced at 85 percent of their width and stop once less than half a step
            // remains; for a 100-unit line and a 10-unit sprite the step is 8.5 and 12 sprites are
            // placed, from 0 to 93.5 along the line.
            for (float i = 0; i < targetDistance - spaceIncrease * 0.5f; i += spaceIncrease)
            {
                Vector2 spritePosition = new Vector2(progressAlongLine, progressAlongLineY);
                VectorSprite spriteView = new VectorSprite(glissandoSprite, spritePosition);
                spriteView.Rotation = spritePositionAngle;
                Items.Add(spriteView);
                progressAlongLine += (Mathf.Cos(rotationAngleAsRadians) * spaceIncrease);
                progressAlongLineY += (Mathf.Sin(rotationAngleAsRadians) * spaceIncrease);
            }
            SizeToFit();
        }

        static public GlissandoView Create(MusicFont musicFont, Vector2 start, Vector2 end)
        {
            return new GlissandoView(musicFont, start, end);
        }
    }

    /// <summary>
    /// Circled string-number text drawn with the guitar-string font.
    /// </summary>
    public class GuitarStringView : VectorText
    {
		readonly static string[] GuitarStrings = new string[]
		{
			"Circled 0",
			"Circled 1",
			"Circled 2",
			"Circled 3",
			"Circled 4",
			"Circled 5",
			"Circled 6",
		};

		const float Scale = 0.7f;

        public GuitarStringView(MusicFont musicFont, string text)
            : base(musicFont.GuitarStrings.Font, text, Scale)
        {
        }

        public static bool IsGuitarString(string text)
        {
            // Matches only the exact texts "Circled 0" to "Circled 6".
            return GuitarStrings.Contains(text);
        }
    }
}
