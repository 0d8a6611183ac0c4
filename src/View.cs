/*
 * Builds and shows a mesh for a 2D view sized by width, height and an anchor point: a quad with
 * full or sprite UVs, a nine-slice grid whose borders keep their size, or an ellipse fan. Setting
 * width, height, zOrder or meshType rebuilds the mesh through UpdateMesh, which adds the
 * MeshFilter and MeshRenderer when missing and destroys the mesh this view built before. Awake
 * builds the mesh, gives the renderer a PureColor material if it lacks one and, in play mode, may
 * bind a PhysicalLine to a joint. The rest toggles visibility, plays texture animations and sets
 * rigidbody values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using UnityEngine.UI;

[ExecuteInEditMode]
public class View : MonoBehaviour{

    
    [HideInInspector]public float _zOrder;
    [SerializeField]
    [HideInInspector]
    private Color bgColor;

    [HideInInspector]
    [SerializeField]
    private MeshType _meshType;

    /// <summary>
    /// Corner UVs for the Sprite mesh type; when set, they need four entries in UpdateMesh's corner
    /// order: bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected Vector2[] spriteUVs;
    static Texture2D _clearTexture;
	[HideInInspector]
	public Texture2D physicsLineTexture;
	[HideInInspector]
	public bool isRepeatTexture;
	[HideInInspector]
    public bool enablePhysics;

    [HideInInspector]
    public HangJointType hangJointType;

    [SerializeField]
    [HideInInspector]
    bool _hidden;

    //frame
    [HideInInspector]
    public Vector2 anchorPoint = new Vector2(0.5f, 0.5f);
	[HideInInspector]
	[SerializeField]
	protected float _width = 300f;
	[HideInInspector]
	[SerializeField]
	protected float _height = 300f;

    /// <summary>
    /// Border sizes of the Extendable grid: the left and right columns keep extendFixedWidth, the
    /// top and bottom rows keep extendFixedHeight, and the middle stretches; UpdateMesh stores
    /// negatives back as 0.
    /// </summary>
    [HideInInspector]
    public float extendFixedWidth = 10f;
    [HideInInspector]
    public float extendFixedHeight = 10f;
    /// <summary>
    /// Rim vertex and triangle count of the Ellipse mesh; UpdateMesh raises values below 3 to 3.
    /// The keepRatio field below makes its UVs keep the texture's aspect.
    /// </summary>
    [HideInInspector]
    public int ellipseFans = 20;
    [HideInInspector]
    public bool keepRatio = true;

    /// <summary>
    /// Scales the Extendable border's UV share; with 1, each mesh unit of border maps to one
    /// texture pixel.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    protected float sizeForFit = 1f;

    [HideInInspector]
    public bool _autoSetPhysics = true;
    [HideInInspector]
    public float physicalLineWidth = 10f;
    [HideInInspector]
    public float physicalLineHeight = 40f;

    [HideInInspector]
    public float zOffset = -1f;

    // The mesh this view built last; a copy made by Instantiate shares it without owning it.
    private Mesh _builtMesh;



    /// <summary>
    /// Gets screen pixels per world unit from the main camera and converts the screen size to world
    /// units. It then tests whether the view's rectangle overlaps a screen-sized box centred on the
    /// world origin. Example: 1000 pixels wide at 2 pixels per unit gives a half-width of 250.
    /// Width and height are used without the transform's scale.
    /// </summary>
    public bool isInScreen{
        get{
            float pixel2Unit = (Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0)) - Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0))).x;
            var p = transform.position;
            if(p.x - anchorPoint.x * width < Screen.width / pixel2Unit / 2 && 
                p.x + (1 - anchorPoint.x) * width > -Screen.width / pixel2Unit / 2 &&
                p.y - anchorPoint.y * height < Screen.height / pixel2Unit / 2 && 
                p.y + (1 - anchorPoint.y) * height > -Screen.height / pixel2Unit / 2){
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// One shared 1x1 transparent texture, created on first use; Apply uploads the pixel, and the
    /// texture is rebuilt if Unity has destroyed it.
    /// </summary>
    public static Texture2D clearTexture{
        get{
            if(_clearTexture == null){
                _clearTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                _clearTexture.SetPixel(0, 0, Color.clear);
                _clearTexture.Apply();
            }
            return _clearTexture;
        }
    }

    public bool autoSetPhysics{
        get{
            return _autoSetPhysics;
        }
        set{
            _autoSetPhysics = value;
            // Acts only when set to true with a Rigidbody2D present: it sets drag 2, gravity scale
            // 300 and mass as collider area times 0.000075. A 100 by 200 box gives 1.5 and a
            // circle of radius 100 gives about 2.36; a circle overrides a box because it is
            // applied later.
            if(value && GetComponent<Rigidbody2D>() != null){
                GetComponent<Rigidbody2D>().drag = 2;
                GetComponent<Rigidbody2D>().angularDrag = 2;
                GetComponent<Rigidbody2D>().gravityScale = 3 * 100;
                var density = 0.000075f;
                var boxCollider = GetComponent<BoxCollider2D>();
                if(boxCollider != null){
                    GetComponent<Rigidbody2D>().mass = boxCollider.size.x * boxCollider.size.y * density;
                }
                var circleCollider = GetComponent<CircleCollider2D>();
                if(circleCollider != null){
                    GetComponent<Rigidbody2D>().mass = circleCollider.radius * circleCollider.radius * Mathf.PI * density;
                }
                var collider = GetComponent<PolygonCollider2D>();
                if(collider != null){
                    var points = collider.points;
                    var pl = new ArrayList();
                    foreach(Vector2 p in points){
                        pl.Add(p);
                         Debug.Log(p);
                    }
                     Debug.Log("-------");
                }
            }
        }
    }

    public bool hidden{
        get{
            return _hidden;
        }
        set{
            _hidden = value;
            // Hiding disables the renderer and the first collider found, checking 3D before 2D;
            // showing re-enables that collider only while this component is enabled.
            GetComponent<Renderer>().enabled = !_hidden;
            if(GetComponent<Collider>() != null){
                if(value){
					GetComponent<Collider>().enabled = false;
				}else{
                    if(enabled){
					    GetComponent<Collider>().enabled = true;
                    }
				}
            }else if(GetComponent<Collider2D>() != null){
                if(value){
					GetComponent<Collider2D>().enabled = false;
				}else{
                    if(enabled){
					    GetComponent<Collider2D>().enabled = true;
                    }
				}
            }
            //button
            Button b = GetComponent<Button>();
            if(b){
                // A button whose appearanceType isn't Texture keeps its renderer off either way;
                // hiding also cancels its pending UnlockButton invoke.
                if(b.appearanceType != ButtonAppearance.Texture){
					GetComponent<Renderer>().enabled = false;
				}
                if(value){
                    b.CancelInvoke("UnlockButton");
                }
            }
        }
    }

    /// <summary>
    /// Each assignment of width, height, zOrder or meshType rebuilds the whole mesh, so setting
    /// width and then height builds two meshes.
    /// </summary>
    public float width{
        set{
            _width = value;
            UpdateMesh();
        }
        get{
            return _width;
        }
    }

    public float zOrder{
        set{
            _zOrder = value;
            UpdateMesh();
        }
        get{
            return _zOrder;
        }
    }
    public float height{
        set{
            _height = value;
            UpdateMesh();
        }
        get{
            return _height;
        }
    }
    public MeshType meshType{
        set{
            _meshType = value;
            UpdateMesh();
        }
        get{
            return _meshType;
        }
    }
    
    /// <summary>
    /// UpdateMesh goes first because it adds the MeshRenderer that CreateMaterial reads; with
    /// ExecuteInEditMode this also runs in the editor.
    /// </summary>
    void  Awake(){
        UpdateMesh();
        CreateMaterial();
        CreatePhysicsLine();
    }

	/// <summary>
	/// Needs play mode, a physicsLineTexture and a DistanceJoint2D or SpringJoint2D. The line is
	/// created under this view's parent, prefers the distance joint when both exist, and gets its
	/// joint before InitSetting.
	/// </summary>
	protected void CreatePhysicsLine(){
		if(Application.isPlaying){
			if(physicsLineTexture){
				if(GetComponent<DistanceJoint2D>() || GetComponent<SpringJoint2D>()){
					var pl = PhysicalLine.Create("_physicalLine", physicsLineTexture, transform.parent);
					if(GetComponent<DistanceJoint2D>()){
						pl.distanceJoint = GetComponent<DistanceJoint2D>();
					}else if(GetComponent<SpringJoint2D>()){
						pl.springJoint = GetComponent<SpringJoint2D>();
					}
					pl.InitSetting();
				}
			}
		}
	}

    //create material while material is null 
    public void CreateMaterial(){
        if(GetComponent<Renderer>().sharedMaterial == null){
			GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Swift/PureColor"));
            // The new material receives the serialized bgColor through backgroundColor, so the
            // stored colour reaches it.
            backgroundColor = bgColor;
        }
    }
    /// <summary>
    /// Writes to the shared material, so every renderer using it changes colour; a material must
    /// exist first.
    /// </summary>
    public Color backgroundColor{
        set{
            bgColor = value;
            GetComponent<Renderer>().sharedMaterial.color = value;
        }

        get{
            return bgColor;
        }
    }

    /// <summary>
    /// CUSTOM keeps the current material's shader and unlisted modes fall back to TextureAlpha;
    /// Shader.Find gives null for a shader it can't find.
    /// </summary>
    protected Shader GetShaderByRenderMode(RenderMode renderMode){
        Shader s = null;
        switch(renderMode){
                case RenderMode.RGBA:
					s = Shader.Find("Swift/TextureAlpha");
                    break;
                case RenderMode.RGBA_OPACITY:
					s = Shader.Find("Swift/TextureAlphaOpacity");
                    break;
                case RenderMode.RGBA_SHADOW:
					s = Shader.Find("Swift/TextureAlphaShadow");
                    break;
                case RenderMode.RGB_BG:
					s = Shader.Find("Swift/TextureBG");
                    break;
                case RenderMode.RGBA_BG:
					s = Shader.Find("Swift/TextureAlphaBG");
                    break;
                case RenderMode.RGBA_FRONT:
					s = Shader.Find("Swift/TextureAlphaFront");
                    break;
                case RenderMode.RGBA_COLOR:
					s = Shader.Find("Swift/TextureAlphaColor");
                    break;
                case RenderMode.RGBA_FADE:
					s = Shader.Find("Swift/TextureAlphaFade");
                    break;
                case RenderMode.RGB:
					s = Shader.Find("Swift/Texture");
                    break;
                case RenderMode.RGBA_BRIGHTNESS:
					s = Shader.Find("Swift/TextureAlphaBrightness");
                    break;
				case RenderMode.CUSTOM:
					s = GetComponent<Renderer>().sharedMaterial.shader;
					break;
                default:
					s = Shader.Find("Swift/TextureAlpha");
					break;
        }
        return s;
    }

    public void UpdateMesh(bool forceCreate = true){
        if(GetComponent<MeshFilter>() == null){
            gameObject.AddComponent<MeshFilter>();
        }
        if(GetComponent<MeshRenderer>() == null){
            gameObject.AddComponent<MeshRenderer>();
        }
        // With forceCreate true, which is the default, a mesh is always built; with false, one is
        // built only when the filter has none.
        if(GetComponent<MeshFilter>().sharedMesh == null || forceCreate){
            var mesh = new Mesh();
            Vector3[] vs = null;
            Vector2[] uvs = null;
            int[] triangles = null;
            if(meshType == MeshType.Simple){
                // Corners sit at minus the anchor times the size and at one minus the anchor times
                // the size. Example: anchor (0.5, 0.5) and 300 by 300 span (-150, -150) to (150,
                // 150); anchor (0, 0) puts the bottom-left corner on the pivot.
                vs =  new Vector3[]{
                 new Vector3(- anchorPoint.x * width, - anchorPoint.y * height, 0), 
                 new Vector3(- anchorPoint.x * width, (1 - anchorPoint.y) * height, 0), 
                 new Vector3((1 - anchorPoint.x) * width, (1 - anchorPoint.y) * height, 0), 
                 new Vector3((1 - anchorPoint.x) * width, - anchorPoint.y * height, 0), 
                };
                uvs = new Vector2[]{
                     new Vector2(0, 0),
                     new Vector2(0, 1),
                     new Vector2(1, 1),
                     new Vector2(1, 0),
                    };
                 triangles = new int[]{0, 1, 2, 0, 2, 3};
            }else if(meshType == MeshType.Sprite){
                vs =  new Vector3[]{
                 new Vector3(- anchorPoint.x * width, - anchorPoint.y * height, 0), 
                 new Vector3(- anchorPoint.x * width, (1 - anchorPoint.y) * height, 0), 
                 new Vector3((1 - anchorPoint.x) * width, (1 - anchorPoint.y) * height, 0), 
                 new Vector3((1 - anchorPoint.x) * width, - anchorPoint.y * height, 0), 
                };
                if(spriteUVs != null){
                    uvs = spriteUVs;
                }else{
                    uvs = new Vector2[]{
                     new Vector2(0, 0),
                     new Vector2(0, 1),
                     new Vector2(1, 1),
                     new Vector2(1, 0),
                    };
                }
                 triangles = new int[]{0, 1, 2, 0, 2, 3};
            }else if(meshType == MeshType.Extendable){
                if(extendFixedWidth < 0){
                    extendFixedWidth = 0;
                }
                if(extendFixedHeight < 0){
                    extendFixedHeight = 0;
                }
                var p1 = new Vector3(- anchorPoint.x * width, - anchorPoint.y * height, 0);
                var p2 = new Vector3(- anchorPoint.x * width, (1 - anchorPoint.y) * height, 0);
                var p3 = new Vector3((1 - anchorPoint.x) * width, (1 - anchorPoint.y) * height, 0);
                var p4 = new Vector3((1 - anchorPoint.x) * width, - anchorPoint.y * height, 0);

                var dfw = new Vector3(extendFixedWidth, 0, 0);
                var dfh = new Vector3(0, extendFixedHeight, 0);

                // Sixteen vertices in four columns, each listed top to bottom. The columns are the
                // left edge, left plus border, right minus border and right edge, and the rows
                // likewise step in by the border from top and bottom, so corner cells keep their
                // size.
                vs =  new Vector3[]{
                 //1
                 p2, p2 - dfh, p1 + dfh, p1,
                 //2
                 p2 + dfw, p2 + dfw - dfh, p1 + dfw + dfh, p1 + dfw, 
                  //3
                 p3 - dfw, p3 - dfw - dfh, p4 - dfw + dfh, p4 - dfw, 
                //5
                p3, p3 - dfh, p4 + dfh, p4, 

                 
                };
                // The UV border share is border size over texture size times sizeForFit. Example:
                // a 10-unit border, a 100-pixel-wide texture and sizeForFit 1 give xRate 0.1, so
                // the side columns use u 0 to 0.1 and 0.9 to 1. Without a texture the rates stay
                // 0.
                float xRate = 0f;
                float yRate = 0f;
                // A failure reading the texture, such as a missing material, ends the rebuild and
                // keeps the previous mesh.
                try{
                    if(this.GetComponent<Renderer>().sharedMaterial.mainTexture != null){
                        xRate = extendFixedWidth / this.GetComponent<Renderer>().sharedMaterial.mainTexture.width * sizeForFit;
                        yRate = extendFixedHeight / this.GetComponent<Renderer>().sharedMaterial.mainTexture.height * sizeForFit;
                    }
                }catch{
                    return;
                }
                
                uvs = new Vector2[]{
                     new Vector2(0, 1),
                     new Vector2(0, 1 - yRate),
                     new Vector2(0, yRate),
                     new Vector2(0, 0),
                    //1
                     new Vector2(xRate, 1),
                     new Vector2(xRate, 1 - yRate),
                     new Vector2(xRate, yRate),
                     new Vector2(xRate, 0),
                     //2
                     new Vector2(1 - xRate, 1),
                     new Vector2(1 - xRate, 1 - yRate),
                     new Vector2(1 - xRate, yRate),
                     new Vector2(1 - xRate, 0),
                     //4
                    new Vector2(1, 1),
                    new Vector2(1, 1 - yRate),
                    new Vector2(1, yRate),
                    new Vector2(1, 0),
                    };
                 // Nine cells of two triangles each; the cell at column c and row r uses vertices
                 // 4c+r, 4c+r+4, 4c+r+1 and 4c+r+5.
                 triangles = new int[]{
                    //1
                    0,4,1,4,5,1,
                    //2
                    1,5,2,5,6,2,
                    //3
                    2,6,3,6,7,3,
                    //5
                    4,8,5,8,9,5,
                    //6
                    5,9,6,9,10,6,
                    //7
                    6,10,7,10,11,7,
                    //4
                    8,12,9,12,13,9,
                    //4`
                    9,13,10,13,14,10,
                    //4``
                    10,14,11,14,15,11
                 };
            }else if(meshType == MeshType.Ellipse){
                if(ellipseFans < 3){
                    ellipseFans = 3;
                }
                vs = new Vector3[ellipseFans + 1];
                uvs = new Vector2[ellipseFans + 1];
                triangles = new int[ellipseFans * 3];

                // Vertex 0 is the box centre after the anchor offset; rim vertex i sits at angle i
                // times 2π divided by ellipseFans, with radii of half the width and half the
                // height.
                vs[0] = new Vector3((0.5f - anchorPoint.x) * width, (0.5f - anchorPoint.y) * height, 0);
                uvs[0] = new Vector2(0.5f, 0.5f);

                for(int i = 0; i < ellipseFans; i ++){
                    vs[i + 1] = new Vector3((0.5f - anchorPoint.x) * width + Mathf.Cos(i * 2 * Mathf.PI / ellipseFans) * width / 2, (0.5f - anchorPoint.y) * height + Mathf.Sin(i * 2 * Mathf.PI / ellipseFans) * height / 2, 0);

                    Texture2D textureForRatio = null;
                    if(GetComponent<Renderer>().sharedMaterial != null){
                        textureForRatio = (Texture2D)GetComponent<Renderer>().sharedMaterial.mainTexture;
                    }
                    // With keepRatio and a texture, UVs along the longer side spread by the size
                    // ratio times the texture's inverse aspect, so both axes cover the same texels
                    // per world unit. Example: a 200 by 100 ellipse on a square texture gets u
                    // from -0.5 to 1.5 and v from 0 to 1.
                    if(keepRatio && textureForRatio != null){
                        if(width > height){
                            uvs[i + 1] = new Vector2(0.5f + Mathf.Cos(i * 2 * Mathf.PI / ellipseFans) * width / height * textureForRatio.height / textureForRatio.width / 2, 
                        0.5f + Mathf.Sin(i * 2 * Mathf.PI / ellipseFans) / 2);
                        }else{
                              uvs[i + 1] = new Vector2(0.5f + Mathf.Cos(i * 2 * Mathf.PI / ellipseFans) / 2, 
                        0.5f + Mathf.Sin(i * 2 * Mathf.PI / ellipseFans) / width * height / textureForRatio.height * textureForRatio.width  / 2);
                        }
                    }else{
                        uvs[i + 1] = new Vector2(0.5f + Mathf.Cos(i * 2 * Mathf.PI / ellipseFans) / 2, 
                        0.5f + Mathf.Sin(i * 2 * Mathf.PI / ellipseFans) / 2);
                    }
                    // Each triangle is centre, next rim vertex, current rim vertex; the modulo
                    // closes the fan, so with 4 fans the last triangle is 0, 1, 4.
                    triangles[i * 3] = 0;
                    triangles[i * 3 + 1] = (i + 1) % ellipseFans + 1;
                    triangles[i * 3 + 2] = i + 1;
                }
            }
            mesh.vertices = vs;
            mesh.uv = uvs;
            mesh.triangles = triangles;
            // Assigning triangles recalculates the bounds, so this override must follow it; only
            // the bounds' centre moves to zOrder, not the vertices.
            if(zOrder != 0){
                Bounds bo = mesh.bounds;
                bo.center = new Vector3(bo.center.x, bo.center.y, zOrder);
                mesh.bounds = bo;
            }
            SetBuiltMesh(mesh);
        }
    }

    // Shows a mesh this view built, destroying the one it built before.
    protected void SetBuiltMesh(Mesh mesh){
        if(_builtMesh != null){
            // DestroyImmediate is used because this also runs in edit mode, where Destroy isn't
            // allowed.
            DestroyImmediate(_builtMesh);
        }
        _builtMesh = mesh;
        GetComponent<MeshFilter>().mesh = mesh;
    }

    /// <summary>
    /// Linear search for a cached material with the same texture and the shader
    /// GetShaderByRenderMode picks; returns null when the list is null or nothing matches.
    /// </summary>
    protected Material _GetCachedMaterial(Texture texture, RenderMode rm){
		if(SWMain._cachedMaterial == null){
			return null;
		}
		foreach(Material mat in SWMain._cachedMaterial){
			if(mat.mainTexture == texture && mat.shader == GetShaderByRenderMode(rm)){
				return mat;
			}
		}
		return null;
	}
	/// <summary>
	/// Adds only when the shared list exists; the result is null in every case.
	/// </summary>
	protected Material _AddCachedMaterial(Material mat){
		if(SWMain._cachedMaterial != null){
			SWMain._cachedMaterial.Add(mat);
			Debug.Log(SWMain._cachedMaterial.Count);
		}
		return null;
	}

    

 
	public static View Find(string name){
		GameObject viewObject = GameObject.Find(name);
		if(viewObject != null){
			return viewObject.GetComponent<View>();
		}
		return null;
	}



	/// <summary>
	/// Translating by the anchor change times the size keeps the drawn rectangle in place. Example:
	/// with width 300 and anchor x going from 0.5 to 0, the vertices shift 150 right and the
	/// transform moves 150 left along local x.
	/// </summary>
	public void ChangeAnchorPointWhileKeepPosition(Vector2 newAnchorPoint){
		
		Vector2 deltaPoint = newAnchorPoint - this.anchorPoint;
		this.anchorPoint = newAnchorPoint;

		UpdateMesh();

		this.transform.Translate(new Vector2(deltaPoint.x * this.width, deltaPoint.y * this.height));

        // A button's MeshCollider is pointed at the new mesh so its hit area follows; this expects
        // the button to have a MeshCollider.
        if(this.GetComponent<Button>()){
            this.GetComponent<MeshCollider>().sharedMesh = this.GetComponent<MeshFilter>().sharedMesh;
        }
	}


    /// <summary>
    /// Sets each image on the shared material for timeBetween seconds, over loopCount passes; ABAB
    /// plays odd passes backwards and AAA always plays forwards. Example: three images and two ABAB
    /// passes show 0, 1, 2, 2, 1, 0. Afterwards Clear shows the transparent texture, First shows
    /// image 0, Last shows the final image, and other values keep the last shown frame. First and
    /// Last need a non-empty list, and entries must be Texture2D.
    /// </summary>
    protected IEnumerator _PlayImageAnimation(ArrayList imageList, float timeBetween, int loopCount = 1, ImageLastFrame lastFrame = ImageLastFrame.First, ImageLoopType loopType = ImageLoopType.ABAB){
        Material mat = this.GetComponent<Renderer>().sharedMaterial;
		for(int j = 0; j < loopCount; j ++){
			for(int i = 0; i < imageList.Count; i ++){
				if(loopType == ImageLoopType.AAA || j % 2 == 0){
					mat.mainTexture = (Texture2D)imageList[i];
				}else{
					mat.mainTexture = (Texture2D)imageList[imageList.Count - i - 1];
				}
				
				yield return new WaitForSeconds(timeBetween);
			}
		}

		if(lastFrame == ImageLastFrame.Clear){
			mat.mainTexture = clearTexture;
		}else if(lastFrame == ImageLastFrame.First){
			mat.mainTexture = (Texture2D)imageList[0];
		}else if(lastFrame == ImageLastFrame.Last){
			mat.mainTexture = (Texture2D)imageList[imageList.Count - 1];
		}
	}

    /// <summary>
    /// Same playback as the ArrayList overload, over a typed array.
    /// </summary>
    protected IEnumerator _PlayImageAnimation(Texture2D[] imageList, float timeBetween, int loopCount = 1, ImageLastFrame lastFrame = ImageLastFrame.First, ImageLoopType loopType = ImageLoopType.ABAB){
        Material mat = this.GetComponent<Renderer>().sharedMaterial;
		for(int j = 0; j < loopCount; j ++){
			for(int i = 0; i < imageList.Length; i ++){
				if(loopType == ImageLoopType.AAA || j % 2 == 0){
					mat.mainTexture = imageList[i];
				}else{
					mat.mainTexture = imageList[imageList.Length - i - 1];
				}
				
				yield return new WaitForSeconds(timeBetween);
			}
		}

		if(lastFrame == ImageLastFrame.Clear){
			mat.mainTexture = clearTexture;
		}else if(lastFrame == ImageLastFrame.First){
			mat.mainTexture = imageList[0];
		}else if(lastFrame == ImageLastFrame.Last){
			mat.mainTexture = imageList[imageList.Length - 1];
		}
	}

    /// <summary>
    /// AddComponent runs Awake at once, so the returned view already has its MeshFilter,
    /// MeshRenderer and material.
    /// </summary>
    public static View Create(string name = "view"){
        GameObject g = new GameObject(name);
        return g.AddComponent<View>();
    }
}
