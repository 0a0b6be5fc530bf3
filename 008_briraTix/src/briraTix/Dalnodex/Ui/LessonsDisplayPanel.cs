/*
 * Builds a nested tree of display groups for the user's enrolled classes: a class group, an
 * optional intro video, its modules, then topic groups whose lesson songs are filled in later.
 * Results arrive through HandleReceiveDisplayObjectDatas. Class or local-lesson results rebuild
 * the whole tree and record each topic group with its pending lessons in dictOfGroups. Any other
 * result is matched against those pending lessons by server GUID. The downloadedClasses flag, set
 * on a rebuild and cleared by ClearAllClassesToRedownload, decides whether the loading overlay is
 * requested. When the blocker is active, the overlay waits for its change event.
 */
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Enum.CreationOptionsMasked;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Ui
{
	public class LessonsDisplayPanel : DisplayPanel
	{
		/// <summary>
		/// Serves as the main group ID and as the parent ID of the root "Your Classes" group.
		/// </summary>
		const string Lessons = "Lessons";

		/// <summary>
		/// True once the class tree has been rebuilt; while it is false and the internet is up, the
		/// loading overlay is requested.
		/// </summary>
		bool downloadedClasses;
		/// <summary>
		/// Maps each topic group to the lessons not yet matched to a downloaded song. Matched
		/// lessons are removed from these lists.
		/// </summary>
		Dictionary<DisplayGroup, List<LessonInfo>> dictOfGroups = new Dictionary<DisplayGroup, List<LessonInfo>> ();
		/// <summary>
		/// The sorted class list from the last rebuild, used to flag a producer's classes as
		/// enrolled.
		/// </summary>
		List<ClassInfo> userEnrolledClasses = new List<ClassInfo> ();

		public LessonsDisplayPanel ()
		{
		}

		public override void Setup (MainPanel mainPanel)
		{
			base.Setup (mainPanel);
			mainGroupID = Lessons;
			currentGroupID = mainGroupID;
		}

		public override void Show (string startGroupID)
		{
			// Removing before adding keeps exactly one subscription when Show runs more than once.
			mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
			mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;

			base.Show (startGroupID);

			CheckIfShouldDisplayLoadingAnimation ();
		}

		public override void Hide ()
		{
			base.Hide ();

			mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
			MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockerStatus;
			MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide (mainGroupID, "Loading");
		}

		public override void HandleReceiveDisplayObjectDatas (OnSendDisplayResults message)
		{
			// Online class results and offline local lessons both take the full rebuild path;
			// every other search type is treated as song results for existing topic groups.
			if (message.SearchType == SearchTypes.Classes || message.SearchType == SearchTypes.LocalLessons) {
				HandleFinishedDownloadingEnrolledClasses (message);
			} else {
				HandleFinishedDownloadingSongs (message);
			}

			base.ReloadCurrentList (DisplayLoadType.RELOAD);
		}

		void HandleFinishedDownloadingEnrolledClasses (OnSendDisplayResults message)
		{
			RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups (DisplayLoadType.LOAD);

			listOfDisplayGroups.Clear ();
			// Also empties dictOfGroups and resets downloadedClasses, which is set true again just
			// below.
			ClearAllClassesToRedownload ();

			CreateGroupWithHeader (Lessons, "Your Classes", 0, HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false, true, "See More Songs").DownloadState = DownloadState.COMPLETED;
			downloadedClasses = true;

			if (message.DictOfDisplayDatas.ContainsKey (DisplayObjectType.CLASS_INFO) && message.classInfo != null) {
				// OrderBy is stable, so sorting by title and then by orderSequence keeps title
				// order among equal sequences. Example: (B,1), (A,1), (C,0) ends as C, A, B.
				List<ClassInfo> classInfoList = message.DictOfDisplayDatas [DisplayObjectType.CLASS_INFO].Cast<ClassInfo> ().OrderBy (f => f.title).ToList ();
				classInfoList = classInfoList.OrderBy (c => c.orderSequence).ToList ();

				classInfoList.ForEach(
					classInfo => {

						CreateClassGroup (Lessons, classInfo).DownloadState = DownloadState.COMPLETED;

						// The class group ID; the video, module and topic IDs below are all built
						// by appending to it.
						string classTitleID = classInfo.title + classInfo.serverID;
						string instructorID = "Instructor" + classInfo.producerId;

						// A producer title group is created only when a producer is present and no
						// group has the instructor ID. HandleFinishedDownloadingProducerClasses
						// fills it later.
						if (classInfo.classProducer != null && GetGroupByID(instructorID) == null) {
							CreateTittleClassGroup (classTitleID, classInfo, HandleFinishedDownloadingProducerClasses);
						}

						if (!string.IsNullOrEmpty (classInfo.videoURL)) {
							DisplayGroup videoGroupData = CreateGroupWithHeader (classTitleID, classTitleID + "Video", 1, HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false, true, "See More Songs");
							videoGroupData.ListOfDisplayDatas.Insert(0, new VideoData{url = classInfo.videoURL, tittle = "Introduction", description = classInfo.title, videoType = classInfo.videoType});
							videoGroupData.HeaderTittle = string.Empty;
							videoGroupData.DownloadState = DownloadState.COMPLETED;
						}

						// The video group takes position 1, and index is incremented before use,
						// so three modules get positions 2, 3 and 4.
						int index = 1;
						foreach (ModuleInfo module in classInfo.moduleList.OrderBy (f => f.OrderSequence)) {
							index++;
							List<LessonTopicInfo> topicList = module.ListTopicInfo.Cast<LessonTopicInfo> ().ToList ();
							topicList = topicList.OrderBy (t => t.OrderSequence).ToList ();

							string moduleID = classTitleID + module.Title + module.ID;
							HeaderDisplayGroup moduleGroupData = CreateGroupWithHeader (classTitleID, moduleID, index, HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false, true, "See More Songs");
							moduleGroupData.HeaderTittle = module.Title;
							moduleGroupData.ListOfDisplayDatas = topicList.Cast<IDisplayData> ().ToList ();
							moduleGroupData.DownloadState = DownloadState.COMPLETED;

							if (!string.IsNullOrEmpty (module.videoURL)) {
								GetGroupByID (moduleID).ListOfDisplayDatas.Insert(0, new VideoData{url = module.videoURL, tittle = "Introduction", description = module.Title});
							}

							foreach (LessonTopicInfo topic in topicList) {
								string topicID = moduleID + topic.Title + topic.ID;
								// A topic with no lessons is disabled whatever its own flag says.
								topic.Enabled = topic.Enabled && topic.LessonList.Count > 0;
								topic.LessonList = topic.LessonList.OrderBy (l => l.orderSequence).ToList ();

								ButtonDisplayGroup topicGroupData = CreateGroupAcessedByButton (moduleID, topicID, 0);
								topicGroupData.MaskOptions = CreationOptionsMaskedEnum.LessonSong;
								topicGroupData.HeaderTittle = topic.Title;
								// Online, the topic stays NOT_STARTED until
								// HandleFinishedDownloadingSongs processes a song result.
								topicGroupData.DownloadState = DownloadState.NOT_STARTED;
								topicGroupData.SkipToParentGroup = true;

								// Stores the reordered list assigned just above, so removals made
								// during song matching act on this same list.
								dictOfGroups.Add (topicGroupData, topic.LessonList);
								if (!string.IsNullOrEmpty (topic.videoURL)) {
									GetGroupByID (topicID).ListOfDisplayDatas.Insert(0, new VideoData{url = topic.videoURL, tittle = "Introduction", description = topic.Title});
								}

								// Offline, each lesson's own userLessonSong is filled from the
								// lesson data and added directly. A completion of 100 or more
								// marks it complete, and the topic finishes at once.
								if (!GuiManager.Instance.IsInternetUp) {
									foreach (LessonInfo lesson in topic.LessonList) {
										lesson.userLessonSong.SongInfo.SongName = lesson.title;
										lesson.userLessonSong.SongInfo.Artist = lesson.instructorName;
										if (lesson.completion >= 100) {
											lesson.userLessonSong.isCompleted = true;
										}
										lesson.userLessonSong.SongInfo.IsPremium = false;
										lesson.userLessonSong.SongInfo.LessonServerGUID = lesson.serverLessonInfoID;
										lesson.userLessonSong.enabled = lesson.enabled;
										GetGroupByID (topicID).AddNewObjectsDataInList (new List<IDisplayData> { lesson.userLessonSong }, true);
									}
									GetGroupByID (topicID).DownloadState = DownloadState.COMPLETED;
								}

							}
						}

						// Reassigned on every iteration with the same list, so it ends holding all
						// sorted classes.
						userEnrolledClasses = classInfoList;
					}
				);

			}
			// Hidden whether or not the message carried class data.
			MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide (mainGroupID, "Loading");
		}

		void HandleFinishedDownloadingSongs (OnSendDisplayResults message)
		{
			// The USER_SONG entry must be present; the dictionary indexer throws when the key is
			// missing.
			List<UserSong> songs = message.DictOfDisplayDatas [DisplayObjectType.USER_SONG].Cast<UserSong> ().ToList ();
			songs.ForEach (
				song => {

					foreach (var lessonsGroupPair in dictOfGroups) {

						// Each song is checked against every topic's pending lessons; the first
						// lesson with the same server GUID wins.
						LessonInfo found = lessonsGroupPair.Value.FirstOrDefault (s => s.userLessonSong.SongInfo.ServerGUID == song.SongInfo.ServerGUID);
						if (found != null) {
							// Completion counts only at exactly 100 here: 100 gives true and 99
							// gives false. The lesson's flag is set too.
							song.isCompleted = found.isCompletedFlag = found.completion == 100;
							song.SongInfo.LessonServerGUID = found.serverLessonInfoID;
							song.SongInfo.SongName = found.title;
							song.SongInfo.Artist = found.instructorName;
							song.enabled = found.enabled;
							GetGroupByID (lessonsGroupPair.Key.ID).AddNewObjectsDataInList (new List<IDisplayData> { song }, true);
							// Removing the lesson means a later song with the same GUID won't be
							// added twice.
							lessonsGroupPair.Value.Remove (found);
						}
						// Runs for every topic group on every song, matched or not, so any song
						// result completes all topic groups.
						lessonsGroupPair.Key.DownloadState = DownloadState.COMPLETED;
					}
				}
			);
		}

		/// <summary>
		/// Callback for the producer download; it does nothing if the group no longer exists.
		/// </summary>
		void HandleFinishedDownloadingProducerClasses (bool sucess, string donwloadedGroup, ProducerInfo producer, List<ClassInfo> classesList)
		{
			DisplayGroup producerDl = GetGroupByID (donwloadedGroup);
			if (producerDl != null) {
				producerDl.HeaderTittle = producer.GetFullName ();
				producerDl.ListOfDisplayDatas = new List<IDisplayData> { producer };
				producerDl.DownloadState = DownloadState.COMPLETED;

				if (classesList != null && classesList.Count > 0) {
					foreach (ClassInfo classInfo in classesList) {
						// A class is marked enrolled when its server ID appears in the last
						// rebuilt class list.
						classInfo.isUserEnrolled = userEnrolledClasses.Any (c => c.serverID == classInfo.serverID);
					}
				}

				// Adds a "Classes" child at position 1 under the producer group; a null list
				// becomes an empty one.
				HeaderDisplayGroup classes = CreateGroupWithHeader (donwloadedGroup, donwloadedGroup + "Classes", 1, HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false, true, "See More Songs");
				classes.HeaderTittle = "Classes";
				classes.ListOfDisplayDatas = (classesList ?? new List<ClassInfo> ()).Cast<IDisplayData> ().ToList ();
				classes.DownloadState = DownloadState.COMPLETED;

				ReloadCurrentList ();
			}
		}

		public override void HandleChangedInternetStatus (bool internetIsUp, bool p_reload)
		{
			listOfDisplayGroups.ForEach (
				groupData => {
					// Every group's mask switches between the online and class lesson variants.
					groupData.MaskOptions = internetIsUp ? CreationOptionsMaskedEnum.OnlineLessonSong : CreationOptionsMaskedEnum.ClassLessonSong;
				}
			);

			if (GetGroupByID (currentGroupID) is ClassTittleDisplayGroup) {
				ReturnToParentGroup (currentGroupID);
			}

			// Online with a reload, the tree is cleared and class info is requested again.
			// Offline, local lessons are requested, and their results rebuild the tree. Online
			// without a reload, only the masks change.
			if (internetIsUp && p_reload) {
				ClearAllClassesToRedownload ();
				EventBus.Instance.PostEvent<OnRequestClassInfoDataForUser> (new OnRequestClassInfoDataForUser ());
				ReloadCurrentList ();
				CheckIfShouldDisplayLoadingAnimation ();
			} else if (!internetIsUp) {
				EventBus.Instance.PostEvent<OnRequestLocalLessons> (new OnRequestLocalLessons ());
			}
		}

		public override void ReloadCurrentList (DisplayLoadType reloadType = DisplayLoadType.RELOAD)
		{
			base.ReloadCurrentList (reloadType);

			// Coming back from playback re-checks whether the loading overlay is needed.
			if (reloadType == DisplayLoadType.BACK_FROM_PLAYBACK) {
				CheckIfShouldDisplayLoadingAnimation ();
			}
		}

		void CheckIfShouldDisplayLoadingAnimation ()
		{
			if (!downloadedClasses && GuiManager.Instance.IsInternetUp) {
				MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockerStatus;
				MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker += HandleChangedBlockerStatus;

				// While the blocker is active, showing the overlay is left to
				// HandleChangedBlockerStatus.
				if (!MonoBehaviourSingleton<Blocker>.Instance.IsActive () && isDisplaying) {
					MonoBehaviourSingleton<LoadingOverlay>.Instance.Show (mainGroupID, "Loading");
				}
			}
		}

		void HandleChangedBlockerStatus (bool p_state)
		{
			// Works as a one-shot handler: it unsubscribes before checking the state, and shows
			// the overlay only if the blocker turned off and classes are still pending.
			MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockerStatus;
			if (!p_state && !downloadedClasses && GuiManager.Instance.IsInternetUp) {
				MonoBehaviourSingleton<LoadingOverlay>.Instance.Show (mainGroupID, "Loading");
			}
		}

		public override void HandleLogout ()
		{
			ClearAllClassesToRedownload ();
			base.HandleLogout ();
		}

		public void ClearAllClassesToRedownload ()
		{
			listOfDisplayGroups.Clear ();
			dictOfGroups.Clear ();
			downloadedClasses = false;
			// Clears the groups and dictionary before recycling, and resets the flag so the next
			// Show requests the overlay again.
			RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups (DisplayLoadType.LOAD);
		}

		public override void HandleCompletedSong (UserSong song)
		{
			base.HandleCompletedSong (song);
			if (GuiManager.Instance.IsInternetUp) {
				// Asking for fresh class info after a completed song rebuilds the tree with
				// updated completion values.
				EventBus.Instance.PostEvent<OnRequestClassInfoDataForUser> (new OnRequestClassInfoDataForUser ());
			}
		}
	}
}
