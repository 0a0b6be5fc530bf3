/*
 * Shows an album's name, artist and cover in a list cell whose data is an AlbumInfo. Loading of
 * the cover is retried every frame and on refresh until it succeeds. Recycling returns the cell to
 * whichever pool poolType names, so one class can serve several pooled prefabs.
 */
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class AlbumDisplay : DisplayObject
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text artistText;
        [SerializeField]
        private ImageDisplayComponent imageDisplay;
        /// <summary>
        /// Set per prefab in the Inspector, this chooses the pool that Recycle returns the object
        /// to.
        /// </summary>
        [SerializeField]
        private PoolManager.PoolType poolType;
        
        protected AlbumInfo albumInfo;

        protected override void Initialize()
        {
            base.Initialize();
            albumInfo = (AlbumInfo)Data.ObjectData;
            titleText.text = albumInfo.AlbumName;
            artistText.text = albumInfo.Artist;
            imageDisplay.Initialize(albumInfo?.AlbumCoverURL);
        }

        public override void RefreshCellView()
        {
            base.RefreshCellView();
            CheckImage();
        }

        void Update()
        {
            CheckImage();
        }
        private void CheckImage()
        {
            string imageURL = albumInfo?.AlbumCoverURL;
            imageDisplay.LoadThumbnailIfStillNotLoaded(imageURL);
        }

        public override void ClearData()
        {
            base.ClearData();
            albumInfo = null;
        }

        public override void Recycle()
        {
            ClearData();
            PoolManager.instance.Recycle(poolType, gameObject);
        }
    }
}
