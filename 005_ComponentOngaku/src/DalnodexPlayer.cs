/*
 * MonoBehaviour front end for a SongPlayer: Initialize builds the player, and almost every other
 * member reads songPlayer directly, so Initialize must come first. Unity's OnAudioFilterRead sends
 * each output buffer into SongPlayer.Process. The PlaybackEnded and PlaybackLooped events from
 * SongPlayer only set flags. Update then raises the public events on the main thread. Track mute,
 * solo, volume and peak calls go straight to the synth.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku {
  public class DalnodexPlayer : MonoBehaviour {
    /// <summary>
    /// Read only inside Initialize; changing it later has no effect on the current player.
    /// </summary>
    public int polyphony = 64;

    private Song song;
    private SongPlayer songPlayer;
    /// <summary>
    /// Set from SongPlayer callbacks and cleared in Update, which moves event delivery onto the
    /// main thread.
    /// </summary>
    private bool triggerPlaybackEnded;
    private bool triggerPlaybackLooped;

    public event Action PlaybackEnded;
    public event Action PlaybackLooped;
    public event Action Processed;

    public int CurrentBeats {
      get {
        // With no song loaded this reports 4 beats.
        if (songPlayer.Song == null) {
          return 4;
        }

        var timing = songPlayer.Song.Timing;
        // The tick is cast to int for the timing lookup.
        return timing.GetBeats((int)songPlayer.CurrentTick);
      }
    }

    public float CurrentPosition {
      get {
        if (songPlayer.Song == null) {
          return 0;
        }

        var timing = songPlayer.Song.Timing;
        return timing.GetPosition((int)songPlayer.CurrentTick);
      }
    }

    public long CurrentTick {
      get { return songPlayer.CurrentTick; }
    }

    public bool IsLooping {
      get { return songPlayer.IsLooping; }
    }

    public bool IsPlaying {
      get { return songPlayer.IsPlaying; }
    }

    public bool Metronome {
      get { return songPlayer.Synth.Metronome; }
      set { songPlayer.Synth.Metronome = value; }
    }

    public Song Song {
      get { return song; }
    }

    public SongPlayer SongPlayer {
      get { return songPlayer; }
    }

    public float Speed {
      get { return songPlayer.GetSpeed(); }
      set { songPlayer.SetSpeed(value); }
    }

    public Synth Synth {
      get { return songPlayer.Synth; }
    }

    public int Transpose {
      get { return songPlayer.Synth.GetGlobalTranspose(); }
      set { songPlayer.Synth.SetGlobalTranspose(value); }
    }

    /// <summary>
    /// Checks each program the song uses against the synth's instrument bank. The result is empty
    /// when every program can load. A program listed more than once in song.Programs appears that
    /// many times.
    /// </summary>
    public List<BankProgramIndex> CheckForMissingInstruments(Song song) {
      List<BankProgramIndex> programs = song.Programs;

      InstrumentBank bank = songPlayer.Synth.InstrumentBank;

      List<BankProgramIndex> missing = new List<BankProgramIndex>();

      foreach (BankProgramIndex index in programs) {
        if (!bank.CanLoadInstrument(index)) {
          missing.Add(index);
        }
      }

      return missing;
    }

    public bool GetAudible(int channel) {
      return songPlayer.Synth.GetTrackAudible(channel);
    }

    public bool GetMute(int channel) {
      return songPlayer.Synth.GetTrackMute(channel);
    }

    public float GetPeak(int channel) {
      return songPlayer.Synth.GetPeak(channel);
    }

    public bool GetSolo(int channel) {
      return songPlayer.Synth.GetTrackSolo(channel);
    }

    public float GetVolume(int channel) {
      return songPlayer.Synth.GetTrackVolume(channel);
    }

    /// <summary>
    /// Channels is 2 only for Stereo speaker mode; every other mode gives 1.
    /// </summary>
    public void Initialize(params InstrumentLoader[] loaders) {
      int sampleRate = AudioSettings.outputSampleRate;
      int channels = AudioSettings.speakerMode == AudioSpeakerMode.Stereo ? 2 : 1;

      songPlayer = new SongPlayer(sampleRate, channels, polyphony, loaders);

      // The handlers only set flags; the public events fire on the next Update.
      songPlayer.PlaybackEnded += () => triggerPlaybackEnded = true;
      songPlayer.PlaybackLooped += () => triggerPlaybackLooped = true;
    }

    public void LoadSong(Song song, Action<bool> callback = null) {
      // Stored before loading starts, so Song returns this reference whatever the callback later
      // reports.
      this.song = song;
      songPlayer.LoadSong(this.song, callback);
    }

    public void Pause() {
      songPlayer.Pause();
    }

    public void Play() {
      songPlayer.Play();
    }

    public void RefreshLoaders() {
      songPlayer.Synth.InstrumentBank.RefreshLoaders();
    }

    public void Seek(long tick) {
      songPlayer.Seek(tick);
    }

    public void SetMute(int channel, bool value) {
      songPlayer.Synth.SetTrackMute(channel, value);
    }

    public void SetSolo(int channel, bool value) {
      songPlayer.Synth.SetTrackSolo(channel, value);
    }

    public void SetVolume(int channel, float value) {
      songPlayer.Synth.SetTrackVolume(channel, value);
    }

    public void StartLooping(long start, long end) {
      songPlayer.BeginLooping(start, end);
    }

    public void Stop() {
      songPlayer.Stop();
    }

    public void StopLooping() {
      songPlayer.StopLooping();
    }

    /// <summary>
    /// Runs in Unity's audio callback, so Processed handlers run there too, not on the main thread.
    /// </summary>
    private void OnAudioFilterRead(float[] data, int channels) {
      Process(data);

      if (Processed != null) {
        Processed();
      }
    }

    private void Process(float[] data) {
      // Lets the filter run before Initialize without touching the buffer.
      if (songPlayer != null) {
        songPlayer.Process(data);
      }
    }

    private void Update() {
      if (triggerPlaybackEnded) {
        // The flag is cleared before the event is raised, so a handler that causes another end or
        // loop sets it again for the next frame.
        triggerPlaybackEnded = false;
        if (PlaybackEnded != null) {
          PlaybackEnded();
        }
      }

      if (triggerPlaybackLooped) {
        triggerPlaybackLooped = false;
        if (PlaybackLooped != null) {
          PlaybackLooped();
        }
      }
    }
  }
}
