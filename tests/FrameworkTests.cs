// SWMain, Tester, SWAnimator and SceneMgr on the stand-in engine.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The farthest local position its object reached.
public class FwTrack : MonoBehaviour
{
	/// <summary>
	/// Updated in LateUpdate with whichever local position lies farthest from the origin, so after
	/// a slide-in it holds the point the object started from.
	/// </summary>
	public Vector3 far;
	void LateUpdate() { if (transform.localPosition.magnitude > far.magnitude) far = transform.localPosition; }
}

/// <summary>
/// Makes Tester's protected hit, drag and call helpers reachable from the tests.
/// </summary>
public class FwTester : Tester
{
	public void Hit(string n) { HitButton(n); }
	public void Drag(string n, Vector3 to) { DragButton(n, to); }
	public void Call(string n) { CallButtonEvent(n); }
}

public class FrameworkTests : EngineTest
{
	public FrameworkTests()
	{
		// Most expected numbers below come from this 16:9 screen and the 384 orthographic size:
		// the view is 768 units tall and 1365.33 wide.
		Screen.SetResolution(1920, 1080, true);
		// SceneMgr's statics are not reset by the base constructor, so each test clears them here.
		SetStatic(typeof(SceneMgr), "changed", false);
		SetStatic(typeof(SceneMgr), "pushSceneRoots", null);
	}

	/// <summary>
	/// A 100-unit box collider, 2D or 3D, with a Probe that records the messages the object
	/// receives.
	/// </summary>
	static Probe Box(string name, Vector3 at, bool twoD = false)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		if (twoD) go.AddComponent<BoxCollider2D>().size = new Vector2(100, 100);
		else go.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		return go.AddComponent<Probe>();
	}

	[Theory]
	[InlineData(false, 0f, 384f)]
	[InlineData(true, 600f, 300f)]
	public void FirstCameraAwakeSetsUpTheApp(bool custom, float height, float size)
	{
		// Set to -1 first, so the later check for 60 shows that SWMain's Awake set it.
		Application.targetFrameRate = -1;
		var go = new GameObject("Main Camera");
		// The camera stays inactive while its fields are set, so SWMain's Awake runs on activation
		// with customSceneHeight and sceneHeight already in place. With a custom height of 600 the
		// size is 300 (half of it); otherwise it is 384.
		go.SetActive(false);
		go.tag = "MainCamera";
		go.AddComponent<Camera>().orthographic = true;
		var main = go.AddComponent<SWMain>();
		main.customSceneHeight = custom;
		main.sceneHeight = height;
		go.SetActive(true);
		Assert.Equal(size, Camera.main.orthographicSize);
		// A second camera with SWMain must not add a second SoundControl, hence the Single check.
		MakeCamera();

		var sound = GameObject.Find("SoundControl");
		Assert.NotNull(sound.GetComponent<SoundMgr>());
		Assert.NotNull(sound.GetComponent<AudioListener>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundMgr>());
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(new Vector3(0, 0, -7000), go.transform.position);
	}

	// Letters: A the pressed object, B another, E empty space; first is down, last is up, the rest moves.
	[Theory]
	[InlineData("AAA", false, false, "Down Move Back Up")]
	[InlineData("AEE", false, false, "Down Move Back Back UpOut")]
	[InlineData("ABAA", false, false, "Down Move Back Move Start Back Up")]
	[InlineData("AEE", true, false, "Down Move Back Up")]
	[InlineData("AAA", false, true, "")]
	public void TouchesReachTheObjectUnderTheFinger(string path, bool unrenderedLayer, bool locked, string expected)
	{
		// Traced from the expected events: a move that stays on A adds Move, leaving A adds Move
		// Back, and coming back adds Move Start. Lifting the finger over A adds Back Up, and
		// lifting it elsewhere adds Back UpOut. With A on a layer the camera culls, lifting
		// outside still reports Up, and while SWMain is locked nothing is sent.
		MakeCamera();
		var a = Box("A", Vector3.zero, unrenderedLayer);
		Box("B", new Vector3(300, 0, 0));
		if (unrenderedLayer) { a.gameObject.layer = 8; Camera.main.cullingMask = ~(1 << 8); }
		SWMain.locked = locked;
		var at = new Dictionary<char, Vector2> { { 'A', At(10, 0) }, { 'B', At(300, 0) }, { 'E', At(-300, 0) } };
		var moves = new List<Vector2>();
		foreach (var c in path.Substring(1)) moves.Add(at[c]);
		Touch(At(0, 0), moves.ToArray());
		Assert.Equal(expected, string.Join(" ", a.got));
	}

	/// <summary>
	/// The camera sits at z -7000, so the box with the lower z is nearer. Only the nearer hit gets
	/// Down Back Up, and the other gets nothing.
	/// </summary>
	[Theory]
	[InlineData(0f, -10f, "2D")]
	[InlineData(-10f, 0f, "3D")]
	public void TwoDHitWinsWhenNearerThanThreeDHit(float z3, float z2, string expected)
	{
		MakeCamera();
		Box("3D", new Vector3(0, 0, z3));
		Box("2D", new Vector3(0, 0, z2), true);
		Touch(At(0, 0));
		Assert.Equal("Down Back Up", string.Join(" ", GameObject.Find(expected).GetComponent<Probe>().got));
		Assert.Empty(GameObject.Find(expected == "2D" ? "3D" : "2D").GetComponent<Probe>().got);
	}

	[Fact]
	public void TesterHitsDragsAndCallsButtonsWithItsFinger()
	{
		MakeCamera();
		var probe = new GameObject("probe").AddComponent<Probe>();
		var ok = Button.Create("ok", new Texture2D(64, 64));
		ok.transform.position = new Vector3(100, 50, -10);
		ok.target = probe.gameObject;
		ok.releaseEvent = "Ev";
		var drag = Button.Create("drag", new Texture2D(64, 64));
		drag.dragable = true;
		var go = new GameObject("tester");
		go.SetActive(false);
		var tester = go.AddComponent<FwTester>();
		tester.fingerTexture = new Texture2D(30, 30);
		go.SetActive(true);
		// One frame lets the tester start and create its TEST_FINGER object.
		EngineLoop.Step();
		var finger = GameObject.Find("TEST_FINGER").transform;

		tester.Hit("ok");
		Assert.Equal(new[] { "ok" }, probe.got);
		// The finger moves to the button's x and y at z -5000.
		Assert.Equal(new Vector3(100, 50, -5000), finger.position);
		// An unknown name sends nothing and does not throw. Call then fires the release event
		// directly, so "ok" arrives a second time.
		tester.Hit("missing");
		tester.Call("ok");
		Assert.Equal(new[] { "ok", "ok" }, probe.got);
		tester.Drag("drag", new Vector3(300, -100, 0));
		Assert.Equal(300f, drag.transform.position.x, 1);
		Assert.Equal(-100f, drag.transform.position.y, 1);
		Assert.Equal(new Vector3(300, -100, -5000), finger.position);
	}

	// p: localPosition.x, s: localScale.x, r: localEulerAngles.z; the object starts at x 10, scale 2, 30 degrees.
	[Theory]
	[InlineData("MoveTo", 'p', 10f, 100f)]
	[InlineData("MoveBy", 'p', 10f, 15f)]
	[InlineData("MoveFrom", 'p', 100f, 10f)]
	[InlineData("ScaleTo", 's', 2f, 3f)]
	[InlineData("ScaleBy", 's', 2f, 3f)]
	[InlineData("ScaleUpIn", 's', .01f, 2f)]
	[InlineData("RotateTo", 'r', 30f, 90f)]
	[InlineData("RotateBy", 'r', 30f, 90f)]
	public void TransformAnimationsRunFromStartToEnd(string call, char prop, float start, float end)
	{
		// MoveBy adds 5 to 10, giving 15. ScaleBy adds 1 to 2, giving 3, and RotateBy adds 60 to
		// 30, giving 90. MoveFrom starts at the given 100 and returns to 10, and ScaleUpIn grows
		// from 0.01 to the object's scale of 2. Strictly between the values at 0.15 s and at the
		// end by 0.35 s, so each animation's length lies in that range.
		var mono = new GameObject("obj").AddComponent<Probe>();
		var t = mono.transform;
		t.localPosition = new Vector3(10, 20, 0);
		t.localScale = new Vector3(2, 2, 1);
		t.localRotation = Quaternion.Euler(0, 0, 30);
		switch (call)
		{
			case "MoveTo": SWAnimator.MoveTo(t, new Vector3(100, 0, 0)); break;
			case "MoveBy": SWAnimator.MoveBy(t.gameObject, new Vector3(5, 5, 0)); break;
			case "MoveFrom": SWAnimator.MoveFrom("obj", new Vector3(100, 0, 0)); break;
			case "ScaleTo": SWAnimator.ScaleTo(mono, new Vector3(3, 3, 1)); break;
			case "ScaleBy": SWAnimator.ScaleBy(t, new Vector3(1, 1, 0)); break;
			case "ScaleUpIn": SWAnimator.ScaleUpIn("obj"); break;
			case "RotateTo": SWAnimator.RotateTo(t.gameObject, new Vector3(0, 0, 90)); break;
			case "RotateBy": SWAnimator.RotateBy(mono, new Vector3(0, 0, 60)); break;
		}
		Func<float> read = () => prop == 'p' ? t.localPosition.x : prop == 's' ? t.localScale.x : t.localEulerAngles.z;
		Assert.Equal(start, read(), 2);
		EngineLoop.Run(0.15f);
		Assert.InRange(read(), Math.Min(start, end) + 0.001f, Math.Max(start, end) - 0.001f);
		EngineLoop.Run(0.2f);
		Assert.Equal(end, read(), 2);
	}

	// A view's width from 300: To 500 or From 100, over 0.4 s; AnimationCurve keeps HOTween's EaseOutQuad.
	[Theory]
	[InlineData(false, AnimatorEaseType.Linear, 300f, 400f)]
	[InlineData(true, AnimatorEaseType.Linear, 100f, 200f)]
	[InlineData(false, AnimatorEaseType.AnimationCurve, 300f, 450f)]
	public void DoAnimationTweensAnyPropertyAndTheMeshFollows(bool from, AnimatorEaseType ease, float atStart, float halfway)
	{
		// Linear halfway is 300 + 0.5 × 200 = 400, and for From, 100 + 0.5 × 200 = 200.
		// EaseOutQuad at t = 0.5 gives 1 − 0.5² = 0.75, so 300 + 0.75 × 200 = 450. The final mesh
		// bounds match the width, so the mesh is rebuilt as the property changes.
		var view = View.Create("v");
		if (from) SWAnimator.DoAnimationFrom(view, "width", 100f, 0.4f, ease);
		else SWAnimator.DoAnimation(view, "width", 500f, 0.4f, ease);
		Assert.Equal(atStart, view.width, 2);
		EngineLoop.Run(0.2f);
		Assert.Equal(halfway, view.width, 1);
		EngineLoop.Run(0.25f);
		Assert.Equal(from ? 300f : 500f, MeshOf(view).bounds.size.x, 1);
	}

	/// <summary>
	/// The scale reaches 2 after 0.2 s and is back to 1 after 0.4 s. A cleaner component is bound
	/// to the object while the repeat runs, and RemoveAnimation on the object stops the repeat and
	/// removes that component.
	/// </summary>
	[Fact]
	public void RepeatAnimationPingPongsUntilRemovedThroughItsBoundObject()
	{
		var go = new GameObject("pulse");
		SWAnimator.DoRepeatScaleAnimation("pulse", 2f, 0.2f);
		EngineLoop.Run(0.2f);
		Assert.Equal(2f, go.transform.localScale.x, 2);
		EngineLoop.Run(0.2f);
		Assert.Equal(1f, go.transform.localScale.x, 2);
		EngineLoop.Run(0.1f);
		Assert.NotNull(go.GetComponent<SWAnimatorCleaner>());

		SWAnimator.RemoveAnimation(go);
		var scale = go.transform.localScale;
		EngineLoop.Run(0.3f);
		Assert.Equal(scale, go.transform.localScale);
		Assert.Null(go.GetComponent<SWAnimatorCleaner>());
	}

	// a also fades its image: removing by its transform leaves the fade, by its game object stops it too.
	[Theory]
	[InlineData("one")]
	[InlineData("all")]
	[InlineData("object")]
	public void RemoveAnimationStopsOneTargetRemoveAllStopsEvery(string remove)
	{
		// a stays at x 0 in every case. b reaches 100 unless everything is removed. The fade
		// reaches 0 only when a was removed by its transform, which leaves the fade running.
		var image = ImageView.Create("a", new Texture2D(8, 8));
		var a = image.transform;
		var b = new GameObject("b").transform;
		SWAnimator.MoveTo(a, new Vector3(100, 0, 0));
		SWAnimator.MoveTo(b, new Vector3(100, 0, 0));
		SWAnimator.AlphaFadeTo(image, 0f);
		if (remove == "all") SWAnimator.RemoveAllAnimation(); else if (remove == "one") SWAnimator.RemoveAnimation(a); else SWAnimator.RemoveAnimation(a.gameObject);
		EngineLoop.Run(0.4f);
		Assert.Equal(0f, a.localPosition.x);
		Assert.Equal(remove == "all" ? 0f : 100f, b.localPosition.x, 2);
		Assert.Equal(remove == "one" ? 0f : 1f, image.opacity, 2);
	}

	/// <summary>
	/// The fade is linear here: halfway gives 0.2 + 0.5 × 0.8 = 0.6.
	/// </summary>
	[Theory]
	[InlineData("Button")]
	[InlineData("ImageView")]
	[InlineData("Label")]
	public void AlphaFadeFromToStartsAtFromAndEndsAtTo(string kind)
	{
		var tex = new Texture2D(8, 8);
		MonoBehaviour v = kind == "Button" ? Button.Create("x", tex) : kind == "ImageView" ? ImageView.Create("x", tex) : (MonoBehaviour)Label.Create("x", "hi");
		Func<float> alpha = () => v is Button b ? b.opacity : v is ImageView i ? i.opacity : ((Label)v).textColor.a;
		SWAnimator.AlphaFadeFromTo(v, 0.2f, 1f, 0.4f);
		Assert.Equal(0.2f, alpha(), 2);
		EngineLoop.Run(0.2f);
		Assert.Equal(0.6f, alpha(), 2);
		EngineLoop.Run(0.25f);
		Assert.Equal(1f, alpha(), 2);
	}

	// A parent image with a child label and a disabled child button that fades when disabled (held at 0.5).
	[Theory]
	[InlineData(false, 0.8f, 0.2f, 1f)]
	[InlineData(true, 0.8f, 0.5f, 0.8f)]
	public void AlphaFadeToReachesTheViewAndOptionallyItsChildren(bool children, float image, float button, float label)
	{
		// Without children only the parent fades. With children the label fades to 0.8, while the
		// disabled button that fades when disabled stays at 0.5 instead of its 0.2 or the target
		// 0.8.
		var tex = new Texture2D(8, 8);
		var parent = ImageView.Create("parent", tex);
		var btn = Button.Create("btn", tex, parent.transform);
		btn.fadeWhenDisabled = true;
		btn.enabled = false;
		btn.opacity = 0.2f;
		var lbl = Label.Create("lbl", "hi", null, 70, parent.transform);
		SWAnimator.AlphaFadeTo(parent, 0.8f, 0.3f, children);
		EngineLoop.Run(0.4f);
		Assert.Equal(image, parent.opacity, 2);
		Assert.Equal(button, btn.opacity, 2);
		Assert.Equal(label, lbl.textColor.a, 2);
	}

	/// <summary>
	/// Zooming to (100, 50) at scale 2 puts the root at minus the point times the scale, (-100,
	/// -50). The From form shows that state at once (hence the zero run) and then returns to the
	/// origin at scale 1.
	/// </summary>
	[Theory]
	[InlineData(false, -100f, -50f, 2f, -100f, -50f, 2f)]
	[InlineData(true, -100f, -50f, 2f, 0f, 0f, 1f)]
	public void ZoomMovesAndScalesTheRoot(bool from, float x0, float y0, float s0, float x1, float y1, float s1)
	{
		var root = new GameObject("root").transform;
		if (from) SWAnimator.ZoomFromPosition(new Vector3(100, 50, 0), 2f);
		else SWAnimator.ZoomToPosition(new Vector3(100, 50, 0), 2f);
		EngineLoop.Run(from ? 0f : 0.35f);
		Assert.Equal(new Vector3(x0, y0, 0), root.position);
		Assert.Equal(s0, root.localScale.x, 2);
		EngineLoop.Run(0.35f);
		Assert.Equal(new Vector3(x1, y1, 0), root.position);
		Assert.Equal(s1, root.localScale.x, 2);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void BezierMovesAlongTheCurve(bool local)
	{
		// At half time a cubic Bézier weights its points 0.125, 0.375, 0.375 and 0.125: x = 0.375
		// × 100 + 0.125 × 100 = 50, and y = 0.375 × 100 + 0.375 × 100 = 75. With local false the
		// curve is in world space, so the parent's x of 1000 plays no part.
		var parent = new GameObject("p").transform;
		parent.position = new Vector3(1000, 0, 0);
		var t = new GameObject("b").transform;
		t.parent = parent;
		SWAnimator.Bezier("b", Vector3.zero, new Vector3(0, 100, 0), new Vector3(100, 100, 0), new Vector3(100, 0, 0), 0.4f, local);
		Func<Vector3> at = () => local ? t.localPosition : t.position;
		Assert.Equal(Vector3.zero, at());
		EngineLoop.Run(0.2f);
		Assert.Equal(50f, at().x, 1);
		Assert.Equal(75f, at().y, 1);
		EngineLoop.Run(0.25f);
		Assert.Equal(new Vector3(100, 0, 0), at());
	}

	// A scene as its file holds it: a main camera with SWMain, and a top object named after the scene with a child "root".
	static void Scene(string name, Action extra = null)
	{
		// The builder runs each time the scene is loaded, creating the objects that SceneMgr and
		// SWMain expect to find.
		EngineLoop.RegisterScene(name, () =>
		{
			var cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0, -7000);
			var c = cam.AddComponent<Camera>();
			c.orthographic = true;
			c.orthographicSize = 384;
			cam.AddComponent<SWMain>();
			new GameObject("root").transform.parent = new GameObject(name).transform;
			if (extra != null) extra();
		});
	}

	/// <summary>
	/// When the scene shows itself, its builder sets shouldShowScene to false. The mask then stays
	/// opaque and input stays locked until ShowScene is called. Once the new scene exists, the mask
	/// is opaque in the effect's colour.
	/// </summary>
	[Theory]
	[InlineData(SceneChageEffect.TurnBlack, 0f, false)]
	[InlineData(SceneChageEffect.TurnWhite, 1f, false)]
	[InlineData(SceneChageEffect.TurnBlack, 0f, true)]
	public void LoadSceneFadesAColourMaskInAndOut(SceneChageEffect effect, float rgb, bool sceneShowsItself)
	{
		MakeCamera();
		Scene("next", () => SceneMgr.shouldShowScene = !sceneShowsItself);
		SceneMgr.LoadScene("next", effect, 0.4f);
		var mask = GameObject.Find("CameraMask").GetComponent<View>();
		Assert.True(SWMain.locked);
		EngineLoop.Run(0.2f);
		Assert.InRange(mask.backgroundColor.a, 0.1f, 0.9f);
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("next") != null));
		Assert.True(new Color(rgb, rgb, rgb, 1) == mask.backgroundColor);
		if (sceneShowsItself)
		{
			EngineLoop.Run(1f);
			Assert.Equal(1f, mask.backgroundColor.a);
			Assert.True(SWMain.locked);
			SceneMgr.ShowScene(0.2f);
		}
		EngineLoop.Run(0.2f);
		Assert.InRange(mask.backgroundColor.a, 0f, 0.9f);
		// After unlocking, the mask is destroyed: Unity's == reports a destroyed object as null,
		// while the C# object can still be read and shows a final alpha of 0.
		Assert.True(EngineLoop.RunUntil(() => !SWMain.locked, 2f));
		Assert.True(mask == null);
		Assert.Equal(0f, mask.backgroundColor.a);
	}

	/// <summary>
	/// The new camera starts one view width (1365) or height (768) away, on the side opposite the
	/// direction it pushes in from, over a screenshot mask as wide as the 1920-pixel screen. It
	/// then slides back to the origin, after which the mask is destroyed.
	/// </summary>
	[Theory]
	[InlineData(SceneChageEffect.PushInFromRight, -1365f, 0f)]
	[InlineData(SceneChageEffect.PushInFromLeft, 1365f, 0f)]
	[InlineData(SceneChageEffect.PushInFromTop, 0f, -768f)]
	[InlineData(SceneChageEffect.PushInFromBottom, 0f, 768f)]
	[InlineData(SceneChageEffect.None, 0f, 0f)]
	public void LoadScenePushInSlidesTheNewCameraOverAScreenshot(SceneChageEffect effect, float x, float y)
	{
		MakeCamera();
		Scene("next");
		SceneMgr.LoadScene("next", effect, 0.4f);
		var mask = GameObject.Find("CameraMask").GetComponent<ImageView>();
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("next") != null));
		Assert.Equal(new Vector3(x, y, -7000), Camera.main.transform.position);
		Assert.Equal(new Vector2(x, y), (Vector2)mask.transform.position);
		Assert.Equal(1920, mask.texture.width);
		Assert.Equal(new Vector2(1365, 768), new Vector2(mask.width, mask.height));
		Assert.True(EngineLoop.RunUntil(() => !SWMain.locked, 2f));
		Assert.Equal(new Vector3(0, 0, -7000), Camera.main.transform.position);
		Assert.True(mask == null);
	}

	[Theory]
	[InlineData(SceneShowEffect.MoveInFromRight, 1365.33f, 0f)]
	[InlineData(SceneShowEffect.MoveInFromLeft, -1365.33f, 0f)]
	[InlineData(SceneShowEffect.MoveInFromTop, 0f, 768f)]
	[InlineData(SceneShowEffect.MoveInFromBottom, 0f, -768f)]
	[InlineData(SceneShowEffect.None, 0f, 0f)]
	public void PushSceneSlidesInOverTheOldOnePopSceneSlidesItOut(SceneShowEffect effect, float x, float y)
	{
		// Pushing shrinks the home root to zero scale and disables its camera, while the pushed
		// root slides in from the side the effect names. Popping slides it out the same way,
		// destroys it, and restores home's scale, position, camera and SWMain. A second push
		// renames the home root to home_0.
		Scene("home");
		Application.LoadLevel("home");
		var home = GameObject.Find("home");
		var homeCamera = Camera.main;
		FwTrack track = null;
		Scene("pushed", () => track = GameObject.Find("pushed").transform.Find("root").gameObject.AddComponent<FwTrack>());

		SceneMgr.PushScene("pushed", effect);
		Assert.True(SWMain.locked);
		Assert.True(EngineLoop.RunUntil(() => !SWMain.locked, 2f));
		var root = track.transform;
		Assert.Equal(Vector3.zero, root.localPosition);
		Action cameFrom = () => { Assert.Equal(x, track.far.x, 1); Assert.Equal(y, track.far.y, 1); };
		cameFrom();
		Assert.Equal(Vector3.zero, home.transform.localScale);
		Assert.False(homeCamera.enabled);
		Assert.NotEqual(homeCamera, Camera.main);

		track.far = Vector3.zero;
		SceneMgr.PopScene();
		Assert.True(EngineLoop.RunUntil(() => !SWMain.locked, 2f));
		cameFrom();
		Assert.True(root == null);
		Assert.Equal("home", home.name);
		Assert.Equal(Vector3.one, home.transform.localScale);
		Assert.Equal(Vector3.zero, home.transform.localPosition);
		Assert.Equal(homeCamera, Camera.main);
		Assert.True(homeCamera.GetComponent<SWMain>().enabled);

		// The home scene is pushed back again, as at first.
		SceneMgr.PushScene("pushed", effect);
		Assert.True(EngineLoop.RunUntil(() => !SWMain.locked, 2f));
		Assert.Equal("home_0", home.name);
	}
}
