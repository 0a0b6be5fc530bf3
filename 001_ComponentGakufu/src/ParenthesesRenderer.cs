/*
 * Puts a pair of parenthesis sprites around each notehead of every note that requests them, and
 * adds both sprites to the note's measure canvas.
 */
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
	public static class ParenthesesRenderer
	{
		public static void Render(ScoreView scoreView, MusicFont musicFont)
		{
			foreach (var measure in scoreView.Measures)
			{
				foreach (var column in measure.Columns)
				{
					foreach (var noteView in column.Notes)
					{
						if (noteView.ParenthesesRequest)
						{
							foreach (var notehead in noteView.Noteheads)
							{
								RenderParentheses(notehead, musicFont);
							}
						}
					}
				}
			}
		}

		private static void RenderParentheses(
			NoteheadView noteheadView,
			MusicFont musicFont)
		{
			var noteView = noteheadView.NoteView;
			var measureView = noteView.MeasureView;

			// Create sprites

			var leftSprite = musicFont.Noteheads.ParenthesisLeftSprite;
			var rightSprite = musicFont.Noteheads.ParenthesisRightSprite;

			var position = noteView.Column.Position
			               + noteView.Position
			               + new Vector2(0.0f, noteheadView.Position.y);

			var leftImage = new VectorSprite(leftSprite, position);
			var rightImage = new VectorSprite(rightSprite, position);

			// Update position

			var margin = musicFont.SpaceHeight * 0.125f;
			leftImage.Position.x -= noteView.LeftWidth + leftImage.Size.x + margin;
			rightImage.Position.x += noteView.RightWidth + margin;

			// Add to measure

			measureView.VectorCanvas.Add(leftImage);
			measureView.VectorCanvas.Add(rightImage);
		}
	}
}
