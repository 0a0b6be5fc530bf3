/*
 * Fills a pooled song-request row from a SongRequest. Initialize casts the payload and passes it,
 * with the parent group's mask options, to Configurate. Configurate sets the title, the request
 * counts, the thumbnail, the age or artist line, the requested state and the fade-in. Album art
 * loads through ThumbnailCache, and the callback compares the title captured at request time with
 * the current one, so a reused row ignores art for a song it no longer shows. ClearData resets
 * texts, thumbnail and mask, and Recycle returns the object to the SONG_REQUEST_DISPLAY pool after
 * the base recycle.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;

public class SongRequestDisplay : DisplayObject
{
    #region MEMBERS
    [SerializeField]
    Text Title;
    [SerializeField]
    Text Artist;
    [SerializeField]
    protected RawImage Thumbnail;
    [SerializeField]
    Texture2D defaultTexture;
    [SerializeField]
    protected GameObject NoThumbnail;
    [SerializeField]
    protected GameObject EditingMask;
    [SerializeField]
    Text RequestCount;
    [SerializeField]
    Text RequestCountPlusOne;

    [SerializeField]
    GameObject IsRequestingGO;
    [SerializeField]
    GameObject AddToRequestGO;

    /// <summary>
    /// Set by Configurate, which runs from Initialize or directly, and set back to null by
    /// ClearData.
    /// </summary>
    public SongRequest currentSongRequest;
    /// <summary>
    /// Holds either the serialized default texture or the last texture accepted from the thumbnail
    /// download.
    /// </summary>
    protected Texture2D texture = null;

    readonly string DaysAgoStringPost = " days ago";
    readonly string WeeksAgoStringPost = " weeks ago";
    readonly string MonthsAgoStringPost = " months ago";

    /// <summary>
    /// Thresholds for the age text in Configurate. Days below 14 are shown as days, below 60 as
    /// weeks, and anything older as months.
    /// </summary>
    readonly int DaysInOneWeek = 7;
    readonly int DaysInTwoWeeks = 14;
    readonly int DaysInOneMonth = 30;
    readonly int DaysInTwoMonths = 60;
    #endregion

    #region INITIALISATION
    public override void Recycle()
    {
        base.Recycle();

        PoolManager.instance.Recycle(PoolManager.PoolType.SONG_REQUEST_DISPLAY, this.gameObject);
    }

    public override void ClearData()
    {
        Title.text = string.Empty;
        Artist.text = string.Empty;
        RequestCount.text = string.Empty;
        RequestCountPlusOne.text = string.Empty;
        currentSongRequest = null;
        Thumbnail.texture = null;
        NoThumbnail.gameObject.SetActive(true);
        Thumbnail.gameObject.SetActive(false);
        EditingMask.SetActive(false);
    }

    protected override void Initialize()
    {
        base.Initialize();

        // The cast throws InvalidCastException if the payload is not a SongRequest.
        currentSongRequest = (SongRequest)Data.ObjectData;

        Configurate(currentSongRequest, Data.ParentGroup.MaskOptions);
    }

    public void Configurate(SongRequest p_songRequest, CreationOptionsMasked.CreationOptionsMaskedEnum MaskedCreationOptions)
    {
        currentSongRequest = p_songRequest;
        #region TEXT
        Title.text = currentSongRequest.SongName;

        RequestCount.text = currentSongRequest.RequestCount.ToString();

        // Without an art URL, no download starts and the serialized default texture is assigned
        // straight away.
        if (!string.IsNullOrEmpty(currentSongRequest.AlbumArtUrl))
        {
            LoadThumbnailIfStillNotLoaded();
        }
        else
        {
            texture = defaultTexture;
            Thumbnail.texture = texture;
        }
            // RequestCountPlusOne shows the count with the current user included. It stays
            // unchanged if they already requested; otherwise it is one higher, so 4 becomes "5".
            if (currentSongRequest.CurrentUserRequested)
        {
            RequestCountPlusOne.text = currentSongRequest.RequestCount.ToString();
        }
        else
        {
            RequestCountPlusOne.text = (currentSongRequest.RequestCount + 1).ToString();
        }

        // When the SongRequestDisplayAgeDays bit is set, the Artist line shows the request age,
        // using integer division. For example, 10 gives "10 days ago", 20 gives 20/7 = "2 weeks
        // ago", 59 gives "8 weeks ago" and 75 gives 75/30 = "2 months ago".
        if ((MaskedCreationOptions & CreationOptionsMasked.CreationOptionsMaskedEnum.SongRequestDisplayAgeDays) == CreationOptionsMasked.CreationOptionsMaskedEnum.SongRequestDisplayAgeDays)
        {
            int daysSinceRequest = p_songRequest.DaysSinseRequest;
            if (daysSinceRequest < DaysInTwoWeeks)
            {
                Artist.text = daysSinceRequest.ToString() + DaysAgoStringPost;
            }
            else if (daysSinceRequest < DaysInTwoMonths)
            {
                Artist.text = (daysSinceRequest/ DaysInOneWeek).ToString() + WeeksAgoStringPost;
            }
            else
            {
                Artist.text = (daysSinceRequest / DaysInOneMonth).ToString() + MonthsAgoStringPost;
            }
        } else
        {
            Artist.text = currentSongRequest.SongArtist;
        }
        #endregion

        #region IsRequestingDisplay
        // Exactly one of the two state objects is active, chosen by whether the current user
        // already requested.
        bool userIsRequesting = currentSongRequest.CurrentUserRequested;
        IsRequestingGO.SetActive(userIsRequesting);
        AddToRequestGO.SetActive(!userIsRequesting);
        // CreatedNew is cleared here, so only the first display of a new request plays the fade.
        // Otherwise alpha is forced to 1, so a reused row does not keep whatever alpha it last
        // had.
        if (p_songRequest.CreatedNew)
        {
            p_songRequest.CreatedNew = false;
            FadeIn();
        }
        else
        {
            GetComponent<CanvasGroup>().alpha = 1f;
        }
        #endregion

        // This block runs last, so for a request with a producer email that is not yet fulfilled
        // (DateFullfilled still DateTime.MinValue), "In Progress" overrides the age or artist text
        // set above.
        if(!string.IsNullOrEmpty(currentSongRequest.ProducerEmail))
        {
            NoThumbnail.SetActive(false);
            Thumbnail.gameObject.SetActive(true);

            bool fullfilled = currentSongRequest.DateFullfilled != DateTime.MinValue;
            if (!fullfilled)
            {
                EditingMask.SetActive(true);
                Artist.text = "In Progress";
            }
        }
    }

    /// <summary>
    /// Switches the row to the requesting look at once; the count texts are not changed here.
    /// </summary>
    public override void OnClicked()
    {
        AudioManager.PlaySFX(Sounds.Like);
        IsRequestingGO.SetActive(true);
        AddToRequestGO.SetActive(false);
        
        base.OnClicked();
    }

    public void FadeIn()
    {
        GetComponent<Animation>().Play();
    }


    /// <summary>
    /// Empty virtual hook that Unity calls when the object is disabled; subclasses may override it.
    /// </summary>
    public virtual void OnDisable()
    {
    }

    #endregion

    #region IMAGE_LOADING
    /// <summary>
    /// The title is captured before the load starts because the callback can arrive after this row
    /// has been reused for another request.
    /// </summary>
    void LoadThumbnailIfStillNotLoaded()
    {
        // Capture the title now
        string titleWhenCallbackWasCalled = Title.text;
        ThumbnailCache.Load(currentSongRequest.AlbumArtUrl, (Texture2D t) => OnImageDownloadComplete(titleWhenCallbackWasCalled, t));
    }

    /// <summary>
    /// Besides the stale-title check, a null texture from the cache shows the no-thumbnail
    /// placeholder instead of an empty image.
    /// </summary>
    private void OnImageDownloadComplete(string titleWhenCallbackWasCalled, Texture2D newTexture)
    {
        // Address crash when row is destroyed
        if (Thumbnail == null)
            return;

        // Find the track title now, and if it is different then use that instead
        // This is because this cell gets reused when the user scrolls a lot, so the image should be set for the latest song info
        string currentTitle = Title.text;
        if (currentTitle != titleWhenCallbackWasCalled)
            return;

        // Set the image, it is unmasked
        texture = newTexture;

        if (texture != null)
        {
            Thumbnail.texture = texture;
            NoThumbnail.gameObject.SetActive(false);
            Thumbnail.gameObject.SetActive(true);
        }
        else
        {
            Thumbnail.texture = null;
            NoThumbnail.gameObject.SetActive(true);
            Thumbnail.gameObject.SetActive(false);
        }
    }
    #endregion
}
