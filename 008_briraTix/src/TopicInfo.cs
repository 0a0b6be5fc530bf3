/*
 * Builds a weekly topic breakdown from pooled prefabs: one row per topic in a panel and one color
 * block per topic in a strip, with each block's width in proportion to its minutes. dictOfColors
 * keeps each topic name's randomly picked color across calls until RecycleAndCleanColors(true)
 * clears it, so a topic keeps its color between calls. Spawned objects are tracked in two lists so
 * RecycleAndCleanColors can return them to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TopicInfo : MonoBehaviour
{
    /// <summary>
    /// The threshold applies to one channel's distance on the 0-255 scale.
    /// </summary>
    private const float MinimunColorDifference = 150f;
    
    [SerializeField]
    private GameObject topicsPanel;
    
    [SerializeField]
    private GameObject slicedColors;

    private List<GameObject> listPoolTopic = new List<GameObject>();
    private List<GameObject> listPoolColorBlock = new List<GameObject>();

    /// <summary>
    /// dictOfColors maps a topic name to its color; listOfColors holds the same colors for the
    /// distance checks in GetRandomizedColor.
    /// </summary>
    private Dictionary<string, Color32> dictOfColors = new Dictionary<string, Color32>();
    private List<Color32> listOfColors = new List<Color32>();

    public void InitializeTopicInformations(WeekStatusData userLessonStatus)
    {
        // Only the tracking lists are cleared here; objects from an earlier call go back to the
        // pool through RecycleAndCleanColors, which UserPanel runs before each call.
        listPoolTopic.Clear();
        listPoolColorBlock.Clear();
        
        // Largest totals come first, so rows and strip blocks both run from most to fewest
        // minutes.
        foreach (var topic in userLessonStatus.ListOfTopicsData.OrderByDescending(o => o.TotalTimeInMinutes))
        {
            if (!dictOfColors.ContainsKey(topic.TopicName))
            {
                Color newColor = GetRandomizedColor();
                dictOfColors.Add (topic.TopicName, newColor);
                listOfColors.Add(newColor);
            }
            
            var topicObject = PoolManager.instance.Spawn(PoolManager.PoolType.TOPIC_PREFAB);
            // Scale and position are forced to identity on every spawn rather than relying on
            // whatever values the pooled object carries.
            topicObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            topicObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
            var newTopic = topicObject.GetComponent<Topic>();
            newTopic.TopicColor = dictOfColors[topic.TopicName];
            newTopic.TopicName = topic.TopicName;
            newTopic.TopicTotalTime = topic.TotalTimeInMinutes;
            newTopic.InitializeTopic();
            // Passing false keeps the local values just set instead of recomputing them to
            // preserve world position.
            topicObject.transform.SetParent(topicsPanel.transform, false);
            
            var colorBlock = PoolManager.instance.Spawn(PoolManager.PoolType.TOPIC_COLOR_BLOCK);
            colorBlock.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            colorBlock.GetComponent<RectTransform>().localPosition = Vector3.zero;
            colorBlock.GetComponent<Image>().color = dictOfColors[topic.TopicName];
            // Raw minutes serve as flexible-width weights, so layout shares space in proportion:
            // topics of 30 and 10 minutes get 3/4 and 1/4 of the free width.
            colorBlock.GetComponent<LayoutElement>().flexibleWidth = topic.TotalTimeInMinutes;
            colorBlock.name = topic.TopicName + "_Color";
	        colorBlock.transform.SetParent(slicedColors.transform, false);
	        
	        listPoolTopic.Add(topicObject);
	        listPoolColorBlock.Add(colorBlock);
        }
        
    }

    public void RecycleAndCleanColors(bool clearColors = false)
    {
        // Passing true forgets every assigned color, so the next initialization picks new colors
        // for all topics.
        if (clearColors)
        {
            dictOfColors.Clear();
            listOfColors.Clear();
        }
        
        foreach (var topicLine in listPoolTopic)
        {
            PoolManager.instance.Recycle(PoolManager.PoolType.TOPIC_PREFAB, topicLine);
        }
        
        foreach (var colorBlock in listPoolColorBlock)
        {
            PoolManager.instance.Recycle(PoolManager.PoolType.TOPIC_COLOR_BLOCK, colorBlock);
        }
        
        listPoolTopic.Clear();
        listPoolColorBlock.Clear();
    }

    /// <summary>
    /// Draws random RGB triples until one is accepted. A triple passes as soon as any one stored
    /// color differs from it by more than MinimunColorDifference on a single channel.
    /// </summary>
    private Color32 GetRandomizedColor()
    {
        var success = false;
        var r = 0f;
        var g = 0f;
        var b = 0f;
        // If no stored color has a reachable channel, no draw could pass the test, so the first
        // draw is accepted instead of looping forever.
        var anyReachable = listOfColors.Any(c => IsChannelReachable(c.r) || IsChannelReachable(c.g) || IsChannelReachable(c.b));
        
        while (!success)
        {
            r = Random.Range(1f, 256f);
            g = Random.Range(1f, 256f);
            b = Random.Range(1f, 256f);

            if (listOfColors.Count > 0 && anyReachable)
            {
                foreach (var storedColor in listOfColors)
                {
                    if (Mathf.Abs(storedColor.r - r) > MinimunColorDifference)
                    {
                        success = true;
                        break;
                    }
                    
                    if (Mathf.Abs(storedColor.g - g) > MinimunColorDifference)
                    {
                        success = true;
                        break;
                    }
                    
                    if (Mathf.Abs(storedColor.b - b) > MinimunColorDifference)
                    {
                        success = true;
                        break;
                    }
                }
            }
            else
            {
                success = true;
            }
            
            
        }
        
        // Alpha is fixed at 255, so every swatch is opaque.
        return new Color32((byte) r,(byte) g,(byte) b,255);
    }

    /// <summary>
    /// Within the 1-256 draw range, a channel value c can be exceeded by at most max(c - 1, 256 -
    /// c). For example, 128 gives 128, which never clears 150, while 20 gives 236.
    /// </summary>
    private static bool IsChannelReachable(byte channel)
    {
        return Mathf.Max(channel - 1f, 256f - channel) > MinimunColorDifference;
    }
}
