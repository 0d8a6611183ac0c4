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
using ZXing;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Test-side only: the billing stand-in answering paid for the songs a test names.
public class PaidBillingServer : Billing.BillingServer
{
	public static readonly HashSet<string> paidSongs = new HashSet<string>();
	protected override bool IsPaid(string songId, string deviceUuid) { lock (paidSongs) return paidSongs.Contains(songId); }
}

// The one message recorder: each message it gets is noted in got (with its sender's name or value where
// a test needs it); RPCs keep their arguments in args.
public class Probe : MonoBehaviour
{
	public List<string> got = new List<string>();
	public object[] args;
	public Texture2D rowTexture;
	void Press(Button b) { got.Add("Press"); }
	void Release(Button b) { got.Add("Release"); }
	void Double(Button b) { got.Add("Double"); }
	void Outside(Button b) { got.Add("Outside"); }
	void DragS(Button b) { got.Add("DragS"); }
	void DragM(Button b) { got.Add("DragM"); }
	void DragE(Button b) { got.Add("DragE"); }
	void In(Button b) { got.Add("In"); }
	void Out(Button b) { got.Add("Out"); }
	void Ev(Button b) { got.Add(b.name); }
	void OnPress(Button b) { got.Add("press " + b.name); }
	void Done() { got.Add("Done"); }
	void OnDown(Vector2 p) { got.Add("Down"); }
	void OnMove(Vector2 p) { got.Add("Move"); }
	void OnUp(Vector2 p) { got.Add("Up"); }
	void OnUpOutSide(Vector2 p) { got.Add("UpOut"); }
	void BackAnimation() { got.Add("Back"); }
	void StartAnimation() { got.Add("Start"); }
	void OnSlide(SlideDirection d) { got.Add(d.ToString()); }
	void OnOffset(Vector2 v) { got.Add(v.x + "," + v.y); }
	void OnPage(ScrollView sv) { got.Add("page" + sv.currentPage); }
	void SetupRow(TableViewCell c)
	{
		got.Add("row" + c.row);
		c.transform.Find("icon").GetComponent<ImageView>().texture = rowTexture;
	}
	void OnStart(Slider s) { got.Add("start"); }
	void Slid(Slider s) { got.Add("move " + s.progress); }
	void OnEnd(Slider s) { got.Add("end"); }
	[RPC] void Take(string s, int i, float f, Vector3 v, bool b, byte[] d, Texture2D t, JsonData j) { args = new object[] { s, i, f, v, b, d, t, j }; }
	[RPC] void Said(string s) { args = new object[] { s }; }
	[RPC] void SaidBy(string s, NetworkPlayer p) { args = new object[] { s, p }; }
}

public abstract class EngineTest : IDisposable
{
	public static readonly int billingPort;
	readonly List<string> written = new List<string>();

	static EngineTest()
	{
		billingPort = FreePort();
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
		foreach (var f in written) File.Delete(f);
	}

	// A loopback port nothing listens on.
	protected static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// The path of a file under the output's Resources folder (its folder made), deleted after the test.
	protected string Resource(string name)
	{
		var f = Path.Combine(AppContext.BaseDirectory, "Resources", name);
		Directory.CreateDirectory(Path.GetDirectoryName(f));
		written.Add(f);
		return f;
	}

	protected static Material Mat(Component c) { return c.GetComponent<Renderer>().sharedMaterial; }
	protected static Mesh MeshOf(Component c) { return c.GetComponent<MeshFilter>().sharedMesh; }
	protected static Vector3[] Verts(Component c) { return MeshOf(c).vertices; }
	protected static TextMesh Tm(Component c) { return c.GetComponent<TextMesh>(); }

	// The text of the QR code a texture shows (its pixels bottom row first, read top row first), or null.
	protected static string Decode(Texture2D texture)
	{
		int w = texture.width, h = texture.height;
		var pixels = texture.GetPixels32();
		var gray = new byte[w * h];
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
				gray[(h - 1 - y) * w + x] = (byte)((pixels[y * w + x].r + pixels[y * w + x].g + pixels[y * w + x].b) / 3);
		var result = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(gray, w, h, RGBLuminanceSource.BitmapFormat.Gray8));
		return result == null ? null : result.Text;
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
	protected static Vector2 At(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }

	// One frame each of a finger through SWMain: down, moved, and up (where it last was unless told).
	static Vector2 finger;
	protected static void Down(Vector2 p) { Input.InjectTouch(TouchPhase.Began, finger = p); EngineLoop.Step(); }
	protected static void Move(Vector2 p) { Input.InjectTouch(TouchPhase.Moved, finger = p); EngineLoop.Step(); }
	protected static void Up(Vector2? p = null) { Input.InjectTouch(TouchPhase.Ended, p ?? finger); EngineLoop.Step(); }

	// A finger down, optional moves, and up.
	protected static void Touch(Vector2 from, params Vector2[] movesThenUp)
	{
		Down(from);
		for (int i = 0; i < movesThenUp.Length - 1; i++) Move(movesThenUp[i]);
		Up(movesThenUp.Length == 0 ? from : movesThenUp[movesThenUp.Length - 1]);
	}
}
