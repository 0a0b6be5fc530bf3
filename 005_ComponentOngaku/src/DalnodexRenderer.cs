/*
 * Renders a song or a mixer offline into a new stereo 16-bit AudioData. Each path builds its own
 * engine or mixer copy, so the live player is not advanced. It allocates the whole output up front
 * from the computed duration, then fills it on a new thread in 2048-short chunks through
 * ProcessPcm. progress and callback run on that worker thread, not on the caller's.
 */
using System;
using System.Threading;
using Component_SongPlayer;
using UnityEngine;
using AudioEngine = Component_SongPlayer.AudioEngine;

namespace Component_Ongaku {
    public static class DalnodexRenderer {
        private const int BufferSize = 2048;

        public static void Render(this DalnodexPlayer player,
                                  int               sampleRate,
                                  Action<AudioData> callback,
                                  Action<float>     progress = null) {
            Render(sampleRate, player.Synth, player.Song, player.Speed, callback, progress);
        }

        public static void Render(this AudioDataPlayer player,
                                  Action<AudioData>    callback,
                                  Action<float>        progress = null) {
            Render(player.Mixer, callback, progress);
        }

        public static void Render(int               sampleRate,
                                  Synth             synth,
                                  Song              song,
                                  float             speed,
                                  Action<AudioData> callback,
                                  Action<float>     progress = null) {
            // A separate engine and a Synth built from the player's synth keep rendering from
            // disturbing live playback.
            var audioEngine = new AudioEngine(sampleRate, 2);
            var renderSynth = new Synth(audioEngine, synth);
            var songPlayer = new SongPlayer(audioEngine, renderSynth);
            songPlayer.SetSpeed(speed);
            progress ??= EmptyProgress;
            // Loading completes through a callback; on failure it reports null and no thread
            // starts.
            songPlayer.LoadSong(song, success => {
                if (!success) {
                    callback.Invoke(null);
                    return;
                }
                new Thread(() => {
                    var duration = songPlayer.Song.Timing.CalculateDuration(songPlayer.Clock.Speed);
                    // Frames times two for interleaved stereo: 10.5 s at 48000 Hz gives 504000
                    // frames, 1008000 shorts and 2016000 bytes.
                    var sampleCount = (int) (duration * sampleRate) * 2;
                    var numBytes = sampleCount * sizeof(short);
                    var shortArray = new ByteShortArray(numBytes);
                    MemoryDebug.PrintAudioBufferInfo("SongPlayer render", shortArray.ShortsLength, 2, sampleRate,
                                                     16);

                    songPlayer.Play();
                    progress.Invoke(0f);
                    var offset = 0;
                    while (offset < sampleCount) {
                        // The last chunk may run past the buffer; ProcessPcm stops at
                        // ShortsLength.
                        songPlayer.ProcessPcm(shortArray.Shorts, shortArray.ShortsLength, offset, BufferSize);
                        offset += BufferSize;
                        var progressValue = ((float) offset / sampleCount);
                        // Subtracting 0.05 keeps progress below 1 until the AudioData is built and
                        // 1 is sent; halfway reports 0.45.
                        progress.Invoke(Mathf.Clamp01(progressValue - 0.05f));
                    }

                    var audioData = new AudioData(shortArray, 2, sampleRate);
                    progress.Invoke(1f);
                    callback.Invoke(audioData);
                }).Start();
            });
        }

        public static void Render(AudioMixer        mixer,
                                  Action<AudioData> callback,
                                  Action<float>     progress = null) {
            var sampleRate = mixer.outputSampleRate;
            // Working on a clone leaves the original mixer's positions and playing state
            // untouched.
            var newMixer = mixer.Clone();
            progress ??= EmptyProgress;
            new Thread(() => {
                // The length comes from layer 0, so the mixer needs at least one layer.
                var duration = newMixer.Layers[0].AudioData.Duration;
                var sampleCount = (int) (duration * sampleRate) * 2;
                var numBytes = sampleCount * sizeof(short);
                var shortArray = new ByteShortArray(numBytes);
                MemoryDebug.PrintAudioBufferInfo("AudioMixer render", shortArray.ShortsLength, 2, sampleRate, 16);
                newMixer.Stop();
                newMixer.Seek(0f);
                newMixer.Play();
                progress.Invoke(0f);
                var offset = 0;
                // Once layer 0 reaches its end the clone stops playing, and later ProcessPcm calls
                // write nothing.
                while (offset < sampleCount) {
                    newMixer.ProcessPcm(shortArray.Shorts, shortArray.ShortsLength, offset, BufferSize);
                    offset += BufferSize;
                    var progressValue = ((float) offset / sampleCount);
                    progress.Invoke(Mathf.Clamp01(progressValue - 0.05f));
                }

                var audioData = new AudioData(shortArray, 2, sampleRate);
                progress.Invoke(1f);
                callback.Invoke(audioData);
            }).Start();
        }

        private static void EmptyProgress(float value) { }
    }
}
