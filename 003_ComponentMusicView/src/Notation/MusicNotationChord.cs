/*
 * Holds the notes that sound together at one bucket position in a measure, plus tie and beam links
 * to neighbouring chords and stem and beam heights in staff-line units, where 1.0 is one line
 * higher and 2 is the centre line. Notes come in through Add, and InitializeEnharmonics then sorts
 * them and sets LineBottom, LineTop and LineFurthestFromCenter, which InitializeStem reads.
 * DisplaceNotesInChordToAvoidOverlap reads the StemDirection that InitializeStem writes, so it
 * must run after it, as the beam group code does. InitializeGuitarAndBassNotes maps every note to
 * a string and fret. TurnRest turns the chord into a rest on the centre line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Component_MusicView.Notation
{
	public class MusicNotationChord
	{
		public readonly MusicNotationMeasure Measure;
		public readonly MusicNotationAccidentalGroup AccidentalGroup = new MusicNotationAccidentalGroup();
		/// <summary>
		/// Staff lines that get an augmentation dot, filled by InitializeDots.
		/// </summary>
		public readonly HashSet<int> Dots = new HashSet<int>();
		public readonly MusicNotationDuration Duration = new MusicNotationDuration();

		/// <summary>
		/// BeamStart and BeamEnd are the beam heights at the group's first and last chord; the beam
		/// group code sets StemEnd between them by Displacement.
		/// </summary>
		public float BeamEnd;
		public MusicNotationChord BeamNext;
		public MusicNotationChord BeamPrevious;
		public float BeamStart;
		public Color? DebugColor;
		public bool HideFromTab;
		/// <summary>
		/// Bucket position inside the measure that Displacement is computed from.
		/// </summary>
		public int Index;
		public float SoundDuration;
		/// <summary>
		/// 1 means the stem points up and -1 means down; rests and empty chords use 1.
		/// </summary>
		public int StemDirection;

		public float StemEnd;
		public float StemStart;
		public MusicNotationChord TieNext;
		public MusicNotationChord TiePrevious;
		public bool TieWithPreviousMeasure;
		private readonly List<MusicNotationNote> notes = new List<MusicNotationNote>();
		/// <summary>
		/// Pitch numbers already added, so Add keeps only one note per pitch.
		/// </summary>
		private HashSet<int> alreadyUsedNotes = new HashSet<int>();

		public MusicNotationChord(MusicNotationMeasure measure)
		{
			this.Measure = measure;
		}

		public int Count => this.notes.Count;

		/// <summary>
		/// Fraction of the measure: Index 8 with 16 buckets gives 0.5.
		/// </summary>
		public float Displacement => Index / (float) Measure.BucketCount;

		public bool HasAccidentals => this.AccidentalGroup.AccidentalsCount > 0;

		public bool HasDots => this.Dots.Count > 0;

		/// <summary>
		/// A flag is drawn only when no beam links this chord on either side.
		/// </summary>
		public bool HasFlag => this.BeamNext == null && this.BeamPrevious == null && this.Duration.FlagCount > 0 && !this.Duration.IsRest;

		/// <summary>
		/// Despite the name this is an int: it equals StemDirection when some note was pushed
		/// sideways, otherwise 0.
		/// </summary>
		public int HasOffset { get; private set; }

		public bool IsTriplet => this.Duration.IsTriplet;

		public float LineBottom { get; private set; }

		public float LineFurthestFromCenter { get; private set; }

		public float LineTop { get; private set; }

		public IList<MusicNotationNote> Notes => this.notes;

		public void Add(MusicNotationNote musicNotationNote)
		{
			// A second note with the same pitch is ignored silently.
			if (this.alreadyUsedNotes.Contains(musicNotationNote.Note))
			{
				return;
			}

			this.alreadyUsedNotes.Add(musicNotationNote.Note);
			this.notes.Add(musicNotationNote);
		}

		/// <summary>
		/// Carries over only the line extents, SoundDuration and the notes, each cloned for the new
		/// owner; ties, beams, stem values, Duration, Dots and Index start at their defaults, and
		/// the clone's pitch set starts empty.
		/// </summary>
		public MusicNotationChord Clone(MusicNotationMeasure measure)
		{
			MusicNotationChord clone = new MusicNotationChord(measure);
			clone.LineFurthestFromCenter = this.LineFurthestFromCenter;
			clone.LineTop = this.LineTop;
			clone.LineBottom = this.LineBottom;
			clone.SoundDuration = this.SoundDuration;

			foreach (MusicNotationNote note in this.notes)
			{
				clone.notes.Add(note.Clone(clone));
			}

			return clone;
		}

		public void DisplaceNotesInChordToAvoidOverlap()
		{
			int offsetDirection = this.StemDirection;
			bool chordHasUnisons = false;
			if (offsetDirection == -1)
			{
				int multiple = 0;
				// overlapping note offset down
				for (int noteIndex = this.notes.Count - 2; noteIndex >= 0; noteIndex--)
				{
					if (Mathf.Abs(this.notes[noteIndex].Line - this.notes[noteIndex + 1].Line) <= 0.75f)
					{
						// Toggling keeps a cluster of seconds from all shifting to the same side.
						multiple = 1 - multiple;
						chordHasUnisons = true;
					}
					else
					{
						multiple = 0;
					}

					this.notes[noteIndex].OffsetX = multiple * offsetDirection;
				}

				// Every note is marked when any clash occurred, not only the shifted notes.
				for (int noteIndex = 0; noteIndex < this.notes.Count; noteIndex++)
				{
					this.notes[noteIndex].IsPartOfChordWithOffset = chordHasUnisons;
				}
			}
			else if (offsetDirection == 1)
			{
				int multiple = 0;
				// overlapping note offset up
				for (int noteIndex = 1; noteIndex < this.notes.Count; noteIndex++)
				{
					if (Mathf.Abs(this.notes[noteIndex].Line - this.notes[noteIndex - 1].Line) <= 0.75f)
					{
						multiple = 1 - multiple;
						chordHasUnisons = true;
					}
					else
					{
						multiple = 0;
					}

					this.notes[noteIndex].OffsetX = multiple * offsetDirection;
				}

				for (int noteIndex = 0; noteIndex < this.notes.Count; noteIndex++)
				{
					this.notes[noteIndex].IsPartOfChordWithOffset = chordHasUnisons;
				}
			}

			this.HasOffset = chordHasUnisons ? offsetDirection : 0;
		}

		public void InitializeDots()
		{
			if (!this.Duration.IsDot)
			{
				return;
			}

			if (this.Duration.IsRest)
			{
				this.Dots.Add(this.Duration.FullNoteIndex >= 5 ? 3 : 2);
			}
			else
			{
				// can't just be notes[0]/"lowest note" because of chords and unison notes
				foreach (MusicNotationNote note in this.notes)
				{
					int floorLine = Mathf.FloorToInt(note.Line);
					this.Dots.Add(this.Dots.Contains(floorLine) ? floorLine - 1 : floorLine);
				}
			}
		}

		/// <summary>
		/// Sorting must come first, because the bottom and top lines are read from the first and
		/// last notes; an empty chord keeps its earlier line values.
		/// </summary>
		public void InitializeEnharmonics(bool? preferFlats)
		{
			if (this.notes.Count > 0)
			{
				this.notes.Sort(MusicNotationHelper.SortFromLowToHighNote);

				MusicNotationHelper.FixEnharmonicsWhenNotesAreOnSameLine(this.notes, preferFlats);

				this.LineFurthestFromCenter = this.GetFurthestNoteFromCenter().Line;
				this.LineBottom = this.notes[0].Line;
				this.LineTop = this.notes[this.notes.Count - 1].Line;
			}
		}

		/// <summary>
		/// Places every note on a six-string guitar and a four-string bass with frets up to 20.
		/// Notes are grouped per string, and notes whose string index falls outside that range are
		/// left out of the groups. Clashes on one string are then resolved.
		/// </summary>
		public void InitializeGuitarAndBassNotes()
		{
			foreach (MusicNotationNote musicNote in this.notes)
			{
				GuitarHelper.NoteToFretboard(GuitarHelper.StandardTuning, musicNote.Note, 20, out musicNote.GuitarNote.GuitarString, out musicNote.GuitarNote.GuitarFret, false);
				GuitarHelper.NoteToFretboard(GuitarHelper.BassTuning, musicNote.Note, 20, out musicNote.BassNote.GuitarString, out musicNote.BassNote.GuitarFret, false);
			}

			List<List<MusicNotationNote>> guitarChord = new List<List<MusicNotationNote>>();
			List<List<MusicNotationNote>> bassChord = new List<List<MusicNotationNote>>();

			for (int i = 0; i < 6; i++)
			{
				guitarChord.Add(new List<MusicNotationNote>());
			}

			for (int i = 0; i < 4; i++)
			{
				bassChord.Add(new List<MusicNotationNote>());
			}

			foreach (MusicNotationNote musicNote in this.notes)
			{
				if (musicNote.GuitarNote.GuitarString >= 0 && musicNote.GuitarNote.GuitarString < 6)
				{
					guitarChord[musicNote.GuitarNote.GuitarString].Add(musicNote);
				}

				if (musicNote.BassNote.GuitarString >= 0 && musicNote.BassNote.GuitarString < 4)
				{
					bassChord[musicNote.BassNote.GuitarString].Add(musicNote);
				}
			}

			this.RemoveMultipleNotesOnSameString(20, guitarChord, false);
			this.RemoveMultipleNotesOnSameString(20, bassChord, true);
		}

		/// <summary>
		/// An empty chord gets an up stem from the centre line to the centre line.
		/// </summary>
		public void InitializeStem(int direction)
		{
			// sanity check for rests
			if (this.notes.Count == 0)
			{
				this.StemDirection = 1;
				this.StemStart = this.StemEnd = 2;
				return;
			}

			this.StemDirection = direction;

			float stemStartLine = direction == 1 ? this.LineBottom : this.LineTop;
			int flagCount = this.Duration.FlagCount;
			float stemEndLine = direction == 1 ? this.LineTop : this.LineBottom;
			float stemLength = 3.5f;

			// make it less extreme with lower stems
			float minimumStemLength = flagCount == 2 ? 3 : 2.5f;

			// The stem shortens toward the minimum as its end note moves past the centre in the
			// stem direction and reaches it 3 lines out. Going up from LineTop 3.5: distance 1.5,
			// progress 0.5, length Lerp(3.5, 2.5, 0.5) = 3, end 6.5.
			if ((direction == 1 && stemEndLine > 2) || (direction == -1 && stemEndLine < 2))
			{
				float distanceFromCenter = Mathf.Abs(stemEndLine - 2);
				float lerpProgress = Mathf.Clamp(distanceFromCenter / 3, 0, 1);
				stemLength = Mathf.Lerp(stemLength, minimumStemLength, lerpProgress);
			}

			// longer stems for notes with three or more flags
			stemLength += flagCount >= 3 ? 1 * (flagCount - 2) : 0;

			float stemLocalEndY = stemEndLine + (direction * stemLength);

			// stems reach at least the center line
			if ((direction == 1 && stemLocalEndY < 2) || (direction == -1 && stemLocalEndY > 2))
			{
				stemLocalEndY = 2f;
			}

			this.StemStart = stemStartLine;
			this.StemEnd = stemLocalEndY;
		}

		/// <summary>
		/// Both tie neighbours are unlinked first so they no longer point at this chord. The chord
		/// is then emptied and put on the centre line.
		/// </summary>
		public void TurnRest()
		{
			this.Duration.IsRest = true;

			if (this.TiePrevious != null)
			{
				this.TiePrevious.TieNext = null;
			}

			if (this.TieNext != null)
			{
				this.TieNext.TiePrevious = null;
			}

			this.TiePrevious = null;
			this.TieNext = null;
			this.notes.Clear();
			this.StemDirection = 1;
			this.StemStart = this.StemEnd = 2;
			this.LineFurthestFromCenter = this.LineBottom = this.LineTop = 2;
		}

		private MusicNotationNote GetFurthestNoteFromCenter()
		{
			float noteFurthestFromCenterDistance = float.NegativeInfinity;
			int noteFurthestFromCenterIndex = -1;

			for (int i = 0; i < this.Count; i++)
			{
				MusicNotationNote note = this.notes[i];
				float distanceFromCenterLine = Mathf.Abs(2 - note.Line);

				if (distanceFromCenterLine > noteFurthestFromCenterDistance)
				{
					noteFurthestFromCenterDistance = distanceFromCenterLine;
					noteFurthestFromCenterIndex = i;
				}
			}

			MusicNotationNote furthestOutNote = this.notes[noteFurthestFromCenterIndex];
			return furthestOutNote;
		}

		/// <summary>
		/// Walks strings from the highest index down, so a note moved to a lower string is checked
		/// again there. On each string the highest fret stays, and each other note moves to the
		/// next lower index with the tuning difference added to its fret. Past maxFret, or on
		/// string 0, the note gets string -1 and leaves the tab.
		/// </summary>
		private void RemoveMultipleNotesOnSameString(int maxFret, List<List<MusicNotationNote>> chord, bool isBass)
		{
			int guitarChordCount = chord.Count;

			// must be reversed since we might be adding a note to a lower string (and thus looking at it another time)
			for (int stringIndex = guitarChordCount - 1; stringIndex >= 0; stringIndex--)
			{
				List<MusicNotationNote> notesOnString = chord[stringIndex];

				if (isBass)
				{
					notesOnString.Sort((a, b) => a.BassNote.GuitarFret.CompareTo(b.BassNote.GuitarFret));
				}
				else
				{
					notesOnString.Sort((a, b) => a.GuitarNote.GuitarFret.CompareTo(b.GuitarNote.GuitarFret));
				}

				// the lowest string can't move notes any further
				if (stringIndex == 0)
				{
					while (notesOnString.Count > 1)
					{
						if (isBass)
						{
							notesOnString[0].BassNote.GuitarString = -1;
						}
						else
						{
							notesOnString[0].GuitarNote.GuitarString = -1;
						}

						notesOnString.RemoveAt(0);
					}
				}
				else
				{
					while (notesOnString.Count > 1)
					{
						MusicNotationNote note = notesOnString.First();
						notesOnString.RemoveAt(0);

						// calculate the note's equivalent fret for the next string
						// if too high, drop it
						if (isBass)
						{
							note.BassNote.GuitarFret += GuitarHelper.BassTuning[stringIndex] - GuitarHelper.BassTuning[stringIndex - 1];

							if (note.BassNote.GuitarFret > maxFret)
							{
								note.BassNote.GuitarString = -1;
								continue;
							}

							note.BassNote.GuitarString -= 1;
						}
						else
						{
							note.GuitarNote.GuitarFret += GuitarHelper.StandardTuning[stringIndex] - GuitarHelper.StandardTuning[stringIndex - 1];

							if (note.GuitarNote.GuitarFret > maxFret)
							{
								note.GuitarNote.GuitarString = -1;
								continue;
							}

							note.GuitarNote.GuitarString -= 1;
						}

						List<MusicNotationNote> toStringMinusOne = chord[stringIndex - 1];

						toStringMinusOne.Add(note);
					}
				}
			}
		}
	}
}
