/*
 * Builds slurs from slur start, continue and stop notations and draws them as cubic Bezier curves.
 * AddIfNeeded has to see noteheads in score order. It keeps open slurs keyed by part, staff and
 * slur number, and appends each non-rest note without a slur notation to the open slurs of its
 * staff, so the curve can clear it. A stop moves the slur to the finished list. Render turns that
 * list into curves once positions are known, passing each to RenderMultiMeasureSpan, whose
 * callback creates one curve per call. Clear resets both collections.
 */
using System.Collections.Generic;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
	public class SlursRenderer
	{
		private readonly Dictionary<string, SlurData> registry = new Dictionary<string, SlurData>();
		private readonly List<SlurData> slurs = new List<SlurData>();

		/// <summary>
		/// The curve bends toward direction times the perpendicular of start to end; with start
		/// left of end and y growing down, -1 bends upward. Control points lean 40% from that
		/// perpendicular toward the chord. Their distance is height times a factor from 0.15 to 1
		/// that grows with chord length.
		/// </summary>
		public static VectorBezier CreateSlurView(
			Vector2 start,
			Vector2 end,
			int direction,
			float height,
			float thickness,
			IEnumerable<Vector2> collisionPoints)
		{
			var dir = end - start;
			var magnitude = dir.magnitude;
			dir.Normalize();

			var side = new Vector2(-dir.y * direction, dir.x * direction);

			var p = 0.4f;

			var startDir = Vector2.Lerp(side, dir, p).normalized;
			var endDir = Vector2.Lerp(side, -dir, p).normalized;

			var sa = ScaleSlurHeight(magnitude, height);

			var controlStart = start + (startDir * height * sa);
			var controlEnd = end + (endDir * height * sa);

			if (controlStart.x < start.x)
			{
				controlStart.x = start.x;
			}

			if (controlEnd.x > end.x)
			{
				controlEnd.x = end.x;
			}

			if (collisionPoints != null)
			{
				// The interior points go to the helper together with the control points by
				// reference, so the helper can change the curve around them.
				BezierHelper.Collision(ref controlStart, ref controlEnd, collisionPoints, -direction);
			}

			var slur = new VectorBezier(start, controlStart, controlEnd, end, thickness);

			// Chords shorter than the height get the thinner taper.
			if (magnitude < height)
			{
				slur.ThicknessModifier = ThicknessModifierSmall;
			}
			else
			{
				slur.ThicknessModifier = ThicknessModifierRegular;
			}

			return slur;
		}

		/// <summary>
		/// A notehead with any slur notation is never also appended as an interior note.
		/// </summary>
		public void AddIfNeeded(NoteheadView noteheadView)
		{
			var note = noteheadView.Note;
			var staffIndex = noteheadView.StaffIndex;
			var partIndex = noteheadView.NoteView.Part;

			var haveSlur = false;

			// Add slur to registry

			if (note.Notations != null)
			{
				foreach (var notation in note.Notations)
				{
					if (notation.Values == null)
					{
						continue;
					}

					foreach (var value in notation.Values)
					{
						var slur = value as Slur;
						if (slur == null)
						{
							continue;
						}

						var key = CalculateKey(partIndex, staffIndex, slur);
						Add(key, noteheadView, partIndex, staffIndex, slur.Type, slur.Orientation);

						haveSlur = true;
					}
				}
			}

			// Add notes to existing slurs

			if (!haveSlur
			    && registry.Count != 0
			    && !noteheadView.NoteView.IsRest)
			{
				// Interior notes join every open slur with the same staff index. SlurData.Add
				// ignores a NoteView it already holds, so a chord's noteheads count once.
				foreach (var pair in registry)
				{
					if (pair.Value.StaffIndex == staffIndex)
					{
						pair.Value.Add(noteheadView.NoteView);
					}
				}
			}
		}

		public void Clear()
		{
			registry.Clear();
			slurs.Clear();
		}

		public void Render(MusicFont font)
		{
			foreach (var slurData in slurs)
			{
				var startNote = slurData.Notes[0];
				var stopNote = slurData.Notes[slurData.Notes.Count - 1];

				var grace = startNote.IsGrace || stopNote.IsGrace;

				var start = startNote.Position + startNote.Column.Position;
				var end = stopNote.Position + stopNote.Column.Position;

				// Ends are pulled 4 units inward, then moved right by a share of the notehead
				// width. Over slurs use the full width when Direction is 1 and half otherwise;
				// under slurs use half when Direction is 1 and none otherwise.
				start.x += 4.0f;
				end.x -= 4.0f;

				int slurDirection;
				if (slurData.Orientation != null)
				{
					slurDirection = slurData.Orientation == OverUnder.Under ? -1 : 1;
				}
				else
				{
					slurDirection = 1;
				}

				var startStemDirection = startNote.Direction;
				var stopStemDirection = stopNote.Direction;

				float startModifier;
				float stopModifier;
				if (slurDirection == 1)
				{
					startModifier = startStemDirection == 1 ? 1.0f : 0.5f;
					stopModifier = stopStemDirection == 1 ? 1.0f : 0.5f;
				}
				else
				{
					startModifier = startStemDirection == 1 ? 0.5f : 0.0f;
					stopModifier = stopStemDirection == 1 ? 0.5f : 0.0f;
				}

				start.x += startNote.NoteheadWidth * startModifier;
				end.x += stopNote.NoteheadWidth * stopModifier;

				// Grace notes attach at their extremes without the stem, and others include the
				// stem. Both ends and the interior points then move 0.35 space away from the
				// notes.
				if (grace)
				{
					if (slurDirection == 1)
					{
						start.y = startNote.TopWithoutStem;
						end.y = stopNote.TopWithoutStem;
					}
					else
					{
						start.y = startNote.BottomWithoutStem;
						end.y = stopNote.BottomWithoutStem;
					}
				}
				else
				{
					if (slurDirection == 1)
					{
						start.y = startNote.TopWithStem;
						end.y = stopNote.TopWithStem;
					}
					else
					{
						start.y = startNote.BottomWithStem;
						end.y = stopNote.BottomWithStem;
					}
				}

				var space = font.SpaceHeight * 0.35f;
				start.y += space * -slurDirection;
				end.y += space * -slurDirection;

				List<Vector2> collisionPoints = null;
				if (slurData.Notes.Count >= 3)
				{
					collisionPoints = new List<Vector2>();

					for (var i = 1; i < slurData.Notes.Count - 1; i++)
					{
						var note = slurData.Notes[i];
						var dist = note.Position + note.Column.Position;
						dist.y = slurDirection == 1
							? note.Top
							: note.Bottom;

						dist.y += space * -slurDirection;

						collisionPoints.Add(dist);
					}
				}

				// With a space height of 20, the height is 50, and ScaleSlurHeight gives 0.15 for
				// chords up to 12.5, 1 from 150 on, and 0.575 at 81.25.
				var height = font.SpaceHeight * 2.5f;
				var thickness = font.SpaceHeight * font.EngravingDefaults.SlurMidpointThickness;
				MeasureView.RenderMultiMeasureSpan(
					startNote.MeasureView,
					start,
					stopNote.MeasureView,
					end,
					-font.SpaceHeight * 1.0f,
					-font.SpaceHeight * 0.5f,
					(m, s, e, i, c) =>
					{
						// The sign is flipped because CreateSlurView bends upward for -1, so an
						// over slur (1) passes -1.
						var slurView = CreateSlurView(
							s,
							e,
							-slurDirection,
							height,
							thickness,
							collisionPoints);

						slurView.Sprite = font.AntiAliasLineSprite;
						m.VectorCanvas.Add(slurView);
						m.UpdateExtraWidth(Mathf.Max(s.x, e.x));
					});
			}
		}

		private static string CalculateKey(int partIndex, int staffIndex, Slur slur)
		{
			var number = slur.Number;
			return partIndex + "_" + staffIndex + "_" + number;
		}

		private static float ScaleSlurHeight(float distance, float spaceHeight)
		{
			var minDist = spaceHeight * 0.25f;
			var maxDist = spaceHeight * 3.0f;

			var clamped = Mathf.Clamp(distance, minDist, maxDist);
			var t = (clamped - minDist) / (maxDist - minDist);

			return Mathf.Lerp(0.15f, 1.0f, t);
		}

		/// <summary>
		/// mid rises linearly from 0 at the ends to 1 at t 0.5. The factor therefore goes from 0.45
		/// at the ends to 1.0 in the middle, with t 0.25 giving 0.725; the small variant peaks at
		/// 0.625.
		/// </summary>
		private static float ThicknessModifierRegular(float t)
		{
			float mid;
			if (t <= 0.5f)
			{
				mid = t * 2.0f;
			}
			else
			{
				mid = (1.0f - t) * 2.0f;
			}

			return Mathf.SmoothStep(0.45f, 1.0f, mid);
		}

		private static float ThicknessModifierSmall(float t)
		{
			float mid;
			if (t <= 0.5f)
			{
				mid = t * 2.0f;
			}
			else
			{
				mid = (1.0f - t) * 2.0f;
			}

			return Mathf.SmoothStep(0.45f, 0.625f, mid);
		}

		private void Add(
			string key,
			NoteheadView note,
			int partIndex,
			int staffIndex,
			StartStopContinue slurType,
			OverUnder? orientation)
		{
			// Start replaces any open slur with the same key. Continue and Stop are dropped when
			// no slur is open.
			var hasKey = registry.ContainsKey(key);

			// Start new slur
			if (slurType == StartStopContinue.Start)
			{
				var slur = new SlurData();
				slur.PartIndex = partIndex;
				slur.StaffIndex = staffIndex;
				slur.Add(note.NoteView);
				slur.Orientation = orientation;
				registry[key] = slur;
			}
			// Continue slur
			else if (slurType == StartStopContinue.Continue)
			{
				if (hasKey)
				{
					var slur = registry[key];
					slur.Add(note.NoteView);
				}
			}
			// End slur
			else if (slurType == StartStopContinue.Stop)
			{
				if (hasKey)
				{
					var slur = registry[key];
					slur.Add(note.NoteView);
					slurs.Add(slur);
					registry.Remove(key);
				}
			}
		}

		private class SlurData
		{
			public OverUnder? Orientation;
			public int PartIndex;
			public int StaffIndex;
			public readonly List<NoteView> Notes = new List<NoteView>();

			public void Add(NoteView noteView)
			{
				if (!Notes.Contains(noteView))
				{
					Notes.Add(noteView);
				}
			}
		}
	}
}
