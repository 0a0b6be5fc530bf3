/*
 * Keeps one shared SQLite connection for the app, backed by a database file in the persistent data
 * folder that is first copied from the bundled streaming assets. Initialize must run before
 * GetConnection, which otherwise returns null; UpdateDataBaseFile replaces the local file with a
 * fresh copy and builds a new connection object.
 */
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess
{
    public class LocalConnector
    {
        private const string FileName = "Tabs3.sqdb";
        /// <summary>
        /// Created lazily on the first read of Instance.
        /// </summary>
        private static LocalConnector instance;
        private IDbConnection connection;

        public static LocalConnector Instance
        {
            get { return instance ?? (instance = new LocalConnector()); }
        }

        public IDbConnection GetConnection()
        {
            return connection;
        }

        public void Initialize()
        {
            string dbPath = Path.Combine(Application.persistentDataPath, LocalConnector.FileName);
            // The bundled copy is made only once, so later launches reuse the existing file and
            // the data stored in it.
            if (!File.Exists(dbPath))
            {
                string sourcePath = Path.Combine(Application.streamingAssetsPath, LocalConnector.FileName);
                LocalConnector.CreateDatabaseFile(sourcePath, dbPath);
            }

            try
            {
                // This only builds the connection object, and callers of GetConnection do the
                // opening; the string also sets WAL journal mode.
                connection = new SqliteConnection("URI=file:" + dbPath + ";PRAGMA journal_mode=WAL;");
            }
            catch (SqliteException e)
            {
                Debug.Log("Sql exception " + e);
            }
        }

        public void UpdateDataBaseFile()
        {
            string dbPath = Path.Combine(Application.persistentDataPath, LocalConnector.FileName);
            string sourcePath = Path.Combine(Application.streamingAssetsPath, LocalConnector.FileName);
            // Discards the local file and any data written to it before copying the bundled one
            // again.
            File.Delete(dbPath);
            Debug.Log("Reinit: Create new db ");
            LocalConnector.CreateDatabaseFile(sourcePath, dbPath);

            try
            {
                connection = new SqliteConnection("URI=file:" + dbPath);
            }
            catch (SqliteException e)
            {
                Debug.Log("Sql exception " + e);
            }
        }

        private static void CreateDatabaseFile(string sourcePath, string destinationPath)
        {
            byte[] dataByte;
            // On some platforms, such as Android, the streaming assets path is a URL inside the
            // package, so it is fetched through WWW instead of File.
            if (sourcePath.Contains("://"))
            {
                WWW loadDb = new WWW(sourcePath);
                // Spins on the calling thread until the load finishes, which keeps this method
                // synchronous.
                while (!loadDb.isDone)
                {
                }

                dataByte = loadDb.bytes;
            }
            else
            {
                dataByte = File.ReadAllBytes(sourcePath);
            }

            File.WriteAllBytes(destinationPath, dataByte);
        }
    }
}
