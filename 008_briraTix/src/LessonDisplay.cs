/*
 * Shows a lesson's description and instructor and exposes its server ID, open button and results
 * object. It is filled through Intialize with a LessonInfo rather than from Data.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

public class LessonDisplay : DisplayObject
{
	[SerializeField]
	private Text Lesson;

	[SerializeField]
	private Text Instructor;

	[SerializeField]
	private Button LessonButtonOpen;

	[SerializeField]
	private GameObject LessonResults;

	private LessonInfo currentLessonInfo;

	public override void ClearData()
	{
		base.ClearData();

		Lesson.text = string.Empty;
		Instructor.text = string.Empty;
		currentLessonInfo = null;
	}

	public void Intialize(LessonInfo p_lessonRequest)
	{
		currentLessonInfo = p_lessonRequest;

		Lesson.text = currentLessonInfo.description;
		Instructor.text = currentLessonInfo.instructorName;
		currentLessonInfo.serverLessonInfoID = p_lessonRequest.serverLessonInfoID;
	}

	/// <summary>
	/// Valid only between Intialize and ClearData; ClearData sets currentLessonInfo to null.
	/// </summary>
	public int GetLessonID()
	{
		return currentLessonInfo.serverLessonInfoID;
	}

	public Button GetLessonButtonOpen()
	{
		return LessonButtonOpen;
	}

	public GameObject GetLessonResultsGameObject()
	{
		return LessonResults;
	}
}
