/*
 * Gathers practice-session analytics for one user into a single PlayAnalytics record by listening
 * to playback events on the EventBus. Initialize must run before any event arrives, because it
 * creates the record that every handler writes to and subscribes the instance. Opening the
 * playback panel sets the song and lesson IDs and restarts the timers. Play-enabled toggles then
 * mark listening intervals that add to playAlongTime. Duration events add to totalPracticeTime and
 * save the running totals through PlayerPreferencesManager. Flags for full song, recording,
 * metronome and loop are only ever set to true here and are cleared only through ResetCounters.
 */
using System.Collections.Generic;
using UnityEngine;
using briraTix.Dalnodex;
using briraTix.Dalnodex.Models;
using System;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Events;

namespace briraTix.Dalnodex.DalnodexAnalytics
{
    public class PlaybackAnalyticsManager : IEventListener<OnSendPlaybackPanelOpenedOrClosed>,
        IEventListener<OnSendPlayedFullSong>,
        IEventListener<OnKaroakeShare>,
        IEventListener<OnLoopPlayed>,
        IEventListener<OnSpeedChanged>,
        IEventListener<OnSendPlaybackPanelDuration>, 
        IEventListener<OnMetronomeOn>,
        IEventListener<OnSendPlayEnabled>
    {
        public PlayAnalytics playAnalytics;
        public UserSong userSong;
        public System.DateTime playStartTime;
        /// <summary>
        /// CurrentSessionTime is the reference point for getSessionDuration, and StartListening
        /// marks where the current play interval began.
        /// </summary>
        DateTime CurrentSessionTime, StartListening;
        string CurrentlyListeningToSongId;
        enum State { PLAY, PAUSE }
        /// <summary>
        /// Until a panel-open or play event sets it, this holds the enum default, PLAY, since PLAY
        /// is the first member.
        /// </summary>
        State playState;
        private static PlaybackAnalyticsManager instance;

        public PlaybackAnalyticsManager() { }

        public static PlaybackAnalyticsManager Instance
        {
            get
            {
                // Created lazily on first access; the public constructor still lets callers build
                // separate instances that share nothing with this one.
                return instance ?? (instance = new PlaybackAnalyticsManager());
            }
        }
        public void Initialize(string email)
        {
            // sectionLoops starts empty so the loop handler can scan and append without a null
            // check.
            playAnalytics = new PlayAnalytics() { userEmail = email, sectionLoops = new List<Section>() };
            CurrentSessionTime = DateTime.Now;
            // Subscribing registers every IEventListener interface this class implements, so each
            // HandleEvent below starts receiving its event.
            EventBus.Instance.Subscribe(this);
        }

        public void ResetCounters()
        {
            var d = JsonUtility.ToJson(playAnalytics);
            playAnalytics.ResetCounters();
        }

        #region IEventListeners
        public void HandleEvent(OnSendPlaybackPanelOpenedOrClosed message)
        {
            // An open starts a fresh session for the given song, while a close only logs the
            // current totals.
            if (message.Opened)
            {
                playAnalytics.songID = message.Song.SongInfo.ServerGUID;
                playAnalytics.lessonID = message.Song.SongInfo.LessonServerGUID;
                playStartTime = DateTime.Now;
                CurrentSessionTime = DateTime.Now;
                // Starts paused so no play-along time counts until an OnSendPlayEnabled event with
                // Enabled true arrives.
                playState = State.PAUSE;

                playAnalytics.formatedDateOfPratice = playStartTime.ToString("yyyy-MM-dd HH:mm:ss");
                playAnalytics.playAlongTime = 0;

            }
            else
            {
                Debug.Log(" PbAM total Practice Time Playback Closed " + playAnalytics.totalPracticeTime +
                    " playAlong " + playAnalytics.playAlongTime);
            }
        }

        public int getSessionDuration(System.DateTime p_endTime)
        {
            TimeSpan timespan = p_endTime.Subtract(CurrentSessionTime);
            Debug.Log("getSessionDuration " + CurrentSessionTime + "   " + p_endTime);
            // Example: start 10:00:00 and end 10:02:30.6 gives 150.6 seconds, which
            // Convert.ToInt32 rounds to 151. The result replaces totalPracticeTime rather than
            // adding to it.
            playAnalytics.totalPracticeTime = Convert.ToInt32(timespan.TotalSeconds);
            Debug.Log(" getSessionDuration totalPracticeTime  " + playAnalytics.totalPracticeTime);
            return playAnalytics.totalPracticeTime;
        }

        public void accumulatetPlayAlongDuration(float p_duration)
        {
            // Adds only while playing, truncating the seconds. StartListening is reset so a later
            // pause measures only from this point.
            if (playState == State.PLAY)
            {
                playAnalytics.playAlongTime += (int)p_duration;
                StartListening = DateTime.Now;
            }
        }

        void IEventListener<OnSendPlayedFullSong>.HandleEvent(OnSendPlayedFullSong message)
        {
            playAnalytics.playedFullSong = true;
        }

        void IEventListener<OnKaroakeShare>.HandleEvent(OnKaroakeShare message)
        {
            playAnalytics.recordingCreated = true;          
        }

        void IEventListener<OnSendPlayEnabled>.HandleEvent(OnSendPlayEnabled message)
        {
            if (message.Enabled)
            {
                playState = State.PLAY;
                StartListening = DateTime.Now;
            }
            else
            {
                playState = State.PAUSE;
                // On pause, the time since StartListening is added with its fraction dropped, so
                // 12.9 seconds adds 12.
                TimeSpan timespan = DateTime.Now.Subtract(StartListening);
                Debug.Log("PAM: __t " + timespan.TotalSeconds);
                playAnalytics.playAlongTime += (int)timespan.TotalSeconds;
                Debug.Log("Playback AnalyticsManager OnSendPlayEnabled " + message.Enabled + " playAlongTime " + playAnalytics.playAlongTime);
            }
        }

        void IEventListener<OnMetronomeOn>.HandleEvent(OnMetronomeOn message)
        {
            Debug.Log("Metronome turned On Event ");
            playAnalytics.usedMetronome = true;
        }

        void IEventListener<OnSendPlaybackPanelDuration>.HandleEvent(OnSendPlaybackPanelDuration message)
        {
            // Convert.ToInt32 rounds while accumulatetPlayAlongDuration casts, so a Duration of
            // 7.6 adds 8 to totalPracticeTime but only 7 to playAlongTime when playing.
            playAnalytics.totalPracticeTime += Convert.ToInt32(message.Duration);            
            accumulatetPlayAlongDuration(message.Duration);
            Debug.Log("PlaybackAnalytics Manager OnSendPlaybackPanel Total Practice Time " + playAnalytics.totalPracticeTime +
                " playalong time " + playAnalytics.playAlongTime);
            // Saves the cumulative totals, keyed by email, song, lesson and the event's timestamp
            // in yyyy-MM-dd HH:mm:ss form.
            PlayerPreferencesManager.UpdateSessionData(playAnalytics.userEmail,
                message.Song.SongInfo.ServerGUID,
                message.Song.SongInfo.LessonServerGUID,
                message.DateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                playAnalytics.totalPracticeTime,
                playAnalytics.playAlongTime);
         }

        void IEventListener<OnLoopPlayed>.HandleEvent(OnLoopPlayed message)
        {
            playAnalytics.loopedSection = true;
            // A loop is recorded only once per exact start and end pair, found by a linear scan of
            // the loops already stored.
            bool match = false;
            foreach (Section loop in playAnalytics.sectionLoops)
            {
                if (loop.StartSection == message.loopStart && loop.EndSection == message.loopEnd)
                {
                    match = true;
                    break;
                }
            }
            if (!match)
            {
                var section = new Section() { StartSection = message.loopStart, EndSection = message.loopEnd };
                playAnalytics.sectionLoops.Add(section);
            }
        }

        void IEventListener<OnSpeedChanged>.HandleEvent(OnSpeedChanged message)
        {
            // Only the latest speed and tempo are kept, each change overwriting the last.
            playAnalytics.speed = message.speedValue;
            playAnalytics.tempo = message.tempoValue;
        }

        #endregion
    }
}
