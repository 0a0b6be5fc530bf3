/*
 * Stores a song's descriptive metadata, such as names, year, language, genre, premium flag, tags
 * and a format version, as fields that JsonData loads and saves as JSON. Each property setter
 * updates its field and raises Changed with a dotted name only when the value differs; Clear and
 * deserialization change fields silently. The version is set to CurrentVersion by Clear and before
 * every save, so a loaded file's version string lasts only until the data is written back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ongaku.Data
{
    [Serializable]
    public class SongMetaData: JsonData
    {
        #region Public Fields

        public const string DefaultLanguage = "Hindi";

        /// <summary>
        /// Written into version by Clear and BeforeSave; a loaded file may carry a different value
        /// until then.
        /// </summary>
        private const string CurrentVersion = "3.2";
        private const string DefaultGenre = "Bollywood";

        /// <summary>
        /// Stored as an int in JSON; IsPremium treats only 1 as true, so any other loaded number
        /// reads as false.
        /// </summary>
        [SerializeField]
        private int flg_premium;

        /// <summary>
        /// These field initializers match the values Clear assigns, so a new instance and a cleared
        /// one look the same.
        /// </summary>
        [SerializeField]
        private string artist = string.Empty;

        [SerializeField]
        private string genre = SongMetaData.DefaultGenre;

        [SerializeField]
        private string language = SongMetaData.DefaultLanguage;

        [SerializeField]
        private string lyricist = string.Empty;

        [SerializeField]
        private string movieName = string.Empty;

        [SerializeField]
        private string musicDirector = string.Empty;

        [SerializeField]
        private string producerName = string.Empty;

        [SerializeField]
        private string songName = string.Empty;

        [SerializeField]
        private List<string> tags = new List<string>();

        [SerializeField]
        private string version = SongMetaData.CurrentVersion;

        [SerializeField]
        private string year = string.Empty;

        #endregion


        #region Events

        public event Action<string> Changed;

        #endregion


        #region Public Properties

        public string Artist
        {
            get => this.artist;

            set
            {
                // Strings are compared by value, so assigning an equal string raises nothing,
                // while null and empty count as different.
                if(this.artist == value)
                {
                    return;
                }

                this.artist = value;
                this.OnChanged("metaData.artist.set");
            }
        }

        public string Genre
        {
            get => this.genre;

            set
            {
                if(this.genre == value)
                {
                    return;
                }

                this.genre = value;
                this.OnChanged("metaData.genre.set");
            }
        }

        public bool IsPremium
        {
            get => this.flg_premium == 1;

            set
            {
                // The int forms are compared, so setting true while the stored value is 2 changes
                // it to 1 and raises Changed.
                int current = value ? 1 : 0;

                if(this.flg_premium == current)
                {
                    return;
                }

                this.flg_premium = current;
                this.OnChanged("metaData.flg_premium.set");
            }
        }

        public string Language
        {
            get => this.language;

            set
            {
                if(this.language == value)
                {
                    return;
                }

                this.language = value;
                this.OnChanged("metaData.language.set");
            }
        }

        public string Lyricist
        {
            get => this.lyricist;

            set
            {
                if(this.lyricist == value)
                {
                    return;
                }

                this.lyricist = value;
                this.OnChanged("metaData.lyricist.set");
            }
        }

        public string MovieName
        {
            get => this.movieName;

            set
            {
                if(this.movieName == value)
                {
                    return;
                }

                this.movieName = value;
                this.OnChanged("metaData.movieName.set");
            }
        }

        public string MusicDirector
        {
            get => this.musicDirector;

            set
            {
                if(this.musicDirector == value)
                {
                    return;
                }

                this.musicDirector = value;
                this.OnChanged("metaData.musicDirector.set");
            }
        }

        public string ProducerName
        {
            get => this.producerName;

            set
            {
                if(this.producerName == value)
                {
                    return;
                }

                this.producerName = value;
                this.OnChanged("metaData.producerName.set");
            }
        }

        public string SongName
        {
            get => this.songName;

            set
            {
                if(this.songName == value)
                {
                    return;
                }

                this.songName = value;
                this.OnChanged("metaData.songName.set");
            }
        }

        public IEnumerable<string> Tags => this.tags;

        /// <summary>
        /// An assigned version is replaced by CurrentVersion on the next save, because BeforeSave
        /// resets it.
        /// </summary>
        public string Version
        {
            get => this.version;

            set
            {
                if(this.version == value)
                {
                    return;
                }

                this.version = value;
                this.OnChanged("metaData.version.set");
            }
        }

        public string Year
        {
            get => this.year;

            set
            {
                if(this.year == value)
                {
                    return;
                }

                this.year = value;
                this.OnChanged("metaData.year.set");
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Resets every field without raising Changed; JsonData.FromJson calls this first, so
        /// fields missing from the loaded JSON keep these defaults.
        /// </summary>
        public override void Clear()
        {
            this.UpdateVersion();
            this.songName = string.Empty;
            this.lyricist = string.Empty;
            this.artist = string.Empty;
            this.musicDirector = string.Empty;
            this.movieName = string.Empty;
            this.year = string.Empty;
            this.language = SongMetaData.DefaultLanguage;
            this.producerName = string.Empty;
            this.genre = SongMetaData.DefaultGenre;
            this.flg_premium = 0;
            this.tags.Clear();
        }

        /// <summary>
        /// Raises Changed even when the new tags equal the old ones; a null sequence throws after
        /// the old tags are already cleared.
        /// </summary>
        public void SetTags(IEnumerable<string> values)
        {
            this.tags.Clear();
            this.tags.AddRange(values);
            this.OnChanged("metaData.tags.set");
        }

        #endregion


        #region Protected Methods

        protected override void BeforeSave()
        {
            this.UpdateVersion();
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// There is no suppression flag here; the version update in BeforeSave raises nothing
        /// because it writes the field directly.
        /// </summary>
        private void OnChanged(string name)
            => this.Changed?.Invoke(name);

        private void UpdateVersion()
            => this.version = SongMetaData.CurrentVersion;

        #endregion
    }
}
