/*
 * Shows one SongInfo as a row. Initialize casts the payload and then calls Configurate, which
 * fills the title, the artist with fallbacks, the premium marker, the grey or black colours and
 * the album-URL choice. After that it starts the image component. Update and RefreshCellView both
 * call CheckImage, which asks the image component to load the chosen URL if it is not yet loaded.
 * GetAlbumUrl and useAlbumURI are shared with subclasses such as UserSongDisplay, which overrides
 * Configurate.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Enum;

namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// Row for a single song, taken from and returned to the SONG_INFO_DISPLAY pool or its large
    /// variant, so every field set in Configurate must be reset or overwritten on reuse.
    /// </summary>
    public class SongInfoDisplay : DisplayObject
    {
        #region MEMBERS
        [SerializeField]
        protected Text title;
        [SerializeField]
        protected Text artist;
        [SerializeField]
        protected GameObject premiumMarker;
        [SerializeField]
        protected CanvasGroup canvasGroup;
        [SerializeField]
        protected ImageDisplayComponent imageDisplayComponent;

        protected SongInfo currentSongInfo;
        /// <summary>
        /// Taken from the UseFullAlbumURI bit in Configurate; it decides between the full album art
        /// and the thumbnail.
        /// </summary>
        protected bool useAlbumURI;
        #endregion

        #region INITIALISATION
        public override void Recycle()
        {
            // Read before base.Recycle clears the song, so a large row goes back to the large pool
            // it was spawned from.
            PoolManager.PoolType poolType = currentSongInfo != null && currentSongInfo.ShouldDisplayLarge ? PoolManager.PoolType.SONG_INFO_DISPLAY_LARGE : PoolManager.PoolType.SONG_INFO_DISPLAY;
            base.Recycle();

            PoolManager.instance.Recycle(poolType, this.gameObject);
        }

        /// <summary>
        /// The premium marker, colours and useAlbumURI are left as they are, because Configurate
        /// overwrites each of them when the row is reused.
        /// </summary>
        public override void ClearData()
        {
            title.text = string.Empty;
            artist.text = string.Empty;
            currentSongInfo = null;
        }

        protected override void Initialize()
        {
            base.Initialize();

            currentSongInfo = (SongInfo)Data.ObjectData;

            Configurate(currentSongInfo, Data.ParentGroup.MaskOptions);

            // Called after Configurate because GetAlbumUrl depends on useAlbumURI, which
            // Configurate sets.
            imageDisplayComponent.Initialize(GetAlbumUrl());
        }

        public override void RefreshCellView()
        {
            base.RefreshCellView();
            CheckImage();
        }

        /// <summary>
        /// Runs every frame while the component is enabled, so the image keeps being requested
        /// until the image component reports it loaded.
        /// </summary>
        protected virtual void Update()
        {
            CheckImage();
        }

        protected string GetAlbumUrl()
        {
            // With useAlbumURI true but an empty AlbumArtUrl, this falls back to the thumbnail
            // URI. With useAlbumURI false, the thumbnail URI is used even when full art exists.
            return useAlbumURI && !string.IsNullOrEmpty(currentSongInfo.AlbumArtUrl) ? currentSongInfo.AlbumArtUrl : currentSongInfo.AlbumArtThumbnailURI;
        }

        private void CheckImage()
        {
            imageDisplayComponent.LoadThumbnailIfStillNotLoaded(GetAlbumUrl());
        }

        protected virtual void Configurate(System.Object p_song, CreationOptionsMasked.CreationOptionsMaskedEnum maskedCreationOptions)
        {
            currentSongInfo = (SongInfo)p_song;
            title.text = currentSongInfo.SongName;
            artist.text = currentSongInfo.Artist;
            premiumMarker.SetActive(currentSongInfo.IsPremium);
            // Artist falls back first to MusicDirector, then to the literal "N/A".
            if (string.IsNullOrEmpty(artist.text))
            {
                artist.text = currentSongInfo.MusicDirector;
            }
            if (string.IsNullOrEmpty(artist.text))
            {
                artist.text = "N/A";
            }

            // A premium song that the user cannot access, given the current internet state, is
            // drawn in grey; every other song is drawn in black.
            bool shouldShowNeverHeard = currentSongInfo.IsPremium && !MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.HasAcessToPremiumSongs(MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp);
            artist.color = title.color = shouldShowNeverHeard ? Color.gray : Color.black;

            useAlbumURI = (maskedCreationOptions & CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI) == CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;
        }
        #endregion
    }
}
