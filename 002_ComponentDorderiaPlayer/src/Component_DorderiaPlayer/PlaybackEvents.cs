/*
 * A static event bus through which the player UI reports user actions and state changes. Trigger
 * passes an event kind and an optional boxed value to every subscriber of Event. When more than
 * one value is needed, it is packed into a Pair.
 */
using System;

namespace Component_DorderiaPlayer
{
    public static class PlaybackEvents
    {
        public enum Events
        {
            SongLoaded,
            PlaybackState,
            Seek,
            PlaybackLooped,
            LoopMode,
            LoopRange,
            Transpose,
            NotationTranspose,
            Speed,
            Metronome,
            Zoom,
            Channel,
            Mode,
            VolumePopup,
            Volume,
            Mute,
            Solo,
            SettingsPopup,
            NotationStyle,
            AutoHide,
            HelpPopup,
            SongInfoPopup,
            InfoPopup,
            KaraokeMode,
            KaraokePlaybackState,
            KaraokeSeek,
            KaraokeRecord,
            KaraokeVolume,
            KaraokePan,
            KaraokeNudge,
            KaraokeReverb,
            KaraokeShare,
            KaraokeHelpPopup
        }

        /// <summary>
        /// A two-field payload, such as play state plus position or speed plus effective tempo.
        /// Listeners have to cast the object back to the exact generic type used by the sender. For
        /// example, Pair&lt;bool, int&gt;{A=true, B=3} prints as "True, 3".
        /// </summary>
        public struct Pair<TA, TB>
        {
            public TA A;
            public TB B;

            public override string ToString()
            {
                return this.A + ", " + this.B;
            }
        }

        public static event Action<PlaybackEvents.Events, object> Event;

        public static void Trigger(PlaybackEvents.Events type, object value = null)
        {
            // With no subscribers, Trigger does nothing, so UI code can raise events whether or
            // not anything is listening.
            if (PlaybackEvents.Event != null)
            {
                PlaybackEvents.Event(type, value);
            }
        }
    }
}
