// Stand-in for UnityEngine.Application: the run's data folders, reachability, language, version,
// level loading through the frame loop, OpenURL and Quit (logged). Also NetworkReachability and SystemLanguage.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		// ---- Stand-in API for the host and tests ----
		/// Folder holding the run's data folders (Persistent, Cache, StreamingAssets, Data); each is created on first use.
		public static string runDataFolder = Path.Combine(AppContext.BaseDirectory, "RunData");
		/// The last URL passed to OpenURL.
		public static string lastOpenedURL;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		// ---- Unity's API ----
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0.0"; } }
		public static int targetFrameRate = -1;
		public static string persistentDataPath { get { return Folder("Persistent"); } }
		public static string temporaryCachePath { get { return Folder("Cache"); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }
		static string Folder(string name) { return Directory.CreateDirectory(Path.Combine(runDataFolder, name)).FullName; }

		// Build indices in the order levels were first loaded.
		static readonly List<string> levels = new List<string>();
		public static string loadedLevelName { get { return EngineLoop.loadedLevel; } }
		public static int loadedLevel
		{
			get
			{
				if (!levels.Contains(EngineLoop.loadedLevel)) levels.Add(EngineLoop.loadedLevel);
				return levels.IndexOf(EngineLoop.loadedLevel);
			}
		}
		public static void LoadLevel(string name) { EngineLoop.LoadScene(name, false, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.LoadScene(name, false, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineLoop.LoadScene(name, true, true); }

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			lastOpenedURL = url;
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.quitRequested = true;
		}
	}
}
