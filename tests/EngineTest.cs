// Shared by every test: one static engine, reset before each test; the billing stand-in, started once,
// with the proxy setting pointing the app's fixed server URLs at it (loopback addresses bypass it).
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test-side only: the billing stand-in answering paid for the songs a test names.
public class PaidBillingServer : Billing.BillingServer
{
	public static readonly HashSet<string> paidSongs = new HashSet<string>();
	protected override bool IsPaid(string songId, string deviceUuid) { lock (paidSongs) return paidSongs.Contains(songId); }
}

public abstract class EngineTest : IDisposable
{
	public static readonly int billingPort;

	static EngineTest()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		billingPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		new PaidBillingServer().Start(billingPort);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + billingPort, true);
	}

	protected EngineTest()
	{
		EngineLoop.Reset();
		Application.runDataFolder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Application.systemLanguage = SystemLanguage.English;
		TouchScreenKeyboard.current = null;
		UnityToast.toasts.Clear();
		AndroidJavaObject.calls.Clear();
		lock (PaidBillingServer.paidSongs) PaidBillingServer.paidSongs.Clear();
		SWMain.locked = false;
		// A fresh app start: the classes' one-time setup and static caches as a new process has them.
		SetStatic(typeof(SWMain), "created", false);
		SetStatic(typeof(TextureCache), "_textureCacheData", null);
		SetStatic(typeof(AppPrefs), "filePath", AppPath.documentPath + "/AppPrefs.json");
		SetStatic(typeof(AppPrefs), "_jd", null);
		SetStatic(typeof(Language), "isInited", false);
		SetStatic(typeof(Language), "langJsonData", null);
		SetStatic(typeof(Language), "_currentLanguage", null);
		SetStatic(typeof(MiStatInterfaceBridge), "miStatInterface", null);
	}

	protected static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	public virtual void Dispose()
	{
		UnityVideo.Stop();
		if (Network.isServer || Network.isClient) Network.Disconnect();
		EngineLoop.Reset();
	}

	// The main camera as a scene has it: orthographic, tagged MainCamera, with SWMain.
	protected static GameObject MakeCamera()
	{
		var go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>().orthographic = true;
		go.AddComponent<SWMain>();
		return go;
	}

	protected static Vector2 ScreenPoint(Component c) { return Camera.main.WorldToScreenPoint(c.transform.position); }

	// A finger down, optional moves, and up, one frame each, through SWMain.
	protected static void Touch(Vector2 from, params Vector2[] movesThenUp)
	{
		Input.InjectTouch(TouchPhase.Began, from);
		EngineLoop.Step();
		for (int i = 0; i < movesThenUp.Length; i++)
		{
			Input.InjectTouch(i == movesThenUp.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved, movesThenUp[i]);
			EngineLoop.Step();
		}
		if (movesThenUp.Length == 0)
		{
			Input.InjectTouch(TouchPhase.Ended, from);
			EngineLoop.Step();
		}
	}
}
