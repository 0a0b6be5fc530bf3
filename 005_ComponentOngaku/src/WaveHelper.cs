using System.IO;
using NAudio.Utils;
using NAudio.Wave;

namespace Component_Ongaku {
  public static class WaveHelper {
    /// <summary>
    /// Writes 16-bit PCM as a WAV file; the stream stays open and must be seekable.
    /// </summary>
    public static void Write(Stream stream, byte[] pcm, int byteLength, int channels, int sampleRate) {
      using (var writer = new WaveFileWriter(new IgnoreDisposeStream(stream), new WaveFormat(sampleRate, 16, channels)))
        writer.Write(pcm, 0, byteLength);
    }
  }
}
