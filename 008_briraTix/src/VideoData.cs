/*
 * Plain video entry record whose GetDisplayType always reports VIDEO_DISPLAY.
 */
using UnityEngine;
using briraTix.Dalnodex.Enum;

public class VideoData : IDisplayData
{
    public string url;
    public string videoType;
    public string tittle;
    public string description;

    public VideoData()
    {
    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.VIDEO_DISPLAY;
    }
}
