// The host's part: what Unity does for the karaoke app. It builds the scene, runs the frame loop in
// real time, passes the remote's keys, touches and typed text in, and prints what the screen shows.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Host
{
	// Text typed on the open keyboard: TextView reads it while the keyboard shows, so done follows a frame later.
	static TouchScreenKeyboard typed;

	/// <summary>
	/// Console input is read on a background thread, so waiting for input never stops the frame
	/// loop. Commands are applied one at a time. The next command is taken only after the screen
	/// line for the previous one has been printed, 0.6 s after it was applied.
	/// </summary>
	public static void Main()
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line.Trim());
			// Marks the end of input. The loop then stops once the last command's screen line has
			// been printed.
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		KaraokeScene.Build();
		var clock = Stopwatch.StartNew();
		double last = 0, printAt = -1;
		// The loop stops when the app asks to quit. It also stops when input has ended and no
		// print is pending, so the last command still gets its screen line.
		while (!EngineLoop.quitRequested && !(lines.IsCompleted && printAt < 0))
		{
			string line;
			// While a print is pending (printAt is 0 or more), no new command is taken.
			if (printAt < 0 && lines.TryTake(out line))
			{
				Apply(line);
				printAt = clock.Elapsed.TotalSeconds + 0.6;
			}
			var now = clock.Elapsed.TotalSeconds;
			// Each frame's delta is the real time since the last frame, never less than 1 ms, so
			// no frame has zero length.
			EngineLoop.Step((float)Math.Max(now - last, 0.001));
			last = now;
			if (typed != null) { typed.done = true; typed = null; }
			if (printAt >= 0 && now >= printAt)
			{
				Console.WriteLine(Describe());
				printAt = -1;
			}
			// The 15 ms sleep keeps the loop to about 66 frames a second at most.
			Thread.Sleep(15);
		}
	}

	static void Apply(string line)
	{
		// While a keyboard is visible, the whole line becomes its text, even a command word such
		// as "left".
		if (TouchScreenKeyboard.visible)
		{
			typed = TouchScreenKeyboard.current;
			typed.text = line;
			return;
		}
		// The line is split into at most two parts, so a button name after "tap" keeps any spaces
		// it contains.
		var words = line.Split(new[] { ' ' }, 2);
		switch (words[0])
		{
		case "left": Input.InjectKeyDown(KeyCode.LeftArrow); break;
		case "right": Input.InjectKeyDown(KeyCode.RightArrow); break;
		case "up": Input.InjectKeyDown(KeyCode.UpArrow); break;
		case "down": Input.InjectKeyDown(KeyCode.DownArrow); break;
		case "ok": Input.InjectKeyDown((KeyCode)10); break;
		case "back": Input.InjectKeyDown(KeyCode.Escape); break;
		case "tap":
			// If no name is given or no button matches, "no button" is printed. printAt is still
			// set, so the screen line follows as usual.
			if (words.Length < 2 || !KaraokeScene.Tap(words[1])) Console.WriteLine("no button " + (words.Length < 2 ? "" : words[1]));
			break;
		// Any swipe that is not "swipe left" goes right, including a bare "swipe".
		case "swipe": KaraokeScene.Swipe(words.Length > 1 && words[1] == "left"); break;
		case "pause": EngineLoop.ApplicationPause(true); break;
		case "resume": EngineLoop.ApplicationPause(false); break;
		default: Console.WriteLine("unknown input: " + line); break;
		}
	}

	// One line of what the screen shows.
	public static string Describe()
	{
		// Song item i under the manager is paired with entry i of the SongsConfig resource, in the
		// order GetComponentsInChildren returns them. The highlighted field shows the first
		// highlighted item, else "QR button" if that button is highlighted, else "none".
		var main = KaraokeScene.camera.GetComponent<Main>();
		var ui = GameObject.Find("root").GetComponent<UIAccessor>();
		var manager = UnityEngine.Object.FindObjectOfType<SongItemsManager>();
		var songs = JSON.JsonDecodeFromResource("Configs/SongsConfig");
		var items = manager == null ? new SongItemAccessor[0] : manager.GetComponentsInChildren<SongItemAccessor>();
		var highlighted = Enumerable.Range(0, items.Length).Where(i => items[i].Item.highlighted)
			.Select(i => songs[i]["id"] + " " + songs[i]["name"]).FirstOrDefault() ?? (ui.QRButton.highlighted ? "QR button" : "none");
		// A mark is named by which of the manager's two blank textures it holds. Any other texture
		// shows as "other", and a missing one as "none".
		var marks = string.Join(" ", Enumerable.Range(0, items.Length).Select(i => songs[i]["id"] + ":" +
			(items[i].Mark.texture == null ? "none" : items[i].Mark.texture == manager.unpaidMark ? "unpaid" : items[i].Mark.texture == manager.inactiveMark ? "inactive" : "other")));
		// activeInHierarchy is used, so a part counts as off whenever any of its parents is
		// inactive.
		Func<Component, string> on = c => c.gameObject.activeInHierarchy ? "on" : "off";
		return string.Format("state={0} highlighted=[{1}] marks=[{2}] QRPanel={3} ActivePanel={4} PayPanel={5} LoadingView={6} alipayQR={7} wechatQR={8}",
			main.GetState(), highlighted, marks, on(ui.QRPanel), on(ui.ActivePanel), on(ui.PayPanel), on(ui.LoadingView),
			ui.AlipayQRCode.texture != null ? "set" : "unset", ui.WechatQRCode.texture != null ? "set" : "unset");
	}
}
