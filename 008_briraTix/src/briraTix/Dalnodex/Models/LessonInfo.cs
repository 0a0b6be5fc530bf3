/*
 * Lesson record holding ids, flags and a completion value; StorageController reads
 * userLessonSong.SongInfo to find each class's distinct lesson songs.
 */
namespace briraTix.Dalnodex.Models
{
	public class LessonInfo
	{
		public int classInfoServerID;
		public int serverLessonInfoID;
		public int prereqLessonInfoID;
		public int orderSequence;
		public string title;
		public string description;
		public string instructorName;
		public bool isTest;
		public bool enabled;
		public bool isCompletedFlag;
		public float completion;
		public UserSong userLessonSong;
	}
}
