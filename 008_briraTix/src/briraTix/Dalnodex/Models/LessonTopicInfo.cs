/*
 * A topic with order, difficulty and a prerequisite id that lists its lessons. LessonList starts
 * empty rather than null, GetDisplayType always returns TOPIC_INFO, and ModuleInfo keeps topics in
 * ListTopicInfo.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class LessonTopicInfo : IDisplayData
	{
		public int ID;
		public int OrderSequence;
		public int Difficulty;
		public int PreRequiredTopicID;
		public string Title;
		public string Grade;
		public string Description;
		public string videoURL;
		public string videoType;
		public bool Enabled;
		public float Completion;
		public List<LessonInfo> LessonList = new List<LessonInfo>();

		public DisplayObjectType GetDisplayType()
		{
			return DisplayObjectType.TOPIC_INFO;
		}
	}
}
