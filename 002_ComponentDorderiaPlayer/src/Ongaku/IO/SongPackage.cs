/*
 * Bundles one song's parts, namely metadata, notation settings, chords, lyrics, MIDI, MusicXML
 * text, a readme and a cover image, and reads or writes them as named entries of a zip archive.
 * Instances come from Create, which starts with cleared data, or from Open, which loads from an
 * IZipReader. The constructor subscribes to the Changed events of the four data objects and
 * forwards them through the package's own Changed, next to the events raised by the byte and text
 * setters. Save writes only the optional entries that hold content, and Load treats every missing
 * entry as empty.
 */
using System;
using Ongaku.Data;

namespace Ongaku.IO
{
    public class SongPackage
    {
        #region Local Variables

        /// <summary>
        /// Entry names inside the archive; Save and Load must use the same names for a package to
        /// round-trip.
        /// </summary>
        private const string ChordsPath = "chords.csv";
        private const string CoverPath = "cover.jpg";
        private const string LyricsPath = "lyrics.csv";
        private const string MetaDataPath = "info.json";
        private const string MusicXmlPath = "song.xml";
        private const string ReadmePath = "readme.txt";
        private const string SongDataPath = "song.json";
        private const string SongPath = "song.mid";

        #endregion


        /// <summary>
        /// Load sets these fields directly, so opening a package raises no "files." events.
        /// </summary>
        private byte[] coverBytes;
        private byte[] midiBytes;
        private string musicXmlText;
        private string readmeText;
        /// <summary>
        /// The references are readonly but the objects change freely; their Changed events are
        /// wired once in the constructor.
        /// </summary>
        public readonly ChordsData Chords = new ChordsData();
        public readonly LyricsData Lyrics = new LyricsData();
        public readonly SongMetaData MetaData = new SongMetaData();
        public readonly SongData SongData = new SongData();

        #region Constructor

        private SongPackage()
        {
            this.MetaData.Changed += this.OnChanged;
            this.SongData.Changed += this.OnChanged;
            this.Chords.Changed += this.OnChanged;
            this.Lyrics.Changed += this.OnChanged;
        }

        #endregion


        #region Events

        public event Action<string> Changed;

        #endregion


        #region Public Properties

        public byte[] CoverBytes
        {
            get => this.coverBytes;

            set
            {
                // Arrays are compared by reference, so assigning a different array with equal
                // bytes still raises Changed.
                if(this.coverBytes == value)
                {
                    return;
                }

                this.coverBytes = value;
                this.OnChanged("files.coverBytes.set");
            }
        }

        public byte[] MidiBytes
        {
            get => this.midiBytes;

            set
            {
                if(this.midiBytes == value)
                {
                    return;
                }

                this.midiBytes = value;
                this.OnChanged("files.midiBytes.set");
            }
        }

        public string MusicXmlText
        {
            get => this.musicXmlText;

            set
            {
                if(this.musicXmlText == value)
                {
                    return;
                }

                this.musicXmlText = value;
                this.OnChanged("files.musicXmlText.set");
            }
        }

        public string ReadmeText
        {
            get => this.readmeText;

            set
            {
                if(this.readmeText == value)
                {
                    return;
                }

                this.readmeText = value;
                this.OnChanged("files.readmeText.set");
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Clearing gives the metadata its defaults and current version; it raises no events,
        /// because Clear on these types is silent.
        /// </summary>
        public static SongPackage Create()
        {
            SongPackage package = new SongPackage();

            package.SongData.Clear();
            package.MetaData.Clear();

            return package;
        }

        /// <summary>
        /// Events raised while loading reach no listener, since nothing can subscribe to the new
        /// package before Open returns.
        /// </summary>
        public static SongPackage Open(IZipReader zip)
        {
            SongPackage package = new SongPackage();
            package.Load(zip);

            return package;
        }

        public void Save(IZipWriter zip)
        {
            // Metadata and song JSON are always written, even when empty; writing them refreshes
            // the version and sorts the channels through their BeforeSave hooks.
            zip.AddText(SongPackage.MetaDataPath,
                        this.MetaData.ToJson());
            zip.AddText(SongPackage.SongDataPath,
                        this.SongData.ToJson());

            // An empty but non-null array is still written; only null leaves the entry out.
            if(this.MidiBytes != null)
            {
                zip.AddBytes(SongPackage.SongPath,
                             this.MidiBytes);
            }

            if(string.IsNullOrEmpty(this.MusicXmlText) == false)
            {
                zip.AddText(SongPackage.MusicXmlPath,
                            this.MusicXmlText);
            }

            if(string.IsNullOrEmpty(this.ReadmeText) == false)
            {
                zip.AddText(SongPackage.ReadmePath,
                            this.ReadmeText);
            }

            if(this.CoverBytes != null)
            {
                zip.AddBytes(SongPackage.CoverPath,
                             this.CoverBytes);
            }

            // Chords and lyrics are written only when their text holds more than whitespace; a
            // table of only blank lines turns into bare newlines and is skipped.
            if(this.Chords.LineCount > 0)
            {
                string chords = this.Chords.ToCsv();

                if(string.IsNullOrEmpty(chords.Trim()) == false)
                {
                    zip.AddText(SongPackage.ChordsPath,
                                chords);
                }
            }

            if(this.Lyrics.LineCount > 0)
            {
                string lyrics = this.Lyrics.ToCsv();

                if(string.IsNullOrEmpty(lyrics.Trim()) == false)
                {
                    zip.AddText(SongPackage.LyricsPath,
                                lyrics);
                }
            }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Each entry is read only if it exists; a missing one passes null, which FromJson and
        /// FromCsv treat as empty after clearing.
        /// </summary>
        private void Load(IZipReader zip)
        {
            this.MetaData.FromJson(zip.Contains(SongPackage.MetaDataPath)
                                       ? zip.GetText(SongPackage.MetaDataPath)
                                       : null);
            this.SongData.FromJson(zip.Contains(SongPackage.SongDataPath)
                                       ? zip.GetText(SongPackage.SongDataPath)
                                       : null);

            this.coverBytes = zip.Contains(SongPackage.CoverPath)
                                  ? zip.GetBytes(SongPackage.CoverPath)
                                  : null;
            this.midiBytes = zip.Contains(SongPackage.SongPath)
                                 ? zip.GetBytes(SongPackage.SongPath)
                                 : null;
            this.musicXmlText = zip.Contains(SongPackage.MusicXmlPath)
                                    ? zip.GetText(SongPackage.MusicXmlPath)
                                    : null;
            this.readmeText = zip.Contains(SongPackage.ReadmePath)
                                  ? zip.GetText(SongPackage.ReadmePath)
                                  : null;

            this.Chords.FromCsv(zip.Contains(SongPackage.ChordsPath)
                                    ? zip.GetText(SongPackage.ChordsPath)
                                    : null);
            this.Lyrics.FromCsv(zip.Contains(SongPackage.LyricsPath)
                                    ? zip.GetText(SongPackage.LyricsPath)
                                    : null);
        }

        /// <summary>
        /// Names are passed on unchanged, and Chords and Lyrics both use the same CsvData names,
        /// such as "cell.set".
        /// </summary>
        private void OnChanged(string name)
            => this.Changed?.Invoke(name);

        #endregion
    }
}
