// Indicators: ProgressView with its ProgressBar, Slider (dragged through SWMain), CircleProgressView,
// ActivityIndicatorView and PhysicalLine, each built as a scene holds it.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class IndicatorTests : EngineTest
{
	/// <summary>
	/// Two textures of different sizes, so the size checks can tell whether the background was
	/// sized from its own 200x20 texture or from the bar's 180x16 one.
	/// </summary>
	readonly Texture2D bg = new Texture2D(200, 20), fg = new Texture2D(180, 16);

	// The serialized values a scene holds, set before the view wakes (as Unity loads them).
	static void Saved(object o, string field, object value)
	{
		// The field is looked up on ProgressView, not on o's runtime type, because private fields
		// are only found on their declaring type; that lets a Slider passed here still get its
		// inherited fields.
		typeof(ProgressView).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
	}

	/// <summary>
	/// Each view starts at progress 0.5 and gets the bar texture, and the background texture only
	/// when asked.
	/// </summary>
	T Progress<T>(bool withBackground = true) where T : ProgressView
	{
		var go = new GameObject("progress");
		// With the object inactive, the component's Awake waits until the object is activated
		// below, so it sees the fields exactly as a loaded scene would.
		go.SetActive(false);
		var pv = go.AddComponent<T>();
		if (withBackground) Saved(pv, "_progressBGTexture", bg);
		Saved(pv, "_progressFGTexture", fg);
		Saved(pv, "_progress", 0.5f);
		go.SetActive(true);
		return pv;
	}

	/// <summary>
	/// Corner order of these UVs matches the vertex indices used in the checks: 0 and 1 at the
	/// start edge, 2 and 3 at the end edge.
	/// </summary>
	static Vector2[] Uv(Component c) { return MeshOf(c).uv; }

	// Normal mode crops the bar: x scale and UVs cut to the progress; reverse keeps the far end.
	[Theory]
	[InlineData(false, -90, 0, 0.25f)]
	[InlineData(true, 90, 0.75f, 1)]
	public void ProgressCropsTheBarFromItsSide(bool reverse, float edge, float u0, float u1)
	{
		var pv = Progress<ProgressView>();
		pv.reverseProgress = reverse;
		pv.progress = 0.25f;
		var bar = pv.progressBar;
		// Normal mode anchors the 180-wide bar at one edge of the 200-wide view. Unreversed, the
		// vertices run 0..180 from x -90, so scale 0.25 covers -90..-45. Reversed, they run
		// -180..0 from x 90, so it covers 45..90.
		Assert.Equal(new Vector3(edge, 0, -1), bar.transform.localPosition);
		Assert.Equal(0.25f, bar.transform.localScale.x);
		// The UVs are cut to match the scale: 0..0.25 shows the left quarter of the texture, and
		// 0.75..1 shows the right quarter when reversed.
		Assert.Equal(new[] { new Vector2(u0, 0), new Vector2(u0, 1), new Vector2(u1, 1), new Vector2(u1, 0) }, Uv(bar));
		var v = Verts(bar);
		Assert.Equal(reverse ? -180 : 0, v[0].x);
		Assert.Equal(reverse ? 0 : 180, v[2].x);
		Assert.True(bar.GetComponent<Renderer>().enabled);
	}

	// Extendable mode keeps the scale at 1 (whatever Normal mode left) and widens the bar, never
	// below its two fixed ends.
	[Theory]
	[InlineData(0.5f, 100, true)]
	[InlineData(0.04f, 20, true)]
	[InlineData(-1, 20, false)]
	public void ExtendableProgressWidensTheBar(float progress, float width, bool shown)
	{
		var pv = Progress<ProgressView>();
		// Setting 0.25 in Normal mode first leaves the x scale at 0.25, so the scale check below
		// proves that Extendable mode resets it.
		pv.progress = 0.25f;
		pv.extendableTexture = true;
		pv.maxWidth = 200;
		// Worked cases with maxWidth 200: 0.5 gives 100, 0.04 would give 8 but is held at 20, and
		// -1 clamps to 0, which also gives 20 but hides the renderer.
		pv.progress = progress;
		var bar = pv.progressBar;
		Assert.Equal(MeshType.Extendable, bar.meshType);
		Assert.Equal(Vector3.one, bar.transform.localScale);
		Assert.Equal(width, bar.width);
		// The mesh's span from vertex 0 to vertex 15 must equal width, so the mesh is rebuilt and
		// not just the property changed.
		Assert.Equal(width, Verts(bar)[15].x - Verts(bar)[0].x);
		Assert.Equal(shown, bar.GetComponent<Renderer>().enabled);
	}

	// After a switch the bar shows the current progress: Extendable by its width, Normal by its x scale.
	[Fact]
	public void SwitchingModeShowsTheCurrentProgress()
	{
		var pv = Progress<ProgressView>();
		pv.maxWidth = 200;
		pv.progress = 0.3f;
		pv.extendableTexture = true;
		// 0.3 × 200 = 60, compared to three decimals because the product is a float.
		Assert.Equal(60, pv.progressBar.width, 3);
		pv.progress = 0.5f;
		pv.extendableTexture = false;
		// Back in Normal mode the bar is restored to the full maxWidth, and the progress shows
		// through the x scale instead.
		Assert.Equal(200, pv.progressBar.width);
		Assert.Equal(0.5f, pv.progressBar.transform.localScale.x);
	}

	[Theory]
	[InlineData(1, 0.3f, 0.3f)]
	[InlineData(4, 0.7f, 0.75f)]
	[InlineData(1, 1.4f, 1)]
	[InlineData(1, -0.2f, 0)]
	public void ProgressIsClampedAndSnappedToBlocks(int blocks, float progress, float shown)
	{
		var pv = Progress<ProgressView>();
		pv.progressBlock = blocks;
		pv.progress = progress;
		// The property keeps the clamped value; only the drawn bar is snapped to blocks.
		Assert.Equal(Mathf.Clamp01(progress), pv.progress);
		// With 4 blocks, 0.7 is 2.8 blocks and is drawn as 3, giving 0.75. Values outside 0..1
		// clamp to 0 or 1 before snapping.
		Assert.Equal(shown, pv.progressBar.transform.localScale.x, 5);
		Assert.Equal(shown, Uv(pv.progressBar)[2].x, 5);
		// At zero progress the bar's renderer is turned off rather than drawing an empty mesh.
		Assert.Equal(shown > 0, pv.progressBar.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void SetProgressAnimatedTweensTheBar()
	{
		var pv = Progress<ProgressView>();
		pv.SetProgressAnimated(0.9f, 0.4f);
		// The tween runs from 0.5 to 0.9 over 0.4 s, so halfway through, at 0.2 s, it reads 0.7.
		// The bar's scale follows each frame.
		EngineLoop.Run(0.2f);
		Assert.Equal(0.7f, pv.progress, 2);
		Assert.Equal(0.7f, pv.progressBar.transform.localScale.x, 2);
		// Running past the duration must land exactly on the target, not overshoot.
		EngineLoop.Run(0.3f);
		Assert.Equal(0.9f, pv.progress, 5);
	}

	// The background is sized from its own texture, or from the bar's when it has none.
	[Theory]
	[InlineData(true, 2, 100, 10)]
	[InlineData(false, 1, 180, 16)]
	public void TexturesAndSizeToFit(bool withBackground, float s, float w, float h)
	{
		var pv = Progress<ProgressView>(withBackground);
		// SizeToFit divides the texture size by s: the 200x20 background at s 2 gives 100x10. With
		// no background, the 180x16 bar texture is used at s 1.
		pv.SizeToFit(s);
		var r = pv.GetComponent<Renderer>();
		// With no background texture, the view's own renderer stays off and its material has no
		// texture.
		Assert.Equal(withBackground, r.enabled);
		Assert.Same(withBackground ? bg : null, Mat(pv).mainTexture);
		Assert.Same(fg, Mat(pv.progressBar).mainTexture);
		Assert.Equal(new Vector3(-w / 2, -h / 2, 0), Verts(pv)[0]);
		Assert.Equal(new Vector3(w / 2, h / 2, 0), Verts(pv)[2]);
		// The bar's corner stays at (180, 8), the bar texture's full width and half its height,
		// whatever s is.
		Assert.Equal(new Vector3(180, 8, 0), Verts(pv.progressBar)[2]);
	}

	Slider MakeSlider(Probe t)
	{
		// A camera is needed for the touch positions to hit the slider.
		MakeCamera();
		// The slider is built like any progress view, so it starts at 0.5 with its knob at local x
		// 0, the middle of the 200-wide track.
		var s = Progress<Slider>();
		s.slideButtonTexture = new Texture2D(20, 20);
		s.target = t.gameObject;
		s.dragStartEvent = "OnStart";
		s.dragMoveEvent = "Slid";
		s.dragEndEvent = "OnEnd";
		// One frame lets the slider finish starting and create its SlideButton child before any
		// lookup or touch.
		EngineLoop.Step();
		return s;
	}

	[Theory]
	[InlineData(50, 40, 50, 0.75f)]
	[InlineData(300, 0, 100, 1)]
	[InlineData(-300, 0, -100, 0)]
	public void DraggingTheKnobSetsProgressAndTellsTarget(float x, float y, float knobX, float progress)
	{
		var t = new GameObject("t").AddComponent<Probe>();
		var s = MakeSlider(t);
		var knob = s.transform.Find("SlideButton");
		Assert.Equal(0, knob.localPosition.x);
		// The touch starts on the knob at the origin, then moves to and ends at (x, y). Only x
		// matters: 50 puts the knob at 50 and progress at (50 + 100) / 200 = 0.75, while 300 and
		// -300 clamp to the track ends ±100.
		Touch(At(0, 0), At(x, y), At(x, y));
		Assert.Equal(new Vector3(knobX, 0, -5), knob.localPosition);
		Assert.Equal(progress, s.progress);
		Assert.Equal(progress, s.progressBar.transform.localScale.x);
		// Each named event reaches the target once; the move event carries the new progress.
		Assert.Equal(new[] { "start", "move " + progress, "end" }, t.got);
		// Setting progress moves the knob too: 0.25 maps to -50, and 1.5 clamps to 1, which maps
		// to 100.
		s.progress = 0.25f;
		Assert.Equal(-50, knob.localPosition.x);
		s.progress = 1.5f;
		Assert.Equal(100, knob.localPosition.x);
	}

	static void Fan(CircleProgressView c, int i, float x, float y)
	{
		// Checks one fan vertex to three decimals, since the positions come from sin and cos.
		var v = Verts(c)[i];
		Assert.Equal(x, v.x, 3);
		Assert.Equal(y, v.y, 3);
	}

	// A 64x32 texture gives 64 slices; a quarter fans from the top through 16 of them.
	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, -1)]
	public void CircleProgressFansFromTheTopInItsDirection(bool reverse, int side)
	{
		var c = new GameObject("circle").AddComponent<CircleProgressView>();
		c.texture = new Texture2D(64, 32);
		// SizeToFit takes the 64x32 texture size, so the fan is an ellipse with x radius 32 and y
		// radius 16.
		c.SizeToFit();
		c.isReverse = reverse;
		c.progress = 0.25f;
		// 1.5 clamps to a full circle; going from 0.25 to a larger value makes the mesh grow.
		c.progress = 1.5f;
		// One centre vertex plus one rim vertex per slice: 1 + 64 = 65.
		Assert.Equal(65, Verts(c).Length);
		Fan(c, 0, 0, 0);
		// Each slice spans π/32, so rim vertex i sits (i − 1)·π/32 from the top at (side·32·sin,
		// 16·cos). Vertex 1 is the top, 9 is at π/4, 17 is at π/2 on the x axis. Reverse flips the
		// sign of x.
		Fan(c, 1, 0, 16);
		Fan(c, 9, side * 32 * Mathf.Sin(Mathf.PI / 4), 16 * Mathf.Cos(Mathf.PI / 4));
		Fan(c, 16, side * 32 * Mathf.Sin(15 * Mathf.PI / 32), 16 * Mathf.Cos(15 * Mathf.PI / 32));
		Fan(c, 17, side * 32, 0);
		// The first triangle winds centre, second rim vertex, first rim vertex.
		Assert.Equal(new[] { 0, 2, 1 }, MeshOf(c).triangles.Take(3));
		// Fitting the 2:1 fan into 16x16 gives 16x8, keeping the texture's aspect.
		c.SizeToFit(new Vector2(16, 16));
		Assert.Equal(16, c.width);
		Assert.Equal(8, c.height);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ActivityIndicatorSpinsWhileAnimating(bool hidesWhenStopped)
	{
		var go = new GameObject("spinner");
		go.SetActive(false);
		var a = go.AddComponent<ActivityIndicatorView>();
		// Set before activation, as a loaded scene would have it, so the renderer's starting state
		// follows it.
		a.hidesWhenStopped = hidesWhenStopped;
		go.SetActive(true);
		var r = a.GetComponent<Renderer>();
		Assert.Equal(!hidesWhenStopped, r.enabled);
		a.animating = true;
		Assert.True(r.enabled);
		// After 5/60 s of spinning, the z angle reads 270.
		EngineLoop.Run(5 / 60f);
		Assert.Equal(270, a.transform.localEulerAngles.z, 2);
		a.animating = false;
		// Stopping freezes the angle: a further 0.2 s leaves it at 270, and the renderer goes back
		// to its stopped visibility.
		EngineLoop.Run(0.2f);
		Assert.Equal(270, a.transform.localEulerAngles.z, 2);
		Assert.Equal(!hidesWhenStopped, r.enabled);
		Assert.False(a.animating);
	}

	// The rope runs from the connected anchor (world) to the joint's anchor on the hanging object.
	[Theory]
	[InlineData(true, 100, -100, false)]
	[InlineData(false, 0, 100, false)]
	[InlineData(true, -50, 0, true)]
	public void PhysicalLineJoinsTheAnchors(bool spring, float x, float y, bool repeat)
	{
		var go = new GameObject("weight");
		go.SetActive(false);
		// The weight is placed so that its anchor (5, -5) lands on world (x, y) with no rotation
		// or scale. For example, (95, -95) + (5, -5) = (100, -100).
		go.transform.position = new Vector3(x - 5, y + 5, 3);
		AnchoredJoint2D joint = spring ? (AnchoredJoint2D)go.AddComponent<SpringJoint2D>() : go.AddComponent<DistanceJoint2D>();
		joint.anchor = new Vector2(5, -5);
		var view = go.AddComponent<ImageView>();
		view.physicsLineTexture = new Texture2D(8, 25);
		view.physicalLineWidth = 6;
		view.isRepeatTexture = repeat;
		go.SetActive(true);
		// One frame lets the image view create its _physicalLine object from the joint.
		EngineLoop.Step();
		var line = GameObject.Find("_physicalLine").GetComponent<PhysicalLine>();
		var d = new Vector3(x, y, 0);
		// The line starts at the world origin, where the connected anchor is left at its default,
		// and sits at z 2 while the weight is at z 3.
		Assert.Equal(new Vector3(0, 0, 2), line.transform.position);
		Assert.Equal(6, line.width);
		// The line's local down axis points from the origin toward (x, y).
		var down = line.transform.rotation * Vector3.down;
		Assert.Equal(d.normalized.x, down.x, 4);
		Assert.Equal(d.normalized.y, down.y, 4);
		// Without repeat, the y scale stretches a unit-high line to the rope length. With repeat,
		// the height becomes the length and the 25-pixel-high texture tiles length / 25 times. For
		// (-50, 0) that is 50 long with a tiling of 2.
		Assert.Equal(repeat ? 1 : d.magnitude, line.transform.localScale.y, 3);
		Assert.Equal(repeat ? d.magnitude : 1, line.height, 3);
		Assert.Equal(repeat ? d.magnitude / 25 : 1, Mat(line).mainTextureScale.y, 3);
	}
}

