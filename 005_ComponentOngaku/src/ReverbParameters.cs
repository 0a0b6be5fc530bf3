/*
 * Nine reverb settings that FastReverbEffect passes, in the order declared here, to the native
 * reverb initializer.
 */
using System;
using UnityEngine;

namespace Component_Ongaku {
  [Serializable]
  public class ReverbParameters {
    [Range(1.0F, 20000F)] public float P_CUTHI = 10000F;
    [Range(1.0F, 20000F)] public float P_CUTLO = 8000F;
    [Range(0.01F, 100F)] public float P_DECAY = 50F;
    [Range(0F, 100F)] public float P_DIFFUSION = 100F;
    /// <summary>
    /// P_GAIN and P_RESONANCE start at 0; Range only bounds the inspector sliders, not values set
    /// from code.
    /// </summary>
    [Range(-50F, 50F)] public float P_GAIN;
    [Range(0F, 1F)] public float P_RESONANCE;
    [Range(0F, 100F)] public float P_STEREO = 30F;
    [Range(0.1F, 15F)] public float P_TIME = 2F;
    [Range(0F, 100F)] public float P_WET = 30F;

    /// <summary>
    /// Copies every field into this existing instance; a null argument throws.
    /// </summary>
    public void CopyFrom(ReverbParameters other) {
      P_CUTHI = other.P_CUTHI;
      P_CUTLO = other.P_CUTLO;
      P_DECAY = other.P_DECAY;
      P_DIFFUSION = other.P_DIFFUSION;
      P_GAIN = other.P_GAIN;
      P_RESONANCE = other.P_RESONANCE;
      P_STEREO = other.P_STEREO;
      P_TIME = other.P_TIME;
      P_WET = other.P_WET;
    }
  }
}
