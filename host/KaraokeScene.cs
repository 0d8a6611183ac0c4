// The host's part: builds what the karaoke app's scene holds (Unity would load it from the scene
// file), and plays the user's touches through SWMain as a touch screen does.
using System.Linq;
using UnityEngine;

public static class KaraokeScene
{
	/// <summary>
	/// The camera object that Build creates. AddButton and the song item template aim their release
	/// events at it, so Build sets it before it adds any button. Describe reads Main from it.
	/// </summary>
	public static GameObject camera;

	/// <summary>
	/// Returns a 4x4 texture with the given name. SongItemsManager gets two of these as its marks,
	/// and Describe tells the marks apart by comparing a Mark's texture with these two objects.
	/// </summary>
	public static Texture2D Blank(string name)
	{
		var texture = new Texture2D(4, 4);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// Makes a new object under parent at the given local position and returns the T component
	/// added to it. With a null parent the object stays at the scene root, as Unity does when a
	/// transform's parent is set to null.
	/// </summary>
	static T Add<T>(string name, Transform parent, Vector3 position) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Every button built here, whatever its name, sends OnItemClick to the camera when it is
	/// released. Width and height give its size in scene units.
	/// </summary>
	static Button AddButton(string name, Transform parent, Vector3 position, float width, float height)
	{
		var button = Add<Button>(name, parent, position);
		button.width = width;
		button.height = height;
		button.target = camera;
		button.releaseEvent = "OnItemClick";
		return button;
	}

	// A panel (View) whose child 0 is the part that Main scales and moves.
	static View AddPanel(string name, Transform parent)
	{
		// The panel and its content child are both Views. The content child is added second, so it
		// is child 0 of a panel that has no other children.
		var panel = Add<View>(name, parent, new Vector3(0, 0, -100));
		Add<View>(name + "Content", panel.transform, Vector3.zero);
		return panel;
	}

	public static void Build()
	{
		// The MainCamera tag lets Camera.main, which Tap uses, find this camera.
		camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographic = true;
		camera.AddComponent<SWMain>();

		var root = new GameObject("root");
		var ui = root.AddComponent<UIAccessor>();
		ui.QRButton = AddButton("qrButton", root.transform, new Vector3(560, 300, -10), 120, 120);
		ui.QRPanel = AddPanel("QRPanel", root.transform);
		// This button and activeBgButton fill the whole 1366x768 design screen inside their
		// panel's content, so a tap anywhere on that open panel sends OnItemClick.
		AddButton("qrBgButton", ui.QRPanel.transform.GetChild(0), Vector3.zero, 1366, 768);
		ui.ActivePanel = AddPanel("ActivePanel", root.transform);
		var activeContent = ui.ActivePanel.transform.GetChild(0);
		AddButton("activeBgButton", activeContent, Vector3.zero, 1366, 768);
		ui.ActiveCodeInput = Add<TextView>("ActiveCodeInput", activeContent, new Vector3(0, 0, -1));
		ui.PayPanel = AddPanel("PayPanel", root.transform);
		ui.AlipayQRCode = Add<ImageView>("AlipayQRCode", ui.PayPanel.transform.GetChild(0), new Vector3(-250, 0, -1));
		ui.WechatQRCode = Add<ImageView>("WechatQRCode", ui.PayPanel.transform.GetChild(0), new Vector3(250, 0, -1));
		ui.LoadingView = Add<ImageView>("LoadingView", root.transform, new Vector3(0, 0, -200));
		// Each of the three image views gets a child image named Placeholder, one unit lower in z
		// than its parent.
		foreach (var view in new View[] { ui.AlipayQRCode, ui.WechatQRCode, ui.LoadingView })
			Add<ImageView>("Placeholder", view.transform, new Vector3(0, 0, -1));
		// A 1366x768 box collider at z -150 under the root, with no Button of its own.
		ui.ButtonBlocker = new GameObject("ButtonBlocker");
		ui.ButtonBlocker.transform.parent = root.transform;
		ui.ButtonBlocker.transform.localPosition = new Vector3(0, 0, -150);
		ui.ButtonBlocker.AddComponent<BoxCollider>().size = new Vector3(1366, 768, 1);
		// Of the parts under root, only the QR button stays active at start.
		foreach (var hidden in new[] { ui.QRPanel.gameObject, ui.ActivePanel.gameObject, ui.PayPanel.gameObject, ui.LoadingView.gameObject, ui.ButtonBlocker })
			hidden.SetActive(false);

		// Main is added after the UIAccessor fields are filled. Unity runs a component's Awake as
		// it is added, so with this order Main finds those fields already set.
		camera.AddComponent<Main>();
		// A 1366x768 area at the scene root. It sends OnSlide to the camera once a slide covers 50
		// units.
		var gesture = Add<GestureArea>("GestureArea", null, new Vector3(0, 0, 100));
		gesture.width = 1366;
		gesture.height = 768;
		gesture.slideDistance = 50;
		gesture.target = camera;
		gesture.slideDistanceEvent = "OnSlide";

		// The song item template gets the same release wiring that AddButton gives, but no width
		// or height. Its cover and mark sit one and two units lower in z than the button.
		var template = EngineLoop.CreatePrefab("SongItem");
		var accessor = template.AddComponent<SongItemAccessor>();
		var itemObject = new GameObject("Item");
		itemObject.transform.parent = template.transform;
		accessor.Item = itemObject.AddComponent<Button>();
		accessor.Item.target = camera;
		accessor.Item.releaseEvent = "OnItemClick";
		accessor.CoverImage = Add<ImageView>("CoverImage", itemObject.transform, new Vector3(0, 0, -1));
		accessor.Mark = Add<ImageView>("Mark", itemObject.transform, new Vector3(100, 100, -2));

		var manager = EngineLoop.CreatePrefab("SongItemsManager");
		var songs = manager.AddComponent<SongItemsManager>();
		songs.songItemTemplate = template;
		songs.inactiveMark = Blank("inactiveMark");
		songs.unpaidMark = Blank("unpaidMark");
		// The SongsLoader gets the SongItemsManager object as the only entry of its managers
		// array.
		Add<SongsLoader>("SongsLoader", null, new Vector3(0, -50, 0)).songManagers = new[] { manager };

		Label.Create("CopyRight", null, null, 20).gameObject.AddComponent<CopyRight>();
		// The label is looked up again by name to place it at world y -360.
		Label.Find("CopyRight").transform.position = new Vector3(0, -360, -10);
	}

	// A touch down and up at the centre of the named button nearest the screen's centre.
	public static bool Tap(string name)
	{
		// Several buttons can share a name, as copies of one template do. Of those, the one whose
		// x is nearest the camera's x wins. For example, with buttons at x -400, 0 and 400 and the
		// camera at x 0, the one at 0 is tapped. With no match, Tap returns false and nothing is
		// touched.
		var button = Object.FindObjectsOfType<Button>().Where(b => b.name == name)
			.OrderBy(b => Mathf.Abs(b.transform.position.x - Camera.main.transform.position.x)).FirstOrDefault();
		if (button == null) return false;
		// The touch lands on the screen point of the button's centre. Both phases use this same
		// point.
		var point = Camera.main.WorldToScreenPoint(button.transform.position);
		Touch(TouchPhase.Began, point);
		Touch(TouchPhase.Ended, point);
		return true;
	}

	// A finger drag across the gesture area, below the song row.
	public static void Swipe(bool left)
	{
		var y = Screen.height * 0.08f;
		var from = Screen.width * (left ? 0.7f : 0.3f);
		var step = Screen.width * (left ? -0.05f : 0.05f);
		Touch(TouchPhase.Began, new Vector2(from, y));
		for (int i = 1; i <= 6; i++) Touch(TouchPhase.Moved, new Vector2(from + step * i, y));
		Touch(TouchPhase.Ended, new Vector2(from + step * 6, y));
	}

	/// <summary>
	/// Each touch phase is followed by its own EngineLoop.Step. Began, every Moved and Ended
	/// therefore fall in separate frames.
	/// </summary>
	static void Touch(TouchPhase phase, Vector2 point)
	{
		Input.InjectTouch(phase, point);
		EngineLoop.Step();
	}
}
