/*
 * Reads a MIDI file and flattens all of its tracks into one sorted array of playback events. Note,
 * controller, pitch-wheel, tempo and patch events are converted. A 120 BPM tempo event is added
 * when no tempo is set at tick 0. Metronome clicks on channel 17 are generated for every beat of
 * every measure. After sorting, one pass over the array records which channels play notes, the
 * distinct bank/program pairs to load, and each channel's first program and volume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Component_SongPlayer.NAudio;
using UnityEngine;

namespace Component_SongPlayer {
    public class Song {
        public struct Event {
            /// <summary>
            /// The declaration order is significant because Comparer sorts events at the same tick
            /// by these numeric values. A bank select therefore comes before a program change, and
            /// a NoteOff before a NoteOn, so a note re-struck on the same tick is released first
            /// and then played.
            /// </summary>
            public enum Type {
                BankMajor,
                ProgramChange,
                Tempo,
                Modulation,
                Volume,
                Pan,
                PitchBend,
                Sustain,
                NoteOff,
                NoteOn,
            }

            internal readonly Type EventType;
			internal readonly int Channel;
            internal readonly int Arg1;
            internal readonly int Arg2;
            internal readonly long Tick;
            /// <summary>
            /// A tie-breaker that keeps source order among events of the same tick and type.
            /// Generated events all use 0.
            /// </summary>
            internal readonly int Order;

            public Event(Type eventType, long tick, int channel, int arg1, int arg2, int order) {
				EventType = eventType;
                Tick = tick;
				Channel = channel;
				Arg1 = arg1;
				Arg2 = arg2;
                Order = order;
            }

	        public override string ToString() {
                return String.Format("{0} {1} {2} {3} {4}", EventType, Channel, Tick, Arg1, Arg2);
	        }

            internal class Comparer : IComparer<Event> {
                public int Compare(Event x, Event y) {
                    // Sorts by tick, then by enum value, then by Order. For example, a NoteOn at
                    // tick 480 sorts after a NoteOff at 480, and both sort after any event at 479.
                    if (x.Tick == y.Tick) {
                        int xType = (int)x.EventType,
                            yType = (int)y.EventType;
                        if (xType == yType)
                            return x.Order.CompareTo(y.Order);
                        else
                            return xType.CompareTo(yType);
                    }
                    else
                        return x.Tick.CompareTo(y.Tick);
                }
            }
        }

        public readonly Event[] Events;
        public readonly int TempoAtStart;
        public readonly SongTiming Timing;

        readonly MidiFile midiFile;
        /// <summary>
        /// Every raw event from every track, in track order, including kinds that are not converted
        /// into Events.
        /// </summary>
        public readonly List<MidiEvent> MidiEvents = new List<MidiEvent>();

        /// <summary>
        /// These four collections are filled by PostInitialize from the sorted Events.
        /// </summary>
        readonly HashSet<int> channelsWithNotes = new HashSet<int>();
        readonly Dictionary<int, BankProgramIndex> firstProgramPerChannel = new Dictionary<int, BankProgramIndex>();
        readonly Dictionary<int, int> firstVolumePerChannel = new Dictionary<int, int>();
        readonly List<BankProgramIndex> programs = new List<BankProgramIndex>();

        private Song(Stream stream, IEnumerable<Event> extraEvents) 
            : this(new MidiFile(stream, false), extraEvents) {
        }

        Song(MidiFile midiFile, IEnumerable<Event> extraEvents) {
            this.midiFile = midiFile;
            NAudio.MidiCompat.IndexTracks(this.midiFile);
            Timing = new SongTiming(this.midiFile);

	        var events = new List<Event>(5000);
	        TempoEvent tempoEvent = null;

            // Extra events go in unchanged. Their place after sorting depends only on their own
            // Tick, Type and Order.
            if (extraEvents != null)
                events.AddRange(extraEvents);

            // The counter runs across all tracks, so Order reflects track order first and then
            // position within the track.
            int eventOrder = 0;

            foreach (IList<MidiEvent> list in this.midiFile.Events) {
                foreach (MidiEvent e in list) {
                    MidiEvents.Add(e);

                    // Only note-ons and note-offs are kept. A note-off stores velocity 0. The
                    // continue skips the other type tests.
                    var noteEvent = e as NoteEvent;
                    if (noteEvent != null) {
                        if (MidiEvent.IsNoteOn(e)) {
                            events.Add(new Event(
                                Event.Type.NoteOn, noteEvent.AbsoluteTime,
                                noteEvent.Channel, noteEvent.NoteNumber, noteEvent.Velocity, eventOrder++
                            ));
                        } else if (MidiEvent.IsNoteOff(e)) {
                            events.Add(new Event(
                                Event.Type.NoteOff, noteEvent.AbsoluteTime,
                                noteEvent.Channel, noteEvent.NoteNumber, 0, eventOrder++
                            ));
                        }

                        continue;
                    }

                    var controlChange = e as ControlChangeEvent;
                    if (controlChange != null) {
                        // Controllers with no mapping come back as null and are dropped.
                        Event.Type? eventType = GetControlChangeEventType(controlChange);
                        if (eventType.HasValue)
                            events.Add(
                                new Event(
                                    eventType.Value, controlChange.AbsoluteTime,
                                    controlChange.Channel, controlChange.ControllerValue, 0, eventOrder++
                                )
                            );
                        continue;
                    }

                    var pitchBend = e as PitchWheelChangeEvent;
                    if (pitchBend != null) {
                        // The raw wheel value is stored as is. SongPlayer centres it on 8192 when
                        // the event plays.
                        events.Add(new Event(
                            Event.Type.PitchBend, pitchBend.AbsoluteTime,
                            pitchBend.Channel, pitchBend.Pitch, 0, eventOrder++
                        ));
                        continue;
                    }

                    var tempo = e as TempoEvent;
                    if (tempo != null) {
                        // Keeps the first tempo event met in track order, replaced only by later
                        // ones at that same tick. Only this one decides TempoAtStart.
                        if (tempoEvent == null)
                            tempoEvent = tempo;
                        else if (tempo.AbsoluteTime == tempoEvent.AbsoluteTime)
                            tempoEvent = tempo;

                        events.Add(new Event(
                            Event.Type.Tempo, tempo.AbsoluteTime,
                            0, (int) tempo.Tempo, 0, eventOrder++
                        ));
                        continue;
                    }

                    var pc = e as PatchChangeEvent;
                    if (pc != null) {
                        events.Add(new Event(
                            Event.Type.ProgramChange, pc.AbsoluteTime,
                            pc.Channel, pc.Patch, 0, eventOrder++
                        ));
                        continue;
                    }
                }
            }

            // Playback needs a tempo from tick 0. If the chosen tempo event is missing or starts
            // later, a 120 BPM event is inserted at tick 0.
            if ((tempoEvent == null) || (tempoEvent.AbsoluteTime > 0)) {
                TempoAtStart = 120;
                events.Add(new Event(Event.Type.Tempo, 0, 0, 120, 0, 0));
            }
            else
                TempoAtStart = (int) tempoEvent.Tempo;

            for (int i = 0; i < Timing.Measures.Length; ++i) {
                SongTiming.Measure measure = Timing.Measures[i];
                // Integer division. A measure spanning 0 to 1920 with 4 beats gives beats at 0,
                // 480, 960 and 1440, and each click is released 240 ticks after it starts.
                int beatLength = (measure.End - measure.Start) / measure.Beats;

                for (int j = 0; j < measure.Beats; ++j) {
                    // The first beat of each measure uses note 83 and the other beats note 43, all
                    // at velocity 127.
                    bool strong = j == 0;
                    int beatStart = measure.Start + j * beatLength;
                    int beatEnd = beatStart + beatLength / 2;

                    events.Add(new Event(
                        Event.Type.NoteOn, beatStart,
                        17, strong ? 83 : 43, 127, 0
                    ));
                    events.Add(new Event(
                        Event.Type.NoteOff, beatEnd,
                        17, strong ? 83 : 43, 0, 0
                    ));
                }
            }

            // Bank and program 127 for the metronome channel at tick 0. The enum order sorts these
            // before that tick's clicks.
            events.Add(new Event(Event.Type.BankMajor, 0, 17, 127, 0, 0));
            events.Add(new Event(Event.Type.ProgramChange, 0, 17, 127, 0, 0));

            // Must run before PostInitialize and before playback. Both depend on tick order, and
            // SongPlayer scans the array forward.
            events.Sort(new Event.Comparer());
            Events = events.ToArray();

            PostInitialize();
        }

        public long MaxNoteTick {
            get { return Timing.MaxNoteTick; }
        }

        public MidiFile MidiFile {
            get { return midiFile; }
        }

        public List<BankProgramIndex> Programs {
            get { return programs; }
        }

        public long TickCount {
            get { return Timing.TickCount; }
        }

        public int TicksPerBeat {
            get { return Timing.TicksPerBeat; }
        }

        public static Song FromData(byte[] data, IEnumerable<Event> extraEvents = null) {
            // The Song is fully built inside FromStream, so disposing the stream afterwards is
            // fine.
            using (var ms = new MemoryStream(data)) {
                return FromStream(ms, extraEvents);
            }
        }

        public static Song FromFile(string path, IEnumerable<Event> extraEvents = null) {
            // FileMode.Open throws if the file does not exist.
            using (FileStream fs = File.Open(path, FileMode.Open)) {
                return FromStream(fs, extraEvents);
            }
        }

        public static Song FromMidiFile(MidiFile midiFile, IEnumerable<Event> extraEvents = null) {
            return new Song(midiFile, extraEvents);
        }

        public static Song FromStream(Stream stream, IEnumerable<Event> extraEvents = null) {
            return new Song(stream, extraEvents);
        }

        /// <summary>
        /// Returns a new array of the channels that have at least one NoteOn, in ascending order.
        /// </summary>
        public int[] GetChannelsWithNotes() {
            return (from i in channelsWithNotes
                orderby i
                select i).ToArray();
        }

        /// <summary>
        /// Channels with no program change fall back to bank 0, program 0, with the drum flag set
        /// only for Synth.DrumsChannel.
        /// </summary>
        public BankProgramIndex GetFirstProgramInChannel(int channel) {
            return firstProgramPerChannel.ContainsKey(channel)
                ? firstProgramPerChannel[channel]
                : new BankProgramIndex(channel == Synth.DrumsChannel, 0, 0);

        }
        /// <summary>
        /// Falls back to 100, which SongPlayer maps to a volume of 1.0.
        /// </summary>
        public int GetFirstVolumeInChannel(int channel) {
            return firstVolumePerChannel.ContainsKey(channel) ? firstVolumePerChannel[channel] : 100;
        }

        static Event.Type? GetControlChangeEventType(ControlChangeEvent controlChangeEvent) {
            if (controlChangeEvent.Controller == MidiController.Sustain)
                return Event.Type.Sustain;
            if (controlChangeEvent.Controller == MidiController.ModulationWheel)
                return Event.Type.Modulation;
            // Both pan controllers map to the same event type.
            if ((controlChangeEvent.Controller == MidiController.PanPosition) ||
                (controlChangeEvent.Controller == MidiController.Panpot))
                return Event.Type.Pan;
            if (controlChangeEvent.Controller == MidiController.MainVolume)
                return Event.Type.Volume;
            if (controlChangeEvent.Controller == MidiController.BankSelect)
                return Event.Type.BankMajor;
            
            return null;
        }

        void PostInitialize() {
            programs.Clear();
            channelsWithNotes.Clear();
            firstProgramPerChannel.Clear();

            // One slot per channel, 0 to 17, so the metronome channel 17 has its own slot.
            int[] bankMajors = new int[18];
            for (int i = 0; i < 18; ++i)
                bankMajors[i] = 0;

            // Events are already sorted, so a bank select at a tick is seen before that tick's
            // program change and sets its bank.
            foreach (Event e in Events) {
                if (e.EventType == Event.Type.NoteOn)
                    channelsWithNotes.Add(e.Channel);

                if (e.EventType == Event.Type.BankMajor) {
                    bankMajors[e.Channel] = e.Arg1;
                }
                else if (e.EventType == Event.Type.ProgramChange) {
                    // Drum and metronome channels get the drum flag. The pair is added to programs
                    // only once, and only the first one per channel is kept as that channel's
                    // first program.
                    var index = new BankProgramIndex(e.Channel == Synth.DrumsChannel || e.Channel == Synth.MetronomeChannel, bankMajors[e.Channel], e.Arg1);
                    if (!programs.Contains(index))
                        programs.Add(index);
                    if (!firstProgramPerChannel.ContainsKey(e.Channel))
                        firstProgramPerChannel[e.Channel] = index;
                }
                else if (e.EventType == Event.Type.Volume) {
                    if (!firstVolumePerChannel.ContainsKey(e.Channel))
                        firstVolumePerChannel[e.Channel] = e.Arg1;
                }
            }

            // Piano and channel 10's first program are always listed, so they are loaded even when
            // the file never selects them.
            var piano = new BankProgramIndex(false, 0, 0);
            if (!programs.Contains(piano))
                programs.Add(piano);

            var percussion = GetFirstProgramInChannel(10);
            if (!programs.Contains(percussion))
                programs.Add(percussion);
        }                                                 
    }
}
