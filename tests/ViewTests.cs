/*
 * These tests exercise the engine's view components: quad, border-keeping and ellipse meshes,
 * material and shader choice, hiding, physics set-up, texture loading and fading, frame
 * animations, masks, image players, gestures and model buttons. Tex names every texture, and
 * Frames samples the shown texture each 1/60 s step and records its last letter, so animations
 * read as strings such as "abcO". Saved builds an inactive object so its fields are in place
 * before Awake runs. The test then calls SetActive(true) to trigger it. Camera, mesh, material and
 * touch helpers come from EngineTest.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

public class ViewTests : EngineTest
{
	/// <summary>
	/// The name matters because Frames identifies a texture only by the last letter of its name.
	/// </summary>
	static Texture2D Tex(string name, int w = 8, int h = 8) { return new Texture2D(w, h) { name = name }; }
	/// <summary>
	/// Trig-built ellipse vertices and divided UVs are not exact, so a distance under 1e-3 counts
	/// as equal. A Vector2 argument converts with z set to 0.
	/// </summary>
	static void Near(Vector3 e, Vector3 a) { Assert.True((e - a).magnitude < 1e-3f, e + " != " + a); }

	// An ImageView as a scene saves it: its material and fields stored before Awake runs.
	static ImageView Saved(Texture2D tex)
	{
		var go = new GameObject("saved");
		// Deactivating before adding components delays Awake, as a scene load would, until the
		// test has set the fields.
		go.SetActive(false);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Swift/TextureAlpha"));
		var iv = go.AddComponent<ImageView>();
		iv.texture = tex;
		return iv;
	}

	// Steps for the given seconds, noting each texture the material shows (last letter of its name, "-" when clear).
	static string Frames(Component c, float seconds)
	{
		var s = "";
		// A sample is taken before each step, so the first letter is the texture shown before any
		// update. The loop takes seconds × 60 + 1 samples.
		for (float t = 0; t <= seconds; t += 1f / 60f)
		{
			var n = Mat(c).mainTexture == View.clearTexture ? "-" : Mat(c).mainTexture.name.Substring(Mat(c).mainTexture.name.Length - 1);
			// Only changes are recorded, so a texture held for several frames counts once. The
			// same texture shown twice in a row also collapses into one letter.
			if (!s.EndsWith(n)) s += n;
			EngineLoop.Step();
		}
		return s;
	}

	[Theory]
	[InlineData(MeshType.Simple)]
	[InlineData(MeshType.Sprite)]
	public void QuadMeshFollowsSizeAndAnchor(MeshType type)
	{
		var v = View.Create("v");
		v.anchorPoint = new Vector2(0.25f, 0);
		v.width = 100;
		v.height = 40;
		v.meshType = type;
		// With anchor (0.25, 0), width 100 runs from −25 to 75 and height 40 from 0 to 40. Both
		// mesh types give the same quad.
		Assert.Equal(new[] { new Vector3(-25, 0, 0), new Vector3(-25, 40, 0), new Vector3(75, 40, 0), new Vector3(75, 0, 0) }, Verts(v));
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, MeshOf(v).triangles);
		v.transform.localPosition = new Vector3(7, 9, 0);
		v.zOrder = 5;
		// Bounds stay in local space, so the position change does not move them. The centre is
		// ((−25+75)/2, 40/2) = (25, 20), and zOrder 5 sets z.
		Assert.Equal(new Bounds(new Vector3(25, 20, 5), new Vector3(100, 40, 0)), MeshOf(v).bounds);
	}

	[Fact]
	public void ExtendableMeshKeepsFixedBordersAndTheirUVs()
	{
		var iv = ImageView.Create("nine", Tex("t", 100, 100));
		iv.extendFixedWidth = 10;
		iv.extendFixedHeight = 20;
		iv.width = 200;
		iv.height = 100;
		iv.meshType = MeshType.Extendable;
		var mesh = MeshOf(iv);
		var vs = mesh.vertices;
		// A 4×4 grid gives 16 vertices, and its 9 cells of two triangles give 54 indices. Rows run
		// from top (y 50) to bottom, so vertex 5 is the inner top-left corner, 10 units in and 20
		// units down.
		Assert.Equal(16, vs.Length);
		Assert.Equal(new Vector3(-100, 50, 0), vs[0]);
		Assert.Equal(new Vector3(-90, 30, 0), vs[5]);
		Assert.Equal(new Vector3(90, -30, 0), vs[10]);
		Assert.Equal(new Vector3(100, -50, 0), vs[15]);
		// The borders keep their texture share: 10 px of the 100 px texture is u 0.1, and 1 −
		// 20/100 gives v 0.8.
		Near(new Vector2(0.1f, 0.8f), mesh.uv[5]);
		Near(new Vector2(0.9f, 0.2f), mesh.uv[10]);
		Assert.Equal(54, mesh.triangles.Length);
	}

	[Theory]
	[InlineData(100, 50, true, 1.5f, 1f)]
	[InlineData(50, 100, true, 1f, 1.5f)]
	[InlineData(100, 50, false, 1f, 1f)]
	public void EllipseMeshAndItsRatioKeepingUVs(float w, float h, bool keepRatio, float u1, float v2)
	{
		var iv = ImageView.Create("e", Tex("t", 100, 100));
		iv.keepRatio = keepRatio;
		iv.ellipseFans = 4;
		iv.anchorPoint = Vector2.zero;
		iv.width = w;
		iv.height = h;
		iv.meshType = MeshType.Ellipse;
		var mesh = MeshOf(iv);
		Near(new Vector3(w / 2, h / 2, 0), mesh.vertices[0]);
		Near(new Vector3(w, h / 2, 0), mesh.vertices[1]);
		Near(new Vector3(w / 2, h, 0), mesh.vertices[2]);
		// Four fans give a centre vertex and four rim vertices. The last triangle closes the fan
		// back onto vertex 1.
		Assert.Equal(new[] { 0, 2, 1, 0, 3, 2, 0, 4, 3, 0, 1, 4 }, mesh.triangles);
		// With keepRatio the shorter side spans the texture and the longer side runs past it. For
		// 100×50, u at the right rim is 0.5 + 0.5 × (100/50) = 1.5. Without keepRatio it stays 1.
		Near(new Vector2(u1, 0.5f), mesh.uv[1]);
		Near(new Vector2(0.5f, v2), mesh.uv[2]);
	}

	[Fact]
	public void BackgroundColorGoesOnAPureColorMaterial()
	{
		var v = View.Create("v");
		v.backgroundColor = new Color(1, 0, 0, 0.5f);
		// The colour's alpha of 0.5 is kept on the material.
		Assert.Equal("Swift/PureColor", Mat(v).shader.name);
		Assert.Equal(new Color(1, 0, 0, 0.5f), Mat(v).color);
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, true)]
	[InlineData(false, false)]
	public void HiddenTurnsRendererAndColliderOffAndBack(bool twoD, bool viewEnabled)
	{
		var v = View.Create("v");
		if (twoD) v.gameObject.AddComponent<BoxCollider2D>(); else v.gameObject.AddComponent<BoxCollider>();
		Func<bool> colliderOn = () => twoD ? v.GetComponent<Collider2D>().enabled : v.GetComponent<Collider>().enabled;
		v.hidden = true;
		Assert.False(v.GetComponent<Renderer>().enabled);
		Assert.False(colliderOn());
		v.enabled = viewEnabled;
		v.hidden = false;
		Assert.True(v.GetComponent<Renderer>().enabled);
		// Showing the view again always turns the renderer back on, but the collider only when the
		// view itself is enabled.
		Assert.Equal(viewEnabled, colliderOn());
	}

	// The camera shows 768 units high, 1365.3 wide on a 1920x1080 screen; the view is 100x100, centred.
	[Theory]
	[InlineData(720, 0, true)]
	[InlineData(740, 0, false)]
	[InlineData(0, 440, false)]
	public void IsInScreenWhenAnyPartIsInTheCameraView(float x, float y, bool inside)
	{
		MakeCamera();
		var v = View.Create("v");
		v.width = v.height = 100;
		v.transform.position = new Vector3(x, y, 0);
		// The view's half width is 50 and the camera's right edge is about 682.7. At x 720 the
		// left edge of 670 is inside; at 740 it is 690 and outside. At y 440 the bottom edge of
		// 390 is above the top edge of 384.
		Assert.Equal(inside, v.isInScreen);
	}

	[Fact]
	public void CreateAndFindByName()
	{
		var v = View.Create("v1");
		var iv = ImageView.Create("i1", Tex("t", 30, 20), v.transform);
		var m = new GameObject("m1").AddComponent<Mask>();
		var model = Model.Create("model1");
		Assert.Same(v, View.Find("v1"));
		Assert.Same(iv, ImageView.Find("i1"));
		Assert.Same(v.transform, iv.transform.parent);
		Assert.Equal(30, iv.width);
		Assert.Same(m, Mask.Find("m1"));
		Assert.Same(model, Model.Find("model1"));
		Assert.Null(View.Find("none"));
		// Find is typed by component, so "v1" gives no ImageView. Creating with a texture takes
		// its width of 30.
		Assert.Null(ImageView.Find("v1"));
	}

	[Fact]
	public void ChangeAnchorPointKeepsTheViewWhereItIs()
	{
		var v = View.Create("v");
		v.width = 100;
		v.height = 50;
		v.transform.position = new Vector3(10, 20, 0);
		var before = v.GetComponent<Renderer>().bounds;
		v.ChangeAnchorPointWhileKeepPosition(Vector2.zero);
		// The default anchor is the centre. Moving it to zero shifts the position by (−50, −25),
		// giving (−40, −5), while the drawn bounds stay put.
		Assert.Equal(new Vector3(-40, -5, 0), v.transform.position);
		Assert.Equal(before, v.GetComponent<Renderer>().bounds);
	}

	[Theory]
	[InlineData(false, true, 0.3f)]
	[InlineData(true, true, 0.0942478f)]
	[InlineData(false, false, 1f)]
	public void AutoSetPhysicsWeighsTheBodyByItsCollider(bool circle, bool on, float mass)
	{
		var v = View.Create("v");
		var body = v.gameObject.AddComponent<Rigidbody2D>();
		if (circle) v.gameObject.AddComponent<CircleCollider2D>().radius = 20;
		else v.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(100, 40);
		v.autoSetPhysics = on;
		// Mass is the collider's area × 7.5e-5: a 100×40 box gives 4000 × 7.5e-5 = 0.3, and a
		// circle of radius 20 gives 1256.6 × 7.5e-5 ≈ 0.0942. With the option off the body keeps
		// mass 1, gravity scale 1 and drag 0.
		Assert.Equal(mass, body.mass, 4);
		Assert.Equal(on ? 300 : 1, body.gravityScale);
		Assert.Equal(on ? 2 : 0, body.drag);
	}

	// The rope hangs from the joint's connected anchor and ends at the joint's own anchor.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RopeIsDrawnFromConnectedAnchorToJoint(bool spring)
	{
		var rope = Tex("rope", 4, 16);
		var prefab = EngineLoop.CreatePrefab("hanging");
		var joint = spring ? (AnchoredJoint2D)prefab.AddComponent<SpringJoint2D>() : prefab.AddComponent<DistanceJoint2D>();
		joint.anchor = new Vector2(0, 10);
		joint.connectedAnchor = new Vector2(100, 110);
		prefab.AddComponent<View>().physicsLineTexture = rope;
		UnityEngine.Object.Instantiate(prefab);
		// One step lets the copy start up and create the "_physicalLine" object.
		EngineLoop.Step();
		var line = GameObject.Find("_physicalLine").GetComponent<PhysicalLine>();
		Assert.Same(rope, Mat(line).mainTexture);
		Assert.Equal(10, line.width);
		Near(new Vector3(100, 110, -1), line.transform.position);
		// The line sits at the connected anchor, 1 unit in front. Its local point one unit down
		// maps onto the joint's own anchor, so the line's local length spans the rope.
		Near(new Vector3(0, 10, -1), line.transform.TransformPoint(new Vector3(0, -1, 0)));
	}

	[Fact]
	public void TextureAndHighlightedTextureSwapOnTheMaterial()
	{
		Texture2D a = Tex("a"), b = Tex("b");
		var iv = ImageView.Create("i", a);
		iv.textureHighlighted = b;
		Assert.Same(a, Mat(iv).mainTexture);
		iv.highlighted = true;
		Assert.Same(b, Mat(iv).mainTexture);
		iv.highlighted = false;
		Assert.Same(a, Mat(iv).mainTexture);
		iv.texture = null;
		// A null texture shows the shared clear texture, never nothing.
		Assert.Same(View.clearTexture, Mat(iv).mainTexture);
	}

	[Theory]
	[InlineData(RenderMode.RGBA, "Swift/TextureAlpha")]
	[InlineData(RenderMode.RGBA_OPACITY, "Swift/TextureAlphaOpacity")]
	[InlineData(RenderMode.RGBA_SHADOW, "Swift/TextureAlphaShadow")]
	[InlineData(RenderMode.RGB_BG, "Swift/TextureBG")]
	[InlineData(RenderMode.RGBA_BG, "Swift/TextureAlphaBG")]
	[InlineData(RenderMode.RGBA_FRONT, "Swift/TextureAlphaFront")]
	[InlineData(RenderMode.RGBA_COLOR, "Swift/TextureAlphaColor")]
	[InlineData(RenderMode.RGBA_FADE, "Swift/TextureAlphaFade")]
	[InlineData(RenderMode.RGB, "Swift/Texture")]
	[InlineData(RenderMode.RGBA_BRIGHTNESS, "Swift/TextureAlphaBrightness")]
	[InlineData(RenderMode.CUSTOM, "My/Custom")]
	public void RenderModePicksTheShader(RenderMode mode, string shader)
	{
		var a = Tex("a");
		var iv = ImageView.Create("i", a);
		Mat(iv).shader = Shader.Find("My/Custom");
		iv.renderMode = mode;
		// RGBA keeps whatever shader the material already had, so it keeps the preset custom one.
		// Every other mode sets its own shader, and the texture survives the change.
		Assert.Equal(mode == RenderMode.RGBA ? "My/Custom" : shader, Mat(iv).shader.name);
		Assert.Same(a, Mat(iv).mainTexture);
	}

	[Fact]
	public void EffectValuesReachTheMaterial()
	{
		var iv = ImageView.Create("i", Tex("a"));
		iv.opacity = 0.3f;
		iv.brightness = 0.4f;
		iv.fadeLevel = 0.6f;
		iv.shadowOpacity = 0.7f;
		iv.shadowOffsetX = 0.1f;
		iv.shadowOffsetY = -0.2f;
		iv.shadowOffsetZ = 0.3f;
		iv.tintColor = Color.green;
		var m = Mat(iv);
		Assert.Equal(new[] { 0.3f, 0.4f, 0.6f, 0.7f, 0.1f, -0.2f, 0.3f }, new[] { "_Alpha", "_Brightness", "_FadeLevel", "_ShadowOpacity", "_XOffset", "_YOffset", "_ZOffset" }.Select(m.GetFloat));
		Assert.Equal(Color.green, m.color);
	}

	// A new material made for a render mode takes over the values that mode's shader uses.
	[Theory]
	[InlineData(RenderMode.RGBA_OPACITY, "_Alpha", 0.3f)]
	[InlineData(RenderMode.RGBA_FADE, "_FadeLevel", 0.6f)]
	[InlineData(RenderMode.RGBA_SHADOW, "_ShadowOpacity", 0.7f)]
	[InlineData(RenderMode.RGBA_COLOR, "_Color", 0.5f)]
	public void RenderModeChangeKeepsItsValues(RenderMode mode, string property, float value)
	{
		var iv = ImageView.Create("i", Tex("a"));
		iv.opacity = 0.3f;
		iv.fadeLevel = 0.6f;
		iv.shadowOpacity = 0.7f;
		iv.tintColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		// Clearing the shader makes the mode change build a new material, so the values set
		// earlier must be copied over. For _Color the red channel stands in for the tint.
		Mat(iv).shader = null;
		iv.renderMode = mode;
		Assert.Equal(value, property == "_Color" ? Mat(iv).color.r : Mat(iv).GetFloat(property));
	}

	[Theory]
	[InlineData(2, 0, 0, 100, 50)]
	[InlineData(0, 50, 50, 50, 25)]
	[InlineData(0, 400, 50, 100, 50)]
	public void SizeToFitTakesTheTextureSize(float scale, float maxW, float maxH, float w, float h)
	{
		var iv = ImageView.Create("i", Tex("a", 200, 100));
		iv.transform.localScale = new Vector3(3, 3, 1);
		if (scale > 0) iv.SizeToFit(scale); else iv.SizeToFit(new Vector2(maxW, maxH));
		// Scale 2 halves the 200×100 texture to 100×50. A 50×50 box limits by width, giving 50×25.
		// A 400×50 box limits by height, giving 100×50. The earlier scale of 3 is reset to 1.
		Assert.Equal(new Vector2(w, h), new Vector2(iv.width, iv.height));
		Assert.Equal(new Vector3(w / 2, h / 2, 0), Verts(iv)[2]);
		Assert.Equal(Vector3.one, iv.transform.localScale);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RepeatTilesTheTexture(bool repeat)
	{
		var iv = Saved(Tex("a", 20, 10));
		iv.isRepeat = repeat;
		iv.repeatX = 2;
		iv.repeatY = 3;
		iv.gameObject.SetActive(true);
		Assert.Equal(repeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp, iv.texture.wrapMode);
		Assert.Equal(repeat ? new Vector2(2, 3) : Vector2.one, Mat(iv).mainTextureScale);
		iv.SizeToFit();
		// The size multiplies the 20×10 texture by repeatX and repeatY whether or not repeat is
		// on.
		Assert.Equal(new Vector2(40, 30), new Vector2(iv.width, iv.height));
	}

	[Fact]
	public void SpriteSetsTheUVsOfItsRect()
	{
		var tex = Tex("sheet", 200, 100);
		// The cached material is cleared so the view builds a fresh one.
		SWMain._cachedMaterial = null;
		var iv = ImageView.Create("s");
		iv.meshType = MeshType.Sprite;
		iv.CreateMaterial();
		iv.spriteTexture = Sprite.Create(tex, new Rect(50, 25, 100, 50), Vector2.zero);
		Assert.Same(tex, Mat(iv).mainTexture);
		// The rect (50, 25, 100, 50) on a 200×100 sheet spans 0.25 to 0.75 both ways. The order is
		// bottom-left, top-left, top-right, bottom-right.
		Assert.Equal(new[] { new Vector2(0.25f, 0.25f), new Vector2(0.25f, 0.75f), new Vector2(0.75f, 0.75f), new Vector2(0.75f, 0.25f) },
			MeshOf(iv).uv);
		iv.SizeToFit();
		Assert.Equal(new Vector2(100, 50), new Vector2(iv.width, iv.height));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LoadTextureFadesInAndCachesHttpImages(bool http)
	{
		var png = Tex("p", 8, 4);
		png.SetPixel(0, 0, Color.red);
		var bytes = png.EncodeToPNG();
		var file = Path.Combine(Application.temporaryCachePath, "p.png");
		File.WriteAllBytes(file, bytes);
		int port = FreePort(), requests = 0;
		var server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		// A background thread serves the PNG and counts requests. Closing the listener makes
		// GetContext throw, which ends the thread.
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					var ctx = server.GetContext();
					Interlocked.Increment(ref requests);
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					ctx.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
		try
		{
			var url = http ? "http://127.0.0.1:" + port + "/p.png" : "file://" + file;
			var iv = ImageView.Create("i", Tex("old"));
			iv.LoadTexture(url, 40, 40);
			// Until loading finishes the clear texture is shown, not the old one.
			Assert.Same(View.clearTexture, Mat(iv).mainTexture);
			Assert.True(EngineLoop.RunUntil(() => iv.texture != null));
			Assert.Equal(Color.red, iv.texture.GetPixel(0, 0));
			// The 8×4 image is fitted into the 40×40 box, giving 40×20.
			Assert.Equal(new Vector2(40, 20), new Vector2(iv.width, iv.height));
			Assert.Equal("Swift/TextureAlphaOpacity", Mat(iv).shader.name);
			// The image fades in through the opacity shader, so alpha is still low at first and
			// reaches 1 after 0.3 s.
			Assert.True(Mat(iv).GetFloat("_Alpha") < 0.5f);
			EngineLoop.Run(0.3f);
			Assert.Equal(1f, Mat(iv).GetFloat("_Alpha"));
			// Only HTTP images go into the cache.
			Assert.Equal(http, TextureCache.LoadTexture(url) != null);
			if (!http) return;
			var second = ImageView.Create("j");
			second.LoadTexture(url);
			Assert.Equal(Color.red, second.texture.GetPixel(0, 0));
			Assert.Equal(RenderMode.RGBA, second.renderMode);
			// The cached load is immediate, keeps RGBA mode and makes no second request.
			Assert.Equal(1, requests);
		}
		finally { server.Close(); }
	}

	[Theory]
	[InlineData(ImageLoopType.ABAB, ImageLastFrame.Last, false, "abcbac")]
	[InlineData(ImageLoopType.AAA, ImageLastFrame.First, false, "abcabca")]
	[InlineData(ImageLoopType.ABAB, ImageLastFrame.Clear, true, "abcba-")]
	public void ImageAnimationPlaysFramesByLoopTypeAndEndsOnLastFrame(ImageLoopType loop, ImageLastFrame last, bool asList, string shown)
	{
		var frames = new[] { Tex("a"), Tex("b"), Tex("c") };
		var iv = ImageView.Create("i", Tex("O"));
		if (asList) iv.PlayImageAnimation(new ArrayList(frames), 0.1f, 2, last, loop);
		else iv.PlayImageAnimation(frames, 0.1f, 2, last, loop);
		// The last-frame setting decides what remains: the last frame 'c', the first 'a', or '-'
		// for clear. The ArrayList overload behaves like the array one.
		Assert.Equal(shown, Frames(iv, 1));
	}

	[Fact]
	public void StopAnimationPutsBackTheTexture()
	{
		var iv = ImageView.Create("i", Tex("O"));
		iv.PlayImageAnimation(new[] { Tex("a"), Tex("b") }, 0.1f, 9);
		EngineLoop.Run(0.15f);
		iv.StopAnimation();
		// Stopping midway brings back 'O', and it stays for the whole second.
		Assert.Equal("O", Frames(iv, 1));
	}

	[Theory]
	[InlineData("en", "e")]
	public void LocalizedTextureFollowsTheLanguage(string language, string shown)
	{
		Language.currentLanguage = language;
		var iv = Saved(null);
		iv.isLocalizeTexture = true;
		iv.localizeTextures = new[] { Tex("c"), Tex("e") };
		iv.gameObject.SetActive(true);
		// "en" shows the second texture, "e". Saved makes the choice happen at Awake.
		Assert.Equal(shown, Mat(iv).mainTexture.name);
	}

	[Theory]
	[InlineData(MaskType.Color, "Swift/Mask")]
	[InlineData(MaskType.Texture, "Swift/TextureAlphaMask")]
	public void MaskTypePicksColorOrTextureMask(MaskType type, string shader)
	{
		var tex = Tex("a");
		var m = new GameObject("m").AddComponent<Mask>();
		m.texture = tex;
		m.maskType = type;
		Assert.Equal(shader, Mat(m).shader.name);
		Assert.Equal(type == MaskType.Texture ? tex : null, Mat(m).mainTexture);
	}

	[Fact]
	public void MaskQuadSitsAtItsDepthAndFitsItsTexture()
	{
		var m = new GameObject("m").AddComponent<Mask>();
		var first = MeshOf(m);
		m.anchorPoint = Vector2.zero;
		m.width = 100;
		m.height = 50;
		m.depth = 30;
		// Depth 30 puts the quad at z −30.
		Assert.Equal(new[] { new Vector3(0, 0, -30), new Vector3(0, 50, -30), new Vector3(100, 50, -30), new Vector3(100, 0, -30) }, Verts(m));
		Assert.Equal(new Bounds(new Vector3(50, 25, -30), new Vector3(100, 50, 0)), MeshOf(m).bounds);
		// Each size change builds a new mesh, and the old one is destroyed, which Unity reports as
		// equal to null.
		Assert.True(first == null, "the replaced mesh is destroyed");
		m.texture = Tex("a", 256, 128);
		m.SizeToFit(2);
		// Scale 2 on 256×128 gives 128×64. Anchor zero puts the top-right corner there.
		Assert.Equal(new Vector3(128, 64, -30), Verts(m)[2]);
	}

	[Theory]
	[InlineData(false, false, false, "abcO")]
	[InlineData(true, false, false, "abcO")]
	[InlineData(false, true, true, "12")]
	public void ImagePlayerPlaysItsFramesOnItsView(bool onButton, bool fromResources, bool keepImage, string shown)
	{
		WriteResourceFrames();
		Component view = onButton ? (Component)Button.Create("b", Tex("O")) : ImageView.Create("i", Tex("O"));
		var player = view.gameObject.AddComponent<ImagePlayer>();
		player.keepImageOnStop = keepImage;
		player.timeBetweenFrames = 0.1f;
		if (fromResources) player.imagePath = "ViewTests/walk";
		else player.textureList = new[] { Tex("a"), Tex("b"), Tex("c") };
		player.Play();
		// The frames work the same on a button. Listed frames end on the original 'O' when the
		// image is not kept. The resource frames walk1 and walk2 read as "12" and stay on '2'.
		Assert.Equal(shown, Frames(view, 1));
	}

	[Fact]
	public void ImagePlayerStopEndsALoop()
	{
		var iv = ImageView.Create("i", Tex("O"));
		var player = iv.gameObject.AddComponent<ImagePlayer>();
		player.loop = true;
		player.keepImageOnStop = false;
		player.timeBetweenFrames = 0.1f;
		player.textureList = new[] { Tex("a"), Tex("b") };
		player.Play();
		Assert.Equal("abab", Frames(iv, 0.35f));
		player.Stop();
		// A loop keeps alternating until Stop, which puts back 'O'.
		Assert.Equal("O", Frames(iv, 1));
	}

	[Theory]
	[InlineData("ViewTests/walk", 2)]
	[InlineData("ViewTests/walk1", 2)]
	[InlineData("ViewTests/none", 0)]
	[InlineData("", 0)]
	public void NumberedFramesAreFoundFromOne(string path, int count)
	{
		WriteResourceFrames();
		var list = ImagePlayer.TextureListFromPath(path);
		// A base name with or without its trailing 1 finds the frames numbered from 1. A missing
		// or empty path may give null or an empty list; both count as 0.
		Assert.Equal(count, list == null ? 0 : list.Length);
		if (count > 0) Assert.Equal(new[] { "walk1", "walk2" }, list.Select(t => t.name));
	}

	void WriteResourceFrames()
	{
		// Writes two 2×2 PNGs, walk1 and walk2, where the resource helper points.
		for (int i = 1; i <= 2; i++) File.WriteAllBytes(Resource("ViewTests/walk" + i + ".png"), Tex("w", 2, 2).EncodeToPNG());
	}

	[Fact]
	public void SimpleAnimatorFlipsTexturesWhileEnabled()
	{
		var prefab = EngineLoop.CreatePrefab("anim");
		prefab.AddComponent<SimpleAnimator>().textures = new[] { Tex("a"), Tex("b"), Tex("c") };
		var anim = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<SimpleAnimator>();
		Assert.Equal("abca", Frames(anim, 0.65f));
		anim.enabled = false;
		// Disabling freezes the current frame, and re-enabling continues with the next one.
		Assert.Equal("a", Frames(anim, 1));
		anim.enabled = true;
		Assert.Equal("bc", Frames(anim, 0.3f));
	}

	static (GestureArea, Probe) Gesture()
	{
		MakeCamera();
		var probe = new GameObject("target").AddComponent<Probe>();
		var g = new GameObject("gesture").AddComponent<GestureArea>();
		// The area covers the whole 1366×768 camera view at depth 100. Events go to the probe's
		// object.
		g.transform.position = new Vector3(0, 0, 100);
		g.width = 1366;
		g.height = 768;
		g.slideDistance = 50;
		g.target = probe.gameObject;
		return (g, probe);
	}

	[Theory]
	[InlineData(1, 0, "Right")]
	[InlineData(-1, 0, "Left")]
	[InlineData(0, 1, "Up")]
	[InlineData(0, -1, "Down")]
	public void SwipeSendsItsOffsetsAndOneDirection(int dx, int dy, string direction)
	{
		var (g, probe) = Gesture();
		g.slideEvent = "OnOffset";
		g.slideDistanceEvent = "OnSlide";
		var c = new Vector2(960, 540);
		var d = new Vector2(dx, dy);
		Touch(c, c + d * 30, c + d * 70, c + d * 100, c + d * 100);
		// Offsets arrive on each move, while the direction is sent only once, between the second
		// and third offsets, though the touch keeps moving.
		Assert.Equal(new[] { (d * 30).x + "," + (d * 30).y, (d * 70).x + "," + (d * 70).y, direction, (d * 100).x + "," + (d * 100).y }, probe.got);
	}

	[Theory]
	[InlineData(0f, 1)]
	[InlineData(0.3f, 2)]
	public void SwipesWithinTheLockTimeCountOnce(float pause, int directions)
	{
		var (g, probe) = Gesture();
		g.slideDistanceEvent = "OnSlide";
		var c = new Vector2(960, 540);
		Touch(c, c + new Vector2(80, 0), c + new Vector2(80, 0));
		EngineLoop.Run(pause);
		Touch(c, c + new Vector2(80, 0), c + new Vector2(80, 0));
		// A second swipe right away is ignored, but one after a 0.3 s pause counts.
		Assert.Equal(directions, probe.got.Count);
	}

	[Theory]
	[InlineData(5, true)]
	[InlineData(20, false)]
	public void TapPassesThroughToTheObjectUnderIt(float move, bool passes)
	{
		var (g, probe) = Gesture();
		var under = new GameObject("under").AddComponent<Probe>();
		under.gameObject.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
		under.transform.position = new Vector3(0, 0, 200);
		var c = new Vector2(960, 540);
		Touch(c, c + new Vector2(move, 0), c + new Vector2(move, 0));
		EngineLoop.Run(0.2f);
		// A 5-pixel move counts as a tap and reaches the collider behind the area, which gets
		// Down, Back and Up. A 20-pixel move does not. Either way the area's own collider is on
		// afterwards.
		Assert.Equal(passes ? new[] { "Down", "Back", "Up" } : new string[0], under.got);
		Assert.True(g.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void ModelCopyIsShownUnderAButton()
	{
		var prefab = EngineLoop.CreatePrefab("Robot");
		prefab.AddComponent<Animation>();
		var button = Button.Create("b", Tex("a"));
		button.modelGameObject = prefab;
		var model = button.model;
		model.scale = 2;
		button.modelGameObject = prefab;
		var copy = model.modelGameObject;
		Assert.Same(prefab, button.modelGameObject);
		Assert.Equal("_Robot", copy.name);
		// Setting the same prefab again leaves a single child copy, named with a leading
		// underscore. That copy carries the scale and supplies the animation.
		Assert.Single(model.transform.Cast<Transform>());
		Assert.Same(copy.transform, model.transform.Find("_Robot"));
		Assert.True(copy.activeInHierarchy);
		Assert.Same(copy.GetComponent<Animation>(), model.anim);
		Assert.Equal(new Vector3(2, 2, 2), copy.transform.localScale);
		button.modelGameObject = null;
		Assert.Null(button.model);
		// Clearing the prefab removes the model and destroys its copy.
		Assert.True(copy == null);
	}

	[Fact]
	public void ModelNodeWorksAsAButtonForTheMainCamera()
	{
		var cameraProbe = MakeCamera().AddComponent<Probe>();
		var node = new GameObject("node");
		node.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(-50, -50, -50), new Vector3(50, 50, 50) } };
		var button = node.AddComponent<ModelNodeButton>();
		button.pressEvent = "OnPress";
		// One step lets the button set itself up from the mesh before the touch.
		EngineLoop.Step();
		Touch(ScreenPoint(button));
		Assert.Equal(new[] { "press node" }, cameraProbe.got);
	}

	// A highlighted sprite on a texture of its own takes its UVs from that texture.
	[Fact]
	public void HighlightedSpriteTakesItsUVsFromItsOwnTexture()
	{
		var iv = ImageView.Create("s");
		iv.meshType = MeshType.Sprite;
		iv.spriteTexture = Sprite.Create(Tex("a", 100, 100), new Rect(0, 0, 50, 50), Vector2.zero);
		iv.spriteTextureHighlighted = Sprite.Create(Tex("b", 200, 100), new Rect(100, 50, 100, 50), Vector2.zero);
		iv.highlighted = true;
		// The rect (100, 50, 100, 50) on the 200×100 texture gives UVs from (0.5, 0.5) to (1, 1),
		// ignoring the first sprite's texture.
		Assert.Equal(new[] { new Vector2(0.5f, 0.5f), new Vector2(1, 1) }, new[] { MeshOf(iv).uv[0], MeshOf(iv).uv[2] });
	}
}
