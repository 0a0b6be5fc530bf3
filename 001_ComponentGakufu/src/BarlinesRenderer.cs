/*
 * Places barline views on a measure's vector canvas and changes the measure's padding, width and
 * margins to make room for them. Render adds a left barline only when the measure data has one,
 * and it always adds a right barline. ConvertToSystemStart replaces any existing left barline with
 * one built with the system-start flag set.
 */
using UnityEngine;
using Component_MusicXml;


namespace Component_Gakufu
{
  public static class BarlinesRenderer
  {
    public static void ConvertToSystemStart(MeasureView measureView, MusicFont musicFont, PartsData staves)
    {
      // clear left padding
      if (measureView.LeftBarline != null)
      {
        // Take back the padding the old barline added before removing it, so the new barline's
        // width is not counted twice.
        measureView.AddLeftPadding(-measureView.LeftBarline.Size.x);
        measureView.VectorCanvas.Remove(measureView.LeftBarline);
        measureView.LeftBarline = null;
      }


      Barline data = measureView.MeasureData.Barlines.Left;
      BarlineView barlineView = null;

      if (data != null)
      {
        // A barline with no bar style falls back to Regular and keeps its repeat data.
        barlineView = new BarlineView(musicFont, data.BarStyle ?? BarStyle.Regular, data.Repeat, staves, true);
      }
      else
      {
        barlineView = new BarlineView(musicFont, BarStyle.Regular, null, staves, true);
      }

      barlineView.Position = new Vector2(measureView.leftMargin - barlineView.OffsetLeft, 0);
      measureView.VectorCanvas.Add(barlineView);
      measureView.AddLeftPadding(barlineView.Size.x);

      measureView.LeftBarline = barlineView;


      // For a dashed barline with dots in a measure that has a header, a regular barline is drawn
      // at the margin. The dashed one moves past the header by header width + its own width + one
      // space. The header shifts left by the space plus that width.
      if (barlineView.BarStyle == BarStyle.Dashed && barlineView.HasDots)
      {
        if (measureView.Header != null)
        {
          float space = musicFont.SpaceHeight;

          measureView.AddLeftPadding(space);
          measureView.Header.Position.x -= space;

          var secondBarlineView = new BarlineView(musicFont, BarStyle.Regular, null, staves, true);
          secondBarlineView.Position = new Vector2(measureView.leftMargin - secondBarlineView.OffsetLeft, 0);
          measureView.VectorCanvas.Add(secondBarlineView);
          barlineView.Position.x += measureView.Header.Size.x + barlineView.Size.x + space;
          measureView.Header.Position.x -= barlineView.Size.x;
        }
      }
    }


    public static void Render(MeasureView measureView, MusicFont musicFont, PartsData staves, bool isSystemStart)
    {
      var data = measureView.MeasureData.Barlines.Left;
      if (data != null)
      {
        BarlineView barlineView = new BarlineView(musicFont, data.BarStyle ?? BarStyle.Regular, data.Repeat, staves, isSystemStart);
        barlineView.Position = new Vector2(measureView.leftMargin - barlineView.OffsetLeft, 0);
        measureView.VectorCanvas.Add(barlineView);
        measureView.AddLeftPadding(barlineView.Size.x);

        measureView.LeftBarline = barlineView;
      }


      data = measureView.MeasureData.Barlines.Right;
      BarlineView rightBarlineView = null;

      if (data != null)
      {
        rightBarlineView = new BarlineView(musicFont, data.BarStyle ?? BarStyle.Regular, data.Repeat, staves, false);
      }
      else
      {
        rightBarlineView = new BarlineView(musicFont, BarStyle.Regular, null, staves, false);
      }

      measureView.RightBarline = rightBarlineView;
      // The right barline is placed at the width the measure has before it grows.
      rightBarlineView.Position = new Vector2(measureView.Width + rightBarlineView.OffsetRight, 0);
      measureView.VectorCanvas.Add(rightBarlineView);
      // The measure and its right margin grow by the barline's width, and the next measure's group
      // is moved by the negative of that width.
      var offset = rightBarlineView.Size.x;
      measureView.Width += offset;
      measureView.rightMargin += offset;

      if (measureView.NextMeasureView != null)
      {
        measureView.NextMeasureView.MoveBeforeMeasureGroup(-offset);
      }
    }
  }
}
