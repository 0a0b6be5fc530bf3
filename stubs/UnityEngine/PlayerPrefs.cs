// Stand-in for Unity's UnityEngine.PlayerPrefs: a key/value store kept as JSON in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_File;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				var file = FilePath;
				if (s_Values != null && s_File == file) return s_Values;
				s_File = file;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(file))
				{
					try
					{
						foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
							s_Values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
					}
					catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
				}
				return s_Values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		/// <summary>
		/// Only Save writes the file; Unity also writes PlayerPrefs when the application quits, so
		/// changes not saved here are lost with the process.
		/// </summary>
		public static void Save()
		{
			var file = FilePath;
			var tmp = file + ".tmp";
			File.WriteAllText(tmp, JsonConvert.SerializeObject(Values, Formatting.Indented));
			File.Move(tmp, file, true);
		}
	}
}
