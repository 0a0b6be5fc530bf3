/*
 * Pooled genre tile that shows a genre's name and cover image. The image load is retried from
 * RefreshCellView and on every frame in Update. ImageDisplayComponent only starts a download when
 * nothing is loaded or loading, so these repeated calls stay cheap.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;

public class GenreDisplayButton : DisplayObject
{
    [SerializeField]
    private Text genreNameText;

    [SerializeField]
    protected ImageDisplayComponent imageDisplayComponent;

    private GenreDisplayData genre;

	protected override void Initialize()
	{
		base.Initialize();

        genre = (GenreDisplayData)Data.ObjectData;

		// The GameObject takes the genre's name, which tells pooled tiles apart in the hierarchy.
		gameObject.name = genre.GenreName;

        genreNameText.text = genre.GenreName;

        imageDisplayComponent.Initialize(genre != null ? genre.CoverImgUrl : null);
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();

        CheckImage();
    }

    private void CheckImage()
    {
        // ClearData sets genre to null, and this check then passes a null URL, for which no load
        // is started.
        string imageURL = (genre != null ? genre.CoverImgUrl : null);
        imageDisplayComponent.LoadThumbnailIfStillNotLoaded(imageURL);
    }

    protected virtual void Update()
    {
        CheckImage();
    }

    public override void Recycle()
	{
		base.Recycle();

		PoolManager.instance.Recycle(PoolManager.PoolType.GENRE_DISPLAY_OBJECT_BUTTON, gameObject);
	}

	public override void ClearData()
	{
		base.ClearData();

		genre = null;
	}
}
