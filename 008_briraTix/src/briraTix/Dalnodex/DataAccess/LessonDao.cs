/*
 * Stores and rebuilds a user's class tree in SQLite: classes with their modules, topics and
 * lessons, plus class producers, keyed by the user's profile GUID. Saving deletes the user's rows
 * in the four lesson tables and reinserts the whole tree in one transaction; producer rows are
 * upserted and never deleted. Loading runs four queries from the top level down and attaches each
 * row to a parent already built, so parents must be read before their children.
 * ForceSetSongsAsLessons sets the lesson flag both on stored song rows and on the given objects.
 */
using System;
using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
	/// <summary>
	/// The classes a user is enrolled in, with their modules, topics and lessons (tables
	/// LessonClass, LessonModule, LessonTopic, Lesson) and the class producers (table Producer), so
	/// that the lessons can be shown offline.
	/// </summary>
	public class LessonDao : BaseDAO
	{
		public LessonDao() : base()
		{
		}

		/// <summary>
		/// Marks the stored song details of these songs as lessons.
		/// </summary>
		public void ForceSetSongsAsLessons(UserProfile userProfile, List<UserSong> lessonSongs, Action callback)
		{
			// Both shared fields are reassigned here and disposed when the using blocks end, so
			// each call gets a fresh command and transaction on the one connection.
			using (dbCommand = dbConnection.CreateCommand())
			using (dbTransaction = dbConnection.BeginTransaction())
			{
				dbCommand.Connection = dbConnection;
				foreach (UserSong lessonSong in lessonSongs)
				{
					// Only songs already stored in SongInfo change; a GUID with no row updates
					// nothing.
					Execute("Update SongInfo SET lessonFlag = 1 Where ServerGUID = ?;", lessonSong.SongInfo.ServerGUID);
					// The in-memory flag is set even when no stored row matched.
					lessonSong.SongInfo.IsLessonFlag = true;
				}
				// Committed only after every song is processed; if anything throws first,
				// disposing the uncommitted transaction rolls the updates back.
				dbTransaction.Commit();
			}
			// The callback runs synchronously, after the commit.
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Replaces the stored classes of the user with these, in one transaction.
		/// </summary>
		public void SaveUpdateClassesForCurrentUser(UserProfile userProfile, List<ClassInfo> classes, Action callback)
		{
			// Every row written is tagged with this GUID, which is how GetUserLocalLessonsClass
			// finds the rows again.
			string guid = userProfile.ProfileGuid;
			using (dbCommand = dbConnection.CreateCommand())
			using (dbTransaction = dbConnection.BeginTransaction())
			{
				dbCommand.Connection = dbConnection;
				// Deleting the user's old rows first turns the save into a full replace, so a
				// class, module, topic or lesson left out of the new list disappears.
				foreach (string table in new[] { "LessonClass", "LessonModule", "LessonTopic", "Lesson" })
				{
					// The table name is concatenated because SQL parameters can bind only values;
					// it comes from the fixed list above.
					Execute("DELETE FROM " + table + " WHERE UserProfileGuid = ?;", guid);
				}
				foreach (ClassInfo classInfo in classes)
				{
					ProducerInfo producer = classInfo.classProducer;
					// A class with no producer stores only its ProducerId, and the left join on
					// load then leaves classProducer null.
					if (producer != null)
					{
						Execute("INSERT or REPLACE INTO Producer (StageId, StudioId, Honorific, FirstName, LastName, Background, ExternalLink) VALUES (?,?,?,?,?,?,?);",
							producer.stageId, producer.studioId, producer.honorific, producer.firstName, producer.lastName, producer.background, producer.externalLink);
					}
					// The parameter order must match the column list. The rowid order of these
					// inserts becomes the class order that loading returns.
					Execute("INSERT INTO LessonClass (UserProfileGuid, ServerID, ProducerId, OrderSequence, Title, Description, ClassArtUri, VideoURL, VideoType, " +
						"IsActive, IsCompleted, Completion) VALUES (?,?,?,?,?,?,?,?,?,?,?,?);", guid, classInfo.serverID, classInfo.producerId, classInfo.orderSequence,
						classInfo.title, classInfo.description, classInfo.classArtUri, classInfo.videoURL, classInfo.videoType, classInfo.isActive, classInfo.isCompleted,
						classInfo.completion);
					// Modules carry ClassServerID, topics add ModuleID and lessons add TopicID;
					// the loader uses these IDs to reattach each row to its parent.
					foreach (ModuleInfo module in classInfo.moduleList)
					{
						Execute("INSERT INTO LessonModule (UserProfileGuid, ClassServerID, ID, Difficulty, OrderSequence, PreRequiredModuleID, Title, Description, " +
							"VideoURL, VideoType, Enabled, Completion) VALUES (?,?,?,?,?,?,?,?,?,?,?,?);", guid, classInfo.serverID, module.ID, module.Difficulty,
							module.OrderSequence, module.PreRequiredModuleID, module.Title, module.Description, module.videoURL, module.videoType, module.Enabled,
							module.Completion);
						foreach (LessonTopicInfo topic in module.ListTopicInfo)
						{
							Execute("INSERT INTO LessonTopic (UserProfileGuid, ClassServerID, ModuleID, ID, OrderSequence, Difficulty, PreRequiredTopicID, Title, Grade, " +
								"Description, VideoURL, VideoType, Enabled, Completion) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?);", guid, classInfo.serverID, module.ID,
								topic.ID, topic.OrderSequence, topic.Difficulty, topic.PreRequiredTopicID, topic.Title, topic.Grade, topic.Description, topic.videoURL,
								topic.videoType, topic.Enabled, topic.Completion);
							foreach (LessonInfo lesson in topic.LessonList)
							{
								// Each lesson stores only its song's ServerGUID, so
								// lesson.userLessonSong and its SongInfo must be non-null here.
								Execute("INSERT INTO Lesson (UserProfileGuid, ClassServerID, ModuleID, TopicID, ServerLessonInfoID, PrereqLessonInfoID, OrderSequence, " +
									"Title, Description, InstructorName, IsTest, Enabled, IsCompletedFlag, Completion, SongServerGUID) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?);",
									guid, classInfo.serverID, module.ID, topic.ID, lesson.serverLessonInfoID, lesson.prereqLessonInfoID, lesson.orderSequence, lesson.title,
									lesson.description, lesson.instructorName, lesson.isTest, lesson.enabled, lesson.isCompletedFlag, lesson.completion,
									lesson.userLessonSong.SongInfo.ServerGUID);
							}
						}
					}
				}
				// One commit covers the deletes and the whole tree; an exception before it rolls
				// everything back.
				dbTransaction.Commit();
			}
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Rebuilds the stored classes of the user; each lesson's userLessonSong carries only the
		/// song's ServerGUID.
		/// </summary>
		public List<ClassInfo> GetUserLocalLessonsClass(UserProfile userProfile)
		{
			// Built in four passes (classes, modules, topics, lessons), each ordered by rowid, so
			// siblings come back in insert order.
			List<ClassInfo> classes = new List<ClassInfo>();
			string guid = userProfile.ProfileGuid;
			// The left join keeps classes whose producer row is missing; in that case producer
			// columns 11 to 17 are null.
			ReadData("select C.ServerID, C.ProducerId, C.OrderSequence, C.Title, C.Description, C.ClassArtUri, C.VideoURL, C.VideoType, C.IsActive, " +
				"C.IsCompleted, C.Completion, P.StageId, P.StudioId, P.Honorific, P.FirstName, P.LastName, P.Background, P.ExternalLink " +
				"from LessonClass C left join Producer P on P.StageId = C.ProducerId where C.UserProfileGuid = ? order by C.rowid;", () =>
			{
				while (dbReader.Read())
				{
					ClassInfo classInfo = new ClassInfo()
					{
						serverID = dbReader.GetInt32(0),
						producerId = dbReader.GetInt32(1),
						orderSequence = dbReader.GetInt32(2),
						title = dbReader[3] as string,
						description = dbReader[4] as string,
						classArtUri = dbReader[5] as string,
						videoURL = dbReader[6] as string,
						videoType = dbReader[7] as string,
						isActive = dbReader.GetBoolean(8),
						isCompleted = dbReader.GetBoolean(9),
						completion = dbReader.GetFloat(10)
					};
					// A null StageId means no producer matched, so classProducer stays unset.
					if (!dbReader.IsDBNull(11))
					{
						classInfo.classProducer = new ProducerInfo()
						{
							stageId = dbReader.GetInt32(11),
							studioId = dbReader.GetInt32(12),
							honorific = dbReader[13] as string,
							firstName = dbReader[14] as string,
							lastName = dbReader[15] as string,
							background = dbReader[16] as string,
							externalLink = dbReader[17] as string
						};
					}
					classes.Add(classInfo);
				}
			}, null, guid);
			// Runs after the class pass because each module is attached through FindClass to a
			// class already in the list.
			ReadData("select ClassServerID, ID, Difficulty, OrderSequence, PreRequiredModuleID, Title, Description, VideoURL, VideoType, Enabled, Completion " +
				"from LessonModule where UserProfileGuid = ? order by rowid;", () =>
			{
				while (dbReader.Read())
				{
					// Each module row needs its class loaded; with none, FindClass returns null
					// and the Add throws.
					FindClass(classes, dbReader.GetInt32(0)).moduleList.Add(new ModuleInfo()
					{
						ID = dbReader.GetInt32(1),
						Difficulty = dbReader.GetInt32(2),
						OrderSequence = dbReader.GetInt32(3),
						PreRequiredModuleID = dbReader.GetInt32(4),
						Title = dbReader[5] as string,
						Description = dbReader[6] as string,
						videoURL = dbReader[7] as string,
						videoType = dbReader[8] as string,
						Enabled = dbReader.GetBoolean(9),
						Completion = dbReader.GetFloat(10)
					});
				}
			}, null, guid);
			ReadData("select ClassServerID, ModuleID, ID, OrderSequence, Difficulty, PreRequiredTopicID, Title, Grade, Description, VideoURL, VideoType, " +
				"Enabled, Completion from LessonTopic where UserProfileGuid = ? order by rowid;", () =>
			{
				while (dbReader.Read())
				{
					// A topic's module is found by class ID and module ID, so module IDs only need
					// to be unique within a class.
					FindModule(classes, dbReader.GetInt32(0), dbReader.GetInt32(1)).ListTopicInfo.Add(new LessonTopicInfo()
					{
						ID = dbReader.GetInt32(2),
						OrderSequence = dbReader.GetInt32(3),
						Difficulty = dbReader.GetInt32(4),
						PreRequiredTopicID = dbReader.GetInt32(5),
						Title = dbReader[6] as string,
						Grade = dbReader[7] as string,
						Description = dbReader[8] as string,
						videoURL = dbReader[9] as string,
						videoType = dbReader[10] as string,
						Enabled = dbReader.GetBoolean(11),
						Completion = dbReader.GetFloat(12)
					});
				}
			}, null, guid);
			// This last pass needs every lesson's class, module and topic already attached.
			ReadData("select ClassServerID, ModuleID, TopicID, ServerLessonInfoID, PrereqLessonInfoID, OrderSequence, Title, Description, InstructorName, " +
				"IsTest, Enabled, IsCompletedFlag, Completion, SongServerGUID from Lesson where UserProfileGuid = ? order by rowid;", () =>
			{
				while (dbReader.Read())
				{
					// Read once because it is used in the lesson and in both lookups below.
					int classServerID = dbReader.GetInt32(0);
					// Only the GUID is restored into a new UserSong; the other SongInfo fields
					// keep their defaults.
					LessonInfo lesson = new LessonInfo()
					{
						classInfoServerID = classServerID,
						serverLessonInfoID = dbReader.GetInt32(3),
						prereqLessonInfoID = dbReader.GetInt32(4),
						orderSequence = dbReader.GetInt32(5),
						title = dbReader[6] as string,
						description = dbReader[7] as string,
						instructorName = dbReader[8] as string,
						isTest = dbReader.GetBoolean(9),
						enabled = dbReader.GetBoolean(10),
						isCompletedFlag = dbReader.GetBoolean(11),
						completion = dbReader.GetFloat(12),
						userLessonSong = new UserSong() { SongInfo = new SongInfo() { ServerGUID = dbReader.GetString(13) } }
					};
					int topicID = dbReader.GetInt32(2);
					// Attached to the topic with the matching ID inside its module.
					FindModule(classes, classServerID, dbReader.GetInt32(1)).ListTopicInfo.Find(topic => topic.ID == topicID).LessonList.Add(lesson);
					// The same lesson object also goes into the class's flat lessonsList, so both
					// views share one instance.
					FindClass(classes, classServerID).lessonsList.Add(lesson);
				}
			}, null, guid);
			return classes;
		}

		/// <summary>
		/// Returns the first class with this serverID, or null when there is none.
		/// </summary>
		private static ClassInfo FindClass(List<ClassInfo> classes, int serverID)
		{
			return classes.Find(classInfo => classInfo.serverID == serverID);
		}

		/// <summary>
		/// Searches modules only within the given class; if the class is not found, this throws.
		/// </summary>
		private static ModuleInfo FindModule(List<ClassInfo> classes, int classServerID, int moduleID)
		{
			return FindClass(classes, classServerID).moduleList.Find(module => module.ID == moduleID);
		}
	}
}
