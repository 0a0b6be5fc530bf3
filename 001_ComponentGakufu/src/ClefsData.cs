/*
 * Builds, for each measure, a map from staff index to the clefs in effect at each tick, then
 * answers clef lookups by measure, staff and tick. Initialize must run first and walks the
 * measures in order. Clefs found in Attributes elements are recorded at their element's tick.
 * Every staff that lacks a clef at tick 0 then inherits the previous measure's last clef, or the
 * default clef in the first measure. Get indexes the resulting list by position, so its measure
 * argument is the measure's place in the sequence given to Initialize.
 */
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;

namespace Component_Gakufu
{
    public class ClefsData
    {
        /// <summary>
        /// A G-sign clef with the other two constructor arguments null, used when no earlier clef
        /// is known.
        /// </summary>
        private static readonly Clef DefaultClef = new Clef(ClefSign.G, null, null);
        private readonly List<MeasureClefs> measuresClefs = new List<MeasureClefs>();

        /// <summary>
        /// An empty map yields null; after Initialize this happens only for a measure with no
        /// staves and no clef entries.
        /// </summary>
        public Clef Get(int measure, int staff, int tick)
        {
            MeasureClefs staffClefs = this.measuresClefs[measure];
            if (staffClefs.Count == 0)
            {
                return null;
            }

            // A staff with no entry of its own falls back to staff 0's clefs.
            StaffClefs clefs = staffClefs.ContainsKey(staff) ? staffClefs[staff] : staffClefs[0];

            // When the tick lookup finds nothing, the staff's first recorded clef is used instead.
            return clefs.Get(tick) ?? clefs.First();
        }

        public void Initialize(IEnumerable<MeasureData> measures)
        {
            MeasureClefs previousClefs = null;
            MeasureData previousMeasure = null;
            foreach (MeasureData measureData in measures)
            {
                MeasureClefs thisClefs = new MeasureClefs();
                foreach (MeasureElementData element in measureData.Elements)
                {
                    Attributes attribute = element.Object as Attributes;
                    if (attribute?.Clefs == null)
                    {
                        continue;
                    }

                    foreach (Clef clef in attribute.Clefs)
                    {
                        // MusicXML staff numbers are 1-based: a clef numbered 2 maps to local
                        // staff 1, and a missing number means the first staff.
                        int number = clef.Number != null ? clef.Number.Value - 1 : 0;
                        int staffIndex = measureData.ScoreData.Staves.GetIndex(element.Part, number);
                        if (!thisClefs.ContainsKey(staffIndex))
                        {
                            thisClefs[staffIndex] = new StaffClefs();
                        }

                        // Several clefs on one staff are kept in element order, each at its own
                        // tick.
                        thisClefs[staffIndex].Add(clef, element.Tick);
                    }
                }

                // Gives each staff index below Staves.Count an entry holding a clef at tick 0; the
                // next measure relies on this when it reads previousClefs[i].
                for (int i = 0; i < measureData.ScoreData.Staves.Count; i++)
                {
                    if (thisClefs.ContainsKey(i))
                    {
                        // A clef change later in the measure leaves tick 0 empty, so the previous
                        // measure's last clef is added at tick 0. In the first measure
                        // the default clef is added instead.
                        Clef clef = thisClefs[i].Get(0);
                        if (clef == null)
                        {
                            Clef previousClef = previousClefs != null ? previousClefs[i].Last() : DefaultClef;
                            if (previousClef != null)
                            {
                                thisClefs[i].Add(previousClef, 0);
                            }
                        }
                    }
                    else
                    {
                        StaffClefs clefs = new StaffClefs();
                        thisClefs[i] = clefs;
                        if (previousMeasure != null)
                        {
                            // A staff with no clef in this measure copies the previous measure's
                            // last clef, falling back to the default.
                            clefs.Add(previousClefs[i].Last() ?? DefaultClef, 0);
                        }
                        else
                        {
                            clefs.Add(DefaultClef, 0);
                        }
                    }
                }

                // The list position equals the measure's order in the input, which is what Get's
                // measure argument indexes.
                this.measuresClefs.Add(thisClefs);
                previousClefs = thisClefs;
                previousMeasure = measureData;
            }
        }

        private class MeasureClefs : Dictionary<int, StaffClefs>
        {
        }

        private class StaffClefs : RangeList<Clef, int>
        {
        }
    }
}
