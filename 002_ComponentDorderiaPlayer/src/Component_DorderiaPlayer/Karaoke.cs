/*
 * Builds karaoke audio. CreateBackingTrack and SaveMix render through DalnodexRenderer, force
 * garbage collections around the large buffers, and hand their results to Dispatcher.Run. SaveMix
 * writes MP3 when an encoder is available and WAV otherwise. The two Set methods rebuild the mixer
 * with the backing track as layer 0 and the vocals as layer 1.
 */
using System;
using System.Collections.Generic;
using Component_MP3;
using Component_Ongaku;
using Component_SongPlayer;
using UnityEngine;

namespace Component_DorderiaPlayer
{
  public static class Karaoke
  {
    public static void CreateBackingTrack(
      DalnodexPlayer player, Action<AudioData> callback, Action<float> progress = null)
    {
      var song = player.Song;
      if (song == null) {
        Debug.Log("No song loaded");
        return;
      }

      var sampleRate = AudioSettings.outputSampleRate;

      GC.Collect();
      DalnodexRenderer.Render(player, sampleRate, audioData => {
        GC.Collect();
        Dispatcher.Run(() => {
          callback(audioData);
          GC.Collect();
        });
      }, t => {
        if (progress != null)
          progress(t);
      });
    }

    public static void SaveMix(AudioDataPlayer player, string path, Action<bool, string> callback, Action<float> progress = null)
    {
      GC.Collect();
      DalnodexRenderer.Render(player, audioData => {
        GC.Collect();
        try {
          bool success;
          if (MP3Encoder.Available) {
            success = MP3Encoder.Encode(
              path, audioData.Data.Bytes, audioData.Data.BytesLength, audioData.Channels, audioData.SampleRate,
              t => {
                // Rendering fills progress 0 to 0.6 and encoding fills 0.6 to 1, so encoder
                // progress 0.5 reports 0.8.
                if (progress != null)
                  progress(t * 0.4f + 0.6f);
              });
          } else {
            // Without an MP3 encoder a WAV file is written instead, and this adjusted path is the
            // one the callback receives.
            path = path.Replace(".mp3", ".wav");
            audioData.ToWave(path);
            success = true;
          }

          // Clearing the captured reference lets the following collection reclaim the rendered
          // audio.
          audioData = null;
          GC.Collect();
          Dispatcher.Run(() => callback(success, path));
        } catch (Exception ex) {
          Dispatcher.Run(() => {
            Debug.LogError(ex.Message);
            callback(false, null);
            GC.Collect();
          });
        }
      }, t => {
        if (progress != null)
          progress(t * 0.6f);
      });
    }

    /// <summary>
    /// Replaces every mixer layer with the backing track alone, keeping the old first layer's
    /// volume and pan, or 1 and 0 when the mixer was empty.
    /// </summary>
    public static void SetBackingTrack(AudioDataPlayer audioPlayer, AudioData backingTrack, IEnumerable<AudioMixerEffect> backingEffects)
    {
      var mixer = audioPlayer.Mixer;
      var gain = mixer.Layers.Count > 0 ? mixer.Layers[0].Volume : 1;
      var pan = mixer.Layers.Count > 0 ? mixer.Layers[0].Pan : 0;
      mixer.Stop();
      mixer.Clear();

      mixer.Add(backingTrack);
      mixer.Layers[0].Volume = gain;
      mixer.Layers[0].Pan = pan;
      foreach (var effect in backingEffects)
        mixer.Layers[0].Effects.Add(effect);
    }

    /// <summary>
    /// Keeps the backing layer, its effects and both layers' volume and pan, then rebuilds with the
    /// vocal as layer 1; with only one earlier layer the vocal gets volume 1 and pan 0.
    /// </summary>
    public static void SetVocalTrack(AudioDataPlayer audioPlayer, AudioData vocalTrack, IEnumerable<AudioMixerEffect> voiceEffects)
    {
      var mixer = audioPlayer.Mixer;
      if (mixer.Layers.Count == 0) {
        Debug.Log("No backing track set");
        return;
      }
      var backingTrackGain = mixer.Layers.Count > 0 ? mixer.Layers[0].Volume : 1;
      var vocalTrackGain = mixer.Layers.Count > 1 ? mixer.Layers[1].Volume : 1;
      var backingTrackPan = mixer.Layers.Count > 0 ? mixer.Layers[0].Pan : 0;
      var vocalTrackPan = mixer.Layers.Count > 1 ? mixer.Layers[1].Pan : 0;
      var backingTrack = mixer.Layers[0].AudioData;
      var backingEffects = mixer.Layers[0].Effects;
      mixer.Stop();
      mixer.Clear();

      mixer.Add(backingTrack);
      mixer.Layers[0].Volume = backingTrackGain;
      mixer.Layers[0].Pan = backingTrackPan;
      foreach (var effect in backingEffects)
        mixer.Layers[0].Effects.Add(effect);

      mixer.Add(vocalTrack);
      mixer.Layers[1].Volume = vocalTrackGain;
      mixer.Layers[1].Pan = vocalTrackPan;
      foreach (var effect in voiceEffects)
        mixer.Layers[1].Effects.Add(effect);
    }
  }
}
