// Stand-in for UnityEngine.Physics, RaycastHit, Collider, BoxCollider, MeshCollider and SphereCollider:
// no simulation; Physics.Raycast tests the ray against each enabled collider on an active object in the
// layer mask (boxes and meshes by their world axis-aligned box, spheres as spheres), nearest first.
// A collider added to an object with a mesh fits itself to the mesh's bounds when it first becomes active.
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (var go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
				foreach (var c in go.components)
				{
					float d;
					if (c is Collider col && col.enabled && !col.destroyed && col.Hit(ray, out d) && d <= maxDistance && (!found || d < hitInfo.distance))
					{
						found = true;
						hitInfo = new RaycastHit { collider = col, distance = d };
					}
				}
			}
			return found;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		internal bool fitted;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The collider's box in the object's local space; false when it has none (a MeshCollider without a mesh).
		internal virtual bool LocalBox(out Bounds box) { box = default(Bounds); return false; }
		internal virtual void Fit(Bounds meshBounds) { }

		// Entry distance along the ray; as in Unity, a ray starting inside the collider does not hit it.
		internal virtual bool Hit(Ray ray, out float distance)
		{
			Bounds local;
			distance = 0f;
			return LocalBox(out local) && Mesh.WorldBounds(transform, local).IntersectRay(ray, out distance) && distance >= 0f;
		}

		internal override void OnBecameActive()
		{
			if (fitted) return;
			fitted = true;
			Bounds b;
			if (MeshBounds(gameObject, out b)) Fit(b);
		}

		internal static bool MeshBounds(GameObject go, out Bounds b)
		{
			var mf = go.GetComponent<MeshFilter>();
			var mesh = mf == null ? null : mf.sharedMesh;
			b = mesh == null ? default(Bounds) : mesh.bounds;
			return mesh != null;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center, m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; fitted = true; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; fitted = true; } }
		internal override bool LocalBox(out Bounds box) { box = new Bounds(m_Center, m_Size); return true; }
		internal override void Fit(Bounds b) { m_Center = b.center; m_Size = b.size; }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override bool LocalBox(out Bounds box)
		{
			box = sharedMesh == null ? default(Bounds) : sharedMesh.bounds;
			return sharedMesh != null;
		}
		internal override void OnBecameActive()
		{
			if (!fitted && sharedMesh == null) { var mf = GetComponent<MeshFilter>(); if (mf != null) sharedMesh = mf.sharedMesh; }
			fitted = true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override bool LocalBox(out Bounds box) { box = new Bounds(center, Vector3.one * radius * 2f); return true; }
		internal override void Fit(Bounds b) { center = b.center; radius = Mathf.Max(b.extents.x, Mathf.Max(b.extents.y, b.extents.z)); }
		internal override bool Hit(Ray ray, out float distance)
		{
			var s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			var oc = ray.origin - transform.TransformPoint(center);
			float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r, disc = b * b - c;
			distance = disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
			return disc >= 0f && distance >= 0f;
		}
	}
}
