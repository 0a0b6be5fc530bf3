/*
 * Holds audio as interleaved 16-bit PCM in a ByteShortArray, so the same memory can be read as
 * bytes or as shorts. Float input from an AudioClip or a float list is clamped and scaled to
 * shorts. An existing buffer is taken as it is. Every constructor then derives Length (frames per
 * channel) and Duration (seconds) from the short count. CalculateWaveform reads the shorts to draw
 * peaks. ToWave passes the raw bytes to WaveHelper.
 */
using System.Collections.Generic;
using System.IO;
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku {
	/// <summary>
	/// AudioLoader calls this with success false, null data and zero channels and rate when no clip
	/// could be obtained.
	/// </summary>
	public delegate void AudioLoaderResult(bool success, float[] data, int channels, int sampleRate);

  public partial class AudioData {
    public readonly int Channels;
    public readonly ByteShortArray Data;
    public readonly float Duration;
    public readonly int Length;
    public readonly int SampleRate;

    public AudioData(AudioClip audioClip) {
      SampleRate = audioClip.frequency;
      Channels = audioClip.channels;

      var floatData = new float[audioClip.samples * Channels];
      audioClip.LoadAudioData();
      audioClip.GetData(floatData, 0);
      audioClip.UnloadAudioData();

      ConvertToPcm16(floatData, out Data);
      MemoryDebug.PrintAudioBufferInfo("AudioData float to byte buffer conversion", Data.ShortsLength, Channels,
        SampleRate, 16);

      // Length counts frames, not samples: 88200 shorts over 2 channels give 44100 frames, and at
      // 44100 Hz Duration is 1.0 second.
      Length = Data.ShortsLength / Channels;
      Duration = (float)Length / SampleRate;
    }

    public AudioData(ByteShortArray data, int channels, int sampleRate) {
      SampleRate = sampleRate;
      Channels = channels;
      Data = data;

      Length = Data.ShortsLength / Channels;
      Duration = (float)Length / SampleRate;
    }

    public AudioData(IList<float> data, int channels, int sampleRate) {
      SampleRate = sampleRate;
      Channels = channels;
      ConvertToPcm16(data, out Data);
      MemoryDebug.PrintAudioBufferInfo("AudioData float to byte buffer conversion", Data.ShortsLength, Channels,
        SampleRate, 16);

      Length = Data.ShortsLength / Channels;
      Duration = (float)Length / SampleRate;
    }

    public void CalculateWaveform(float[] result, float startOffsetInSeconds = 0F) {
      var width = result.Length;

      // The offset is turned into a fraction of Duration and clamped to 0..1 before it is scaled
      // to a frame index, so negative or too-large offsets land at the first or last frame.
      var startIndex = (int)(Length * Mathf.Clamp01(startOffsetInSeconds / Duration));
      // Frames per output column, by integer division: with 44100 frames left and 100 columns,
      // each column covers 441 frames and any remainder at the end is not read.
      var pcmSamples = ((Length - startIndex) / width);

      for (var i = 0; i < width; i++) {
        var offset = startIndex + i * pcmSamples;
        // Only channel 0 is scanned. The factor is about 1/32767, which maps the short peak back
        // to the 0..1 range used by ConvertToPcm16.
        result[i] = GetMaxAbs(Data.Shorts, offset, pcmSamples, Channels, 0) * 3.051851e-05F;
      }
    }

    public void ToWave(Stream stream) {
      WaveHelper.Write(stream, Data.Bytes, Data.BytesLength, Channels, SampleRate);
    }

    public void ToWave(string path) {
      using (var fileStream = File.Create(path))
        ToWave(fileStream);
    }

    private static void ConvertToPcm16(IList<float> src, out ByteShortArray data) {
      // Two bytes per input float, so Shorts gets exactly one slot per sample.
      data = new ByteShortArray(src.Count * 2);
      for (var i = 0; i < src.Count; i++)
        data.Shorts[i] = (short)(Mathf.Clamp(src[i], -1f, 1f) * short.MaxValue);
    }

    private static short GetMaxAbs(short[] data, int offset, int count, int channels, int channelOffset) {
      short max = short.MinValue;

      // Samples are interleaved, so frame f of channel c sits at f * channels + c; the loop steps
      // by channels to stay on one channel.
      int start = offset * channels + channelOffset;
      int end = start + count * channels;

      for (int i = start; i < end; i += channels) {
        var current = data[i];
        var abs = (short) (current < 0 ? current * -1 : current);
        if (abs > max)
          max = abs;
      }

      return max;
    }
  }
}
