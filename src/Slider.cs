/// <summary>
/// Horizontal slider: a ProgressView bar with a draggable child button whose local x maps to
/// progress in 0..1. Awake creates or reuses the button and points its drag callbacks back at this
/// object by method name. DragMove clamps the button to the bar and derives progress from its
/// position. Each drag phase is then forwarded to target under the configured event names.
/// </summary>
public class Slider : ProgressView {
	[UnityEngine.SerializeField]
	[UnityEngine.HideInInspector]
	Button slideButton;//仅内部使用

	//方便编辑器序列化
	[UnityEngine.HideInInspector]
	public UnityEngine.GameObject target;
	[UnityEngine.HideInInspector]
	public string _targetName = string.Empty;
	[UnityEngine.HideInInspector]
	public string dragStartEvent = string.Empty;
	[UnityEngine.HideInInspector]
	public string dragMoveEvent = string.Empty;
	[UnityEngine.HideInInspector]
	public string dragEndEvent = string.Empty;

	// 进度条进度 范围（0-1）
	public float progress {
		get {
			return base.progress;
		}
		set {
			base.progress = value;
			// Maps 0..1 to a local x from -width/2 to width/2; with width 200, a progress of 0.25
			// gives x = -50.
			slideButton.transform.localPosition = new UnityEngine.Vector3(- width / 2 + base.progress * width, 0, -5);
		}
	}
	
	public UnityEngine.Texture2D slideButtonTexture{
		get{
			return slideButton.texture;
		}
		set{
			slideButton.texture = value;
			slideButton.SizeToFit(sizeForFit);
		}
	}

	public UnityEngine.Texture2D slideButtonTextureHighlighted{
		get{
			return slideButton.textureHighlighted;
		}
		set{
			slideButton.textureHighlighted = value;
			slideButton.SizeToFit(sizeForFit);
		}
	}
	void Awake () {
		// A serialized button is reused; a new one is created only when none exists.
		if (slideButton == null) {
			slideButton = Button.Create("SlideButton");
			slideButton.transform.parent = transform;
		}

		slideButton.transform.localPosition = new UnityEngine.Vector3(0, 0,-5);
		slideButton.colliderType = ButtonColliderType.Box2D;
		slideButton.target = this.gameObject;
		slideButton.dragable = true;
		slideButton.dragStartEvent = "DragStart";
		slideButton.dragMoveEvent = "DragMove";
		slideButton.dragEndEvent = "DragEnd";

		anchorPoint = new UnityEngine.Vector2(0.5f, 0.5f);
        CreateMaterial (!UnityEngine.Application.isPlaying);

		CreateProgressBar ();
		SizeToFit (sizeForFit);
		// These self-assignments rerun the setters, so the knob position and background are
		// applied to the newly created bar.
		progress = progress;
		progressBGTexture = progressBGTexture;
	}

	void DragStart () {
		if (target) {
			target.SendMessage(dragStartEvent, this, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}

	void DragMove (Button bu) {
		UnityEngine.Vector3 localPos = bu.transform.localPosition;
		localPos.y = 0;
		// Keeps the knob on the bar: a width of 200 limits x to -100..100.
		if (localPos.x < -width / 2) {
			localPos.x = -width / 2;
		} else if (localPos.x > width / 2) {
			localPos.x = width / 2;
		}
		bu.transform.localPosition = localPos;
		
		// Inverse of the progress setter: x = -50 with width 200 gives 0.25.
		progress = (localPos.x + width / 2) / width;
		if (target) {
			target.SendMessage(dragMoveEvent, this, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}

	void DragEnd () {
		if (target) {
			target.SendMessage(dragEndEvent, this, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}

	public static Slider Find (string name) {
		UnityEngine.GameObject obj = UnityEngine.GameObject.Find(name);
		if (obj != null) {
			return obj.GetComponent<Slider>();
		}
		return null;
				
	}

}
