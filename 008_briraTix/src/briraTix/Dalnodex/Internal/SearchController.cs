/*
 * Turns search, catalogue and song-download requests into posted events for the UI layer. Each
 * public method calls DataManager or UserSongFC with a callback, and inside that callback builds a
 * result event and sends it through PostEvent. Most list queries go through SendDisplayResults,
 * which wraps the list in an OnSendDisplayResults keyed by DisplayObjectType. The download path
 * runs from RequestTabFromServer to StartSongDownload, which resolves the MIDI URL and then either
 * reuses the saved local file or downloads and saves a new one. The shared Blocker and
 * ModalProgressPanel singletons are shown and hidden across these nested callbacks, so the order
 * of Show and Hide calls matters.
 */
using briraTix.Dalnodex.Events.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Internal
{
    /// <summary>
    /// Holds no state of its own; results leave through PostEvent, inherited from BaseController,
    /// rather than through return values.
    /// </summary>
    public class SearchController : BaseController
    {
        /// <summary>
        /// Shows the Blocker before the download chain starts, and the completion callback hides it
        /// whatever the outcome, so the Blocker left up by a successful download is cleared here.
        /// </summary>
        public void RequestTabFromServer(UserProfile p_userProfile, UserSong p_userSong)
        {
            MonoBehaviourSingleton<Blocker>.Instance.Show("Loading");

            // When the song already has a usable local file, StartSongDownload passes a null
            // decrypted path, so the posted event has Success true but a null
            // DecryptedMidiFilePath.
            StartSongDownload(p_userProfile, p_userSong, (bool completed, string MidiFilePathEncrypted, string MidiFilePathDecrypted, DisplayableMessage error) =>
            {
                MonoBehaviourSingleton<Blocker>.Instance.Hide();

                // Message carries DisplayableMessage.None on success and the lookup or download
                // error otherwise.
                OnSendTabFromServerFinished storeEvent = new OnSendTabFromServerFinished
                {
                    Success = completed,
                    UserSong = p_userSong,
                    DecryptedMidiFilePath = MidiFilePathDecrypted,
                    Message = error,
                };

                PostEvent(storeEvent);
            });
        }

        /// <summary>
        /// Resolves the song's MIDI URL, then downloads the file only if no local copy exists. The
        /// callback gets (completed, encrypted path, decrypted path, message) and is optional; every branch
        /// checks it for null before calling it.
        /// </summary>
        public void StartSongDownload(UserProfile p_userProfile, UserSong p_userSong, System.Action<bool, string, string, DisplayableMessage> p_onTabPurchaseComplete = null)
        {
            // The URL lookup runs before the disk check, so a lookup error reports failure even
            // when a local copy exists.
            DataManager.Instance.GetMidiURL(p_userProfile, p_userSong, (DisplayableMessage Error, string URL, DateTime transactionTime) =>
           {
               if (Error == DisplayableMessage.None)
               {
                   // A stored path whose file has since been deleted counts as missing, so the
                   // song is downloaded again.
                   if (string.IsNullOrEmpty(p_userSong.LocalFilePath) || !System.IO.File.Exists(p_userSong.LocalFilePath))
                   {
                       // The Blocker is hidden so that the progress panel is the only UI shown
                       // while downloading.
                       MonoBehaviourSingleton<Blocker>.Instance.Hide();
                       ModalProgressPanel.Show("Downloading Song", "Please wait a moment...");
                       ModalProgressPanel.SetProgress(0);


                       // The trailing ModalProgressPanel.SetProgress argument receives progress
                       // updates from the download.
                       DataManager.Instance.DownloadDorderiaFile(URL, (DisplayableMessage downloadMIDIsuccess, string MIDI_Path_Encrypted, string MIDI_Path_Decrypted) =>
                       {
                           ModalProgressPanel.Hide();
                           // The Blocker is shown again with no text; on success it stays up for
                           // the caller to hide, on failure it is hidden after the callback runs.
                           MonoBehaviourSingleton<Blocker>.Instance.Show();

                           if (downloadMIDIsuccess == DisplayableMessage.None)
                           {
                               // The encrypted path is stored and persisted, so the next call
                               // finds the file and skips the download.
                               p_userSong.LocalFilePath = MIDI_Path_Encrypted;
                               DataManager.Instance.SaveFilePath(p_userSong);

                               if (p_onTabPurchaseComplete != null)
                               {
                                   p_onTabPurchaseComplete(true, MIDI_Path_Encrypted, MIDI_Path_Decrypted, downloadMIDIsuccess);
                               }
                           }
                           else
                           {
                               if (p_onTabPurchaseComplete != null)
                               {
                                   p_onTabPurchaseComplete(false, null, null, downloadMIDIsuccess);
                               }

                               MonoBehaviourSingleton<Blocker>.Instance.Hide();
                           }
                       }, ModalProgressPanel.SetProgress);
                   }
                   else
                   {
                       if (p_onTabPurchaseComplete != null)
                       {
                           // Error is always None in this branch; the saved path is passed as the
                           // encrypted path and no decrypted path is available.
                           p_onTabPurchaseComplete(true, p_userSong.LocalFilePath, null, Error);
                       }
                   }
               }
               else
               {
                   if (p_onTabPurchaseComplete != null)
                   {
                       // URL lookup failed, so no download is attempted and the lookup error is
                       // passed on.
                       p_onTabPurchaseComplete(false, null, null, Error);
                   }
               }
           });
        }

        /// <summary>
        /// World search. The found callback posts results keyed by subcategory, and the not-found
        /// callback posts FoundString false with both dictionaries empty.
        /// </summary>
        public void SearchForTabOnServer(UserProfile p_userProfile, string p_searchString)
        {
            // Request shape read by CategorySearch: the profile under "user" and the query under
            // "searchString".
            Dictionary< string, object> requestData = new Dictionary<string, object>()
            {
                {"user",p_userProfile},
                {"searchString",p_searchString}
            };


            // The response dictionary is passed on unchanged as DictListsSearchedSongs; albums go
            // into DictOfDisplayDatas separately.
            Action<Dictionary<WorldSearchSubCategories, List<UserSong>>, List<AlbumInfo>> dataFound = (Dictionary<WorldSearchSubCategories, List<UserSong>> p_responseDictionary, List<AlbumInfo> albums) =>
            {
                OnSendDisplayResults storeEvent = new OnSendDisplayResults
                {
                    SearchType = Enum.Search.SearchTypes.World,
                    SearchString = p_searchString,
                    FoundString = true,
                    DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>(),
                    DictListsSearchedSongs = p_responseDictionary,
                };
                // An empty album list leaves DictOfDisplayDatas with no ALBUM_INFO key, so readers
                // must check for the key rather than expect an empty list.
                if (albums.Count > 0)
                    storeEvent.DictOfDisplayDatas.Add(DisplayObjectType.ALBUM_INFO, albums.Cast<object>().ToList());

                PostEvent(storeEvent);
            };

            // The bool argument is ignored; any not-found report produces the same event.
            Action<bool> dataNotFound = (bool torF) =>
            {
                OnSendDisplayResults storeEvent = new OnSendDisplayResults
                {
                    SearchType = Enum.Search.SearchTypes.World,
                    SearchString = p_searchString,
                    FoundString = false,
                    DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>(),
                    DictListsSearchedSongs = new Dictionary<WorldSearchSubCategories, List<UserSong>>(),
                };

                PostEvent(storeEvent);
            };

            UserSongFC.Instance.CategorySearch(requestData, null, dataFound, dataNotFound);
        }

        /// <summary>
        /// Same category search as the world search, but the result is reduced to songs in the
        /// SongName subcategory and posted as EXISTING matching requests.
        /// </summary>
        public void SearchForExistingSongsOnServer(UserProfile p_userProfile, string p_searchString)
        {
             // Same request shape as the world search, so both searches send identical server
             // queries and differ only in how results are posted.
             Dictionary<string, object> requestData = new Dictionary<string, object>()
            {
                {"user",p_userProfile},
                {"searchString",p_searchString}
            };
          
            Action<Dictionary<WorldSearchSubCategories, List<UserSong>>, List<AlbumInfo>> dataFound = (Dictionary<WorldSearchSubCategories, List<UserSong>> p_responseDictionary, List<AlbumInfo> albums) =>
            {
                List<UserSong> existingSongs = new List<UserSong>();
                // Songs in every other subcategory are dropped, so a response with no SongName
                // entry gives an empty list with Sucess still true.
                foreach (var pair in p_responseDictionary)
                {
                    if (pair.Key == WorldSearchSubCategories.SongName)
                    {
                        existingSongs.AddRange(pair.Value);
                    }
                }
                // Albums from the response are dropped here; only songs reach the event.
                OnSendMatchingRequestResults storeEvent = new OnSendMatchingRequestResults
                {
                    SearchString = p_searchString,
                    ExistingSongs = existingSongs,
                    RequestsType = MatchingRequestsSearchType.EXISTING,
                    Sucess = true
                };

                PostEvent(storeEvent);
            };

            Action<bool> dataNotFound = (bool TorF) =>
            {
                // RequestsType is not set, so it keeps the default value of
                // OnSendMatchingRequestResults.
                OnSendMatchingRequestResults storeEvent = new OnSendMatchingRequestResults
                {
                    SearchString = p_searchString,
                    ExistingSongs = new List<UserSong>(),
                    Sucess = false
                };

                PostEvent(storeEvent);
            };
            UserSongFC.Instance.CategorySearch(requestData, null, dataFound, dataNotFound);
        }

        /// <summary>
        /// genreName goes into SearchedGenre on both events so listeners can match the results to
        /// the genre they asked for.
        /// </summary>
        public void SearchForGenresSongs(UserProfile p_user, string genreName)
        {
            // Two events come from one fetch: the songs themselves and their SongInfo records for
            // the top-songs view. Both carry the success that the fetch reported.
            DataManager.Instance.GetListOfSongsForGenre(p_user, genreName, (bool success, List<UserSong> listOfSongs) =>
            {
                SendDisplayResults(success, Enum.Search.SearchTypes.GenresSongs, DisplayObjectType.USER_SONG, listOfSongs.Cast<object>().ToList(), genreName);
                // Select maps one SongInfo per song, so both lists have the same length and order;
                // a song with a null SongInfo yields a null entry.
                SendDisplayResults(success, Enum.Search.SearchTypes.GenresTopSongs, DisplayObjectType.SONG_INFO, listOfSongs.Select(s => s.SongInfo).Cast<object>().ToList(), genreName);
            });
        }

        public void SearchForGenres(UserProfile p_user)
        {
            DataManager.Instance.GetGenresTypes(p_user, (bool success, List<GenreDisplayData> genreData) =>
            {
                // Genre lists carry an empty SearchedGenre since no genre was searched.
                SendDisplayResults(success, Enum.Search.SearchTypes.Genres, DisplayObjectType.GENRE, genreData.Cast<object>().ToList(), string.Empty);
            });
        }
        /// <summary>
        /// A null list from the service is replaced with an empty one, so the USER_SONG key is
        /// always present in the posted event.
        /// </summary>
        public void SearchForLibrary(UserProfile p_user)
        {
            UserSongFC.Instance.Get(p_user, (bool success, List<UserSong> libraryUserSongs) =>
            {
                if (libraryUserSongs == null)
                    libraryUserSongs = new List<UserSong>();
                SendDisplayResults(success, Enum.Search.SearchTypes.Library, DisplayObjectType.USER_SONG, libraryUserSongs.Cast<object>().ToList(), string.Empty);
            });
        }
        /// <summary>
        /// new for albums
        /// </summary>
        public void SearchForLibraryAlbums(UserProfile p_user)
        {
            // Same UserSongFC.Get call as the library search, but the lambda's List<AlbumInfo>
            // parameter selects a different overload that returns albums.
            UserSongFC.Instance.Get(p_user, (bool success, List<AlbumInfo> libraryUserSongs) =>
            {
                if (libraryUserSongs == null)
                    libraryUserSongs = new List<AlbumInfo>();
                SendDisplayResults(success, Enum.Search.SearchTypes.LibraryAlbums, DisplayObjectType.ALBUM_INFO, libraryUserSongs.Cast<object>().ToList(), string.Empty);
            });
        }

        /// <summary>
        /// Posts SongInfo records under Popular, while SearchForPopularUserSongs posts UserSong
        /// records under AllPopular.
        /// </summary>
        public void SearchForPopularSongInfos(UserProfile p_user)
        {
            DataManager.Instance.GetPopularSongInfos(p_user, (bool success, List<SongInfo> popSongs) =>
            {
                if (popSongs == null)
                    popSongs = new List<SongInfo>();
                SendDisplayResults(success, Enum.Search.SearchTypes.Popular, DisplayObjectType.SONG_INFO, popSongs.Cast<object>().ToList(), string.Empty);
            });
        }

        public void SearchForPopularUserSongs(UserProfile p_user)
        {
            DataManager.Instance.GetPopularUserSongs(p_user, (bool success, List<UserSong> popSongs) =>
            {
                if (popSongs == null)
                    popSongs = new List<UserSong>();
                SendDisplayResults(success, Enum.Search.SearchTypes.AllPopular, DisplayObjectType.USER_SONG, popSongs.Cast<object>().ToList(), string.Empty);
            });
        }

        /// <summary>
        /// Posts UserSong records under AllRecentlyAdded; SearchForRecentlyAdded posts SongInfo
        /// records under RecentlyAdded instead.
        /// </summary>
        public void SearchForRecentlyAddedUserSongs(UserProfile p_user)
        {
            DataManager.Instance.GetRecentlyAddedUserSongs(p_user, (bool success, List<UserSong> popSongs) =>
            {
                if (popSongs == null)
                    popSongs = new List<UserSong>();
                SendDisplayResults(success, Enum.Search.SearchTypes.AllRecentlyAdded, DisplayObjectType.USER_SONG, popSongs.Cast<object>().ToList(), string.Empty);
            });
        }

        public void SearchForSongTypes(UserProfile p_user, List<SongInfo.TagName> p_tagList)
        {
            DataManager.Instance.GetSongsForTags(p_user, p_tagList, (bool success, List<UserSong> userSongs) =>
            {
                if (userSongs == null)
                {
                    userSongs = new List<UserSong>();
                }
                // One event is posted per tag, each holding the same full song list; for tags
                // [Jingle, Beginner] two events go out, Jingles and BeginnerSongs, with identical
                // lists, and an empty tag list posts nothing.
                for (int i = 0; i < p_tagList.Count; i++)
                {
                    switch (p_tagList[i])
                    {
                        case SongInfo.TagName.Jingle:
                            SendDisplayResults(success, Enum.Search.SearchTypes.Jingles, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList(), string.Empty);
                            break;
                        case SongInfo.TagName.Beginner:
                            SendDisplayResults(success, Enum.Search.SearchTypes.BeginnerSongs, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList(), string.Empty);
                            break;
                        case SongInfo.TagName.BGM:
                            SendDisplayResults(success, Enum.Search.SearchTypes.BGM, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList(), string.Empty);
                            break;
                        // Any tag other than the three above posts under AllTags, so two such tags
                        // post two AllTags events.
                        default:
                            SendDisplayResults(success, Enum.Search.SearchTypes.AllTags, DisplayObjectType.USER_SONG, userSongs.Cast<object>().ToList(), string.Empty);
                            break;
                    }
                }
            });
        }

        public void SearchForFulfilmentSongs(UserProfile p_user)
        {
            DataManager.Instance.GetUserFulfilmentUserSongs(p_user,
               (success, fulfilledSongs) =>
               {
                   if (fulfilledSongs == null)
                       fulfilledSongs = new List<UserSong>();

                   // Fulfilled songs are posted under RequestAllFullfilledSongs as USER_SONG
                   // entries.
                   SendDisplayResults(success, Enum.Search.SearchTypes.RequestAllFullfilledSongs, DisplayObjectType.USER_SONG, fulfilledSongs.Cast<object>().ToList(), string.Empty);
               }
           );
        }

        public void SearchForFavorites(UserProfile p_user)
        {
            // Favorites are posted under the Favorites search type as USER_SONG entries.
            DataManager.Instance.GetFavorites(p_user, (bool success, List<UserSong> usersFavorites) =>
            {
                if (usersFavorites == null)
                    usersFavorites = new List<UserSong>();

                SendDisplayResults(success, Enum.Search.SearchTypes.Favorites, DisplayObjectType.USER_SONG, usersFavorites.Cast<object>().ToList(), string.Empty);
            }
            );
        }

        public void SearchForUserRequests(UserProfile p_user)
        {
            DataManager.Instance.GetUserSongRequests(p_user, (bool success, List<SongRequest> UserRequestedSongRequests) =>
            {
                if (UserRequestedSongRequests == null)
                    UserRequestedSongRequests = new List<SongRequest>();

                // The list is split by IsFastTrack into two events; for three requests with one
                // fast-tracked, UsersRequests gets two and UserFastTrackedRequests gets one.
                SendDisplayResults(success, Enum.Search.SearchTypes.UsersRequests, DisplayObjectType.SONG_REQUEST, UserRequestedSongRequests.Where(r => r.IsFastTrack == false).ToList().Cast<object>().ToList(), string.Empty);
                SendDisplayResults(success, Enum.Search.SearchTypes.UserFastTrackedRequests, DisplayObjectType.SONG_REQUEST, UserRequestedSongRequests.Where(r => r.IsFastTrack == true).ToList().Cast<object>().ToList(), string.Empty);
            }
            );
        }

        public void SearchForTrendingRequests(UserProfile p_user)
        {
            DataManager.Instance.GetTrendingSongRequests(p_user, (bool success, List<SongRequest> TrendingSongRequests) =>
            {
                if (TrendingSongRequests == null)
                    TrendingSongRequests = new List<SongRequest>();
                else
                    TrendingSongRequests = TrendingSongRequests.OrderByDescending(f => f.RequestCount).ToList();

                SendDisplayResults(success, Enum.Search.SearchTypes.TrendingRequests, DisplayObjectType.SONG_REQUEST, TrendingSongRequests.Cast<object>().ToList(), string.Empty);
            }
            );
        }

        /// <summary>
        /// maxNumberOfList is passed straight to DataManager.SearchRequests; its default is 0.
        /// </summary>
        public void SearchMatchingRequests(UserProfile p_user, string p_searchString, int maxNumberOfList = 0)
        {
            DataManager.Instance.SearchRequests(p_searchString, p_user, (success, Requests) =>
            {
                // The request list is passed unchanged, and Sucess reflects the server result,
                // unlike the existing-songs search, which reports true on any found response.
                OnSendMatchingRequestResults storeEvent = new OnSendMatchingRequestResults
                {
                    SearchString = p_searchString,
                    SimilarMatchingSongRequests = Requests,
                    RequestsType = MatchingRequestsSearchType.SIMILAR,
                    Sucess = success
                };
                PostEvent(storeEvent);
            }, maxNumberOfList);
        }

        public void SearchForRecentlyPlayed(UserProfile p_user)
        {
            // Play history is posted under RecentlyPlayedHistory as USER_SONG entries.
            DataManager.Instance.GetUserPlayHistory(p_user, (bool success, List<UserSong> playedSongs) =>
            {
                if (playedSongs == null)
                    playedSongs = new List<UserSong>();
                SendDisplayResults(success, Enum.Search.SearchTypes.RecentlyPlayedHistory, DisplayObjectType.USER_SONG, playedSongs.Cast<object>().ToList(), string.Empty);
            });
        }

        public void SearchForRecentlyAdded(UserProfile p_user)
        {
            DataManager.Instance.GetRecentlyAddedSongInfos(p_user, (bool success, List<SongInfo> recentlyAddedSongs) =>
            {
                if (recentlyAddedSongs == null)
                    recentlyAddedSongs = new List<SongInfo>();
                SendDisplayResults(success, Enum.Search.SearchTypes.RecentlyAdded, DisplayObjectType.SONG_INFO, recentlyAddedSongs.Cast<object>().ToList(), string.Empty);
            });
        }

        /// <summary>
        /// On success posts an upvote event and then calls SearchForUserRequests, which posts two
        /// more request-list events; finishCallback runs in both outcomes, after those calls are
        /// made.
        /// </summary>
        public void RequestAdditionToSong(SongRequest p_songRequest, Action<bool> finishCallback, UserProfile p_userProfile)
        {
            DataManager.Instance.RequestAdditionToSong(p_songRequest, p_userProfile, (bool success) =>
            {
                if (success)
                {
                    OnUpvoteRequestSuccess storeEvent = new OnUpvoteRequestSuccess
                    {
                        NewSongRequest = p_songRequest,
                    };
                    PostEvent(storeEvent);
                    SearchForUserRequests(p_userProfile);       //need to be done only in case of success
                }

                if (finishCallback != null)
                {
                    finishCallback(success);
                }
            });
        }

        public void RequestUserSongsStatistics(UserProfile userProfile)
        {
            // With no connection the method does nothing: no request is made, no event is posted
            // and no failure is reported.
            if (DataManager.Instance.IsInternetConnected)
            {
                DataManager.Instance.GetUserSongsStatistics(userProfile, 3, (success, callbackList) =>
                {
                    // A failed fetch posts nothing, so listeners see no event rather than an empty
                    // result.
                    if (success)
                    {
                        OnGetUserSongsStatisticsFinished storeEvent = new OnGetUserSongsStatisticsFinished
                        {
                            ListWeekStatusData = callbackList
                        };
                        PostEvent(storeEvent);
                    }
                });
            }
        }

        /// <summary>
        /// Shared builder for list results: SearchString is null and FoundString false, which sets
        /// these events apart from the world search, and the single dictionary entry is keyed by
        /// displayObjectType.
        /// </summary>
        private void SendDisplayResults(bool success, Enum.Search.SearchTypes searchTypes, DisplayObjectType displayObjectType, List<object> listOfSearchedData, string searchedGenre = "")
        {
            OnSendDisplayResults storeEvent = new OnSendDisplayResults
            {
                Successfull = success,
                SearchType = searchTypes,
                SearchString = null,
                FoundString = false,
                SearchedGenre = searchedGenre,
                DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>()
            };
            // A null list is replaced by an empty one, so the key is always present and readers
            // can index it directly.
            if (listOfSearchedData != null)
            {
                storeEvent.DictOfDisplayDatas.Add(displayObjectType, listOfSearchedData);
            }
            else
            {
                storeEvent.DictOfDisplayDatas.Add(displayObjectType, new List<object>());
            }

            PostEvent(storeEvent);
        }

        /// <summary>
        /// Sends the request to the server; the event is posted only on success, so a failure gives
        /// no event.
        /// </summary>
        public void RequestSong(UserProfile p_userProfile, string SongName, string musicDirector, string SongArtist, string SongAlbum, string Lyricist, string movieName, string year)
        {
            DataManager.Instance.RequestSong(p_userProfile, SongName, musicDirector, SongArtist, SongAlbum, Lyricist, movieName, year, (bool success) =>
            {
                if (success)
                {
                    // The posted SongRequest is built locally from the arguments, not read back
                    // from the server: RequestCount is 1, DateRequested is local time, and year is
                    // sent to the server but not copied into it.
                    OnSongRequestSuccess storeEvent = new OnSongRequestSuccess
                    {
                        NewSongRequest = new SongRequest
                        {
                            CreatedNew = true,
                            CurrentUserRequested = true,
                            IsFastTrack = false, 
                            Lyricist = Lyricist, 
                            MovieName = movieName, 
                            Album = SongAlbum, 
                            MusicDirector = musicDirector, 
                            SongArtist = SongArtist, 
                            SongName = SongName, 
                            RequestCount = 1, 
                            DateRequested = DateTime.Now

                        }
                    };
                    PostEvent(storeEvent);
                }


            });
        }
    }
}
