/*
 * Settings for a three-band equalizer: cutoff, gain and Q for each band, plus a master gain.
 * FastEqualizerEffect sends them to the native equalizer.
 */
using System;
using UnityEngine;

namespace Component_Ongaku {
  [Serializable]
  public class EqualizerParams {
    /// <summary>
    /// Range only bounds the inspector slider; code can still assign values outside it.
    /// </summary>
    [Range(-50.0F, 50.0F)]   public float masterGain = 0F;

    [Space]
    [Range(0.01F, 24000F)]   public float lowCutoff  = 800F;
    [Range(-100F, 100F)]     public float lowGain    = 0F;
    [Range(0.01F, 10F)]      public float lowQ       = 0.707F;

    [Space]
    [Range(0.01F, 24000F)]   public float midCutoff  = 4000F;
    [Range(-100F, 100F)]     public float midGain    = 0F;
    [Range(0.01F, 10F)]      public float midQ       = 0.707F;

    [Space]
    [Range(0.01F, 24000F)]   public float highCutoff = 8000F;
    [Range(-100F, 100F)]     public float highGain   = 0F;
    [Range(0.01F, 10F)]      public float highQ      = 0.707F;

    /// <summary>
    /// Copies all ten values into this existing instance instead of replacing the reference; a null
    /// argument throws.
    /// </summary>
    public void CopyFrom(EqualizerParams other) {
      masterGain = other.masterGain;

      lowCutoff = other.lowCutoff;
      lowGain = other.lowGain;
      lowQ = other.lowQ;

      midCutoff = other.midCutoff;
      midGain = other.midGain;
      midQ = other.midQ;

      highCutoff = other.highCutoff;
      highGain = other.highGain;
      highQ = other.highQ;
    }
  }
}
