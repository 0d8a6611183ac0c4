// Stand-in for UnityEngine.PlayerPrefs: strings kept in PlayerPrefs.json under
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

		public static void SetString(string key, string value) { Prefs.strings[key] = value; Save(); }
		public static string GetString(string key, string defaultValue = "") { return Prefs.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void Save() { var p = Prefs; File.WriteAllText(storeFile, JsonSerializer.Serialize(p, options)); }
	}
}
