/*
 * Turns app events into analytics calls, pairing each request with its completion so that only
 * matched pairs are reported. A search request is held until a World-type results event arrives
 * with the same search string. The result count, the elapsed time and whether nothing was found
 * are then sent, and the request is dropped. Song tab requests are queued and removed when a
 * completion with the same server GUID arrives, which triggers a playback event. Across calls it
 * keeps a count of matched searches since the last selection, the login start time and the GUID of
 * the song currently being listened to.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.DalnodexAnalytics;

using UnityEngine;
using UnityEngine.SceneManagement;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Internal
{
    public class AnalyticsController : BaseController
    {
        /// <summary>
        /// Pending tab requests in arrival order. Several requests may share a GUID; each
        /// completion removes only the first match.
        /// </summary>
        List<SongRequestDataContainer> CurrentSongRequests;
        SearchRequestDataContainer CurrentSearchRequest;

        //LOGIN PURPOSES ONLY
        DateTime LoginStartTime;

        //SEARCH PURPOSES ONLY
        DateTime StartSearchTime = DateTime.MinValue;
        /// <summary>
        /// Counts matched online searches since the last SearchSelectEvent. It is reset to zero
        /// when that event is reported.
        /// </summary>
        int SongCountBeforeSelect;

        /// <summary>
        /// Server GUID of the song loaded last. It is empty until the first LoadSongEvent.
        /// </summary>
        string CurrentlyListeningToSongId = string.Empty;
        TimeSpan CurrentTimeSpan;


        public AnalyticsController()
            : base()
        {
            CurrentSongRequests = new List<SongRequestDataContainer>();
            CurrentSearchRequest = new SearchRequestDataContainer();
        }

        public void SearchEvent(OnSendSearchRequest OnSendSearchRequest)
        {
            // Assign replaces any search still pending, so only the latest request can be matched,
            // and the elapsed-time clock restarts.
            CurrentSearchRequest.Assign(OnSendSearchRequest);

            if (StartSearchTime == DateTime.MinValue)
                StartSearchTime = DateTime.Now;
        }

        public void SearchReturnEvent(OnSendDisplayResults OnSendDisplayResults)
        {
            int SongCount = 0;

            //analytics will only let actual searches out
            if (CurrentSearchRequest.HoldingSearch && //is there a requested search pending
                    (OnSendDisplayResults.SearchType == briraTix.Dalnodex.Enum.Search.SearchTypes.World) && //is it an online search
                    CurrentSearchRequest.Compare(OnSendDisplayResults)) //do the search terms match
            {
                SongCountBeforeSelect++;

                foreach (var element in OnSendDisplayResults.DictListsSearchedSongs)
                {
                    SongCount += element.Value.Count;
                }

                AnalyticsManager.Instance.SearchEvent(OnSendDisplayResults.FoundString, SongCount, CurrentSearchRequest.DeltaTimeInSeconds, SongCount <= 0, OnSendDisplayResults.SearchString);

                CurrentSearchRequest.Discard();
            }
        }

        /// <summary>
        /// Reports how many matched searches came before this selection, then restarts the count.
        /// </summary>
        public void SearchSelectEvent()
        {
            AnalyticsManager.Instance.SearchSelectEvent(SongCountBeforeSelect);
            SongCountBeforeSelect = 0;
        }

        public void SongRequestEvent(OnRequestTabFromServer OnRequestTabFromServer)
        {
            CurrentSongRequests.Add(new SongRequestDataContainer(OnRequestTabFromServer));
        }

        /// <summary>
        /// Linear search for the first pending request with the same GUID. A completion with no
        /// pending request is ignored.
        /// </summary>
        public void SongRequestCompleteEvent(OnSendTabFromServerFinished OnSendTabFromServerFinished)
        {
            int IndexToRemove = -1;
            for (int itemToFind = 0; itemToFind < CurrentSongRequests.Count; itemToFind++)
            {
                if (CurrentSongRequests[itemToFind].Compare(OnSendTabFromServerFinished))
                {
                    IndexToRemove = itemToFind;
                    break;
                }
            }

            if (IndexToRemove > -1)
            {
                UserSong theSong = OnSendTabFromServerFinished.UserSong;
                AnalyticsManager.Instance.SongPlaybackEvent(theSong);
                // The entry is removed only after the playback event is sent, by the index of that
                // first match.
                CurrentSongRequests.RemoveAt(IndexToRemove);
            }

        }

        public void PurchaseDetailsEvent(string purchaseType, bool success, string details)
        {
            AnalyticsManager.Instance.PointsPurchase(purchaseType, success, details);
        }

        /// <summary>
        /// Sends the load with the play count returned by incrementing the stored count. When the
        /// loaded song differs from the previous one, listen-length stats for the previous song are
        /// sent. The first load and reloads of the same song send none.
        /// </summary>
        public void LoadSongEvent(UserSong userSong)
        {
            //will set stats
            AnalyticsManager.Instance.SongLoad(userSong.SongInfo.ServerGUID, PlayerPreferencesManager.IncrementSongIDPlayCount(userSong.SongInfo.ServerGUID));

            //if not the same track, record stats
            if (!string.IsNullOrEmpty(CurrentlyListeningToSongId) && CurrentlyListeningToSongId != userSong.SongInfo.ServerGUID)
                AnalyticsManager.Instance.ListenFinishLength(CurrentlyListeningToSongId, (float)CurrentTimeSpan.TotalMinutes, PlayerPreferencesManager.TimeListeningToSong(CurrentlyListeningToSongId));

            CurrentlyListeningToSongId = userSong.SongInfo.ServerGUID;
        }

        public void StartLogin()
        {
            LoginStartTime = DateTime.Now;
        }

        /// <summary>
        /// Playback analytics are set up with the user's email, and engagement tracking starts.
        /// </summary>
        public void LoginSuccessful(UserProfile currentUser)
        {
            PlaybackAnalyticsManager.Instance.Initialize(currentUser.Email);

            AnalyticsManager.Instance.TrackTimeEngage(true);

            // If StartLogin never ran, the start time is still the default, so no duration is sent
            // and the timer starts now.
            if (LoginStartTime != default(DateTime))
                AnalyticsManager.Instance.LoginEvent(DateTime.Now - LoginStartTime);
            else
                StartLogin();
        }

        /// <summary>
        /// Coroutine that waits 0.5 seconds of scaled game time and then invokes the given action.
        /// </summary>
        IEnumerator DelayTest(System.Action doThisForMe)
        {
            yield return new WaitForSeconds(0.5f);
            doThisForMe();
        }

        public void LogExperience(bool p_startTracking)
        {
            AnalyticsManager.Instance.TrackTimeEngage(p_startTracking);
        }

        //this will happen before the logout actually begins
        //place analytics here that occur when the player is sitting in their "app"
        public void Logout()
        {
            // The logout event is sent before engagement tracking stops.
            AnalyticsManager.Instance.LogoutEvent();
            AnalyticsManager.Instance.TrackTimeEngage(false);
        }

        public void ShareSongEvent(UserSong p_userSong)
        {
            AnalyticsManager.Instance.ShareSongEvent(p_userSong);
        }
    }


    #region CONTAINERS
    /// <summary>
    /// Holds at most one pending search. HoldingSearch is true from Assign until Discard.
    /// </summary>
    class SearchRequestDataContainer
    {
        OnSendSearchRequest OnSendSearchRequest;
        DateTime RequestTime;

        bool holdingSearch;
        public bool HoldingSearch
        {
            get { return holdingSearch; }
        }

        public SearchRequestDataContainer()
        {
        }

        public void Assign(OnSendSearchRequest OnSendSearchRequest)
        {
            this.OnSendSearchRequest = OnSendSearchRequest;
            RequestTime = DateTime.Now;

            holdingSearch = true;
        }

        public void Discard()
        {
            OnSendSearchRequest = null;

            holdingSearch = false;
        }

        /// <summary>
        /// Reads the stored request, so it must run only while a search is held. SearchReturnEvent
        /// checks HoldingSearch first, and the &amp;&amp; short-circuit enforces that.
        /// </summary>
        public bool Compare(OnSendDisplayResults OnSendDisplayResults)
        {
            return OnSendSearchRequest.SearchValue == OnSendDisplayResults.SearchString;
        }

        /// <summary>
        /// Seconds elapsed since the last Assign, measured each time the property is read.
        /// </summary>
        public float DeltaTimeInSeconds
        {
            get { return (float)(DateTime.Now - RequestTime).TotalSeconds; }
        }
    }

    /// <summary>
    /// Wraps a tab request with its creation time. Requests are matched to completions by the
    /// song's server GUID.
    /// </summary>
    class SongRequestDataContainer
    {
        OnRequestTabFromServer OnRequestTabFromServer;
        DateTime RequestTime;

        public SongRequestDataContainer(OnRequestTabFromServer OnRequestTabFromServer)
        {
            this.OnRequestTabFromServer = OnRequestTabFromServer;
            RequestTime = DateTime.Now;
        }

        public bool Compare(OnSendTabFromServerFinished OnSendTabFromServerFinished)
        {
            return OnRequestTabFromServer.Song.SongInfo.ServerGUID == OnSendTabFromServerFinished.UserSong.SongInfo.ServerGUID;
        }

        public bool Purchase
        {
            get { return false; }
        }

        public string Id
        {
            get { return OnRequestTabFromServer.Song.SongInfo.ServerGUID; }
        }

        public float DeltaTimeInSeconds
        {
            get { return (float)(DateTime.Now - RequestTime).TotalSeconds; }
        }
    }
    #endregion
}
