using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Internal;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Setup;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using briraTix.InApp;
using briraTix.Login;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace briraTix.Tests
{
	/// <summary>
	/// xUnit runs the classes of one collection one at a time, which the shared static PlayerLoop,
	/// EventBus, DataManager instance and process environment need.
	/// </summary>
	[Collection("PlayerLoop")]
	public class AppStartTests : IClassFixture<AppStartTests.App>
	{
		/// <summary>
		/// The seeded account most tests log in as; LogIn derives its password, asha123.
		/// </summary>
		const string Asha = "asha@example.com";

		/// <summary>
		/// The backend stand-in on a free loopback port (its seed with a newer app version on offer), the settings pointed at it
		/// and at a fresh data folder, and the start scene: Init, the blocker, the loading overlay and the GuiManager.
		/// </summary>
		public class App : IDisposable
		{
			readonly Process server;
			/// <summary>
			/// A new data folder per fixture, so stored files and the written seed never carry over
			/// between test classes.
			/// </summary>
			readonly string data = Path.Combine(Path.GetTempPath(), "briraTix-app-" + Guid.NewGuid().ToString("N"));
			/// <summary>
			/// These values are kept so Dispose can put the environment back.
			/// </summary>
			readonly string previousData = System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
			readonly string previousSite = EnvironmentVariables.URLbaseSite, previousBase = EnvironmentVariables.URLBase;
			/// <summary>
			/// Every stdout line the server has printed; the output handler adds to it on another
			/// thread, so each access locks it.
			/// </summary>
			readonly List<string> served = new List<string>();

			public App()
			{
				// Root is the folder above this test file, so the server build is found anywhere
				// under stubs/Server/bin, and the first match is used.
				string dll = Directory.GetFiles(Path.Combine(Root(), "stubs", "Server", "bin"), "briraTix.Server.dll", SearchOption.AllDirectories).First();
				JsonNode seed = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(dll), "seed.json")));
				// The fixture's seed offers 3.4.0 as the newest version, which the version test
				// expects, and adds album 3, Unreleased, with no tracks, which
				// AlbumsAndTheirTracks expects to list as empty.
				seed["settings"]["newestVersion"] = "3.4.0";
				seed["albums"].AsArray().Add(JsonNode.Parse("{\"id\":3,\"name\":\"Unreleased\",\"artist\":\"Anil Das\",\"year\":\"2025\",\"added\":\"2024-01-01 09:00:00\",\"genre\":\"Folk\",\"tracks\":[]}"));
				Directory.CreateDirectory(data);
				// The edited seed goes into the data folder and reaches the server through
				// BRIRATIX_SERVER_SEED, leaving the shipped seed.json unchanged.
				File.WriteAllText(Path.Combine(data, "seed.json"), seed.ToJsonString());
				var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
				start.ArgumentList.Add(dll);
				// Port 0 lets the system pick a free port; the server prints the address it got.
				start.Environment["BRIRATIX_SERVER_URL"] = "http://127.0.0.1:0";
				start.Environment["BRIRATIX_SERVER_SEED"] = Path.Combine(data, "seed.json");
				server = Process.Start(start);
				server.OutputDataReceived += (sender, line) => { if (line.Data != null) lock (served) served.Add(line.Data); };
				server.BeginOutputReadLine();
				// Waits up to 30 seconds of real time for the listening line, then takes the URL
				// as that line's last space-separated word.
				Assert.True(SpinWait.SpinUntil(() => Count("listening on") > 0, 30000), "server did not start");
				string url = Lines().First(l => l.Contains("listening on")).Split(' ').Last();
				// The site root and the API root under /api both point at the server.
				EnvironmentVariables.URLbaseSite = url;
				EnvironmentVariables.URLBase = url + "/api";
				System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
				System.Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", DatabaseTests.ShippedAssetsPath());
				// Nulls DataManager's private static instance field so no instance made under an
				// earlier fixture's settings stays in it.
				typeof(DataManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

				PlayerLoop.Reset();
				new GameObject("Init").AddComponent<Init>();
				var canvas = new GameObject("Canvas");
				// The canvas stays inactive while it is built so that, as in Unity, the children's
				// Awake and OnEnable wait until their references are set and Scene has added its
				// objects.
				canvas.SetActive(false);
				// Blocker and LoadingOverlay get their serialized references by field name; their
				// Text and Button parts are built as further children of the canvas.
				Build<Blocker>(canvas, ("content", new GameObject("Content")), ("label", Build<Text>(canvas)), ("cancelButton", Build<Button>(canvas)));
				Build<LoadingOverlay>(canvas, ("content", new GameObject("Content")), ("label", Build<Text>(canvas)));
				// Scene lets a subclass add objects under the GuiManager, still before activation.
				Scene(Build<GuiManager>(canvas).transform);
				canvas.SetActive(true);
				// One frame lets the scene start before any test runs.
				PlayerLoop.Frame();
			}

			/// <summary>
			/// What a test class adds to the scene under the GuiManager before the scene starts.
			/// </summary>
			protected virtual void Scene(Transform gui)
			{
			}

			/// <summary>
			/// Counts cover the server's whole lifetime and every test of the fixture, so callers
			/// compare with a count taken beforehand.
			/// </summary>
			public int Count(string text)
			{
				return Lines().Count(l => l.Contains(text));
			}

			string[] Lines()
			{
				lock (served)
					return served.ToArray();
			}

			public void Dispose()
			{
				// Kill(true) ends the whole server process tree; waiting for its exit comes before
				// the data folder is deleted.
				server.Kill(true);
				server.WaitForExit();
				PlayerLoop.Reset();
				System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", previousData);
				EnvironmentVariables.URLbaseSite = previousSite;
				EnvironmentVariables.URLBase = previousBase;
				typeof(DataManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				Directory.Delete(data, true);
			}

			/// <summary>
			/// Each component gets its own child GameObject named after its type; SetParent with
			/// false keeps its local values rather than its world position.
			/// </summary>
			static T Build<T>(GameObject parent, params (string field, object value)[] references) where T : Component
			{
				var child = new GameObject(typeof(T).Name);
				child.transform.SetParent(parent.transform, false);
				T component = child.AddComponent<T>();
				foreach (var (field, value) in references)
					ScreensTests.Set(component, field, value);
				return component;
			}

			/// <summary>
			/// CallerFilePath fills in this source file's path at compile time, so Root is the
			/// parent of its folder wherever the tests run from.
			/// </summary>
			static string Root([CallerFilePath] string testFile = "")
			{
				return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), ".."));
			}
		}

		/// <summary>
		/// Keeps the first message that passes match, or the first of any kind when match is null,
		/// and ignores later ones; a match that always returns false lets a test count messages
		/// without keeping one.
		/// </summary>
		class Seen<T> : IEventListener<T> where T : class
		{
			readonly Func<T, bool> match;
			public T Message;

			public Seen(Func<T, bool> match)
			{
				this.match = match;
			}

			public void HandleEvent(T message)
			{
				if (Message == null && (match == null || match(message)))
					Message = message;
			}
		}

		readonly App app;

		public AppStartTests(App app)
		{
			this.app = app;
		}

		internal static GuiManager Gui
		{
			get { return MonoBehaviourSingleton<GuiManager>.Instance; }
		}

		internal static void Post<T>(T message) where T : class
		{
			EventBus.Instance.PostEvent(message);
		}

		/// <summary>
		/// Subscribes before act so a message posted during act itself is caught, then runs frames
		/// until a matching message arrives, with 60 as RunUntil's limit. A message posted before
		/// the call is missed, so a second Wait with an empty act only catches a later one.
		/// Unsubscribing in finally keeps a failed wait from leaving a listener on the shared
		/// EventBus.
		/// </summary>
		internal static T Wait<T>(Action act, Func<T, bool> match = null) where T : class
		{
			var seen = new Seen<T>(match);
			EventBus.Instance.Subscribe(seen);
			try
			{
				act();
				Assert.True(PlayerLoop.RunUntil(() => seen.Message != null, 60f), typeof(T).Name + " did not come");
				return seen.Message;
			}
			finally
			{
				EventBus.Instance.Unsubscribe(seen);
			}
		}

		/// <summary>
		/// Filters on SearchType since other searches may answer meanwhile, requires Successfull,
		/// and casts the list stored under items, so a wrong T fails with an invalid cast.
		/// </summary>
		internal static List<T> Results<T, TRequest>(TRequest request, SearchTypes type, DisplayObjectType items) where TRequest : class
		{
			OnSendDisplayResults results = Wait<OnSendDisplayResults>(() => Post(request), r => r.SearchType == type);
			Assert.True(results.Successfull);
			return results.DictOfDisplayDatas[items].Cast<T>().ToList();
		}

		internal static void Until(Func<bool> done)
		{
			Assert.True(PlayerLoop.RunUntil(done, 60f));
		}

		/// <summary>
		/// Polls the server log for up to 5 seconds of real time and runs no frames meanwhile.
		/// </summary>
		void Served(int before, string request)
		{
			Assert.True(SpinWait.SpinUntil(() => app.Count(request) > before, 5000), request + " was not served");
		}

		/// <summary>
		/// Keeps a session already open for this email; otherwise logs out and logs in with the
		/// local part plus 123 as the password, so Asha uses asha123.
		/// </summary>
		internal static void LogIn(string email = Asha)
		{
			if (Gui.UserProfile != null && Gui.UserProfile.Email == email)
				return;
			LogOut();
			Wait<OnUserLoginSuccessOpenMainPanel>(() => Post(new OnRequestLogin { Email = email, Password = email.Split('@')[0] + "123", WhichNetwork = SocialNetwork.NONE }));
			Assert.Equal(email, Gui.UserProfile.Email);
		}

		/// <summary>
		/// Does nothing without a user; otherwise runs frames until the profile is gone.
		/// </summary>
		static void LogOut()
		{
			if (Gui.UserProfile != null)
			{
				Post(new OnRequestLogout());
				Until(() => Gui.UserProfile == null);
			}
		}

		/// <summary>
		/// Points the connectivity check at a host under the reserved .invalid domain, which does
		/// not resolve, and rechecks so DataManager sees the connection as lost. finally restores
		/// the host, rechecks and logs out, since an offline login leaves a profile open.
		/// </summary>
		internal static void Offline(Action job)
		{
			string host = EnvironmentVariables.ConnectivityHost;
			EnvironmentVariables.ConnectivityHost = "offline.invalid";
			try
			{
				DataManager.Instance.VerifyInternetConnection();
				job();
			}
			finally
			{
				EnvironmentVariables.ConnectivityHost = host;
				DataManager.Instance.VerifyInternetConnection();
				LogOut();
			}
		}

		// ---- login ----

		[Fact]
		public void EmailLoginSucceedsAndSyncStoresTheLibrary()
		{
			LogOut();
			Wait<OnUserLoginSuccess>(() => Post(new OnRequestLogin { Email = Asha, Password = "asha123", WhichNetwork = SocialNetwork.NONE }));
			// The second Wait catches the main-panel message that follows login success; only then
			// is the library looked for in local storage.
			Wait<OnUserLoginSuccessOpenMainPanel>(() => { });

			Assert.Equal("Asha", Gui.UserProfile.FirstName);
			Assert.Contains(DataManager.Instance.MyLocalSongs(Gui.UserProfile), s => s.SongInfo.SongName == "Raag Sunrise");
		}

		[Fact]
		public void WrongPasswordFailsWithTheMismatchMessage()
		{
			LogOut();
			Wait<OnSendDisplayableMessage>(() => Post(new OnRequestLogin { Email = Asha, Password = "nope", WhichNetwork = SocialNetwork.NONE }),
				m => m.TheMessage == DisplayableMessage.EmailPasswordMismatch);

			// A failed login leaves no profile.
			Assert.Null(Gui.UserProfile);
		}

		[Fact]
		public void AutoLoginUsesTheStoredAccountAndFetchesTheUserImage()
		{
			LogOut();
			// Set then Get round-trips the stored auto-login account, whose values the request
			// then carries.
			AutoLoginData.Set("ravi@example.com", "ravi123", SocialNetwork.NONE);
			string email, password;
			SocialNetwork network;
			AutoLoginData.Get(out email, out password, out network);

			OnUserImageDownloaded image = Wait<OnUserImageDownloaded>(() => Post(new OnRequestAutoLogin { Email = email, Password = password, WhichNetwork = network }));

			Assert.Equal("ravi@example.com", Gui.UserProfile.Email);
			Assert.True(image.UserImage.width > 0);
		}

		[Fact]
		public void OfflineLoginOpensTheStoredProfileSongsAndLessons()
		{
			LogIn();
			// Logging in and out leaves this account's data on the device, but logout clears the
			// stored auto-login account, so it is set again for the offline login.
			LogOut();
			AutoLoginData.Set(Asha, "asha123", SocialNetwork.NONE);
			Offline(() =>
			{
				List<UserSong> songs = Results<UserSong, OnRequestOfflineLogin>(new OnRequestOfflineLogin(), SearchTypes.StoredSongs, DisplayObjectType.USER_SONG);
				List<ClassInfo> lessons = Wait<OnSendDisplayResults>(() => Post(new OnRequestLocalLessons()), r => r.SearchType == SearchTypes.LocalLessons).classInfo;

				Assert.Equal(Asha, Gui.UserProfile.Email);
				Assert.Contains(songs, s => s.SongInfo.SongName == "Raag Sunrise");
				Assert.Contains(lessons, c => c.title == "Keyboard Basics");
			});
		}

		[Fact]
		public void OfflineLoginOfAnAccountNotOnTheDeviceFails()
		{
			LogOut();
			// This account has never logged in on the device, so the offline login has nothing to
			// open.
			AutoLoginData.Set("nobody@example.com", "x", SocialNetwork.NONE);
			Offline(() => Wait<OnSendDisplayableMessage>(() => Post(new OnRequestOfflineLogin()), m => m.TheMessage == DisplayableMessage.NoConnectionNoUser));

			Assert.Null(Gui.UserProfile);
		}

		[Fact]
		public void SignUpChecksTheEmailThenRegistersAndLogsIn()
		{
			LogOut();
			// A random email keeps the sign-up new on every run against the fixture's server.
			string email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
			// An email already in use answers with its profile, a free one with none.
			Assert.NotNull(Wait<OnSendNewUserNameQuality>(() => Post(new OnSendCheckEmailAvailability { EmailToCheck = Asha })).UserProfile);
			Assert.Null(Wait<OnSendNewUserNameQuality>(() => Post(new OnSendCheckEmailAvailability { EmailToCheck = email })).UserProfile);
			// Signing up with a taken email fails with EmailInUse and logs nobody in.
			Wait<OnSendDisplayableMessage>(() => Post(new OnNewUserDataSuplied { Email = "ravi@example.com", FirstName = "Ravi", LastName = "Rao", Password = "ravi123", WhichSocialNetwork = SocialNetworkTypes.Email }),
				m => m.TheMessage == DisplayableMessage.EmailInUse);
			Assert.Null(Gui.UserProfile);

			Wait<OnUserLoginSuccessOpenMainPanel>(() => Post(new OnNewUserDataSuplied { Email = email, FirstName = "Nila", LastName = "Das", Password = "nila123", WhichSocialNetwork = SocialNetworkTypes.Email }));

			Assert.Equal(email, Gui.UserProfile.Email);
		}

		[Fact]
		public void PasswordIsResetAndChangedOnlyWithTheCurrentOne()
		{
			LogIn("tara@example.com");
			// The count is taken before posting, since earlier tests of the fixture may have made
			// the same request.
			int before = app.Count("GET /api/user/passwordReset/tara@example.com 200");
			Post(new OnRequestResetEmailPassword { EmailAddress = "tara@example.com" });
			Served(before, "GET /api/user/passwordReset/tara@example.com 200");

			// change returns the first message other than None, whatever it is.
			Func<string, string, DisplayableMessage> change = (current, next) => Wait<OnSendDisplayableMessage>(
				() => Post(new OnRequestChangeEmailPassword { CurrentPassword = current, NewPassword = next }), m => m.TheMessage != DisplayableMessage.None).TheMessage;
			Assert.Equal(DisplayableMessage.ChangePasswordMissmatch, change("wrong", "tara456"));
			Assert.Equal(DisplayableMessage.PasswordChanged, change("tara123", "tara456"));
			// Changing back keeps tara123, the password LogIn derives, valid for later tests.
			Assert.Equal(DisplayableMessage.PasswordChanged, change("tara456", "tara123"));
		}

		[Fact]
		public void FacebookLoginFinishesAfterTheBrowserSignIn()
		{
			LogOut();
			// OpenedUrls records the URLs the app opens; clearing it makes index 0 this login's
			// sign-in page.
			PlayerLoop.OpenedUrls.Clear();
			Post(new OnRequestLogin { Email = string.Empty, Password = string.Empty, WhichNetwork = SocialNetwork.FACEBOOK });
			Until(() => PlayerLoop.OpenedUrls.Count > 0);

			// Fetching that page stands in for the browser sign-in; the login completes only after
			// it, while the listener is already subscribed.
			Wait<OnUserLoginSuccessOpenMainPanel>(() => new HttpClient().GetStringAsync(PlayerLoop.OpenedUrls[0]).Wait());

			Assert.Equal("100200300400500@facebook.com", Gui.UserProfile.Email);
		}

		[Fact]
		public void LogoutSavesTheEngagementAndForgetsTheUser()
		{
			LogIn();
			// Logout must post the engagement and clear the stored auto-login account.
			int before = app.Count("POST /api/user/engagement 200");

			LogOut();

			Served(before, "POST /api/user/engagement 200");
			string email, password;
			SocialNetwork network;
			Assert.False(AutoLoginData.Get(out email, out password, out network));
		}

		// ---- sync, home, search ----

		[Fact]
		public void SyncFetchesTheProfileLibraryAndClasses()
		{
			LogIn();
			int before = app.Count("GET /api/classes/asha@example.com 200");

			Wait<OnSyncFinished>(() => Post(new OnRequestSyncData()));

			Served(before, "GET /api/classes/asha@example.com 200");
			// Sync must also have stored a positive limit of stored songs.
			Assert.True(PlayerPreferencesManager.GetMaxStoredSongs() > 0);
		}

		[Fact]
		public void SyncRequestedDuringASyncDoesNotRunASecond()
		{
			LogIn();
			// The first sync counts as running once the server has been asked for maxStoredSongs;
			// only then is the second request posted.
			int settings = app.Count("GET /api/settings/maxStoredSongs"), before = app.Count("GET /api/library/asha@example.com");
			Post(new OnRequestSyncData());
			Until(() => app.Count("GET /api/settings/maxStoredSongs") > settings);
			// One OnSyncFinished is awaited per request, yet the library must have been fetched
			// only once.
			Wait<OnSyncFinished>(() => Post(new OnRequestSyncData()));
			Wait<OnSyncFinished>(() => { });

			// Gives a stray second library fetch up to a second to show in the log before the
			// exact count is checked.
			SpinWait.SpinUntil(() => app.Count("GET /api/library/asha@example.com") > before + 1, 1000);
			Assert.Equal(before + 1, app.Count("GET /api/library/asha@example.com"));
		}

		[Fact]
		public void ConnectionLostDuringASyncEndsItOnceAndItStaysInProgressUntilItsRequestsReturn()
		{
			LogIn();
			int opened = 0, settings = app.Count("GET /api/settings/maxStoredSongs");
			// match always returns false, so every main-panel message posted while subscribed adds
			// one to opened and none is kept.
			var counter = new Seen<OnUserLoginSuccessOpenMainPanel>(message => { opened++; return false; });
			EventBus.Instance.Subscribe(counter);
			try
			{
				Post(new OnRequestSyncData());
				Until(() => app.Count("GET /api/settings/maxStoredSongs") > settings);
				Offline(() =>
				{
					// Going offline has already ended the sync once, yet syncInProgress stays true
					// until its pending requests return; half a second of frames afterwards must
					// bring no second main-panel message.
					Assert.Equal(1, opened);
					Assert.True(DataManager.Instance.syncInProgress);
					Until(() => !DataManager.Instance.syncInProgress);
					PlayerLoop.Run(0.5f);
					Assert.Equal(1, opened);
				});
			}
			finally
			{
				EventBus.Instance.Unsubscribe(counter);
			}
		}

		[Fact]
		public void HomeListsPopularAndRecentlyAddedSongs()
		{
			LogIn();
			// Popular only needs results; recently added must include Rain Song.
			Assert.NotEmpty(Results<SongInfo, OnRequestPopular>(new OnRequestPopular(), SearchTypes.Popular, DisplayObjectType.SONG_INFO));
			Assert.Contains(Results<SongInfo, OnRequestRecentlyAdded>(new OnRequestRecentlyAdded(), SearchTypes.RecentlyAdded, DisplayObjectType.SONG_INFO), s => s.SongName == "Rain Song");
		}

		[Fact]
		public void GenresAndTheSongsOfAGenre()
		{
			LogIn();
			List<GenreDisplayData> genres = Results<GenreDisplayData, OnRequestGenres>(new OnRequestGenres(), SearchTypes.Genres, DisplayObjectType.GENRE);
			List<UserSong> folk = Results<UserSong, OnRequestGenreSongs>(new OnRequestGenreSongs { Genre = "Folk" }, SearchTypes.GenresSongs, DisplayObjectType.USER_SONG);

			Assert.Contains(genres, g => g.GenreName == "Folk");
			// Sorting makes the check independent of the order the songs arrive in.
			Assert.Equal(new[] { "Desert Wind", "Old Radio" }, folk.Select(s => s.SongInfo.SongName).OrderBy(n => n));
		}

		[Fact]
		public void AlbumsAndTheirTracks()
		{
			LogIn();
			List<AlbumInfo> albums = null;
			List<TrackSong> tracks = null;
			// These calls answer through callbacks rather than the EventBus, so frames run until
			// the list is set; group and success are not checked.
			DataManager.Instance.GetAlbums("home", 12, (group, success, list) => albums = list);
			Until(() => albums != null);
			DataManager.Instance.GetTracksForAlbum("tracks", albums.Single(a => a.AlbumName == "Sand and Stars").Id, Gui.UserProfile, (group, success, list) => tracks = list);
			Until(() => tracks != null);

			Assert.Equal(new[] { "Desert Wind", "Old Radio", "Temple Bells" }, tracks.OrderBy(t => t.TrackNumber).Select(t => t.Song.SongInfo.SongName));

			List<TrackSong> none = null;
			// The fixture's Unreleased album has no tracks, which must give an empty list, not
			// null.
			DataManager.Instance.GetTracksForAlbum("none", albums.Single(a => a.AlbumName == "Unreleased").Id, Gui.UserProfile, (group, success, list) => none = list);
			Until(() => none != null);
			Assert.Empty(none);
		}

		[Fact]
		public void WorldSearchGroupsTheFoundSongs()
		{
			LogIn();
			OnSendDisplayResults results = Wait<OnSendDisplayResults>(() => Post(new OnSendSearchRequest { SearchValue = "Rain" }), r => r.SearchType == SearchTypes.World);

			Assert.True(results.FoundString);
			// Found songs are grouped by the field that matched; Rain Song is under SongName.
			Assert.Contains(results.DictListsSearchedSongs[WorldSearchSubCategories.SongName], s => s.SongInfo.SongName == "Rain Song");
		}

		// ---- library ----

		[Fact]
		public void LibraryFavouritesAlbumsAndPlayHistory()
		{
			LogIn();
			List<UserSong> library = Results<UserSong, OnRequestLibrary>(new OnRequestLibrary(), SearchTypes.Library, DisplayObjectType.USER_SONG);
			// Picks a song that is not yet a favourite, so the change is an add.
			UserSong song = library.First(s => !s.FavoriteFlag);
			song.FavoriteFlag = true;
			int before = app.Count("POST /api/favorites/add 200");
			Post(new OnRequestChangeFavorite { Song = song });
			Served(before, "POST /api/favorites/add 200");

			Assert.NotEmpty(Results<AlbumInfo, OnRequestLibraryAlbums>(new OnRequestLibraryAlbums(), SearchTypes.LibraryAlbums, DisplayObjectType.ALBUM_INFO));
			Assert.Contains(Results<UserSong, OnRequestPlayedHistory>(new OnRequestPlayedHistory(), SearchTypes.RecentlyPlayedHistory, DisplayObjectType.USER_SONG), s => s.SongInfo.SongName == "Temple Bells");
			// The favourite flag must also reach the locally stored copy.
			Assert.Contains(DataManager.Instance.MyLocalSongs(Gui.UserProfile), s => s.SongInfo.ServerGUID == song.SongInfo.ServerGUID && s.FavoriteFlag);
		}

		[Fact]
		public void StoredSongOpensFromItsFile()
		{
			LogIn();
			List<UserSong> stored = Results<UserSong, OnRequestLocalStoredSongs>(new OnRequestLocalStoredSongs(), SearchTypes.StoredSongs, DisplayObjectType.USER_SONG);
			// Only a stored song whose file exists is opened.
			UserSong song = stored.First(s => File.Exists(s.LocalFilePath));

			Post(new OnRequestOpenTab { Song = song });

			Assert.True(PlaybackController.Instance.IsInitialized);
			// The opened file must start with PK, the signature of a ZIP archive.
			Assert.Equal((byte)'P', PlaybackController.Instance.SongFile[0]);
			Assert.Equal((byte)'K', PlaybackController.Instance.SongFile[1]);
			// Opening it counted a play, so the next play counts one more.
			Assert.Equal(PlayerPrefs.GetInt("SongID_" + song.SongInfo.ServerGUID) + 1, PlayerPreferencesManager.IncrementSongIDPlayCount(song.SongInfo.ServerGUID));
		}

		// ---- song requests ----

		[Fact]
		public void SongRequestIsAddedAndListedAsMine()
		{
			LogIn();
			// A random name keeps the request new each run.
			string name = "Request " + Guid.NewGuid().ToString("N").Substring(0, 6);
			Wait<OnSongRequestSuccess>(() => Post(new OnSendSongRequest { SongName = name, MusicDirector = "A R", SongArtist = "B", Album = "C", Lyricist = "D", Movie = "E", Year = "2024" }));

			Assert.Contains(Results<SongRequest, OnRequestUserRequests>(new OnRequestUserRequests(), SearchTypes.UsersRequests, DisplayObjectType.SONG_REQUEST), r => r.SongName == name);
		}

		[Fact]
		public void MatchingRequestsAndExistingSongsAreFound()
		{
			LogIn();
			OnSendMatchingRequestResults similar = Wait<OnSendMatchingRequestResults>(() => Post(new OnSendMatchingRequests { SearchValue = "Blue", MaxNumberOfList = 5 }), r => r.RequestsType == MatchingRequestsSearchType.SIMILAR);
			OnSendMatchingRequestResults existing = Wait<OnSendMatchingRequestResults>(() => Post(new OnSendSearchingForExistingSongs { SearchValue = "Rain" }), r => r.RequestsType == MatchingRequestsSearchType.EXISTING);

			Assert.Contains(similar.SimilarMatchingSongRequests, r => r.SongName == "Blue Lotus");
			Assert.Contains(existing.ExistingSongs, s => s.SongInfo.SongName == "Rain Song");
		}

		[Fact]
		public void UpvotedRequestCountsOneMore()
		{
			LogIn("ravi@example.com");
			// Single requires the search to find exactly one Kesariya request.
			SongRequest request = Wait<OnSendMatchingRequestResults>(() => Post(new OnSendMatchingRequests { SearchValue = "Kesariya", MaxNumberOfList = 5 }), r => r.RequestsType == MatchingRequestsSearchType.SIMILAR).SimilarMatchingSongRequests.Single();
			bool? added = null;

			// The callback must report true and the success message carry the same request.
			OnUpvoteRequestSuccess upvote = Wait<OnUpvoteRequestSuccess>(() => Post(new OnSendSongRequestAddToList { AddToSongRequest = request, FinishCallback = ok => added = ok }));

			Assert.True(added);
			Assert.Equal(request.SongName, upvote.NewSongRequest.SongName);
		}

		[Fact]
		public void TrendingAndFulfilledRequests()
		{
			LogIn();
			Assert.Contains(Results<SongRequest, OnRequestTrendingRequests>(new OnRequestTrendingRequests(), SearchTypes.TrendingRequests, DisplayObjectType.SONG_REQUEST), r => r.SongName == "Kesariya Dreams");
			// Only a successful answer is required for fulfilled songs.
			Assert.NotNull(Results<UserSong, OnRequestFulfiledUserSongs>(new OnRequestFulfiledUserSongs(), SearchTypes.RequestAllFullfilledSongs, DisplayObjectType.USER_SONG));
		}

		// ---- lessons ----

		[Fact]
		public void UserClassesComeWithTheirLessonSongsAndProducer()
		{
			LogIn();
			bool? finished = null;
			// Subscribed before the lesson request, classResults catches the Classes results
			// posted while that request runs.
			var classResults = new Seen<OnSendDisplayResults>(r => r.SearchType == SearchTypes.Classes);
			EventBus.Instance.Subscribe(classResults);
			List<UserSong> lessonSongs = Results<UserSong, OnRequestClassInfoDataForUser>(new OnRequestClassInfoDataForUser { finishCallback = ok => finished = ok }, SearchTypes.Lesson, DisplayObjectType.USER_SONG);
			EventBus.Instance.Unsubscribe(classResults);
			List<ClassInfo> classes = classResults.Message.classInfo;
			List<ClassInfo> producerClasses = null;
			// The first class's producer is asked for all of their classes; two are expected.
			DataManager.Instance.GetProducerClasses(Gui.UserProfile, "producer", classes[0].classProducer, (ok, group, producer, list) => producerClasses = list);
			Until(() => producerClasses != null);

			Assert.True(finished);
			Assert.Equal(new[] { "Keyboard Basics" }, classes.Select(c => c.title));
			// The lesson songs must be exactly 107 and 108, each flagged as a lesson.
			Assert.Equal(new[] { "107", "108" }, lessonSongs.Select(s => s.SongInfo.ServerGUID).OrderBy(id => id));
			Assert.All(lessonSongs, s => Assert.True(s.SongInfo.IsLessonFlag));
			Assert.Equal(2, producerClasses.Count);
		}

		// ---- legal, version ----

		[Fact]
		public void LegalTextIsFetched()
		{
			// Legal text needs no login.
			Assert.StartsWith("Terms of use", Wait<OnSendLegalText>(() => Post(new OnRequestLegalTextId())).LegalText);
		}

		[Fact]
		public void NewerVersionIsOfferedAndAnOldOneMustUpdate()
		{
			LogIn();
			bool? oldRuns = null, currentRuns = null;
			OnVersionUpdateAvailable update = Wait<OnVersionUpdateAvailable>(() => Post(new OnRequestCheckVersionUpdateAvailable { UserEmail = Asha }));
			// The server's minimum running version must rule out 2.9.0 but not 3.3.4.
			DataManager.Instance.IsAboveMinimumRunningVersion("2.9.0", ok => oldRuns = ok);
			DataManager.Instance.IsAboveMinimumRunningVersion("3.3.4", ok => currentRuns = ok);
			Until(() => oldRuns != null && currentRuns != null);

			Assert.Equal("3.4.0", update.VersionUpdateInfo.version);
			Assert.False(oldRuns);
			Assert.True(currentRuns);
		}

		// ---- subscriptions ----

		[Fact]
		public void StoreListsTheSubscriptionsButNotThePoints()
		{
			LogIn();
			// Frames run until InAppConnector reports it is initialised.
			Until(() => InAppConnector.Instance.IsInitialized());

			Assert.NotNull(InAppConnector.Instance.GetProduct("premium_monthly"));
			// Subscriptions are listed; points_100 is not offered.
			Assert.Null(InAppConnector.Instance.GetProduct("points_100"));
		}

		[Fact]
		public void UnpaidPurchaseLeavesPremiumLockedAndRestoreFindsNothing()
		{
			LogIn();
			Until(() => InAppConnector.Instance.IsInitialized());
			SubscriptionPurchaseResponseType? response = null;
			bool? restored = null;

			// Both results are checked right after posting without running frames, so their
			// callbacks must be called within Post.
			Post(new OnRequestSubscriptionPurchase { subscriptionInfo = new SubscriptionProductInfo { id = "1", productID = "premium_monthly" }, finishCallback = (ok, subscription, type) => response = type });
			Post(new OnRequestRestoreProducts { finishCallback = ok => restored = ok });

			Assert.Equal(SubscriptionPurchaseResponseType.ERROR, response);
			Assert.False(restored);
			// Premium stays locked since nothing was paid.
			Assert.False(Gui.UserProfile.HasAcessToPremiumSongs(true));
		}

		[Fact]
		public void PaidPurchaseIsValidatedByTheServer()
		{
			LogIn("tara@example.com");
			Until(() => InAppConnector.Instance.IsInitialized());
			UserSubscription bought = null;
			SubscriptionPurchaseResponseType? response = null;
			// SetPaid makes the test store pay for premium_yearly; finally unsets it so later
			// purchases stay unpaid.
			UnityEngine.Purchasing.TestStore.SetPaid("premium_yearly", true);
			try
			{
				Post(new OnRequestSubscriptionPurchase { subscriptionInfo = new SubscriptionProductInfo { id = "2", productID = "premium_yearly" }, finishCallback = (ok, subscription, type) => { bought = subscription; response = type; } });
				Until(() => response != null);
			}
			finally
			{
				UnityEngine.Purchasing.TestStore.SetPaid("premium_yearly", false);
			}

			Assert.Equal(SubscriptionPurchaseResponseType.PURCHASED, response);
			Assert.Equal("premium", bought.reference);
		}

		// ---- practice sessions, notifications ----

		[Fact]
		public void QueuedPracticeSessionIsUploadedAndLeavesTheQueue()
		{
			LogIn();
			// Queues one practice session for Asha.
			PlayerPreferencesManager.UpdateSessionData(Asha, "101", 0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 120, 90);
			int before = app.Count("POST /api/sessions 200");

			Post(new OnRequestFireStoredSessionsIfAny());

			Served(before, "POST /api/sessions 200");
			// The upload must also empty Asha's queue.
			Until(() => PlayerPreferencesManager.GetSessionListForID(Asha).Count == 0);
		}

		[Fact]
		public void DeviceIsRegisteredForNotificationsOnce()
		{
			LogIn();
			// The first registration is awaited through the stored flag; a second post, followed
			// by a second of frames, must send nothing.
			Post(new RegisterForNotification());
			Until(() => PlayerPreferencesManager.HasUserRegisteredForNotifications(Asha));
			int before = app.Count("POST /api/user/notifications");

			Post(new RegisterForNotification());
			PlayerLoop.Run(1f);

			Assert.Equal(before, app.Count("POST /api/user/notifications"));
		}

		[Fact]
		public void NotificationSubmitThatFailedAtSignUpIsRetriedAtTheNextLogin()
		{
			LogIn();
			LogOut();
			string name = "new" + Guid.NewGuid().ToString("N").Substring(0, 8), email = name + "@example.com", api = EnvironmentVariables.URLBase;
			try
			{
				// The match switches URLBase to an address the app cannot reach as soon as login
				// succeeds, then returns true, so the notification submit after login fails while
				// the login itself stands.
				Wait<OnUserLoginSuccess>(() => Post(new OnNewUserDataSuplied { Email = email, FirstName = "Nila", LastName = "Das", Password = name + "123", WhichSocialNetwork = SocialNetworkTypes.Email }),
					m => (EnvironmentVariables.URLBase = "http://127.0.0.1:1/api") != null);
			}
			finally
			{
				// The real API root comes back even if the wait fails.
				EnvironmentVariables.URLBase = api;
			}
			Wait<OnUserLoginSuccessOpenMainPanel>(() => { });
			Assert.False(PlayerPreferencesManager.HasUserRegisteredForNotifications(email));
			LogOut();
			int before = app.Count("POST /api/user/notifications 200");

			// The next login must retry the submit and store the flag.
			LogIn(email);

			Served(before, "POST /api/user/notifications 200");
			Until(() => PlayerPreferencesManager.HasUserRegisteredForNotifications(email));
		}
	}

	/// <summary>
	/// Sharing the PlayerLoop collection keeps this class from running alongside AppStartTests.
	/// </summary>
	[Collection("PlayerLoop")]
	public class LoginScreenTests : IClassFixture<LoginScreenTests.LoginScene>
	{
		/// <summary>
		/// The app's start scene (see AppStartTests.App) with the login screen and its page.
		/// </summary>
		public class LoginScene : AppStartTests.App
		{
			/// <summary>
			/// Adds an exclusive LoginPanel and its LoginPage under the GuiManager and wires their
			/// references by field name; the three buttons are root objects outside the canvas.
			/// </summary>
			protected override void Scene(Transform gui)
			{
				var panel = new GameObject("LoginPanel");
				panel.transform.SetParent(gui, false);
				var login = panel.AddComponent<LoginPanel>();
				login.Type = PanelType.Login;
				login.exibitionType = PanelExibitionType.EXCLUSIVE;
				var child = new GameObject("LoginPage");
				child.transform.SetParent(panel.transform, false);
				var page = child.AddComponent<LoginPage>();
				ScreensTests.Set(login, "loginPage", page);
				ScreensTests.Set(page, "loginPanel", login);
				ScreensTests.Set(page, "animator", child.AddComponent<Animator>());
				ScreensTests.Set(page, "emailField", child.AddComponent<InputField>());
				foreach (string button in new[] { "loginButton", "forgotButton", "loginWithFacebokButton" })
					ScreensTests.Set(page, button, new GameObject(button).AddComponent<Button>());
			}
		}

		[Fact]
		public void BlockerIsHiddenAfterLoginAndSync()
		{
			var page = UnityEngine.Object.FindObjectOfType<LoginPage>();
			// Waits for the page to open before typing into it.
			AppStartTests.Until(() => page.IsOpen);
			page.InputEmailChanged("asha@example.com");
			page.InputPasswordChanged("asha123");

			AppStartTests.Wait<OnUserLoginSuccessOpenMainPanel>(page.ButtonLogin);
			// A second of frames after the main panel opens gives the Blocker time to hide.
			PlayerLoop.Run(1f);

			Assert.False(MonoBehaviourSingleton<Blocker>.Instance.IsActive());
		}
	}
}
