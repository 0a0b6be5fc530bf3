/*
 * Adds, clears and reads the MusicXML part numbers assigned to one channel of a SongData, using
 * the score list when score is true and the tab list otherwise. Each method works on the first
 * assignment whose channel number matches. Adding creates the assignment when none exists, and
 * clearing removes it once both of its lists are empty.
 */
using System.Linq;

namespace Ongaku.Data
{
    public static class SongDataMusicXmlExtensions
    {
        #region Public Methods

        public static void AddMusicXmlAssignment(this SongData songData,
                                                 int channel,
                                                 int part,
                                                 bool score)
        {
            // If a channel has more than one entry, only the first is used.
            SongData.MusicXmlAssignment assignment
                = songData.MusicXml.FirstOrDefault(a => a.ChannelNumber
                                                     == channel);

            if(assignment == null)
            {
                assignment = new SongData.MusicXmlAssignment(channel);
                songData.MusicXmlAdd(assignment);
            }

            if(score)
            {
                // Adding a part already in the chosen list changes nothing and raises no event.
                if(!assignment.Score.Contains(part))
                {
                    assignment.ScoreAdd(songData,
                                        part);
                }
            }
            else if(!assignment.Tab.Contains(part))
            {
                assignment.TabAdd(songData,
                                  part);
            }
        }

        public static void ClearMusicXmlAssignments(this SongData songData,
                                                    int channel,
                                                    bool score)
        {
            SongData.MusicXmlAssignment assignment
                = songData.MusicXml.FirstOrDefault(a => a.ChannelNumber
                                                     == channel);

            if(assignment == null)
            {
                return;
            }

            if(score)
            {
                assignment.ScoreClear(songData);
            }
            else
            {
                assignment.TabClear(songData);
            }

            // Clearing one list keeps the entry while the other list still holds parts; clearing
            // score on an entry with tab parts [2] keeps it.
            if(assignment.ScoreCount == 0
            && assignment.TabCount == 0)
            {
                songData.MusicXmlRemove(assignment);
            }
        }

        public static int[] GetMusicXmlAssignments(this SongData songData,
                                                   int channel,
                                                   bool score)
        {
            SongData.MusicXmlAssignment assignment
                = songData.MusicXml.FirstOrDefault(a => a.ChannelNumber
                                                     == channel);

            if(assignment == null)
            {
                // Returns null, not an empty array, both when the channel has no entry and when
                // the chosen list is empty, so callers must check for null.
                return null;
            }

            if(score)
            {
                if(assignment.ScoreCount > 0)
                {
                    // ToArray returns a new array, so changing the result does not change the
                    // assignment.
                    return assignment.Score.ToArray();
                }
            }
            else if(assignment.TabCount > 0)
            {
                return assignment.Tab.ToArray();
            }

            return null;
        }

        #endregion
    }
}
