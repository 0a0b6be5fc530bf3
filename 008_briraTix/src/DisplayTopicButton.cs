/*
 * Shows a lesson topic's title, description and completion mark, and makes disabled topics half
 * transparent and unclickable. GetCurrentTopic exposes the topic until ClearData resets the button
 * to its enabled look.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

public class DisplayTopicButton : DisplayObject
{
	[SerializeField]
	private Text topicTitle;
	
	[SerializeField]
	private Text topicDescription;
	
	[SerializeField]
	private Image completedFlag;

	[SerializeField]
	private CanvasGroup canvasGroup;

	private LessonTopicInfo currentTopic = null;

	protected override void Initialize()
	{
		base.Initialize();
		
		currentTopic = Data.ObjectData as LessonTopicInfo;

		topicTitle.text = currentTopic.Title;
		topicDescription.text = currentTopic.Description;
		// The completion mark is shown only at exactly 100.
		completedFlag.enabled = currentTopic.Completion == 100;

		// Disabled topics are drawn at half alpha and stop blocking raycasts, so clicks do not
		// reach them.
		canvasGroup.alpha = (currentTopic.Enabled) ? 1: .5f;
		canvasGroup.blocksRaycasts = currentTopic.Enabled;
	}

	public LessonTopicInfo GetCurrentTopic()
	{
		return currentTopic;
	}

	public override void Recycle()
	{
        base.ClearData();
		PoolManager.instance.Recycle(PoolManager.PoolType.TOPIC_DISPLAY_BUTTON, gameObject);
	}

	/// <summary>
	/// Restores full alpha and raycast blocking so the next topic shown in this reused button
	/// starts enabled.
	/// </summary>
	public override void ClearData()
	{
        base.ClearData();
		currentTopic = null;

		topicTitle.text = string.Empty;
		topicDescription.text = string.Empty;
		completedFlag.enabled = false;

		canvasGroup.blocksRaycasts = true;
		canvasGroup.alpha = 1;
	}
}
