// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: assets loaded from the files in the
// output's Resources folder (.json/.txt/.bytes text, .png/.jpg textures, .asset JSON ScriptableObjects, .wav audio).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data = new byte[0];
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public string text { get { return Resources.DecodeText(data); } }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			foreach (var message in new[] { "Awake", "OnEnable" })
				MonoBehaviour.FindMethods(type, message).FirstOrDefault(m => m.GetParameters().Length == 0)?.Invoke(so, null);
			return so;
		}
	}

	public static class Resources
	{
		static readonly string[] extensions = { ".json", ".txt", ".bytes", ".png", ".jpg", ".asset", ".wav" };
		static readonly JsonSerializerOptions fieldOptions = new JsonSerializerOptions { IncludeFields = true };
		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			var full = Path.Combine(Folder, path);
			// A path that already ends in one of the listed extensions is tried as given. Unity's
			// Resources.Load expects the path without its extension.
			var candidates = extensions.Contains(Path.GetExtension(path).ToLowerInvariant()) ? new[] { full } : extensions.Select(e => full + e);
			foreach (var file in candidates)
			{
				if (!File.Exists(file)) continue;
				var asset = LoadFile(file);
				if (asset != null && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(asset))) return asset;
			}
			return null;
		}

		/// <summary>
		/// Any type but Font gives null in this stub, unlike Unity, which has other built-in
		/// resources such as meshes.
		/// </summary>
		public static Object GetBuiltinResource(Type type, string path) { return type == typeof(Font) ? Font.Default : null; }

		/// <summary>
		/// The operation is already done and nothing is unloaded, unlike Unity, which frees unused
		/// assets in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }

		static Object LoadFile(string file)
		{
			var name = Path.GetFileNameWithoutExtension(file);
			var ext = Path.GetExtension(file).ToLowerInvariant();
			var data = File.ReadAllBytes(file);
			switch (ext)
			{
				case ".png": case ".jpg":
					var tex = new Texture2D(2, 2);
					if (!tex.LoadImage(data)) { Debug.LogError("Resources: can't decode image " + file); return null; }
					tex.name = name;
					return tex;
				case ".asset": return LoadScriptableObject(file, name, DecodeText(data));
				case ".wav": return AudioClip.FromFile(name, data);
				default: return new TextAsset(name, data);
			}
		}

		// An .asset file is JSON: {"class": "<ScriptableObject subclass>", "<public field>": value, ...}.
		static Object LoadScriptableObject(string file, string name, string json)
		{
			using (var doc = JsonDocument.Parse(json))
			{
				var root = doc.RootElement;
				var className = root.TryGetProperty("class", out var c) ? c.GetString() : null;
				var so = ScriptableObject.CreateInstance(FindType(className));
				if (so == null) { Debug.LogError("Resources: " + file + " names no ScriptableObject class (" + className + ")"); return null; }
				foreach (var p in root.EnumerateObject())
				{
					var f = p.Name == "class" ? null : so.GetType().GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
					if (f != null) f.SetValue(so, JsonSerializer.Deserialize(p.Value.GetRawText(), f.FieldType, fieldOptions));
				}
				so.name = name;
				return so;
			}
		}

		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
		}

		internal static string DecodeText(byte[] data)
		{
			int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, bom, data.Length - bom);
		}
	}
}
