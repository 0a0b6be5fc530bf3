/*
 * Mixes several decoded sound sources into one interleaved stereo float block per call. Each Layer
 * carries its own read position, step size, gain, pan and effect chain. Process renders each layer
 * into a scratch buffer, runs its chain by swapping two shared scratch buffers, then adds the
 * result into the caller's block and clamps it. Play, Pause, Seek and Stop only change the playing
 * flag, positions and effect state that Process reads. Layer 0 sets the length: once its position
 * reaches its end, playback stops and Finished fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Component_Ongaku {
    public class AudioMixer {
        public readonly int                outputSampleRate;
        /// <summary>
        /// Scratch buffers for the effect chain; they are swapped by reference, so after each
        /// effect the latest result is in output.
        /// </summary>
        private         float[]            input;
        private         bool               isPlaying;
        private         float[]            output;
        /// <summary>
        /// Float staging block for ProcessPcm, reused across calls while the requested count stays
        /// the same.
        /// </summary>
        private         float[]            pcm;
        private readonly List<Layer> layers = new List<Layer>();

        public AudioMixer(int outputSampleRate) {
            this.outputSampleRate = outputSampleRate;
        }
        public event Action Finished;
        
        public float Duration => Layers.Count == 0 ? 0f : Layers[0].AudioData.Duration;

        /// <summary>
        /// Uses Length - 1 because ProcessLayer needs a following frame to interpolate; an empty
        /// mixer counts as finished, so Process stops at once.
        /// </summary>
        public bool HasReachedEnd =>
            Layers.Count == 0 || Layers[0].Position >= Layers[0].AudioData.Length - 1;

        public bool IsPlaying => isPlaying;

        public List<Layer> Layers => layers;

        public int Length => Layers.Count == 0 ? 0 : Layers[0].AudioData.Length;

        public void Add(AudioData audioData) {
            layers.Add(new Layer(audioData, outputSampleRate));
        }

        public void Clear() {
            layers.Clear();
        }

        /// <summary>
        /// The copy gets layers with their positions and cloned effects, but not the playing flag,
        /// Finished handlers or scratch buffers.
        /// </summary>
        public AudioMixer Clone() {
            var clone = new AudioMixer(outputSampleRate);
            foreach (var layer in Layers) {
                clone.layers.Add(layer.Clone());
            }

            return clone;
        }

        public void Pause() {
            isPlaying = false;
            ClearPeaks();
        }

        public void Play() {
            ResetEffects();
            isPlaying = true;
        }

        /// <summary>
        /// Adds into data rather than overwriting it, so the caller must clear the block first, as
        /// ProcessPcm does. data is interleaved stereo, with even indices left and odd indices
        /// right. Returns with data untouched while paused.
        /// </summary>
        public void Process(float[] data, bool calculatePeaks) {
            if (!isPlaying) {
                return;
            }

            CreateEffectBuffers(data.Length);
            for (var i = 0; i < Layers.Count; i++) {
                var layer = Layers[i];
                ClearOutputBuffer();
                ProcessLayer(layer, output, calculatePeaks);

                // A bypassed effect is skipped without a swap, so the next effect reads the same
                // stage's output.
                for (var j = 0; j < layer.Effects.Count; j++) {
                    if (layer.Effects[j].Bypass) {
                        continue;
                    }

                    // Swap before clearing: the previous stage's result becomes input, and the old
                    // input array is cleared to receive this effect's output.
                    SwapBuffers();
                    ClearOutputBuffer();
                    layer.Effects[j].Process(input, output);
                }

                for (var j = 0; j < data.Length; j++) {
                    data[j] += output[j];
                }
            }

            // Clamping the summed layers keeps ProcessPcm's short conversion inside range.
            for (var i = 0; i < data.Length; i++) {
                data[i] = Mathf.Clamp(data[i], -1f, 1f);
            }

            // Checked after mixing so the final block still plays; Finished is raised on whatever
            // thread called Process.
            if (HasReachedEnd) {
                isPlaying = false;
                ClearPeaks();
                Finished?.Invoke();
            }
        }

        /// <summary>
        /// Writes count interleaved shorts into data starting at offset, cut short at dataLength;
        /// e.g. offset 4096, count 2048 and dataLength 5000 fill only 4096..4999, from the first
        /// 904 staged floats.
        /// </summary>
        public void ProcessPcm(short[] data, int dataLength, int offset, int count) {
            if (!isPlaying) {
                return;
            }

            CreatePcmBuffer(count);
            Array.Clear(pcm, 0, count);
            Process(pcm, false);

            var end = offset + count;
            if (end > dataLength) {
                end = dataLength;
            }

            var j = 0;
            // Steps two shorts at a time, one stereo frame per iteration, scaling the clamped
            // float by 32767.
            for (var x = offset; x < end; x += 2) {
                data[x] = (short) (pcm[j++] * short.MaxValue);
                data[x + 1] = (short) (pcm[j++] * short.MaxValue);
            }
        }

        public void RemoveAt(int index) {
            layers.RemoveAt(index);
        }

        /// <summary>
        /// position is in seconds; each layer converts it with its own source rate, e.g. 2.5 s at
        /// 22050 Hz gives frame 55125.
        /// </summary>
        public void Seek(float position) {
            ResetEffects();
            for (var i = 0; i < layers.Count; i++) {
                layers[i].Position = position * layers[i].AudioData.SampleRate;
            }
        }

        public void Stop() {
            Pause();
            Seek(0f);
        }

        private void ClearOutputBuffer() {
            Array.Clear(output, 0, output.Length);
        }

        private void ClearPeaks() {
            foreach (var layer in layers) {
                layer.Peak = 0f;
            }
        }

        /// <summary>
        /// Only input is tested because both arrays are replaced together and swapping keeps their
        /// lengths equal.
        /// </summary>
        private void CreateEffectBuffers(int length) {
            if (input == null || input.Length != length) {
                input = new float[length];
                output = new float[length];
                Debug.Log("Created two intermediate buffers for effect processing of size: " + length);
            }
        }

        private void CreatePcmBuffer(int length) {
            if (pcm == null || pcm.Length != length) {
                pcm = new float[length];
                Debug.Log("Created one pcm buffer of size: " + length);
            }
        }

        /// <summary>
        /// Resamples one layer into data by linear interpolation. Position advances by Increment
        /// per output frame even when no sample is read, so a stretch before the start or after the
        /// end stays silent but keeps time.
        /// </summary>
        private void ProcessLayer(Layer layer, float[] data, bool calculatePeaks) {
            var peakAccum = 0f;
            var longSamples = layer.AudioData.Data.Shorts;
            var longLength = layer.AudioData.Length;
            var channels = layer.AudioData.Channels;
            // For mono sources stereo is 0, so tR reads the same sample as tL.
            var stereo = channels == 2 ? 1 : 0;

            var length = data.Length;

            float leftLeft, leftRight, rightLeft, rightRight;

            // Pan in [-1,1] folds one channel into the other: pan 0.5 gives left = 0.5*tL and
            // right = 0.5*tL + tR; pan -0.5 gives left = tL + 0.5*tR and right = 0.5*tR; pan 0
            // passes both through.
            if (layer.Pan >= 0f) {
                leftLeft = 1f - layer.Pan;
                leftRight = 0f;
                rightLeft = layer.Pan;
                rightRight = 1f;
            }
            else {
                leftLeft = 1f;
                leftRight = -layer.Pan;
                rightLeft = 0f;
                rightRight = 1f + layer.Pan;
            }

            leftLeft *= layer.Volume;
            leftRight *= layer.Volume;
            rightLeft *= layer.Volume;
            rightRight *= layer.Volume;

            for (var i = 0; i < length; i += 2) {
                // Interpolate samples
                var tSample = layer.Position + layer.Offset;
                // The upper bound keeps upperIndex, the next frame, inside the sample array.
                if (tSample >= 0 && tSample < longLength - 1) {
                    var lowerSampleIndex = (int) tSample;
                    var lowerIndex = lowerSampleIndex * channels;
                    var upperIndex = lowerIndex + channels;

                    var upperScale = (float) (tSample - lowerSampleIndex);
                    var lowerScale = 1f - upperScale;

                    // Folding 1/32767 into the weights converts the 16-bit samples to floats in
                    // the same multiply.
                    lowerScale /= 32767f;
                    upperScale /= 32767f;

                    // Interpolate previous sample and current sample
                    var tL = longSamples[lowerIndex] * lowerScale +
                             longSamples[upperIndex] * upperScale;
                    var tR = longSamples[lowerIndex + stereo] * lowerScale +
                             longSamples[upperIndex + stereo] * upperScale;

                    var vL = tL * leftLeft + tR * leftRight;
                    var vR = tL * rightLeft + tR * rightRight;

                    data[i] += vL;
                    data[i + 1] += vR;

                    // Without peak calculation peakAccum stays 0, so Peak reads 0 after
                    // ProcessPcm.
                    if (calculatePeaks) {
                        var peak = Mathf.Max(Mathf.Abs(vL), Mathf.Abs(vR));
                        if (peak > peakAccum) {
                            peakAccum = peak;
                        }
                    }
                }

                layer.Position += layer.Increment;
            }

            layer.Peak = peakAccum;
        }

        private void ResetEffects() {
            foreach (var layer in Layers) {
                layer.ResetEffects();
            }
        }

        private void SwapBuffers() {
            var t = input;
            input = output;
            output = t;
        }

        public class Layer {
            public readonly AudioData                  AudioData;
            public readonly List<IAudioMixerEffect>    Effects   = new List<IAudioMixerEffect>();
            /// <summary>
            /// Source frames consumed per output frame: a 44100 Hz source mixed at 48000 Hz steps
            /// 0.91875.
            /// </summary>
            public readonly double                     Increment;
            /// <summary>
            /// Added to Position when reading, in source frames; a negative value delays the layer.
            /// </summary>
            public          double                     Offset;
            public          float                      Pan;
            public          float                      Peak;
            public          double                     Position;
            public          float                      Volume = 1f;

            public Layer(AudioData audioData, int outputSampleRate) {
                AudioData = audioData;
                Increment = (double) audioData.SampleRate / outputSampleRate;
            }

            /// <summary>
            /// Shares the AudioData but clones each effect; Peak is not copied and starts at 0.
            /// </summary>
            private Layer(Layer other) {
                AudioData = other.AudioData;
                Increment = other.Increment;
                Volume = other.Volume;
                Pan = other.Pan;
                Position = other.Position;
                Offset = other.Offset;

                foreach (var effect in other.Effects) {
                    Effects.Add(effect.Clone());
                }
            }

            /// <summary>
            /// Seconds with the sign flipped: setting 1.5 on a 44100 Hz source stores Offset
            /// -66150, so the layer starts 1.5 s later.
            /// </summary>
            public double OffsetInSeconds {
                get => -Offset / AudioData.SampleRate;
                set => Offset = -value * AudioData.SampleRate;
            }

            public Layer Clone() {
                return new Layer(this);
            }

            public void ResetEffects() {
                foreach (var effect in Effects) {
                    effect.Reset();
                }
            }
        }
    }
}
