/*
 * Draws one bar row per day of a week, with each day's sessions as pooled segments whose widths
 * are scaled against the busiest day's total. Data is matched to rows by weekday through the
 * serialized weekDataList. Every spawned segment is recorded so Recycle can return it before the
 * next week is drawn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WeekInfo : MonoBehaviour
{

    [SerializeField]
    private List<WeekData> weekDataList;

    /// <summary>
    /// Row width, in UI units, that the busiest day's bar fills; other days get a fraction of it.
    /// </summary>
    private float totalParentWidth = 420f;

    private List<GameObject> listPoolObjects = new List<GameObject>();

    public void InitializeWeekTable(WeekStatusData userLessonStatus)
    {
        // Max throws on an empty day list, so a week needs at least one day entry. If every day is
        // zero, all days take the empty branch and no division by maxMinutes runs.
        var maxMinutes = userLessonStatus.ListOfWeekDaysData.Max(max => max.TotalTimeForTheDay);

        foreach (var day in userLessonStatus.ListOfWeekDaysData)
        {
            var dayName = System.Enum.GetName(typeof(WeekDays), day.Day);

            // FirstOrDefault yields null when no serialized row has this weekday, and the lines
            // below use it directly, so weekDataList needs a row for every day in the data.
            var week = weekDataList.FirstOrDefault(f => f.WekDay == day.Day);
            // An empty day greys its label, shows the placeholder image and hides the bar
            // container.
            if (day.TotalTimeForTheDay == 0)
            {
                week.WekDayText.color = Color.grey;
                week.WeekMinutesText.text = string.Empty;
                week.NoSliderImage.SetActive(true);
                week.parentObject.SetActive(false);
                week.WeekMinutesText.transform.SetAsLastSibling();
                continue;
            }
            
            week.parentObject.SetActive(true);
            var totalWidth = 0f;
            // Iterating backward places the last session's segment first in the container.
            for (int i= day.ListOfDaySessionsDuration.Count - 1;i >= 0 ;i--)
            {
                var sliderObject = PoolManager.instance.Spawn(PoolManager.PoolType.STATS_SLIDER_BLOCK);
                sliderObject.transform.SetParent(week.SliderImagesParent.transform, false);
                sliderObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                sliderObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
                listPoolObjects.Add(sliderObject);

                if (maxMinutes == day.TotalTimeForTheDay)
                {
                    // Bar widths scale so the busiest day's sessions fill the full row width.
                    sliderObject.GetComponent<LayoutElement>().preferredWidth = day.ListOfDaySessionsDuration[i] * totalParentWidth / maxMinutes;
                    // For example, with a 60-minute busiest day, sessions of 40 and 20 get widths
                    // 280 and 140, which add up to the full 420.
                    totalWidth = totalParentWidth;
                }
                else
                {
                    // Resetting the container first makes rect.width read from a known size rather
                    // than the width an earlier pass left.
                    week.SliderImagesParent.GetComponent<RectTransform>().sizeDelta = new Vector2(totalParentWidth, 16f);
                    // This computed width sizes the bar and feeds totalWidth, which is then set on
                    // the parent size below.
                    var parentWidth = week.SliderImagesParent.GetComponent<RectTransform>().rect.width;
                    // For example, a 15-minute session against a 60-minute maximum gives 25, and
                    // 25/100 of the width gives 105.
                    var porcentage = (day.ListOfDaySessionsDuration[i] * 100) / maxMinutes;
                    var newWidth = (porcentage/100f) * parentWidth;

                    totalWidth += newWidth;
                    sliderObject.GetComponent<LayoutElement>().preferredWidth = newWidth;
                }
                sliderObject.name = dayName;

            }
            
            // The container shrinks to the summed segment width, so lighter days draw shorter
            // bars.
            week.SliderImagesParent.GetComponent<RectTransform>().sizeDelta = new Vector2(totalWidth, 16f);
            
            week.NoSliderImage.SetActive(false);
            week.WekDayText.color = Color.black;
            week.WeekMinutesText.gameObject.SetActive(true);
            week.WeekMinutesText.text = day.TotalTimeForTheDay.ToString();
            // SetAsLastSibling moves the minutes text to the end of its parent's child order.
            week.WeekMinutesText.transform.SetAsLastSibling();
        }
        
    }

    /// <summary>
    /// Needed before every redraw, because InitializeWeekTable only adds to listPoolObjects and
    /// never empties it.
    /// </summary>
    public void Recycle()
    {
        foreach (var sliderObject in listPoolObjects)
        {
            PoolManager.instance.Recycle(PoolManager.PoolType.STATS_SLIDER_BLOCK, sliderObject);
        }
        
        listPoolObjects.Clear();
    }
}
