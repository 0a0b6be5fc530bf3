/*
 * Pooled video row. Initialize reads a VideoData payload into the title and description texts,
 * uses its url as the cell identifier and shows the main canvas group. A click opens the popup
 * player with the url and a type mapped from the videoType string.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Ui;

public class VideoDisplayButton : DisplayObject
{
    [SerializeField]
    CanvasGroup mainCanvasGroup;
    [SerializeField]
    Text tittle;
    [SerializeField]
    Text description;

    VideoData videoData;
    #region INITIALISATION
    protected override void Initialize()
    {
        base.Initialize();

        this.videoData = (VideoData)Data.ObjectData;
        this.tittle.text = videoData.tittle;
        this.description.text = videoData.description;
        this.cellIdentifier = videoData.url;
        mainCanvasGroup.gameObject.SetActive(true);
    }
    #endregion

    public override void Recycle()
    {
        base.Recycle();
        PoolManager.instance.Recycle(PoolManager.PoolType.VIDEO, this.gameObject);
    }

    public override void OnClicked()
    {
        // When the internet is reported down, a click does nothing at all; base.OnClicked is never
        // called from this override.
        if (MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp)
        {
            VideoPopupPlayer.ShowVideo(((VideoData)Data.ObjectData).url, GetVideoType());
        }
    }

    public override void ClearData()
    {
        base.ClearData();
    }

    /// <summary>
    /// "youtube" maps to YOUTUBE; "server" and any other value, including null, fall through to
    /// SERVER.
    /// </summary>
    Component_VideoPlayer.VideoType GetVideoType()
    {
        switch (((VideoData)Data.ObjectData).videoType)
        {   
            case "youtube":
                return Component_VideoPlayer.VideoType.YOUTUBE;
            case "server":
                    return Component_VideoPlayer.VideoType.SERVER;
            default:
                return Component_VideoPlayer.VideoType.SERVER;            
        }
    }
}
