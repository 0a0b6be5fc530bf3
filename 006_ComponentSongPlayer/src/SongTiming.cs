/*
 * Builds a read-only timing map for a parsed MIDI file. The constructor scans every track once for
 * time signature, key signature, tempo and note events. It lays out consecutive measures from tick
 * 0 until the last note tick is covered and fills a per-tick measure lookup. Finally
 * CalculateExtraTempoData gives each tempo segment its start and end seconds and their share of
 * total playing time. Tick-to-time conversions use those shares, while GetPosition and GetBeats go
 * through GetMeasure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Component_SongPlayer.NAudio;
using UnityEngine;

namespace Component_SongPlayer
{
    public class SongTiming
    {
        /// <summary>
        /// Last key signature met in track order, or a default when the file has none.
        /// </summary>
        public readonly KeySignatureEvent KeySignatureEvent;
        /// <summary>
        /// Highest tick of any note-on or note-off, so a final release counts toward the song
        /// length.
        /// </summary>
        public readonly long MaxNoteTick;
        /// <summary>
        /// Contiguous from tick 0: each measure's Start equals the previous End.
        /// </summary>
        public readonly Measure[] Measures;
        /// <summary>
        /// Sorted by StartTick with the first at tick 0; the remaining fields are filled by
        /// CalculateExtraTempoData.
        /// </summary>
        public readonly TempoData[] TempoChanges;
        /// <summary>
        /// End of the last measure, so at most one measure past MaxNoteTick.
        /// </summary>
        public readonly long TickCount;
        public readonly int TicksPerBeat;
        public readonly TimeSignatureEvent TimeSignature;
        private readonly int[] tickToMeasure;

        /// <summary>
        /// Order matters: measures need the sorted time signatures and MaxNoteTick, and the final
        /// tempo segment needs TickCount, which comes from the last measure.
        /// </summary>
        internal SongTiming(MidiFile midiFile)
        {
            //Collect all needed events.
            TicksPerBeat = midiFile.DeltaTicksPerQuarterNote;
            List<TimeSignatureEvent> timeSigEvents = new List<TimeSignatureEvent>();
            // Keyed by tick, so of two tempo events on one tick the one met later wins.
            Dictionary<long, TempoEvent> timeToTempo = new Dictionary<long, TempoEvent>();
            MaxNoteTick = 0;
            foreach (IList<MidiEvent> eventCollection in midiFile.Events)
            {
                foreach (var @event in eventCollection)
                {
                    if (@event.CommandCode == MidiCommandCode.MetaEvent)
                    {
                        if (@event is TimeSignatureEvent timeSig)
                        {
                            timeSigEvents.Add(timeSig);
                        }
                        if (@event is KeySignatureEvent keySig)
                        {
                            KeySignatureEvent = keySig;
                        }
                        if (@event is TempoEvent tempo)
                        {
                            timeToTempo[tempo.AbsoluteTime] = tempo;
                        }
                    }
                    if (@event is NoteEvent)
                    {
                        if (MidiEvent.IsNoteOn(@event))
                        {
                            if (@event.AbsoluteTime > MaxNoteTick)
                            {
                                MaxNoteTick = @event.AbsoluteTime;
                            }
                        }
                        else if (MidiEvent.IsNoteOff(@event) && (@event.AbsoluteTime > MaxNoteTick))
                        {
                            MaxNoteTick = @event.AbsoluteTime;
                        }
                    }
                }
            }

            //Parse collected data into useful values.
            timeSigEvents.Sort((TimeSignatureEvent a, TimeSignatureEvent b) =>
                a.AbsoluteTime.CompareTo(b.AbsoluteTime));
            // Guarantees a time signature at tick 0 for the measure loop; the default is 4/4, with
            // its denominator stored as a power of two as decoded below.
            if ((timeSigEvents.Count == 0) || (timeSigEvents[0].AbsoluteTime > 0))
            {
                timeSigEvents.Insert(0, new TimeSignatureEvent(0, 4, 2, 0, 0));
            }
            TimeSignature = timeSigEvents[0];
            if (KeySignatureEvent == null)
            {
                KeySignatureEvent = new KeySignatureEvent(0, 0, 0);
            }
            if (!timeToTempo.ContainsKey(0))
            {
                //Default value according to MIDI specification
                timeToTempo[0] = new TempoEvent(0, 0) { Tempo = 120.0 };
            }
            // Tempo is truncated to int, so 120.7 BPM becomes 120.
            TempoChanges = timeToTempo.Values
                .OrderBy((TempoEvent t) => t.AbsoluteTime)
                .Select((TempoEvent t) => new TempoData
                {
                    StartTick = t.AbsoluteTime,
                    Tempo = (int)t.Tempo
                }).ToArray();

            //Generate measures.
            int ticksPerBeat = midiFile.DeltaTicksPerQuarterNote;
            // Starting at 0 makes the inner loop consume the first time signature before the first
            // measure is built.
            long nextTimeSigEvent = 0;
            int measureIndex = 0;
            long current = 0;
            long ticksPerMeasure = 0;
            int beatsPerMeasure = 0;
            float measureLength = 0.0f;
            int timeSigEventIndex = 0;
            List<Measure> measures = new List<Measure>();
            // With <=, at least one measure exists, and a last note landing exactly on a boundary
            // adds a further measure starting there.
            while (current <= MaxNoteTick)
            {
                // Time signatures change only at measure starts: a change inside a measure applies
                // from the next boundary, and if several are passed at once the last wins.
                while (current >= nextTimeSigEvent)
                {
                    TimeSignatureEvent timeSigEvent = timeSigEvents[timeSigEventIndex++];

                    nextTimeSigEvent = timeSigEventIndex < timeSigEvents.Count ?
                        timeSigEvents[timeSigEventIndex].AbsoluteTime : long.MaxValue;

                    // For 6/8 (exponent 3) at 480 ticks per quarter: denominator 8, measureLength
                    // = 6 * 0.5 = 3 quarter notes, ticksPerMeasure = 1440.
                    int denominator = (int)Math.Pow(2, timeSigEvent.Denominator);
                    measureLength = timeSigEvent.Numerator * (4.0f / denominator);
                    ticksPerMeasure = (long)(ticksPerBeat * measureLength);
                    beatsPerMeasure = timeSigEvent.Numerator;
                }

                measures.Add(new Measure(measureIndex++, (int)current, (int)(current + ticksPerMeasure),
                    beatsPerMeasure, measureLength));

                current += ticksPerMeasure;
            }
            Measures = measures.ToArray();
            //Since division can create inaccuracies, we adjust tick count according to measures :
            TickCount = Measures[Measures.Length - 1].End;

            //Generate mappings :
            tickToMeasure = new int[TickCount];
            // Each measure fills its half-open range [Start, End).
            for (int i = 0; i < Measures.Length; i++)
            {
                int start = Measures[i].Start;
                int end = Measures[i].End;
                for (int j = start; j < end; j++)
                {
                    if (j < 0 || j >= TickCount)
                    {
                        continue;
                    }
                    tickToMeasure[j] = i;
                }
            }
            CalculateExtraTempoData();
        }

        /// <summary>
        /// Each segment runs to the next StartTick or to TickCount. At 480 ticks per beat, 1920
        /// ticks at 120 BPM take 2 s; at speed 0.5 the tempo becomes 60 and they take 4 s. The
        /// scaled tempo is truncated to int.
        /// </summary>
        public double CalculateDuration(float speed)
        {
            double seconds = 0;
            for (int i = 0; i < TempoChanges.Length; i++)
            {
                long endTick = i < TempoChanges.Length - 1 ? TempoChanges[i + 1].StartTick : TickCount;
                long deltaTick = endTick - TempoChanges[i].StartTick;
                seconds += CalculateSecondsPerTick((int)(TempoChanges[i].Tempo * speed), TicksPerBeat) * deltaTick;
            }
            return seconds;
        }

        /// <summary>
        /// Ticks outside the song use the first or last measure.
        /// </summary>
        public int GetBeats(int tick)
        {
            return GetMeasure(tick).Beats;
        }

        /// <summary>
        /// Normalize tick value to a [0, 1] range, taking tempo changes into account.
        /// This assumes that tempo changes occur at the same time as measures,
        /// or else consequences are unpredictable.
        /// </summary>
        public float GetNormalizedPositionFromTick(long tick)
        {
            if (tick < 0)
            {
                tick = 0;
            }
            if (tick > TickCount)
            {
                tick = TickCount;
            }
            if (TempoChanges.Length == 0)
            {
                //If there is no tempo data, return the value without regarding tempo.
                return Mathf.Clamp01((float)tick / TickCount);
            }

            //Find where we are.
            for (int i = 0; i < TempoChanges.Length; i++)
            {
                // Inclusive bounds: a boundary tick matches the earlier segment, which gives the
                // same value there.
                if (TempoChanges[i].StartTick <= tick && tick <= TempoChanges[i].EndTick)
                {
                    float t = (float)(tick - TempoChanges[i].StartTick) /
                        (TempoChanges[i].EndTick - TempoChanges[i].StartTick);
                    return TempoChanges[i].StartT + ((TempoChanges[i].EndT - TempoChanges[i].StartT) * t);
                }
            }

            //If we adjusted tick, we can end up not finding a match, in that case we use the last segment.
            TempoData segment = TempoChanges[TempoChanges.Length - 1];
            if (tick < segment.StartTick)
            {
                tick = segment.StartTick;
            }
            if (tick > segment.EndTick)
            {
                tick = segment.EndTick;
            }
            float t2 = (float)(tick - segment.StartTick) / (segment.EndTick - segment.StartTick);
            return segment.StartT + ((segment.EndT - segment.StartT) * t2);
        }

        /// <summary>
        /// 1-based measure number plus the fraction through it: with 1440-tick measures, tick 2160
        /// gives 1 + 1 + 0.5 = 2.5.
        /// </summary>
        public float GetPosition(int tick)
        {
            Measure measure = GetMeasure(tick);
            return measure.Index + 1 + measure.GetDisplacement(tick);
        }

        /// <summary>
        /// Inverse of GetNormalizedPositionFromTick, truncating the tick toward zero; with that
        /// method's example segments, t = 2/3 gives 2880.
        /// </summary>
        public long GetTickFromNormalizedPosition(float t)
        {
            //Clamp invalid input.
            t = Mathf.Clamp01(t);
            if (TempoChanges.Length == 0)
            {
                //If there is no tempo data, return the value without regarding tempo.
                return (long)(t * TickCount);
            }

            //Find where we are.
            for (int i = 0; i < TempoChanges.Length; i++)
            {
                if (TempoChanges[i].StartT <= t && t <= TempoChanges[i].EndT)
                {
                    //Found the right tempo segment.
                    float local = (t - TempoChanges[i].StartT) / (TempoChanges[i].EndT - TempoChanges[i].StartT);
                    return TempoChanges[i].StartTick + (long)((TempoChanges[i].EndTick - TempoChanges[i].StartTick) * local);
                }
            }

            //The given t is corrupted, return last segment.
            TempoData segment = TempoChanges[TempoChanges.Length - 1];
            t = Mathf.Clamp(t, segment.StartT, segment.EndT);
            float t2 = (t - segment.StartT) / (segment.EndT - segment.StartT);
            return segment.StartTick + (long)((segment.EndTick - segment.StartTick) * t2);
        }

        /// <summary>
        /// Return the duration of one tick in seconds for the given tempo.
        /// </summary>
        private static double CalculateSecondsPerTick(int beatsPerMinute, int ticksPerBeat)
        {
            //Using tempo data to get beats per second.
            double bps = beatsPerMinute / 60.0;
            // At 120 BPM and 480 ticks per beat: 960 ticks per second, about 0.00104 s per tick; a
            // tempo of 0 yields infinity.
            double ticksPerSecond = ticksPerBeat * bps;
            double secondsPerTick = 1.0 / ticksPerSecond;
            return secondsPerTick;
        }

        /// <summary>
        /// Two passes: the first accumulates StartTime and EndTime in seconds, and the second
        /// divides them by the total, which is known only once the first pass ends.
        /// </summary>
        private void CalculateExtraTempoData()
        {
            //Get number of seconds in the song :
            double seconds = 0;

            //Fill in the rest of TempoData properties.
            for (int i = 0; i < TempoChanges.Length; i++)
            {
                // TempoData is a class, so these assignments update the array element in place.
                TempoData current = TempoChanges[i];
                current.EndTick = i < TempoChanges.Length - 1 ? TempoChanges[i + 1].StartTick : TickCount;
                long delta = current.EndTick - current.StartTick;

                //Beats calculated using beats per minute, and time between ticks is retrieved from it :
                current.StartTime = seconds;
                seconds += CalculateSecondsPerTick(current.Tempo, TicksPerBeat) * delta;
                current.EndTime = seconds;
            }
            foreach (TempoData tempoChange in TempoChanges)
            {
                tempoChange.StartT = (float)(tempoChange.StartTime / seconds);
                tempoChange.EndT = (float)(tempoChange.EndTime / seconds);
            }
        }

        /// <summary>
        /// Negative ticks give the first measure, and ticks at or past TickCount give the last.
        /// </summary>
        private Measure GetMeasure(int tick)
        {
            if (tick < 0)
            {
                return Measures[0];
            }

            if (tick >= tickToMeasure.Length)
            {
                return Measures[Measures.Length - 1];
            }

            return Measures[tickToMeasure[tick]];
        }
        /// <summary>
        /// One bar with End exclusive; Beats is the time signature numerator and QuarterNotes the
        /// bar length in quarter notes, 3 for 6/8.
        /// </summary>
        public struct Measure
        {
            public readonly int Index;
            public readonly int Start;
            public readonly int End;
            public readonly int Beats;
            public readonly float QuarterNotes;

            public Measure(int index, int start, int end, int beats, float quarters)
            {
                Index = index;
                Start = start;
                End = end;
                Beats = beats;
                QuarterNotes = quarters;
            }
            public override string ToString()
            {
                return "Measure: " + Index + " " + Start + " " + End + " " + Beats;
            }
            /// <summary>
            /// 0 at Start; ticks outside the bar give values below 0 or from 1 up.
            /// </summary>
            public float GetDisplacement(int tick)
            {
                return (tick - Start) / (float)(End - Start);
            }
        }

        /// <summary>
        /// Segment of constant Tempo in BPM from StartTick to EndTick; StartTime and EndTime are
        /// seconds from song start, and StartT and EndT hold the same times as fractions of the
        /// total.
        /// </summary>
        public class TempoData
        {
            public float EndT;
            public long EndTick;
            public double EndTime;
            public float StartT;
            public long StartTick;
            public double StartTime;
            public int Tempo;
            public override string ToString()
            {
                return string.Format("TEMPO DATA -> StartTick: {0}, EndTick: {1}, Tempo: {2}, StartTime: {3}, EndTime: {4}, StartT: {5}, EndT: {6}", new object[]
                {
                    StartTick,
                    EndTick,
                    Tempo,
                    StartTime,
                    EndTime,
                    StartT,
                    EndT
                });
            }
        }
    }
}
