/*
 * Records from the default microphone into one static clip and converts it into AudioData when
 * recording ends. BeginRecording picks a rate and starts capture, GetCurrentAbs samples the newest
 * audio while capture runs, and EndRecording crops the clip to what was captured and frees it. The
 * static clip field links these calls, so only one recording exists at a time.
 */
using UnityEngine;

namespace Component_Ongaku {
    public static class DalnodexMicrophone {
        private static AudioClip audioClip;
        private static int       frequency;

        public static int Frequency => frequency;

        /// <summary>
        /// maxDuration is rounded up to whole seconds, the clip length Microphone.Start takes; with
        /// loop false, capture does not wrap around when the clip is full.
        /// </summary>
        public static bool BeginRecording(float maxDuration) {
            if (Microphone.IsRecording(null)) {
                Debug.Log("Already recording");
                return false;
            }

            if (!HasMicrophone()) {
                Debug.Log("No microphone found");
                return false;
            }

            frequency = GetFrequency();
            audioClip = Microphone.Start(null, false, Mathf.CeilToInt(maxDuration), frequency);

            Debug.Log("Began recording");

            return true;
        }

        public static AudioData EndRecording() {
            if (audioClip == null) {
                Debug.Log("Not recording");
                return null;
            }

            // The position is read before End so Crop knows how many frames were written.
            var lastPosition = Microphone.GetPosition(null);
            Microphone.End(null);

            Crop(audioClip, lastPosition, out var destinationData, out var channels, out var sampleRate);

            var audioData = new AudioData(destinationData, channels, sampleRate);

            Object.Destroy(audioClip);
            audioClip = null;
            destinationData = null;
            System.GC.Collect();

            Debug.Log("Finished recording");

            return audioData;
        }

        /// <summary>
        /// Shared window for GetCurrentAbs: the 2048 floats that end at the current write position.
        /// </summary>
        private static readonly float[] Buffer = new float[2048];

        public static float GetCurrentAbs(out int position) {
            position = 0;

            if (audioClip == null) {
                return 0f;
            }

            position = Microphone.GetPosition(null);
            // Returns 0 until at least one full window has been written.
            if (position < Buffer.Length) {
                return 0f;
            }

            audioClip.GetData(Buffer, position - Buffer.Length);
            return FloatAudioDataHelper.CalculateAbs(Buffer, 0, Buffer.Length);
        }

        public static bool IsRecording() {
            return Microphone.IsRecording(null);
        }

        private static void Crop(AudioClip source, int lastPosition, out float[] destinationData,
                                 out int   channels,
                                 out int   sampleRate) {
            channels = source.channels;
            sampleRate = source.frequency;

            var sourceSampleCount = source.samples;
            // A position of 0 or one beyond the clip falls back to the whole clip; otherwise,
            // e.g., 3 s at 44100 Hz keeps 132300 frames.
            var destinationSampleCount = lastPosition == 0 || lastPosition > sourceSampleCount
                ? sourceSampleCount
                : lastPosition;

            var destinationDataLength = destinationSampleCount * channels;
            destinationData = new float[destinationDataLength];
            MemoryDebug.PrintAudioBufferInfo("Microphone save and crop", destinationDataLength,
                                             channels, sampleRate, 32);

            source.GetData(destinationData, 0);
        }

        private static int GetFrequency() {
            Microphone.GetDeviceCaps(null, out var minFrequency,
                                     out var maxFrequency);
            var outputSampleRate = AudioSettings.outputSampleRate;
            // Both caps at 0 means the device accepts any rate, so the output rate is used;
            // otherwise the lower of the device maximum and the output rate, e.g. 44100 against
            // 48000 gives 44100.
            var sr = minFrequency == 0 && maxFrequency == 0
                ? outputSampleRate
                : Mathf.Min(maxFrequency, outputSampleRate);

            return sr;
        }

        private static bool HasMicrophone() {
            return Microphone.devices.Length > 0;
        }
    }
}
