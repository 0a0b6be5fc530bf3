/*
 * Loads an AudioClip from Resources or an AssetBundle and reports its float samples through an
 * AudioLoaderResult callback. Every entry point ends in LoadFromAudioClip. The Async variants are
 * iterators, so the callback runs only if a MonoBehaviour starts them as coroutines.
 */
using System.Collections;
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku{
  public static class AudioLoader{
    public static void LoadFromAssetBundle(AssetBundle assetBundle, string path, AudioLoaderResult result){
      AudioClip audioclip = assetBundle.LoadAsset<AudioClip>(path);
      AudioLoader.LoadFromAudioClip(audioclip, result);
    }

    public static IEnumerator LoadFromAssetBundleAsync(AssetBundle assetBundle, string path, AudioLoaderResult result){
      AssetBundleRequest request = assetBundle.LoadAssetAsync<AudioClip>(path);
      yield return request;
      // If the asset is missing or is not an AudioClip, the cast gives null, which
      // LoadFromAudioClip reports as a failure.
      var audioclip = request.asset as AudioClip;
      AudioLoader.LoadFromAudioClip(audioclip, result);
    }

    public static void LoadFromAudioClip(AudioClip audioclip, AudioLoaderResult result){
      if (audioclip == null){
        // Failure passes null data and zero channels and rate, so callers must check success
        // before using data.
        result(false, null, 0, 0);
        return;
      }
      float[] data;
      int channels;
      int samplingRate;
      // The clip is known to be non-null here, so the null fallback in GetDataAndInfo is never
      // used on this path.
      audioclip.GetDataAndInfo(out data, out channels, out samplingRate);
      result(true, data, channels, samplingRate);
    }

    public static void LoadFromResources(string path, AudioLoaderResult result){
      AudioClip audioclip = Resources.Load<AudioClip>(path);
      AudioLoader.LoadFromAudioClip(audioclip, result);
    }

    public static IEnumerator LoadFromResourcesAsync(string path, AudioLoaderResult result){
      ResourceRequest request = Resources.LoadAsync<AudioClip>(path);
      yield return request;
      var audioclip = request.asset as AudioClip;
      AudioLoader.LoadFromAudioClip(audioclip, result);
    }
  }
}
