/*
 * Subscribes itself to the EventBus when it is constructed and is reached through
 * ApplicationContext. SetLastRequestedSong must run before the download finishes, because
 * HandleEvent drops any finished event for a different UserSong. LoadSong decrypts the whole file
 * into SongFile. If the playback panel exists, it then gives the player the DownloadInstruments
 * hook and a zip-backed SongPackage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Setup;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using Component_DorderiaPlayer;
using Component_SongPlayer;
using Ongaku.IO;
using UnityEngine;

namespace briraTix.Dalnodex.Internal
{
    /// <summary>
    /// The app's side of playback: reads a stored song file back and opens it in the PlaybackPanel's player, also when
    /// the song last asked for has finished downloading, or else closes the screen and shows why; fetches the instruments the
    /// player lacks from the server.
    /// </summary>
    public class PlaybackController : BaseController, IEventListener<OnSendTabFromServerFinished>
    {
        /// <summary>
        /// Gate for HandleEvent: a finished event for any other song is ignored, so a stale
        /// download never opens.
        /// </summary>
        private UserSong lastRequestedSong;

        public PlaybackController()
        {
            EventBus.Instance.Subscribe(this);
        }

        public static PlaybackController Instance
        {
            get { return ApplicationContext.Instance.GetInstance<PlaybackController>(); }
        }

        /// <summary>
        /// Set true by the first LoadSong that reads its file, and never reset here.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public byte[] SongFile { get; private set; }

        public void SetLastRequestedSong(UserSong userSong)
        {
            lastRequestedSong = userSong;
        }

        public void LoadSong(UserSong userSong)
        {
            // If the file is missing, File.ReadAllBytes throws before IsInitialized changes;
            // otherwise SongFile and IsInitialized are set even when no panel exists to play the
            // song.
            SongFile = InMemorySecureFile.DecryptFile(File.ReadAllBytes(userSong.LocalFilePath));
            IsInitialized = true;
            PlaybackPanel panel = GuiManager.Instance.GetPanel<PlaybackPanel>(PanelType.Playback);
            if (panel != null)
            {
                // The zip reader works over SongFile in memory and is disposed as soon as
                // panel.LoadSong returns.
                using (ZipReader zip = new ZipReader(new MemoryStream(SongFile)))
                {
                    // Set before the song is opened, so the player already has the download hook
                    // when it loads.
                    panel.Player.Controller.InstrumentDownloader = DownloadInstruments;
                    panel.LoadSong(userSong, SongPackage.Open(zip));
                }
            }
        }

        public void HandleEvent(OnSendTabFromServerFinished message)
        {
            // Checked before Success, so a failure for another song shows no message either.
            if (message.UserSong != lastRequestedSong)
            {
                return;
            }
            if (message.Success)
            {
                LoadSong(message.UserSong);
            }
            else
            {
                // On failure the playback screen is left: the main and menu panels become the
                // exclusive ones before the message is posted.
                GuiManager.Instance.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
                PostEvent(new OnSendDisplayableMessage { TheMessage = message.Message });
            }
        }

        /// <summary>
        /// Asks the server which files match the requested programs, writes each download into a
        /// per-platform folder, and calls finished once every download has succeeded or failed.
        /// </summary>
        private void DownloadInstruments(List<BankProgramIndex> programs, Action finished)
        {
            string directory = Path.Combine(Application.persistentDataPath, "Instruments", PlaybackLoader.GetPlatformName());
            // Worked example: a drum at bank 128, program 0 becomes "d128-0"; a non-drum at bank
            // 0, program 25 becomes "0-25".
            string[] ids = programs.Select(p => (p.IsDrum ? "d" : "") + p.Bank + "-" + p.Program).ToArray();
            DataManager.Instance.GetInstrumentsDownloadData(PlaybackLoader.GetPlatformName(), ids, data =>
            {
                // A null reply counts as no entries, so finished still runs.
                List<InstrumentDownloadData.Entry> entries = data != null ? data.Entries : new List<InstrumentDownloadData.Entry>();
                int left = entries.Count;
                // Counts down once per entry, success or failure; finished fires on the call that
                // brings the count to zero.
                Action next = () =>
                {
                    if (--left <= 0)
                    {
                        finished();
                    }
                };
                // With nothing to download, next drops left to -1 and finished fires at once; the
                // loop below then adds nothing.
                if (left == 0)
                {
                    next();
                }
                // Created before any write callback can run; CreateDirectory does nothing if the
                // folder already exists.
                Directory.CreateDirectory(directory);
                foreach (InstrumentDownloadData.Entry entry in entries)
                {
                    // The same next serves as the failure callback, so a failed download still
                    // counts toward finished.
                    ExternalDataManager.Instance.RequestGetRaw(entry.url, bytes =>
                    {
                        // Overwrites any existing file of that name.
                        File.WriteAllBytes(Path.Combine(directory, entry.fileName), bytes);
                        next();
                    }, next);
                }
            });
        }
    }
}
