// Stand-in for UnityEngine.PlayerPrefs: strings, ints and floats kept in PlayerPrefs.json under
// Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, string> strings = new Dictionary<string, string>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
		}
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		static Store store;
		static string storeFile;

		// Reloads when the data folder changed (a test may point Application.runDataFolder elsewhere).
		static Store Prefs
		{
			get
			{
				var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (store == null || file != storeFile)
				{
					storeFile = file;
					store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), options) : new Store();
				}
				return store;
			}
		}

		static void Set<T>(Dictionary<string, T> kind, string key, T value)
		{
			var p = Prefs;
			p.strings.Remove(key); p.ints.Remove(key); p.floats.Remove(key);
			kind[key] = value;
			Save();
		}
		static T Get<T>(Dictionary<string, T> kind, string key, T defaultValue) { return kind.TryGetValue(key, out var v) ? v : defaultValue; }

		public static void SetString(string key, string value) { Set(Prefs.strings, key, value); }
		public static void SetInt(string key, int value) { Set(Prefs.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(Prefs.floats, key, value); }
		public static string GetString(string key, string defaultValue = "") { return Get(Prefs.strings, key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(Prefs.ints, key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(Prefs.floats, key, defaultValue); }
		public static bool HasKey(string key) { var p = Prefs; return p.strings.ContainsKey(key) || p.ints.ContainsKey(key) || p.floats.ContainsKey(key); }
		public static void DeleteKey(string key) { var p = Prefs; p.strings.Remove(key); p.ints.Remove(key); p.floats.Remove(key); Save(); }
		public static void DeleteAll() { var p = Prefs; store = new Store(); Save(); }
		public static void Save() { var p = Prefs; File.WriteAllText(storeFile, JsonSerializer.Serialize(p, options)); }
	}
}
