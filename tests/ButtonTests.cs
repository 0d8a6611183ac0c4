// Button: touches through SWMain on the stand-in engine, messages to its target, animations, textures, colliders.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Most tests build a button through Make, drive it with Down, Move, Up or Touch and the frame
/// loop's Run or Step, and then check the order of event names the sink collected, along with the
/// button's scale, position, material and mesh.
/// </summary>
public class ButtonTests : EngineTest
{
	Probe sink;
	readonly Texture2D normal = new Texture2D(64, 64), lit = new Texture2D(64, 64), off = new Texture2D(64, 64);

	/// <summary>
	/// Every event name is set so that sink.got records the full sequence. The final Step lets the
	/// new camera, sink and button pass through one frame before any touch arrives.
	/// </summary>
	Button Make(ButtonAnimationType anim = ButtonAnimationType.ButtonAnimationNone)
	{
		MakeCamera();
		sink = new GameObject("sink").AddComponent<Probe>();
		var b = Button.Create("b", normal);
		b.target = sink.gameObject;
		b.pressEvent = "Press"; b.releaseEvent = "Release"; b.releaseOutsideEvent = "Outside";
		b.touchMoveInsideEvent = "In"; b.touchMoveOutsideEvent = "Out";
		b.dragStartEvent = "DragS"; b.dragMoveEvent = "DragM"; b.dragEndEvent = "DragE";
		b.animationType = anim;
		EngineLoop.Step();
		return b;
	}

	/// <summary>
	/// This screen point lies off the button, so moving the finger there gives the Out event.
	/// </summary>
	static readonly Vector2 away = new Vector2(10, 10);

	[Fact]
	public void PressAnimatesHighlightsSendsPressEventAndPlaysSound()
	{
		var b = Make(ButtonAnimationType.Bigger);
		b.animationEffect = ButtonAnimationEffect.Bounce;
		b.textureHighlighted = lit;
		b.highlightedWhenPressed = true;
		b.buttonSound = AudioClip.Create("click", 44100, 1, 44100, false);
		Down(ScreenPoint(b));
		EngineLoop.Run(0.05f - 1f / 60);
		// Bounce presses with EaseOutCirc: halfway through 0.1 s the scale is 1 + 0.25 * sqrt(1 - 0.25).
		Assert.Equal(1.2165f, b.transform.localScale.x, 3);
		// After another 0.1 s the press tween is over, and the scale rests at the Bigger size of
		// 1.25.
		EngineLoop.Run(0.1f);
		Assert.Equal(new Vector3(1.25f, 1.25f, 1.25f), b.transform.localScale);
		Assert.Same(lit, Mat(b).mainTexture);
		Assert.Equal(new[] { "Press" }, sink.got);
		// The clip holds 44100 samples at 44100 Hz, so it is 1 s long. About 0.15 s after the
		// press it is therefore still playing on one of the SoundMgr's sources.
		Assert.Contains(SoundMgr.sharedSoundMgr.GetComponents<AudioSource>(), s => s.clip == b.buttonSound && s.isPlaying);
	}

	[Theory]
	[InlineData(ButtonAnimationType.Smaller, 0.75f, 0f, 0f)]
	[InlineData(ButtonAnimationType.MoveLeft, 1f, -30f, 0f)]
	[InlineData(ButtonAnimationType.MoveRight, 1f, 30f, 0f)]
	[InlineData(ButtonAnimationType.MoveUp, 1f, 0f, 30f)]
	[InlineData(ButtonAnimationType.MoveDown, 1f, 0f, -30f)]
	public void PressAnimationByType(ButtonAnimationType type, float scale, float x, float y)
	{
		var b = Make(type);
		Down(ScreenPoint(b));
		// 0.2 s outlasts the press animation, so the end values are checked: Smaller scales to
		// 0.75, and the Move types shift the button 30 units along their axis.
		EngineLoop.Run(0.2f);
		Assert.Equal(new Vector3(scale, scale, scale), b.transform.localScale);
		Assert.Equal(new Vector3(x, y, 0), b.transform.localPosition);
	}

	[Fact]
	public void ReleaseInsideAnimatesBackSendsReleaseAndLocksForButtonLockSeconds()
	{
		var b = Make(ButtonAnimationType.MoveUp);
		b.textureHighlighted = lit;
		b.highlightedWhenPressed = true;
		b.buttonLockSeconds = 0.5f;
		var p = ScreenPoint(b);
		Down(p);
		EngineLoop.Run(0.2f);
		Up();
		EngineLoop.Run(0.4f);
		Assert.Equal(Vector3.zero, b.transform.localPosition);
		Assert.Same(normal, Mat(b).mainTexture);
		Assert.Equal(new[] { "Press", "Release" }, sink.got);
		// The lock begins at release. After 0.4 of its 0.5 s the collider is still off, so the
		// next Touch adds nothing to the two events already recorded.
		Assert.False(b.GetComponent<Collider>().enabled);
		Touch(p);
		Assert.Equal(2, sink.got.Count);
		// This brings the time since release to 0.5 s, which ends the lock, so the following Touch
		// is taken as a normal press and release.
		EngineLoop.Run(0.1f);
		Touch(p);
		Assert.Equal(new[] { "Press", "Release", "Press", "Release" }, sink.got);
	}

	[Fact]
	public void SecondReleaseWithinAThirdOfASecondIsADoubleClick()
	{
		var b = Make();
		b.doubleClickEvent = "Double";
		var p = ScreenPoint(b);
		// Both touches fall in the same instant. The second release therefore counts as a double
		// click, and Double is sent between its Press and Release.
		Touch(p);
		Touch(p);
		// After 0.5 s the third touch is too late to pair with the second, so it yields only Press
		// and Release.
		EngineLoop.Run(0.5f);
		Touch(p);
		Assert.Equal(new[] { "Press", "Release", "Press", "Double", "Release", "Press", "Release" }, sink.got);
	}

	[Fact]
	public void ReleaseOutsideSendsOutsideEventAndLocks()
	{
		var b = Make();
		b.textureHighlighted = lit;
		b.highlightedWhenPressed = true;
		var p = ScreenPoint(b);
		// The last point given is where the finger lifts. The single move to away gives one Out,
		// and lifting outside gives Outside rather than Release.
		Touch(p, away, away);
		Assert.Equal(new[] { "Press", "Out", "Outside" }, sink.got);
		Assert.Same(normal, Mat(b).mainTexture);
		Assert.False(b.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void MovingOutAnimatesBackAndMovingInAnimatesAgain()
	{
		var b = Make(ButtonAnimationType.Bigger);
		var p = ScreenPoint(b);
		Down(p);
		EngineLoop.Run(0.2f);
		// Leaving the button reverses the Bigger animation; 0.3 s is enough for the scale to
		// return to one.
		Move(away);
		EngineLoop.Run(0.3f);
		Assert.Equal(Vector3.one, b.transform.localScale);
		// Coming back in replays the press animation and sends In.
		Move(p);
		EngineLoop.Run(0.2f);
		Assert.Equal(new Vector3(1.25f, 1.25f, 1.25f), b.transform.localScale);
		Up();
		Assert.Equal(new[] { "Press", "Out", "In", "Release" }, sink.got);
	}

	[Fact]
	public void DragableButtonFollowsTheFingerWithDragEvents()
	{
		var b = Make();
		b.dragable = true;
		b.transform.position = new Vector3(10, 0, 0);
		var p = ScreenPoint(b);
		// The finger presses at p, moves twice, and lifts at away. Because the lift point does not
		// move the button, only the last move (+200, +100 px) sets its place.
		Touch(p, p + new Vector2(100, 50), p + new Vector2(200, 100), away);
		// k converts screen pixels into world units for this camera. With it, x = 10 + 200 ×
		// 0.7111 ≈ 152.222 and y = 100 × 0.7111 ≈ 71.111.
		float k = 768f / 1080;
		Assert.Equal(10 + 200 * k, b.transform.position.x, 3);
		Assert.Equal(100 * k, b.transform.position.y, 3);
		Assert.Equal(new[] { "DragS", "Press", "DragM", "DragM", "DragE", "Release" }, sink.got);
	}

	[Fact]
	public void DisabledButtonShowsDisabledTextureFadesAndIgnoresTouches()
	{
		var b = Make();
		b.textureDisabled = off;
		b.fadeWhenDisabled = true;
		// Disabling swaps in the disabled texture and, with fadeWhenDisabled set, the opacity
		// shader at half alpha. The touch that follows produces no events.
		b.enabled = false;
		var m = Mat(b);
		Assert.Same(off, m.mainTexture);
		Assert.Equal("Swift/TextureAlphaOpacity", m.shader.name);
		Assert.Equal(0.5f, m.GetFloat("_Alpha"));
		Touch(ScreenPoint(b));
		Assert.Empty(sink.got);
		// Enabling again restores the normal texture, the plain alpha shader, an alpha of 1 and
		// touch handling.
		b.enabled = true;
		m = Mat(b);
		Assert.Same(normal, m.mainTexture);
		Assert.Equal("Swift/TextureAlpha", m.shader.name);
		Assert.Equal(1f, m.GetFloat("_Alpha"));
		Touch(ScreenPoint(b));
		Assert.Equal(new[] { "Press", "Release" }, sink.got);
	}

	[Theory]
	[InlineData(ButtonColliderType.Box, typeof(BoxCollider))]
	[InlineData(ButtonColliderType.Sphere, typeof(SphereCollider))]
	[InlineData(ButtonColliderType.Box2D, typeof(BoxCollider2D))]
	[InlineData(ButtonColliderType.Circle2D, typeof(CircleCollider2D))]
	[InlineData(ButtonColliderType.Polygon2D, typeof(PolygonCollider2D))]
	public void ColliderTypeReplacesTheColliderAndStillTakesTouches(ButtonColliderType type, System.Type expected)
	{
		var b = Make();
		b.colliderType = type;
		var colliders = b.GetComponents<Component>().Where(c => c is Collider || c is Collider2D).ToArray();
		// Assert.Single confirms the old collider is gone and exactly one collider of the chosen
		// type has taken its place.
		Assert.Equal(expected, Assert.Single(colliders).GetType());
		Touch(ScreenPoint(b));
		Assert.Equal(new[] { "Press", "Release" }, sink.got);
	}

	[Fact]
	public void SizeToFitSizesTheMeshFromTheTexture()
	{
		var b = Make();
		b.texture = new Texture2D(100, 50);
		// For a 100 × 50 texture at divisor 2 the mesh is 50 × 25, so the corner at vertex 2 sits
		// at half that size: (25, 12.5).
		b.SizeToFit(2);
		Assert.Equal(new Vector3(25, 12.5f, 0), Verts(b)[2]);
		// Fitting into 20 × 20 keeps the 2:1 aspect, giving 20 × 10, so the corner moves to (10,
		// 5).
		b.SizeToFit(new Vector2(20, 20));
		Assert.Equal(new Vector3(10, 5, 0), Verts(b)[2]);
	}

	[Fact]
	public void SpriteButtonShowsItsSpriteAreaAndTheHighlightedOneWhilePressed()
	{
		var b = Make();
		var atlas = new Texture2D(100, 100);
		b.meshType = MeshType.Sprite;
		b.spriteTexture = Sprite.Create(atlas, new Rect(0, 50, 50, 50), Vector2.zero);
		b.spriteTextureHighlighted = Sprite.Create(atlas, new Rect(50, 0, 50, 50), Vector2.zero);
		b.highlightedWhenPressed = true;
		b.SizeToFit(2);
		// The 50 × 50 sprite halved gives a corner at 12.5. Its rect (0, 50, 50, 50) on the 100 ×
		// 100 atlas maps to UVs from (0, 0.5) to (0.5, 1).
		Assert.Equal(new Vector3(12.5f, 12.5f, 0), Verts(b)[2]);
		Assert.Equal(new[] { new Vector2(0, 0.5f), new Vector2(0.5f, 1) }, new[] { MeshOf(b).uv[0], MeshOf(b).uv[2] });
		var p = ScreenPoint(b);
		Down(p);
		// While the button is pressed, the highlighted rect (50, 0, 50, 50) supplies the UVs (0.5,
		// 0) to (1, 0.5); releasing restores the normal ones.
		Assert.Equal(new[] { new Vector2(0.5f, 0), new Vector2(1, 0.5f) }, new[] { MeshOf(b).uv[0], MeshOf(b).uv[2] });
		Up();
		Assert.Equal(new Vector2(0, 0.5f), MeshOf(b).uv[0]);
	}

	[Fact]
	public void ReleaseChangesSceneAndOpensUrl()
	{
		var b = Make(ButtonAnimationType.Bigger);
		Application.lastOpenedURL = null;
		EngineLoop.RegisterScene("next", () => new GameObject("nextRoot"));
		b._shouldChangeScene = true;
		b._changeSceneName = "next";
		b._isAppStoreButton = true;
		b._websiteURL = "http://example.com/app";
		Touch(ScreenPoint(b));
		// Nothing is opened at release itself. Within the next 0.3 s of frames the URL has been
		// opened, and the scene change finishes within 5 s, once SWMain is no longer locked.
		Assert.Null(Application.lastOpenedURL);
		EngineLoop.Run(0.3f);
		Assert.Equal("http://example.com/app", Application.lastOpenedURL);
		Assert.True(EngineLoop.RunUntil(() => GameObject.Find("nextRoot") != null && !SWMain.locked, 5));
	}

	[Fact]
	public void LoadTextureFromFileSizesToFit()
	{
		var b = Make();
		var path = Path.Combine(Application.persistentDataPath, "t.png");
		File.WriteAllBytes(path, new Texture2D(40, 20).EncodeToPNG());
		b.LoadTexture("file://" + path, 0, 2);
		// Until the file's bytes come back through the frame loop, the material shows
		// View.clearTexture.
		Assert.Same(View.clearTexture, Mat(b).mainTexture);
		Assert.True(EngineLoop.RunUntil(() => b.texture != null));
		// The texture is set on the button by this point, but the material and mesh only pick it
		// up after one more frame. The 40 × 20 image at divisor 2 then gives a corner at (10, 5).
		EngineLoop.Step();
		Assert.Equal(40, Mat(b).mainTexture.width);
		Assert.Equal(new Vector3(10, 5, 0), Verts(b)[2]);
	}

	[Fact]
	public void PlayImageAnimationPingPongsAndEndsOnLastFrame()
	{
		var b = Make();
		var frames = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
		b.PlayImageAnimation(frames, 0.1f, 2, ImageLastFrame.Last);
		var seen = new List<Texture>();
		// Frames are sampled every 0.1 s. Two passes ping-pong (0, 1, 2, then 2, 1, 0), and
		// ImageLastFrame.Last then leaves frames[2] on show.
		for (int i = 0; i < 7; i++) { seen.Add(Mat(b).mainTexture); EngineLoop.Run(0.1f); }
		Assert.Equal(new Texture[] { frames[0], frames[1], frames[2], frames[2], frames[1], frames[0], frames[2] }, seen);
		b.PlayImageAnimation(frames, 0.1f, 5);
		// Stopping partway through the second animation puts the button's normal texture back at
		// once.
		b.StopAnimation();
		Assert.Same(normal, Mat(b).mainTexture);
	}

	[Fact]
	public void SetLabelTextWritesTheChildLabel()
	{
		var b = Make();
		Label.Create("title", "x", null, 20, b.transform);
		b.SetLabelText("title", "Play");
		// FindChild passes the name on to Transform.Find, which matches a direct child by name.
		Assert.Equal("Play", Tm(b.transform.FindChild("title")).text);
		Assert.Equal("Play", b.GetLabelext("title"));
	}

	[Fact]
	public void CreateSizesToTextureUnderParentAndFindFindsIt()
	{
		var parent = new GameObject("p");
		var b = Button.Create("made", new Texture2D(30, 10), parent.transform);
		Assert.Same(parent.transform, b.transform.parent);
		// Without SizeToFit, a 30 × 10 texture yields a 30 × 10 mesh, so its corner sits at (15,
		// 5).
		Assert.Equal(new Vector3(15, 5, 0), Verts(b)[2]);
		Assert.Same(b, Button.Find("made"));
		Assert.Null(Button.Find("none"));
	}

	[Fact]
	public void MainCameraIsTheDefaultTarget()
	{
		var cam = MakeCamera();
		var s = cam.AddComponent<Probe>();
		var b = Button.Create("b", normal);
		b.pressEvent = "Press";
		EngineLoop.Step();
		Touch(ScreenPoint(b));
		Assert.Equal(new[] { "Press" }, s.got);
	}

	[Fact]
	public void ShadowAndOpacitySettersReachTheirOwnMaterialValues()
	{
		var b = Make();
		b.renderMode = RenderMode.RGBA_SHADOW;
		b.shadowOffsetX = 1; b.shadowOffsetY = 2; b.shadowOffsetZ = 3; b.shadowOpacity = 4;
		b.opacity = 5; b.brightness = 6; b.fadeLevel = 7;
		var m = Mat(b);
		// Each setter is given a distinct value, 1 to 7, so a setter writing another's material
		// property would make the sequence differ.
		Assert.Equal(new[] { 1f, 2, 3, 4, 5, 6, 7 }, new[] { "_XOffset", "_YOffset", "_ZOffset", "_ShadowOpacity", "_Alpha", "_Brightness", "_FadeLevel" }.Select(m.GetFloat));
	}

	// Highlighted and disabled sprites on textures of their own take their UVs from those textures.
	[Fact]
	public void SpriteButtonTakesHighlightedAndDisabledUVsFromTheirOwnTextures()
	{
		var b = Make();
		b.meshType = MeshType.Sprite;
		// The highlighted rect (100, 50, 100, 50) on a 200 × 100 texture and the disabled rect
		// (25, 100, 25, 100) on a 50 × 200 texture both map to UVs from (0.5, 0.5) to (1, 1),
		// while the normal sprite's would be (0, 0) to (0.5, 0.5).
		b.spriteTexture = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 50, 50), Vector2.zero);
		b.spriteTextureHighlighted = Sprite.Create(new Texture2D(200, 100), new Rect(100, 50, 100, 50), Vector2.zero);
		b.spriteTextureDisabled = Sprite.Create(new Texture2D(50, 200), new Rect(25, 100, 25, 100), Vector2.zero);
		var own = new[] { new Vector2(0.5f, 0.5f), new Vector2(1, 1) };
		b.highlighted = true;
		Assert.Equal(own, new[] { MeshOf(b).uv[0], MeshOf(b).uv[2] });
		b.highlighted = false;
		b.enabled = false;
		Assert.Equal(own, new[] { MeshOf(b).uv[0], MeshOf(b).uv[2] });
	}
}
