// Stand-in for UnityEngine.GameObject: components, activation (Awake/OnEnable deferred while inactive),
// [RequireComponent], SendMessage, Find over live active objects, prefab assets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool selfActive = true;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal bool inScene;
		[NonSerialized] Transform _transform;
		/// <summary>
		/// A plain field with no range check; Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer;
		string _tag = "Untagged";
		/// <summary>
		/// Takes any string; Unity throws when the tag is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { MarkInScene(); }
		internal GameObject(string name, bool detached)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform, false);
			if (!detached) MarkInScene();
		}

		internal void MarkInScene()
		{
			if (inScene || isAsset) return;
			inScene = true;
			EngineLoop.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && inScene && selfActive && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			bool now = activeInHierarchy;
			if (!was && now) ActivateTree();
			else if (was && !now) DeactivateTree();
		}

		// Runs the deferred Awake/OnEnable of every behaviour that just became active in the hierarchy.
		internal void ActivateTree()
		{
			if (!activeInHierarchy) return;
			foreach (var c in components.ToList()) c.OnBecameActive();
			foreach (Transform child in _transform.children.ToList()) child.gameObject.ActivateTree();
		}

		internal void DeactivateTree()
		{
			foreach (var c in components.ToList()) c.OnBecameInactive();
			foreach (Transform child in _transform.children.ToList())
				if (child.gameObject.selfActive) child.gameObject.DeactivateTree();
		}

		internal void Attach(Component c, bool activate)
		{
			c.attachedTo = this;
			components.Add(c);
			if (activate && activeInHierarchy) c.OnBecameActive();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			// A type that is not a Component throws here; Unity logs an error and returns null for
			// such a type.
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c, true);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			list.AddRange(go.GetComponents(type));
			foreach (Transform child in go._transform.children) Collect(child.gameObject, type, includeInactive, list);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (string.IsNullOrEmpty(methodName) || destroyed) return;
			bool received = false;
			foreach (var c in components.ToList())
				if (c is MonoBehaviour mb && !c.destroyed) received |= mb.ReceiveMessage(methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var go in EngineLoop.SceneObjects())
					if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
					{
						var t = go.transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (var go in EngineLoop.SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) DeactivateTree();
			foreach (Transform child in _transform.children.ToList()) child.gameObject.DestroyNow();
			foreach (var c in components.ToList()) c.DestroyComponent(false);
			if (_transform.parent != null) _transform.Detach();
			destroyed = true;
			EngineLoop.Unregister(this);
		}
	}
}
