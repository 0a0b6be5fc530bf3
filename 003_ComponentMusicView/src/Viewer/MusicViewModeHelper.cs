/*
 * Extension methods sort a MusicViewMode into bass, score, tab and transposed-score groups.
 * Aliases share values with base members, so Score counts as StandardTrebleScore and BassScore as
 * TransposedBassScore, while Lyrics and Karaoke fall into none of the groups.
 */
namespace Component_MusicView.Viewer
{
    public static class MusicViewModeHelper
    {
        #region Methods

        /// <summary>
        /// Covers the bass tab too, so a mode can be both tab and bass.
        /// </summary>
        public static bool IsBass(this MusicViewMode mode)
        {
            return mode.Equals(MusicViewMode.StandardBassScore) || mode.Equals(MusicViewMode.TransposedBassScore) || mode.Equals(MusicViewMode.BassTab);
        }

        public static bool IsScore(this MusicViewMode mode)
        {
            return mode.Equals(MusicViewMode.StandardTrebleScore) || mode.Equals(MusicViewMode.StandardBassScore) || mode.Equals(MusicViewMode.TransposedTrebleScore) || mode.Equals(MusicViewMode.TransposedBassScore);
        }

        public static bool IsTab(this MusicViewMode mode)
        {
            return mode.Equals(MusicViewMode.GuitarTab) || mode.Equals(MusicViewMode.BassTab);
        }

        public static bool IsTransposedScore(this MusicViewMode mode)
        {
            return mode.Equals(MusicViewMode.TransposedTrebleScore) || mode.Equals(MusicViewMode.TransposedBassScore);
        }

        #endregion
    }
}
