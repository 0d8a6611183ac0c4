// The karaoke app's jobs, through Main and SongItemsManager joined as the host's scene joins them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class KaraokeTests : EngineTest
{
	/// <summary>
	/// Prefix of the recorded Java bridge calls; Called and the host output checks join it to a
	/// method call text.
	/// </summary>
	const string MiStat = "com.dorrano.androidplugins.MiStatInterfaceBridge.";
	const KeyCode Ok = (KeyCode)10;
	Main main;
	UIAccessor ui;
	SongItemsManager songs;
	SongItemAccessor[] items;

	void Start()
	{
		// Half a second of frames lets start-up settle before Main is taken from the camera, the
		// UIAccessor from "root", and the song items in child order, so items[i] is song i.
		KaraokeScene.Build();
		EngineLoop.Run(0.5f);
		main = KaraokeScene.camera.GetComponent<Main>();
		ui = GameObject.Find("root").GetComponent<UIAccessor>();
		songs = UnityEngine.Object.FindObjectOfType<SongItemsManager>();
		items = songs.GetComponentsInChildren<SongItemAccessor>();
	}

	static void Press(KeyCode key, float settle = 0.5f)
	{
		// After the key, the engine runs for settle seconds so tweens finish. Shorter settles are
		// used where a state mid-transition is checked.
		Input.InjectKeyDown(key);
		EngineLoop.Run(settle);
	}

	Main.States State { get { return (Main.States)main.GetState(); } }
	/// <summary>
	/// Indices of the highlighted song items; it is empty when the highlight is on something else,
	/// such as the QR button.
	/// </summary>
	int[] Highlighted { get { return Enumerable.Range(0, items.Length).Where(i => items[i].Item.highlighted).ToArray(); } }
	/// <summary>
	/// Scales are rounded to three decimals so finished tweens compare exactly with 1 and 0.7.
	/// </summary>
	double[] Scales { get { return items.Select(s => Math.Round(s.Item.transform.localScale.x, 3)).ToArray(); } }
	/// <summary>
	/// The row moves left by unitWidth each time the highlight moves right.
	/// </summary>
	float RowX { get { return songs.transform.position.x; } }
	static bool On(Component c) { return c.gameObject.activeInHierarchy; }
	/// <summary>
	/// Reads the recorded calls under the list's lock.
	/// </summary>
	static bool Called(string call) { lock (AndroidJavaObject.calls) return AndroidJavaObject.calls.Contains(MiStat + call); }
	static bool Toasted(string text) { return UnityToast.toasts.Contains(text); }

	// Types on the open keyboard a frame before done, as a user does (TextView reads the text while it shows).
	static void Type(string text)
	{
		TouchScreenKeyboard.current.text = text;
		EngineLoop.Run(0.1f);
		TouchScreenKeyboard.current.done = true;
		EngineLoop.Run(0.5f);
	}

	void GoTo(int index)
	{
		// Moves right index times from the first song, with a short settle between presses.
		for (int i = 0; i < index; i++) Press(KeyCode.RightArrow, 0.3f);
	}

	// Job 1
	[Fact]
	public void StartInitialisesMiStatHighlightsFirstSongAndMarksLockedSongs()
	{
		var output = new StringWriter();
		var console = Console.Out;
		// The loading movie is reported on the console, so output is captured while the scene
		// starts and restored in finally even if Start throws.
		Console.SetOut(output);
		try { Start(); }
		finally { Console.SetOut(console); }

		Assert.True(Called("initializeMiStat(dev)"));
		Assert.True(Called("recordCountEvent(Launch_Count, 1.0.0)"));
		Assert.Contains("PlayFullScreenMovie: karaoke_loading.mp4", output.ToString());
		Assert.Equal(new[] { 0 }, Highlighted);
		// The highlighted item is full size and the rest are at 0.7.
		Assert.Equal(new[] { 1, 0.7, 0.7, 0.7, 0.7, 0.7 }, Scales);
		// Songs 0 and 1 are free, 2 and 3 carry the inactive mark, and 4 and 5 carry the unpaid
		// mark.
		Assert.Equal(new[] { null, null, songs.inactiveMark, songs.inactiveMark, songs.unpaidMark, songs.unpaidMark }, items.Select(s => s.Mark.texture));
		Assert.Equal(0f, RowX);
		Assert.EndsWith("v1.0.0", Label.Find("CopyRight").text);
		Assert.Equal(Main.States.Main, State);
	}

	// The host as the README starts it: input lines in, what it prints out.
	static string RunHost(string input)
	{
		var output = new StringWriter();
		// Both console streams are swapped for Host.Main's input lines and restored in finally;
		// the result is everything it printed.
		var (stdin, stdout) = (Console.In, Console.Out);
		Console.SetIn(new StringReader(input));
		Console.SetOut(output);
		try { Host.Main(); }
		finally { Console.SetIn(stdin); Console.SetOut(stdout); }
		return output.ToString();
	}

	// The engine answers from the machine, which has no network inside the tests' namespace.
	[Fact]
	public void HostStartedOfflineToastsAndQuits()
	{
		SetStatic(typeof(Application), "reachability", null);
		var output = RunHost("left\n");

		Assert.Equal(new[] { "网络不可用！" }, UnityToast.toasts);
		Assert.Contains("Application.Quit", output);
		// Offline, the host quits before printing any state line.
		Assert.DoesNotContain("state=", output);
	}

	// Job 2
	[Fact]
	public void BrowseMovesHighlightAndRowByKeysAndSwipes()
	{
		Start();
		Press(KeyCode.RightArrow);
		Assert.Equal(new[] { 1 }, Highlighted);
		// RowX is compared to one decimal because the row's slide may stop a little short of its
		// end.
		Assert.Equal(-SongItemsManager.unitWidth, RowX, 1);
		Assert.Equal(new[] { 0.7, 1, 0.7 }, Scales.Take(3));

		// A swipe acts like the arrow keys: true moves to the next song and false to the previous
		// one.
		KaraokeScene.Swipe(true);
		EngineLoop.Run(0.5f);
		Assert.Equal(new[] { 2 }, Highlighted);
		Assert.Equal(-2 * SongItemsManager.unitWidth, RowX, 1);

		KaraokeScene.Swipe(false);
		EngineLoop.Run(0.5f);
		Press(KeyCode.LeftArrow);
		Assert.Equal(new[] { 0 }, Highlighted);
		Assert.Equal(0f, RowX, 1);

		Press(KeyCode.UpArrow);
		// Up moves the highlight off the songs, and Down returns it to the same song without
		// leaving the QR button lit.
		Assert.Empty(Highlighted);
		Press(KeyCode.DownArrow);
		Assert.Equal(new[] { 0 }, Highlighted);
		Assert.False(ui.QRButton.highlighted);
	}

	[Fact]
	public void BrowseStopsAtBothEnds()
	{
		Start();
		Press(KeyCode.LeftArrow);
		Assert.Equal(new[] { 0 }, Highlighted);
		Assert.Equal(0f, RowX, 1);

		// Pressing past the end keeps the last song, with the row at -(n − 1) units; with 6 items
		// that is -5·unitWidth.
		GoTo(items.Length + 1);
		Assert.Equal(new[] { items.Length - 1 }, Highlighted);
		Assert.Equal(-(items.Length - 1) * SongItemsManager.unitWidth, RowX, 1);
		Assert.Equal(1f, items.Last().Item.transform.localScale.x, 3);
	}

	// Job 3
	[Fact]
	public void OkPlaysFreeSongThenLoadingHidesAndCompletionReturnsToMain()
	{
		Start();
		// The 0.05 s settle checks the state just after Ok, while loading is still up.
		Press(Ok, 0.05f);

		Assert.Equal(Main.States.PlayVideo, State);
		// The first song's id 1001 is used in the video URL.
		Assert.Equal("http://karaoke.belvator.example/songvideo/1001.mp4", UnityVideo.url);
		Assert.True(UnityVideo.isPlaying);
		Assert.True(On(ui.LoadingView));
		// The button blocker stays on for the whole play and is only cleared when the video
		// completes.
		Assert.True(ui.ButtonBlocker.activeInHierarchy);
		Assert.True(Called("recordCountEvent(Play_Count, 两只老虎)"));

		// Loading is still shown about 0.85 s after Ok and gone by about 1.25 s.
		EngineLoop.Run(0.8f);
		Assert.True(On(ui.LoadingView));
		EngineLoop.Run(0.4f);
		Assert.False(On(ui.LoadingView));

		EngineLoop.Run(UnityVideo.playSeconds);
		Assert.Equal(Main.States.Main, State);
		Assert.False(ui.ButtonBlocker.activeInHierarchy);
	}

	[Fact]
	public void BackDuringPlayStopsVideoAndReselectsSong()
	{
		Start();
		Press(Ok);
		// Arrow keys are ignored while a video plays.
		Press(KeyCode.LeftArrow);
		Assert.Equal(Main.States.PlayVideo, State);

		// Back stops playback, returns to Main with the played song highlighted again, and does
		// not raise the exit prompt toast.
		Press(KeyCode.Escape);
		Assert.False(UnityVideo.isPlaying);
		Assert.Equal(Main.States.Main, State);
		Assert.False(On(ui.LoadingView));
		Assert.Equal(new[] { 0 }, Highlighted);
		Assert.Empty(UnityToast.toasts);
	}

	[Fact]
	public void TappingItemPlaysCurrentSong()
	{
		Start();
		Press(KeyCode.RightArrow);
		// Tap plays the song that is highlighted, here the second one (1002).
		Assert.True(KaraokeScene.Tap("Item"));
		EngineLoop.Run(0.1f);

		Assert.Equal(Main.States.PlayVideo, State);
		Assert.Equal("http://karaoke.belvator.example/songvideo/1002.mp4", UnityVideo.url);
	}

	[Fact]
	public void FreeSongWithoutNetworkToastsAndDoesNotPlay()
	{
		Start();
		// With no network, the free song gets the same toast as the offline host start and never
		// starts playing.
		Application.internetReachability = NetworkReachability.NotReachable;
		Press(Ok);

		Assert.Equal(new[] { "网络不可用！" }, UnityToast.toasts);
		Assert.Equal(Main.States.Main, State);
		Assert.False(UnityVideo.isPlaying);
	}

	// Job 4
	[Theory]
	[InlineData("1234", "激活码错误！")]
	[InlineData("", null)]
	public void ActivationSongAsksForCodeAndRejectsOthers(string code, string toast)
	{
		Start();
		// Item 2 is the first song carrying the inactive mark; Ok opens the code panel instead of
		// playing it.
		GoTo(2);
		Press(Ok);
		Assert.Equal(Main.States.ActivePanelEnabled, State);
		Assert.True(On(ui.ActivePanel));
		var content = ui.ActivePanel.transform.GetChild(0);
		// The panel's content has finished scaling in to 1 by the time the key's settle ends.
		Assert.Equal(1f, content.localScale.x, 3);

		Press(Ok);
		Assert.True(TouchScreenKeyboard.visible);
		// While the keyboard shows, the content is lifted to y 700; typing done drops it back to
		// 0.
		Assert.Equal(700f, content.localPosition.y, 1);

		Type(code);
		// A wrong code gives the error toast, and an empty code gives none. Either way the song
		// stays marked and IsActive stays false.
		Assert.Equal(toast == null ? new string[0] : new[] { toast }, UnityToast.toasts);
		Assert.Equal(0f, content.localPosition.y, 1);
		Assert.Same(songs.inactiveMark, items[2].Mark.texture);
		Assert.False(AppPrefs.GetBool("IsActive", false));

		Press(KeyCode.Escape);
		Assert.Equal(Main.States.Main, State);
		Assert.False(On(ui.ActivePanel));
		Assert.Equal(new[] { 2 }, Highlighted);
		// Since nothing was unlocked, Ok on the same song reopens the panel.
		Press(Ok);
		Assert.Equal(Main.States.ActivePanelEnabled, State);
		Assert.False(UnityVideo.isPlaying);
	}

	// Job 5
	static string ServerUrl(string action, string songId)
	{
		using (var client = new HttpClient())
		{
			// The same form the app sends, posted to the test billing server, so Result is the
			// text each QR code must encode.
			var form = new FormUrlEncodedContent(new Dictionary<string, string> {
				{ "Action", action }, { "DeviceUUID", ProjectInfo.DeviceUUID }, { "Subject", "星光童年儿歌购买" },
				{ "SongId", songId }, { "TotalAmount", "0.99" } });
			var text = client.PostAsync("http://127.0.0.1:" + billingPort + "/karaoke/action.php", form).Result.Content.ReadAsStringAsync().Result;
			return JSON.JsonDecode(text)["Result"].ToString();
		}
	}

	void OpenPayPanel(int index)
	{
		GoTo(index);
		// A single step after the key, then waits rather than a fixed settle, because the QR codes
		// arrive after HTTP round trips.
		Input.InjectKeyDown(Ok);
		EngineLoop.Step();
		Assert.True(EngineLoop.RunUntil(() => On(ui.LoadingView)));
		Assert.True(EngineLoop.RunUntil(() => ui.AlipayQRCode.texture != null && ui.WechatQRCode.texture != null));
	}

	[Fact]
	public void UnpaidSongShowsQRCodesOfServerUrlsUntilBack()
	{
		Start();
		// Item 4 is song 1005, the first one carrying the unpaid mark.
		OpenPayPanel(4);

		Assert.Equal(Main.States.PayPanelEnabled, State);
		Assert.True(On(ui.PayPanel));
		Assert.False(On(ui.LoadingView));
		Assert.Equal(ServerUrl("GetAlipayQrcode", "1005"), Decode(ui.AlipayQRCode.texture));
		Assert.Equal(ServerUrl("GetWechatQrcode", "1005"), Decode(ui.WechatQRCode.texture));
		// Each QR code encodes its own action's result, so the two must differ.
		Assert.NotEqual(Decode(ui.AlipayQRCode.texture), Decode(ui.WechatQRCode.texture));
		Assert.False(UnityVideo.isPlaying);

		Press(KeyCode.Escape);
		Assert.Equal(Main.States.Main, State);
		Assert.False(On(ui.PayPanel));
		Assert.Equal(new[] { 4 }, Highlighted);
		// Marking 1005 paid after the panel closed produces no success toast in the next 2 s:
		// polling ended with the panel.
		EngineLoop.RunUntil(() => false, 1f);
		lock (PaidBillingServer.paidSongs) PaidBillingServer.paidSongs.Add("1005");
		EngineLoop.RunUntil(() => false, 2f);
		Assert.Empty(UnityToast.toasts);
	}

	[Fact]
	public void PaymentSeenByPollingUnlocksAndPlaysSong()
	{
		Start();
		OpenPayPanel(5);
		EngineLoop.RunUntil(() => false, 1f);
		Assert.Empty(UnityToast.toasts);

		// Item 5 is song 1006. The poll picks up the server's paid flag within 3 s.
		lock (PaidBillingServer.paidSongs) PaidBillingServer.paidSongs.Add("1006");
		Assert.True(EngineLoop.RunUntil(() => Toasted("购买成功！"), 3f));
		EngineLoop.Run(0.5f);
		Assert.Equal(Main.States.Main, State);
		Assert.False(On(ui.PayPanel));
		Assert.Null(items[5].Mark.texture);
		// Only the paid song loses its mark; item 4 is still unpaid.
		Assert.Same(songs.unpaidMark, items[4].Mark.texture);
		Assert.True(AppPrefs.GetBool("1006", false));
		Assert.True(Called("recordCountEvent(Purchase_Count, 小兔子乖乖)"));

		// With the server's paid list cleared, Ok still plays 1006, so the unlock is kept locally
		// by the 1006 pref.
		lock (PaidBillingServer.paidSongs) PaidBillingServer.paidSongs.Clear();
		Press(Ok);
		Assert.Equal(Main.States.PlayVideo, State);
		Assert.Equal("http://karaoke.belvator.example/songvideo/1006.mp4", UnityVideo.url);
	}

	[Fact]
	public void SongPaidOnServerPlaysWithoutPayPanel()
	{
		Start();
		// Paid on the server before Ok, the song plays without the pay panel.
		lock (PaidBillingServer.paidSongs) PaidBillingServer.paidSongs.Add("1005");
		GoTo(4);
		Input.InjectKeyDown(Ok);
		Assert.True(EngineLoop.RunUntil(() => UnityVideo.isPlaying));

		Assert.Equal("http://karaoke.belvator.example/songvideo/1005.mp4", UnityVideo.url);
		Assert.Equal(Main.States.PlayVideo, State);
		Assert.False(On(ui.PayPanel));
	}

	[Fact]
	public void UnreachableServerToasts()
	{
		Start();
		GoTo(4);
		var closed = new Uri("http://127.0.0.1:" + FreePort());
		// The default proxy is pointed at a closed port so the billing request fails. Its address
		// is restored in finally so later tests reach the server.
		var proxy = (WebProxy)HttpClient.DefaultProxy;
		var address = proxy.Address;
		proxy.Address = closed;
		try
		{
			Input.InjectKeyDown(Ok);
			Assert.True(EngineLoop.RunUntil(() => UnityToast.toasts.Count > 0));
		}
		finally { proxy.Address = address; }

		Assert.Equal(new[] { "网络不可用！" }, UnityToast.toasts);
		Assert.Equal(Main.States.Main, State);
		// A failed request leaves no loading view behind and returns to Main with the offline
		// toast.
		Assert.False(On(ui.LoadingView));
	}

	// Job 6
	[Fact]
	public void UpHighlightsQRButtonAndOkOpensQRPanelUntilBack()
	{
		Start();
		Press(KeyCode.RightArrow);
		// Up from song 1 moves the highlight to the QR button.
		Press(KeyCode.UpArrow);
		Assert.True(ui.QRButton.highlighted);
		Assert.Empty(Highlighted);

		Press(Ok);
		Assert.Equal(Main.States.QRPanelEnabled, State);
		Assert.True(On(ui.QRPanel));
		Assert.Equal(1f, ui.QRPanel.transform.GetChild(0).localScale.x, 3);
		Assert.False(UnityVideo.isPlaying);

		Press(KeyCode.Escape);
		Assert.Equal(Main.States.Main, State);
		Assert.False(On(ui.QRPanel));
		// Back reselects song 1, the song highlighted before Up, and Ok then plays it.
		Assert.Equal(new[] { 1 }, Highlighted);
		Assert.False(ui.QRButton.highlighted);
		Assert.Empty(UnityToast.toasts);

		Press(Ok);
		Assert.Equal(Main.States.PlayVideo, State);
	}

	[Fact]
	public void TappingQRButtonOpensAndBackgroundClosesQRPanel()
	{
		Start();
		Assert.True(KaraokeScene.Tap("qrButton"));
		EngineLoop.Run(0.3f);
		Assert.Equal(Main.States.QRPanelEnabled, State);
		Assert.True(On(ui.QRPanel));

		// Tapping the panel background closes it just as Back does, reselecting song 0.
		Assert.True(KaraokeScene.Tap("qrBgButton"));
		EngineLoop.Run(0.3f);
		Assert.Equal(Main.States.Main, State);
		Assert.False(On(ui.QRPanel));
		Assert.Equal(new[] { 0 }, Highlighted);
	}

	// Job 7
	[Theory]
	[InlineData(1.5f, true)]
	[InlineData(2.5f, false)]
	public void SecondBackWithinTwoSecondsQuits(float wait, bool quits)
	{
		Start();
		// The first Back in Main shows the exit prompt toast but does not quit.
		Press(KeyCode.Escape, 0.05f);
		Assert.Equal(new[] { "再按一次,退出程序!" }, UnityToast.toasts);
		Assert.False(EngineLoop.quitRequested);

		EngineLoop.Run(wait);
		// 1.5 s later the second Back quits with no new toast. After 2.5 s the prompt has expired,
		// so it shows again (2 toasts) and nothing quits.
		Press(KeyCode.Escape, 0.05f);
		Assert.Equal(quits, EngineLoop.quitRequested);
		Assert.Equal(quits ? 1 : 2, UnityToast.toasts.Count);
	}

	// Job 8
	[Fact]
	public void PauseStopsVideoAndEndsPageResumeStartsPage()
	{
		// Through the host's input lines; each step is a status line, then what the next line printed.
		var steps = RunHost("ok\npause\nresume\n").Split("state=").Skip(1).ToArray();
		Assert.Equal(3, steps.Length);
		Assert.StartsWith("PlayVideo", steps[0]);
		// steps[0] is the state after ok (PlayVideo) followed by pause's output: the video stopped
		// and the page ended.
		Assert.Contains("Video stopped", steps[0]);
		Assert.Contains(MiStat + "recordPageEnd()", steps[0]);
		// After pause the app is back in Main with 1001 highlighted and loading off. resume's
		// output starts the page again.
		Assert.StartsWith("Main highlighted=[1001 ", steps[1]);
		Assert.Contains("LoadingView=off", steps[1]);
		Assert.Contains(MiStat + "recordPageStart(MainActivity)", steps[1]);
		Assert.StartsWith("Main highlighted=[1001 ", steps[2]);
	}

	[Fact]
	public void PauseInQRPanelClosesItAndResumeReselectsSong()
	{
		Start();
		Press(KeyCode.UpArrow);
		Press(Ok);
		// Pausing with the QR panel open closes it and leaves nothing highlighted; resuming
		// reselects song 0.
		EngineLoop.ApplicationPause(true);
		EngineLoop.Run(0.3f);
		Assert.Equal(Main.States.Main, State);
		Assert.False(On(ui.QRPanel));
		Assert.Empty(Highlighted);

		EngineLoop.ApplicationPause(false);
		EngineLoop.Run(0.3f);
		Assert.Equal(new[] { 0 }, Highlighted);
	}

	[Fact]
	public void PauseBeforeFirstFrameOnlyEndsPage()
	{
		KaraokeScene.Build();
		// A pause before any frame only records the page end. Start-up then still reaches Main.
		EngineLoop.ApplicationPause(true);
		Assert.True(Called("recordPageEnd()"));
		EngineLoop.Run(0.3f);
		Assert.Equal(Main.States.Main, (Main.States)KaraokeScene.camera.GetComponent<Main>().GetState());
	}
}
