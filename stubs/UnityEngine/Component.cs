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

		public T GetComponent<T>() { return attachedTo.GetComponent<T>(); }
		public T[] GetComponents<T>() { return attachedTo.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return attachedTo.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return attachedTo.GetComponentsInChildren<T>(includeInactive); }
		/// <summary>
		/// Compares any string as is; Unity reports an error for a tag that is not defined in the
		/// project.
		/// </summary>
		public bool CompareTag(string tag) { return attachedTo.tag == tag; }

		public void SendMessage(string methodName, object value) { attachedTo.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { attachedTo.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { attachedTo.SendMessage(methodName, value, options); }

		// The object became active in the hierarchy (or the component was added to an active one).
		internal virtual void OnBecameActive() { }
		internal virtual void OnBecameInactive() { }

		internal override void DestroyNow()
		{
			// Destroying the Transform destroys its whole GameObject here; Unity refuses and logs
			// an error telling the caller to destroy the GameObject instead.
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
