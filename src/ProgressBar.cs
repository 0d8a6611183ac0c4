/*
 * Draws one textured quad whose visible part follows a progress value. The quad is anchored at its
 * left or right edge so that it grows from one end. CreateMaterial must run before the texture
 * setter or SizeToFit, because both use the cached material; Awake calls it first. In Normal mesh
 * mode, UpdateMesh builds the quad and UpdateProgress later changes only its x scale and UVs. In
 * Extendable mode, only the width changes. Progress may be snapped to equal blocks.
 */
using UnityEngine;
using System;

public class ProgressBar : View
{
	/// <summary>
	/// Refreshed by every CreateMaterial call; the texture setter writes through it.
	/// </summary>
	[HideInInspector][SerializeField] private Material materialCache;//材质缓存

	[HideInInspector][SerializeField] private Texture2D _texture;
	public Texture2D texture{
		set{
			this._texture = value;
			materialCache.mainTexture = value;
		}
		get{
			return _texture;
		}
	}
	
	[HideInInspector]
	public float progress=1f;//进度值


	/// <summary>
	/// 最大长度
	/// </summary>
	[HideInInspector]
	public float maxWidth=100;

	//进度块数，表示将进度条等量分割成多少块
	[HideInInspector][SerializeField] private int _progressBlock = 1;
	/// <summary>
	/// Values below 1 are stored as 1; 1 means continuous progress with no snapping.
	/// </summary>
	public int progressBlock{
		set{
			if(value<1){
				value=1;
			}
			_progressBlock = value;
		}
		get{
			return _progressBlock;
		}
	}

	[HideInInspector][SerializeField] private bool _isReverseProgress = false;
	/// <summary>
	/// Moves the anchor to the left or right edge. It then places the bar half a width from the
	/// parent's centre, so the bar fills from that side. Extendable mode uses maxWidth because its
	/// width changes with progress. The z of -1 keeps the bar in front of its parent.
	/// </summary>
	public bool isReverseProgress 
	{
		get{
			return _isReverseProgress;
		}
		set{
			_isReverseProgress = value;
			if(!isReverseProgress)
			{
				anchorPoint = new Vector2(0f, 0.5f);
				if(meshType==MeshType.Normal)
				{
					transform.localPosition = new Vector3(-width/2, 0f, -1);
				}else{
					transform.localPosition = new Vector3(-maxWidth/2, 0f, -1);
				}

			}else{
				anchorPoint = new Vector2(1f, 0.5f);
				if(meshType==MeshType.Normal)
				{
					transform.localPosition = new Vector3(width/2, 0f, -1);
				}else{
					transform.localPosition = new Vector3(maxWidth/2, 0f, -1);
				}
			}
			UpdateMesh();
		}
	}
	
	void Awake ()
	{
		CreateMaterial ();
		UpdateMesh ();
	}

	/// <summary>
	/// 更新进度
	/// </summary>
	/// <param name="progress">Progress.</param>
	public void UpdateProgress (float progress)
	{
        // An inactive bar ignores the call and does not even store the value.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
		if(meshType==MeshType.Normal)
		{
			this.progress = progress;
			Vector2[] newUV = null;
			
			var p = progress;
            // Rounds to the nearest block. For example, with 4 blocks and progress 0.6:
            // 0.6/0.25=2.4, which rounds to 2, so 0.5 is shown. Mathf.Round sends an exact .5 to
            // the even neighbour.
            if (progressBlock > 1)
            {
                float oneBlock = 1f / progressBlock;
                p = Mathf.Round(progress / oneBlock) * oneBlock;
            }
            // Shrinking x and cutting the UVs to the same fraction crops the image instead of
            // squashing it. Reverse mode shows the last p of the texture.
            transform.localScale = new Vector3(p, 1, 1);
			
			if(!isReverseProgress)
			{
				newUV = new Vector2[] { 
					new Vector2(0f, 0f),
					new Vector2(0f, 1f),                              
					new Vector2(p, 1f), 
					new Vector2(p, 0f)
				};
			}else{
				newUV = new Vector2[] { 
					new Vector2(1-p, 0f),
					new Vector2(1-p, 1f),                              
					new Vector2(1f, 1f), 
					new Vector2(1f, 0f)
				};
			}
			
            
			// The UV order must match the vertex order that UpdateMesh uses: bottom-left,
			// top-left, top-right, bottom-right.
			GetComponent<MeshFilter>().sharedMesh.uv = newUV;

		}else if(meshType==MeshType.Extendable){
			var w = maxWidth * progress;
			// The width never falls below twice the fixed end width. For example, maxWidth 100,
			// progress 0.05 and extendFixedWidth 4 give 5, which is raised to 8.
			if (w < extendFixedWidth * 2)
			{
				w = extendFixedWidth * 2;
			}
			this.width = w;
		}
		// The renderer is hidden at zero, so no minimum-width stub or empty quad shows.
		GetComponent<Renderer>().enabled = progress>0;
	}
	
	
	/// <summary>
	/// 创建材质
	/// </summary>
	/// <param name="forceCreate">If set to <c>true</c> force create.</param>
	public void CreateMaterial (bool forceCreate = false)
	{
		if (gameObject.GetComponent<MeshRenderer> () == null) {
			gameObject.AddComponent<MeshRenderer> ();
		}
		var sharder = Shader.Find ("Swift/TextureAlpha");//透明底Unity4默认材质，应该也是最快的吧
		// An existing material is kept unless forceCreate is set.
		if (GetComponent<Renderer>().sharedMaterial == null || forceCreate) {
			GetComponent<Renderer>().sharedMaterial = new Material (sharder);
			GetComponent<Renderer>().sharedMaterial.mainTexture = this.texture;
		}
		materialCache = GetComponent<Renderer>().sharedMaterial;
	}
	
	
	/// <summary>
	/// 根据图片大小来调整物理位置
	/// </summary>
	public void SizeToFit (float s = 1)
	{
        try
        {
            if (materialCache.mainTexture != null)
            {
                Vector2 size = new Vector2(materialCache.mainTexture.width, materialCache.mainTexture.height);
                this.width = size.x / s;
                this.height = size.y / s;

                UpdateMesh();
            }
        }
        catch
        {
        }
	}
	
	
	
	
	/// <summary>
	/// 更新Mesh
	/// </summary>
	public void UpdateMesh ()
	{
        if (meshType == MeshType.Normal)
        {
        // The vertices are offset by anchorPoint. For example, anchor (0,0.5) with width 100 and
        // height 20 gives x from 0 to 100 and y from -10 to 10.
        Mesh mesh = new Mesh ();
		mesh.vertices = new Vector3[] { 
			new Vector3(-anchorPoint.x*width, 
			            -anchorPoint.y*	height, 0),    
			new Vector3(-anchorPoint.x*width,  
			            (1-anchorPoint.y)*height,0),   
			new Vector3((1-anchorPoint.x)*width, 
			            (1-anchorPoint.y)*height, 0),   
			new Vector3((1-anchorPoint.x)*width, 
			            -anchorPoint.y* height, 0)
		};

		//根据进度设置uv
		Vector2[] newUV = null;
		
		var p = progress;
		
		if(progressBlock > 1)
		{
			float oneBlock = 1f/progressBlock;
			p = Mathf.Round(progress/oneBlock)*oneBlock;
		}

		if(!isReverseProgress)
		{

			newUV = new Vector2[] { 
					new Vector2(0f, 0f),
					new Vector2(0f, 1f),                              
					new Vector2(p, 1f), 
					new Vector2(p, 0f)
				};
		}else{
			
			newUV = new Vector2[] { 
					new Vector2(1-p, 0f),
					new Vector2(1-p, 1f),                              
					new Vector2(1f, 1f), 
					new Vector2(1f, 0f)
				};
		}

		// These two triangles cover the four corners and make up the quad.
		int[] triangles = new int[] {	0, 2, 1, 
										0, 3, 2
		};
		


		mesh.vertices = mesh.vertices;
		mesh.uv = newUV;
		mesh.triangles = triangles;



		if (GetComponent<MeshFilter> () == null) {
			gameObject.AddComponent<MeshFilter> ();
		}
		if (GetComponent<MeshRenderer> () == null) {
			gameObject.AddComponent<MeshRenderer> ();
		}

		SetBuiltMesh (mesh);
		// Marked dynamic because UpdateProgress rewrites the UVs often.
		GetComponent<MeshFilter> ().sharedMesh.MarkDynamic ();
        }else if(meshType == MeshType.Extendable)
        {
            // Extendable mode hands the work to the View overload with true and ignores the UV
            // cropping above.
            UpdateMesh(true);
        }
	}
}
