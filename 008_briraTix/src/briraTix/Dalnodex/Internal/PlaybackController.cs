using System.IO;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Setup;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Internal
{
    /// <summary>
    /// The app's side of playback: remembers the song last asked for and reads a stored song file back for the player.
    /// </summary>
    public class PlaybackController : BaseController
    {
        private UserSong lastRequestedSong;

        public static PlaybackController Instance
        {
            get { return ApplicationContext.Instance.GetInstance<PlaybackController>(); }
        }

        public bool IsInitialized { get; private set; }

        public byte[] SongFile { get; private set; }

        public void SetLastRequestedSong(UserSong userSong)
        {
            lastRequestedSong = userSong;
        }

        public void LoadSong(UserSong userSong)
        {
            SongFile = InMemorySecureFile.DecryptFile(File.ReadAllBytes(userSong.LocalFilePath));
            IsInitialized = true;
        }
    }
}
