/*
 * Lays out and draws one measure of a staff as a UI graphic. Initialize is the single entry point,
 * and it runs four stages in order. It sizes one spacing bucket per chord and lets
 * ChordSpaceHelper spread them, which fixes the measure's width. It then places chord-symbol and
 * note-name labels from clones of prototype Text objects. Finally PrepareRenderingCommands turns
 * staff, clef, key signature, notes, beams, ties and triplets into a list of render commands,
 * which OnPopulateMesh replays whenever Unity rebuilds the mesh. Each measure keeps a reference to
 * the measure before it, so that ties can cross the bar line.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Component_MusicView.Helpers;
using Component_MusicView.Notation;
using Component_MusicView.Songs;
using static Component_MusicView.Helpers.VertexHelperExtensions;

namespace Component_MusicView.Viewer
{
	/// <summary>
	/// Layout values are in pixels, and one staff line or space unit is 15 px, as in
	/// CalculatePositionY. Line numbers run from 0 (bottom staff line) to 4 (top), so the five-line
	/// staff is 60 px high.
	/// </summary>
	public class MusicViewMeasureScore : MusicViewMeasure
	{
		/// <summary>
		/// Graphic draws its whole mesh with one texture, and here that is the Blank sprite's
		/// texture. It is null until Initialize has set musicView.
		/// </summary>
		public override Texture mainTexture {
			get {
				return musicView != null ? musicView.ScoreSprites.Blank.texture : null;
			}
		}

		/// <summary>
		/// Template for chord-symbol labels. It is cloned once per harmony and then destroyed at
		/// the end of Initialize, so CreateChord only works during Initialize.
		/// </summary>
		[SerializeField] private Text chordPrototype;
		/// <summary>
		/// 0 selects the treble clef sprite and offsets, and 1 selects the bass ones. The value
		/// comes from the isBass argument.
		/// </summary>
		private int clefIndex;
		[SerializeField] private Text denominatorLabel;

		[SerializeField] private GameObject indianNoteNamesParent;

		private bool isLastMeasure;

		/// <summary>
		/// Staff-line positions of the key signature accidentals. This is null when the measure has
		/// no key change or the key has no sharps or flats, and PrepareRenderingCommands then draws
		/// no key signature.
		/// </summary>
		private List<float> keySignatureAccidentalPositions;

		/// <summary>
		/// Accidental index passed to DrawAccidentSprite for every key signature symbol: 1 when
		/// SharpsFlats is positive, -1 when it is negative.
		/// </summary>
		private int keySignatureAccidentalsType;

		/// <summary>
		/// Last chord of this measure, set by PrepareRenderingCommands. The next measure reads it
		/// through previousMeasure to draw a tie that comes in from this one.
		/// </summary>
		private MusicNotationChord lastChord;

		/// <summary>
		/// Distance from the last chord's x to the right edge of this measure. The next measure
		/// negates it so that the tie starts left of its own origin.
		/// </summary>
		private float lastNoteDistanceFromEnd;
		private int measureNumber;

		[SerializeField] private Text measureNumberLabel;

		private MusicNotationMeasure notationMeasure;

		[SerializeField] private Text noteNamePrototype;

		[SerializeField] private Text numeratorLabel;
		/// <summary>
		/// This is null for the first measure or when the previous measure is not a score measure.
		/// In both cases ties with the previous measure are skipped.
		/// </summary>
		private MusicViewMeasureScore previousMeasure;

		private Rect rect;
		private bool transposeClef;

		[SerializeField] private GameObject westernNoteNamesParent;

		/// <summary>
		/// Drawing instructions built once per layout. OnPopulateMesh only replays them, so a mesh
		/// rebuild does not redo the layout.
		/// </summary>
		private readonly List<RenderCommand> commands = new List<RenderCommand>();

		/// <summary>
		/// Horizontal space reserved before the first note, added in order: the clef offset
		/// (measure 1 only), then the key signature width. PrepareRenderingCommands depends on the
		/// key signature margin being the last entry.
		/// </summary>
		private List<float> extraMargins = new List<float>();

		/// <summary>
		/// Spacing between key signature accidentals: 18 px for positive SharpsFlats and 13 px for
		/// negative.
		/// </summary>
		private float keySignatureAccidentalGap = 10f;

		/// <summary>
		/// Returns the measure's final width so the caller can place the next measure at x + width.
		/// The measure argument is 1-based, which is why the notation lookup uses measure - 1 and
		/// the last measure equals notation.Count.
		/// </summary>
		public override float Initialize(MusicView musicView, MusicViewMeasure previousMeasure, float x, MusicNotationSong notation, int measure,
		                                 int channel, int transpose, float scaleFactor, bool isBass, bool isTransposed)
		{
			this.musicView = musicView;
			// Makes Unity call OnPopulateMesh(VertexHelper), which replays the prepared commands.
			useLegacyMeshGeneration = false;

			measureNumber = measure;
			isLastMeasure = measureNumber == notation.Count;
			this.previousMeasure = previousMeasure as MusicViewMeasureScore;

			notationMeasure = notation.GetNotation(channel, transpose, measure - 1, isBass);

			clefIndex = isBass ? 1 : 0;
			transposeClef = isTransposed;

			var timeSignatureChangeWidth = 0f;
			var rectTransform = GetComponent<RectTransform>();

			// Two-digit numerators need a wider block. A 12/8 change reserves 74 px and shifts
			// both labels 18 px, while 3/4 reserves 64 px and shifts them 12 px.
			int timeSignatureChangeOffset = notationMeasure.TimeSignature.Numerator >= 10 ? 74 : 64;
			float timeSignatureTextOffset = notationMeasure.TimeSignature.Numerator >= 10 ? 18 : 12;

			// Horizontal room kept for the clef in the first measure: 44 px for treble and 48 px
			// for bass.
			var generalClefOffset = clefIndex == 0 ? 44 : 48;

			if (notationMeasure.IsTimeSignatureChange) {
				timeSignatureChangeWidth += timeSignatureChangeOffset;

				numeratorLabel.text = notationMeasure.TimeSignature.Numerator.ToString();
				denominatorLabel.text = notationMeasure.TimeSignature.Denominator.ToString();

				numeratorLabel.transform.localPosition += new Vector3(timeSignatureTextOffset, 0, 0);
				denominatorLabel.transform.localPosition += new Vector3(timeSignatureTextOffset, 0, 0);
			}
			else {
				// Without a time signature change the labels are not needed. The loop below still
				// moves their transforms, which works because Destroy only takes effect at the end
				// of the frame.
				Destroy(numeratorLabel.gameObject);
				Destroy(denominatorLabel.gameObject);
			}

			if (measure == 1) {
				extraMargins.Add(generalClefOffset);
			}

			// This is reset on every call so that a stale key signature is never drawn.
			keySignatureAccidentalPositions = null;
			if (notationMeasure.IsKeySignatureChange) {
				var keySignature = notationMeasure.KeySignature;
				if (keySignature.SharpsFlats != 0) {
					keySignatureAccidentalPositions = KeySignatureHelper.GetPositions(keySignature, isBass);
					keySignatureAccidentalsType = keySignature.SharpsFlats > 0 ? 1 : -1;
					// Width reserved is 10 px plus one gap per accidental. Three sharps give 10 +
					// 3 × 18 = 64 px, and two flats give 10 + 2 × 13 = 36 px.
					keySignatureAccidentalGap = keySignature.SharpsFlats > 0 ? 18 : 13;

					var margin = 10 + keySignatureAccidentalPositions.Count * keySignatureAccidentalGap;
					extraMargins.Add(margin);
				}
			}

			// Every reserved margin pushes the time signature labels right, so they sit after the
			// clef and key signature. The margins also count toward the leading width.
			foreach (var margin in extraMargins) {
				timeSignatureChangeWidth += margin;
				numeratorLabel.transform.localPosition += new Vector3(margin, 0, 0);
				denominatorLabel.transform.localPosition += new Vector3(margin, 0, 0);
			}
			
			this.x = x;
			width = 0;

			// add note size
			MusicViewMeasureBucket lastBucket = null;
			// Builds one bucket per chord, in chord order. Center is half the note-head or rest
			// sprite width, and Left and Right collect the extra space that ornaments need on each
			// side.
			foreach (var chord in notationMeasure.Chords.ToArray()) {
				var chordLeftWidth = 0f;
				var chordRightWidth = 0f;

				float noteWidth = CalculateNoteSize(chord).x;

				// A negative HasOffset means some heads sit in a column to the left of the main
				// one, and a positive value means a column to the right. That column widens the
				// bucket by the head width less 2 px, or less 4 px for whole notes, matching
				// DrawNoteHeadSprite.
				if (chord.HasOffset < 0) {
					float offsetJump = chord.Duration.BaseDuration < 4 ? 2 : 4;
					chordLeftWidth += noteWidth - offsetJump;
				}
				else if (chord.HasOffset > 0) {
					float offsetJump = chord.Duration.BaseDuration < 4 ? 2 : 4;
					chordRightWidth += noteWidth - offsetJump;
				}

				// accidents
				if (chord.HasAccidentals) {
					// Same geometry as DrawAccidents: 4 px per accidental column plus the group's
					// total offset converted from line units at 15 px.
					chordLeftWidth += chord.AccidentalGroup.ColumnCount * 4;
					chordLeftWidth += chord.AccidentalGroup.TotalOffset * 15;
				}

				// has dot
				if (chord.HasDots) {
					chordRightWidth += 12;
				}

				// Only flags on up stems stick out to the right of the head. Half the scaled
				// sprite width is reserved, using the same 1 to 3 clamp as DrawFlags.
				if (chord.StemDirection == 1 && chord.HasFlag) {
					int flagIndex = Mathf.Clamp(chord.Duration.FlagCount, 1, 3) - 1;
					float flagWidth = this.musicView.ScoreSprites.Flags[flagIndex].GetSize().x * 0.5f;
					chordRightWidth += flagWidth;
				}

				if (chord.TieNext != null) {
					chordRightWidth += noteWidth * 0.75f;
				}

				// DisplacementStart is the chord's place in the measure. Each bucket's
				// DisplacementEnd is set to the next bucket's start, and the final one is closed
				// at 1.
				var bucket = new MusicViewMeasureBucket {
					Center = noteWidth,
					Left = chordLeftWidth,
					Right = chordRightWidth,
					DisplacementStart = chord.Displacement
				};

				// Minimum gap after a chord, growing with duration. BaseDuration 4 gives 24 + 30 =
				// 54, 2 gives 42, 1 gives 36, 0.5 gives 30 and shorter values 24. The thresholds
				// sit slightly below the nominal values to absorb float error.
				bucket.MinPadding = 24;
				if (chord.Duration.BaseDuration >= 3.9f) {
					bucket.MinPadding += 30;
				}
				else if (chord.Duration.BaseDuration >= 1.9f) {
					bucket.MinPadding += 18;
				}
				else if (chord.Duration.BaseDuration >= 0.9f) {
					bucket.MinPadding += 12;
				}
				else if (chord.Duration.BaseDuration >= 0.4f) {
					bucket.MinPadding += 6;
				}

				if (lastBucket != null) {
					lastBucket.DisplacementEnd = bucket.DisplacementStart;
				}

				Buckets.Add(bucket);
				lastBucket = bucket;
			}

			if (lastBucket != null) {
				lastBucket.DisplacementEnd = 1f;
			}

			// Each chord except the last gets a right gap. It is 24 px if the next chord's left
			// extras plus 24 already reach this chord's MinPadding, otherwise MinPadding. With
			// MinPadding 42, a next Left of 10 gives 34 < 42, so 42 is added; a next Left of 20
			// gives 44, so 24 is added.
			if (Buckets.Count >= 2) {
				for (int i = 0; i < Buckets.Count - 1; i++) {
					if (Buckets[i + 1].Left + 24 >= Buckets[i].MinPadding) {
						Buckets[i].Right += 24;
					}
					else {
						Buckets[i].Right += Buckets[i].MinPadding;
					}
				}
			}

			float padding = 20;
			// The first bucket absorbs 20 px of padding plus every leading element, so
			// contentStart marks where the notes begin. This line indexes Buckets[0], so at least
			// one chord is assumed.
			Buckets[0].Left += padding + timeSignatureChangeWidth;

			// The last measure appends a fixed bucket for the closing double bar, and a lone chord
			// there gets 60 px more on the right. Other measures end with 20 px plus the last
			// chord's MinPadding, plus 40 px more for a lone chord.
			if (isLastMeasure) {
				if (Buckets.Count == 1) {
					Buckets[Buckets.Count - 1].Right += padding * 3;
				}

				var lastBucket2 = new MusicViewMeasureBucket {
					Center = 30,
					Left = 10,
					Right = 20,
					DisplacementStart = 1,
					DisplacementEnd = 1
				};
				Buckets.Add(lastBucket2);
			}
			else {
				Buckets[Buckets.Count - 1].Right += padding;
				Buckets[Buckets.Count - 1].Right += Buckets[Buckets.Count - 1].MinPadding;
				if (Buckets.Count == 1) {
					Buckets[Buckets.Count - 1].Right += padding * 2;
				}
			}

			width = 0f;

			foreach (var bucket in Buckets) {
				width += bucket.Size;
			}

			// Width left for notes once the leading elements and both 20 px paddings are removed.
			contentWidth = width - timeSignatureChangeWidth - padding - padding;
			contentStart = Buckets[0].Left;

			// calculate spaces
			var displacementsArray = ChordSpaceHelper.Calculate(notationMeasure, CalculatePositionX, ref width, ref contentWidth, chordPrototype, Buckets);

			// The transform is sized only after spacing, because spacing can change width. The
			// rect height read next is what DrawLedgerLines divides into staff steps.
			rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
			rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);

			height = rectTransform.rect.height;

			// This must run after spacing, because it uses final x positions. It must also run
			// before the note extents are measured, because it changes StemEnd.
			AdjustBeamEnds();

			measureNumberLabel.text = measure.ToString();
			CalculateHighestAndLowestNotePositions(out var highestNoteY, out var lowestNoteY);

			// Chord symbols are matched to x values by index, not by displacement.
			for (int i = 0; i < notationMeasure.Harmonies.Count; i++) {
				var chord = notationMeasure.Harmonies[i];
				CreateChord(chord.Chord, chord.Displacement, displacementsArray[i], highestNoteY);
			}

			Destroy(chordPrototype.gameObject);

			// Both note-name sets are built up front and placed just below the lowest stem or
			// head. SetNoteNameMode then only toggles their parents, and they start hidden.
			var lyrics = notationMeasure.IndianNoteNames;
			if (lyrics.Count > 0) {
				Transform parent = indianNoteNamesParent.transform;
				foreach (var lyric in lyrics) {
					CreateNote(parent, lyric.Text, lyric.Displacement, noteNamePrototype.color, lowestNoteY);
				}
			}

			lyrics = notationMeasure.WesternNoteNames;
			if (lyrics.Count > 0) {
				Transform parent = westernNoteNamesParent.transform;
				foreach (var lyric in lyrics) {
					CreateNote(parent, lyric.Text, lyric.Displacement, noteNamePrototype.color, lowestNoteY);
				}
			}

			Destroy(noteNamePrototype.gameObject);
			SetNoteNameMode(ScoreNoteNameMode.None);

			// Commands are built only here, from the final layout. SetAllDirty then makes Unity
			// rebuild the mesh from them.
			PrepareRenderingCommands();

			SetAllDirty();

			return width;
		}

		/// <summary>
		/// Shows at most one of the two note-name label sets. A mode not listed in the switch
		/// leaves both as they are.
		/// </summary>
		public void SetNoteNameMode(ScoreNoteNameMode mode)
		{
			switch (mode) {
				case ScoreNoteNameMode.None:
					indianNoteNamesParent.SetActive(false);
					westernNoteNamesParent.SetActive(false);
					break;

				case ScoreNoteNameMode.Western:
					indianNoteNamesParent.SetActive(false);
					westernNoteNamesParent.SetActive(true);
					break;

				case ScoreNoteNameMode.Indian:
					indianNoteNamesParent.SetActive(true);
					westernNoteNamesParent.SetActive(false);
					break;
			}
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			for (int i = 0; i < commands.Count; i++) {
				commands[i].Execute(vh);
			}
		}

		/// <summary>
		/// Within each beam group of two or more chords, the stem end of every beamed chord with
		/// flags is placed on the straight line between the group's BeamStart and BeamEnd. A chord
		/// at x = 150 between x0 = 100 and x1 = 200 gets s = 0.5, which is midway.
		/// </summary>
		private void AdjustBeamEnds()
		{
			foreach (var beamGroup in notationMeasure.BeamGroups) {
				int chordCount = beamGroup.Chords.Count;
				if (chordCount <= 1) {
					continue;
				}

				var firstChord = beamGroup.Chords[0];
				var lastChord = beamGroup.Chords[chordCount - 1];

				float x0 = CalculatePositionX(firstChord.Displacement);
				float x1 = CalculatePositionX(lastChord.Displacement);

				foreach (var chord in beamGroup.Chords) {
					if (chord.Duration.FlagCount == 0 || (chord.BeamNext == null && chord.BeamPrevious == null)) {
						continue;
					}

					float x = CalculatePositionX(chord.Displacement);
					float s = (x - x0) / (x1 - x0);

					chord.StemEnd = Mathf.Lerp(chord.BeamStart, chord.BeamEnd, s);
				}
			}
		}

		/// <summary>
		/// Finds the vertical extent of all stems and heads in pixels, which is used to place chord
		/// symbols above and note names below. A measure with no chords leaves the infinities,
		/// shifted by the constants at the end.
		/// </summary>
		private void CalculateHighestAndLowestNotePositions(out float highestNoteY, out float lowestNoteY)
		{
			highestNoteY = float.NegativeInfinity;
			lowestNoteY = float.PositiveInfinity;

			foreach (var chord in notationMeasure.Chords) {
				float stemEnd = chord.StemEnd;
				if (chord.IsTriplet) {
					stemEnd += chord.StemDirection;
					if (chord.StemDirection == 1 && stemEnd < 5) {
						stemEnd = 5;
					}

					if (chord.StemDirection == -1 && stemEnd > -1) {
						stemEnd = -1;
					}
				}

				float noteHigherY = CalculatePositionY(stemEnd);
				float noteLowerY = CalculatePositionY(chord.StemStart);

				if (noteHigherY > highestNoteY) {
					highestNoteY = noteHigherY;
				}

				if (noteHigherY < lowestNoteY) {
					lowestNoteY = noteHigherY;
				}

				if (noteLowerY > highestNoteY) {
					highestNoteY = noteLowerY;
				}

				if (noteLowerY < lowestNoteY) {
					lowestNoteY = noteLowerY;
				}
			}

			// The top bound is lowered by 4 px. The bottom bound is lowered by 54 px, which leaves
			// room for the note-name text below the notes.
			highestNoteY -= 4;
			lowestNoteY -= 54;
		}

		/// <summary>
		/// Half of the sprite's size, so all drawing is at half scale. Rests and note heads index
		/// different sprite tables.
		/// </summary>
		private Vector2 CalculateNoteSize(MusicNotationChord chord)
		{
			if (chord.Duration.IsRest) {
				return musicView.ScoreSprites.Rests[chord.Duration.FullNoteIndex].GetSize() * 0.5f;
			}

			return musicView.ScoreSprites.NoteHeads[chord.Duration.NoteHeadIndex].GetSize() * 0.5f;
		}

		private float CalculatePositionY(float line)
		{
			return line * 15;
		}

		/// <summary>
		/// Centers the whole-measure rest between the start of the content and 20 px before the
		/// right edge. It falls back to half the width when there are no buckets.
		/// </summary>
		private float CalculateWholeNoteRestPositionX()
		{
			if (Buckets.Count == 0) {
				return width * 0.5f;
			}

			float leftLimit = Buckets[0].Left;
			float rightLimit = width - 20;
			return (leftLimit + rightLimit) * 0.5f;
		}

		/// <summary>
		/// The x argument comes from ChordSpaceHelper, and displacement is not used for position.
		/// The label is raised to highestNoteY if the notes reach above the prototype's height.
		/// </summary>
		private void CreateChord(string text, float displacement, float x, float highestNoteY)
		{
			var newText = Instantiate(chordPrototype.gameObject).GetComponent<Text>();

			newText.transform.SetParent(chordPrototype.transform.parent, false);
			newText.transform.localPosition = chordPrototype.transform.localPosition;
			newText.transform.localPosition = new Vector3(x - 8, Mathf.Max(newText.transform.localPosition.y, highestNoteY), newText.transform.localPosition.z);

			newText.text = text;
		}

		/// <summary>
		/// The label is placed at the syllable's displacement and lowered to lowestNoteY if the
		/// notes reach below the prototype's height.
		/// </summary>
		private Text CreateNote(Transform parent, string text, float displacement, Color color, float lowestNoteY)
		{
			var newText = Instantiate(noteNamePrototype.gameObject).GetComponent<Text>();

			newText.transform.SetParent(parent, false);
			newText.transform.localPosition = noteNamePrototype.transform.localPosition;
			newText.transform.localPosition = new Vector3(CalculatePositionX(displacement), Mathf.Min(newText.transform.localPosition.y, lowestNoteY), newText.transform.localPosition.z);
			newText.text = text;
			newText.color = color;
			return newText;
		}

		/// <summary>
		/// Starts at the left edge of the main head column, and further left when heads are
		/// displaced left. Each accidental then moves left by its own offset (in lines × 15), its
		/// column gap ((column + 1) × 4 px) and half its column width. For column 0 with width 1,
		/// that is 4 + 7.5 px.
		/// </summary>
		private void DrawAccidents(MusicNotationChord chord, float noteWidth, Color color)
		{
			float offsetJump = chord.Duration.BaseDuration < 4 ? 2 : 4;
			float chordLeftDisplacement = (noteWidth - offsetJump) * (chord.HasOffset < 0 ? 1 : 0);
			float x = CalculatePositionX(chord.Displacement) - noteWidth * 0.5f - chordLeftDisplacement;

			foreach (var accidental in chord.AccidentalGroup.Accidentals) {
				float offsetX = accidental.OffsetX * 15;
				float columnWidth = chord.AccidentalGroup.GetColumnWidth(accidental.Column) * 15f * 0.5f;
				float columnSpace = (accidental.Column + 1) * 4f;

				var position = rect.min + new Vector2(x - offsetX - columnSpace - columnWidth, CalculatePositionY(accidental.Line));

				DrawAccidentSprite(accidental.Accidental, position, color);
			}
		}

		private void DrawAccidentSprite(int accident, Vector2 position, Color color)
		{
			// Accidental values shift by 2 into the sprite table, so -2 maps to index 0 and 2 to
			// index 4. Negative values are drawn 7.5 px (half a space) higher.
			var sprite = musicView.ScoreSprites.Accidentals[accident + 2];
			var spriteSize = sprite.GetSize() * 0.5f;

			float verticalAdjust = accident < 0 ? 7.5f : 0;
			commands.Add(RenderCommand.DrawSprite(sprite, position + new Vector2(0, verticalAdjust), spriteSize, color));
		}

		/// <summary>
		/// All bar lines are 60 px tall, the full staff. Measure 1 also gets a thin line at its
		/// left edge. The last measure ends with a 6 px thick line at width - 3 and a 2 px thin
		/// line at width - 11, instead of the usual thin line at the right edge.
		/// </summary>
		private void DrawBarLines()
		{
			if (measureNumber == 1) {
				commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(1, 0), 60, 2, color, musicView.ScoreSprites.Blank));
			}

			if (isLastMeasure) {
				commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(rect.width - 3, 0), 60, 6, color, musicView.ScoreSprites.Blank));
				commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(rect.width - 1 - 10, 0), 60, 2, color, musicView.ScoreSprites.Blank));
				return;
			}

			commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(rect.width - 1, 0), 60, 2, color, musicView.ScoreSprites.Blank));
		}

		/// <summary>
		/// Draws the beams from this chord to BeamNext. The first chord of a chain therefore draws
		/// the first segment and the last chord draws none. The ends sit on each stem's x, with 1
		/// px of overhang at each side.
		/// </summary>
		private void DrawBeam(MusicNotationChord chord, Color color, float noteWidth)
		{
			int startBeamCount = chord.Duration.FlagCount;
			int endBeamCount = chord.BeamNext.Duration.FlagCount;

			var beamStart = new Vector2(CalculatePositionX(chord.Displacement) + ((noteWidth - 2) / 2.0f) * chord.StemDirection - 1f, CalculatePositionY(chord.StemEnd));
			var beamEnd = new Vector2(CalculatePositionX(chord.BeamNext.Displacement) + ((noteWidth - 2) / 2f) * chord.BeamNext.StemDirection + 1f, CalculatePositionY(chord.BeamNext.StemEnd));
			var direction = (beamEnd - beamStart).normalized;

			int maxBeamCount = Mathf.Max(startBeamCount, endBeamCount);
			// This equals the smaller flag count, which is the number of beams shared by both
			// chords. Going from 2 flags to 1 gives max 2 and joined 1, so level 2 is drawn only
			// as a stub.
			int joinedBeamCount = maxBeamCount - Mathf.Abs(startBeamCount - endBeamCount);

			var verticalAdjust = new Vector2(0, 0);
			// Slanted beams (more than 1 px of rise) use the Line sprite as their secondary
			// sprite, and flat beams use Blank.
			bool isColored = Mathf.Abs(beamStart.y - beamEnd.y) > 1f;
			var secondarySprite = isColored ? musicView.ScoreSprites.Line : musicView.ScoreSprites.Blank;

			for (int i = 1; i <= maxBeamCount; i++) {
				if (i <= joinedBeamCount) {
					commands.Add(RenderCommand.DrawLineSlantedH(rect.min + beamStart + verticalAdjust, rect.min + beamEnd + verticalAdjust, 7.5f, color, secondarySprite));
				}
				else {
					bool firstStepNote = chord.BeamPrevious == null;
					const float X_FRAGMENT_LENGTH = 18;
					if (i <= startBeamCount) {
						if (firstStepNote || startBeamCount > chord.BeamPrevious.Duration.FlagCount) {
							// Dividing by the cosine of the slope makes the stub cover exactly 18
							// px horizontally, whatever the beam angle. The start stub appears
							// only at the first chord or when this chord has more flags than the
							// one before.
							var partialDisplacement0 = direction * (X_FRAGMENT_LENGTH / Vector2.Dot(direction, Vector2.right));
							commands.Add(RenderCommand.DrawLineSlantedH(rect.min + beamStart + verticalAdjust, rect.min + beamStart + partialDisplacement0 + verticalAdjust, 7.5f, color, secondarySprite));
						}
					}

					// An end stub for extra beams on the far chord is drawn only when that chord
					// ends the chain, because no later segment will cover it.
					bool lastStepNote = chord.BeamNext.BeamNext == null;
					if (i <= endBeamCount && lastStepNote) {
						var partialDisplacement1 = -direction * (X_FRAGMENT_LENGTH / Vector2.Dot(-direction, Vector2.left));
						commands.Add(RenderCommand.DrawLineSlantedH(rect.min + beamEnd + partialDisplacement1 + verticalAdjust, rect.min + beamEnd + verticalAdjust, 7.5f, color, secondarySprite));
					}
				}

				// Each further beam level steps 11.25 px back toward the note heads: down for up
				// stems and up for down stems.
				beamStart += new Vector2(0, -11.25f) * chord.BeamNext.StemDirection;
				beamEnd += new Vector2(0, -11.25f) * chord.BeamNext.StemDirection;
			}
		}

		/// <summary>
		/// The space index times 15, plus 7.5, centers the dot in a staff space. Horizontally the
		/// dot sits 8 px past the head's right edge. It moves one more head width right for up-stem
		/// chords with displaced heads, and 6 px more when an up-stem flag is in the way.
		/// </summary>
		private void DrawDotSprite(MusicNotationChord chord, float noteWidth, int space, Color color)
		{
			var position = new Vector2(CalculatePositionX(chord.Displacement) + noteWidth * 0.5f + 6, space * 15 + 7.5f);

			position = position + new Vector2(noteWidth * (chord.StemDirection == 1 && chord.HasOffset != 0 ? 1 : 0) + 2, 0);
			if (chord.HasFlag && chord.StemDirection == 1) {
				position += new Vector2(6, 0);
			}

			commands.Add(RenderCommand.DrawSprite(musicView.ScoreSprites.Dot, rect.min + position, musicView.ScoreSprites.Dot.GetSize() * 0.5f, color));
		}

		/// <summary>
		/// Up-stem flags hang right of and below the stem end. Down-stem flags are flipped
		/// vertically and sit above it. More than three flags reuse the third sprite.
		/// </summary>
		private void DrawFlags(int flagCount, Vector2 flagPosition, int beamDirection, Color noteColor)
		{
			if (flagCount == 0) {
				return;
			}

			flagCount = Mathf.Clamp(flagCount, 1, 3);
			int flagSpriteIndex = flagCount - 1;

			if (beamDirection == 1) {
				var size = musicView.ScoreSprites.Flags[flagSpriteIndex].GetSize() * 0.5f;
				commands.Add(RenderCommand.DrawSprite(musicView.ScoreSprites.Flags[flagSpriteIndex], flagPosition + new Vector2(size.x * 0.5f, -size.y * 0.5f), size, noteColor));
			}
			else {
				var size = musicView.ScoreSprites.Flags[flagSpriteIndex].GetSize() * 0.5f;
				commands.Add(RenderCommand.DrawSpriteFlipV(musicView.ScoreSprites.Flags[flagSpriteIndex], flagPosition + new Vector2(size.x * 0.5f, size.y * 0.5f),
				                                           size, noteColor));
			}
		}

		private void DrawLedgerLines(float line, float displacement, float noteWidth, Color noteColor)
		{
			const float MARGIN = 8;
			if (line >= 0.5f && line <= 4.5f) {
				return;
			}

			float width = noteWidth + MARGIN;
			float x = CalculatePositionX(displacement);

			for (float i = line; i < -0.5f; i += 0.5f) {
				if (!Mathf.Approximately(i - (int) i, 0)) {
					continue;
				}

				// Below the staff, y is taken from a quarter of the rect height rather than from
				// CalculatePositionY.
				float y = i * (height / 4f);
				commands.Add(RenderCommand.DrawLineH(rect.min + new Vector2(x - width / 2f, y), width, 2, noteColor,
				                                     musicView.ScoreSprites.Blank));
			}

			for (float i = line; i > 4.5f; i -= 0.5f) {
				if (!Mathf.Approximately(i - (int) i, 0)) {
					continue;
				}

				commands.Add(RenderCommand.DrawLineH(rect.min + new Vector2(x - width / 2f, CalculatePositionY(i)), width, 2, noteColor,
				                                     musicView.ScoreSprites.Blank));
			}
		}

		/// <summary>
		/// The same offsetJump as in Initialize: displaced heads move by OffsetX head widths less 2
		/// px, or less 4 px for whole notes. This keeps the heads overlapping slightly.
		/// </summary>
		private void DrawNoteHeadSprite(MusicNotationChord chord, int spriteHeadIndex, MusicNotationNote sheetNote, Vector2 noteSize, float offsetXTie,
		                                Color noteColor)
		{
			float offsetJump = chord.Duration.BaseDuration < 4 ? 2 : 4;
			commands.Add(RenderCommand.DrawSprite(musicView.ScoreSprites.NoteHeads[spriteHeadIndex],
			                                      rect.min + new Vector2(CalculatePositionX(sheetNote.Chord.Displacement), CalculatePositionY(sheetNote.Line)) +
			                                      new Vector2(sheetNote.OffsetX * (noteSize.x - offsetJump), 0) + new Vector2(offsetXTie, 0), noteSize,
			                                      noteColor));
		}

		private void DrawRest(float duration, Vector2 position, Color color)
		{
			int index = 0;
			const float BASE_POSY = 3;
			float posY = 0;

			if (Mathf.Approximately(duration, 4f)) {
				index = 0;
				posY = CalculatePositionY(BASE_POSY);
			}
			else if (Mathf.Approximately(duration, 2f)) {
				index = 1;
				posY = CalculatePositionY(BASE_POSY);
			}
			else if (Mathf.Approximately(duration, 1f)) {
				index = 2;
				posY = CalculatePositionY(BASE_POSY + 1);
			}
			else if (Mathf.Approximately(duration, 0.5f)) {
				index = 3;
				posY = CalculatePositionY(BASE_POSY);
			}
			else if (Mathf.Approximately(duration, 0.25f)) {
				index = 4;
				posY = CalculatePositionY(BASE_POSY);
			}
			else if (Mathf.Approximately(duration, 0.125f)) {
				index = 5;
				posY = CalculatePositionY(BASE_POSY + 1);
			}

			var sprite = musicView.ScoreSprites.Rests[index];
			var spriteSize = sprite.GetSize() * 0.5f;

			Vector2 finalPositionPosition = rect.min + new Vector2(position.x, posY - spriteSize.y * 0.5f);
			commands.Add(RenderCommand.DrawSprite(sprite, finalPositionPosition, spriteSize, color));
		}

		private void DrawStaffLines()
		{
			const int LINE_COUNT = 5;

			for (int i = 0; i < LINE_COUNT; i++) {
				commands.Add(RenderCommand.DrawLineH(rect.min + new Vector2(0, i * 15), rect.width, 2, color, musicView.ScoreSprites.Blank));
			}
		}

		/// <summary>
		/// Draws nothing for an empty chord, a chord with no stem direction, or a whole note.
		/// Otherwise the stem sits on the head's edge on the stem side. The stem end is returned so
		/// the flag can be attached there.
		/// </summary>
		private void DrawStem(MusicNotationChord chord, float noteWidth, Color noteColor, out Vector2 endPosition)
		{
			endPosition = Vector2.zero;

			if (chord.Count == 0) {
				return;
			}

			int stemDirection = chord.StemDirection;

			if (stemDirection == 0) {
				return;
			}

			if (chord.Duration.BaseDuration >= 4) {
				return;
			}

			float stemStartX = CalculatePositionX(chord.Displacement) + ((noteWidth - 2) / 2.0f) * stemDirection;

			// The stem starts 2 px into the stem direction, so it does not overlap the head's
			// center.
			var start = new Vector2(stemStartX, CalculatePositionY(chord.StemStart) + 2f * chord.StemDirection);
			var end = new Vector2(stemStartX, CalculatePositionY(chord.StemEnd));
			endPosition = end;

			float height = end.y - start.y;
			commands.Add(RenderCommand.DrawLineV(rect.min + start, height, 2, noteColor, musicView.ScoreSprites.Blank));
		}

		/// <summary>
		/// The curve bows away from the stem, so a down stem (-1) passes 1 to RenderCommand.DrawTie
		/// and any other direction passes -1.
		/// </summary>
		private void DrawTie(Rect rect, float startX, float startY, float tieWidth, float tieHeight, int stemDirection, Color noteColor)
		{
			if (stemDirection == -1) {
				commands.Add(RenderCommand.DrawTie(rect.min + new Vector2(startX, startY), tieWidth, tieHeight, 1, 3, noteColor,
				                                   musicView.ScoreSprites.Blank));
			}
			else {
				commands.Add(RenderCommand.DrawTie(rect.min + new Vector2(startX, startY), tieWidth, tieHeight, -1, 3, noteColor,
				                                   musicView.ScoreSprites.Blank));
			}
		}

		private void DrawTieForChord(MusicNotationChord chord, float tieNextDisplacement, int tieNextStemDirection, int tieNextHasOffset, Color noteColor)
		{
			if (chord.Count == 0) {
				return;
			}

			// In pixels: 12 px is the tie height, 3.75 px the vertical nudge off a staff line, and
			// 16 px the inset from each head.
			const float TIE_VERTICAL_COMPENSATION = (0.8f - 0f) * 15f;
			const float TIE_VERTICAL_SPACING = (0.25f - 0f) * 15f;
			const float TIE_HORIZONTAL_COMPENSATION = 16;

			if (chord.Count == 1) {
				// same direction
				if (chord.StemDirection == tieNextStemDirection) {
					// When both chords' stems point the same way, a single note's tie runs from 2
					// px right of this head to 2 px left of the next one. It sits 0.65 lines out
					// from the note's line furthest from center, on the side away from the stem.
					float startX = CalculatePositionX(chord.Displacement) + 2;
					float endX = tieNextDisplacement - 2;

					float tieWidth = endX - startX;
					int dir = chord.StemDirection;

					float startY = CalculatePositionY(chord.LineFurthestFromCenter - dir * 0.65f);
					DrawTie(rect, startX, startY, tieWidth, TIE_VERTICAL_COMPENSATION, dir, noteColor);
				}
				else { // opposite direction
					float startX = CalculatePositionX(chord.Displacement);
					float endX = tieNextDisplacement;

					float tieWidth;
					// A forward tie is inset 16 px at each end, plus extra for a dot or displaced
					// heads, and is kept at least 8 px wide. When the target is to the left, as
					// with a tie into the previous measure, the width stays negative and at least
					// 8 px in size.
					if (endX > startX) {
						startX += TIE_HORIZONTAL_COMPENSATION;
						endX -= TIE_HORIZONTAL_COMPENSATION;

						if (chord.Duration.IsDot) {
							startX += 2;
						}

						if (chord.HasOffset == 1) {
							startX += TIE_HORIZONTAL_COMPENSATION;
						}

						if (tieNextHasOffset == -1) {
							endX -= TIE_HORIZONTAL_COMPENSATION;
						}

						tieWidth = Mathf.Max((endX - startX), 8);
					}
					else {
						startX -= TIE_HORIZONTAL_COMPENSATION;
						endX += TIE_HORIZONTAL_COMPENSATION;

						if (tieNextHasOffset == 1) {
							endX += TIE_HORIZONTAL_COMPENSATION;
						}

						tieWidth = Mathf.Min((endX - startX), -8);
					}

					int tieDirection = -1;
					float startY = CalculatePositionY(chord.LineFurthestFromCenter);
					// The vertical nudge is applied only when the pixel y is a whole number.
					if (Mathf.Approximately(startY - Mathf.Floor(startY), 0)) {
						startY -= TIE_VERTICAL_SPACING * tieDirection;
					}

					DrawTie(rect, startX, startY, tieWidth, TIE_VERTICAL_COMPENSATION, tieDirection, noteColor);
				}
			}
			else {
				float startX = CalculatePositionX(chord.Displacement);
				float endX = tieNextDisplacement;

				float tieWidth;
				if (endX > startX) {
					startX += TIE_HORIZONTAL_COMPENSATION;
					endX -= TIE_HORIZONTAL_COMPENSATION;

					if (chord.Duration.IsDot) {
						startX += 2;
					}

					if (chord.HasOffset == 1) {
						startX += TIE_HORIZONTAL_COMPENSATION;
					}

					if (tieNextHasOffset == -1) {
						endX -= TIE_HORIZONTAL_COMPENSATION;
					}

					tieWidth = Mathf.Max((endX - startX), 8);
				}
				else {
					startX -= TIE_HORIZONTAL_COMPENSATION;
					endX += TIE_HORIZONTAL_COMPENSATION;

					if (tieNextHasOffset == 1) {
						endX += TIE_HORIZONTAL_COMPENSATION;
					}

					tieWidth = Mathf.Min((endX - startX), -8);
				}

				float chordMinLine = chord.LineTop;
				float chordMaxLine = chord.LineBottom;
				int notesCount = chord.Notes.Count;
				float[] lines = new float[notesCount];
				float[] yPositions = new float[notesCount];
				int[] notesDirection = new int[notesCount];

				// Tie directions for a multi-note chord. Up to three notes bend toward whichever
				// of LineTop or LineBottom is nearer. More notes split by index, so for 4 notes
				// middle is 2, indices 0 and 1 get 1, and indices 2 and 3 get -1.
				int middle = Mathf.CeilToInt(notesCount * 0.5f);

				for (int i = 0; i < notesCount; i++) {
					float noteLine = chord.Notes[i].Line;

					lines[i] = noteLine;

					if (notesCount <= 3) {
						notesDirection[i] = Mathf.Abs(noteLine - chordMinLine) < Mathf.Abs(noteLine - chordMaxLine) ? -1 : 1;
					}
					else {
						notesDirection[i] = i >= middle ? -1 : 1;
					}
				}

				// Neighbouring notes less than 0.8 lines apart get ties that bend opposite ways,
				// so their curves do not collide. Only middle indices are checked, so this runs
				// for three or more notes.
				if (notesCount >= 3) {
					for (int i = 1; i < notesCount - 1; i++) {
						if (Mathf.Abs(lines[i] - lines[i - 1]) < 0.8f) {
							notesDirection[i] = -1;
							notesDirection[i - 1] = 1;
						}
						else if (Mathf.Abs(lines[i] - lines[i + 1]) < 0.8f) {
							notesDirection[i] = 1;
							notesDirection[i + 1] = -1;
						}
					}
				}

				for (int i = 0; i < notesCount; i++) {
					float noteStartY = CalculatePositionY(lines[i]);
					// A note on a whole line (a staff line) has its tie moved 3.75 px away from
					// the line, in the tie's bending direction.
					if (Mathf.Approximately(lines[i] - Mathf.Floor(lines[i]), 0)) {
						noteStartY -= TIE_VERTICAL_SPACING * notesDirection[i];
					}

					yPositions[i] = noteStartY;
				}

				for (int i = 0; i < notesCount; i++) {
					DrawTie(rect, startX, yPositions[i], tieWidth, TIE_VERTICAL_COMPENSATION, notesDirection[i], noteColor);
				}
			}
		}

		/// <summary>
		/// Does nothing if the group lacks a first or last chord. The bracket or numeral is placed
		/// 20 px beyond the outer stem ends, but never inside the box that spans lines -1 to 5 and
		/// every stem in the group, plus 10 px.
		/// </summary>
		private void DrawTriplet(MusicNotationTripletGroup tripletGroup)
		{
			var firstChord = tripletGroup.FirstChord;
			var lastChord = tripletGroup.LastChord;

			bool isBracketed = tripletGroup.IsBracketed;

			if (firstChord == null || lastChord == null) {
				return;
			}

			int groupDirection = tripletGroup.StemDirection;

			int firstNoteStemDirection = firstChord.StemDirection;
			int lastNoteStemDirection = lastChord.StemDirection;

			float baseOffset = groupDirection * 20;

			var firstNoteSize = CalculateNoteSize(firstChord);
			var lastNoteSize = CalculateNoteSize(lastChord);

			float stemGroupTopY = CalculatePositionY(5);
			float stemGroupBottomY = CalculatePositionY(-1);

			foreach (var chord in tripletGroup.Chords) {
				float noteEndY = CalculatePositionY(chord.StemEnd);
				float noteStartY = CalculatePositionY(chord.StemStart);
				if (chord.StemDirection == 1) {
					if (noteEndY > stemGroupTopY) {
						stemGroupTopY = noteEndY;
					}

					if (noteStartY < stemGroupBottomY) {
						stemGroupBottomY = noteStartY;
					}
				}
				else {
					if (noteEndY < stemGroupBottomY) {
						stemGroupBottomY = noteEndY;
					}

					if (noteStartY > stemGroupTopY) {
						stemGroupTopY = noteStartY;
					}
				}
			}

			stemGroupTopY += 10;
			stemGroupBottomY -= 10;

			float stemEndY0 = CalculatePositionY(firstChord.StemEnd);
			float stemEndY1 = CalculatePositionY(lastChord.StemEnd);

			Vector2 bracketStart = new Vector2(CalculatePositionX(firstChord.Displacement) + ((firstNoteSize.x - 2) / 2.0f) * firstNoteStemDirection - 1f,
			                                   stemEndY0 + baseOffset);
			Vector2 bracketEnd = new Vector2(CalculatePositionX(lastChord.Displacement) + ((lastNoteSize.x - 2) / 2f) * lastNoteStemDirection + 1f,
			                                 stemEndY1 + baseOffset);

			// directions
			if (groupDirection == 1) {
				float baseY = stemGroupTopY;
				if (bracketStart.y < baseY) {
					bracketStart.y = baseY;
				}

				if (bracketEnd.y < baseY) {
					bracketEnd.y = baseY;
				}
			}
			else {
				float baseY = stemGroupBottomY;
				if (bracketStart.y > baseY) {
					bracketStart.y = baseY;
				}

				if (bracketEnd.y > baseY) {
					bracketEnd.y = baseY;
				}
			}

			if (isBracketed) {
				float customStartOffset = 0;
				float customEndOffset = 0;

				// The bracket is stretched to the outer head edges. Its left end moves back by a
				// head width when the first stem points up, and its right end moves forward when
				// the last stem points down.
				if (firstNoteStemDirection == 1) {
					customStartOffset = -firstNoteSize.x + 2;
				}

				if (lastNoteStemDirection == -1) {
					customEndOffset = lastNoteSize.x - 2;
				}

				Vector2 midPosition = DrawTripletBracket(bracketStart, bracketEnd, groupDirection, customStartOffset, customEndOffset, color);
				DrawTripletSprite(rect.min + midPosition, color);
			}
			else {
				Vector2 midPosition = bracketStart + (bracketEnd - bracketStart) * 0.5f;
				DrawTripletSprite(rect.min + midPosition, color);
			}
		}

		/// <summary>
		/// Draws a bracket with a 16 px horizontal gap at its middle for the numeral, and 8 px legs
		/// at both ends turned toward the notes. It returns the middle point, without rect.min, for
		/// the numeral.
		/// </summary>
		private Vector2 DrawTripletBracket(Vector2 start, Vector2 end, int stemDirection, float startOffset, float endOffset, Color color)
		{
			int tupletHeight = 16;
			int tupletLegHeight = 8;
			Vector2 direction;

			// When the ends share an x, the direction is undefined, so the bracket is made
			// horizontal and 32 px wide around that point.
			if (Mathf.Approximately(start.x, end.x)) {
				direction = Vector2.right;
				startOffset = -16;
				endOffset = 16;
			}
			else {
				direction = (end - start).normalized;
			}

			// d converts horizontal distances into lengths along the slanted bracket, so the
			// offsets and the gap stay exact in x.
			float d = (1 / Vector2.Dot(Vector2.right, direction));

			var newStart = start + direction * startOffset * d;
			var newEnd = end + direction * endOffset * d;

			var middle = newStart + (newEnd - newStart) * 0.5f;

			var midLeftFragment = middle - direction * (float) tupletHeight * 0.5f * d;
			var midRightFragment = middle + direction * (float) tupletHeight * 0.5f * d;

			bool isColored = Mathf.Abs(newStart.y - newEnd.y) > 1f;
			var secondarySprite = isColored ? musicView.ScoreSprites.LineSmall : musicView.ScoreSprites.Blank;

			commands.Add(RenderCommand.DrawLineSlantedH(rect.min + newStart, rect.min + midLeftFragment, 2, color, secondarySprite));
			commands.Add(RenderCommand.DrawLineSlantedH(rect.min + midRightFragment, rect.min + newEnd, 2, color, secondarySprite));

			commands.Add(RenderCommand.DrawLineV(rect.min + newStart + new Vector2(1, 0), -tupletLegHeight * stemDirection, 2, color,
			                                     musicView.ScoreSprites.Blank));
			commands.Add(RenderCommand.DrawLineV(rect.min + newEnd - new Vector2(1, 0), -tupletLegHeight * stemDirection, 2, color,
			                                     musicView.ScoreSprites.Blank));

			return middle;
		}

		/// <summary>
		/// The triplet numeral is drawn at 0.75 of its sprite size, centered on the given point.
		/// </summary>
		private void DrawTripletSprite(Vector2 position, Color color)
		{
			Sprite sprite = musicView.ScoreSprites.Triplet;
			Vector2 spriteSize = sprite.GetSize() * 0.75f;
			commands.Add(RenderCommand.DrawSprite(sprite, position, spriteSize, color));
		}

		/// <summary>
		/// Rebuilds the whole command list from the current layout. The order of steps is also the
		/// drawing order: staff, bar lines, clef, key signature, then chords and triplets.
		/// </summary>
		private void PrepareRenderingCommands()
		{
			commands.Clear();

			// skip
			if (notationMeasure == null) {
				return;
			}

			rect = GetPixelAdjustedRect();

			DrawStaffLines();

			DrawBarLines();

			if (measureNumber == 1) {
				// Pixel positions and the 0.467 scale for the clef differ by clef type. A
				// transposed treble clef also gets an octave mark just below it.
				var pos = clefIndex == 0 ? new Vector2(33.5f, 28.25f) : new Vector2(34.2f, 34f);
				var clefSpriteSize = musicView.ScoreSprites.Clefs[clefIndex].GetSize() * 0.4670f;

				commands.Add(RenderCommand.DrawSprite(musicView.ScoreSprites.Clefs[clefIndex], rect.min + pos, clefSpriteSize, color));

				if (clefIndex == 0 && transposeClef) {
					commands.Add(RenderCommand.DrawSprite(musicView.ScoreSprites.Octave, rect.min + pos + new Vector2(-2f, -clefSpriteSize.y * 0.55f - 1),
					                                      musicView.ScoreSprites.Octave.GetSize() * 0.5f, color));
				}
			}

			if (keySignatureAccidentalPositions != null) {
				float x = 0f;

				// Sums every reserved margin before the key signature's own margin. In measure 1
				// with treble clef, x is 44 and the first accidental sits at 69; in later measures
				// it sits at 25.
				for (int i = 0; i < extraMargins.Count - 1; i++) {
					x += extraMargins[i];
				}

				for (int i = 0; i < keySignatureAccidentalPositions.Count; i++) {
					float currentX = x + 25 + i * keySignatureAccidentalGap;
					float y = CalculatePositionY(keySignatureAccidentalPositions[i]);
					Vector2 position = rect.min + new Vector2(currentX, y);
					DrawAccidentSprite(keySignatureAccidentalsType, position, color);
				}
			}

			// bar is empty
			if (notationMeasure.IsEmpty) {
				float wholeRestX = CalculateWholeNoteRestPositionX();
				DrawRest(4f, new Vector2(wholeRestX, 0), color);
				return;
			}

			foreach (var chord in notationMeasure.Chords) {
				Color noteColor = chord.DebugColor ?? color;

				MusicNotationDuration duration = chord.Duration;

				float tieOffsetX = 0;
				// The difference of two CalculatePositionX calls at 0, passed to every note head
				// as a horizontal shift.
				float offsetXTie = CalculatePositionX(tieOffsetX) - CalculatePositionX(0);

				int noteHeadSpriteIndex = duration.NoteHeadIndex;

				Vector2 noteSize = CalculateNoteSize(chord);

				// draw note heads
				foreach (var sheetNote in chord.Notes) {
					DrawNoteHeadSprite(chord, noteHeadSpriteIndex, sheetNote, noteSize, offsetXTie, noteColor);
				}

				// draw dots
				foreach (var dot in chord.Dots) {
					DrawDotSprite(chord, noteSize.x, dot, noteColor);
				}

				// rest
				if (chord.Duration.IsRest) {
					DrawRest(chord.Duration.BaseDuration, new Vector2(CalculatePositionX(chord.Displacement), 0), noteColor);
				}
				else {
					// Ledger lines
					DrawLedgerLines(chord.LineTop, chord.Displacement, noteSize.x, noteColor);
					DrawLedgerLines(chord.LineBottom, chord.Displacement, noteSize.x, noteColor);

					DrawAccidents(chord, noteSize.x, noteColor);

					// draw ties
					if (chord.TieNext != null) {
						float tieNextDisplacement = CalculatePositionX(chord.TieNext.Displacement);
						int tieNextStemDirection = chord.TieNext.StemDirection;
						int tieNextHasOffset = chord.TieNext.HasOffset;
						DrawTieForChord(chord, tieNextDisplacement, tieNextStemDirection, tieNextHasOffset, noteColor);
					}

					// A tie from the previous measure starts at a negative x equal to the distance
					// left over at the end of that measure. This relies on the previous measure
					// having built its commands first.
					if (chord.TieWithPreviousMeasure && previousMeasure != null && previousMeasure.lastChord != null) {
						float tieNextDisplacement = -previousMeasure.lastNoteDistanceFromEnd;
						int tieNextStemDirection = previousMeasure.lastChord.StemDirection;
						int tieNextHasOffset = previousMeasure.lastChord.HasOffset;
						DrawTieForChord(chord, tieNextDisplacement, tieNextStemDirection, tieNextHasOffset, noteColor);
					}

					// add column
					DrawStem(chord, noteSize.x, color, out var note);

					// flags
					int flagCount = chord.Duration.FlagCount;
					// Chords in a beam chain get beams instead of flags. Only the chord that has a
					// BeamNext draws, so each beam segment is drawn once.
					if (flagCount > 0) {
						// beam
						if (chord.BeamNext != null || chord.BeamPrevious != null) {
							if (chord.BeamNext != null) {
								DrawBeam(chord, color, noteSize.x);
							}
						}
						else { // flag
							DrawFlags(flagCount, rect.min + note, chord.StemDirection, color);
						}
					}
				}
			}

			// Saved after drawing, so the next measure's tie can reach back to this measure's last
			// chord.
			if (notationMeasure.Chords.Count > 0) {
				lastChord = notationMeasure.Chords[notationMeasure.Chords.Count - 1];
				lastNoteDistanceFromEnd = width - CalculatePositionX(lastChord.Displacement);
			}

			foreach (var tripletGroup in notationMeasure.TripletGroups) {
				DrawTriplet(tripletGroup);
			}
		}
	}
}
