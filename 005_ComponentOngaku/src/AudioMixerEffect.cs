/*
 * Base for mixer effects kept as ScriptableObject assets. Subclasses check the dirty flag in
 * Process and send their parameters to the native side when it is set.
 */
using System;
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku {
  public abstract class AudioMixerEffect : ScriptableObject, IAudioMixerEffect {
    public bool bypass = false;
    [NonSerialized] protected bool dirty = true;
    /// <summary>
    /// SetSamplerate does not set dirty, so call it before the first Process or follow it with
    /// MakeDirty.
    /// </summary>
    [NonSerialized] protected int samplerate = 44100;

    public bool Bypass { get { return bypass; }}

    public abstract IAudioMixerEffect Clone();
    public void MakeDirty() { dirty = true; }
    public abstract void Process(float[] input, float[] output);
    public virtual void Reset() { return; }
    public void SetSamplerate(int value) { samplerate = value; }
  }
}
