/*
 * Records one key signature per staff for each measure, as a fifths count, and then answers
 * lookups by measure and staff. Initialize walks the measures in order. Within a measure, the
 * first key found for each staff is kept. Staves without a key copy the previous measure's value
 * when that measure had one. Get falls back to lower-numbered staves and finally to zero fifths.
 */
using System.Collections.Generic;
using Component_MusicXml;

namespace Component_Gakufu
{
    public class KeysData
    {
        private const int DefaultKeySignature = 0;
        private readonly List<StaffKey> measures = new List<StaffKey>();

        public int Get(int measure, int staff)
        {
            int? keySignature = this.measures[measure].Get(staff);

            return keySignature ?? DefaultKeySignature;
        }

        public void Initialize(IEnumerable<MeasureData> measuresData)
        {
            StaffKey previousStaff = null;
            foreach (MeasureData measureData in measuresData)
            {
                StaffKey keys = new StaffKey();
                this.measures.Add(keys);
                foreach (MeasureElementData element in measureData.Elements)
                {
                    Attributes attribute = element.Object as Attributes;
                    if (attribute?.Keys == null)
                    {
                        continue;
                    }

                    foreach (Key key in attribute.Keys)
                    {
                        // key.Number is 1-based, and a missing number means local staff 0.
                        int staffIndex = measureData.ScoreData.Staves.GetIndex(element.Part, (key.Number ?? 1) - 1);
                        // Only the first key seen for a staff within a measure is kept; later ones
                        // in the same measure are ignored.
                        if (!keys.ContainsKey(staffIndex))
                        {
                            // A key with no fifths value counts as 0.
                            keys[staffIndex] = key.Fifths ?? DefaultKeySignature;
                        }
                    }
                }
                for (int i = 0; i < measureData.ScoreData.Staves.Count; i++)
                {
                    if (keys.ContainsKey(i) || previousStaff == null)
                    {
                        continue;
                    }

                    // If the previous measure also had no key for this staff, the entry stays
                    // missing and Get falls back to a lower staff.
                    if (previousStaff.ContainsKey(i))
                    {
                        keys[i] = previousStaff[i];
                    }
                }

                previousStaff = keys;
            }
        }

        private class StaffKey : Dictionary<int, int>
        {
            /// <summary>
            /// Walks down from the requested staff: with a key only on staff 0, Get(2) tries 2,
            /// then 1, and returns staff 0's value.
            /// </summary>
            public int? Get(int staff)
            {
                for (; staff >= 0; staff--)
                {
                    if (TryGetValue(staff, out int keySignature))
                    {
                        return keySignature;
                    }
                }

                return null;
            }
        }
    }
}
