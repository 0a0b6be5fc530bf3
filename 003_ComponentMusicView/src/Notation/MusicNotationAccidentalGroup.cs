/*
 * Collects a chord's accidentals with Add. Initialize then gives each accidental a Column and an
 * OffsetX. Read these values and the column widths only after Initialize, and call it again after
 * any further Add. A column's width is that of its widest accidental.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Component_MusicView.Notation
{
    /// <summary>
    /// Accidentals of one chord, set out in columns: from the top down, each takes the first column
    /// where it stays three lines clear of the others.
    /// </summary>
    public class MusicNotationAccidentalGroup
    {
        readonly List<MusicNotationAccidental> accidentals = new List<MusicNotationAccidental>();
        readonly List<float> columnWidths = new List<float>();

        public IList<MusicNotationAccidental> Accidentals => accidentals;

        public int AccidentalsCount => accidentals.Count;

        public int ColumnCount => columnWidths.Count;

        public float TotalOffset => columnWidths.Sum();

        public void Add(int accidental, float line)
        {
            accidentals.Add(new MusicNotationAccidental { Accidental = accidental, Line = line });
        }

        public float GetColumnWidth(int column)
        {
            return columnWidths[column];
        }

        public void Initialize()
        {
            // Clearing the widths makes Initialize repeatable: each run rebuilds the columns from
            // scratch.
            columnWidths.Clear();
            var columns = new List<List<MusicNotationAccidental>>();
            foreach (var accidental in accidentals.OrderByDescending(a => a.Line))
            {
                var column = columns.FindIndex(c => c.All(other => Mathf.Abs(other.Line - accidental.Line) >= 3));
                if (column < 0)
                {
                    column = columns.Count;
                    columns.Add(new List<MusicNotationAccidental>());
                    columnWidths.Add(0);
                }

                columns[column].Add(accidental);
                accidental.Column = column;
                // Widths are 1.4 for a double flat (-2), 1 for a sharp (1), and 0.8 for every
                // other value.
                columnWidths[column] = Mathf.Max(columnWidths[column], accidental.Accidental == -2 ? 1.4f : accidental.Accidental == 1 ? 1f : 0.8f);
            }

            foreach (var accidental in accidentals)
            {
                // The offset sums the widths of all earlier columns. For example, with widths 1
                // and 0.8, column 1 gets 1 and column 0 gets 0.
                accidental.OffsetX = columnWidths.Take(accidental.Column).Sum();
            }
        }
    }
}
