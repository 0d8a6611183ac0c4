// Stand-in for UnityEngine.MonoBehaviour: messages found by name through the type hierarchy (private
// included, most-derived only), coroutines, Invoke/InvokeRepeating/CancelInvoke, Start before Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool enableCalled;
		[NonSerialized] internal bool started;

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The methods of that name declared by the most-derived type that declares any.
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			MethodInfo[] found;
			lock (methodCache)
			{
				if (methodCache.TryGetValue((type, name), out found)) return found;
				found = new MethodInfo[0];
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					var ms = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
					if (ms.Length > 0) { found = ms; break; }
				}
				methodCache[(type, name)] = found;
			}
			return found;
		}

		// Calls the named message; returns whether a receiver was found.
		internal bool ReceiveMessage(string name, object value, bool passValue)
		{
			var ms = FindMethods(GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo m = null;
			if (passValue && value != null)
				m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			object result;
			try { result = m.Invoke(this, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator routine) StartCoroutine(routine);
			return true;
		}

		internal void CallMessage(string name, params object[] args)
		{
			var ms = FindMethods(GetType(), name);
			var m = ms.FirstOrDefault(x => x.GetParameters().Length == args.Length);
			if (m == null) return;
			// As in Unity, an exception in a message the engine sends is logged and the frame goes on.
			try
			{
				if (m.Invoke(this, args.Length == 0 ? null : args) is IEnumerator routine) StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal override void OnBecameActive()
		{
			if (!awoken)
			{
				awoken = true;
				CallMessage("Awake");
				if (destroyed || !attachedTo.activeInHierarchy) return;
			}
			if (enabledFlag && !enableCalled)
			{
				enableCalled = true;
				EngineLoop.AddBehaviour(this);
				CallMessage("OnEnable");
			}
		}

		internal override void OnBecameInactive()
		{
			if (!attachedTo.activeInHierarchy || destroyed) EngineLoop.StopCoroutines(this, null);
			if (enableCalled)
			{
				enableCalled = false;
				EngineLoop.RemoveBehaviour(this);
				CallMessage("OnDisable");
			}
		}

		internal override void DestroyComponent(bool single)
		{
			if (destroyed) return;
			base.DestroyComponent(single);
			EngineLoop.StopCoroutines(this, null);
			EngineLoop.CancelInvokes(this, null);
			EngineLoop.RemoveBehaviour(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = FindMethods(GetType(), methodName).FirstOrDefault(x => typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var args = m.GetParameters().Length == 0 ? null : new[] { value };
			return EngineLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, methodName); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal float resumeAt;
		internal int resumeFrame;
		internal bool done;

		internal void Stop() { done = true; }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal float progressValue;
		internal bool done;
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : progressValue; } }
		public bool allowSceneActivation = true;
	}
}
