/*
 * Module record holding order and prerequisite ids plus its topics; ListTopicInfo starts empty,
 * and ClassInfo keeps modules in moduleList.
 */
using System.Collections.Generic;

namespace briraTix.Dalnodex.Models
{
	public class ModuleInfo
	{
		public int ID;
		public int Difficulty;
		public int OrderSequence;
		public int PreRequiredModuleID;
		public string Title;
		public string Description;
		public string videoURL;
		public string videoType;
		public bool Enabled;
		public float Completion;
		public List<LessonTopicInfo> ListTopicInfo = new List<LessonTopicInfo>();
	}
}
