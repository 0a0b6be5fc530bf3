/*
 * Loads an SFZ instrument in two stages. Initialize has the caller feed the text to Parse, which
 * builds a Region for each region header that names a sample. It then requests each distinct
 * sample file and fills or drops regions as the answers arrive. A countdown shared by those
 * callbacks sets Initialized, and each Region keeps its opcodes so SetData can read the
 * sample-bound ones later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Component_SongPlayer
{
    /// <summary>
    /// A sampled instrument read from SFZ text: regions inherit the opcodes of their &lt;global&gt; and &lt;group&gt;,
    /// sample paths are relative to the text and prefixed by &lt;control&gt; default_path.
    /// </summary>
    public class Instrument
    {
        public enum LoopMode
        {
            NoLoop,
            OneShot,
            Continuous,
            Sustain
        }

        /// <summary>
        /// Group 1 captures a header name such as region, and group 2 captures an opcode name
        /// before =; values are never matched but taken as the text between matches.
        /// </summary>
        private static readonly Regex Token = new Regex(@"<(\w+)>|(\w+)=");

        public readonly List<Region> Regions = new List<Region>();

        /// <summary>
        /// Counts the outstanding sample answers, plus one held by Initialize until every request
        /// is issued.
        /// </summary>
        private int pendingSamples;

        public bool Initialized { get; private set; }

        /// <summary>
        /// loadSfz hands over a reader of the SFZ text; loadSample is called once per sample file and answers with
        /// interleaved data, channel count and rate (null data for a sample that failed, whose regions are dropped).
        /// Initialized turns true once every sample has answered.
        /// </summary>
        public void Initialize(Action<Action<Stream>> loadSfz, Action<string, Action<float[], int, int>> loadSample)
        {
            // loadSfz must call Parse before returning, because Regions is grouped straight after.
            loadSfz(Parse);
            // One request per distinct sample path; ToList fixes the groups, so later removals
            // from Regions do not change what a group enumerates.
            var regionsBySample = Regions.GroupBy(region => region.Sample).ToList();
            // The extra one stops Initialized turning true while requests are still being issued,
            // even if answers come back synchronously: three paths give 4, three answers leave 1,
            // and the final SampleDone reaches 0; with no regions the count is 1 and is reached at
            // once.
            pendingSamples = regionsBySample.Count + 1;
            foreach (var regions in regionsBySample)
            {
                loadSample(regions.Key, (data, channels, sampleRate) =>
                {
                    foreach (var region in regions)
                    {
                        // The length check guarantees at least one whole frame, so SetData's End =
                        // frames - 1 is never negative.
                        if (data == null || channels <= 0 || sampleRate <= 0 || data.Length < channels)
                        {
                            Regions.Remove(region);
                        }
                        else
                        {
                            region.SetData(data, channels, sampleRate);
                        }
                    }

                    SampleDone();
                });
            }

            SampleDone();
        }

        private void SampleDone()
        {
            if (--pendingSamples == 0)
            {
                Initialized = true;
            }
        }

        private void Parse(Stream stream)
        {
            string text;
            using (var reader = new StreamReader(stream))
            {
                text = Regex.Replace(reader.ReadToEnd(), "//.*", "");
            }

            var control = new Dictionary<string, string>();
            var global = new Dictionary<string, string>();
            var group = new Dictionary<string, string>();
            var current = global;
            var regionOpcodes = new List<Dictionary<string, string>>();
            var matches = Token.Matches(text);
            for (var i = 0; i < matches.Count; i++)
            {
                var match = matches[i];
                if (match.Groups[1].Success)
                {
                    switch (match.Groups[1].Value)
                    {
                        case "control":
                            current = control;
                            break;
                        case "global":
                            // A new global section starts fresh and also clears the group, so
                            // earlier group opcodes stop applying.
                            current = global = new Dictionary<string, string>();
                            group = new Dictionary<string, string>();
                            break;
                        case "group":
                            current = group = new Dictionary<string, string>();
                            break;
                        case "region":
                            // The region copies global, overlays group, then takes its own
                            // opcodes, so region opcodes beat group ones and group ones beat
                            // global ones.
                            current = new Dictionary<string, string>(global);
                            foreach (var pair in group)
                            {
                                current[pair.Key] = pair.Value;
                            }

                            regionOpcodes.Add(current);
                            break;
                        default:
                            // Other headers get a throwaway dictionary, so their opcodes reach no
                            // region.
                            current = new Dictionary<string, string>();
                            break;
                    }

                    continue;
                }

                var valueStart = match.Index + match.Length;
                // A value runs to the next match or to the end of the text, so it may hold spaces:
                // sample=piano C4.wav lokey=60 yields piano C4.wav.
                var valueEnd = i + 1 < matches.Count ? matches[i + 1].Index : text.Length;
                current[match.Groups[2].Value] = text.Substring(valueStart, valueEnd - valueStart).Trim();
            }

            control.TryGetValue("default_path", out var defaultPath);
            foreach (var opcodes in regionOpcodes)
            {
                if (opcodes.TryGetValue("sample", out var sample))
                {
                    // Regions without a sample opcode are skipped; default_path=samples\ with
                    // sample=a.wav gives samples/a.wav.
                    Regions.Add(new Region(opcodes, ((defaultPath ?? "") + sample).Replace('\\', '/')));
                }
            }
        }

        /// <summary>
        /// One playable zone: key and velocity bounds, tuning, level and envelope from the opcodes,
        /// plus sample data and clamped play and loop points once SetData runs.
        /// </summary>
        public class Region
        {
            public readonly string Sample;
            public readonly int LoKey, HiKey, LoVel, HiVel;
            public readonly int NoteCenter;
            public readonly float NoteTrack;
            public readonly int Transpose;
            public readonly float Tune;
            public readonly float Volume;
            public readonly float Pan;
            public readonly float Attack, Decay, Sustain, Release;
            public readonly int Count;
            public LoopMode Loop;
            /// <summary>
            /// Frame indices into the data arrays; LoopEnd is exclusive, one past the loop's last
            /// frame.
            /// </summary>
            public int Start, End, LoopStart, LoopEnd;
            public int SampleRate;
            public short[] LeftData, RightData;

            private readonly Dictionary<string, string> opcodes;

            internal Region(Dictionary<string, string> opcodes, string sample)
            {
                this.opcodes = opcodes;
                Sample = sample;
                // key seeds lokey, hikey and pitch_keycenter: key=64 gives 64 for each unless it
                // is set, and no key gives 0 to 127 centred on 60.
                var key = Note("key", -1);
                LoKey = Note("lokey", key < 0 ? 0 : key);
                HiKey = Note("hikey", key < 0 ? 127 : key);
                LoVel = (int)Number("lovel", 1);
                HiVel = (int)Number("hivel", 127);
                NoteCenter = Note("pitch_keycenter", key < 0 ? 60 : key);
                // Percentages become fractions, so pitch_keytrack=100 gives 1 and tune=50 gives
                // 0.5.
                NoteTrack = Number("pitch_keytrack", 100) / 100f;
                Transpose = (int)Number("transpose", 0);
                Tune = Number("tune", 0) / 100f;
                Volume = Number("volume", 0);
                // pan=-150 gives -1 after scaling and clamping.
                Pan = Math.Clamp(Number("pan", 0) / 100f, -1f, 1f);
                Attack = Number("ampeg_attack", 0);
                Decay = Number("ampeg_decay", 0);
                Sustain = Math.Clamp(Number("ampeg_sustain", 100) / 100f, 0f, 1f);
                Release = Number("ampeg_release", 0);
                Count = (int)Number("loop_count", 0);
                opcodes.TryGetValue("loop_mode", out var loopMode);
                // An absent or unrecognised loop_mode falls back to NoLoop.
                Loop = loopMode == "one_shot" ? LoopMode.OneShot :
                    loopMode == "loop_continuous" ? LoopMode.Continuous :
                    loopMode == "loop_sustain" ? LoopMode.Sustain : LoopMode.NoLoop;
            }

            public bool Matches(int note, int velocity)
            {
                return note >= LoKey && note <= HiKey && velocity >= LoVel && velocity <= HiVel;
            }

            /// <summary>
            /// Splits the interleaved data into 16-bit left and right (mono: one array for both) with one guard frame
            /// that repeats the loop start, as the voice reads one frame past its position. Start, end and loop points
            /// are kept inside the sample (loop_end is the loop's last frame); a loop without width plays without looping.
            /// </summary>
            internal void SetData(float[] data, int channels, int sampleRate)
            {
                // Integer division drops a partial frame, so 7 values in 2 channels make 3 frames;
                // channels past the second are not read.
                var frames = data.Length / channels;
                LeftData = new short[frames + 1];
                // In mono both fields are one array, so the two guard writes below store the same
                // value.
                RightData = channels > 1 ? new short[frames + 1] : LeftData;
                for (var i = 0; i < frames; i++)
                {
                    LeftData[i] = ToShort(data[i * channels]);
                    if (channels > 1)
                    {
                        RightData[i] = ToShort(data[i * channels + 1]);
                    }
                }

                SampleRate = sampleRate;
                // End comes first because every other point is clamped against it; 1000 frames and
                // no opcodes give End 999, Start and LoopStart 0, and LoopEnd 1000.
                End = Math.Clamp((int)Number("end", frames - 1), 0, frames - 1);
                Start = Math.Clamp((int)Number("offset", 0), 0, End);
                LoopStart = Math.Clamp((int)Number("loop_start", 0), 0, End);
                // loop_end names the loop's last frame, so adding one makes LoopEnd exclusive.
                LoopEnd = Math.Clamp((int)Number("loop_end", End) + 1, 0, End + 1);
                // loop_start=200 with loop_end=199 gives LoopEnd 200 and no width; the loop points
                // then span the whole sample and any mode but OneShot becomes NoLoop.
                if (LoopEnd <= LoopStart)
                {
                    Loop = Loop == LoopMode.OneShot ? LoopMode.OneShot : LoopMode.NoLoop;
                    LoopStart = 0;
                    LoopEnd = End + 1;
                }

                // Runs after the reset above, so the guard copies the final LoopStart.
                LeftData[frames] = LeftData[LoopStart];
                RightData[frames] = RightData[LoopStart];
            }

            private static short ToShort(float value)
            {
                // Out-of-range input is clamped first; 0.5 scales to 16383.5 and the cast
                // truncates it to 16383, while -1 and -2 both give -32767.
                return (short)(Math.Clamp(value, -1f, 1f) * short.MaxValue);
            }

            private float Number(string name, float defaultValue)
            {
                // The invariant culture keeps 0.5 parsing the same in every locale; a missing or
                // unparsable value gives the default.
                return opcodes.TryGetValue(name, out var value) &&
                       float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result)
                    ? result
                    : defaultValue;
            }

            /// <summary>
            /// A key is a MIDI number or a note name such as c4 (60), c#4 or eb4.
            /// </summary>
            private int Note(string name, int defaultValue)
            {
                if (!opcodes.TryGetValue(name, out var value) || value.Length == 0)
                {
                    return defaultValue;
                }

                if (int.TryParse(value, out var number))
                {
                    return number;
                }

                // Each letter's index in the string is its semitone: c 0, d 2, e 4, f 5, g 7, a 9,
                // b 11; any other letter gives -1 and so the default.
                var pitch = "c d ef g a b".IndexOf(char.ToLowerInvariant(value[0]));
                // A # or b in second place is an accidental, so bb3 is (3 + 1) * 12 + 11 - 1 = 58.
                var octaveStart = value.Length > 1 && (value[1] == '#' || value[1] == 'b') ? 2 : 1;
                var accidental = octaveStart == 2 ? (value[1] == '#' ? 1 : -1) : 0;
                // c#4 gives 61 and eb4 gives 63; an unparsable octave gives the default.
                return pitch >= 0 && int.TryParse(value.Substring(octaveStart), out var octave)
                    ? (octave + 1) * 12 + pitch + accidental
                    : defaultValue;
            }
        }
    }
}
