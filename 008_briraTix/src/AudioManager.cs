/*
 * Plays sound effects and background songs through one AudioManager component, which static calls
 * find with FindObjectOfType on first use and then cache. Each request looks up its Sounds id in
 * the inspector-filled entry array to get a clip and its volume. Effects go to sfxSource as
 * one-shot plays, and songs replace whatever is on songSource. Stopping a song can fade the volume
 * down in a coroutine before clearing the clip. Every play or stop first calls StopAllCoroutines,
 * so a newer request cancels a fade that is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// PlaySFX, PlaySong and StopSong return at once when either Ignore or Disable is true;
    /// PreloadAllSFX and UnloadSound do not check them.
    /// </summary>
    public static bool Ignore;

    /// <summary>
    /// Set on the first call to PreloadAllSFX even when no instance is found, so later calls never
    /// retry.
    /// </summary>
    private static bool HasPreloadedSFX;
    /// <summary>
    /// Filled by GetInstance; while it is null, each static call searches the scene again.
    /// </summary>
    private static AudioManager Instance = null;
    public static bool Disable = false;

    /// <summary>
    /// Pairs a Sounds id with a clip and the volume used when that clip is played.
    /// </summary>
    [Serializable]
    public class AudioManagerEntry
    {
        public AudioClip Clip = null;
        public Sounds Id;

        [Range(0, 1)]
        public float Volume = 1f;
    }

    /// <summary>
    /// GetClip scans these entries in order, so if an id appears twice only the first entry is
    /// used.
    /// </summary>
    [SerializeField]
    AudioManagerEntry[] entriesArray;

    [HideInInspector]
    [SerializeField]
    AudioSource sfxSource;

    [HideInInspector]
    [SerializeField]
    AudioSource songSource;

    /// <summary>
    /// True only while FadeOutCoroutine runs; InternalPlaySong then restarts even the clip already
    /// loaded.
    /// </summary>
    bool fadingOut;

    /// <summary>
    /// Plays a one shot audio clip (SFX) through the attached SFX audio source.
    /// </summary>
    public static void PlaySFX(Sounds sound)
    {
        if (Disable)
            return;

        if (Ignore)
            return;

        AudioManager instance = GetInstance();
        if (instance != null)
            instance.InternalPlaySFX(sound);
    }

    /// <summary>
    /// Interrupts any previous song with the new one.
    /// </summary>
    public static void PlaySong(Sounds sound, bool loop = true, bool restart = false)
    {
        if (Disable)
            return;

        if (Ignore)
            return;

        AudioManager instance = GetInstance();
        if (instance != null)
            instance.InternalPlaySong(sound, loop, restart);
    }

    public static void PreloadAllSFX()
    {
        if (HasPreloadedSFX)
            return;

        HasPreloadedSFX = true;

        AudioManager instance = GetInstance();
        if (instance != null)
        {
            for (int i = 0; i < instance.entriesArray.Length; i++)
            {
                AudioManagerEntry entry = instance.entriesArray[i];

                AudioClip clip = entry.Clip;
                if (clip != null)
                {
                    // Case-sensitive match: a clip named "main_song" is skipped and not loaded
                    // here, but one named "Song1" is loaded.
                    if (clip.name.Contains("song"))
                        continue;

                    clip.LoadAudioData();
                }
            }
        }
    }

    /// <summary>
    /// Stops the audio source of the currently playing background song.
    /// </summary>
    public static void StopSong(bool fadeout = true, Action callback = null)
    {
        if (Disable)
            return;

        if (Ignore)
            return;

        AudioManager instance = GetInstance();
        if (instance != null)
            instance.InternalStopSong(fadeout, callback);
    }

    public static void UnloadSound(Sounds sound)
    {
        AudioManager instance = GetInstance();
        if (instance != null)
            instance.InternalUnloadSound(sound);
    }

    /// <summary>
    /// Returns null when the scene has no AudioManager, and every caller checks for that before
    /// going on.
    /// </summary>
    static AudioManager GetInstance()
    {
        if (Instance != null)
            return Instance;

        Instance = FindObjectOfType<AudioManager>();
        return Instance;
    }

    /// <summary>
    /// Lowers the volume by Time.deltaTime each frame, about one unit per second, so a volume of
    /// 0.8 fades out in about 0.8 s; at 0.01 or below it stops and clears the song and then runs
    /// the callback. If StopAllCoroutines cancels the fade first, the callback never runs.
    /// </summary>
    IEnumerator FadeOutCoroutine(Action callback)
    {
        fadingOut = true;
        while (songSource.volume > 0.01f)
        {
            float newVolume = Mathf.Max(songSource.volume - Time.deltaTime / 1f, 0);
            songSource.volume = newVolume;

            yield return null;
        }

        fadingOut = false;
        songSource.Stop();
        songSource.clip = null;

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Linear search by id; when no entry matches it gives a null clip and a volume of 1, and
    /// callers then do nothing.
    /// </summary>
    AudioClip GetClip(Sounds sound, out float volume)
    {
        for (int i = 0; i < entriesArray.Length; i++)
        {
            AudioManagerEntry audioEntry = entriesArray[i];
            if (audioEntry.Id == sound)
            {
                volume = audioEntry.Volume;
                return audioEntry.Clip;
            }
        }

        volume = 1f;
        return null;
    }

    void InternalPlaySFX(Sounds sound)
    {
        float volume;
        AudioClip clip = GetClip(sound, out volume);
        if (clip != null)
            sfxSource.PlayOneShot(clip, volume);
    }

    void InternalPlaySong(Sounds sound, bool loop, bool restart)
    {
        float volume;
        AudioClip clip = GetClip(sound, out volume);
        if (clip != null)
        {
            // Asking again for the song already loaded leaves it playing unless restart is set or it is fading out.
            if (restart || songSource.clip != clip || fadingOut)
            {
                // Cancels a running fade, whose callback is then dropped, before the new song
                // takes over.
                StopAllCoroutines();
                fadingOut = false;

                songSource.Stop();
                // Resets the volume to the entry's value, which undoes any volume a cancelled fade
                // left behind.
                songSource.volume = volume;
                songSource.clip = clip;
                songSource.loop = loop;
                songSource.Play();
            }
        }
    }

    void InternalStopSong(bool fadeout, Action callback)
    {
        StopAllCoroutines();
        fadingOut = false;

        if (fadeout)
        {
            // With no clip or nothing playing, no fade starts and the callback is never invoked.
            if (songSource.clip != null && songSource.isPlaying)
                StartCoroutine(FadeOutCoroutine(callback));
        }
        else
        {
            songSource.Stop();
            songSource.clip = null;

            if (callback != null)
                callback();
        }
    }

    void InternalUnloadSound(Sounds sound)
    {
        float volume;
        AudioClip clip = GetClip(sound, out volume);
        // Only unloads data that is fully loaded; clips still loading or not loaded are left
        // alone.
        if (clip != null && clip.loadState == AudioDataLoadState.Loaded)
            clip.UnloadAudioData();
    }
}
