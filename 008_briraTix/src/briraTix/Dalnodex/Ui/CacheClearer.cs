/*
 * Empties the Songs and Instruments folders under the persistent data path by deleting each
 * recursively and recreating it empty. A folder that does not exist is left absent.
 */
using System.IO;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public static class CacheClearer
    {
        public static void Run()
        {
            string songsDir = Path.Combine(Application.persistentDataPath, "Songs");
            ClearDirectory(songsDir);
            string instrumentsDir = Path.Combine(Application.persistentDataPath, "Instruments");
            ClearDirectory(instrumentsDir);
        }

        private static void ClearDirectory(string directory)
        {
            if (Directory.Exists(directory))
            {
                // If the delete throws, the exception propagates and the folder is not recreated.
                Directory.Delete(directory, true);
                Debug.Log("Deleted directory: " + directory);
                Directory.CreateDirectory(directory);
            }
        }
    }
}
