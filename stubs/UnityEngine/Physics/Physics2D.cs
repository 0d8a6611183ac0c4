// Stand-in for UnityEngine.Physics2D, RaycastHit2D, the 2D colliders, Rigidbody2D and the 2D joints: no
// simulation. Physics2D.Raycast is a point test at the ray's origin against enabled 2D colliders on active
// objects (nearest to the camera, i.e. smallest z, wins); Rigidbody2D and joints only hold their values.
// A 2D collider added to an object with a mesh fits itself to the mesh's bounds when it first becomes active.
namespace UnityEngine
{
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = Physics.DefaultRaycastLayers;

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			Collider2D best = null;
			foreach (var go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
				foreach (var c in go.components)
					if (c is Collider2D col && col.enabled && !col.destroyed && col.OverlapPoint(origin)
						&& (best == null || col.transform.position.z < best.transform.position.z)) best = col;
			}
			return new RaycastHit2D { collider = best };
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider2D : Behaviour
	{
		internal bool fitted;
		public Vector2 offset;

		// Whether the world point lies in the shape, tested in the object's local plane.
		public bool OverlapPoint(Vector2 point)
		{
			Vector2 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Contains(p - offset);
		}
		internal virtual bool Contains(Vector2 p) { return false; }
		internal virtual void Fit(Bounds b) { }

		internal override void OnBecameActive()
		{
			if (fitted) return;
			fitted = true;
			Bounds b;
			if (Collider.MeshBounds(gameObject, out b)) { offset = b.center; Fit(b); }
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override bool Contains(Vector2 p) { return Mathf.Abs(p.x) <= size.x / 2f && Mathf.Abs(p.y) <= size.y / 2f; }
		internal override void Fit(Bounds b) { size = b.size; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool Contains(Vector2 p) { return p.sqrMagnitude <= radius * radius; }
		internal override void Fit(Bounds b) { radius = Mathf.Max(b.extents.x, b.extents.y); }
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		// Even-odd rule.
		internal override bool Contains(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
				if ((points[i].y > p.y) != (points[j].y > p.y)
					&& p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x) inside = !inside;
			return inside;
		}
		internal override void Fit(Bounds b)
		{
			Vector2 e = b.extents;
			points = new[] { new Vector2(-e.x, -e.y), new Vector2(e.x, -e.y), new Vector2(e.x, e.y), new Vector2(-e.x, e.y) };
		}
	}

	public class Rigidbody2D : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f, gravityScale = 1f;
		// No simulation: forces are accepted and not applied.
		public void AddForceAtPosition(Vector2 force, Vector2 position) { }
	}

	public class Joint2D : Behaviour { }

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor, connectedAnchor;
	}

	public class DistanceJoint2D : AnchoredJoint2D { }

	public class SpringJoint2D : AnchoredJoint2D { }
}
