/*
 * Album track row. Initialize casts the payload to TrackSong and shows its number followed by a
 * period (track 3 shows "3."), the song name and the premium marker. It then hands the song to the
 * favorite component. ClearData empties both texts and drops the track, and Recycle returns the
 * object to the ALBUM_TRACK_DISPLAY pool after the base recycle.
 */
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Ui
{
    public class TrackDisplay : DisplayObject
    {
        #region MEMBERS
        [SerializeField]
        private Text trackNumber;
        [SerializeField]
        private Text textName;
        [SerializeField]
        private GameObject premiumMarker;
        [SerializeField]
        FavoriteDisplayComponent favoriteSongDisplay;

        [SerializeField]
        TrackSong currentTrack;
        #endregion

        #region INITIALISATION        
        #region DISPLAY AND KEYS
        protected override void Initialize()
        {
            base.Initialize();

            currentTrack = (TrackSong)Data.ObjectData;
            trackNumber.text = currentTrack.TrackNumber + ".";
            textName.text = currentTrack.Song.SongInfo.SongName;
            favoriteSongDisplay.Initialize(currentTrack.Song);
            premiumMarker.SetActive(currentTrack.Song.SongInfo.IsPremium);
        }
        #endregion

        public override void ClearData()
        {
            base.ClearData();
            textName.text = string.Empty;
            trackNumber.text = string.Empty;
            currentTrack = null;
        }

        /// <summary>
        /// Only updates the favorite component's display; the track data itself is not changed
        /// here.
        /// </summary>
        public void ToggleFavorite(bool favorite)
        {
            favoriteSongDisplay.SetFavorite(favorite);
        }

        public override void Recycle()
        {
            base.Recycle();
            PoolManager.instance.Recycle(PoolManager.PoolType.ALBUM_TRACK_DISPLAY, this.gameObject);
        } 
        #endregion        
    }
}
