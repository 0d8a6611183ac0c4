// Stand-in for the Android video player plugin: logs the URL it plays; on the frame after Play it sends the
// prepared message to the callback object, and after playSeconds of game time the completed message, unless stopped.
using UnityEngine;

public static class UnityVideo
{
	public static float playSeconds = 5f;
	public static string url { get; private set; }
	public static bool isPlaying { get; private set; }
	static string callbackObject, completedMessage, preparedMessage;
	static float startTime;
	static int startFrame;
	static bool prepared;

	public static void InitVideo(string url, float x, float y, float width, float height) { UnityVideo.url = url; }

	public static void SetCallbackGameObject(string name, string completed, string prepared)
	{
		callbackObject = name;
		completedMessage = completed;
		preparedMessage = prepared;
	}

	public static void Play()
	{
		Debug.Log("Video: " + url);
		isPlaying = true;
		prepared = false;
		startTime = Time.time;
		startFrame = Time.frameCount;
		if (!EngineLoop.updaters.Contains(Tick)) EngineLoop.updaters.Add(Tick);
	}

	public static void Stop()
	{
		if (isPlaying) Debug.Log("Video stopped: " + url);
		isPlaying = false;
	}

	static void Tick()
	{
		if (!isPlaying) { EngineLoop.updaters.Remove(Tick); return; }
		if (!prepared && Time.frameCount > startFrame) { prepared = true; Send(preparedMessage); }
		if (isPlaying && Time.time - startTime >= playSeconds) { isPlaying = false; Send(completedMessage); }
	}

	static void Send(string message)
	{
		var go = GameObject.Find(callbackObject);
		if (go != null) go.SendMessage(message);
	}
}
