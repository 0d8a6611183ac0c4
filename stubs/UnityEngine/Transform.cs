// Stand-in for UnityEngine.Transform: parent and ordered children, local and world position, rotation
// and scale (world = parent's transform applied to the local one), Find, Translate, Rotate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] Transform _parent;
		[NonSerialized] Vector3 _localPosition;
		[NonSerialized] Quaternion _localRotation = Quaternion.identity;
		[NonSerialized] Vector3 _localScale = Vector3.one;

		internal void SetLocal(Vector3 p, Quaternion r, Vector3 s) { _localPosition = p; _localRotation = r; _localScale = s; }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
			var v = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
			return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = _localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				t = part == ".." ? t._parent : t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		[Obsolete] public Transform FindChild(string name) { return Find(name); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent) return;
			var go = gameObject;
			bool was = go.activeInHierarchy;
			var pos = position; var rot = rotation; var scale = lossyScale;
			if (_parent != null) Detach();
			if (p != null) AttachTo(p);
			if (worldPositionStays)
			{
				rotation = rot;
				position = pos;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool now = go.activeInHierarchy;
			if (!was && now) go.ActivateTree();
			else if (was && !now) go.DeactivateTree();
		}

		internal void AttachTo(Transform p)
		{
			_parent = p;
			p.children.Add(this);
			if (p.gameObject.isAsset) MakeAsset(gameObject);
			else if (p.gameObject.inScene) gameObject.MarkInScene();
		}
		internal void Detach()
		{
			_parent.children.Remove(this);
			_parent = null;
		}
		internal static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			if (go.inScene) { go.inScene = false; EngineLoop.Unregister(go); }
			foreach (var c in go.transform.children) MakeAsset(c.gameObject);
		}
	}
}
