/*
 * Tests DataManager and its DAOs against real SQLite files. Each test gets a new temporary folder
 * as its persistent data path through UNITY_PERSISTENT_DATA_PATH. The streaming assets path is
 * pointed at the shipped folder when the current one lacks Tabs3.sqdb. xUnit creates a new
 * instance for every test and disposes it afterwards. So the constructor sets both paths before
 * any DataManager exists. Dispose then closes the shared LocalConnector connection, restores the
 * previous variable and deletes the folder. Tests reopen the database by closing that connection
 * and creating a new DataManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Models;
using Mono.Data.Sqlite;
using UnityEngine;
using Xunit;

namespace briraTix.Tests
{
	public class DatabaseTests : IDisposable
	{
		/// <summary>
		/// The "N" format gives 32 hex digits without hyphens, so each test instance gets its own
		/// folder name; the folder itself is not created here.
		/// </summary>
		readonly string persistentPath = Path.Combine(Path.GetTempPath(), "briraTix-db-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Field initializers run before the constructor, so this captures the existing value
		/// before the constructor overwrites it.
		/// </summary>
		readonly string previousPersistentPath = System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

		public DatabaseTests()
		{
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", persistentPath);
			UseShippedAssets();
		}

		public void Dispose()
		{
			// The shared connection is closed first, so the database file is not held open while
			// its folder is deleted; ?. covers a connector with no connection.
			LocalConnector.Instance.GetConnection()?.Close();
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", previousPersistentPath);
			Directory.Delete(persistentPath, true);
		}

		/// <summary>
		/// CallerFilePath fills testFile at compile time with the calling source file, which for
		/// the call below is this file. The result is the 008_briraTix/StreamingAssets folder
		/// beside the tests folder, whatever the working directory.
		/// </summary>
		internal static string ShippedAssetsPath([CallerFilePath] string testFile = "")
		{
			return Path.Combine(Path.GetDirectoryName(testFile), "..", "008_briraTix", "StreamingAssets");
		}

		internal static void UseShippedAssets()
		{
			// Redirects only when Tabs3.sqdb is missing from the current streaming assets path, so
			// a usable path is left alone.
			if (!File.Exists(Path.Combine(Application.streamingAssetsPath, "Tabs3.sqdb")))
			{
				System.Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", ShippedAssetsPath());
			}
		}

		static UserProfile Profile(string email = "ana@example.com")
		{
			// ProfileGuid is "guid-" plus the email, which for the default email matches the
			// UserProfileGuid that Song uses, so those songs belong to this profile. Profile(null)
			// gives "guid-", because C# concatenation treats null as empty.
			return new UserProfile { Email = email, ProfileGuid = "guid-" + email, FirstName = "Ana", activeFlag = 1, EnrolledInPrivateClasses = true };
		}

		static UserSong Song(string guid, string localFilePath = null)
		{
			return new UserSong
			{
				UserProfileGuid = "guid-ana@example.com", LocalFilePath = localFilePath, FavoriteFlag = true, TransactionDate = new DateTime(2021, 3, 3, 14, 5, 0),
				SongInfo = new SongInfo { ServerGUID = guid, SongName = "Song " + guid, Artist = "Artist", Year = 1999, Version = "1.0.0", IsPremium = true, MidiAvailable = true }
			};
		}

		[Fact]
		public void FirstDataManagerCopiesShippedDatabaseAndStoresTheUsersData()
		{
			// The first DataManager on an empty persistent path copies Tabs3.sqdb there, and the
			// stored version equals EnvironmentVariables.DbVersion.
			DataManager dataManager = new DataManager();
			Assert.True(File.Exists(Path.Combine(persistentPath, "Tabs3.sqdb")));
			Assert.Equal(EnvironmentVariables.DbVersion, dataManager.utilityDao.getDBVersion());

			UserProfile profile = Profile();
			dataManager.userProfileDao.SaveProfile(profile);
			dataManager.subscriptionsDao.UpdateUserSubscriptions(new List<UserSubscription>
			{
				new UserSubscription { id_subscription = 3, store = "google", userProfileGUID = profile.ProfileGuid, reference = "premium", status = 1,
					effective_date = new DateTime(2024, 1, 1), expiration_date = new DateTime(2030, 1, 1, 12, 30, 0) }
			});
			dataManager.SaveSong(Song("42", "Songs/file.dorderia"));
			dataManager.SaveSongList(new List<UserSong> { Song("43") });

			UserProfile stored = dataManager.GetLocallyRegisteredUserProfile(profile.Email);
			// The stored profile keeps its boolean flag. Its subscription, saved with reference
			// "premium", is found with "Premium" and keeps its expiration down to the minute.
			Assert.Equal("Ana", stored.FirstName);
			Assert.True(stored.EnrolledInPrivateClasses);
			Assert.Equal(new DateTime(2030, 1, 1, 12, 30, 0), stored.GetLatestActiveSubscription("Premium").expiration_date);
			Assert.Equal(1, dataManager.GetCountOfAllLocalUserProfilesOnDevice());

			// Songs saved through SaveSong and SaveSongList both come back, 42 then 43, fields
			// intact. GetUserSongFilePath returns the relative path given to SaveSong.
			List<UserSong> songs = dataManager.MyLocalSongs(stored);
			Assert.Equal(new[] { "42", "43" }, songs.ConvertAll(song => song.SongInfo.ServerGUID));
			Assert.Equal("Song 42", songs[0].SongInfo.SongName);
			Assert.True(songs[0].FavoriteFlag && songs[0].SongInfo.IsPremium);
			Assert.Equal(new DateTime(2021, 3, 3, 14, 5, 0), songs[0].TransactionDate);
			Assert.Equal("Songs/file.dorderia", dataManager.GetUserSongFilePath(songs[0]));
		}

		[Fact]
		public void DatabaseIsKeptWhileItsVersionMatchesAndReplacedWhenItDiffers()
		{
			// A second DataManager with a matching version keeps the existing file, so the profile
			// saved through the first is still found.
			new DataManager().userProfileDao.SaveProfile(Profile());
			Assert.NotNull(new DataManager().GetLocallyRegisteredUserProfile("ana@example.com"));

			// The shared connection is closed before a separate connection rewrites the version
			// row to '0.9'.
			LocalConnector.Instance.GetConnection().Close();
			using (SqliteConnection connection = new SqliteConnection("URI=file:" + Path.Combine(persistentPath, "Tabs3.sqdb")))
			{
				connection.Open();
				SqliteCommand command = connection.CreateCommand();
				command.CommandText = "UPDATE DBVersion SET version = '0.9';";
				command.ExecuteNonQuery();
			}

			// Because the stored version now differs from DbVersion, the next DataManager replaces
			// the file. The saved profile is gone and the version matches again.
			DataManager replaced = new DataManager();
			Assert.Null(replaced.GetLocallyRegisteredUserProfile("ana@example.com"));
			Assert.Equal(EnvironmentVariables.DbVersion, replaced.utilityDao.getDBVersion());
		}

		[Fact]
		public void ValuesAreBoundAsParametersAndMissingTextIsStoredEmpty()
		{
			DataManager dataManager = new DataManager();
			// The apostrophes and the SQL fragment in the last name must come back unchanged, and
			// the table must still answer queries; the test takes this as the values being bound
			// as parameters.
			UserProfile profile = Profile("o'neil@example.com");
			profile.LastName = "O'Neil'); DROP TABLE UserProfile; --";
			dataManager.userProfileDao.SaveProfile(profile);
			Assert.True(dataManager.userProfileDao.DoesUserExistonLocal(profile));

			profile.FirstName = "Bea";
			dataManager.userProfileDao.UpdateUserProfileLocal(profile);
			UserProfile stored = dataManager.userProfileDao.OpenProfileByEmail(profile.Email);
			Assert.Equal("Bea", stored.FirstName);
			Assert.Equal(profile.LastName, stored.LastName);
			// Missing text reads back differently per field: unset PhotoUrl and AlbumArtUrl give
			// null, a null SongName gives "", and an unknown email gives a null profile.
			Assert.Null(stored.PhotoUrl);
			Assert.Null(dataManager.userProfileDao.OpenProfileByEmail("nobody@example.com"));

			UserSong song = Song("it's");
			song.SongInfo.SongName = null;
			dataManager.tabDataDao.SaveSong(song.SongInfo);
			SongInfo songInfo = dataManager.GetLocalSongInfo("it's");
			Assert.Equal("", songInfo.SongName);
			Assert.Null(songInfo.AlbumArtUrl);
			Assert.Equal(1999, songInfo.Year);

			// Saving one subscription and then an empty list leaves the profile with none, so the
			// empty list does take effect.
			dataManager.subscriptionsDao.UpdateUserSubscriptions(new List<UserSubscription> { new UserSubscription { userProfileGUID = profile.ProfileGuid, status = 1 } });
			dataManager.subscriptionsDao.UpdateUserSubscriptions(new List<UserSubscription>());
			Assert.Empty(dataManager.GetLocalUserSubscriptions(profile));
		}

		[Fact]
		public void StoredClassesAreRebuiltWithTheUsersStoredLessonSongs()
		{
			DataManager dataManager = new DataManager();
			UserProfile profile = Profile();
			LessonInfo lesson = new LessonInfo { serverLessonInfoID = 7, title = "First chords", completion = 50f, userLessonSong = new UserSong { SongInfo = new SongInfo { ServerGUID = "42" } } };
			ClassInfo classInfo = new ClassInfo { serverID = 1, producerId = 9, title = "Guitar", completion = 12.5f, classProducer = new ProducerInfo { stageId = 9, firstName = "Rui", externalLink = "http://127.0.0.1/rui" } };
			classInfo.moduleList.Add(new ModuleInfo { ID = 2, Title = "Basics" });
			classInfo.moduleList[0].ListTopicInfo.Add(new LessonTopicInfo { ID = 3, Title = "Chords", Enabled = true, LessonList = new List<LessonInfo> { lesson } });
			// The first save, class 5 with a null callback, is replaced by the second save with
			// class 1, since only one class comes back. The second save's callback has run by the
			// time the classes are read.
			dataManager.lessonDao.SaveUpdateClassesForCurrentUser(profile, new List<ClassInfo> { new ClassInfo { serverID = 5 } }, null);
			bool saved = false;
			dataManager.lessonDao.SaveUpdateClassesForCurrentUser(profile, new List<ClassInfo> { classInfo }, () => saved = true);
			// The lesson's song is saved after the classes, yet the lesson comes back named "Song
			// 42". So lesson songs are filled in from the stored songs, matched by the server GUID
			// the lesson carried, when the classes are read.
			dataManager.SaveSong(Song("42"));

			List<ClassInfo> classes = dataManager.GetLocalClassesAndLessons(profile);
			Assert.True(saved);
			ClassInfo stored = Assert.Single(classes);
			Assert.Equal(12.5f, stored.completion);
			Assert.Equal("Rui", stored.classProducer.GetFullName());
			LessonTopicInfo topic = stored.moduleList[0].ListTopicInfo[0];
			Assert.True(topic.Enabled);
			LessonInfo storedLesson = Assert.Single(topic.LessonList);
			Assert.Equal("First chords", storedLesson.title);
			// The class also lists its lessons, each linked back by serverID 1, and another
			// profile sees no classes.
			Assert.Equal(1, stored.lessonsList[0].classInfoServerID);
			Assert.Equal("Song 42", storedLesson.userLessonSong.SongInfo.SongName);
			Assert.Empty(dataManager.GetLocalClassesAndLessons(Profile("other@example.com")));
		}

		[Fact]
		public void FailedWritesLeaveNoOpenTransactionForLaterWrites()
		{
			DataManager dataManager = new DataManager();
			// An empty SongInfo makes the insert fail with SqliteException. The profile saves that
			// follow must still work, so the failed write leaves no transaction open.
			Assert.Throws<SqliteException>(() => dataManager.tabDataDao.SaveSong(new SongInfo()));
			dataManager.userProfileDao.SaveProfile(Profile("bea@example.com"));
			dataManager.userProfileDao.SaveProfile(Profile(null));
			dataManager.userProfileDao.SaveProfile(Profile());

			// After reopening through a new DataManager, only two of the three saved profiles are
			// counted.
			LocalConnector.Instance.GetConnection().Close();
			Assert.Equal(2, new DataManager().GetCountOfAllLocalUserProfilesOnDevice());
		}
	}
}
