/*
 * Works out the directory for data files on first use: the persistent data path on iOS and
 * Android, and the data path plus "/StreamingAssets" on other platforms. It logs the candidate
 * paths, creates the directory if it is missing and caches the result. The database path is built
 * separately by DataBasePath.DbPath from the file name.
 */
using System.IO;
using UnityEngine;
using NPlugins.Sqlite;

namespace briraTix.Dalnodex.Consts
{
    public static class FileConstants
    {
        const string StreamingAssets = "/StreamingAssets";

        static string filePath;
        public static string FilePath {
            get {
                // Computed only once; later reads return the cached path without checking the
                // directory again.
                if(filePath == null) {

                    if(Application.platform == RuntimePlatform.IPhonePlayer
                        || Application.platform == RuntimePlatform.Android) {
                        filePath = Application.persistentDataPath;
                    } else {
                        filePath = Application.dataPath + StreamingAssets;
                    }

                    Debug.Log(string.Format("persistant data path <{0}>\ndata path <{1}>\nfile path <{2}>\nStreaming path <{3}>", Application.persistentDataPath, Application.dataPath, filePath, Application.streamingAssetsPath));

                    if(!Directory.Exists(filePath)) {
                        Directory.CreateDirectory(filePath);
                    }
                }

                return filePath;
            }
        }

        public static string DbPath {
            get {
                return DataBasePath.DbPath("Tabs.sqdb");
            }
        }

        /// <summary>
        /// File extension string; it is a public static field rather than a const, so it can be
        /// changed at runtime.
        /// </summary>
        public static string Extension = ".dorderia";
    }
}
