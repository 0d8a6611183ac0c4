using UnityEngine;
using System.Collections;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class ImageView : View
{
	
	#region  "Public Properties"
	
	[HideInInspector]
	public bool isRepeat = false;
	[HideInInspector]
	public int repeatX = 1;
	[HideInInspector]
	public int repeatY = 1;

	[HideInInspector]
	public string userInfo;
	
	[HideInInspector]
	public bool isLocalizeTexture;
	[HideInInspector]
	public bool isLocalizeTextureHighlighted;
	[HideInInspector]
	public Texture2D[] localizeTextures;
	[HideInInspector]
	public Texture2D[] localizeTextureHighlighteds;
	
	[SerializeField, HideInInspector]
	RenderMode _renderMode;
	public RenderMode renderMode {
		get {
			return _renderMode;
		}
		set {
			if (_renderMode != value) {
				_renderMode = value;
				CreateMaterial (true);
			}
		}
	}

	[SerializeField, HideInInspector]
	Texture2D _texture;
    [SerializeField, HideInInspector]
    Texture2D _textureHighlighted;
    [SerializeField, HideInInspector]
    Sprite _sprite;
    [SerializeField, HideInInspector]
    Sprite _spriteHighlighted;
    [SerializeField, HideInInspector]
    bool _highlighted;

    public Sprite spriteTexture {
        get
        {
            return _sprite;
        }
        set
        {
            _sprite = value;
            if (value != null)
            {
                texture = _sprite.texture;
                if (!_highlighted)
                {
                    var rect = _sprite.textureRect;
                    spriteUVs = new Vector2[4];
                    spriteUVs[0] = new Vector2(rect.x / texture.width, rect.y / texture.height);
                    spriteUVs[1] = new Vector2(rect.x / texture.width, (rect.y + rect.height) / texture.height);
                    spriteUVs[2] = new Vector2((rect.x + rect.width) / texture.width, (rect.y + rect.height) / texture.height);
                    spriteUVs[3] = new Vector2((rect.x + rect.width) / texture.width, rect.y / texture.height);

                    UpdateMesh(true);
                }
            }
            else
                texture = null;
        }
    }

    public Sprite spriteTextureHighlighted
    {
        get
        {
            return _spriteHighlighted;
        }
        set
        {
            _spriteHighlighted = value;
            if (value != null)
            {
                textureHighlighted = _spriteHighlighted.texture;
                if (_highlighted) {
                    var rect = _spriteHighlighted.textureRect;
                    spriteUVs = new Vector2[4];
                    spriteUVs[0] = new Vector2(rect.x / textureHighlighted.width, rect.y / textureHighlighted.height);
                    spriteUVs[1] = new Vector2(rect.x / textureHighlighted.width, (rect.y + rect.height) / textureHighlighted.height);
                    spriteUVs[2] = new Vector2((rect.x + rect.width) / textureHighlighted.width, (rect.y + rect.height) / textureHighlighted.height);
                    spriteUVs[3] = new Vector2((rect.x + rect.width) / textureHighlighted.width, rect.y / textureHighlighted.height);

                    UpdateMesh(true);
                }
            }
            else
                textureHighlighted = null;
        }
    }

    [HideInInspector, SerializeField]
	float _shadowOpacity = 0.5f;

	public float shadowOpacity {
		get {
			return _shadowOpacity;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.SetFloat ("_ShadowOpacity", value);
			_shadowOpacity = value;
		}
	}

	[HideInInspector, SerializeField]
	float _brightness = 0.5f;

	public float brightness {
		get {
			return _brightness;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.SetFloat ("_Brightness", value);
			_brightness = value;
		}
	}

	[HideInInspector, SerializeField]
	float _shadowOffsetX = 0.02f;
	
	public float shadowOffsetX {
		get {
			return _shadowOffsetX;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.SetFloat ("_XOffset", value);
			_shadowOffsetX = value;
		}
	}
	
	[HideInInspector, SerializeField]
	float _shadowOffsetZ = 0.05f;
	
	public float shadowOffsetZ {
		get {
			return _shadowOffsetZ;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.SetFloat ("_ZOffset", value);
			_shadowOffsetZ = value;
		}
	}

	[SerializeField, HideInInspector]
	float _shadowOffsetY = -0.02f;
	
	public float shadowOffsetY {
		get {
			return _shadowOffsetY;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.SetFloat ("_YOffset", value);
			_shadowOffsetY = value;
		}
	}

	[HideInInspector, SerializeField]
	Color _tintColor = new Color (1, 1, 1, 1);
	
	public Color tintColor {
		get {
			return _tintColor;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.color = value;
			_tintColor = value;
		}
	}

	[HideInInspector, SerializeField]
	float _opacity = 1.0f;
	
	public float opacity {
		get {
			return _opacity;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.SetFloat ("_Alpha", value);
			_opacity = value;
		}
	}

	[SerializeField, HideInInspector]
	float _fadeLevel = 1.0f;
	
	public float fadeLevel {
		get {
			return _fadeLevel;
		}
		set {
			GetComponent<Renderer> ().sharedMaterial.SetFloat ("_FadeLevel", value);
			_fadeLevel = value;
		}
	}

	public bool highlighted {
		get {
			return _highlighted;
		}
		set {
			_highlighted = value;
			if (_textureHighlighted) {
				if (_highlighted && _textureHighlighted != null) {
                    if (meshType == MeshType.Sprite)
                        spriteTextureHighlighted = spriteTextureHighlighted;
                    else
					    GetComponent<Renderer> ().sharedMaterial.mainTexture = _textureHighlighted;
				} else {
                    if (meshType == MeshType.Sprite)
                        spriteTexture = spriteTexture;
                    else
					{
						if (_texture == null)
							GetComponent<Renderer> ().sharedMaterial.mainTexture = clearTexture;
						else
							GetComponent<Renderer> ().sharedMaterial.mainTexture = _texture;
					}
                }
			}
		}
	}

	public Texture2D texture {
		get {
			return _texture;
		}
		set {
			_texture = value;
			if (!highlighted || textureHighlighted == null) {
				if (value != null) {
					GetComponent<Renderer> ().sharedMaterial.mainTexture = _texture;
					if (keepRatio && meshType == MeshType.Ellipse) {
						UpdateMesh (true);
					}
				} else {
					GetComponent<Renderer> ().sharedMaterial.mainTexture = clearTexture;
				}
			}
		}
	}
	
	public Texture2D textureHighlighted {
		get {
			return _textureHighlighted;
		}
		set {
			_textureHighlighted = value;
			if (highlighted && value != null) {
				if (value != null) {
					GetComponent<Renderer> ().sharedMaterial.mainTexture = _textureHighlighted;
				} else {
					GetComponent<Renderer> ().sharedMaterial.mainTexture = clearTexture;
				}
			}
		}
	}

	#endregion
	
	#region "Public Functions"
	
	public void CreateMaterial (bool forceCreate = false)
	{
		if (GetComponent<MeshRenderer> () == null) {
			gameObject.AddComponent<MeshRenderer> ();
		}

		Material cachedMaterial = _GetCachedMaterial (texture, renderMode);
        if (meshType == MeshType.Sprite)
            GetComponent<Renderer> ().sharedMaterial = cachedMaterial;

        Shader shader = null;
        if (GetComponent<Renderer>().sharedMaterial != null && !forceCreate)
            shader = GetComponent<Renderer>().sharedMaterial.shader;
		else
			shader = GetShaderByRenderMode (renderMode);

		if (GetComponent<Renderer> ().sharedMaterial == null || forceCreate) {
			GetComponent<Renderer> ().sharedMaterial = new Material (shader);
		}

		if (meshType == MeshType.Sprite && cachedMaterial == null) {
			_AddCachedMaterial (GetComponent<Renderer> ().sharedMaterial);
		}

		if (highlighted) {
			GetComponent<Renderer> ().sharedMaterial.mainTexture = textureHighlighted;
		} else {
			GetComponent<Renderer> ().sharedMaterial.mainTexture = texture;
		}

        texture = texture;
		switch (renderMode) {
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

	public void SizeToFit (float s = 1)
	{
        try
        {
            sizeForFit = s;
            if (GetComponent<Renderer>().sharedMaterial.mainTexture != null)
            {
                if (meshType == MeshType.Sprite)
                {
                    width = spriteTexture.textureRect.width / s;
                    height = spriteTexture.textureRect.height / s;
                }
                else
                {
                    var size = new Vector2(GetComponent<Renderer>().sharedMaterial.mainTexture.width, GetComponent<Renderer>().sharedMaterial.mainTexture.height);
                    width = size.x * repeatX / s;
                    height = size.y * repeatY / s;
                }
                transform.localScale = new Vector3(1, 1, 1);
                UpdateMesh(true);
            }
        }
        catch
        {
        }
	}
	
	public void SizeToFit (Vector2 maxSize)
	{
		if (GetComponent<Renderer> ().sharedMaterial.mainTexture != null) {
			float s = GetComponent<Renderer> ().sharedMaterial.mainTexture.width / maxSize.x;
			if (s < GetComponent<Renderer> ().sharedMaterial.mainTexture.height / maxSize.y) {
				s = GetComponent<Renderer> ().sharedMaterial.mainTexture.height / maxSize.y;
			}
			SizeToFit (s);
		} 
	}

	#endregion
	
	#region "Life Cycle"
	
	void Awake ()
	{
        if (!Application.isPlaying)
        {
            CreateMaterial(true);
        }
        else
        {
            CreateMaterial(false);
        }
		UpdateMesh (false);
		UpdateLocalization ();
		
		if (GetComponent<Renderer> ().sharedMaterial.mainTexture != null) {
			if (isRepeat) {
				GetComponent<Renderer> ().sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
				GetComponent<Renderer> ().sharedMaterial.mainTextureScale = new Vector2 (repeatX, repeatY);
			} else {
				GetComponent<Renderer> ().sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Clamp;
			}
		} else {
			texture = null;
		}
        CreatePhysicsLine();
	}

	
	public static ImageView Find (string name)
	{
		var go = GameObject.Find (name);
		if (go != null) {
			return go.GetComponent<ImageView> ();
		} else {
			return null;
		}
	}

	public static ImageView Create (string name, Texture2D texture = null, Transform parent = null)
	{
		var go = new GameObject ();
		go.name = name;
		var imageView = go.AddComponent<ImageView> ();
		imageView.texture = texture;
		imageView.SizeToFit (1);
		if (parent != null) {
			imageView.transform.parent = parent;
		}
		return imageView;
	}
	
	#endregion

	Coroutine loadTextureCoroutine;

	public void LoadTexture (string url, float maxWidth = 0, float maxHeight = 0, bool clearCurrentTexture = true)
	{
		if (string.IsNullOrEmpty (url)) {
			return;
		}

		if (clearCurrentTexture) {
			texture = null;
		}

		if (loadTextureCoroutine != null) {
			StopCoroutine (loadTextureCoroutine); 
			loadTextureCoroutine = null;
		}
		loadTextureCoroutine = StartCoroutine (LoadTextureSync (url, maxWidth, maxHeight));
	}

	public IEnumerator LoadTextureSync (string url, float maxWidth = 0, float maxHeight = 0)
	{
		Texture2D cacheTexture = TextureCache.LoadTexture(url);
		if (cacheTexture) {
			texture = cacheTexture;
		} else {
			WWW www = new WWW (url);
			yield return www;
			if (!string.IsNullOrEmpty (www.error)) {
				Debug.LogWarning ("Fail to load image(" + url + ")");
				www.Dispose ();
                yield break;
			}
			texture = www.texture;
			www.Dispose ();

            texture.wrapMode = TextureWrapMode.Clamp;
			if(url.StartsWith("http://") || url.StartsWith("https://"))
			{
				TextureCache.SaveCacheData(url, texture);
			}

			SWAnimator.AlphaFadeFromTo (this, 0, 1, 0.2f);
        }
        if (maxWidth != 0 && maxHeight != 0)
        {
            SizeToFit(new Vector2(maxWidth, maxHeight)); 
        }
	}

	public void PlayImageAnimation (ArrayList imageList, float timeBetween, int loopCount = 1, 
	                                ImageLastFrame lastFrame = ImageLastFrame.First, ImageLoopType loopType = ImageLoopType.ABAB)
	{
		StopAnimation ();
		StartCoroutine (_PlayImageAnimation (imageList, timeBetween, loopCount, lastFrame, loopType));
	}

	public void PlayImageAnimation (Texture2D[] imageList, float timeBetween, int loopCount = 1, 
	                                ImageLastFrame lastFrame = ImageLastFrame.First, ImageLoopType loopType = ImageLoopType.ABAB)
	{
		StopAnimation ();
		StartCoroutine (_PlayImageAnimation (imageList, timeBetween, loopCount, lastFrame, loopType));
	}

	public void StopAnimation ()
	{
		StopAllCoroutines ();
		texture = texture;
	}

	public void UpdateLocalization ()
	{
		if (Application.isPlaying) {
			if (isLocalizeTexture) {
				texture = localizeTextures [Language.languageIndex];
			}
			if (isLocalizeTextureHighlighted) {
				textureHighlighted = localizeTextureHighlighteds [Language.languageIndex];
			}
		}
	}
}
