// Stand-in for UnityEngine.Camera: main/allCameras over enabled cameras on active objects, stored view
// settings, and the screen/world maths (orthographic from orthographicSize, perspective from fieldOfView)
// from the pixel size and the camera transform's position and rotation. No drawing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2 }
	public enum TransparencySortMode { Orthographic = 2 }

	public sealed class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public TransparencySortMode transparencySortMode;

		// Enabled cameras on active objects, lowest depth first (the last one draws on top).
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (var go in EngineLoop.SceneObjects())
					if (go.activeInHierarchy)
						foreach (var c in go.components) if (c is Camera cam && cam.enabled && !cam.destroyed) list.Add(cam);
				return list.OrderBy(c => c.depth).ToArray();
			}
		}
		public static int allCamerasCount { get { return allCameras.Length; } }
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// Half the visible height, in world units, at distance z in front of the camera.
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		Quaternion Rotation { get { return transform.rotation.normalized; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = Quaternion.Inverse(Rotation) * (position - transform.position);
			var r = pixelRect;
			float k = r.height * 0.5f / HalfHeight(v.z);
			return new Vector3(r.x + r.width * 0.5f + v.x * k, r.y + r.height * 0.5f + v.y * k, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var r = pixelRect;
			float k = HalfHeight(position.z) / (r.height * 0.5f);
			var v = new Vector3((position.x - r.x - r.width * 0.5f) * k, (position.y - r.y - r.height * 0.5f) * k, position.z);
			return transform.position + Rotation * v;
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			var dir = orthographic ? Rotation * Vector3.forward : ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position;
			return new Ray(origin, dir);
		}
	}
}
