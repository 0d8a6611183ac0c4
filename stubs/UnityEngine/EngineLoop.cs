// The stand-in engine's own API (not Unity's): the frame loop and the scene registry. Only the host
// (host/) and the tests call the public members here; everything else is the engine's bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
		static readonly Queue<Action> posted = new Queue<Action>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<(AsyncOperation op, string name, bool additive)> loads = new List<(AsyncOperation, string, bool)>();
		internal static readonly List<Action> updaters = new List<Action>();
		internal static string loadedLevel = "";

		class Invocation { public MonoBehaviour owner; public string name; public float time; public float repeat; }

		// ---- For the host and the tests ----

		/// True once Application.Quit was called.
		public static bool quitRequested;

		/// Runs one frame of dt seconds: Start, Update, tweens, invokes, coroutines, LateUpdate, end of frame, Destroy.
		public static void Step(float dt = 1f / 60f)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			RunPosted();
			RunStarts();
			SendToBehaviours("FixedUpdate");
			SendToBehaviours("Update");
			// Tweens update in their library's own Update, so before coroutines resume.
			foreach (var u in updaters.ToList()) u();
			RunInvokes();
			ResumeCoroutines(false);
			RunLoads();
			SendToBehaviours("LateUpdate");
			ResumeCoroutines(true);
			RunDestroys();
			Input.EndFrame();
		}

		/// Runs frames for the given seconds of game time.
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			for (float t = 0; t < seconds - dt * 0.001f; t += dt) Step(dt);
		}

		/// Runs frames until the condition holds; false when the time ran out first.
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f, float dt = 1f / 60f)
		{
			var deadline = DateTime.UtcNow.AddSeconds(Math.Max(timeoutSeconds, 1));
			for (float t = 0; t < timeoutSeconds || DateTime.UtcNow < deadline; t += dt)
			{
				if (condition()) return true;
				Step(dt);
				if (t >= timeoutSeconds) System.Threading.Thread.Sleep(5);
			}
			return condition();
		}

		/// A prefab asset: outside the scene, gets no messages, is not found; Instantiate clones it into the scene.
		public static GameObject CreatePrefab(string name)
		{
			var go = new GameObject(name, true);
			go.isAsset = true;
			return go;
		}

		/// Registers a scene by name; loading it runs the builder, which makes the scene's objects.
		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		/// The app goes to the background (true) or comes back (false): OnApplicationPause to every behaviour.
		public static void ApplicationPause(bool paused)
		{
			SendToBehaviours("OnApplicationPause", paused);
		}

		/// Destroys every object and clears the loop's state, for a fresh start.
		public static void Reset()
		{
			foreach (var go in objects.ToList()) if (go.transform.parent == null) go.DestroyNow();
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); loads.Clear(); updaters.Clear();
			lock (posted) posted.Clear();
			quitRequested = false;
			Input.Clear();
			Time.Reset();
		}

		// ---- Engine bookkeeping ----

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void Unregister(GameObject go) { objects.Remove(go); }
		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToList(); }
		// The message to every enabled behaviour on an active object, as the engine sends its own.
		static void SendToBehaviours(string message, params object[] args)
		{
			foreach (var b in behaviours.ToList()) if (b.enableCalled && !b.destroyed) b.CallMessage(message, args);
		}
		internal static void AddBehaviour(MonoBehaviour b) { if (!behaviours.Contains(b)) behaviours.Add(b); }
		internal static void RemoveBehaviour(MonoBehaviour b) { behaviours.Remove(b); }

		/// Queues an action to run on the frame loop (safe from any thread).
		internal static void Post(Action a) { lock (posted) posted.Enqueue(a); }
		static void RunPosted()
		{
			while (true)
			{
				Action a;
				lock (posted) { if (posted.Count == 0) return; a = posted.Dequeue(); }
				a();
			}
		}

		static void RunStarts()
		{
			for (bool again = true; again;)
			{
				again = false;
				foreach (var b in behaviours.ToList())
					if (!b.started && b.enableCalled && !b.destroyed)
					{
						b.started = true;
						again = true;
						b.CallMessage("Start");
					}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay) { doomed.Add((obj, Time.time + delay)); }
		static void RunDestroys()
		{
			foreach (var d in doomed.ToList())
				if (d.time <= Time.time)
				{
					doomed.Remove(d);
					d.obj.DestroyNow();
				}
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, name = name, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
		}
		static void RunInvokes()
		{
			foreach (var i in invokes.ToList())
			{
				if (!invokes.Contains(i) || i.time > Time.time) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
				i.owner.CallMessage(i.name);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, methodName = name };
			if (routine == null) { c.done = true; return c; }
			c.stack.Push(routine);
			Advance(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && (name == null || c.methodName == name)).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		// Runs the coroutine until its next yield and records what it waits for.
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0) { c.done = true; return; }
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; return; }
				if (!more) { c.stack.Pop(); continue; }
				if (c.done) return;
				var y = top.Current;
				if (y is IEnumerator nested && !(y is WWW)) { c.stack.Push(nested); continue; }
				c.waitingFor = y;
				c.resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			var y = c.waitingFor;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y is WaitForSeconds) return Time.time >= c.resumeAt - 1e-5f;
			if (y is Coroutine other) return other.done;
			if (y is AsyncOperation op) return op.isDone;
			if (y is WWW www) return www.isDone;
			return Time.frameCount >= c.resumeFrame;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToList())
			{
				if (c.done || c.owner.destroyed) { c.done = true; coroutines.Remove(c); continue; }
				if (!Ready(c, endOfFrame)) continue;
				Advance(c);
				if (c.done) coroutines.Remove(c);
			}
		}

		internal static AsyncOperation LoadScene(string name, bool additive, bool async)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded."); return null; }
			var op = new AsyncOperation();
			if (async) loads.Add((op, name, additive));
			else FinishLoad(op, name, additive);
			return op;
		}
		static void RunLoads()
		{
			foreach (var l in loads.ToList())
			{
				l.op.progressValue = Mathf.Min(0.9f, l.op.progressValue + 0.3f);
				if (l.op.progressValue >= 0.9f && l.op.allowSceneActivation)
				{
					loads.Remove(l);
					FinishLoad(l.op, l.name, l.additive);
				}
			}
		}
		static void FinishLoad(AsyncOperation op, string name, bool additive)
		{
			// An additive load adds to the current level, whose objects and name stay.
			if (!additive)
			{
				foreach (var go in objects.ToList())
					if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.destroyed) go.DestroyNow();
				loadedLevel = name;
			}
			scenes[name]();
			op.done = true;
		}
	}
}
