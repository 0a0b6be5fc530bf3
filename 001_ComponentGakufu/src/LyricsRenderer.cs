/*
 * Collects lyric syllables note by note and later draws them together with the hyphens and
 * extender lines that join them. AddIfNeeded has to see notes in score order. It creates a
 * LyricView per lyric, gives it a lane, and keeps open words and extenders keyed by staff and lane
 * until a later lyric completes them. Render runs once positions are set: it closes any extenders
 * still open, then draws hyphens between the syllables of finished words and extender lines onto
 * the measure canvases. Clear resets all of this state.
 */
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
	public class LyricsRenderer
	{
		private readonly List<Extender> extenders = new List<Extender>();
		private readonly Dictionary<string, Extender> extendersTemporary = new Dictionary<string, Extender>();
		/// <summary>
		/// Maps a lyric's name and number to the lane where it was first seen.
		/// </summary>
		private readonly Dictionary<string, int> lanes = new Dictionary<string, int>();
		private readonly List<Word> words = new List<Word>();
		private readonly Dictionary<string, Word> wordsTemporary = new Dictionary<string, Word>();

		public void AddIfNeeded(
			MusicFont musicFont,
			Note note,
			NoteView noteView)
		{
			if (note.Lyrics == null || note.Lyrics.Length == 0)
			{
				return;
			}

			for (var i = 0; i < note.Lyrics.Length; i++)
			{
				var lyric = note.Lyrics[i];

				// Create lyric view

				var text = lyric.GetText();

				// Without an id, the lane is the lyric's index in the note's list. With an id, the
				// first occurrence fixes the lane and later ones reuse it, even when they are
				// listed at another index.
				var lane = i;
				var laneId = lyric.GetNameAndNumber();
				if (!string.IsNullOrEmpty(laneId))
				{
					if (lanes.ContainsKey(laneId))
					{
						lane = lanes[laneId];
					}
					else
					{
						lanes[laneId] = i;
					}
				}

				var lyricView = new LyricView(musicFont, text, noteView, null);
				lyricView.LaneIndex = lane;
				lyricView.Staff = noteView.FirstNotehead.Staff;
				lyricView.Position.x = 18.5f;
				lyricView.Position.y = lyricView.Staff.Middle;
				// DefaultY is in tenths of a space, and positive values move the lyric up: -80
				// with a space height of 10 puts it 80 units below Top.
				if (lyric.Position.DefaultY != null)
				{
					lyricView.OverrideY = lyricView.Staff.Top
					                      - (lyric.Position.DefaultY.Value * 0.1f * musicFont.SpaceHeight);
				}

				noteView.MeasureView.LyricViews.Add(lyricView);
				noteView.StaffView.Items.Add(lyricView);

				// Create word

				var staffIndex = noteView.FirstNotehead.StaffIndex;
				var key = CalculateKey(staffIndex, lane);

				var syllabic = lyric.GetSyllabic();
				if (syllabic != Syllabic.None)
				{
					AddSyllabic(key, lyricView, syllabic);
				}

				// Create extender

				if (extendersTemporary.TryGetValue(key, out var extender))
				{
					extender.Stop = lyricView;
					extenders.Add(extender);
					extendersTemporary.Remove(key);
				}

				// This runs after the closing step above, so one lyric can end the previous
				// extender in its staff and lane and start a new one.
				if (lyric.Extend != null)
				{
					var newExtender = new Extender
					{
						Start = lyricView,
						Lane = lane
					};

					extendersTemporary[key] = newExtender;
				}
			}
		}

		public void Clear()
		{
			words.Clear();
			wordsTemporary.Clear();
			extenders.Clear();
			extendersTemporary.Clear();
			lanes.Clear();
		}

		public void Render(MusicFont musicFont)
		{
			CloseRemainingExtenders();

			var hyphenThickness = musicFont.SpaceHeight
			                      * musicFont.EngravingDefaults.LyricLineThickness
			                      * 0.75f;
			// Hyphens are 15 units long and drawn at 0.75 of the engraving lyric line thickness.
			var hyphenLength = 15.0f;

			foreach (var word in words)
			{
				if (word.Syllables.Count <= 1)
				{
					continue;
				}

				for (var i = 0; i < word.Syllables.Count - 1; i++)
				{
					var left = word.Syllables[i];
					var right = word.Syllables[i + 1];

					var rightStart = new Vector2(left.Right, left.Position.y);
					rightStart += left.NoteView.Position;
					rightStart += left.NoteView.Column.Position;

					// The next syllable's left edge is shifted by the distance between the two
					// measures, so both ends are in the left syllable's measure coordinates.
					var leftStart = new Vector2(right.Left, right.Position.y);
					leftStart += right.NoteView.Position;
					leftStart += right.NoteView.Column.Position;

					var measureView = left.NoteView.MeasureView;
					leftStart.x += measureView.DistanceTo(right.NoteView.MeasureView);

					// When the next measure starts a new system and the next syllable lies past
					// this measure, the gap is cut at this measure's right edge, and the hyphen is
					// moved one space further left below.
					var multimeasure = measureView.NextMeasureView != null
					                   && measureView.System != measureView.NextMeasureView.System
					                   && leftStart.x > measureView.Width;
					if (multimeasure)
					{
						leftStart.x = measureView.Width;
					}

					// The hyphen is centred in the gap and raised by 0.35 space; a gap from 100 to
					// 160 gives a line from 122.5 to 137.5.
					var mid = new Vector2((rightStart.x + leftStart.x) * 0.5f, rightStart.y);

					var start = mid;
					start.x -= hyphenLength * 0.5f;

					var end = mid;
					end.x += hyphenLength * 0.5f;
					end.y -= musicFont.SpaceHeight * 0.35f;

					start.y = end.y;

					if (multimeasure)
					{
						var spaceHeight = musicFont.SpaceHeight;
						start.x -= spaceHeight;
						end.x -= spaceHeight;
					}

					var hyphen = VectorLine.Horizontal(start, end, hyphenThickness);
					measureView.VectorCanvas.Add(hyphen);
				}
			}

			foreach (var extender in extenders)
			{
				var start = extender.Start;
				var startMeasure = start.NoteView.MeasureView;

				var endMeasure = startMeasure;

				// The extender starts 44 units left of the syllable's right edge, at the
				// syllable's y.
				var startPos = new Vector2(start.Right - 44.0f, start.Position.y);
				startPos += start.NoteView.Position;
				startPos += start.NoteView.Column.Position;

				var endPos = startPos;

				// With a stop lyric, the line ends 37 units past the column before the stop. If
				// the stop is in the first column, it ends past the last column of the previous
				// measure, or at the stop's left edge when there is no previous measure. Without a
				// stop, it runs to the last column of the start measure, and has zero length if
				// the start is already there.
				if (extender.Stop != null)
				{
					var stop = extender.Stop;
					endMeasure = stop.NoteView.MeasureView;

					var previousColumn = stop.NoteView.Column.PreviousColumn;
					if (previousColumn != null)
					{
						endPos.x = previousColumn.Position.x + 37.0f;
					}
					else if (stop.NoteView.MeasureView.PrevMeasureView != null)
					{
						var lastColumn = stop.NoteView.MeasureView.PrevMeasureView.Columns.LastOrDefault();
						if (lastColumn != null)
						{
							endMeasure = lastColumn.MeasureView;
							endPos.x = lastColumn.Position.x + 37.0f;
						}
					}
					else
					{
						endPos.x = stop.Left
						           + stop.NoteView.Position.x
						           + stop.NoteView.Column.Position.x;
					}
				}
				else
				{
					var startColumn = start.NoteView.Column;
					var endColumn = start.NoteView.MeasureView.Columns.LastOrDefault();
					if (endColumn != null && startColumn != endColumn)
					{
						endPos.x = endColumn.Position.x + 37.0f;
					}
				}

				MeasureView.RenderMultiMeasureSpan(
					startMeasure, startPos, endMeasure, endPos,
					-musicFont.SpaceHeight * 1.25f, -musicFont.SpaceHeight * 0.5f,
					(m, s, e, i, c) =>
					{
						var vectorLine = VectorLine.Horizontal(s, e, hyphenThickness);
						m.VectorCanvas.Add(vectorLine);
					});
			}
		}

		private static string CalculateKey(int staffIndex, int lyricIndex)
		{
			return staffIndex + "_" + lyricIndex;
		}

		private void AddSyllabic(string key, LyricView lyricView, Syllabic syllabic)
		{
			// Begin replaces any open word under the same key. Middle and End are dropped when no
			// word is open, and End moves the word to the finished list.
			var hasKey = wordsTemporary.ContainsKey(key);

			// Start new word
			if (syllabic == Syllabic.Begin)
			{
				var word = new Word();
				word.Syllables.Add(lyricView);
				wordsTemporary[key] = word;
			}
			// Continue word
			else if (syllabic == Syllabic.Middle)
			{
				if (hasKey)
				{
					var word = wordsTemporary[key];
					word.Syllables.Add(lyricView);
				}
			}
			// End word
			else if (syllabic == Syllabic.End)
			{
				if (hasKey)
				{
					var word = wordsTemporary[key];
					word.Syllables.Add(lyricView);
					words.Add(word);
					wordsTemporary.Remove(key);
				}
			}
		}

		private void CloseRemainingExtenders()
		{
			foreach (var pair in extendersTemporary)
			{
				extenders.Add(pair.Value);
			}

			extendersTemporary.Clear();
		}

		private class Extender
		{
			public int Lane;
			public LyricView Start;
			public LyricView Stop;
		}

		private class Word
		{
			public readonly List<LyricView> Syllables = new List<LyricView>();
		}
	}
}
