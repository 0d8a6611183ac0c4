// Stand-in for UnityEngine.Object: names, life (a destroyed object equals null), Destroy,
// DontDestroyOnLoad, Instantiate (deep clone of a GameObject hierarchy), FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		internal bool destroyed;
		internal bool dontDestroyOnLoad;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value; } }

		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
		/// <summary>
		/// Uses the short type name, as "Cube (GameObject)", where Unity writes "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		internal virtual void DestroyNow() { destroyed = true; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}
		public static void DontDestroyOnLoad(Object obj)
		{
			if (IsNull(obj)) return;
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
			else obj.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				// With a null map, Remap hands back every value as is, so the copy shares the
				// original's arrays, Lists and other objects; Unity's Instantiate copies
				// serialized ones.
				CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, map);
			root.transform.localPosition = src.transform.localPosition;
			root.transform.localRotation = src.transform.localRotation;
			root.transform.localScale = src.transform.localScale;
			foreach (var pair in map.ToList())
				if (pair.Key is GameObject) ((GameObject)pair.Value).MarkInScene();
			root.ActivateTree();
			if (original is Component oc) return (Object)map[oc];
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, true);
			map[src] = go;
			go.layer = src.layer;
			go.tag = src.tag;
			go.selfActive = src.activeSelf;
			map[src.transform] = go.transform;
			var t = go.transform;
			t.SetLocal(src.transform.localPosition, src.transform.localRotation, src.transform.localScale);
			if (parent != null) t.AttachTo(parent);
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				map[c] = copy;
				go.Attach(copy, false);
				if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabled;
			}
			foreach (Transform child in src.transform.children.ToList())
				CloneTree(child.gameObject, t, map);
			return go;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (var type = src.GetType(); type != null && type != typeof(Object); type = type.BaseType)
			{
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("<")) continue;
					bool engineType = type.Assembly == typeof(Object).Assembly;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null || map == null) return value;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			// Arrays of a primitive element type, such as int[], skip this branch and reach the
			// final return, so the clone shares them with the original, unlike Unity, which copies
			// them.
			if (value is Array arr && !arr.GetType().GetElementType().IsPrimitive)
			{
				var copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var e in list) copy.Add(Remap(e, map));
				return copy;
			}
			// A [Serializable] class instance is likewise shared, where Unity gives the clone its
			// own copy.
			return value;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum Space { World = 0, Self = 1 }
}
