/*
 * Three note naming choices: Indian, Western, or none.
 */
namespace Component_MusicView.Viewer
{
    public enum ScoreNoteNameMode
    {
        Indian,
        Western,
        None
    }
}
