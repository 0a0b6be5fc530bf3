/*
 * Reads songs and classes through DataManager for the user held by GuiManager, and posts each
 * result set as an OnSendDisplayResults with a one-entry dictionary. RequestUserLessons is the
 * networked path. It loads classes and posts them, then resolves each distinct lesson song through
 * UserSongFC. Once all lookups are back, it updates those songs as lessons and posts them before
 * reporting success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Internal
{
    /// <summary>
    /// The songs and lessons kept on the device for the current user, and the favourite and completed marks.
    /// </summary>
    public class StorageController : BaseController
    {
        public void FindLocalPurchasedSongs()
        {
            // MyLocalSongs' result is retyped to object so it fits the dictionary's List<object>
            // value.
            SendDisplayResults(SearchTypes.StoredSongs, DisplayObjectType.USER_SONG, DataManager.Instance.MyLocalSongs(CurrentUserProfile).Cast<object>().ToList(), null);
        }

        public void FindLocalLessonsClasses()
        {
            // The same list goes both into the dictionary and into classInfo.
            List<ClassInfo> classes = DataManager.Instance.GetLocalClassesAndLessons(CurrentUserProfile);
            SendDisplayResults(SearchTypes.LocalLessons, DisplayObjectType.CLASS_INFO, classes.Cast<object>().ToList(), classes);
        }

        public void MarkFavorite(UserProfile p_userProfile, UserSong p_userSong)
        {
            DataManager.Instance.SaveFavorite(p_userProfile, p_userSong);
        }

        public void MarkCompleted(UserProfile p_userProfile, UserSong p_userSong)
        {
            // The flag is set on the passed object before saving, so the caller's copy shows
            // completion even if SaveCompleted throws.
            p_userSong.isCompleted = true;
            DataManager.Instance.SaveCompleted(p_userProfile, p_userSong);
        }

        public void RequestUserLessons(UserProfile p_userProfile, Action<bool> finishCallback)
        {
            DataManager.Instance.GetClassesFromJson(p_userProfile, (bool success, List<ClassInfo> classes) =>
            {
                // On failure nothing is posted; finishCallback, if given, receives false.
                if (!success)
                {
                    finishCallback?.Invoke(false);
                    return;
                }
                SendDisplayResults(SearchTypes.Classes, DisplayObjectType.CLASS_INFO, classes.Cast<object>().ToList(), classes);

                // Distinct by ServerGUID, keeping the first: two classes whose lessons use a song
                // with the same ServerGUID cause one lookup, not two.
                List<SongInfo> lessonSongs = classes.SelectMany(c => c.lessonsList).Select(l => l.userLessonSong.SongInfo).GroupBy(s => s.ServerGUID).Select(g => g.First()).ToList();
                List<UserSong> found = new List<UserSong>();
                // Counts outstanding lookups; each success or failure decrements it, and the
                // callback that reaches zero runs finish.
                int waiting = lessonSongs.Count;
                Action finish = () => UserSongFC.Instance.ForceUpdateSongsAsLessons(p_userProfile, found, () =>
                {
                    SendDisplayResults(SearchTypes.Lesson, DisplayObjectType.USER_SONG, found.Cast<object>().ToList(), null);
                    finishCallback?.Invoke(true);
                });
                // No lesson songs means no callbacks, so finish runs here with an empty list.
                if (waiting == 0)
                    finish();
                foreach (SongInfo songInfo in lessonSongs)
                {
                    // found collects only successes; a failed lookup is left out of the posted
                    // list.
                    UserSongFC.Instance.Get(p_userProfile, songInfo, userSong =>
                    {
                        found.Add(userSong);
                        if (--waiting == 0)
                            finish();
                    }, failed =>
                    {
                        if (--waiting == 0)
                            finish();
                    });
                }
            });
        }

        /// <summary>
        /// Read from GuiManager on every access, so it follows whichever profile GuiManager holds
        /// at call time.
        /// </summary>
        private UserProfile CurrentUserProfile
        {
            get { return MonoBehaviourSingleton<GuiManager>.Instance.UserProfile; }
        }

        /// <summary>
        /// classes is null for song lists, so classInfo is filled only for class results.
        /// </summary>
        private void SendDisplayResults(SearchTypes searchType, DisplayObjectType displayObjectType, List<object> listOfData, List<ClassInfo> classes)
        {
            PostEvent(new OnSendDisplayResults
            {
                Successfull = true,
                SearchType = searchType,
                DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>> { { displayObjectType, listOfData } },
                classInfo = classes
            });
        }
    }
}
