/*
 * Builds MIDI songs in memory with NAudio, parses them into Song, and drives them through
 * SongPlayer, the DalnodexPlayer component, offline rendering, the mixer and the microphone,
 * checking timing, measures, loops and output levels. Midi and Export produce the MIDI bytes, and
 * Tone makes a 440 Hz sine. Bundles and Zip write instrument archives that each hold one SFZ text
 * and its sample. ToneLoader builds the same instrument in memory and answers at once, so
 * LoadedPlayer can assert the load has finished. Each test instance owns a temporary folder, which
 * Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Component_Ongaku;
using Component_SongPlayer;
using NAudio.Midi;
using NAudio.Wave;
using UnityEngine;
using Xunit;

namespace briraTix.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. These tests need that because they
    /// set process-wide state, such as AudioSettings.outputSampleRate and environment variables,
    /// and they step the shared PlayerLoop.
    /// </summary>
    [Collection("PlayerLoop")]
    public class AudioTests : IDisposable
    {
        /// <summary>
        /// Frames per second for every player, tone and length check; for example Rate / 10 is 4800
        /// frames, a tenth of a second.
        /// </summary>
        private const int Rate = 48000;
        private readonly string dir = Directory.CreateTempSubdirectory("audio-tests").FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes one track at 480 ticks per quarter, with one quarter note per entry of notes,
        /// back to back on channel 1 at velocity 100. For notes 60, 64 and 67 the notes start at
        /// ticks 0, 480 and 960, and the track ends at 1440. Only when timeSignature is set does a
        /// 3/4 signature (denominator exponent 2, a quarter) sit at tick 0.
        /// </summary>
        internal static byte[] Midi(bool timeSignature, params int[] notes)
        {
            var events = new MidiEventCollection(1, 480);
            if (timeSignature)
            {
                events.AddEvent(new TimeSignatureEvent(0, 3, 2, 24, 8), 0);
            }

            for (var i = 0; i < notes.Length; i++)
            {
                events.AddEvent(new NoteOnEvent(i * 480, 1, notes[i], 100, 480), 0);
                events.AddEvent(new NoteEvent(i * 480 + 480, 1, MidiCommandCode.NoteOff, notes[i], 0), 0);
            }

            events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, notes.Length * 480), 0);
            return Export(events);
        }

        private static byte[] Export(MidiEventCollection events)
        {
            events.PrepareForExport();
            var stream = new MemoryStream();
            MidiFile.Export(stream, events);
            return stream.ToArray();
        }

        /// <summary>
        /// Returns frames × channels interleaved samples of a 440 Hz sine at half amplitude. i /
        /// channels is integer division, so every channel of a frame gets the same value: with 2
        /// channels, indices 0 and 1 are frame 0 and indices 2 and 3 are frame 1.
        /// </summary>
        private static float[] Tone(int frames, int channels)
        {
            return Enumerable.Range(0, frames * channels)
                .Select(i => (float)Math.Sin(2 * Math.PI * 440 * (i / channels) / Rate) * 0.5f).ToArray();
        }

        /// <summary>
        /// One group with a 0.05 s amplitude release and continuous looping, and one region centred
        /// on a4. The sample path uses a backslash; the SFZ test below shows such paths come back
        /// with forward slashes, matching the piano/samples/tone.wav entry that Bundles writes.
        /// </summary>
        private const string Sfz = "<group> ampeg_release=0.05 loop_mode=loop_continuous\n<region> sample=samples\\tone.wav pitch_keycenter=a4\n";

        /// <summary>
        /// Instrument bundles as the loader finds them: one archive a program holding the SFZ text and its sample.
        /// </summary>
        internal static string Bundles(string folder, params string[] names)
        {
            Directory.CreateDirectory(folder);
            var wave = new MemoryStream();
            new AudioData(Tone(Rate / 10, 1), 1, Rate).ToWave(wave);
            foreach (var name in names)
            {
                // Each name becomes "<name>.bundle", for example "0-0 Piano.bundle", and the
                // leading bank-program part is what BankProgramIndex.Parse reads. Every archive
                // holds the same piano text and sample.
                Zip(Path.Combine(folder, name + ".bundle"), ("piano/piano.txt", Encoding.UTF8.GetBytes(Sfz)), ("piano/samples/tone.wav", wave.ToArray()));
            }

            return folder;
        }

        internal static string Zip(string path, params (string name, byte[] data)[] entries)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var (name, data) in entries)
                {
                    // Each entry stream is disposed before the next entry is created. The archive
                    // is completed when the outer using disposes it, so the file is whole once Zip
                    // returns.
                    using (var stream = zip.CreateEntry(name).Open())
                    {
                        stream.Write(data);
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Serves every bank and program with one instrument built from the SFZ text and a 0.1 s
        /// stereo tone. It calls back before Load returns, so a player can load without any files.
        /// </summary>
        private class ToneLoader : InstrumentLoader
        {
            public bool CanLoad(BankProgramIndex index) => true;

            public void Load(BankProgramIndex index, Action<Instrument> callback)
            {
                var instrument = new Instrument();
                instrument.Initialize(load => load(new MemoryStream(Encoding.UTF8.GetBytes(Sfz))),
                    (sample, done) => done(Tone(Rate / 10, 2), 2, Rate));
                callback(instrument);
            }

            public void Refresh()
            {
            }
        }

        private static SongPlayer LoadedPlayer(Song song)
        {
            var player = new SongPlayer(Rate, 2, 16, new InstrumentLoader[] { new ToneLoader() });
            var loaded = false;
            player.LoadSong(song, ok => loaded = ok);
            // ToneLoader answers synchronously, so the callback has already run when LoadSong
            // returns; if the load failed, loaded stays false and the test stops here.
            Assert.True(loaded);
            return player;
        }

        /// <summary>
        /// Enumerable.Max throws on an empty sequence, so every caller passes a non-empty buffer.
        /// </summary>
        private static float Peak(float[] data) => data.Max(Math.Abs);

        [Fact]
        public void SongPlaysThroughSynthUntilItsEnd()
        {
            var song = Song.FromData(Midi(false, 60, 64, 67));
            var player = LoadedPlayer(song);
            var ended = 0;
            player.PlaybackEnded += () => ended++;
            player.Play();
            var buffer = new float[2048];
            var frames = 0;
            var peak = 0f;
            // 2048 floats are 1024 stereo frames. The 10 s cap ends the loop even if PlaybackEnded
            // never fires, so a failure shows as an assertion rather than a hang.
            while (ended == 0 && frames < Rate * 10)
            {
                Array.Clear(buffer);
                player.Process(buffer);
                peak = Math.Max(peak, Peak(buffer));
                frames += buffer.Length / 2;
            }

            Assert.Equal(1, ended);
            Assert.InRange(peak, 0.05f, 1f);
            // Time is counted in whole buffers, so the end can be overshot by up to one buffer of
            // about 21 ms; the window from 2.0 to 2.05 s allows for that.
            Assert.InRange(frames / (double)Rate, 2.0, 2.05);
            Assert.False(player.IsPlaying);
        }

        [Fact]
        public void SongWithoutTimeSignatureCountsFourFourMeasures()
        {
            var plain = Song.FromData(Midi(false, 60, 62, 64, 65, 67));
            var waltz = Song.FromData(Midi(true, 60, 62, 64, 65, 67));

            // Five quarters make 2400 ticks. With no time signature the song is counted in 4/4
            // measures of 4 × 480 = 1920 ticks, so measures start at 0 and 1920.
            Assert.Equal(new[] { 0, 1920 }, plain.Timing.Measures.Select(m => m.Start));
            Assert.Equal(4, plain.Timing.GetBeats(0));
            Assert.Equal(3, waltz.Timing.GetBeats(0));
            // A 3/4 measure is 1440 ticks, and the tick count is expected to run to the end of the
            // last measure: 2400 ticks of notes round up to 2 × 1440 = 2880.
            Assert.Equal(1440 * 2, waltz.TickCount);

            // The same 4/4 in two tracks, then 3/4 from the second measure on.
            var events = new MidiEventCollection(1, 480);
            for (var track = 0; track < 2; track++)
            {
                events.AddEvent(new TimeSignatureEvent(0, 4, 2, 24, 8), track);
            }
            events.AddEvent(new TimeSignatureEvent(1920, 3, 2, 24, 8), 0);
            events.AddEvent(new NoteOnEvent(3360, 1, 60, 100, 480), 1);
            events.AddEvent(new NoteEvent(3840, 1, MidiCommandCode.NoteOff, 60, 0), 1);
            // The duplicate 4/4 at tick 0 must give a single measure there. 4/4 runs from 0 to
            // 1920, then 3/4 measures of 1440 ticks follow, so the third measure starts at 1920 +
            // 1440 = 3360, where the only note begins.
            Assert.Equal(new[] { 0, 1920, 3360 }, Song.FromData(Export(events)).Timing.Measures.Select(m => m.Start));
        }

        [Fact]
        public void LoopingJumpsBackAndStopReturnsToLoopStart()
        {
            var player = LoadedPlayer(Song.FromData(Midi(false, 60, 62, 64, 65)));
            var looped = 0;
            player.PlaybackLooped += () => looped++;
            // Loops the second quarter, ticks 480 to 960; seeking to 480 first makes playback
            // start inside the loop.
            player.BeginLooping(480, 960);
            player.Seek(480);
            player.Play();
            var buffer = new float[2048];
            // 60 passes of 1024 frames are about 1.28 s of audio, and the tick must stay within
            // 480 to 959 the whole time, so the loop end is exclusive.
            for (var i = 0; i < 60; i++)
            {
                player.Process(buffer);
                Assert.InRange(player.CurrentTick, 480, 959);
            }

            Assert.True(looped >= 2);
            // While looping is still on, Stop is expected to return to the loop start rather than
            // to tick 0.
            player.Stop();
            Assert.Equal(480, player.CurrentTick);
            player.StopLooping();
            Assert.False(player.IsLooping);
        }

        [Fact]
        public void SfzRegionsInheritOpcodesAndDropFailedSamples()
        {
            // Control supplies a path prefix ending in a backslash. Global supplies a volume
            // followed by a // comment. The group sets a c4 to b4 range and one-shot looping. The
            // first sample name contains a space, and the second sample will be answered as
            // failed.
            const string text = "<control> default_path=kit\\\n<global> volume=-6 // level\n" +
                                "<group> lokey=c4 hikey=b4 loop_mode=one_shot\n" +
                                "<region> sample=low tone.wav pitch_keycenter=a4 tune=50\n" +
                                "<region> sample=missing.wav key=72 hivel=64\n";
            var callbacks = new Dictionary<string, Action<float[], int, int>>();
            var instrument = new Instrument();
            instrument.Initialize(load => load(new MemoryStream(Encoding.UTF8.GetBytes(text))),
                (sample, done) => callbacks[sample] = done);

            // default_path is prepended with its backslash turned into a slash, and a sample name
            // with a space is kept whole.
            Assert.Equal(new[] { "kit/low tone.wav", "kit/missing.wav" }, callbacks.Keys);
            Assert.False(instrument.Initialized);
            callbacks["kit/low tone.wav"](new float[] { 0f, 0.5f, -0.5f, 1f }, 2, 22050);
            Assert.False(instrument.Initialized);
            // Initialized waits for every requested sample, including a failed one; null data
            // marks the failure, and that region is dropped.
            callbacks["kit/missing.wav"](null, 0, 0);
            Assert.True(instrument.Initialized);

            var region = Assert.Single(instrument.Regions);
            // The inherited range is inclusive at both ends, c4 = 60 to b4 = 71, so key 72 is
            // outside it.
            Assert.True(region.Matches(60, 100) && region.Matches(71, 1) && !region.Matches(72, 100));
            Assert.Equal(69, region.NoteCenter);
            Assert.Equal(0.5f, region.Tune);
            Assert.Equal(-6f, region.Volume);
            Assert.Equal(Instrument.LoopMode.OneShot, region.Loop);
            // Interleaved [0, 0.5, -0.5, 1] splits into left [0, -0.5] and right [0.5, 1], scaled
            // by 32767 and truncated, so 0.5 gives 16383. Each channel also gets a third value
            // equal to its first frame, while End stays 1, the index of the last real frame.
            Assert.Equal(new short[] { 0, -16383, 0 }, region.LeftData);
            Assert.Equal(new short[] { 16383, 32767, 16383 }, region.RightData);
            Assert.Equal(1, region.End);
            Assert.Equal(22050, region.SampleRate);
        }

        [Fact]
        public void InstrumentFileNamesGiveBankAndProgram()
        {
            var guitar = BankProgramIndex.Parse("0-25 Steel Guitar.bundle");
            Assert.Equal(new BankProgramIndex(false, 0, 25), guitar);
            Assert.Equal("Guitar", guitar.GetCategoryName());
            // A leading d sets the first field to true, as the "d0-0 Drums" bundle uses. A name
            // without the pattern gives -1 for both bank and program.
            Assert.Equal(new BankProgramIndex(true, 127, 127), BankProgramIndex.Parse("d127-127 Metronome"));
            Assert.Equal(new BankProgramIndex(false, -1, -1), BankProgramIndex.Parse("readme.txt"));
        }

        [Fact]
        public void DalnodexPlayerPlaysSeeksLoopsAndStopsThroughThePlayerLoop()
        {
            AudioSettings.outputSampleRate = Rate;
            var gameObject = new GameObject("player");
            var player = gameObject.AddComponent<DalnodexPlayer>();
            player.Initialize(new LocalAssetBundleLoader(player, Bundles(Path.Combine(dir, "Instruments"), "0-0 Piano", "d0-0 Drums", "d127-127 Metronome")));
            var song = Song.FromData(Midi(false, 60, 62, 64, 65, 67));
            Assert.Empty(player.CheckForMissingInstruments(song));
            bool? loaded = null;
            player.LoadSong(song, ok => loaded = ok);
            // Loading is stepped by the player loop; RunUntil keeps running frames until the
            // callback has set loaded.
            Assert.True(PlayerLoop.RunUntil(() => loaded != null) && loaded.Value);
            var processed = 0;
            var ended = 0;
            var looped = 0;
            player.Processed += () => processed++;
            player.PlaybackEnded += () => ended++;
            player.PlaybackLooped += () => looped++;
            player.Play();
            PlayerLoop.Run(0.1f);
            Assert.True(processed > 0 && player.IsPlaying && player.CurrentTick > 0);
            // Both peak indexes must be above zero while the song plays with the metronome on.
            Assert.True(player.GetPeak(1) > 0f && player.GetPeak(17) > 0f);

            player.Seek(1920);
            Assert.Equal(2f, player.CurrentPosition);
            player.StartLooping(1920, 2400);
            Assert.True(PlayerLoop.RunUntil(() => looped > 0));
            player.StopLooping();
            // Once the metronome is off, the peak read at index 17 must stay at zero on every
            // remaining frame. Time.time < 60 bounds the loop.
            player.Metronome = false;
            PlayerLoop.Run(0.1f);
            while (ended == 0 && Time.time < 60f)
            {
                PlayerLoop.Frame();
                Assert.Equal(0f, player.GetPeak(17));
            }

            Assert.Equal(1, ended);
            Assert.False(player.IsPlaying);
            player.Stop();
            Assert.Equal(0, player.CurrentTick);
            UnityEngine.Object.Destroy(gameObject);
        }

        [Fact]
        public void RendererWritesTheSongLengthAsWave()
        {
            var song = Song.FromData(Midi(false, 60, 64, 67));
            var player = LoadedPlayer(song);
            AudioData result = null;
            var progress = new List<float>();
            var done = new ManualResetEventSlim();
            // The result arrives through a callback, and the event lets the test wait up to 30 s
            // for it, whichever thread the callback runs on.
            DalnodexRenderer.Render(Rate, player.Synth, song, 2f, data =>
            {
                result = data;
                done.Set();
            }, progress.Add);

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(Rate, result.Length);
            Assert.Equal(1f, progress.Last());
            var wave = new MemoryStream();
            result.ToWave(wave);
            // Rewound so that WaveFileReader starts at the header ToWave just wrote; Rate * 2
            // below covers every stereo sample.
            wave.Position = 0;
            using (var reader = new WaveFileReader(wave))
            {
                Assert.Equal(Rate, reader.WaveFormat.SampleRate);
                Assert.Equal(2, reader.WaveFormat.Channels);
                Assert.Equal(Rate, reader.SampleCount);
                var samples = new float[Rate * 2];
                reader.ToSampleProvider().Read(samples);
                Assert.True(Peak(samples) > 0.05f);
            }
        }

        [Fact]
        public void MixerAddsLayersThroughReverbAndEqualizer()
        {
            var tone = Enumerable.Range(0, Rate / 10).Select(i => (float)Math.Sin(i * 0.1) * 0.5f).ToList();
            var mixer = new AudioMixer(Rate);
            mixer.Add(new AudioData(new float[Rate], 1, Rate));
            mixer.Add(new AudioData(tone, 1, Rate));
            var reverb = ScriptableObject.CreateInstance<FastReverbEffect>();
            reverb.parameters.P_CUTLO = 1000f;
            mixer.Layers[1].Effects.Add(reverb);
            var equalizer = ScriptableObject.CreateInstance<FastEqualizerEffect>();
            equalizer.parameters.masterGain = -6f;
            mixer.Layers[1].Effects.Add(equalizer);
            var finished = 0;
            mixer.Finished += () => finished++;
            mixer.Play();

            var start = new float[Rate / 20 * 2];
            mixer.Process(start, true);
            // Rate / 20 * 2 floats are 2400 stereo frames, 0.05 s. The raw tone peaks at 0.5, so
            // the window from 0.05 to 0.4 requires audible output that the effects have lowered.
            Assert.InRange(Peak(start), 0.05f, 0.4f);
            var tail = new float[Rate / 10 * 2];
            mixer.Process(tail, true);
            // The tone lasts 4800 frames: 2400 were played above and the first 2400 of this pass
            // finish it. Output above 0.001 in the remaining half therefore comes from the reverb
            // tail.
            Assert.True(Peak(tail.Skip(Rate / 20 * 2).ToArray()) > 0.001f);
            while (mixer.IsPlaying)
            {
                mixer.Process(new float[2048], false);
            }

            Assert.Equal(1, finished);
        }

        [Fact]
        public void MicrophoneRecordsFromTheStandIn()
        {
            AudioSettings.outputSampleRate = Rate;
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", "Test microphone");
            Assert.Null(DalnodexMicrophone.EndRecording());
            Assert.True(DalnodexMicrophone.BeginRecording(2f));
            Assert.False(DalnodexMicrophone.BeginRecording(2f));
            PlayerLoop.Run(0.5f);
            DalnodexMicrophone.GetCurrentAbs(out var position);
            Assert.True(position > 0);
            var recording = DalnodexMicrophone.EndRecording();
            Assert.False(DalnodexMicrophone.IsRecording());
            Assert.Equal(Rate, recording.SampleRate);
            Assert.InRange(recording.Length, Rate / 2 - 100, Rate / 2 + 100);
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
        }

        [Fact]
        public void MicrophoneKeepsATakeThatStoppedAtItsLength()
        {
            AudioSettings.outputSampleRate = Rate;
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", "Test microphone");
            Assert.True(DalnodexMicrophone.BeginRecording(1f));
            // Running 1.5 s against a 1 s take: the take stops at its length, and EndRecording
            // still returns it with exactly Rate frames.
            PlayerLoop.Run(1.5f);
            Assert.Equal(Rate, DalnodexMicrophone.EndRecording().Length);
            Environment.SetEnvironmentVariable("UNITY_MICROPHONE", null);
        }

        [Fact]
        public void MutingATrackReleasesItsSoundingNotes()
        {
            var synth = LoadedPlayer(Song.FromData(Midi(false, 60))).Synth;
            synth.NoteOn(1, 60, 100);
            synth.SetTrackMute(1, true);
            // The note-off arrives while the track is muted.
            synth.NoteOff(1, 60);
            synth.SetTrackMute(1, false);
            // Rate / 5 floats are 4800 stereo frames, 0.1 s, which is longer than the 0.05 s
            // release in the SFZ group.
            var buffer = new float[Rate / 5];
            synth.AudioEngine.Process(buffer);
            Array.Clear(buffer);
            // The first pass plays out any release. This one must be silent, so no note is left
            // sounding after unmuting.
            synth.AudioEngine.Process(buffer);
            Assert.Equal(0f, Peak(buffer));
        }
    }
}
