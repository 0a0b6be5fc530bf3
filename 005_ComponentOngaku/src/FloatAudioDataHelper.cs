/*
 * Returns the largest absolute value in data[offset .. offset + count), scanning every sample
 * regardless of channel.
 */
using UnityEngine;

namespace Component_Ongaku {
  public static class FloatAudioDataHelper {
    public static float CalculateAbs(float[] data, int offset, int count) {
      // Starting at 0 makes an empty range (count 0) return 0.
      float max = 0F;

      int start = offset;
      int end = offset + count;
      for (int i = start; i < end; ++i) {
        var abs = Mathf.Abs(data[i]);
        if (abs > max) {
          max = abs;
        }
      }

      return max;
    }
  }
}
