/*
 * Specialises the song row for a UserSong. Initialize stores the user song and its SongInfo, then
 * calls the overridden Configurate. Configurate resolves the local file path, fills the texts,
 * picks the album URL, and then sets the alpha, interactability and which columns are visible. A
 * row is dimmed to 0.3 alpha and made non-interactive when the song is disabled, or when there is
 * neither an internet connection nor an existing local file. Recycle clears the data itself and
 * returns the object to the USER_SONG_DISPLAY pool rather than going through the base Recycle.
 */
using UnityEngine;
using System.IO;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.DataAccess;

namespace briraTix.Dalnodex.Ui
{
    public class UserSongDisplay : SongInfoDisplay
    {
        [SerializeField]
        GameObject lessonColumn;
        [SerializeField]
        GameObject downloadedColumn;
        [SerializeField]
        ToggleGameObjectButton lessonFlagButton;
        [SerializeField]
        FavoriteDisplayComponent favoriteSongDisplayComponent;

        UserSong currentUserSong;

        private const float DeactivatedAlpha = 0.3f;

        #region SONG DISPLAY OBJECT
        protected override void Initialize()
        {
            // SongInfoDisplay.Initialize is not called, so neither its SongInfo cast nor the base
            // DisplayObject initialization runs for this row.
            this.currentUserSong = (UserSong)Data.ObjectData;
            currentSongInfo = currentUserSong.SongInfo;
            Configurate(currentUserSong, Data.ParentGroup.MaskOptions);
            // Must follow Configurate, which sets the useAlbumURI flag that GetAlbumUrl reads.
            imageDisplayComponent.Initialize(GetAlbumUrl());
            favoriteSongDisplayComponent.Initialize(currentUserSong);
        }

        public override void ClearData()
        {
            base.ClearData();
            currentUserSong = null;
        }

        /// <summary>
        /// Recycle the user song display object
        /// </summary>
        public override void Recycle()
        {
            // Because base.Recycle is not called, SongInfoDisplay's large-or-normal pool choice
            // does not apply here.
            this.ClearData();
            PoolManager.instance.Recycle(PoolManager.PoolType.USER_SONG_DISPLAY, this.gameObject);
        }
        #endregion

        #region IMAGE_DISPLAY_LOGIC
        protected override void Configurate(object p_song, CreationOptionsMasked.CreationOptionsMaskedEnum maskedCreationOptions)
        {
            currentUserSong = (UserSong)p_song;
            // The path is looked up again on every configure, so the downloaded column and the
            // dimming reflect the current lookup rather than a stale value.
            currentUserSong.LocalFilePath = DataManager.Instance.GetUserSongFilePath(currentUserSong);
            currentSongInfo = currentUserSong.SongInfo;
            title.text = currentSongInfo.SongName;
            artist.text = currentSongInfo.Artist;
            premiumMarker.SetActive(currentSongInfo.IsPremium);
            // Lesson songs keep whatever artist text they have, even an empty one, without the
            // MusicDirector or "N/A" fallbacks.
            if (!this.currentSongInfo.IsLessonFlag)
            {
                if (string.IsNullOrEmpty(artist.text))
                {
                    artist.text = currentSongInfo.MusicDirector;
                }
                if (string.IsNullOrEmpty(artist.text))
                {
                    artist.text = "N/A";
                }
            }
            
            useAlbumURI = (maskedCreationOptions & CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI) == CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;

            UpdateSongDisplayAlpha();
            UpdateMaskCreationOptions(maskedCreationOptions);
        }

        private void UpdateMaskCreationOptions(CreationOptionsMasked.CreationOptionsMaskedEnum maskedCreationOptions)
        {
            // LessonSong is compared with equality, not as a bit, so it only matches when it is
            // the sole option. The song's own IsLessonFlag also selects this branch.
            if (maskedCreationOptions == CreationOptionsMasked.CreationOptionsMaskedEnum.LessonSong || this.currentSongInfo.IsLessonFlag)
            {
                favoriteSongDisplayComponent.gameObject.SetActive(false);
                lessonColumn.SetActive(true);
                UpdateLessonIsCompleted();
            } else
            {
                lessonColumn.SetActive(false);
                // The favorite control is shown only when the
                // UserSongShouldntShowPurchasedOrFavorite bit is clear.
                favoriteSongDisplayComponent.gameObject.SetActive((maskedCreationOptions & CreationOptionsMasked.CreationOptionsMaskedEnum.UserSongShouldntShowPurchasedOrFavorite) == 0);
            }
            this.downloadedColumn.SetActive(HasLocalFilePath());
        }

        bool HasLocalFilePath()
        {
            // Touches the file system on every call; an empty path short-circuits before
            // File.Exists is reached.
            return !string.IsNullOrEmpty(currentUserSong.LocalFilePath) && System.IO.File.Exists(currentUserSong.LocalFilePath);
        }

        void UpdateSongDisplayAlpha()
        {
            // For example, offline with no local file gives alpha 0.3 and no interaction, while
            // online or with the file present the row follows the song's enabled field.
            if(DataManager.Instance.IsInternetConnected || HasLocalFilePath())
            {
                ToggleEnabled(this.currentUserSong.enabled);
            }
            else
            {
                ToggleEnabled(false);
            }
        }
        #endregion

        public void UpdateLessonIsCompleted()
        {
            lessonFlagButton.SetToggle(currentUserSong.isCompleted);
        }

        public void ToggleEnabled(bool enabled)
        {
            // Interactable follows the same flag as the alpha, so a dimmed row also stops taking
            // input.
            canvasGroup.alpha = enabled ? 1f : DeactivatedAlpha;
            canvasGroup.interactable = enabled;
        }

        public void ToggleFavorite(bool favorite)
        {
            favoriteSongDisplayComponent.SetFavorite(favorite);
        }
    }
}
