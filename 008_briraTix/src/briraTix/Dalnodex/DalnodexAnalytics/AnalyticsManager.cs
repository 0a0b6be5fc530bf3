/*
 * Records analytics events by writing each one as a single log line with its name and values, and
 * times one engagement session. A lazily created singleton serves all callers.
 * TrackTimeEngage(true) starts a session and TrackTimeEngage(false) ends it. LogoutEvent logs the
 * session length that GetEngagementSession computes.
 */
using System;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.DalnodexAnalytics
{
    /// <summary>
    /// The app's analytics events, written to the log, and the time the user has been engaged since the last login.
    /// </summary>
    public class AnalyticsManager : AnalyticsManagerInterface
    {
        private static AnalyticsManager instance;
        /// <summary>
        /// The default DateTime means no session has started; TrackTimeEngage and
        /// GetEngagementSession both check for it.
        /// </summary>
        private DateTime engagementStart;
        /// <summary>
        /// Null while a session runs, so the measured length keeps growing until a stop sets it.
        /// </summary>
        private DateTime? engagementEnd;

        public static AnalyticsManager Instance
        {
            // Created on first access and then reused for every later call.
            get { return instance ?? (instance = new AnalyticsManager()); }
        }

        public void SearchEvent(bool p_searchSuccess, int p_searchResultCount, float p_searchResponceTimeSeconds, bool ServerFailure, string p_searchString)
        {
            Log("Search", p_searchString, p_searchSuccess, p_searchResultCount, p_searchResponceTimeSeconds, ServerFailure);
        }

        public void SearchSelectEvent(int p_searchCountBeforeSelect)
        {
            Log("SearchSelect", p_searchCountBeforeSelect);
        }

        public void SongPlaybackEvent(UserSong p_userSong)
        {
            Log("SongPlayback", p_userSong.SongInfo.ServerGUID);
        }

        public void PointsPurchase(string p_purchaseID, bool p_success, string p_details)
        {
            Log("PointsPurchase", p_purchaseID, p_success, p_details);
        }

        public void AdWatchAttempt(bool p_adCompleted)
        {
            Log("AdWatchAttempt", p_adCompleted);
        }

        public void SongLoad(string p_songId, int p_loadCount)
        {
            Log("SongLoad", p_songId, p_loadCount);
        }

        public void SongPurchasePassFail(int p_purchaseState, int p_searchCount, int p_previewCount, TimeSpan p_searchTime)
        {
            Log("SongPurchasePassFail", p_purchaseState, p_searchCount, p_previewCount, p_searchTime.TotalSeconds);
        }

        public void ListenFinishLength(string p_songID, float p_currentMinutesSpentListening, float p_cumulativeMinutesSpentListening)
        {
            Log("ListenFinishLength", p_songID, p_currentMinutesSpentListening, p_cumulativeMinutesSpentListening);
        }

        public void TrackTimeEngage(bool StartLogTorF)
        {
            // A start clears the end, so the next stop closes the new session. A stop is ignored
            // when no session ever started or the session has already ended, so the first end time
            // is kept.
            if (StartLogTorF)
            {
                engagementStart = DateTime.Now;
                engagementEnd = null;
            }
            else if (engagementEnd == null && engagementStart != default(DateTime))
            {
                engagementEnd = DateTime.Now;
            }
        }

        public void LoginEvent(TimeSpan p_loginTime)
        {
            Log("Login", p_loginTime.TotalSeconds);
        }

        public void LogoutEvent()
        {
            Log("Logout", GetEngagementSession());
        }

        public void ShareSongEvent(UserSong p_userSong)
        {
            Log("ShareSong", p_userSong.SongInfo.ServerGUID);
        }

        public double GetEngagementSession()
        {
            // Example: a session started at 10:00:00 and ended at 10:05:30 gives 330 seconds; a
            // session still running is measured up to now; one never started gives 0.
            return engagementStart == default(DateTime) ? 0 : ((engagementEnd ?? DateTime.Now) - engagementStart).TotalSeconds;
        }

        private static void Log(string name, params object[] values)
        {
            // Values are joined with ", ", so Log("SongLoad", "abc", 3) writes "Analytics
            // SongLoad: abc, 3".
            Debug.Log("Analytics " + name + ": " + string.Join(", ", values));
        }
    }
}
