using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	/// <summary>
	/// A class with its modules; as a list item it is shown as one of a producer's classes.
	/// </summary>
	public class ClassInfo : IDisplayData
	{
		public int serverID;
		public int producerId;
		public int orderSequence;
		public string title;
		public string description;
		public string classArtUri;
		public string videoURL;
		public string videoType;
		public bool isActive;
		public bool isCompleted;
		public bool isUserEnrolled;
		public float completion;
		public List<ModuleInfo> moduleList = new List<ModuleInfo>();
		public List<LessonInfo> lessonsList = new List<LessonInfo>();
		public ProducerInfo classProducer;

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.CLASS_PRODUCER_INFO;
		}
	}
}
