// Stand-ins for the device side of UnityEngine: SystemInfo, Handheld (movie playback logged),
// TouchScreenKeyboard (typed by the host or a test) and AndroidJavaObject (calls printed and recorded).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		// Stable for this machine and user.
		public static string deviceUniqueIdentifier
		{
			get { return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToString(); }
		}
	}

	public enum FullScreenMovieControlMode { Hidden = 3 }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("PlayFullScreenMovie: " + path);
			return true;
		}
	}

	public enum TouchScreenKeyboardType { Default }

	public class TouchScreenKeyboard
	{
		// ---- Stand-in API for the host and tests: the keyboard opened last; whoever plays the user sets its
		// text and then done (or wasCanceled). ----
		public static TouchScreenKeyboard current;

		public static bool hideInput;
		public static bool visible { get { return current != null && current.active; } }
		public string text { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }
		public bool active { get { return !done && !wasCanceled; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return current = new TouchScreenKeyboard { text = text ?? "" };
		}
	}

	public class AndroidJavaObject
	{
		// ---- Stand-in API for tests: every construction ("<init>") and Call so far, as "class.method(args)". ----
		public static readonly List<string> calls = new List<string>();

		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; Record("<init>", args); }
		public void Call(string methodName, params object[] args) { Record(methodName, args); }

		void Record(string method, object[] args)
		{
			var line = className + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")";
			lock (calls) calls.Add(line);
			Debug.Log("AndroidJavaObject " + line);
		}
	}
}
