using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Component_SongPlayer;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Component_Ongaku {
  /// <summary>
  /// Implements <see cref="InstrumentLoader" />, works with a MonoBehaviour
  /// to asynchronously load instruments from asset bundle files
  /// </summary>
  public class LocalAssetBundleLoader : InstrumentLoader {
    private readonly Dictionary<BankProgramIndex, AssetBundle> programBundles =
      new Dictionary<BankProgramIndex, AssetBundle>();

    private readonly Dictionary<BankProgramIndex, string> programPaths =
      new Dictionary<BankProgramIndex, string>();

    private readonly Dictionary<BankProgramIndex, int> programBundleUsers =
      new Dictionary<BankProgramIndex, int>();

    /// <summary>
    /// The directory from which instruments are loaded
    /// </summary>
    private readonly string directory;

    /// <summary>
    /// The manager due to the fact that coroutines are required.
    /// </summary>
    private readonly MonoBehaviour manager;

    /// <summary>
    /// A list of <see cref="BankProgramIndex" /> objects that can be loaded
    /// </summary>
    public IEnumerable<BankProgramIndex> Programs {
      get { return programPaths.Keys; }
    }

    /// <summary>
    /// A list of bank program to name pairings, where
    /// name is the file name without the bank and program prepended
    /// and without the file extension.
    /// </summary>
    public List<KeyValuePair<BankProgramIndex, string>> ProgramNames {
      get {
        List<KeyValuePair<BankProgramIndex, string>> list = new List<KeyValuePair<BankProgramIndex, string>>();
        foreach (KeyValuePair<BankProgramIndex, string> pair in programPaths) {
          var index = pair.Key;
          string name = Path.GetFileNameWithoutExtension(pair.Value);
          // Files are named with bank and program before the first space, so only the text after
          // it is kept.
          int separator = name.IndexOf(" ");
          var trimmedName = separator != -1 ? name.Substring(separator + 1) : name;

          var kvp = new KeyValuePair<BankProgramIndex, string>(index, trimmedName);

          list.Add(kvp);
        }

        return list;
      }
    }

    public LocalAssetBundleLoader(MonoBehaviour manager, string[] paths) {
      this.manager = manager;
      directory = null;
      RegisterPaths(paths);
    }

    public LocalAssetBundleLoader(MonoBehaviour manager, string directory, string[] fileNames) {
      this.manager = manager;
      // The directory stays null so Refresh does nothing; this list of paths is fixed unless
      // re-registered.
      this.directory = null;

      var paths = fileNames.Select(fileName => Path.Combine(directory, fileName));

      RegisterPaths(paths);
    }

    /// <summary>
    /// Loads instrument bundles from a directory
    /// </summary>
    /// <param name="manager"></param>
    /// <param name="directory"></param>
    public LocalAssetBundleLoader(MonoBehaviour manager, string directory) {
      this.manager = manager;
      this.directory = directory;
      Refresh();
    }

    /// <summary>
    /// Returns true if the loader can load the
    /// given bank and program selection
    /// </summary>
    /// <param name="index"></param>
    /// <returns>True if the loader supports the key, otherwise return false</returns>
    public bool CanLoad(BankProgramIndex index) {
      return programPaths.ContainsKey(index);
    }

    /// <summary>
    /// Loads an instrument, invoking a callback function when
    /// the instrument has loaded
    /// </summary>
    /// <param name="index"></param>
    /// <param name="callback"></param>
    public void Load(BankProgramIndex index, Action<Instrument> callback) {
      // Runs as a coroutine on the manager, so the callback fires on a later frame and stops if
      // the manager is disabled.
      manager.StartCoroutine(LoadCoroutine(index, callback));
    }

    /// <summary>
    /// Refreshes the list of instruments
    /// </summary>
    public void Refresh() {
      if (directory != null) {
        string[] files = null;
        if (Directory.Exists(directory)) {
          // Directory.GetFiles lists only the top level; a missing directory registers nothing and
          // clears the list.
          files = Directory.GetFiles(directory)
            .Where(f => !f.EndsWith(".meta")) // Skip Unity meta files
            .ToArray();
        }

        RegisterPaths(files);
      }
    }

    private IEnumerator LoadCoroutine(BankProgramIndex index, Action<Instrument> callback) {
      if (programPaths.ContainsKey(index)) {
        var path = programPaths[index];

        AssetBundle bundle;
        // Reuses a bundle still open from an unfinished load of the same index, so one file is not
        // opened twice.
        if (!programBundles.TryGetValue(index, out bundle)) {
          Debug.Log($"Loading asset bundle at: {path}");

          var assetBundleRequest = AssetBundle.LoadFromFileAsync(path);
          yield return assetBundleRequest;

          bundle = assetBundleRequest.assetBundle;
          if (bundle == null) {
            callback(null);
            yield break;
          }

          programBundles[index] = bundle;
        }

        int users;
        programBundleUsers.TryGetValue(index, out users);
        programBundleUsers[index] = users + 1;

        // Takes the first .txt asset as the instrument definition; if none exists the path is null
        // and loading fails.
        string sfzPath = bundle.GetAllAssetNames().FirstOrDefault(name => name.EndsWith(".txt"));
        var sfzTextAssetRequest = bundle.LoadAssetAsync<TextAsset>(sfzPath);
        yield return sfzTextAssetRequest;

        var sfzFile = sfzTextAssetRequest.asset as TextAsset;
        if (sfzFile == null) {
          programBundleUsers[index]--;
          callback(null);
          yield break;
        }

        // Sample names in the definition are resolved relative to the folder of the definition
        // file.
        string sampleDirectory = Path.GetDirectoryName(sfzPath);

        var instrument = new Instrument();
        instrument.Initialize(
          loadSfz => {
            using (Stream stream = sfzFile.text.ToStream()) {
              loadSfz(stream);
            }
          },
          (sample, loadAudio) => {
            string samplePath = sampleDirectory + "/" + sample;
            manager.StartCoroutine(AudioLoader.LoadFromAssetBundleAsync(
              bundle,
              samplePath,
              (success, data, channels, samplingRate) => {
                // The success flag is ignored; a failed sample passes null data with zero channels
                // and rate.
                loadAudio(data, channels, samplingRate);
              }));
          });

        // Samples load in separate coroutines, so this polls every 0.25 s until the instrument
        // reports readiness.
        while (!instrument.Initialized) {
          yield return new WaitForSeconds(0.25f);
        }

        // The bundle is unloaded only after all samples are copied into the instrument and no other
        // load still uses it, because Unload(true) destroys the loaded assets.
        int remainingUsers = programBundleUsers[index] - 1;
        if (remainingUsers > 0) {
          programBundleUsers[index] = remainingUsers;
        } else {
          Debug.Log($"Unloading asset bundle at: {path}");
          programBundleUsers.Remove(index);
          programBundles.Remove(index);
          bundle.Unload(true);
        }
        bundle = null;
        GC.Collect();

        callback(instrument);
      } else {
        callback(null);
      }
    }

    /// <summary>
    /// Updates the internal list of sample files to load
    /// </summary>
    /// <param name="pathsToRegister"></param>
    private void RegisterPaths(IEnumerable<string> pathsToRegister) {
      // Replaces the whole registry; a duplicate bank and program keeps the path seen last.
      programPaths.Clear();

      if (pathsToRegister != null) {
        foreach (string path in pathsToRegister) {
          string filename = Path.GetFileName(path);
          var index = BankProgramIndex.Parse(filename);

          programPaths[index] = path;
        }
      }
    }
  }
}
