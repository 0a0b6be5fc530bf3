/*
 * Logs the length, duration and memory size of a sample buffer.
 */
using UnityEngine;

namespace Component_Ongaku {
  public static class MemoryDebug {
    public static void PrintAudioBufferInfo(string name, long bufferLength, int channels, int sampleRate, int bitRate) {
      // Example: 88200 samples, 2 channels, 44100 Hz gives 1 second; at 16 bits that is 176400
      // bytes, about 0.168 MB.
      var seconds = (float)bufferLength / channels / sampleRate;
      var mbSize = bufferLength * bitRate / 8f / 1024f / 1024f;
      Debug.Log($"=> {name}: {bufferLength} samples / {bitRate}-bit / {seconds} seconds / {mbSize} MB");
    }
  }
}
