/*
 * Serializable per-day row: the weekday it represents plus the bar container, empty-day image and
 * text widgets that WeekInfo fills.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class WeekData
{
    public WeekDays WekDay;
    public GameObject parentObject;
    public GameObject SliderImagesParent;
    public GameObject NoSliderImage;
    public Text WekDayText;
    public Text WeekMinutesText;

    public WeekData()
    {
        
    }
}
