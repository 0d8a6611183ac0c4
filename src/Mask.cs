/*
 * Builds a single quad used as a mask: UpdateMesh rebuilds a four-vertex mesh from width, height,
 * depth and the inherited anchorPoint, and maskType picks a solid-color or texture-alpha masking
 * shader for its material. Awake builds the mesh first and then creates a material only if none
 * exists. Any change to width, height or depth rebuilds the mesh, and SizeToFit takes the size
 * from the current texture.
 */
using System;
using UnityEngine;

[ExecuteInEditMode()]
public class Mask : View
{
	#region Values
	[SerializeField]
	[HideInInspector]
	private Texture2D _texture;
	
	[SerializeField]
	[HideInInspector]
	private MaskType _maskType;
	
	[HideInInspector]
	[SerializeField]
	private float _depth = 100;
	
	// The material maskType made last; a copy made by Instantiate shares it without owning it.
	private Material _builtMaterial;
	#endregion
	#region Properties
	public MaskType maskType { 
		get {
			return _maskType; 
		} set {
			// Every assignment replaces the material with a new one, even when the type is
			// unchanged; the one the previous assignment made is destroyed.
			_maskType = value;
			
			if(_builtMaterial != null) {
				DestroyImmediate(_builtMaterial);
			}
			if(_maskType == MaskType.Color) {
				GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Swift/Mask"));
			} else if(_maskType == MaskType.Texture) {
				GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Swift/TextureAlphaMask"));
				GetComponent<Renderer>().sharedMaterial.mainTexture = _texture;
			}
			_builtMaterial = GetComponent<Renderer>().sharedMaterial;
		} 
	}
	
	public Texture2D texture {
		get {
			return _texture;
		} set {
			_texture = value;
			GetComponent<Renderer>().sharedMaterial.mainTexture = _texture;
		}
	}
	
	public float depth {
		get { return _depth; }
		set {
			_depth = value;
			UpdateMesh();
		}
	}
	#endregion
	#region Init
	void Awake() {
		UpdateMesh();
		
		CreateMaterial();
	}
	
	/// <summary>
	/// Hides View's width so that a resize also rebuilds the quad.
	/// </summary>
	public new float width {
		get { 
			return base.width; 
		} set {
			base.width = value;
			UpdateMesh();
		}
	}
	
	public new float height {
		get { 
			return base.height; 
		} set {
			base.height = value;
			UpdateMesh();
		}
	}
	
	#endregion	
	#region Method
	public void CreateMaterial() {
		if(GetComponent<Renderer>().sharedMaterial == null) {
			// Assigning maskType to itself runs its setter, which creates the material for the
			// stored type.
			maskType = maskType;
		}
	}

	public void UpdateMesh() {
		Mesh mesh = new Mesh();
		
		// Vertices are offset by anchorPoint; with anchor (0.5, 0.5), width 100 and height 50 the
		// quad spans x -50 to 50 and y -25 to 25, and with anchor (0, 0) it spans 0 to 100 and 0
		// to 50.
		Vector3[] verticles = new Vector3[4]{
			new Vector3(-anchorPoint.x * width, -anchorPoint.y * height, -depth),
			new Vector3(-anchorPoint.x * width, (1-anchorPoint.y) * height, -depth),
			new Vector3((1-anchorPoint.x) * width, (1-anchorPoint.y) * height, -depth),
			new Vector3((1-anchorPoint.x) * width, -anchorPoint.y * height, -depth)
		};
		
		Vector2[] uvs = new Vector2[4]{
				new Vector2(0,0),
				new Vector2(0,1),
				new Vector2(1,1),
				new Vector2(1,0)
		};
		
		int[] triangles = new int[6]{ 0, 1, 2, 0, 2, 3 };
		
		mesh.vertices = verticles;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		
		if(gameObject.GetComponent<MeshFilter>() == null) {
			gameObject.AddComponent<MeshFilter>();
		}
		
		if(gameObject.GetComponent<MeshRenderer>() == null) {
			gameObject.AddComponent<MeshRenderer>();
		}
		
		Bounds bounds = new Bounds();
		// These bounds enclose the quad: offset by anchorPoint, at -depth.
		Vector3 min = new Vector3(-anchorPoint.x * width, -anchorPoint.y * height, -depth);
		bounds.SetMinMax(min, min + new Vector3(width,height,0));
		mesh.bounds = bounds;
		
		SetBuiltMesh(mesh);
	}
	#endregion
	#region Action
	/// <summary>
	/// Sets the size to the texture's pixel size divided by s; a 256 by 128 texture with s = 2
	/// gives 128 by 64. The local scale is reset to 1 so that size alone sets the on-screen extent.
	/// </summary>
	public void SizeToFit(float s = 1) {
		
		try {
			if(GetComponent<Renderer>().sharedMaterial.mainTexture != null) {
				Vector2 size = new Vector2(
					GetComponent<Renderer>().sharedMaterial.mainTexture.width,
					GetComponent<Renderer>().sharedMaterial.mainTexture.height
				);
				
				width = size.x/s;
				height = size.y/s;
				
				transform.localScale = new Vector3(1, 1, 1);
				
				UpdateMesh();
			}
		} catch(Exception e) {
		}
	}
	#endregion
	#region Extern
	public static Mask Find(string name) {
		GameObject obj = GameObject.Find(name);
		if(obj != null) {
			return obj.GetComponent<Mask>();
		} else {
			return null;
		}
	}
	#endregion
}
