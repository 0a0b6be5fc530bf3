using UnityEngine;
using UnityEngine.UI;
using System;
using Component_MusicView.Notation;
using System.Collections.Generic;

namespace Component_MusicView.Viewer {
    /// <summary>
    /// Calculates how much space will be necessary to display the chord names, and
    /// reserves the space (adjusting positions, widths and contentWidth)
    /// </summary>
    public static class ChordSpaceHelper {
        public static float[] Calculate(MusicNotationMeasure notationMeasure, Func<float, float> calculatePositionX, ref float width, ref float contentWidth, Text label, List<MusicViewMeasureBucket> buckets) {
            // Calculate how much space will be necessary to display the chord names, and reserves the space (adjusting positions, widths and contentWidth)
            var length = notationMeasure.Harmonies.Count;

            // The extra slot holds the end of the measure with zero width, so the last chord is
            // also checked against the measure's end.
            var positions = new float[length + 1];
            var widths = new float[length + 1];

            for (var i = 0; i < length; i++) {
                positions[i] = calculatePositionX(notationMeasure.Harmonies[i].Displacement);
                // Each chord's width is its measured text plus 24 units of padding.
                widths[i] = TextMeasurements.Get(label, notationMeasure.Harmonies[i].Chord, 1 / 2f) + 24;
            }
            positions[length] = calculatePositionX(1);
            widths[length] = 0;


            // Check the overlapping between a chord and its next chord
            for (var i = 0; i < length; i++) {
                var a = positions[i] + widths[i];
                // This position may already have been shifted by an earlier overlap, so shifts add
                // up along the measure.
                var b = positions[i + 1];
                if (a <= b)
                    continue;


                // Example: a chord at 100 with width 60 against the next chord at 140 gives an
                // excess of 20, so the next chord moves to 160.
                var excess = a - b;

                MusicViewMeasureBucket foundBucket = null;
                foreach (var bucket in buckets) {
                    var innerOffset = notationMeasure.Harmonies[i].Displacement;
                    if (innerOffset >= bucket.DisplacementStart && innerOffset <= bucket.DisplacementEnd) {
                        foundBucket = bucket;
                        break;
                    }
                }

                // A chord whose displacement falls in no bucket keeps its overlap, and nothing
                // after it is shifted.
                if (foundBucket == null)
                    continue;

                foundBucket.Right += excess;

                // Propagate that overlapping -> adding extra space to the measure
                width += excess;
                contentWidth += excess;
                var j = i + 1;
                // Every later chord and the end slot move by the same excess to keep their
                // spacing.
                while (j <= length) {
                    positions[j] += excess;
                    j++;
                }
            }
            // The result has Harmonies.Count + 1 entries; the last one is the shifted end of the
            // measure.
            return positions;
        }
    }
}
