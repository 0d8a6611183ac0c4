// Stand-in for UnityEngine.Application: the run's data folders, reachability, language, version,
// level loading through the frame loop, OpenURL and Quit (logged). Also NetworkReachability and SystemLanguage.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Chinese, English, French, German, Japanese }

	public static class Application
	{
		// ---- Stand-in API for the host and tests ----
		/// Folder holding the run's data folders (Persistent, Cache, StreamingAssets, Data); each is created on first use.
		public static string runDataFolder = Path.Combine(AppContext.BaseDirectory, "RunData");
		/// The last URL passed to OpenURL.
		public static string lastOpenedURL;
		/// Answered from the machine (NotReachable when no interface but loopback is up) until code sets it.
		static NetworkReachability? reachability;
		public static NetworkReachability internetReachability
		{
			get { return reachability ?? (NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable); }
			set { reachability = value; }
		}
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		// ---- Unity's API ----
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0.0"; } }
		public static int targetFrameRate = -1;
		public static string persistentDataPath { get { return Folder("Persistent"); } }
		public static string temporaryCachePath { get { return Folder("Cache"); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }
		static string Folder(string name) { return Directory.CreateDirectory(Path.Combine(runDataFolder, name)).FullName; }

		public static string loadedLevelName { get { return EngineLoop.loadedLevel; } }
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
