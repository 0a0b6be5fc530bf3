/*
 * Draws mordent and horizontal turn ornaments; other ornament kinds are ignored. AddIfNeeded
 * records each such ornament found in a note's notations together with its NoteView. Render, run
 * once positions are set, builds an OrnamentView per record and adds it to the note's measure
 * canvas. Clear drops the records.
 */
using System.Collections.Generic;
using Component_MusicXml;

namespace Component_Gakufu
{
	public class OrnamentsRenderer
	{
		private readonly List<OrnamentInfo> ornaments = new List<OrnamentInfo>();

		public void AddIfNeeded(Note note, NoteView noteView)
		{
			if (note.Notations == null || note.Notations.Length == 0)
			{
				return;
			}

			foreach (var notation in note.Notations)
			{
				if (notation.Values == null || notation.Values.Length == 0)
				{
					continue;
				}

				foreach (var value in notation.Values)
				{
					var ornamentsNotation = value as Ornaments;
					if (ornamentsNotation != null && ornamentsNotation.Values != null && ornamentsNotation.Values.Length > 0)
					{
						foreach (var ornamentValue in ornamentsNotation.Values)
						{
							var mordent = ornamentValue as Mordent;
							if (mordent != null)
							{
								ornaments.Add(new OrnamentInfo
								{
									Note = noteView,
									Object = mordent,
								});
							}

							var turn = ornamentValue as HorizontalTurn;
							if (turn != null)
							{
								ornaments.Add(new OrnamentInfo
								{
									Note = noteView,
									Object = turn
								});
							}
						}
					}
				}
			}
		}

		public void Clear()
		{
			ornaments.Clear();
		}

		public void Render(MusicFont musicFont)
		{
			foreach (var ornament in ornaments)
			{
				OrnamentView vector = null;
				EmptyPlacement placement = null;

				var mordent = ornament.Object as Mordent;
				if (mordent != null)
				{
					vector = new OrnamentView(musicFont, mordent);
					placement = mordent;
				}

				var turn = ornament.Object as HorizontalTurn;
				if (turn != null)
				{
					vector = new OrnamentView(musicFont, turn);
					placement = turn;
				}

				if (vector != null)
				{
					var note = ornament.Note;

					var measureView = note.MeasureView;

					// By default the ornament sits 18.5 units right of the note's origin and 1.5
					// spaces above the staff top.
					vector.Position.x = note.Column.Position.x
					                    + note.Position.x
					                    + 18.5f;
					vector.Position.y = note.Staff.Top
					                    - (musicFont.SpaceHeight * 1.5f);

					// A DefaultY in tenths of a space overrides the height: 20 with a space height
					// of 10 gives Top - 20, two spaces above the top line.
					if (placement.Position.DefaultY != null)
					{
						vector.Position.y = note.Staff.Top
						                    - (placement.Position.DefaultY.Value
						                       / 10.0f
						                       * musicFont.SpaceHeight);
					}

					measureView.VectorCanvas.Add(vector);
				}
			}
		}

		private class OrnamentInfo
		{
			public NoteView Note;
			/// <summary>
			/// Holds either a Mordent or a HorizontalTurn, and Render tells them apart by type.
			/// </summary>
			public object Object;
		}
	}
}
