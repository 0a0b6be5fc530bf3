/*
 * Draws ledger lines for notes lying above or below their staff, and for whole and half rests
 * placed off it. For each column of each measure, the ordinary notes are handled together, each
 * grace note separately at its own scale, and rests last. CalculateLedgerLines merges noteheads
 * into per-staff lists of lines, widening each line to cover every notehead that needs it.
 * RenderLedgerLines then turns those lists into horizontal vector lines on the measure's canvas.
 */
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
	public static class LedgerLinesRenderer
	{
		public static void Render(ScoreView scoreView, MusicFont musicFont)
		{
			foreach (var measure in scoreView.Measures)
			{
				foreach (var column in measure.Columns)
				{
					RenderColumn(measure, column, musicFont);
					RenderColumnGraces(measure, column, musicFont);
					RenderWholeHalfRestLedgers(musicFont, column);
				}
			}
		}

		/// <summary>
		/// Returns, per staff index, the lines below the staff at index 0 and those above at index
		/// 1. Each list is ordered outward from the staff, with Left and Right in column
		/// coordinates; rests are skipped.
		/// </summary>
		private static Dictionary<int, List<LedgerLine>[]> CalculateLedgerLines(
			IEnumerable<NoteheadView> noteheads)
		{
			var registry = new Dictionary<int, List<LedgerLine>[]>();

			foreach (var notehead in noteheads)
			{
				if (notehead.NoteView.IsRest)
				{
					continue;
				}

				var staff = notehead.Staff;
				var topLimit = ((float)staff.Lines / 2.0f) + 0.5f;
				var topLine = notehead.Line >= topLimit;
				var line = topLine
				           ? Mathf.FloorToInt(notehead.Line)
				           : Mathf.CeilToInt(notehead.Line);
				if (line >= 1 && line <= staff.Lines)
				{
					continue;
				}

				var staffIndex = notehead.StaffIndex;
				List<LedgerLine>[] type;
				if (!registry.TryGetValue(staffIndex, out type))
				{
					type = new List<LedgerLine>[2];
					type[0] = new List<LedgerLine>();
					type[1] = new List<LedgerLine>();
					registry[staffIndex] = type;
				}

				var currentCount = type[topLine ? 1 : 0];

				var left = notehead.Left + notehead.NoteView.Position.x;
				var right = notehead.Right + notehead.NoteView.Position.x;

				var length = currentCount.Count;
				var target = topLine
				              ? line - staff.Lines
				              : Mathf.Abs(line) + 1;
				// Lines recorded by earlier noteheads are widened to span this one, and the next
				// loop appends only the lines beyond them.
				for (var i = 0; i < target; i++)
				{
					if (i >= length)
					{
						break;
					}

					var t = currentCount[i];
					if (left < t.Left)
					{
						t.Left = left;
					}

					if (right > t.Right)
					{
						t.Right = right;
					}
				}

				for (var i = length; i < target; i++)
				{
					currentCount.Add(new LedgerLine
					{
						Left = left,
						Right = right
					});
				}
			}

			return registry;
		}

		private static void RenderColumn(
			MeasureView measure,
			MeasureColumnView column,
			MusicFont musicFont)
		{
			if (column.Notes.Count == 0)
			{
				return;
			}

			var registry = CalculateLedgerLines(column.Notes.SelectMany(n => n.Noteheads));

			RenderLedgerLines(measure, column, musicFont, registry, 1.0f);
		}

		private static void RenderColumnGraces(
			MeasureView measure,
			MeasureColumnView column,
			MusicFont musicFont)
		{
			if (column.GraceNotes.Count == 0)
			{
				return;
			}

			foreach (var note in column.GraceNotes)
			{
				var registry = CalculateLedgerLines(note.Noteheads);

				RenderLedgerLines(measure, column, musicFont, registry, note.ScaleModifier);
			}
		}

		private static void RenderLedgerLines(
			MeasureView measure,
			MeasureColumnView column,
			MusicFont musicFont,
			Dictionary<int, List<LedgerLine>[]> registry,
			float scale)
		{
			var vectorGroup = new VectorGroup();

			// Lines reach 9.25 units past the notehead edges; the scale shrinks both this overhang
			// and the thickness for grace notes.
			var extension = 9.25f * scale;
			var thickness = musicFont.SpaceHeight
			                * musicFont.EngravingDefaults.LegerLineThickness
			                * scale;

			foreach (var pair in registry)
			{
				var staff = measure.Staves[pair.Key];
				var data = pair.Value;

				for (var j = 0; j < 2; j++)
				{
					// Lines below the staff step from Bottom by one space each, and lines above
					// step from Top the other way, so the first line lands one space outside the
					// staff.
					var y = j == 0
					        ? staff.Bottom
					        : staff.Top;

					var space = staff.SpaceHeight * (j == 0 ? 1 : -1);

					foreach (var line in data[j])
					{
						y += space;

						var left = new Vector2(
							column.Position.x + line.Left - extension,
							y);

						var right = new Vector2(
							column.Position.x + line.Right + extension,
							y);

						var vectorLine = VectorLine.Horizontal(left, right, thickness);
						vectorGroup.Items.Add(vectorLine);
					}
				}
			}

			// The group goes to the front of the canvas, and only when it holds at least one line.
			if (vectorGroup.Items.Count > 0)
			{
				measure.VectorCanvas.Insert(0, vectorGroup);
			}
		}

		private static void RenderWholeHalfRestLedgers(
			MusicFont musicFont,
			MeasureColumnView column)
		{
			var thickness = musicFont.SpaceHeight * musicFont.EngravingDefaults.LegerLineThickness;

			foreach (var noteView in column.Notes)
			{
				if (!noteView.IsRest)
				{
					continue;
				}

				if (noteView.NoteType != NoteTypeValue.Whole
				    && noteView.NoteType != NoteTypeValue.Half)
				{
					continue;
				}

				var notehead = noteView.Noteheads[0];

				var line = notehead.Line;
				// A rest with Line between 0.85 and Lines + 0.15 counts as on the staff. Any other
				// gets one line at its own y, 9.25 wider on each side, appended to the canvas.
				if (line > 0.85f && line < noteView.Staff.Lines + 0.15f)
				{
					continue;
				}

				float left = column.Position.x
				             + noteView.Position.x
				             + notehead.Position.x
				             - notehead.LeftWidth;

				float right = column.Position.x
				              + noteView.Position.x
				              + notehead.Position.x
				              + notehead.RightWidth;

				var leftV = new Vector2(
					left - 9.25f,
					notehead.Position.y);

				var rightV = new Vector2(
					right + 9.25f,
					notehead.Position.y);

				var newVectorLine = VectorLine.Horizontal(leftV, rightV, thickness);
				noteView.MeasureView.VectorCanvas.Add(newVectorLine);
			}
		}

		private class LedgerLine
		{
			public float Left;
			public float Right;
		}
	}
}
