/*
 * Keeps user profiles in step between the server, reached through DataManager, and the device
 * store held by DataManager.Instance.userProfileDao. Get asks the server when online and upserts
 * the returned profile locally; otherwise it falls back to a locally registered profile. Sync
 * refreshes a profile and stores its song library through UserSongFC. It then walks that library
 * one song at a time to fetch data for favorites and lessons, and announces completion on the
 * EventBus. SyncLanguages publishes the fetched language list as an event.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Singletons;
using UnityEngine;
namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// Use object type to qualify the object you are persisting
    /// </summary>
    public class UserProfileFC : DMFacade<UserProfile>
    {
        private static UserProfileFC instance;

        public UserProfileFC()
        {
        }

        public static UserProfileFC Instance
        {
            get
            {
                return instance ?? (instance = new UserProfileFC());
            }
        }

        /// <summary>
        /// Saves the profile on the device before registering it with the server, so a local copy
        /// exists even if registration fails. The count check runs right after RegisterUser returns
        /// and does not wait for p_callbackComplete. When this is the only profile on the device,
        /// as for a first account, TotalPlaytimeCountUpdateIndexSent becomes 999. With a second
        /// profile the count is 2 and the preference is left alone.
        /// </summary>
        public override void Create(UserProfile obj, Action<bool> p_callbackComplete)
        {
            DataManager.Instance.userProfileDao.SaveProfile(obj);
            DataManager.Instance.RegisterUser(obj, p_callbackComplete);
            if(DataManager.Instance.GetCountOfAllLocalUserProfilesOnDevice()==1)
            {
                Debug.Log("Setup the TotalPlaytimeCountUpdateIndexSent to 999 if they are creating a new account");
                PlayerPreferencesManager.TotalPlaytimeCountUpdateIndexSent = 999;
            }
        }

        public override void Get(string p_email, Action<UserProfile> p_callbackSuccessFinish, Action<bool> p_callbackFailed)
        {
            Action<bool, UserProfile> returnAction = (p_userExists, p_value) =>
            {
                // A profile reported by the server is upserted, updated if it already exists
                // locally and saved otherwise, before it is handed to the caller.
                if (p_userExists)
                {
                    if(DataManager.Instance.userProfileDao.DoesUserExistonLocal(p_value))
                    {
                        DataManager.Instance.userProfileDao.UpdateUserProfileLocal(p_value);
                    }
                    else
                    {
                        DataManager.Instance.userProfileDao.SaveProfile(p_value);
                    }
                    p_callbackSuccessFinish(p_value);
                }
                else
                {
                    // When the server does not know the user, the local fallback is tried; because
                    // the device was online on this path, it ends in failure unless connectivity
                    // dropped meanwhile.
                    GetUserFromDatabase(p_email, p_callbackSuccessFinish, p_callbackFailed);
                }
            };
            if (DataManager.Instance.IsInternetConnected)
            {
                DataManager.Instance.GetUserDetails(p_email, returnAction);
            }
            else
            {
                GetUserFromDatabase(p_email,p_callbackSuccessFinish,p_callbackFailed);
            }
        }

        private void GetUserFromDatabase(string p_email, Action<UserProfile> p_callbackSuccessFinish,Action<bool> p_callbackFailed)
        {
            UserProfile newUser = DataManager.Instance.GetLocallyRegisteredUserProfile(p_email);
            // Succeeds only when offline, with a local profile for the email whose activeFlag is
            // nonzero; every other case passes false to the failure callback.
            if (!DataManager.Instance.IsInternetConnected && newUser != null && newUser.activeFlag!=0)
            {
                if (p_callbackSuccessFinish != null)
                {
                    p_callbackSuccessFinish(newUser);
                }
            }
            else
            {
                Debug.Log("user does not exists on DB or connection down");
                if (p_callbackFailed != null)
                {
                    p_callbackFailed(false);
                }
            }
        }

        public override void Remove(UserProfile obj, Action<bool> p_callbackFailed = null)
        {
        }

        public override void Search(Dictionary<string, object> searchParms, Action<bool> cancelMethod, Action<List<UserProfile>> p_callbackSuccessFinish, Action<bool> p_callbackFailed = null)
        {
        }

        public override void Set(UserProfile obj, Action<bool> p_callbackFailed = null)
        {
            DataManager.Instance.userProfileDao.SaveProfile(obj);
        }

        public override void Sync(UserProfile obj, Action<bool> p_callback)
        {
            Action<bool, UserProfile> returnActionUserExists = (p_userExists, p_value) =>
            {
                if (p_userExists)
                {
                    // The event carries the server's copy of the profile, not the obj passed in.
                    OnSyncUserUpdateFinished onSyncUser = new OnSyncUserUpdateFinished() { UserProfile = p_value };
                    if(DataManager.Instance.userProfileDao.DoesUserExistonLocal(p_value))
                    {
                        DataManager.Instance.userProfileDao.UpdateUserProfileLocal(p_value);
                    }
                    else
                    {
                        DataManager.Instance.userProfileDao.SaveProfile(p_value);
                    }

                    Action<bool, List<UserSong>> callbackReturnSongList = (success, p_slist) =>
                    {
                        if (success)
                        {
                            UserSongFC.Instance.SyncSongList(p_slist);
                            // The walker indexes p_slist directly, so it is started only when the
                            // list holds at least one song.
                            if (p_slist.Count > 0)
                            {
                                DonwloadDorderiaInListByIndexOrder(obj, p_slist,0);
                            }
                        }
                        // p_callback receives true whenever the server reported the user, even if
                        // the song library request failed, and the event is posted in both cases.
                        if (p_callback != null)
                        {
                            p_callback(true);
                        }
                        EventBus.Instance.PostEvent<OnSyncUserUpdateFinished>(onSyncUser);
                    };
                    UserSongFC.Instance.Get(obj, callbackReturnSongList);
                }
                else
                {
                    if (p_callback != null)
                    {
                        p_callback(false);
                    }
                }
            };
            DataManager.Instance.GetUserDetails(obj.Email, returnActionUserExists);
        }

        /// <summary>
        /// Visits songs in list order, starting the next only from inside the previous song's
        /// callback, so lookups run one after another. Favorites and lessons go through
        /// SyncDorderia; other songs are passed over. With three songs the index goes 0, 1, 2, then
        /// becomes 3, which is not below Count, so the chain stops. If a song's lookup fails, no
        /// failure callback was passed, so the chain ends there.
        /// </summary>
        private void DonwloadDorderiaInListByIndexOrder(UserProfile obj, List<UserSong> p_slist,  int currentIndex)
        {
            UserSongFC.Instance.Get(obj, p_slist[currentIndex].SongInfo, (usersong) =>
            {
                if (usersong.FavoriteFlag || usersong.SongInfo.IsLessonFlag)
                {
                    DataManager.Instance.SyncDorderia(obj,usersong,(p_song) =>
                    {
                        // The next song is requested before the current result is saved.
                        currentIndex += 1;
                        if (p_slist.Count  > currentIndex)
                        {
                            DonwloadDorderiaInListByIndexOrder(obj, p_slist, currentIndex);
                        }
                        if (p_song != null)
                        {
                            DataManager.Instance.SaveSong(p_song);
                        }
                    });
                }
                else
                {
                    currentIndex += 1;
                    if (p_slist.Count > currentIndex)
                    {
                        DonwloadDorderiaInListByIndexOrder(obj, p_slist, currentIndex);
                    }
                }
            });
        }

        public void SyncLanguages()
        {
            OnSyncLanguagesFinished onSyncLangauges = new OnSyncLanguagesFinished();
            Action<List<string>> returnActionLanguages = (listOfLanguages) =>
            {
                onSyncLangauges.ListOfLanguages = listOfLanguages;
                EventBus.Instance.PostEvent<OnSyncLanguagesFinished>(onSyncLangauges);
            };
            DataManager.Instance.GetLanguages(returnActionLanguages);
        }
    }
}
