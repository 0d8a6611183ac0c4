// The small services: URLEncode, AbsolutePath, MethodUtil, Rhythm, AssetResource, MiStatInterfaceBridge and QRCodeHelper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class UtilityTests : EngineTest
{
	[Theory]
	[InlineData("a Z9/é\n", "a%20Z9%2f%c3%a9%0a")]
	public void URLEncode_percent_encodes_all_but_letters_and_digits(string text, string encoded)
	{
		// The one case covers a space, letters of both cases, a digit, a slash, a two-byte UTF-8
		// letter and a newline. Each UTF-8 byte becomes its own lowercase %xx escape, so é turns
		// into two escapes and the newline into %0a.
		Assert.Equal(encoded, URLEncode.Encode(text));
	}

	[Fact]
	public void AbsolutePath_puts_a_relative_name_under_the_documents_and_makes_its_folder()
	{
		// GetPath must also create the folders on the way to the file. The second assertion looks
		// under persistentDataPath, so the test holds only while documentPath and
		// persistentDataPath name the same root.
		var path = AbsolutePath.GetPath("songs/new/a.mp3");
		Assert.Equal(AppPath.documentPath + "songs/new/a.mp3", path);
		Assert.True(Directory.Exists(Path.Combine(Application.persistentDataPath, "songs", "new")));
	}

	[Theory]
	[InlineData("{cache}/abs/x.png", "{cache}/abs/x.png")]
	[InlineData(null, "")]
	public void AbsolutePath_keeps_absolute_names_and_gives_empty_for_none(string name, string expected)
	{
		// The placeholder is filled in at run time because the cache folder differs between
		// machines. A null name stays null here and must come back as an empty string, not null.
		name = name?.Replace("{cache}", Application.temporaryCachePath);
		Assert.Equal(expected.Replace("{cache}", Application.temporaryCachePath), AbsolutePath.GetPath(name));
		Assert.True(string.IsNullOrEmpty(name) || Directory.Exists(Path.GetDirectoryName(name)));
	}

	[Theory]
	[InlineData("Bezier", "GetPointAtTime")]
	[InlineData("NoSuchClass", null)]
	[InlineData(null, null)]
	public void MethodUtil_lists_a_classes_own_public_instance_methods(string className, string methods)
	{
		// Only the class's own methods are expected, so Bezier yields just GetPointAtTime. An
		// unknown class or a null name must give null rather than an empty list, which the join
		// distinguishes.
		var found = MethodUtil.GetObjectMethods(className);
		Assert.Equal(methods, found == null ? null : string.Join(",", found.Select(m => m.Name)));
	}

	class Listener : MonoBehaviour
	{
		/// <summary>
		/// Each beat is stored with the real time elapsed since start, so the test can check both
		/// the order of notes and when they came.
		/// </summary>
		public readonly List<(int note, float at)> beats = new List<(int, float)>();
		public float start;
		public AssetBundle bundle;
		void OnBeat(int note) { beats.Add((note, Time.realtimeSinceStartup - start)); }
		void OnBundle(AssetBundle b) { bundle = b; }
	}

	[Fact]
	public void Rhythm_calls_back_at_each_note_and_repeats()
	{
		var target = new GameObject("drum").AddComponent<Listener>();
		target.start = Time.realtimeSinceStartup;
		// 120 beats a minute, two beats a measure: notes on beats 1 and 2, then on beat 1.5 of the second measure.
		target.StartCoroutine(Rhythm.StartRhythm(target.gameObject, "OnBeat", new[] { new[] { 1f, 2f }, new[] { 1.5f } }, 120, 2));
		// At 120 beats a minute a beat lasts 0.5 s and a two-beat measure 1 s. That puts the notes
		// at 0, 0.5 and 1.25 s, then repeats 2 s later at 2, 2.5 and 3.25 s. The next repeat would
		// fall at 4 s, past the 3.5 s run. The range allows 1 ms early and 25 ms late to cover the
		// 10 ms step.
		EngineLoop.Run(3.5f, 0.01f);
		Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, target.beats.Select(b => b.note));
		var expected = new[] { 0, 0.5f, 1.25f, 2, 2.5f, 3.25f };
		for (int i = 0; i < expected.Length; i++) Assert.InRange(target.beats[i].at, expected[i] - 0.001f, expected[i] + 0.025f);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AssetResource_sends_a_streaming_assets_bundle_or_logs_the_failure(bool present)
	{
		if (present) File.WriteAllBytes(StreamingAssetsPath.path + "/songs.unity3d", System.Text.Encoding.ASCII.GetBytes("UnityFS\0\0\0\0\x06"));
		var target = new GameObject("loader").AddComponent<Listener>();
		// The failure shows only as a logged message, so console output is captured. The finally
		// block restores the writer for later tests.
		var log = new StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		try
		{
			AssetResource.LoadAssetBundle("songs.unity3d", target, "OnBundle");
			Assert.True(EngineLoop.RunUntil(() => target.bundle != null || log.ToString().Contains("Load Bundle Fail"), 5));
		}
		finally { Console.SetOut(console); }
		Assert.Equal(present, target.bundle != null);
	}

	[Fact]
	public void MiStat_records_reach_the_android_object_only_after_initialising()
	{
		// Reflection clears the static field so an object made by an earlier test cannot leak in.
		// A record before initialising must then reach no Java call at all.
		typeof(MiStatInterfaceBridge).GetField("miStatInterface", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		MiStatInterfaceBridge.RecordPageStart("Early");
		Assert.Empty(AndroidJavaObject.calls);

		MiStatInterfaceBridge.InitializeMiStat("tv");
		MiStatInterfaceBridge.InitializeMiStat("tv2");
		MiStatInterfaceBridge.RecordPageStart("Main");
		MiStatInterfaceBridge.RecordPageEnd();
		MiStatInterfaceBridge.RecordCountEvent("Play_Count", "song");
		const string c = "com.dorrano.androidplugins.MiStatInterfaceBridge.";
		// The Java object is constructed once, though initialising runs twice, and both initialise
		// calls are still forwarded. Later records follow in call order.
		Assert.Equal(new[] { c + "<init>()", c + "initializeMiStat(tv)", c + "initializeMiStat(tv2)", c + "recordPageStart(Main)", c + "recordPageEnd()", c + "recordCountEvent(Play_Count, song)" }, AndroidJavaObject.calls);
	}

	[Fact]
	public void QRCode_is_a_256_square_that_decodes_to_the_text()
	{
		var tex = QRCodeHelper.GenerateQRCode("https://pay.example/order?id=42");
		// The size is fixed at 256 by 256 for this text. Decode reads the texture back through the
		// base class helper.
		Assert.Equal((256, 256), (tex.width, tex.height));
		Assert.Equal("https://pay.example/order?id=42", Decode(tex));
	}
}
