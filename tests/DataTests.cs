// TextureCache, JSON and JsonData, AppPrefs and Language: the data services, on files under the run's folders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DataTests : EngineTest
{
	/// <summary>
	/// Fills a w×h texture with pixels that differ by index and seed, so a swapped, lost or resized
	/// pixel shows up in a pixel comparison; for example, seed 9 gives pixel 1 red 49 (9 + 40),
	/// green 7, blue 9 and alpha 255, with the byte casts wrapping larger sums.
	/// </summary>
	static Texture2D Pattern(int w, int h, byte seed)
	{
		var t = new Texture2D(w, h);
		t.SetPixels32(Enumerable.Range(0, w * h).Select(i => new Color32((byte)(seed + i * 40), (byte)(i * 7), seed, 255)).ToArray());
		return t;
	}

	/// <summary>
	/// Drops newlines so expected JSON can be written on one line, and turns a null decode result
	/// into the word "null", which is how the parse-failure cases below are matched.
	/// </summary>
	static string Compact(JsonData d) { return d == null ? "null" : d.JsonEncode().Replace("\n", ""); }

	// ---- TextureCache ----

	[Fact]
	public void TextureCache_saves_png_and_index_then_loads_it_back()
	{
		var tex = Pattern(3, 2, 9);
		TextureCache.SaveCacheData("http://host/a.png", tex);
		// The index file maps each URL to an object whose "file" entry names the PNG that was
		// written under the DownlaodTextureCache folder.
		var file = JsonData.ReadFromFile(AppPath.temporaryCachePath + "DownlaodTextureCache.json")["http://host/a.png"]["file"].ToString();
		Assert.True(File.Exists(AppPath.temporaryCachePath + "DownlaodTextureCache/" + file));

		// Clearing the static index makes LoadTexture read the index back from disk, as a new
		// process would, instead of using the copy SaveCacheData left in memory.
		SetStatic(typeof(TextureCache), "_textureCacheData", null);
		var back = TextureCache.LoadTexture("http://host/a.png");
		Assert.Equal(new Vector2(3, 2), TextureSizeUtil.GetOriginalTextureSize(back));
		Assert.Equal(tex.GetPixels32(), back.GetPixels32());
		// A URL that was never saved gives null rather than throwing.
		Assert.Null(TextureCache.LoadTexture("http://host/b.png"));
	}

	[Fact]
	public void TextureCache_saving_a_cached_url_again_overwrites_its_file()
	{
		// The same URL is saved twice with different sizes and pixels.
		TextureCache.SaveCacheData("u", Pattern(2, 2, 1));
		var newer = Pattern(4, 1, 200);
		TextureCache.SaveCacheData("u", newer);
		// Only one file remains in the cache folder, so the second save replaces the first entry's
		// file rather than adding a second one.
		Assert.Single(Directory.GetFiles(AppPath.temporaryCachePath + "DownlaodTextureCache/"));
		Assert.Equal(newer.GetPixels32(), TextureCache.LoadTexture("u").GetPixels32());
	}

	// ---- JSON and JsonData ----

	[Fact]
	public void Json_decodes_every_kind_and_encodes_back()
	{
		var d = JSON.JsonDecode("""{"s": "q\"b\\s\/\b\f\n\r\t\u00e9", "n": -1.5e3, "t": true, "f": false, "z": null, "a": [1, "x", [], {}], "o": {"k": "v"}}""");
		Assert.Equal("q\"b\\s/\b\f\n\r\té", d["s"].ToString());
		Assert.Equal(-1500, d["n"].ToDouble());
		Assert.True(d["t"].ToBool());
		Assert.False(d["f"].ToBool());
		// A JSON null keeps its key, but the indexer returns a C# null for it.
		Assert.True(d.ContainsKey("z"));
		Assert.Null(d["z"]);
		// ToStringArray gives numbers and strings as their text, but a nested array or object as a
		// label with its type and count, here both empty and so [0].
		Assert.Equal(new[] { "1", "x", "JsonData(Array)[0]", "JsonData(Object)[0]" }, d["a"].ToStringArray());
		Assert.Equal("v", d["o"]["k"].ToString());

		// Encoding and decoding again must keep the escaped string and, by the compact comparison,
		// the whole structure and key order.
		var back = JSON.JsonDecode(d.JsonEncode());
		Assert.Equal(d["s"].ToString(), back["s"].ToString());
		Assert.Equal(Compact(d), Compact(back));
	}

	/// <summary>
	/// Whitespace between tokens is dropped on encoding, and an escaped surrogate pair joins into
	/// one character. A missing colon, an unclosed object, an unclosed string, a bad hex escape and
	/// a cut-off literal each make JsonDecode return null rather than throw.
	/// </summary>
	[Theory]
	[InlineData("""{"a": null, "b": 1}""", """{"a":null,"b":1}""")]
	[InlineData("[ null , true ]", "[null,true]")]
	[InlineData(" \"\\u0041\" ", "\"A\"")]
	[InlineData("\"\\ud83d\\ude00\"", "\"\U0001F600\"")]
	[InlineData("""{"a" 1}""", "null")]
	[InlineData("""{"a":1""", "null")]
	[InlineData("""["x""", "null")]
	[InlineData("""{"a":"\uZZZZ"}""", "null")]
	[InlineData("nul", "null")]
	public void Json_parses_values_and_fails_to_null(string json, string compact)
	{
		Assert.Equal(compact, Compact(JSON.JsonDecode(json)));
	}

	/// <summary>
	/// Mixes public fields with an auto-property so that ToObject is checked on both. Skipped is
	/// set on the sample but must be absent from the encoded object.
	/// </summary>
	public class Rec { public string Name; public int Id; public float W; public bool Skipped; public string Title { get; set; } }

	[Fact]
	public void JsonData_builds_from_values_and_reads_them_back_through_text()
	{
		var tex = Pattern(2, 3, 50);
		var d = new JsonData(JsonType.OBJECT);
		// Each value kind goes through its own JsonData constructor. Everything is then read back
		// from decoded text, so the conversions work on parsed values and not on the originals.
		d["rec"] = new JsonData(new Rec { Name = "n", Id = 3, W = 1.5f, Skipped = true, Title = "t" });
		d["enum"] = new JsonData(FontStyle.BoldAndItalic);
		d["col"] = new JsonData(new Color(1, 0.5f, 0.25f, 1));
		d["vec"] = new JsonData(new Vector3(1.5f, -2, 3));
		d["tex"] = new JsonData(tex);
		d["dict"] = new JsonData(new Dictionary<string, string> { { "k", "v" } });
		d["fdict"] = new JsonData(new Dictionary<string, float> { { "f", 0.5f } });
		d["ints"] = new JsonData(new List<int> { 1, 2 });
		d["bools"] = new JsonData(new[] { true, false });
		d["floats"] = new JsonData(new List<float> { 0.5f });

		var back = JSON.JsonDecode(d.JsonEncode());
		var rec = back["rec"].ToObject<Rec>();
		Assert.Equal(("n", 3, 1.5f, "t"), (rec.Name, rec.Id, rec.W, rec.Title));
		Assert.False(back["rec"].ContainsKey("Skipped"));
		Assert.Equal(FontStyle.BoldAndItalic, back["enum"].ToEnum<FontStyle>());
		// Colour and vector parts such as 0.25, 0.5 and 1.5 are exact in binary, so exact equality
		// holds after the text round trip.
		Assert.Equal(new Color(1, 0.5f, 0.25f, 1), back["col"].ToColor());
		Assert.Equal(new Vector3(1.5f, -2, 3), back["vec"].ToVector3());
		Assert.Equal(tex.GetPixels32(), back["tex"].ToTexture2D().GetPixels32());
		Assert.Equal("v", back["dict"]["k"].ToString());
		Assert.Equal(0.5f, back["fdict"]["f"].ToFloat());
		Assert.Equal(2, back["ints"][1].ToInt());
		Assert.False(back["bools"][1].ToBool());
		// A float list element read as a double is exactly 0.5, because 0.5 is exact in both
		// types.
		Assert.Equal(0.5, back["floats"][0].ToDouble());
	}

	[Fact]
	public void JsonData_numbers_keep_the_dot_in_a_comma_decimal_culture()
	{
		// The culture is process-wide and the assembly turns off parallel tests, so the saved
		// culture is restored in finally for the tests that run after this one.
		var culture = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so number text built with the current culture would
		// show 1.5 as "1,5".
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			var d = new JsonData(JsonType.OBJECT);
			d["n"] = new JsonData(new[] { 1.5f, 2f });
			d["s"] = new JsonData("2.5");
			d["col"] = new JsonData(new Color(1, 0.5f, 0.25f, 1));
			d["vec"] = new JsonData(new Vector3(1.5f, -2, 3));
			var back = JSON.JsonDecode(d.JsonEncode());
			// A parsed number's ToString must give "1.5" and not "1,5", and 2f must come back as
			// 2.
			Assert.Equal((1.5f, 2f, "1.5"), (back["n"][0].ToFloat(), back["n"][1].ToFloat(), back["n"][0].ToString()));
			// A JSON string holding "2.5" still converts to float and double under the comma
			// culture.
			Assert.Equal((2.5f, 2.5), (back["s"].ToFloat(), back["s"].ToDouble()));
			Assert.Equal(new Color(1, 0.5f, 0.25f, 1), back["col"].ToColor());
			Assert.Equal(new Vector3(1.5f, -2, 3), back["vec"].ToVector3());
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Theory]
	[InlineData("\"12\"", "int", "12")]
	[InlineData("-2.9", "int", "-2")]
	[InlineData("true", "int", "throws")]
	[InlineData("\"1.5\"", "float", "1.5")]
	[InlineData("\"1.5\"", "double", "1.5")]
	[InlineData("\"true\"", "bool", "throws")]
	[InlineData("5.0", "string", "5")]
	[InlineData("5.25", "string", "5.25")]
	[InlineData("{}", "strings", "throws")]
	[InlineData("\"bold\"", "enum", "Bold")]
	[InlineData("1", "enum", "throws")]
	[InlineData("1", "color", "throws")]
	[InlineData("1", "vector", "throws")]
	[InlineData("1", "texture", "throws")]
	[InlineData("{}", "key", "null")]
	[InlineData("[1]", "key", "throws")]
	[InlineData("{}", "index", "throws")]
	public void JsonData_converts_or_throws(string json, string to, string expected)
	{
		// Cases: "-2.9" to int gives -2 (truncated toward zero), 5.0 prints as "5", and "bold"
		// matches FontStyle.Bold regardless of case. A missing key on an object gives null, shown
		// as the text "null", while a string key on an array or an index on an object throws.
		var d = JSON.JsonDecode(json);
		// Each conversion is wrapped in a Func so that it runs inside the try below, not while the
		// switch is chosen.
		Func<object> convert = to switch
		{
			"int" => () => d.ToInt(), "float" => () => d.ToFloat(), "double" => () => d.ToDouble(), "bool" => () => d.ToBool(),
			"string" => () => d.ToString(), "strings" => () => d.ToStringArray(), "enum" => () => d.ToEnum<FontStyle>(),
			"color" => () => d.ToColor(), "vector" => () => d.ToVector3(), "texture" => () => d.ToTexture2D(),
			"key" => () => d["k"] ?? (object)"null", _ => () => d[0],
		};
		string got;
		// Results are printed in the invariant culture so that 1.5 reads "1.5". Every exception
		// type becomes "throws", so these cases do not check which exception is raised.
		try { got = Convert.ToString(convert(), System.Globalization.CultureInfo.InvariantCulture); } catch (Exception) { got = "throws"; }
		Assert.Equal(expected, got);
	}

	[Fact]
	public void JsonData_edits_arrays_and_objects()
	{
		var a = JSON.JsonDecode("""["a","b","c"]""");
		// After the move, the insert of x at 1, and the removal of index 0 and of the last item,
		// two entries remain. Setting index 1 then replaces the second, leaving x,y.
		a.MoveObject(0, 2);
		a.InsertToArray(1, new JsonData("x"));
		a.RemoveObjectAtIndex(0);
		a.RemoveLastObject();
		a[1] = new JsonData("y");
		Assert.Equal("x,y", string.Join(",", a.Cast<JsonData>().Select(j => j.ToString())));
		// Setting an index equal to the count throws rather than appending.
		Assert.Throws<Exception>(() => a[2] = new JsonData("z"));
		// The array holds two items, so the third RemoveLastObject runs on an empty array and must
		// not throw.
		a.RemoveLastObject(); a.RemoveLastObject(); a.RemoveLastObject();
		Assert.Equal(0, a.Count);

		var o = JSON.JsonDecode("""{"a":1,"b":2,"c":3}""");
		// MoveObject is only for arrays; on an object it throws.
		Assert.Throws<Exception>(() => o.MoveObject(0, 1));
		// Keys other than b are removed while o.keys is being looped over, and this must not
		// throw.
		foreach (string k in o.keys) if (k != "b") o.RemoveKey(k);
		Assert.Equal("""{"b":2}""", Compact(o));
		o.RemoveAllKeys();
		Assert.Equal(0, o.Count);
	}

	[Fact]
	public void Json_reads_and_writes_files_and_resources()
	{
		var path = Path.Combine(Application.persistentDataPath, "d.json");
		JSON.JsonDecode("""{"a":[1,2]}""").WriteToFile(path);
		Assert.Equal(2, JsonData.ReadFromFile(path)["a"][1].ToInt());
		// A missing file gives null from both file readers.
		Assert.Null(JsonData.ReadFromFile(path + "x"));
		Assert.Null(JSON.JsonDecodeFromFile(path + "x"));
		// A raw newline inside a JSON string makes JsonDecode throw, unlike the null failures
		// above, while both file readers catch the error and give null.
		File.WriteAllText(path, "\"a\nb\"");
		Assert.Throws<Exception>(() => JSON.JsonDecode(File.ReadAllText(path)));
		Assert.Null(JSON.JsonDecodeFromFile(path));
		Assert.Null(JsonData.ReadFromFile(path));

		// ReadFromResource takes the name without its .json extension, from the Resources folder
		// that the base class's Resource helper creates.
		File.WriteAllText(Resource("jsontest.json"), """{"k":"v"}""");
		Assert.Equal("v", JsonData.ReadFromResource("jsontest")["k"].ToString());
		Assert.Null(JSON.JsonDecodeFromResource("jsontest-none"));
		// For a missing resource, JSON.JsonDecodeFromResource gives null, but
		// JsonData.ReadFromResource throws NullReferenceException.
		Assert.Throws<NullReferenceException>(() => JsonData.ReadFromResource("jsontest-none"));
	}

	// ---- AppPrefs ----

	[Fact]
	public void AppPrefs_keeps_dotted_keys_in_its_file_across_a_reload()
	{
		// Dotted keys nest: "user.age" is stored as key age inside an object user, as the file
		// read shows.
		AppPrefs.SetInt("user.age", 7);
		AppPrefs.SetBool("user.vip", true);
		AppPrefs.SetFloat("user.score.best", 2.5f);
		AppPrefs.SetString("name", "Ann");
		AppPrefs.SetJsonData("list", new JsonData(new[] { "a", "b" }));
		Assert.Equal(7, JsonData.ReadFromFile(AppPath.documentPath + "AppPrefs.json")["user"]["age"].ToInt());

		// Clearing the cached data makes the getters reload AppPrefs.json, proving the values
		// reached the file.
		SetStatic(typeof(AppPrefs), "_jd", null);
		Assert.Equal((7, true, 2.5f, "Ann"), (AppPrefs.GetInt("user.age"), AppPrefs.GetBool("user.vip"), AppPrefs.GetFloat("user.score.best"), AppPrefs.GetString("name")));
		Assert.Equal("b", AppPrefs.GetJsonData("list")[1].ToString());
		Assert.True(AppPrefs.HasKey("user.score.best"));
		// user holds age, vip and score, so it has 3 keys; best sits one level deeper inside
		// score.
		Assert.Equal(3, AppPrefs.GetKeyCount("user"));
	}

	[Theory]
	[InlineData("a.b.c", false, 0)]
	[InlineData("user.none", false, 0)]
	[InlineData("user.age", true, 1)]
	[InlineData("user.score", true, 2)]
	public void AppPrefs_missing_keys_give_defaults(string key, bool has, int count)
	{
		// "a.b.c" has no a at all, and "user.none" lacks only its last part. "user.age" is a plain
		// value, counted as 1 key, and "user.score" is an object with two keys. Every missing key
		// returns the default passed to each getter.
		AppPrefs.SetInt("user.age", 7);
		AppPrefs.SetJsonData("user.score", JSON.JsonDecode("""{"best":1,"last":2}"""));
		Assert.Equal(has, AppPrefs.HasKey(key));
		Assert.Equal(count, AppPrefs.GetKeyCount(key));
		if (!has) Assert.Equal((5, true, 1.5f, "d"), (AppPrefs.GetInt(key, 5), AppPrefs.GetBool(key, true), AppPrefs.GetFloat(key, 1.5f), AppPrefs.GetString(key, "d")));
	}

	[Fact]
	public void AppPrefs_replaces_and_removes_values()
	{
		AppPrefs.SetInt("a", 1);
		AppPrefs.SetInt("a.b", 2);
		// A number stored at a does not stop a.b from being set and read.
		Assert.Equal(2, AppPrefs.GetInt("a.b"));
		// Setting a null JsonData deletes the key.
		AppPrefs.SetJsonData("a.b", null);
		Assert.False(AppPrefs.HasKey("a.b"));
		AppPrefs.SetString("s", "x");
		AppPrefs.DeleteAll();
		// The reload after DeleteAll shows that the file was cleared too, not only the cached
		// copy.
		SetStatic(typeof(AppPrefs), "_jd", null);
		Assert.False(AppPrefs.HasKey("s"));
	}

	[Fact]
	public void AppPrefs_exports_and_loads_data_and_bad_json_keeps_it()
	{
		AppPrefs.SetString("user.name", "Ann");
		var export = AppPrefs.ExportData();
		AppPrefs.DeleteAll();
		// ExportData gives text that LoadData accepts back after everything has been deleted.
		AppPrefs.LoadData(export);
		SetStatic(typeof(AppPrefs), "_jd", null);
		Assert.Equal("Ann", AppPrefs.GetString("user.name"));

		// The raw newline makes this text unparsable, so LoadData leaves the stored data
		// unchanged, as the reload shows.
		AppPrefs.LoadData("{\"user\":\"broken\nline\"}");
		SetStatic(typeof(AppPrefs), "_jd", null);
		Assert.Equal("Ann", AppPrefs.GetString("user.name"));
	}

	// ---- Language ----

	const string languageText = """{"Menu": {"title": {"cn": "标题", "en": "Title", "en_size": 40, "en_style": "Bold"}}, "only": {"cn": "仅"}, "bad": {"en": "x", "en_style": "Huge"}}""";

	[Fact]
	public void Language_updates_every_label_image_and_button()
	{
		File.WriteAllText(Resource("languagetext.json"), languageText);
		Texture2D cn = Pattern(1, 1, 1), en = Pattern(1, 1, 2);
		Label label = null; ImageView image = null; Button button = null;
		EngineLoop.RegisterScene("Menu", () =>
		{
			label = Label.Create("title", "?");
			image = ImageView.Create("flag");
			button = Button.Create("go");
		});
		Application.LoadLevel("Menu");
		// The $ prefix marks the key as relative to the scene name, so "$title" finds the
		// Menu.title entry.
		label.localizationKey = "$title";
		image.isLocalizeTexture = button.isLocalizeTexture = true;
		// The texture array is indexed by languageIndex, and the base class sets the system
		// language to English, giving index 1.
		image.localizeTextures = button.localizeTextures = new[] { cn, en };

		Language.UpdateLocalization();
		// The en entry sets the text, the size from en_size and the style from en_style.
		Assert.Equal(("Title", 40f, FontStyle.Bold), (label.text, label.characterSize, Tm(label).fontStyle));
		Assert.Same(en, Mat(image).mainTexture);
		Assert.Same(en, Mat(button).mainTexture);
	}

	[Theory]
	[InlineData(null, SystemLanguage.Chinese, "cn", 0)]
	[InlineData(null, SystemLanguage.English, "en", 1)]
	[InlineData(null, SystemLanguage.Japanese, "jp", 0)]
	[InlineData("en", SystemLanguage.Chinese, "en", 1)]
	public void Language_comes_from_prefs_or_the_system(string saved, SystemLanguage system, string language, int index)
	{
		// A language saved in PlayerPrefs wins over the system language. Japanese, which has no
		// entry of its own here, falls back to cn at index 0.
		if (saved != null) PlayerPrefs.SetString("language", saved);
		Application.systemLanguage = system;
		Assert.Equal((language, index), (Language.currentLanguage, Language.languageIndex));
	}

	[Theory]
	[InlineData(true, "Menu.title", "Title", 40f, FontStyle.Bold)]
	[InlineData(true, "only", "仅", -1f, FontStyle.Normal)]
	[InlineData(true, "bad", "x", -1f, FontStyle.Normal)]
	[InlineData(true, "Menu.none", "", -1f, FontStyle.Normal)]
	[InlineData(false, "Menu.title", "", 0f, FontStyle.Normal)]
	public void Language_looks_up_text_size_and_style(bool file, string key, string text, float size, FontStyle style)
	{
		// "only" has no en text and falls back to cn. A missing size gives -1 and an unknown style
		// name gives Normal. A missing key gives empty text, and with no language file the size is
		// 0 instead of -1.
		if (file) File.WriteAllText(Resource("languagetext.json"), languageText);
		Language.currentLanguage = "en";
		Assert.Equal((text, size, style), (Language.GetLocalizedText(key), Language.GetLocalizedSize(key), Language.GetLocalizedStyle(key)));
	}
}
