/*
 * Extension that copies every interleaved sample of an AudioClip into a new float array and
 * reports the clip's channel count and sample rate. The clip's audio is loaded only for the copy
 * and unloaded right after.
 */
using UnityEngine;

namespace Component_Ongaku {
  public static class AudioClipHelper {
    public static void GetDataAndInfo(this AudioClip audioclip, out float[] data, out int channels, out int sampleRate) {
      // A null clip does not throw: it gives one silent sample, 1 channel and 4100 as the rate.
      if (audioclip == null) {
        channels = 1;
        sampleRate = 4100;
        data = new float[1];
        return;
      }

      channels = audioclip.channels;
      var samples = audioclip.samples;
      sampleRate = audioclip.frequency;
      data = new float[channels * samples];
      audioclip.LoadAudioData();
      audioclip.GetData(data, 0);
      audioclip.UnloadAudioData();
    }
  }
}
