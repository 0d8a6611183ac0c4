// Stand-ins for Unity's Time, Input (keys and touches injected by the host or a test for one frame),
// Touch, KeyCode, Debug (to the console) and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static double now, real;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }
		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			now += deltaTime;
			real += dt;
			frameCount++;
		}
		internal static void Reset() { now = real = 0; deltaTime = 0; frameCount = 0; timeScale = 1f; }
	}

	public enum TouchPhase { Began, Moved, Ended = 3, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled;
		public Vector3 rotationRate;
		// Read-only in Unity; the stand-in device has no bias, so it reads the rate tests set.
		public Vector3 rotationRateUnbiased { get { return rotationRate; } }
	}

	public static class Input
	{
		static readonly List<KeyCode> pendingKeys = new List<KeyCode>(), keys = new List<KeyCode>();
		static readonly List<Touch> pendingTouches = new List<Touch>();
		static Touch[] frameTouches = new Touch[0];
		static readonly Gyroscope _gyro = new Gyroscope();
		public static bool multiTouchEnabled = true;
		public static Gyroscope gyro { get { return _gyro; } }

		/// Stand-in API for the host and tests: the key is down during the next frame.
		public static void InjectKeyDown(KeyCode key) { lock (pendingKeys) pendingKeys.Add(key); }
		/// Stand-in API for the host and tests: the touch is seen during the next frame.
		public static void InjectTouch(TouchPhase phase, Vector2 position)
		{
			lock (pendingTouches) pendingTouches.Add(new Touch { phase = phase, position = position });
		}

		internal static void BeginFrame()
		{
			lock (pendingKeys) { keys.Clear(); keys.AddRange(pendingKeys); pendingKeys.Clear(); }
			lock (pendingTouches) { frameTouches = pendingTouches.ToArray(); pendingTouches.Clear(); }
		}
		internal static void EndFrame() { keys.Clear(); frameTouches = new Touch[0]; }
		internal static void Clear() { lock (pendingKeys) pendingKeys.Clear(); lock (pendingTouches) pendingTouches.Clear(); EndFrame(); }

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
	}

	public enum KeyCode
	{
		Escape = 27, P = 112,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		JoystickButton0 = 330
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
