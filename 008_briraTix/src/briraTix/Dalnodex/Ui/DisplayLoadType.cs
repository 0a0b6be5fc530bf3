/*
 * Three ways a display can be loaded: fresh, reloaded, or on return from playback.
 */
namespace briraTix.Dalnodex.Ui
{
    public enum DisplayLoadType
    {
        LOAD,
        RELOAD,
        BACK_FROM_PLAYBACK
    }
}
