// Label, TextView and TextField on the stand-in engine: TextMesh text and clip values, glyph meshes, keyboard editing,
// drag scrolling through SWMain. Stand-in font: 100 px glyphs advance 60 px; a TextMesh line is 100 px; size/10 per px.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TextTests : EngineTest
{
	static Label FitLabel(float size, float width, float height)
	{
		// Fit mode with an upper-left anchor. From the stated metrics, a size of 1 makes each
		// glyph 6 wide, so a width of 36 holds six characters.
		var l = Label.Create("l", null, null, 1);
		l.characterSize = size;
		l.fitArea = true;
		l.textAnchor = TextAnchor.UpperLeft;
		l.width = width;
		l.height = height;
		return l;
	}

	static TextField Field(float size = 1)
	{
		var tf = new GameObject("tf").AddComponent<TextField>();
		tf.characterSize = size;
		return tf;
	}

	static TextView MakeTextView(string text, bool multiline = false, TextAlignment align = TextAlignment.Left)
	{
		var tv = new GameObject("tv").AddComponent<TextView>();
		tv.width = 350; tv.height = 70;
		tv.textAlignment = align;
		tv.multiline = multiline;
		tv.text = text;
		return tv;
	}

	[Fact]
	public void LabelShowsTextColourFontAndSizeOnItsTextMeshAndIsFound()
	{
		var font = new Font("Other");
		var l = Label.Create("title", "Hello", font, 30);
		l.textColor = Color.red;
		var tm = Tm(l);
		// The TextMesh gets a fontSize of 100 and a characterSize equal to the size passed in.
		Assert.Equal(("Hello", 100, 30f), (tm.text, tm.fontSize, tm.characterSize));
		Assert.Same(font, tm.font);
		Assert.Equal(Color.red, tm.color);
		Assert.Same(font.material.mainTexture, Mat(l).mainTexture);
		Assert.Equal("Swift/Font", Mat(l).shader.name);
		Assert.Same(l, Label.Find("title"));
	}

	[Fact]
	public void LabelFitAreaWrapsAtSpacesAndTrimsOverflowWithDots()
	{
		var l = FitLabel(1, 36, 70);
		l.text = "a bb cc ddd ee";
		// "a bb cc" would be seven characters, so the line breaks before " cc". The space stays at
		// the start of the next line. The label's own text is unchanged.
		Assert.Equal("a bb\n cc\n ddd\n ee", Tm(l).text);
		Assert.Equal("a bb cc ddd ee", l.text);
		l.trimTextWhenOverflow = true;
		l.height = 20;
		// With trimming on, the cut is marked by "...".
		Assert.Equal("a bb\n cc\n ddd...", Tm(l).text);
	}

	[Fact]
	public void LabelAutoResizeTextShrinksCharactersToFitTheArea()
	{
		var l = FitLabel(10, 200, 70);
		l.autoResizeText = true;
		l.text = "abcdefghij";
		// Ten glyphs at size 10 are 600 wide, so the size shrinks to 10 x 200 / 600. For "ab" the
		// 70 height limits instead: 10 x 70 / 100 = 7.
		Assert.Equal(10 * 200f / 600, Tm(l).characterSize, 4);
		l.text = "ab";
		Assert.Equal(7f, Tm(l).characterSize, 4);
	}

	[Theory]
	[InlineData(TextAnchor.UpperLeft, 0, -40, 50, -20, TextAlignment.Left)]
	[InlineData(TextAnchor.MiddleCenter, 20, -20, 0, 0, TextAlignment.Center)]
	[InlineData(TextAnchor.LowerRight, 40, 0, -50, 20, TextAlignment.Right)]
	public void LabelTextAnchorSetsClipRectColliderCentreAndAlignment(TextAnchor a, float r0, float r1, float cx, float cy, TextAlignment align)
	{
		var l = FitLabel(1, 100, 40);
		l.textAnchor = a;
		Assert.Equal(new Vector4(r0, r1, 0, 0), Mat(l).GetVector("_Rect"));
		// The collider is offset so the 100x40 box lies away from the anchor. Upper-left puts the
		// centre at (50, -20), middle-centre at the origin, and lower-right at (-50, 20).
		Assert.Equal(new Vector3(cx, cy, 0), l.GetComponent<BoxCollider>().center);
		Assert.Equal(align, Tm(l).alignment);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LabelNegativeSizeClampsToZero(bool setWidth)
	{
		var l = FitLabel(1, 100, 40);
		if (setWidth) l.width = -5; else l.height = -5;
		// A negative width or height acts as 0 in both the collider centre and _Rect.
		Assert.Equal(new Vector3(setWidth ? 0 : 50, setWidth ? -20 : 0, 0), l.GetComponent<BoxCollider>().center);
		Assert.Equal(new Vector4(0, setWidth ? -40 : 0, 0, 0), Mat(l).GetVector("_Rect"));
	}

	[Fact]
	public void PlainLabelKeepsItsTextWhenSized()
	{
		var l = Label.Create("l", "keep me");
		l.width = 300;
		l.height = 40;
		// Without fit mode, setting the size leaves the text unchanged.
		Assert.Equal("keep me", Tm(l).text);
	}

	[Fact]
	public void LabelTakesLocalizedTextSizeAndStyleByKey()
	{
		// Language is forced into an initialised French state with this data. The key "menu.play"
		// resolves through the nested objects, and the "fr_size" and "fr_style" entries are
		// applied.
		SetStatic(typeof(Language), "isInited", true);
		SetStatic(typeof(Language), "_currentLanguage", "fr");
		SetStatic(typeof(Language), "langJsonData", JSON.JsonDecode("{\"menu\":{\"play\":{\"en\":\"Play\",\"fr\":\"Jouer\",\"fr_size\":12,\"fr_style\":\"Bold\"}}}"));
		var l = Label.Create("l", "x");
		l.localizationKey = "menu.play";
		l.UpdateLocalization();
		Assert.Equal(("Jouer", 12f, FontStyle.Bold), (Tm(l).text, Tm(l).characterSize, Tm(l).fontStyle));
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	public void DragScrollsTheTextAndCoastsAfterRelease(int kind)
	{
		MakeCamera();
		const string text = "1\n2\n3\n4\n5\n6\n7\n8";
		Component c;
		if (kind == 0) { var l = FitLabel(2, 100, 30); l.text = text; c = l; }
		else if (kind == 1) { var tf = Field(3); tf.multiLine = true; tf.text = text; c = tf; }
		else c = MakeTextView(text, true);
		EngineLoop.Step();
		// The press lands 5 right of and 5 below the object's origin, inside its area.
		Vector2 p = Camera.main.WorldToScreenPoint(c.transform.position + new Vector3(5, -5, 0));
		Down(p);
		Move(p + new Vector2(0, 10));
		Move(p + new Vector2(0, 20));
		// After two 10-unit moves the offset reads 10. Half a second after release, coasting has
		// carried it to about 55.3.
		Assert.Equal(10f, Mat(c).GetFloat("_MoveYOffset"));
		Up();
		EngineLoop.Run(0.5f);
		Assert.Equal(55.3f, Mat(c).GetFloat("_MoveYOffset"), 1);
	}

	/// <summary>
	/// The top-left UV of the glyph at size 100 shows which character a quad draws.
	/// </summary>
	static Vector2 Uv(TextView tv, char ch) { CharacterInfo i; tv.font.GetCharacterInfo(ch, out i, 100, FontStyle.Normal); return i.uvTopLeft; }

	[Fact]
	public void TextViewBuildsAGlyphQuadPerCharacterAndAHiddenCursor()
	{
		var tv = MakeTextView("ab");
		var v = Verts(tv);
		var m = MeshOf(tv);
		// 0.55 world units per px: 'a' 0..33 wide, from 4 below the top down 55; 'b' next; the cursor before 'a'.
		Assert.Equal(new[] { new Vector3(0, -4, 0), new Vector3(33, -4, 0), new Vector3(33, -59, 0), new Vector3(0, -59, 0) }, v.Skip(4).Take(4));
		// Quad 0 (vertices 0 to 3) is left for the selection, and glyph quads start at vertex 4.
		// 'b' starts at 33, where 'a' ends.
		Assert.Equal(new Vector3(33, -4, 0), v[8]);
		Assert.Equal(new[] { Uv(tv, 'a'), Uv(tv, 'b') }, new[] { m.uv[4], m.uv[8] });
		Assert.Equal(Color.white, m.colors[4]);
		// With two glyphs the cursor quad is at vertex 12. It starts 3 left of the text and is
		// clear when not editing.
		Assert.Equal(new[] { new Vector3(-3, -4, 0), new Vector3(0, -59, 0) }, new[] { v[12], v[14] });
		Assert.Equal(Color.clear, m.colors[12]);
		Assert.Same(tv, TextView.Find("tv"));
	}

	[Theory]
	[InlineData("", "ab", false, false, "ab", 33)]
	[InlineData("ab", "", true, false, "\u2022\u2022", 33)]
	[InlineData("a\nb", "", false, false, "ab", 33)]
	[InlineData("ab cd", "", false, true, "ab c", 0)]
	public void TextViewShowsPlaceholderSecureDotsOrWrappedLines(string text, string placeHolder, bool secure, bool multiline, string shown, float lastX)
	{
		var tv = MakeTextView("", multiline);
		tv.width = 100;
		tv.placeHolder = placeHolder;
		tv.secure = secure;
		tv.text = text;
		var m = MeshOf(tv);
		// Quad k of the shown text starts at vertex 4 + 4k. For the wrapped row, three 33-wide
		// glyphs fit in 100, so 'c' opens the second line at x 0, 60 lower (-64).
		for (int k = 0; k < shown.Length; k++) Assert.Equal(Uv(tv, shown[k]), m.uv[4 + 4 * k]);
		int last = 4 + 4 * (shown.Length - 1);
		Assert.Equal(new Vector2(lastX, multiline ? -64 : -4), (Vector2)m.vertices[last]);
		// Placeholder text is grey and real text is white.
		Assert.Equal(text == "" ? Color.gray : Color.white, m.colors[4]);
	}

	[Theory]
	[InlineData(TextAlignment.Left, 0, 175)]
	[InlineData(TextAlignment.Center, -33, 0)]
	[InlineData(TextAlignment.Right, -66, -175)]
	public void TextViewAlignmentPlacesLinesAndTheTouchArea(TextAlignment align, float x, float centreX)
	{
		var tv = MakeTextView("ab", false, align);
		// "ab" is 66 wide. Centre alignment starts it at -33 and right alignment at -66, and the
		// 350 collider moves with it.
		Assert.Equal(x, Verts(tv)[4].x);
		Assert.Equal(new Vector3(centreX, -35, 0), tv.GetComponent<BoxCollider>().center);
		tv.textAlignment = TextAlignment.Left;
		Assert.Equal(0f, Verts(tv)[4].x);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TextViewEditsThroughTheKeyboardUntilDoneOrCancel(bool cancel)
	{
		var tv = MakeTextView("");
		var calls = new List<string>();
		tv.beginToEditDelegate += t => calls.Add("begin");
		tv.textChangedDelegate += t => calls.Add(t.text);
		tv.finishEditDelegate += t => calls.Add("end");
		tv.StartEditing();
		var kb = TouchScreenKeyboard.current;
		// With no text, the cursor is quad 1, and it turns yellow while editing.
		Assert.Equal(Color.yellow, MeshOf(tv).colors[4]);
		kb.text = "hi";
		EngineLoop.Run(0.3f);
		Assert.Equal(Uv(tv, 'i'), MeshOf(tv).uv[8]);
		// Done and cancel both end the edit: "end" is reported once and the cursor, now after two
		// glyphs at vertex 12, is clear again.
		if (cancel) kb.wasCanceled = true; else kb.done = true;
		EngineLoop.Run(0.1f);
		Assert.Equal(new[] { "begin", "hi", "end" }, calls);
		Assert.Equal(Color.clear, MeshOf(tv).colors[12]);
	}

	[Fact]
	public void TextViewExitEditingStopsTakingKeyboardText()
	{
		var tv = MakeTextView("");
		int ended = 0;
		tv.finishEditDelegate += t => ended++;
		tv.StartEditing();
		tv.ExitEditing();
		TouchScreenKeyboard.current.text = "x";
		EngineLoop.Run(0.3f);
		// ExitEditing ends the edit at once, and later keyboard text is ignored.
		Assert.Equal(("", 1), (tv.text, ended));
		Assert.Equal(Color.clear, MeshOf(tv).colors[4]);
	}

	[Fact]
	public void TextViewTapMovesTheCursorOpensTheKeyboardAndScrollsTheCursorLineIntoView()
	{
		MakeCamera();
		var tv = MakeTextView("a\nb\nc\nd", true);
		int began = 0;
		tv.beginToEditDelegate += t => began++;
		tv.scrollOffset = 100;
		EngineLoop.Step();
		// Scrolled by 100, a tap 30 below the top is nearest line 3 ('c', top at -124).
		Touch(At(2, -30));
		EngineLoop.Run(0.1f);
		Assert.Equal("a\nb\nc\nd", TouchScreenKeyboard.current.text);
		Assert.Equal(1, began);
		// Four line slots, then a, b, c, d, then the cursor.
		Assert.Equal(new Vector3(-3, -124, 0), Verts(tv)[32]);
		// The cursor line's bottom (124 + 55) meets the area's bottom (70).
		Assert.Equal(109f, tv.scrollOffset, 3);
	}

	[Fact]
	public void TextViewSelectionRowsStepAsTheTextLines()
	{
		var tv = MakeTextView("ab\ncd\nef", true);
		tv.selectRange = new SelectRange(1, 7);
		var v = Verts(tv);
		// Each selection row's vertex 3 meets the top of its line's first glyph, at vertices 12,
		// 20 and 28, since newlines take no quad. Their x values show the first row starting after
		// 'a'.
		Assert.Equal(new[] { v[12].y, v[20].y, v[28].y }, new[] { v[3].y, v[7].y, v[11].y });
		Assert.Equal(new[] { 33f, 0, 0 }, new[] { v[3].x, v[7].x, v[11].x });
	}

	[Fact]
	public void TextViewRebuildsShorterTextUnderAStaleSelectionAndDestroysTheOldMesh()
	{
		var tv = MakeTextView("abcdef");
		tv.selectRange = new SelectRange(1, 5);
		var old = MeshOf(tv);
		tv.text = "ab";
		EngineLoop.Step();
		// The replaced mesh is destroyed, so it compares equal to null.
		Assert.True(old == null);
		Assert.Equal(Uv(tv, 'b'), MeshOf(tv).uv[8]);
		// The selection row now runs from 'b' to the end of the text.
		Assert.Equal(33f, Verts(tv)[3].x);
	}

	[Theory]
	[InlineData("", false, false, 350, "name")]
	[InlineData("abc", true, false, 350, "\u2022\u2022\u2022")]
	[InlineData("a\nb", false, false, 350, "ab")]
	[InlineData("abcdefghij", false, false, 36, "abcd...")]
	[InlineData("abcdefghij", true, false, 36, "\u2022\u2022\u2022\u2022...")]
	[InlineData("a bb cc ddd ee", false, true, 36, "a bb\n cc\n ddd\n ee")]
	[InlineData("abc de fghijklmnopq", false, true, 36, "abc de\n fghij\nklmnop\nq")]
	public void TextFieldShowsPlaceholderSecureTrimmedOrWrappedText(string text, bool secure, bool multiLine, float width, string shown)
	{
		// At size 1 a width of 36 holds six characters. A single line that overflows keeps four
		// plus "...". Multi-line breaks at spaces, or within a word longer than a line, as
		// "klmnop" shows.
		var tf = Field();
		tf.placeHolder = "name";
		tf.secure = secure;
		tf.multiLine = multiLine;
		tf.width = width;
		tf.text = text;
		Assert.Equal(shown, Tm(tf).text);
		Assert.Equal(text == "" ? Color.grey : Color.white, Tm(tf).color);
	}

	[Fact]
	public void ScaledTextFieldTrimsOverflowAtItsScaledHeight()
	{
		var tf = Field();
		// With scale 2 the wrap and trim match the unscaled Label at the same width and height.
		tf.transform.localScale = new Vector3(2, 2, 1);
		tf.multiLine = true;
		tf.trimTextWhenOverflow = true;
		tf.width = 36;
		tf.height = 20;
		tf.text = "a bb cc ddd ee";
		Assert.Equal("a bb\n cc\n ddd...", Tm(tf).text);
	}

	[Fact]
	public void TextFieldSizeMovesTheTouchAreaAndClipRect()
	{
		var tf = Field();
		tf.width = 100;
		// The collider centre sits at half the width and minus half the height, and _Rect's y is
		// minus the height.
		Assert.Equal(50f, tf.GetComponent<BoxCollider>().center.x);
		tf.height = 40;
		Assert.Equal(new Vector3(50, -20, 0), tf.GetComponent<BoxCollider>().center);
		Assert.Equal(new Vector4(0, -40, 0, 0), Mat(tf).GetVector("_Rect"));
	}

	[Fact]
	public void TextFieldKeyboardEditingCallsBackWhenDone()
	{
		var sink = new GameObject("sink").AddComponent<Probe>();
		var tf = Field();
		tf.text = "";
		var calls = new List<string>();
		tf.BeginToEditDelegate += () => calls.Add("begin");
		tf.TextChangedDelegate += () => calls.Add(tf.text);
		tf.EditDoneDelegate += () => calls.Add("done");
		tf.ShowKeyboard(sink.gameObject, "Done");
		var kb = TouchScreenKeyboard.current;
		kb.text = "hey";
		EngineLoop.Run(0.3f);
		// While editing, the typed text is followed by a colour tag.
		Assert.StartsWith("hey<color=#", Tm(tf).text);
		kb.done = true;
		EngineLoop.Run(0.1f);
		Assert.Equal(new[] { "begin", "hey", "done" }, calls);
		// When editing finishes, the sink receives the message named in ShowKeyboard.
		Assert.Equal(new[] { "Done" }, sink.got);
	}
}
