/*
 * Holds per-song notation settings: a list of channels, each with a number, notation name, label
 * and tab transpose, a list of MusicXML part assignments keyed by channel number, and two flags.
 * It is loaded and saved as JSON through JsonData. Every change made through its setters and
 * methods raises Changed with a dotted name, and so do changes made on the nested Channel and
 * MusicXmlAssignment objects, which are handed the owning SongData. Before a save, channels are
 * sorted by notation rank and then channel number, with change events suppressed. Deserialization
 * and Clear change fields without raising events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ongaku.Data
{
    [Serializable]
    public class SongData: JsonData
    {
        #region Private Fields

        [SerializeField]
        private bool hideKeyName;

        /// <summary>
        /// Not serialized; it is set only during BeforeSave so that the sort there raises no
        /// Changed event.
        /// </summary>
        private bool ignoreChanges;

        [SerializeField]
        private bool preferScore;

        #endregion


        #region Public Fields

        /// <summary>
        /// These Channel objects are shared statically and can be changed through their Set
        /// methods, so an edit to one shows up for every holder of the array; Clone gives an
        /// independent copy.
        /// </summary>
        public static readonly Channel[] DefaultChannels = {new Channel(4,
                                                                        "Voice"),
                                                            new Channel(1,
                                                                        "Guitar"),
                                                            new Channel(2,
                                                                        "Bass")};

        /// <summary>
        /// Channel 10 is the same number that HasMusicXmlDrums looks for.
        /// </summary>
        public static readonly Channel DrumsChannel = new Channel(10,
                                                                  "Drums");

        [SerializeField]
        private List<Channel> channels = new List<Channel>();

        [SerializeField]
        private List<MusicXmlAssignment> musicXml = new List<MusicXmlAssignment>();

        #endregion


        #region Events

        public event Action<string> Changed;

        #endregion


        #region Public Properties

        /// <summary>
        /// Exposes the live list as a sequence; changes go through the methods below so that
        /// Changed is raised.
        /// </summary>
        public IEnumerable<Channel> Channels => this.channels;
        public int ChannelsCount => this.channels.Count;

        public bool HideKeyName
        {
            get => this.hideKeyName;

            set
            {
                // Assigning the current value raises nothing; the same rule holds for every setter
                // and Set method in this file.
                if(this.hideKeyName == value)
                {
                    return;
                }

                this.hideKeyName = value;
                this.OnChanged("notation.hideKeyName.set");
            }
        }

        public IEnumerable<MusicXmlAssignment> MusicXml => this.musicXml;

        public bool PreferScore
        {
            get => this.preferScore;

            set
            {
                if(this.preferScore == value)
                {
                    return;
                }

                this.preferScore = value;
                this.OnChanged("notation.preferScore.set");
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Maps a notation name to its sort rank. Unknown names and null share rank 7 with "Keys",
        /// so "Piano" sorts after "Bass" and before "Drums".
        /// </summary>
        public static int GetNotationOrder(string notation)
        {
            switch(notation)
            {
            case "Voice":
                return 0;

            case "VoiceS":
                return 1;
            case "VoiceA":
                return 2;
            case "VoiceT":
                return 3;
            case "VoiceB":
                return 4;

            case "Guitar":
                return 5;
            case "Bass":
                return 6;
            case "Keys":
                return 7;
            case "Drums":
                return 8;

            default:
                return 7;
            }
        }

        public void ChannelsAdd(Channel item)
        {
            this.channels.Add(item);
            this.OnChanged("notation.channels.add");
        }

        /// <summary>
        /// Returns null when no channel matches.
        /// </summary>
        public Channel ChannelsFind(Predicate<Channel> match)
            => this.channels.Find(match);

        /// <summary>
        /// Raises Changed only if at least one channel was removed.
        /// </summary>
        public void ChannelsRemoveAll(Predicate<Channel> match)
        {
            int removed = this.channels.RemoveAll(match);

            if(removed > 0)
            {
                this.OnChanged("notation.channels.removeAll");
            }
        }

        /// <summary>
        /// Empties both lists without raising Changed and leaves hideKeyName and preferScore as
        /// they were; JsonData.FromJson calls this before it loads.
        /// </summary>
        public override void Clear()
        {
            this.channels.Clear();
            this.musicXml.Clear();
        }

        /// <summary>
        /// Keeps only the channels and assignments whose channel number appears in exceptions and
        /// raises one event for each list that lost entries; exceptions {1, 10} remove channel 4
        /// and keep 1 and 10.
        /// </summary>
        public void ClearExcept(IEnumerable<int> exceptions)
        {
            HashSet<int> hash = new HashSet<int>(exceptions);
            int removedChannels = this.channels
                                      .RemoveAll(c => !hash.Contains(c.ChannelNumber));

            if(removedChannels > 0)
            {
                this.OnChanged("notation.channels.clearExcept");
            }

            int removedMusicXml = this.musicXml
                                      .RemoveAll(c => !hash.Contains(c.ChannelNumber));

            if(removedMusicXml > 0)
            {
                this.OnChanged("notation.musicXml.clearExcept");
            }
        }

        /// <summary>
        /// True only when an assignment for channel 10 has at least one score part; tab parts alone
        /// do not count.
        /// </summary>
        public bool HasMusicXmlDrums()
            => this.musicXml.Any(e => e.ChannelNumber == 10 && e.ScoreCount > 0);

        public void MusicXmlAdd(MusicXmlAssignment item)
        {
            this.musicXml.Add(item);
            this.OnChanged("notation.musicXml.add");
        }

        /// <summary>
        /// Removes by reference, since MusicXmlAssignment does not override equality, and raises
        /// Changed only if the entry was found.
        /// </summary>
        public void MusicXmlRemove(MusicXmlAssignment entry)
        {
            if(this.musicXml.Remove(entry))
            {
                this.OnChanged("notation.musicXml.remove");
            }
        }

        /// <summary>
        /// Raises Changed even when the order did not change.
        /// </summary>
        public void Sort()
        {
            this.channels.Sort(SongData.Sorter);
            this.OnChanged("notation.channels.sort");
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// ignoreChanges blocks the event that Sort would raise, so saving reports no notation
        /// change.
        /// </summary>
        protected override void BeforeSave()
        {
            this.ignoreChanges = true;
            this.Sort();
            this.ignoreChanges = false;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Orders by notation rank, then by channel number: Voice on channel 4 (rank 0) comes
        /// before Guitar on channel 1 (rank 5), and two Voice channels 4 and 2 come out as 2, 4.
        /// </summary>
        private static int Sorter(Channel x,
                                  Channel y)
        {
            int xOrder = SongData.GetNotationOrder(x.Notation);
            int yOrder = SongData.GetNotationOrder(y.Notation);

            return xOrder != yOrder
                       ? xOrder.CompareTo(yOrder)
                       : x.ChannelNumber.CompareTo(y.ChannelNumber);
        }

        /// <summary>
        /// Private, but the nested types call it through the SongData they are given, so their
        /// edits reach this event.
        /// </summary>
        private void OnChanged(string name)
        {
            if(this.ignoreChanges)
            {
                return;
            }

            this.Changed?.Invoke(name);
        }

        #endregion


        #region Nested Types

        /// <summary>
        /// Serializable settings for one channel; its fields change only through the Set methods,
        /// which raise Changed on the SongData passed in.
        /// </summary>
        [Serializable]
        public class Channel
        {
            #region Private Fields

            [SerializeField]
            private int channel;

            [SerializeField]
            private string label;

            [SerializeField]
            private string notation;

            [SerializeField]
            private int tabTranspose;

            #endregion


            #region Public Constructors

            /// <summary>
            /// The transpose argument fills tabTranspose, and the default empty notation sorts at
            /// rank 7.
            /// </summary>
            public Channel(int channel = 0,
                           string notation = "",
                           int transpose = 0,
                           string label = null)
            {
                this.channel = channel;
                this.notation = notation;
                this.tabTranspose = transpose;
                this.label = label;
            }

            #endregion


            #region Public Properties

            public int ChannelNumber => this.channel;
            public string Label => this.label;
            public string Notation => this.notation;
            public int TabTranspose => this.tabTranspose;

            #endregion


            #region Public Methods

            /// <summary>
            /// Copies every field, so the copy can be edited or added to another SongData without
            /// sharing state.
            /// </summary>
            public Channel Clone()
                => new Channel(this.channel,
                               this.notation,
                               this.tabTranspose,
                               this.label);

            /// <summary>
            /// songData is used only to raise its Changed event, and it is dereferenced only when
            /// the value differs.
            /// </summary>
            public void SetLabel(SongData songData,
                                 string value)
            {
                if(this.label == value)
                {
                    return;
                }

                this.label = value;
                songData.OnChanged("notation.channel.label.set");
            }

            /// <summary>
            /// A new notation changes this channel's sort rank, but the list is reordered only by
            /// Sort or a save.
            /// </summary>
            public void SetNotation(SongData songData,
                                    string value)
            {
                if(this.notation == value)
                {
                    return;
                }

                this.notation = value;
                songData.OnChanged("notation.channel.notation.set");
            }

            public void SetTabTranspose(SongData songData,
                                        int value)
            {
                if(this.tabTranspose == value)
                {
                    return;
                }

                this.tabTranspose = value;
                songData.OnChanged("notation.channel.tabTranspose.set");
            }

            #endregion
        }

        /// <summary>
        /// Lists of MusicXML part numbers for one channel, split into score parts and tab parts.
        /// </summary>
        [Serializable]
        public class MusicXmlAssignment
        {
            #region Constructor

            public MusicXmlAssignment(int channel = 0)
            {
                this.channel = channel;
            }

            #endregion


            #region Private Fields

            [SerializeField]
            private int channel;

            [SerializeField]
            private List<int> score = new List<int>();

            [SerializeField]
            private List<int> tab = new List<int>();

            #endregion


            #region Public Properties

            public int ChannelNumber => this.channel;
            public IEnumerable<int> Score => this.score;
            public int ScoreCount => this.score.Count;
            public IEnumerable<int> Tab => this.tab;
            public int TabCount => this.tab.Count;

            #endregion


            #region Public Methods

            /// <summary>
            /// Adds without a duplicate check; AddMusicXmlAssignment checks before it calls this.
            /// </summary>
            public void ScoreAdd(SongData songData,
                                 int part)
            {
                this.score.Add(part);
                songData.OnChanged("notation.musicXml.score.add");
            }

            /// <summary>
            /// Raises Changed even when the list was already empty.
            /// </summary>
            public void ScoreClear(SongData songData)
            {
                this.score.Clear();
                songData.OnChanged("notation.musicXml.score.clear");
            }

            public void TabAdd(SongData songData,
                               int part)
            {
                this.tab.Add(part);
                songData.OnChanged("notation.musicXml.tab.add");
            }

            public void TabClear(SongData songData)
            {
                this.tab.Clear();
                songData.OnChanged("notation.musicXml.tab.clear");
            }

            #endregion
        }

        #endregion
    }
}
