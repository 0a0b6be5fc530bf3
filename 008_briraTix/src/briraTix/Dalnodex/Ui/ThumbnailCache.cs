/*
 * Supplies album-art textures by URL through a callback. It tries a static in-memory dictionary
 * first, then a file under persistentDataPath/Thumbnails named after the URL's last path segment,
 * then a web download that fills both caches. A counter raised in Load and lowered in
 * OnImageDownloadComplete caps downloads at fourteen at a time. Unload destroys every texture in
 * memory and empties the dictionary, leaving the disk files in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using briraTix.Dalnodex.DataAccess;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public static class ThumbnailCache
    {
        private static readonly Dictionary<string, Texture2D> MemoryCache = new Dictionary<string, Texture2D>();
        private static int simultaneousDonwloads = 0;
        private const int MaxSimultenousDownloads = 14;

        //----------------------------------------------------------------------------
        #region Interface

        public static bool Load(string albumArtUrl, Action<Texture2D> callback)
        {
            // Empty URLs and URLs not starting with "http" (https passes) resolve at once to null
            // yet still return true. False is returned only when no download can start.
            if (string.IsNullOrEmpty(albumArtUrl))
            {
                callback(null);
                return true;
            }

            if (!albumArtUrl.StartsWith("http"))
            {
                callback(null);

                return true;
            }


            // 1. From memory
            var texture = LoadFromMemoryCache(albumArtUrl);
            if (texture != null)
            {
                callback(texture);
                return true;
            }

            // 2. From disk
            texture = LoadFromDiskCache(albumArtUrl);
            // A disk hit has already been put into memory, so the next Load for this URL is served
            // from the dictionary.
            if (texture != null)
            {
                callback(texture);
                return true;
				
            }

            // 3. From internet
            if ((DataManager.Instance.IsInternetConnected) && (simultaneousDonwloads < MaxSimultenousDownloads))
            {
                // Example: with 14 downloads pending, a fifteenth Load gets null and false until
                // one of them completes.
                simultaneousDonwloads++;

				 DataManager.Instance.GetRawDataFromWeb(albumArtUrl, (a, b, c) => { OnImageDownloadComplete (a, b, c, callback); });

                return true;
            }
			else
			{
				callback(null);
				return false;
			}

        }

        public static void Unload()
        {
            foreach (Texture2D texture in MemoryCache.Values)
            {
                UnityEngine.Object.Destroy(texture);
            }
            MemoryCache.Clear();
        }

        #endregion

        //----------------------------------------------------------------------------
        #region Internal

        private static string GetLocalDirectory()
        {
            return Application.persistentDataPath + "/Thumbnails/";
        }

        private static string GetLocalFilePath(string url)
        {
            // Only the file name is kept, so .../a/cover.jpg and .../b/cover.jpg both map to
            // Thumbnails/cover.jpg and share one disk entry.
            return GetLocalDirectory() + Path.GetFileName(url);
        }

        private static Texture2D LoadFromDiskCache(string url)
        {
            string localFilePath = GetLocalFilePath(url);
            if (File.Exists(localFilePath))
            {
                byte[] data = File.ReadAllBytes(localFilePath);
                Texture2D texture = CreateTexture(data);
                SaveToMemoryCache(url, texture);
                return texture;
            }
            return null;
        }

        private static Texture2D CreateTexture(byte[] data)
        {
            // The texture starts at 0x0 because LoadImage resizes it to the decoded image. Passing
            // true marks it non-readable after upload.
            Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
            //Required for Android
            texture.wrapMode = TextureWrapMode.Clamp;
            texture.filterMode = FilterMode.Bilinear;
            texture.LoadImage(data, true);
            return texture;
        }

        private static Texture2D LoadFromMemoryCache(string url)
        {
            Texture2D t;
            return MemoryCache.TryGetValue(url, out t) ? t : null;
        }

        private static void OnImageDownloadComplete(bool success, string url, byte[] data, Action<Texture2D> callback)
        {
            // Decremented before anything else, so the slot is freed on both success and failure.
            simultaneousDonwloads--;

            if (success)
            {
                Texture2D texture = CreateTexture(data);
                // The raw downloaded bytes go to disk as they are, so a later disk load decodes
                // the same data.
                SaveToDiskCache(url, data);
                SaveToMemoryCache(url, texture);
                if(callback != null)
                    callback(texture);
            }
            else
            {
                if (callback != null)
                    callback(null);
            }
        }

        private static void SaveToDiskCache(string url, byte[] data)
        {
            string directory = GetLocalDirectory();
            // The folder is created on the first save, and File.WriteAllBytes overwrites any file
            // already at that path.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string filepath = GetLocalFilePath(url);

            File.WriteAllBytes(filepath, data);
        }

        private static void SaveToMemoryCache(string url, Texture2D texture)
        {
            try
            {
                // Add throws on a duplicate key, which is caught, so the first texture stored for
                // a URL stays. When two Loads download the same URL, each caller still gets its
                // own texture, but only the first is cached.
                MemoryCache.Add(url, texture);
            }
            catch (ArgumentException)
            {
                //An element with the same key already exists in the dictionary.
            }
        }

        #endregion
    }
}
