// Stand-in for UnityEngine.Component and Behaviour: the component's object, lookups and messages
// forwarded to its GameObject, enabled with OnEnable/OnDisable, and the Awake/OnEnable lifecycle.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject attachedTo;
		[NonSerialized] internal bool awoken;

		public GameObject gameObject { get { return attachedTo; } }
		public Transform transform { get { return attachedTo == null ? null : attachedTo.transform; } }
		public override string name { get { return attachedTo == null ? base.name : attachedTo.name; } set { if (attachedTo != null) attachedTo.name = value; else base.name = value; } }
		public string tag { get { return attachedTo.tag; } set { attachedTo.tag = value; } }

		public T GetComponent<T>() { return attachedTo.GetComponent<T>(); }
		public Component GetComponent(Type type) { return attachedTo.GetComponent(type); }
		public Component GetComponent(string type) { return attachedTo.GetComponent(type); }
		public T[] GetComponents<T>() { return attachedTo.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return attachedTo.GetComponents(type); }
		public T GetComponentInChildren<T>() { return attachedTo.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return attachedTo.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return attachedTo.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return attachedTo.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return attachedTo.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return attachedTo.GetComponentInParent<T>(); }
		public bool CompareTag(string tag) { return attachedTo.tag == tag; }

		public void SendMessage(string methodName) { attachedTo.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { attachedTo.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { attachedTo.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { attachedTo.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { attachedTo.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { attachedTo.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { attachedTo.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { attachedTo.BroadcastMessage(methodName, options); }

		// The object became active in the hierarchy (or the component was added to an active one).
		internal virtual void OnBecameActive() { }
		internal virtual void OnBecameInactive() { }

		internal override void DestroyNow()
		{
			if (this is Transform) { attachedTo?.DestroyNow(); return; }
			DestroyComponent(true);
		}

		internal virtual void DestroyComponent(bool single)
		{
			if (destroyed) return;
			if (single && attachedTo != null && attachedTo.activeInHierarchy) OnBecameInactive();
			if (awoken && this is MonoBehaviour mb) mb.CallMessage("OnDestroy");
			destroyed = true;
			attachedTo?.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (attachedTo == null || !attachedTo.activeInHierarchy || destroyed) return;
				if (value) OnBecameActive(); else OnBecameInactive();
			}
		}
		public bool isActiveAndEnabled { get { return enabledFlag && attachedTo != null && attachedTo.activeInHierarchy; } }
	}
}
