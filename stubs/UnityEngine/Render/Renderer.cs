// Stand-in for UnityEngine.Renderer and MeshRenderer: enabled and sharedMaterial as stored state; bounds are the
// world box of the MeshFilter's mesh, or of a TextMesh's text measured with the stand-in font's metrics.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool _enabled = true;
		Material _sharedMaterial;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Material sharedMaterial { get { return _sharedMaterial; } set { _sharedMaterial = value; } }

		public Bounds bounds
		{
			get
			{
				var tm = GetComponent<TextMesh>();
				var mf = GetComponent<MeshFilter>();
				if (tm != null) return Mesh.WorldBounds(transform, tm.LocalBounds());
				if (mf != null && mf.sharedMesh != null) return Mesh.WorldBounds(transform, mf.sharedMesh.bounds);
				return new Bounds(transform.position, Vector3.zero);
			}
		}
	}

	public class MeshRenderer : Renderer { }
}
