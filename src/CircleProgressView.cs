/*
 * Draws the texture as a pie-shaped fan mesh that fills the fraction progress (0 to 1) of an
 * ellipse sized width by height. Each shape setter stores its field and then rebuilds the whole
 * mesh through UpdateMesh. The texture setter writes straight into the renderer's shared material.
 * Awake builds the mesh, makes sure a material exists, and then re-assigns the texture so the
 * serialized value reaches that material. SizeToFit takes width and height from the material's
 * texture.
 */
using UnityEngine;

public class CircleProgressView : View
{



	[SerializeField, HideInInspector]
	Texture2D _texture;

	[SerializeField, HideInInspector]
	bool _isReverse;

	#region PUBLIC

	[HideInInspector, SerializeField]
	float _progress = 1;

	public float progress {
		get{ return _progress; }
		set {
			// Values outside 0..1 are ignored, so the old progress and mesh stay.
			if (value >= 0 && value <= 1) {
				_progress = value;		
				UpdateMesh ();
			}
		}
	}

	public Texture2D texture {
		get {
			return _texture;
		}
		set {
			_texture = value;		
			GetComponent<Renderer> ().sharedMaterial.mainTexture = value;
		}
	}

	public float width {
		get {
			return _width;
		}
		set {
			_width = value;
			UpdateMesh (); 
		}
	}

	public float height {
		get {
			return _height;
		}
		set {
			_height = value;
			UpdateMesh (); 
		}
	}

	public float zOrder {
		get {
			return _zOrder;
		}
		set {
			_zOrder = value;
			UpdateMesh (); 
		}
	}

	public bool isReverse {
		get {
			return _isReverse;
		}
		set {
			_isReverse = value;
			UpdateMesh (); 
		}
	}

	#endregion

	void Awake ()
	{
		UpdateMesh ();
		CreateMaterial ();
		// The setter needs the material from CreateMaterial, so this must come after it.
		texture = texture;
	}

	public void CreateMaterial ()
	{
		if (GetComponent<Renderer> ().sharedMaterial == null) {
			GetComponent<Renderer> ().sharedMaterial = new Material (Shader.Find ("Swift/TextureAlpha"));
		}
	}

	public void UpdateMesh ()
	{	

		if (GetComponent<MeshFilter> () == null) {
			gameObject.AddComponent<MeshFilter> ();
		}
		if (GetComponent<MeshRenderer> () == null) {
			gameObject.AddComponent<MeshRenderer> ();
		} 
	
		// Slice count is the larger size truncated, e.g. 200x100 gives 200 triangles per full
		// turn; below 1 there are no triangles.
		int slice = (int)(width > height ? width : height);
	
		Mesh mesh = new Mesh();
		
		Vector3[] vertices = new Vector3[slice + 1];
		Vector2[] uv = new Vector2[slice + 1];
		int[] triangles = new int[slice * 3];
		
		vertices [0] = new Vector3 (0, 0, 0);
		uv [0] = new Vector2 (0.5f, 0.5f);
		
		int reverse = 1;
		if (isReverse) {
			reverse = -1;
		}
		
		// Runs ceil(slice*progress) times; slice 200, progress 0.25 gives 50 triangles spanning 90
		// degrees, and unused triangle slots stay all zero.
		for (int i=0; i < slice*progress; i++) {
			// Both rim vertices of the slice; the last one ends at progress * 360 degrees.
			for (int j = i; j <= i + 1; j++) {
				// Clamping stops the last edge exactly at progress: slice 10, progress 0.35 stops
				// at step 3.5, which is 126 degrees.
				float angle = Mathf.Min (j, slice * progress) * 2 * Mathf.PI / (slice);
				// The angle runs from +Y clockwise, and reverse flips x only; the UVs ignore
				// reverse, so a reversed fan also mirrors the texture. The modulo makes a full
				// circle close on vertex 1.
				vertices [j % slice + 1] = new Vector3 (reverse * Mathf.Sin (angle) * width / 2, 
				                                        Mathf.Cos (angle) * height / 2, 0);
				uv [j % slice + 1] = new Vector2 (0.5f + Mathf.Sin (angle) / 2, 
				                                  0.5f + Mathf.Cos (angle) / 2);
			}
		
			triangles [i * 3] = 0;
			// Each triangle is center, next rim vertex, current rim vertex.
			triangles [i * 3 + 1] = (i + 1) % (slice) + 1;
			triangles [i * 3 + 2] = i + 1;
		}
		
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		// A nonzero zOrder replaces the computed bounds with a zero-size box at local x,y and
		// z=zOrder.
		if (zOrder != 0) {
			Bounds bounds = new Bounds ();
			
			bounds.center = new Vector3 (transform.localPosition.x, transform.localPosition.y, zOrder);
			
			mesh.bounds = bounds;
		}
		GetComponent<MeshFilter> ().mesh = mesh;
	}

	public void SizeToFit (float s = 1)
	{
		// Without a texture nothing changes; otherwise size is texture pixels divided by s and
		// scale resets to 1.
		if (GetComponent<Renderer> ().sharedMaterial.mainTexture != null) {
			Vector2 size = new Vector2 (GetComponent<Renderer> ().sharedMaterial.mainTexture.width, GetComponent<Renderer> ().sharedMaterial.mainTexture.height);
			width = size.x / s;
			height = size.y / s;
			transform.localScale = new Vector3 (1, 1, 1);
			UpdateMesh ();
		}
	}

	public void SizeToFit (Vector2 maxSize)
	{
		if (GetComponent<Renderer> ().sharedMaterial.mainTexture != null) {
			// s is the larger of the two ratios, so 400x200 into 100x100 gives s=4 and a size of
			// 100x50.
			float s = GetComponent<Renderer> ().sharedMaterial.mainTexture.width / maxSize.x;
			if (s < GetComponent<Renderer> ().sharedMaterial.mainTexture.height / maxSize.y) {
				s = GetComponent<Renderer> ().sharedMaterial.mainTexture.height / maxSize.y;
			}
			SizeToFit (s);
		}
	}

	public static CircleProgressView Find (string name)
	{
		var go = GameObject.Find (name);
		if (go != null) {
			return go.GetComponent<CircleProgressView> ();
		} else {
			return null;
		}
	}
}
