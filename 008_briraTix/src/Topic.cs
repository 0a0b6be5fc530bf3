/*
 * Shows one topic row as a color swatch, a name and a minute count with an "m" suffix. Set the
 * three properties first, because InitializeTopic copies them into the widgets only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Topic : MonoBehaviour
{
    [SerializeField]
    private Image topicColorImage;
    
    [SerializeField]
    private Text topicNameText;
    
    [SerializeField]
    private Text topicMinutesText;
    
    public Color TopicColor { get; set; }
    public string TopicName { get; set; }
    public int TopicTotalTime { get; set; }

    public void InitializeTopic()
    {
        topicColorImage.color = TopicColor;
        topicNameText.text = TopicName;
        topicMinutesText.text = TopicTotalTime.ToString()+"m";
    }
}
