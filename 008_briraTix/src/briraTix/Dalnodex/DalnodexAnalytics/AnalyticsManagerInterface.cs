/*
 * Defines the analytics contract that user activity is reported through: searches, song playback,
 * loading and sharing, purchases, ad watches, listening time, and login and logout.
 * GetEngagementSession is the only member that returns a value; every other member is a void
 * report call.
 */
using System;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.DalnodexAnalytics
{
    public interface AnalyticsManagerInterface
    {
        void SearchEvent(bool p_searchSuccess, int p_searchResultCount, float p_searchResponceTimeSeconds, bool ServerFailure, string p_searchString); 
        void SearchSelectEvent(int p_searchCountBeforeSelect); 
        void SongPlaybackEvent(UserSong p_userSong); 
        void PointsPurchase(string p_purchaseID, bool p_success, string p_details);
        void AdWatchAttempt(bool p_adCompleted); 
        void SongLoad(string p_songId, int p_loadCount); 
        /// <summary>
        /// The purchase state is a plain int and the search time is a TimeSpan, whereas SearchEvent
        /// takes its response time as a float.
        /// </summary>
        void SongPurchasePassFail(int p_purchaseState, int p_searchCount, int p_previewCount, TimeSpan p_searchTime); 
        void ListenFinishLength(string p_songID, float p_currentMinutesSpentListening, float p_cumulativeMinutesSpentListening); 
        void TrackTimeEngage(bool StartLogTorF);
        void LoginEvent(TimeSpan p_loginTime);
        void LogoutEvent();
        void ShareSongEvent(UserSong p_userSong);
        double GetEngagementSession();
    } 
}
