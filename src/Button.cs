/*
 * A touch button component built on View. Touch callbacks (OnDown, OnUp, OnUpOutSide, the drag and
 * move methods) become SendMessage calls on a target GameObject, using method names stored as
 * strings. The displayed texture, or sprite UVs, switches between normal, highlighted and disabled
 * states. Presses play short scale or move tweens through SWAnimator, and a release can also load
 * a scene or open a URL. State lives in backing fields whose setters push values into the
 * renderer's shared material, and many setters are re-run with their own value (x = x) to reapply
 * that state. Awake builds the material and mesh, then reapplies the enabled state and
 * localization, while the collider added by colliderType is what enabling and locking switch on
 * and off.
 */
using UnityEngine;
using System;
using System.Collections;


public class Button : View
{	
	/// <summary>
	/// One texture per visual state. The sprite setters copy each sprite's texture into the
	/// matching field here.
	/// </summary>
	[SerializeField][HideInInspector] Texture2D _textureNormal;
	[HideInInspector][SerializeField] Texture2D _textureHighlighted;
	[SerializeField][HideInInspector] Texture2D _textureDisabled;

	[HideInInspector][SerializeField]Sprite _sprite;
	[SerializeField][HideInInspector] Sprite _spriteHighlighted;
	[HideInInspector][SerializeField] Sprite _spriteDisabled;

	/// <summary>
	/// Only the stored flag. The highlighted setter decides what is actually shown from this
	/// together with the enabled and disabled state.
	/// </summary>
	[HideInInspector][SerializeField]bool _highlighted;
	
	[HideInInspector] public float animationIntensity = 0.5f;
	[HideInInspector] public bool highlightedWhenPressed = false;
	
	[HideInInspector] public GameObject target;

	/// <summary>
	/// Method names sent to target with SendMessage and DontRequireReceiver, so a target without a
	/// matching method is ignored.
	/// </summary>
	[HideInInspector] public string _targetName;
	[HideInInspector] public string pressEvent;		
	[HideInInspector] public string releaseEvent;	
	[HideInInspector] public string doubleClickEvent;	
	/// <summary>
	/// Set on every release and cleared 0.3 s later by RestoreDoubleClickCheck. A release that
	/// arrives while it is still set fires doubleClickEvent.
	/// </summary>
	[HideInInspector] bool doubleClickCheck;	
	[HideInInspector] public string releaseOutsideEvent;	
	[HideInInspector] public string dragStartEvent;		
	[HideInInspector] public string dragMoveEvent;	
	[HideInInspector] public string dragEndEvent;	
	[HideInInspector] public string touchMoveInsideEvent;	
	[HideInInspector] public string touchMoveOutsideEvent;	
	[HideInInspector] public bool dragable = false;
	[HideInInspector] public ButtonAnimationType animationType= ButtonAnimationType.ButtonAnimationNone;
	/// <summary>
	/// Rest position and scale are captured once, on the first press, so press tweens always return
	/// to the same values.
	/// </summary>
	[HideInInspector] bool buttonPositionSetted = false;
	[HideInInspector] public bool delayAnimationTouchUpEvent = false;
	[HideInInspector] public ButtonAnimationEffect animationEffect;
	
	/// <summary>
	/// Becomes true 0.1 s after a press tween starts. OnUp and BackAnimation use it to decide
	/// whether to wait before acting.
	/// </summary>
	[HideInInspector] bool animated = false;

	[HideInInspector][SerializeField]float _opacity = 1;
	
	[HideInInspector][SerializeField] float _brightness = (float).5;
	[HideInInspector][SerializeField] float _fadeLevel = 1;
	[HideInInspector][SerializeField] float _shadowOpacity = (float).5;

	[SerializeField][HideInInspector] float _shadowOffsetX = (float).02;
	[SerializeField][HideInInspector] float _shadowOffsetY = (float)-.02;
	[SerializeField][HideInInspector] float _shadowOffsetZ = (float).05;

	[SerializeField][HideInInspector] Color _tintColor = Color.white;	
	[SerializeField][HideInInspector] bool _buttonEnabled = true;
	
	[HideInInspector] public bool buttonLockEnabled = true;
	[HideInInspector] public float buttonLockSeconds = (float).3;
	
	[HideInInspector] Vector3 _localScale;
	[HideInInspector] Vector3 _localPosition;
	
	[HideInInspector] public AudioClip buttonSound;

	[HideInInspector] public float _sceneChageTime = 0.3f;
	
	
	[HideInInspector] public RenderMode _renderMode;

	/// <summary>
	/// Goes through the buttonEnabled setter, which turns the collider back on, only when the view
	/// is not hidden. The backing field is set to true either way.
	/// </summary>
	void OnEnable()
	{
		if(!hidden)
		{
			buttonEnabled = true;
		}
		
		_buttonEnabled = true;
	}
	
	void OnDisable()
	{
		buttonEnabled = false;
		
		// Drops any pending unlock scheduled by LockForSecond.
		CancelInvoke("UnlockButton");
	}
	
	[HideInInspector][SerializeField] ButtonColliderType _colliderType;	
	/// <summary>
	/// A change of type, or having no collider at all, removes both the 3D and the 2D collider and
	/// adds the one matching the new type. A type not listed below leaves the object with no
	/// collider. UpdateMesh re-assigns this property after every rebuild, so normally only the
	/// mesh-collider refresh at the end runs.
	/// </summary>
	public ButtonColliderType colliderType{
		get{
			return _colliderType;
		}
		set
		{
			if(_colliderType != value 
				|| (GetComponent<Collider>() == null 
				&& GetComponent<Collider2D>() == null))
			{
				if(GetComponent<Collider>() != null)
				{
					DestroyImmediate(GetComponent<Collider>());
				}

				if(GetComponent<Collider2D>() != null)
				{
					DestroyImmediate(GetComponent<Collider2D>());	
				}
				_colliderType = value;
				
				if(colliderType == ButtonColliderType.Mesh)
				{
					gameObject.AddComponent<MeshCollider>();
				}
				else if(colliderType == ButtonColliderType.Box)
				{
					gameObject.AddComponent<BoxCollider>();
				}
				else if(colliderType == ButtonColliderType.Sphere)
				{
					gameObject.AddComponent<SphereCollider>();
				}
				else if(colliderType == ButtonColliderType.Box2D)
				{
					gameObject.AddComponent<BoxCollider2D>();
				}
				else if(colliderType == ButtonColliderType.Circle2D)
				{
					gameObject.AddComponent<CircleCollider2D>();
				}
				else if(colliderType == ButtonColliderType.Polygon2D)
				{
					gameObject.AddComponent<PolygonCollider2D>();
				}
				hidden = hidden;
			}
			
			// Keeps a mesh collider in step with the current mesh. It is skipped while the button
			// is disabled.
			if(buttonEnabled && GetComponent<MeshFilter>() 
				&& colliderType == ButtonColliderType.Mesh)
			{
				gameObject.GetComponent<MeshCollider>().sharedMesh 
					= GetComponent<MeshFilter>().sharedMesh;
			}
		}
	}
	
	public Vector2 slideOffset{
		get{
			return SWMain.moveOffset;
		}
	}
	
	public Vector2 touchPosition{
		get{
			return SWMain.touchPoint;
		}
	}
	
	/// <summary>
	/// Only a real change rebuilds the material. CreateMaterial(true) then replaces the renderer's
	/// material with one using the shader for the new mode.
	/// </summary>
	public RenderMode renderMode{
		set{
			if(_renderMode != value)
			{
				_renderMode = value;
				CreateMaterial(true);
			}
		}
		get{
			return _renderMode;
		}
	}
	
	[HideInInspector] public bool _isAppStoreButton = false;
	[HideInInspector] public int _appID = 0;
	[HideInInspector] public bool _toCommentPage = false;
	[HideInInspector] public ButtonAppearance appearanceType;
	[HideInInspector] public string userInfo;
	[HideInInspector] public bool showAdvanceOption  = false;
	[HideInInspector] public string _websiteURL;
	[HideInInspector] public bool _shouldChangeScene  = false;
	[HideInInspector] public string _changeSceneName;
	[HideInInspector] public SceneChageEffect _sceneChageEffect;
	[HideInInspector] public bool fadeWhenDisabled = false;
	[HideInInspector] public bool isLocalizeTexture = false;
	[HideInInspector] public bool isLocalizeTextureHighlighted = false;
	[HideInInspector] public bool isLocalizeTextureDisabled = false;
	[HideInInspector] public Texture2D[] localizeTextures;
	[HideInInspector] public Texture2D[] localizeTextureHighlighteds;
	[HideInInspector] public Texture2D[] localizeTextureDisableds;
	
	/// <summary>
	/// Stores the sprite and routes its texture through the texture setter. When the normal state
	/// is the one on screen, it also converts the sprite's pixel rect into normalized UVs and
	/// rebuilds the mesh.
	/// </summary>
	public Sprite spriteTexture{
		get{
			return _sprite;
		}
		set{
			_sprite = value;
			if(value != null)
			{
				texture = _sprite.texture;
			
				
				// Same test as the texture setter: the normal image shows when the button is not
				// highlighted and is either enabled or has no disabled texture.
				if(highlighted == false 
					&& (_buttonEnabled || !_textureDisabled))
				{
					Rect spriteArea = _sprite.textureRect;

					// Corners run bottom-left, top-left, top-right, bottom-right. For example, a
					// rect at x 64, y 0, size 64×32 in a 256×128 texture gives (0.25,0),
					// (0.25,0.25), (0.5,0.25), (0.5,0).
					spriteUVs = new Vector2[4];
					spriteUVs[0] = new Vector2(spriteArea.x/texture.width, spriteArea.y/texture.height);
					spriteUVs[1] = new Vector2(spriteArea.x/texture.width, (spriteArea.y+spriteArea.height)/texture.height);
					spriteUVs[2] = new Vector2((spriteArea.x+spriteArea.width)/texture.width, (spriteArea.y+spriteArea.height)/texture.height);
					spriteUVs[3] = new Vector2((spriteArea.x+spriteArea.width)/texture.width, spriteArea.y/texture.height);
					UpdateMesh();
				}
			}
			else
			{
				texture= null;
			}
		}
	}

	
	/// <summary>
	/// Mirrors spriteTexture for the highlighted state. The UVs are only rebuilt while highlighted
	/// and the disabled image is not taking over.
	/// </summary>
	public Sprite spriteTextureHighlighted{
		get{
			return _spriteHighlighted;
		}
		set{
			_spriteHighlighted = value;
			if(value != null)
			{
				textureHighlighted = _spriteHighlighted.texture;
				
				if(highlighted
					 && (_buttonEnabled || !_textureDisabled))
				{
					Rect spriteArea = _spriteHighlighted.textureRect;
					
					spriteUVs = new Vector2[4];
					spriteUVs[0] = new Vector2(spriteArea.x/textureHighlighted.width, spriteArea.y/textureHighlighted.height);
					spriteUVs[1] = new Vector2(spriteArea.x/textureHighlighted.width, (spriteArea.y+spriteArea.height)/textureHighlighted.height);
					spriteUVs[2] = new Vector2((spriteArea.x+spriteArea.width)/textureHighlighted.width, (spriteArea.y+spriteArea.height)/textureHighlighted.height);
					spriteUVs[3] = new Vector2((spriteArea.x+spriteArea.width)/textureHighlighted.width, spriteArea.y/textureHighlighted.height);
					
					UpdateMesh();
				}
			}
			else
			{
				textureHighlighted = null;
			}
		}
	}
	
	/// <summary>
	/// Mirrors spriteTexture for the disabled state. The UVs are only rebuilt while the button is
	/// disabled.
	/// </summary>
	public Sprite spriteTextureDisabled{
		get{
			return _spriteDisabled;
		}
		set{
			_spriteDisabled = value;
			if(value != null)
			{
				textureDisabled = _spriteDisabled.texture;

				if(!_buttonEnabled)
				{
					Rect spriteArea = _spriteDisabled.textureRect;
					
					spriteUVs = new Vector2[4];
					spriteUVs[0] = new Vector2(spriteArea.x/textureDisabled.width, spriteArea.y/textureDisabled.height);
					spriteUVs[1] = new Vector2(spriteArea.x/textureDisabled.width, (spriteArea.y+spriteArea.height)/textureDisabled.height);
					spriteUVs[2] = new Vector2((spriteArea.x+spriteArea.width)/textureDisabled.width, (spriteArea.y+spriteArea.height)/textureDisabled.height);
					spriteUVs[3] = new Vector2((spriteArea.x+spriteArea.width)/textureDisabled.width, spriteArea.y/textureDisabled.height);
					
					UpdateMesh();
				}
			}
			else
			{
				textureDisabled = null;
			}
		}
	}
	
	
	/// <summary>
	/// Each of these setters writes a named shader property on the shared material as well as
	/// storing the value, so CreateMaterial can reapply it later. In sprite mode the material may
	/// come from a shared cache, so other renderers using the same material see the change too.
	/// </summary>
	public float brightness{
		set{
			GetComponent<Renderer>().sharedMaterial.SetFloat("_Brightness", value);
			_brightness = value;
		}
		get{
			return _brightness;
		}
	}
	
	public float shadowOpacity{
		set{
			GetComponent<Renderer>().sharedMaterial.SetFloat("_ShadowOpacity", value);
			_shadowOpacity = value;
		}
		get{
			return _shadowOpacity;
		}
	}
	
	public float shadowOffsetX{
		set{
			GetComponent<Renderer>().sharedMaterial.SetFloat("_XOffset", value);
			_shadowOffsetX = value;
		}
		get{
			return _shadowOffsetX;
		}
	}
	
	public float shadowOffsetZ{
		set{
			GetComponent<Renderer>().sharedMaterial.SetFloat("_ZOffset", value);
			_shadowOffsetZ = value;
		}
		get{
			return _shadowOffsetZ;
		}
	}
	
	public float shadowOffsetY{
		set{
			GetComponent<Renderer>().sharedMaterial.SetFloat("_YOffset", value);
			_shadowOffsetY = value;
		}
		get{
			return _shadowOffsetY;
		}
	}
	
	public float opacity{
		set{
			GetComponent<Renderer>().sharedMaterial.SetFloat("_Alpha", value);
			_opacity = value;
		}
		get{
			return _opacity;
		}
	}
	
	public float fadeLevel{
		set{
			GetComponent<Renderer>().sharedMaterial.SetFloat("_FadeLevel", value);
			_fadeLevel = value;
		}
		get{
			return _fadeLevel;
		}
	}
		
	public Color tintColor{
		set{
			GetComponent<Renderer>().sharedMaterial.color = value;
			_tintColor = value;
		}
		get{
			return _tintColor;
		}
	}
	
	
	/// <summary>
	/// The central enable switch. Without any collider it returns before storing anything.
	/// Otherwise it stores the value and toggles the collider, preferring the 3D one. It then shows
	/// the disabled image if one exists, or re-runs highlighted to restore the normal or
	/// highlighted image. With fadeWhenDisabled it also switches render mode and sets half opacity.
	/// </summary>
	bool buttonEnabled{
		get{
			return _buttonEnabled;
		}
		set{
			if(GetComponent<Collider>() == null 
				&& GetComponent<Collider2D>() == null)
			{
				return ;
			}
			
			_buttonEnabled = value;
			if(GetComponent<Collider>() != null)
			{
				GetComponent<Collider>().enabled = value;
			}
			else if(GetComponent<Collider2D>() != null)
			{
				GetComponent<Collider2D>().enabled = value;
			}			
			
			
			if(GetComponent<MeshFilter>() 
				&& colliderType == ButtonColliderType.Mesh)
			{
				if(value)
				{
					gameObject.GetComponent<MeshCollider>().sharedMesh = GetComponent<MeshFilter>().sharedMesh;
				}
			}
			if(_textureDisabled != null)
			{
				if(!_buttonEnabled)
				{
					if(meshType == MeshType.Sprite)
					{
						// In sprite mode, re-assigning the sprite recomputes the UVs for the
						// disabled image.
						spriteTextureDisabled = spriteTextureDisabled;
					}
					else
					{
						GetComponent<Renderer>().sharedMaterial.mainTexture = _textureDisabled;
					}
				}
				else
				{
					highlighted = highlighted;
				}
			}
			// Re-enabling without a disabled texture still re-runs highlighted, so a texture
			// changed while disabled gets shown.
			if(_buttonEnabled)
			{
				highlighted = highlighted;
			}
			
			if(fadeWhenDisabled)
			{
				if(!_buttonEnabled)
				{
					renderMode = RenderMode.RGBA_OPACITY;
					opacity = 0.5f;
				}
				else
				{
					renderMode = RenderMode.RGBA;
					opacity = 1;
				}
			}
		}
	}

	


	
	/// <summary>
	/// Caches the rest scale as well as applying it, so tweens can move the transform while the
	/// stored value stays as the return target.
	/// </summary>
	Vector3 localScale{
		set{
			_localScale = value;
			transform.localScale = value;
		}
		get{
			return _localScale;
		}
	}
	
	Vector3 localPosition{
		set{
			_localPosition = value;
			transform.localPosition = value;
		}
		get{
			return _localPosition;
		}
	}
	
	
	/// <summary>
	/// Hides the base width so that a resize also rebuilds the mesh and, through UpdateMesh, the
	/// collider.
	/// </summary>
	public new float width{
		get{
			return base.width;
		}
		set{
			base.width = value;
			
			UpdateMesh();
		}
	}
	
	public new float height{
		get{
			return base.height;
		}
		set{
			base.height = value;
			UpdateMesh();
		}
	}
	
	/// <summary>
	/// ModelNodeButton instances only store the flag. For the others the texture is swapped only
	/// when the disabled image is not taking over. Highlighting falls back to the normal image when
	/// there is no highlighted texture, and to clearTexture when there is no normal texture.
	/// </summary>
	public bool highlighted{
		set{
			_highlighted = value;
			
			if(GetType() == typeof(ModelNodeButton))
			{
				return;
			}

			
			if(_buttonEnabled || !_textureDisabled)
			{
				if(_highlighted 
				   && _textureHighlighted)
				{
					if(meshType == MeshType.Sprite)
					{
						spriteTextureHighlighted = spriteTextureHighlighted;
					}
					else
					{
						GetComponent<Renderer>().sharedMaterial.mainTexture = _textureHighlighted;
					}
				}
				else
				{
					if(meshType == MeshType.Sprite)
					{
						spriteTexture = spriteTexture;
					}
					else if(_textureNormal == null)
					{
						GetComponent<Renderer>().sharedMaterial.mainTexture = clearTexture;
					}
					else
					{
						GetComponent<Renderer>().sharedMaterial.mainTexture = _textureNormal;
					}
				}
			}

		}
		get{
			return _highlighted;
		}
	}

	
	/// <summary>
	/// The model lives on a child named "model" that carries a Model component. Setting a non-null
	/// object creates that child at the local origin if it is missing; setting null destroys the
	/// child.
	/// </summary>
	public GameObject modelGameObject{
		get{
			Transform _child = gameObject.transform.FindChild("model");
			if(_child)
			{
				Model _childModel = _child.GetComponent<Model>();
				return _childModel._model;
			}
			
			return null;
		}
		set{
			Transform _child = gameObject.transform.FindChild("model");
			
			if(value)
			{	
				Model _childModel;
				if(_child == null)
				{
					GameObject _model = new GameObject();
					_model.name = "model";
					_model.transform.parent = transform;
					_model.transform.localPosition = new Vector3(0, 0, 0);
					_childModel = _model.AddComponent<Model>();
				}
				else
				{
					_childModel = _child.GetComponent<Model>();
				}
				
				
				_childModel.modelGameObject = value;
			}
			else
			{
				if(_child != null)
				{
					DestroyImmediate(_child.gameObject);
				}
			}
		}
	}
	
	public Model model{
		get{
			Transform _child = gameObject.transform.FindChild("model");
			if(_child)
			{
				return _child.GetComponent<Model>();
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Always stores the texture, but only touches the material while the normal state is the one
	/// displayed. An ellipse mesh with keepRatio is rebuilt after a non-null texture is applied.
	/// </summary>
	public Texture2D texture{
		set{
			_textureNormal = value;
			if(highlighted == false 
				&& (_buttonEnabled || !_textureDisabled))
			{
				if(value != null)
				{
					GetComponent<Renderer>().sharedMaterial.mainTexture = _textureNormal;
					if(keepRatio && meshType == MeshType.Ellipse)
					{
						UpdateMesh();
					}
				}
				else
				{
					GetComponent<Renderer>().sharedMaterial.mainTexture = clearTexture;
				}
			}

		}
		get{
			return _textureNormal;
		}
	}
	
	public Texture2D textureHighlighted{
		set{
			_textureHighlighted = value;
			if(highlighted 
				&& (_buttonEnabled || !_textureDisabled))
			{
				if(value != null)
				{
					GetComponent<Renderer>().sharedMaterial.mainTexture = _textureHighlighted;
				}
				else
				{
					GetComponent<Renderer>().sharedMaterial.mainTexture = clearTexture;
				}
			}
		}
		get{
			return _textureHighlighted;
		}
	}
	
	/// <summary>
	/// While disabled, a null value re-runs highlighted so the normal or highlighted image comes
	/// back.
	/// </summary>
	public Texture2D textureDisabled{
		set{
			_textureDisabled = value;
			if(!_buttonEnabled)
			{
				if(value != null)
				{
					GetComponent<Renderer>().sharedMaterial.mainTexture = _textureDisabled;		
				}
				else
				{
					highlighted = highlighted;
				}
			}

		}
		get{
			return _textureDisabled;
		}
	}
	
	/// <summary>
	/// Offset of the touch from the button's world position, divided by the x component of
	/// lossyScale for both axes. For example, a touch at world (3,2) on a button at (1,1) with
	/// scale 2 gives (1,0.5). The screen point is passed with a z of 0.
	/// </summary>
	public Vector2 touchPositionInButton{
		get{
			Vector3 _touchPosition = SWMain.touchCamera.ScreenToWorldPoint(touchPosition);

			return new Vector2(_touchPosition.x - transform.position.x, 
			                   _touchPosition.y - transform.position.y) / transform.lossyScale.x;
		}
	}
	
	public Vector2 touchPositionInWorld{
		get{
			Vector3 _touchPosition = SWMain.touchCamera.ScreenToWorldPoint(touchPosition);
			
			return new Vector2(_touchPosition.x, 
			                   _touchPosition.y);
		}
	}


	/// <summary>
	/// After the base rebuild, re-assigning colliderType recreates a missing collider and gives a
	/// mesh collider the new mesh.
	/// </summary>
	public new void UpdateMesh(bool forceCreate = true)
	{		
		base.UpdateMesh(forceCreate);
		colliderType = colliderType;
	}
	
	/// <summary>
	/// Makes sure a MeshRenderer exists. Sprite mode first takes a cached material for this texture
	/// and render mode. The current shader is kept unless forceCreate is set or there is no
	/// material yet.
	/// </summary>
	public new void CreateMaterial(bool forceCreate = false)
	{		
		if(GetComponent<MeshRenderer>() == null)
		{
			gameObject.AddComponent<MeshRenderer>();
		}

		Material _material = _GetCachedMaterial(texture, renderMode);
		
		if(meshType == MeshType.Sprite)
		{
			GetComponent<Renderer>().sharedMaterial = _material;
		}
		
		Shader _shader = null;
		if(GetComponent<Renderer>().sharedMaterial != null && !forceCreate)
		{
			_shader = GetComponent<Renderer>().sharedMaterial.shader;
		}
		else
		{
			_shader = GetShaderByRenderMode(renderMode);
		}
		
		
		// A fresh material starts with the texture for the current state: highlighted first, then
		// disabled when the button is disabled and has a disabled texture, otherwise normal.
		if(GetComponent<Renderer>().sharedMaterial == null || forceCreate)
		{
			GetComponent<Renderer>().sharedMaterial = new Material(_shader);			
			
			if(highlighted)
			{
				GetComponent<Renderer>().sharedMaterial.mainTexture = _textureHighlighted;
			}
			else if(!buttonEnabled && _textureDisabled)
			{
				GetComponent<Renderer>().sharedMaterial.mainTexture = _textureDisabled;
			}
			else
			{
				GetComponent<Renderer>().sharedMaterial.mainTexture = _textureNormal;
			}
		}
		
		// A material newly built in sprite mode is added to the cache when the cache had none for
		// this key.
		if(meshType == MeshType.Sprite && _material == null)
		{
			_AddCachedMaterial(GetComponent<Renderer>().sharedMaterial);
		}

		// Re-applies the stored texture and the shader parameters of the active mode to the new
		// material.
		texture = texture;

		switch (renderMode)
		{
		case RenderMode.RGBA_OPACITY:
			opacity = opacity;
			break;
		case RenderMode.RGBA_COLOR:
			tintColor = tintColor;
			break;
		case RenderMode.RGBA_FADE:
			fadeLevel = fadeLevel;
			break;
		case RenderMode.RGBA_SHADOW:
			shadowOffsetX = shadowOffsetX;
			shadowOffsetY = shadowOffsetY;
			shadowOpacity = shadowOpacity;
			break;
		}
	}
	
	void Start(){
		hidden = hidden;
		
		// Without an explicit target, events go to the main camera's GameObject.
		if(target == null && Camera.main != null)
		{
			target = Camera.main.gameObject;
		}
	}
	
	/// <summary>
	/// Runs only while enabled. Highlighting on press needs both a highlighted texture and
	/// highlightedWhenPressed.
	/// </summary>
	void OnDown(Vector2 pos){
		if(buttonEnabled)
		{
			
			if(!buttonPositionSetted)
			{
				localPosition = transform.localPosition;
				localScale = transform.localScale;
				buttonPositionSetted = true;
			}
			
			if(textureHighlighted && highlightedWhenPressed)
			{
				highlighted = true;
			}
			
			StartAnimation();
			
			if(target != null)
			{
				target.SendMessage(pressEvent, this, SendMessageOptions.DontRequireReceiver);
			}
			
			if(buttonSound != null)
			{
				SoundMgr.PlaySoundClip(buttonSound, false, string.Empty);
			}
		}
	}
	
	private void StartAnimation()
	{
		if(!buttonEnabled)
		{
			return ;
		}
		
	
		// Both amounts scale with animationIntensity. At the default 0.5 a move covers 30 local
		// units, and Bigger tweens to 1.25 times the rest scale.
		float _animationDistance = 60 * animationIntensity;
		
		float _animationScale = animationIntensity/2;
		AnimatorEaseType _easeType = AnimatorEaseType.Linear;
		if(animationEffect == ButtonAnimationEffect.Bounce)
		{
			_easeType = AnimatorEaseType.EaseOutCirc;
		}
		else if(animationEffect == ButtonAnimationEffect.EaseInOut)
		{
			_easeType = AnimatorEaseType.EaseInCubic;
		}
		else if(animationEffect == ButtonAnimationEffect.EaseOutIn)
		{
			_easeType = AnimatorEaseType.EaseOutCubic;
		}
		
		if(animationType == ButtonAnimationType.Bigger)
		{	
			SWAnimator.ScaleTo(transform, new Vector3(localScale.x*(1+_animationScale),localScale.y*(1+_animationScale), localScale.z*(1+_animationScale)), .1f,_easeType,1);
		}
		else if(animationType == ButtonAnimationType.Smaller)
		{
			SWAnimator.ScaleTo(transform, new Vector3(localScale.x*(1-_animationScale),localScale.y*(1-_animationScale), localScale.z*(1-_animationScale)), .1f, _easeType,1);
		}
		else if(animationType == ButtonAnimationType.MoveLeft)
		{
			SWAnimator.MoveTo(transform, localPosition - new Vector3(_animationDistance,0,0), .1f,_easeType);
		}
		else if(animationType == ButtonAnimationType.MoveRight)
		{
			SWAnimator.MoveTo(transform, localPosition + new Vector3(_animationDistance,0,0), .1f,_easeType);
		}
		else if(animationType == ButtonAnimationType.MoveUp)
		{
			SWAnimator.MoveTo(transform, localPosition + new Vector3(0,_animationDistance,0), .1f,_easeType);
		}
		else if(animationType == ButtonAnimationType.MoveDown)
		{
			SWAnimator.MoveTo(transform, localPosition - new Vector3(0,_animationDistance,0), .1f,_easeType);
		}
		
		// The flag turns true when the 0.1 s tween ends, which tells later steps that the return
		// tween can start right away.
		animated = false;
		Invoke("StartAnimationDone", .1f);
	}
	
	void StartAnimationDone()
	{
		animated = true;
	}
	
	/// <summary>
	/// Sets width and height to the texture's pixel size divided by s, resets localScale to one and
	/// rebuilds the mesh. For example, a 256×128 texture with s 2 gives 128×64. Sprite mode
	/// measures the sprite's rect instead of the whole texture. Without a main texture it does
	/// nothing.
	/// </summary>
	public void SizeToFit(float s = 1){
		sizeForFit = s;
		
		if(GetComponent<Renderer>().sharedMaterial.mainTexture != null)
		{
			Vector2 _size;
			if(meshType == MeshType.Sprite)
			{
				width = spriteTexture.textureRect.width/s;
				height = spriteTexture.textureRect.height/s;
			}
			else
			{
				_size = new Vector2(GetComponent<Renderer>().sharedMaterial.mainTexture.width,GetComponent<Renderer>().sharedMaterial.mainTexture.height);
				
				width = _size.x/s;
				height = _size.y/s;
			}
			
			transform.localScale = new Vector3(1,1,1);
			UpdateMesh();
		}

	}
	
	/// <summary>
	/// Uses the larger of the two pixel-to-box ratios so that both sides fit inside maxSize. For
	/// example, 400×200 into 100×100 gives ratios 4 and 2, so s is 4 and the size becomes 100×50.
	/// </summary>
	public void SizeToFit(Vector2 maxSize){
		if(GetComponent<Renderer>().sharedMaterial.mainTexture != null)
		{
			float _s = GetComponent<Renderer>().sharedMaterial.mainTexture.width/maxSize.x;
			
			if(_s < GetComponent<Renderer>().sharedMaterial.mainTexture.height/maxSize.y)
			{
				_s = GetComponent<Renderer>().sharedMaterial.mainTexture.height/maxSize.y;
			}
			
			SizeToFit(_s);
		}

	}
	
	/// <summary>
	/// Returns at once if the press tween has finished, otherwise waits 0.2 s first.
	/// </summary>
	void BackAnimation(){
		
		if(animated)
		{
			_BackAnimation();
		}
		else
		{
			Invoke("_BackAnimation", (float).2);
		}

		
	}
	
	/// <summary>
	/// Tweens back to the rest scale or position captured in OnDown over 0.25 s, with an ease that
	/// mirrors the press tween.
	/// </summary>
	void _BackAnimation(){
		if(animationType != ButtonAnimationType.ButtonAnimationNone)
		{
			AnimatorEaseType _easeType = AnimatorEaseType.Linear;
			if(animationEffect == ButtonAnimationEffect.Bounce)
			{
				_easeType = AnimatorEaseType.EaseOutBack;
			}
			else if(animationEffect == ButtonAnimationEffect.EaseInOut)
			{
				_easeType = AnimatorEaseType.EaseOutCubic;
			}
			else if(animationEffect == ButtonAnimationEffect.EaseOutIn)
			{
				_easeType = AnimatorEaseType.EaseInCubic;
			}
			
			
			
			if(animationType == ButtonAnimationType.Bigger || animationType == ButtonAnimationType.Smaller)
			{
				SWAnimator.ScaleTo(transform, localScale, .25f,_easeType,1);
			}
			else if(animationType == ButtonAnimationType.MoveLeft || animationType == ButtonAnimationType.MoveRight || animationType == ButtonAnimationType.MoveUp || animationType == ButtonAnimationType.MoveDown)
			{
				SWAnimator.MoveTo(transform, localPosition, .25f,_easeType);
			}
		}
	}
	
	/// <summary>
	/// When doubleClickEvent is non-null, the lock is applied only after a double click fires.
	/// Otherwise every release locks the button.
	/// </summary>
	void OnUp(Vector2 pos){
		if(buttonEnabled)
		{
			if(doubleClickEvent != null)
			{
				if(target != null && doubleClickCheck)
				{
					target.SendMessage(doubleClickEvent, this, SendMessageOptions.DontRequireReceiver);
					if(buttonLockEnabled)
					{
						LockForSecond(buttonLockSeconds);
					}
				}
			}
			else if(buttonLockEnabled)
			{
				LockForSecond(buttonLockSeconds);
			}
			
			
			try{
				
				
				// The flag is set after the double-click check, so this release opens the window
				// for the next one.
				doubleClickCheck = true;
				Invoke("RestoreDoubleClickCheck", (float).3);
				
				if(releaseEvent != null)
				{
					// When delaying, the release event waits 0.25 s, or 0.5 s if the press tween
					// has not finished yet.
					if(animationType != ButtonAnimationType.ButtonAnimationNone 
						&& delayAnimationTouchUpEvent)
					{
						float _backAnimationTime = 0;
						if(!animated)
						{
							_backAnimationTime = .25f;
						}
						
						Invoke("UpEvent", .25f + _backAnimationTime);
					}
					else
					{
						UpEvent();
					}
				}
				
				// With an animation, the texture reset waits 0.25 s, the same length as the return
				// tween in _BackAnimation.
				if(animationType != ButtonAnimationType.ButtonAnimationNone)
				{
					Invoke("ResetNormalTexture", .25f);

				}
				else
				{	
					try{
						ResetNormalTexture();
					}catch{

					}
				}
				
				// A scene change or URL opening waits 0.25 s behind a 0.25 s lock when there is an
				// animation, so the tween can play first.
				if(_shouldChangeScene || _isAppStoreButton)
				{
					if(animationType != ButtonAnimationType.ButtonAnimationNone)
					{
						LockForSecond( .25f);
						Invoke("AdditionalUpEvent", .25f);
					}
					else
					{
						AdditionalUpEvent();
					}
				}
			}catch{
				
				
			}

		}


	}
	
	
	void RestoreDoubleClickCheck(){
		
		doubleClickCheck = false;
	}
	
	/// <summary>
	/// Un-highlights only when the material has a texture and the button highlights on press.
	/// </summary>
	void ResetNormalTexture(){
		if(GetComponent<Renderer>().sharedMaterial.mainTexture && highlightedWhenPressed){
			highlighted = false;
		}
	}
	
	void UpEvent(){
		if(target != null)
		{
			target.SendMessage(releaseEvent, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// The scene is loaded with _sceneChageEffect over _sceneChageTime, and an app-store button
	/// opens _websiteURL.
	/// </summary>
	void AdditionalUpEvent(){
		if(_shouldChangeScene)
		{
			SceneMgr.LoadScene(_changeSceneName,_sceneChageEffect, _sceneChageTime, AnimatorEaseType.EaseOutCubic);
		}
		
		if(_isAppStoreButton)
		{
			Application.OpenURL(_websiteURL);
		}
		
	}
	
	/// <summary>
	/// A release off the button clears the press highlight and applies the lock, but sends only
	/// releaseOutsideEvent.
	/// </summary>
	void OnUpOutSide(Vector2 pos){
		if(buttonEnabled)
		{
			if(texture && highlightedWhenPressed){
				highlighted = false;
			}
			
			
			if(buttonLockEnabled)
			{
				LockForSecond(buttonLockSeconds);
			}
			
			if(releaseOutsideEvent != null)
			{	
				UpOutsideEvent();	
			}
		}

	}
	
	void UpOutsideEvent(){
		if(target != null)
		{
			target.SendMessage(releaseOutsideEvent, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// A single marker object shared by every Button. It is created once, left inactive, and
	/// reparented to whichever button starts a drag.
	/// </summary>
	static GameObject dragMousePoint;
	/// <summary>
	/// Needs a target as well as the enabled state. With a Rigidbody2D, the marker is placed at the
	/// touch, drag is raised to 90 and angular drag to 60, and a ButtonForce component is given the
	/// marker. Without one, only the message is sent.
	/// </summary>
	public void DragStart(){
		if(target && buttonEnabled)
		{
			if(GetComponent<Rigidbody2D>())
			{
				if( dragMousePoint == null )
				{
					
					dragMousePoint = new GameObject();
					dragMousePoint.name = "_MousePoint";
					dragMousePoint.SetActive(false);
				}
				
				
				dragMousePoint.transform.position = touchPositionInWorld;
				dragMousePoint.transform.parent = transform;
				GetComponent<Rigidbody2D>().drag = 90;
				GetComponent<Rigidbody2D>().angularDrag = 60;
				gameObject.AddComponent<ButtonForce>().dragMousePoint = dragMousePoint;
			}
			target.SendMessage(dragStartEvent, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Without a Rigidbody2D the button follows the touch directly, projected at its own depth from
	/// the camera plus SWMain.touchOffset. Moving does not require a target; only the message does.
	/// </summary>
	public void DragMove(){
		if(buttonEnabled)
		{
			if(!GetComponent<Rigidbody2D>())
			{
				Camera _touchCamera = SWMain.touchCamera;
				Vector3 point = _touchCamera.ScreenToWorldPoint(new Vector3(SWMain.touchPoint.x, SWMain.touchPoint.y, gameObject.transform.position.z - _touchCamera.transform.position.z));
				
				gameObject.transform.position = point + SWMain.touchOffset;
			}
			
			if(target != null)
			{
				target.SendMessage(dragMoveEvent, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void TouchMoveInside(){
		
		if(buttonEnabled)
		{
			if(target != null)
			{
				target.SendMessage(touchMoveInsideEvent, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void TouchMoveOutside(){
		
		if(buttonEnabled)
		{
			if(target != null)
			{
				
				target.SendMessage(touchMoveOutsideEvent, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Removes the ButtonForce added by DragStart and drops both drag values back to 2.
	/// </summary>
	public void DragEnd(){
		if(target && buttonEnabled){
			
			
			if(GetComponent<Rigidbody2D>())
			{
				
				DestroyImmediate(GetComponent<ButtonForce>());
				GetComponent<Rigidbody2D>().drag = 2;
				GetComponent<Rigidbody2D>().angularDrag = 2;
			}
			target.SendMessage(dragEndEvent, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Does nothing when physics is enabled. It disables the colliders directly and leaves the
	/// stored enabled flag alone, so UnlockButton can restore the collider to that flag after sec
	/// seconds.
	/// </summary>
	public void LockForSecond(float sec){
		if(enablePhysics)
		{
			return ;
		}
		
		if(GetComponent<Collider>() != null)
		{
			GetComponent<Collider>().enabled = false;
		}
		if(GetComponent<Collider2D>() != null)
		{
			GetComponent<Collider2D>().enabled = false;
		}
		Invoke("UnlockButton", sec);
	}

	
	/// <summary>
	/// Re-running the setter re-enables the collider only if the button is still meant to be
	/// enabled.
	/// </summary>
	void UnlockButton(){
		buttonEnabled = buttonEnabled;

	}

	/// <summary>
	/// Outside play mode a new material is always built; in play mode an existing one is reused.
	/// The enabled state and localized textures are then reapplied, and a material without a
	/// texture falls back to clearTexture through the texture setter.
	/// </summary>
	void Awake(){
		if(!Application.isPlaying)
		{
			CreateMaterial(true);
		}
		else
		{
			CreateMaterial();
		}
		
		UpdateMesh(false);

		buttonEnabled = buttonEnabled;
		UpdateLocalization();
		
		if(GetComponent<Renderer>().sharedMaterial.mainTexture == null)
		{
			texture = null;
		}
	}
	
	public static Button Find(string name)
	{
		GameObject _gameObject = GameObject.Find(name);
		if(_gameObject != null)
		{
			return _gameObject.GetComponent<Button>();
		}
		return null;
	}
	
	/// <summary>
	/// Holds the single running load, so a newer LoadTexture call stops the older one.
	/// </summary>
	Coroutine loadTextureCoroutine;
	/// <summary>
	/// A null or empty URL is ignored. By default the current image is cleared while the new one
	/// loads.
	/// </summary>
	public void LoadTexture(string url, int timeStamp = 0, float sizeToFitScale = 0, bool clearCurrentTexture = true)
	{
		if(string.IsNullOrEmpty(url))
		{
			return ;
		}

		if(clearCurrentTexture)
		{
			this.texture = null;
		}

		if(loadTextureCoroutine != null)
		{
			StopCoroutine(loadTextureCoroutine);
			loadTextureCoroutine = null;
		}
		
		loadTextureCoroutine = StartCoroutine(LoadTextureSync(url, timeStamp, sizeToFitScale));
	}
	
	/// <summary>
	/// A cache hit is applied at once without a fade. Otherwise the image is downloaded; on error a
	/// warning is logged and the method stops before any resize. A downloaded image gets clamp
	/// wrapping, is cached only for http or https URLs, and fades in over 0.2 s. A positive
	/// sizeToFitScale resizes the button afterwards.
	/// </summary>
	public IEnumerator LoadTextureSync(string url, int timeStamp , float sizeToFitScale = 0)
	{
        WWW www = null;
        Texture2D cacheTexture = TextureCache.LoadTexture(url);
        if (cacheTexture != null)
        {
            this.texture = cacheTexture;
        }
        else
        {
            www = new WWW(url);

            yield return www;
            if (www.error != null)
            {
                Debug.LogWarning("Fail to load image(" + url + ")");
                www.Dispose();
                yield break;

            }
            this.texture = www.texture;
            www.Dispose();
            this.texture.wrapMode = TextureWrapMode.Clamp;

            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                TextureCache.SaveCacheData(url, texture);
            }

            SWAnimator.AlphaFadeFromTo(this, 0, 1, .2f, false, AnimatorEaseType.Linear);
        }
			
		if(sizeToFitScale > 0)
		{
			this.SizeToFit(sizeToFitScale);
		}
	}


    /// <summary>
    /// SizeToFit(1) sizes the button to the texture's pixels, and does nothing when the texture is
    /// null. The parent is set after sizing.
    /// </summary>
    public static Button Create(string name, Texture2D texture = null, Transform parent = null)
    {
        GameObject _view = new GameObject();
        _view.name = name;
        Button _viewObject = _view.AddComponent<Button>();
        _viewObject.texture = texture;
        _viewObject.SizeToFit(1);
        if (parent != null)
        {
            _viewObject.transform.parent = parent;
        }
        return _viewObject;
    }

	/// <summary>
	/// Note the parameter order: this overload takes lastFrame before loopCount, while the array
	/// overload takes loopCount first. Both forward the arguments in the same order.
	/// </summary>
	public void PlayImageAnimation(
		ArrayList imageList, 
		float timeBetween,
		ImageLastFrame lastFrame = ImageLastFrame.First, 
		int loopCount = 1,
		ImageLoopType loopType = ImageLoopType.ABAB)
	{
		StopAnimation();
		
		StartCoroutine(_PlayImageAnimation(
			imageList,
			timeBetween,
			loopCount,
			lastFrame,
			loopType));
	}
	
	
	public void PlayImageAnimation(
		Texture2D[] imageList, 
		float timeBetween,
		int loopCount = 1,
		ImageLastFrame lastFrame = ImageLastFrame.First, 
		ImageLoopType loopType = ImageLoopType.ABAB)
	{
		StopAnimation();
		
		StartCoroutine(_PlayImageAnimation(
			imageList,
			timeBetween,
			loopCount,
			lastFrame,
			loopType));
	}
	
	/// <summary>
	/// StopAllCoroutines also stops a texture load in progress. The normal texture is then
	/// re-applied.
	/// </summary>
	public void StopAnimation()
	{
		StopAllCoroutines();
		texture = texture;
	}
	
	/// <summary>
	/// Only in play mode. Each enabled set picks its texture by Language.languageIndex.
	/// </summary>
	public void UpdateLocalization(){
		if(Application.isPlaying)
		{
			if(isLocalizeTexture)
			{
				texture = localizeTextures[Language.languageIndex];
			}
			
			if(isLocalizeTextureHighlighted)
			{
				textureHighlighted = localizeTextureHighlighteds[Language.languageIndex];
			}
			
			if(isLocalizeTextureDisabled)
			{
				textureDisabled = localizeTextureDisableds[Language.languageIndex];
			}
		}
	}

	/// <summary>
	/// The child is looked up by name and must carry a Label component.
	/// </summary>
	public new void SetLabelText(string childLabelName, string text)
	{
		transform.FindChild(childLabelName).GetComponent<Label>().text = text;
	}
	
	public new string GetLabelext(string childLabelName)
	{
		return transform.FindChild(childLabelName).GetComponent<Label>().text;
	}

}
