// Stand-in for Unity's UnityEngine.AssetBundle: a bundle is a zip file of assets;
// WAV files load as AudioClip, anything else as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		Dictionary<string, Func<byte[]>> m_Entries;

		static AssetBundle LoadFromFile(string path)
		{
			var entries = new Dictionary<string, Func<byte[]>>();
			if (File.Exists(path))
			{
				try
				{
					using (var zip = ZipFile.OpenRead(path))
						foreach (var e in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
						{
							var entryName = e.FullName;
							entries[entryName.Replace('\\', '/').ToLowerInvariant()] = () =>
							{
								using (var z = ZipFile.OpenRead(path))
								using (var s = z.GetEntry(entryName).Open())
								using (var m = new MemoryStream()) { s.CopyTo(m); return m.ToArray(); }
							};
						}
				}
				catch (InvalidDataException) { entries = null; }
			}
			else entries = null;
			if (entries == null) { Debug.LogError("Unable to open archive file: " + path); return null; }
			return new AssetBundle { m_Entries = entries, name = Path.GetFileName(path) };
		}
		/// <summary>
		/// The load is done at once, and the request already holds the bundle, or null on failure,
		/// where Unity finishes it over later frames.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) }; }

		public string[] GetAllAssetNames() { return m_Entries.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray(); }

		string Find(string name)
		{
			if (name == null) return null;
			name = name.Replace('\\', '/').TrimStart('/').ToLowerInvariant();
			return GetAllAssetNames().FirstOrDefault(k => k == name || k.EndsWith("/" + name) || Path.GetFileNameWithoutExtension(k) == name);
		}

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		Object LoadAsset(string name, Type type)
		{
			var key = Find(name);
			if (key == null) return null;
			var bytes = m_Entries[key]();
			Object asset;
			if (type == typeof(AudioClip)) asset = WavReader.Read(bytes, key);
			else if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(bytes);
			else return null;
			if (asset != null) asset.name = Path.GetFileNameWithoutExtension(key);
			return asset;
		}
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { m_Asset = LoadAsset(name, typeof(T)) }; }
		/// <summary>
		/// The argument is ignored and the bundle is only marked destroyed, where Unity also
		/// destroys the assets loaded from it when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}
}
