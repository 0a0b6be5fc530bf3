/*
 * Adds a year label and a like toggle to the album cell, and always recycles into the album-info
 * pool instead of the inherited poolType.
 */
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class AlbumInfoDisplay : AlbumDisplay
    {
        [SerializeField]
        private Text yearText;
        [SerializeField]
        private ToggleGameObjectButton likeButton;



        protected override void Initialize()
        {
            base.Initialize();
            // A year of "0" is shown as an empty label.
            if (albumInfo.AlbumYear != "0")
            {
                yearText.text = albumInfo.AlbumYear;
            }
            else
            {
                yearText.text = string.Empty;
            }
        }

        public void ToogleFavorite(bool favorite)
        {
            likeButton.SetToggle(favorite);
        }

        public override void Recycle()
        {
            ClearData();
            PoolManager.instance.Recycle(PoolManager.PoolType.ALBUM_INFO_DISPLAY, gameObject);
        }
    }
}
