/*
 * Exposes song-request searching through the shared facade contract. It passes a free-text query
 * and a user to DataManager.SearchRequests and splits its (success, list) callback into separate
 * success and failure callbacks. One lazily created instance is shared through Instance.
 */
using System.Collections.Generic;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Singletons;
using UnityEngine;
namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// Use object type to qualify the object you are persisting
    /// </summary>
    public class SongRequestFC : DMFacade<SongRequest>
    {
        private static SongRequestFC instance;

        public SongRequestFC()
        {
        }

        /// <summary>
        /// Creates the shared instance on first read and reuses it afterwards.
        /// </summary>
        public static SongRequestFC Instance
        {
            get
            {
                return instance ?? (instance = new SongRequestFC());
            }
        }

        public override void Get(string objID, System.Action<SongRequest> p_callbackSuccessFinish,
            System.Action<bool> p_callbackFailed = null)
        {
        }

        public override void Create(SongRequest p_userSong, System.Action<bool> p_callbackFailed = null)
        {
        }

        public void Create(UserProfile p_userProfile, string p_songName, string p_songArtist, string p_songAlbum, System.Action<bool> p_callbackFailed = null)
        {
        }

        /// <summary>
        /// searchParms must hold a "searchString" entry, converted with ToString, and a "user"
        /// entry that is a UserProfile. A missing key throws KeyNotFoundException and a wrong type
        /// throws InvalidCastException, before any request is made.
        /// </summary>
        public override void Search(Dictionary<string, object> searchParms, System.Action<bool> cancelMethod, System.Action<List<SongRequest>> p_callbackSuccessFinish, System.Action<bool> p_callbackFailed = null)
        {

            System.Action<bool, List<SongRequest>> callbackReturnSearchRequest = (success, p_value) =>
            {
                if (success)
                {
                    p_callbackSuccessFinish(p_value);
                }
                else
                {
                    // On failure the result list is ignored, and the failure callback, if
                    // supplied, gets false.
                    Debug.Log("search failed ");

                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed(false);
                    }
                }
            };
            DataManager.Instance.SearchRequests(searchParms["searchString"].ToString(),(UserProfile)searchParms["user"],callbackReturnSearchRequest);
        }

        public override void Remove(SongRequest obj, System.Action<bool> p_callbackFailed = null)
        {
        }

        public override void Set(SongRequest obj, System.Action<bool> p_callbackFailed = null)
        {
        }

        public override void Sync(SongRequest obj, System.Action<bool> p_callbackFailed = null)
        {
        }
    }
}
