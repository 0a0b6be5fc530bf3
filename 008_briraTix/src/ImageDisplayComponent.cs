using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Ui;

/// <summary>
/// Loads a thumbnail once per URL and shows a placeholder until a texture arrives.
/// </summary>
public class ImageDisplayComponent : MonoBehaviour
{
    public enum ImageLoadingState
    {
        NOT_LOADED,
        LOADING,
        LOADED
    }

    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private RawImage thumbnail;

    [SerializeField]
    private Image noThumbnail;

    private string currentURL = null;

    private ImageLoadingState loadingState = ImageLoadingState.NOT_LOADED;

    private void OnDestroy()
    {
        Clear();
    }

    public void Initialize(string imageURL)
    {
        loadingState = ImageLoadingState.NOT_LOADED;

        // Keeps the texture when the same URL is reused, but the state is reset so the next check
        // reloads it.
        if (string.IsNullOrEmpty(imageURL) || imageURL != currentURL)
        {
            Clear();
        }
    }

    private void Clear()
    {
        loadingState = ImageLoadingState.NOT_LOADED;
        currentURL = null;

        thumbnail.texture = null; noThumbnail.enabled = true;
        thumbnail.enabled = false;
    }

    public void LoadThumbnailIfStillNotLoaded(string imageURL)
    {
        // We can get into a case where the LoadingState is stuck on true when the scroller clones the object.
        // When this happenes the texture will be null. If run into this case then fix it immediately.
        if (loadingState == ImageLoadingState.LOADED && thumbnail.texture == null)
        {
            loadingState = ImageLoadingState.NOT_LOADED;
        }

        if (loadingState != ImageLoadingState.NOT_LOADED || string.IsNullOrEmpty(imageURL))
        {
            return;
        }

        // Records the URL before the load starts, so late callbacks for a previous URL can be told
        // apart.
        currentURL = imageURL;
        loadingState = ImageLoadingState.LOADING;

        ThumbnailCache.Load(imageURL, (newTexture) => {
            HandleDownloadCompleted(imageURL, newTexture);
        });
    }

    private void HandleDownloadCompleted(string imageURL, Texture newTexture)
    {
        if (newTexture == null)
        {
            // A failed download goes back to NOT_LOADED, so the next poll tries again.
            loadingState = ImageLoadingState.NOT_LOADED;
            return;
        }

        // A callback for an older URL is dropped, so a recycled cell never shows another item's
        // image.
        if (currentURL != imageURL)
        {
            // We trying to set a texture for this button that does not match anymore!
            return;
        }

        loadingState = ImageLoadingState.LOADED;

        thumbnail.texture = newTexture;
        // The texture is never null here, so this always hides the placeholder.
        noThumbnail.enabled = newTexture == null;
        thumbnail.enabled = (newTexture != null);
    }
}
