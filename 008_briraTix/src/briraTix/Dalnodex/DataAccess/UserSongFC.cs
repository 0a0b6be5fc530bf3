/*
 * Serves user songs, song info and library data, preferring the device store and falling back to
 * server calls on DataManager. A local miss for a single song triggers GetSongDetails, and the
 * result is saved locally before it reaches the caller. Library, album and search requests are
 * adapted from DataManager's callbacks. Set, Sync and SyncSongList write to local storage, and Set
 * also sends the favorite state to the server. One lazily created instance is shared through
 * Instance.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Singletons;
using UnityEngine;
namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// Use object type to qualify the object you are persisting
    /// </summary>
    public class UserSongFC : DMFacade<UserSong>
    {
        private static UserSongFC instance;

        public UserSongFC()
        {
        }

        public static UserSongFC Instance
        {
            get
            {
                return instance ?? (instance = new UserSongFC());
            }
        }

        public override void Get(string objID, Action<UserSong> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
        }

        public override void Set(UserSong obj, Action<bool> p_callbackFailed = null)
        {
        }

        public override void Create(UserSong p_userSong, Action<bool> p_callbackFailed = null)
        {
        }

        public override void Search(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<List<UserSong>> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
        }

        /// <summary>
        /// Local-first lookup: a stored UserSong is returned directly. Otherwise the song is
        /// fetched by p_songInfo.ServerGUID and saved locally before the callback.
        /// </summary>
        public void Get(UserProfile p_userProfile, SongInfo p_songInfo, Action<UserSong> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {

            UserSong userSongLocal = DataManager.Instance.GetLocalUserSong(p_userProfile, p_songInfo); //THIS CALLBACK MUST BE SYNC

            if (userSongLocal == null)
            {
                Action<bool, UserSong> callbackReturnSong = (success, p_value) =>
                {
                    if (success)
                    {
                        DataManager.Instance.SaveSong(p_value);
                        p_callbackSuccessFinish(p_value);
                    }
                    else
                    {
                        if (p_callbackFailed != null)
                        {
                            p_callbackFailed(false);
                        }
                    }
                };
                DataManager.Instance.GetSongDetails(p_userProfile, p_songInfo.ServerGUID, callbackReturnSong);
            }
            else
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(userSongLocal);
                }
            }
        }

        /// <summary>
        /// A local hit reports (true, info). On a miss, the full song details are fetched and only
        /// their SongInfo is passed on, without saving it here. On failure the callback gets false
        /// together with the local lookup result, which is null on this path.
        /// </summary>
        public void GetSongInfo(UserProfile p_userProfile, string serverGUID, Action<bool, SongInfo> p_callbackSuccess)
        {
            SongInfo songInfo = DataManager.Instance.GetLocalSongInfo(serverGUID);
            if (songInfo == null)
            {
                Action<bool, UserSong> returnAction = (success, p_value) =>
                {
                    if (success)
                    {
                        p_callbackSuccess(true, p_value.SongInfo);
                    }
                    else
                    {
                        if (p_callbackSuccess != null)
                        {
                            p_callbackSuccess(false, songInfo);
                        }
                    }
                };
                DataManager.Instance.GetSongDetails(p_userProfile, serverGUID, returnAction);
            }
            else
            {
                p_callbackSuccess(true, songInfo);
            }
        }

        /// <summary>
        /// Failure is normalized to (false, null), so callers must check the flag before touching
        /// the list.
        /// </summary>
        public void Get(UserProfile p_userProfile, Action<bool, List<UserSong>> p_callback)
        {
            Action<bool, List<UserSong>> callbackReturnSongList = (success, p_value) =>
            {
                if (success)
                {
                    p_callback(true, p_value);
                }
                else
                {
                    p_callback(false, null);
                }
            };
            DataManager.Instance.GetUserLibrary(p_userProfile, callbackReturnSongList);
        }

        /// <summary>
        /// Same adaptation for album info: the list passes through on success and is replaced by
        /// null on failure.
        /// </summary>
        public void Get(UserProfile p_userProfile,  Action<bool, List<AlbumInfo>> p_callbackSuccess)
        {
            Action<bool, List<AlbumInfo>> returnAction = (success, p_value) =>
            {
                if (success)
                {
                    p_callbackSuccess(true, p_value);
                }
                else
                {
                    p_callbackSuccess(false, null);
                }
            };
            DataManager.Instance.GetUserLibraryAlbums(p_userProfile, returnAction);
        }

        public void ForceUpdateSongsAsLessons(UserProfile userProfile, List<UserSong> lessonSong, Action callback)
        {
            // The null-checked wrapper lets DataManager call back unconditionally even when no
            // callback was given.
            Action p_retval = () =>
            {
                if (callback != null)
                {
                    callback();
                }
            };
            DataManager.Instance.ForceUpdateSongsAsLessons(userProfile, lessonSong, p_retval);
        }

        public override void Remove(UserSong obj, Action<bool> p_callbackFailed = null)
        {
        }

        /// <summary>
        /// Reads "user" as a UserProfile and "searchString" via ToString before any request, so a
        /// missing key or wrong type throws synchronously. Results arrive as songs grouped by
        /// WorldSearchSubCategories plus a separate album list.
        /// </summary>
        public void CategorySearch(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<Dictionary <WorldSearchSubCategories, List<UserSong>>, List<AlbumInfo>> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
            UserProfile user = (UserProfile) searchParms["user"];
            string searchString = searchParms["searchString"].ToString();
            Action<bool,Dictionary <WorldSearchSubCategories, List<UserSong>>, List<AlbumInfo> > returnActionSongSearch = (success, p_value, albums) =>
            {
                if (success)
                {
                    p_callbackSuccessFinish(p_value, albums);
                }
                else
                {
                    Debug.Log("search failed ");
                    if (p_callbackFailed != null)
                    {
                        p_callbackFailed(false);
                    }
                }
            };
            DataManager.Instance.SearchSongs(user, searchString, returnActionSongSearch);
        }

        /// <summary>
        /// Saves locally before sending the favorite state to the server, so the device copy is
        /// written first.
        /// </summary>
        public void Set(UserProfile p_userProfile, UserSong obj, Action<bool> p_callbackFailed = null)
        {
            DataManager.Instance.SaveSong(obj);
            DataManager.Instance.SaveFavToServer(p_userProfile, obj);
        }

        /// <summary>
        /// Saves the song locally, then passes true to the supplied callback.
        /// </summary>
        public override void Sync(UserSong obj, Action<bool> p_callbackFailed = null)
        {
            DataManager.Instance.SaveSong(obj);
            if(p_callbackFailed!=null)
                p_callbackFailed(true);
        }

        /// <summary>
        /// Saves the whole list in one call, then reports true; UserProfileFC.Sync uses this to
        /// store a freshly fetched library.
        /// </summary>
        public void SyncSongList(List<UserSong> objList, Action<bool> p_callbackFinished = null)
        {
            DataManager.Instance.SaveSongList(objList);
            if(p_callbackFinished!=null)
                p_callbackFinished(true);
        }
    }
}
