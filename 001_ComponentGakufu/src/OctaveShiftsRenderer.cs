/*
 * Collects MusicXML octave-shift directions while the score is built and draws them afterwards as
 * brackets. Add pairs each Up or Down start with its matching Stop through registry. Completed
 * pairs move to octaveShifts, and a start that never gets a Stop stays in registry and is not
 * drawn. AddOrRemoveCurrentShift keeps a separate record of the shift active on each staff and
 * voice, which GetCurrentShift reads. Render reads column positions, so it belongs after layout.
 * Clear empties all three collections.
 */
using System.Collections.Generic;

using Component_MusicXml;

using UnityEngine;

namespace Component_Gakufu
{
    public class OctaveShiftsRenderer
    {
        /// <summary>
        /// Keyed by "staff_voice"; the value is the octave count with sign, negative for Down and
        /// positive for Up.
        /// </summary>
        readonly Dictionary<string, int> currentShifts = new Dictionary<string, int>();
        /// <summary>
        /// Completed start/stop pairs, in the order their Stop arrived.
        /// </summary>
        readonly List<Item> octaveShifts               = new List<Item>();
        /// <summary>
        /// Open starts waiting for a Stop. A second start with the same key replaces the first.
        /// </summary>
        readonly Dictionary<string, Item> registry     = new Dictionary<string, Item>();

        public void Add(Direction direction, OctaveShift octaveShift, MeasureColumnView column, int staffIndex)
        {
            string key     = CalculateKey(direction, octaveShift, staffIndex);
            bool containsKey = registry.ContainsKey(key);
            // Continue and any other types fall through both branches and change nothing.
            if (octaveShift.Type == UpDownStopContinue.Down || octaveShift.Type == UpDownStopContinue.Up)
            {
                registry[key] = new Item
                                {
                                    Start       = octaveShift,
                                    StaffIndex  = staffIndex,
                                    StartColumn = column,
                                };
            }
            else if (octaveShift.Type == UpDownStopContinue.Stop && containsKey)
            {
                Item item = registry[key];
                item.End                      = octaveShift;
                item.EndColumn                = column;
                // Records whether the Stop direction has a positive offset. Render uses this to
                // extend the bracket past the stop column.
                item.EndShiftHasPositiveOffset = direction.Offset != null && (int) direction.Offset.Value > 0;
                octaveShifts.Add(item);
                // Removing the entry lets a later start with the same key open a fresh pair.
                registry.Remove(key);
            }
        }

        public void AddOrRemoveCurrentShift(Direction direction, OctaveShift octaveShift, int staffIndex)
        {
            string voice = direction.Voice ?? "1";
            // Unlike the pairing key, this one leaves out number and size. Only one shift is
            // tracked per staff and voice: a new start overwrites it and any Stop clears it.
            string key   = staffIndex + "_" + voice;
            if (octaveShift.Type == UpDownStopContinue.Down || octaveShift.Type == UpDownStopContinue.Up)
            {
                int mult = octaveShift.Type == UpDownStopContinue.Down ? -1 : 1;
                // Sizes 15 and 22 mean two and three octaves. Every other size, including 8,
                // counts as one. For example, Up with size 15 stores 2.
                int size = octaveShift.Size == 15 ? 2 :
                           octaveShift.Size == 22 ?    3 : 1;
                currentShifts[key] = size * mult;
            }
            else if (octaveShift.Type == UpDownStopContinue.Stop)
            {
                currentShifts.Remove(key);
            }
        }

        public void Clear()
        {
            registry.Clear();
            octaveShifts.Clear();
            currentShifts.Clear();
        }

        public int GetCurrentShift(int staffIndex, int voice)
        {
            // When no shift is active, there is no need to build a key string.
            if (currentShifts.Count == 0)
            {
                return 0;
            }
            int value;
            return currentShifts.TryGetValue(staffIndex + "_" + voice, out value) ? value : 0;
        }

        public void Render(MusicFont musicFont)
        {
            foreach (Item item in octaveShifts)
            {
                Item         currentItem  = item;
                MeasureView  startMeasure = item.StartColumn.MeasureView;
                // This may move to the next column below, so startMeasure and
                // endColumn.MeasureView can differ.
                MeasureColumnView endColumn = item.EndColumn;
                float offsetExtra = 0;
                // Only add the extra offset if it's positive.
                if (item.EndShiftHasPositiveOffset)
                {
                    // Is there another column in this measure?
                    if (endColumn.NextColumn != null)
                    {
                        // If there is another column in this measure, end it at the
                        // next column.
                        endColumn = endColumn.NextColumn;
                    }
                    else
                    {
                        // If this is the last column in the measure, end it further to
                        // the right.
                        offsetExtra += musicFont.SpaceHeight * 3;
                    }
                }

                // Clearing DefaultX makes the horizontal position come from the columns. The
                // change stays on the parsed OctaveShift objects.
                item.Start.Position.DefaultX = null;
                item.End.Position.DefaultX   = null;
                // Pull the vertical offset 16 units toward the staff for this render only.
                float? defaultY = item.Start.Position.DefaultY;
                if (item.Start.Position.DefaultY != null)
                {
                    if (item.Start.Position.DefaultY.Value > 0)
                    {
                        item.Start.Position.DefaultY -= 16;
                    }
                    else if (item.Start.Position.DefaultY.Value < 0)
                    {
                        item.Start.Position.DefaultY += 16;
                    }
                }

                Vector2 start = DirectionsRenderer.CalculateDirectionViewPosition(musicFont, item.StartColumn,
                                                                                  item.Start.Position, null,
                                                                                  item.StaffIndex, 0, null);
                item.Start.Position.DefaultY = defaultY;
                Vector2 end =
                    DirectionsRenderer.CalculateDirectionViewPosition(musicFont, endColumn, item.End.Position, null,
                                                                      item.StaffIndex, offsetExtra, null);
                // Pulls both ends left, the end more than the start.
                start.x -= 32;
                end.x   -= 48;
                // Make sure they're not (almost) on top of each other.
                if (startMeasure == endColumn.MeasureView && end.x < start.x + 96)
                {
                    end.x = start.x + 96;
                }

                MeasureView.RenderMultiMeasureSpan(startMeasure, start, endColumn.MeasureView, end,
                                                   -musicFont.SpaceHeight * 1.25f, 0,
                                                   (m, s, e, i, c) =>
                                                   {
                                                       // Start.Size is passed as the glyph number. The end
                                                       // hook is drawn only when i equals c - 1, and
                                                       // parentheses are drawn whenever i is not 0.
                                                       var view = new OctaveShiftView(musicFont, s, e, currentItem.Start.Size, currentItem.Start.Type == UpDownStopContinue.Up, i == c - 1,
                                                                                             i != 0);
                                                       m.VectorCanvas.Add(view);
                                                   });
            }
        }

        /// <summary>
        /// Number and size are both part of the key, so only a Stop with the same staff, voice,
        /// number and size closes a start.
        /// </summary>
        static string CalculateKey(Direction direction, OctaveShift octaveShift, int staffIndex)
        {
            int number   = octaveShift.Number;
            int size     = octaveShift.Size;
            string voice = direction.Voice ?? "1";
            return staffIndex + "_" + voice + "_" + number + "_" + size;
        }

        class Item
        {
            public OctaveShift End;
            public MeasureColumnView EndColumn;
            public bool EndShiftHasPositiveOffset;
            public int StaffIndex;

            public OctaveShift Start;
            public MeasureColumnView StartColumn;
        }
    }
}
