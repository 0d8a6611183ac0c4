// Stand-in for the HOTween tween library (Holoville.HOTween): HOTween.To/From/Kill, Tweener, TweenParms,
// Sequence, SequenceParms, LoopType and EaseType with Penner's easing curves. Properties and fields of
// type float, Vector2/3, Color and Quaternion (slerp) are tweened by reflection on the stand-in engine's
// frame loop, advanced by Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	// Base of tweeners and sequences: loops over a one-loop length and applies the local time.
	public abstract class ABSTweenComponent
	{
		internal float elapsed;
		internal int loops = 1;

		internal abstract float Length { get; }
		internal abstract void Apply(float time);
		internal abstract bool Dead();
		internal abstract bool Uses(object target);

		// Advances by dt; true when finished (or its target is gone).
		internal bool Step(float dt)
		{
			if (Dead()) return true;
			elapsed += dt;
			float len = Length;
			// A negative loops count never reaches done here, so a sequence with Loops(-1) repeats
			// until it is killed or its target is destroyed. HOTween likewise treats -1 as endless
			// looping.
			bool done = len <= 0 || (loops >= 0 && elapsed >= len * loops - 1e-6f);
			int loop = done ? Math.Max(loops, 1) - 1 : (int)(elapsed / len);
			float t = done ? len : elapsed - loop * len;
			Apply(t);
			return done;
		}
	}
}

namespace Holoville.HOTween
{
	/// <summary>
	/// This stub's LoopType has only Restart. HOTween's own LoopType also offers Yoyo, YoyoInverse
	/// and Incremental.
	/// </summary>
	public enum LoopType { Restart }

	// Same member order as the project's AnimatorEaseType, which is cast to it.
	public enum EaseType
	{
		Linear,
		EaseInSine, EaseOutSine, EaseInOutSine,
		EaseInQuad, EaseOutQuad, EaseInOutQuad,
		EaseInCubic, EaseOutCubic, EaseInOutCubic,
		EaseInQuart, EaseOutQuart, EaseInOutQuart,
		EaseInQuint, EaseOutQuint, EaseInOutQuint,
		EaseInExpo, EaseOutExpo, EaseInOutExpo,
		EaseInCirc, EaseOutCirc, EaseInOutCirc,
		EaseInElastic, EaseOutElastic, EaseInOutElastic,
		EaseInBack, EaseOutBack, EaseInOutBack,
		EaseInBounce, EaseOutBounce, EaseInOutBounce,
		AnimationCurve,
	}

	public class TweenParms
	{
		internal readonly List<(string name, object value, bool relative)> props = new List<(string, object, bool)>();
		internal EaseType ease = EaseType.EaseOutQuad;

		public TweenParms Prop(string propName, object endVal, bool isRelative = false) { props.Add((propName, endVal, isRelative)); return this; }
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
	}

	public class SequenceParms
	{
		internal int loops = 1;
		/// <summary>
		/// The loopType argument is ignored here, so every loop restarts from the start. In HOTween
		/// the loop type chooses how each loop runs.
		/// </summary>
		public SequenceParms Loops(int loops, LoopType loopType) { this.loops = loops; return this; }
	}

	public class Tweener : ABSTweenComponent
	{
		class Plug { public Func<object> get; public Action<object> set; public Type type; public object value; public bool relative; public Vector4 a, b; public Quaternion qa, qb; }

		internal readonly object target;
		readonly float duration;
		readonly EaseType ease;
		readonly List<Plug> plugs = new List<Plug>();
		bool started;

		internal Tweener(object target, float duration, TweenParms parms, bool from)
		{
			this.target = target;
			this.duration = duration;
			ease = parms.ease;
			foreach (var p in parms.props)
			{
				var plug = Bind(target, p.name);
				if (plug == null) { Debug.LogWarning("HOTween: " + target + " has no property or field " + p.name); continue; }
				plug.value = p.value;
				plug.relative = p.relative;
				plugs.Add(plug);
			}
			if (!from) return;
			// From: the given value is the start, the current one the end; jump to the start at once.
			started = true;
			foreach (var p in plugs)
			{
				object cur = p.get();
				if (p.type == typeof(Quaternion)) { p.qb = (Quaternion)cur; p.qa = p.relative ? p.qb * (Quaternion)p.value : (Quaternion)p.value; }
				else { p.b = ToV(cur); p.a = p.relative ? p.b + ToV(p.value) : ToV(p.value); }
				Set(p, 0f);
			}
		}

		static Plug Bind(object target, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var prop = t.GetProperty(name, flags);
				if (prop != null && prop.CanWrite)
					return new Plug { type = prop.PropertyType, get = () => prop.GetValue(target), set = v => prop.SetValue(target, v) };
				var field = t.GetField(name, flags);
				if (field != null)
					return new Plug { type = field.FieldType, get = () => field.GetValue(target), set = v => field.SetValue(target, v) };
			}
			return null;
		}

		static Vector4 ToV(object v)
		{
			switch (v)
			{
				case Vector4 v4: return v4;
				case Vector3 v3: return v3;
				case Vector2 v2: return v2;
				case Color c: return c;
				default: return new Vector4(Convert.ToSingle(v), 0, 0, 0);
			}
		}

		static object FromV(Vector4 v, Type type)
		{
			if (type == typeof(Vector3)) return (Vector3)v;
			if (type == typeof(Vector2)) return (Vector2)v;
			if (type == typeof(Color)) return (Color)v;
			if (type == typeof(Vector4)) return v;
			if (type == typeof(int)) return (int)Math.Round(v.x);
			return Convert.ChangeType(v.x, type);
		}

		static void Set(Plug p, float e)
		{
			if (p.type == typeof(Quaternion)) p.set(Quaternion.SlerpUnclamped(p.qa, p.qb, e));
			else p.set(FromV(p.a + (p.b - p.a) * e, p.type));
		}

		internal override float Length => duration;
		internal override bool Dead() { return target is UnityEngine.Object o && o == null; }
		internal override bool Uses(object t) { return ReferenceEquals(target, t); }

		internal override void Apply(float time)
		{
			if (!started)
			{
				// Start values are read when the tween first runs (after earlier tweens of a sequence).
				started = true;
				foreach (var p in plugs)
				{
					object cur = p.get();
					if (p.type == typeof(Quaternion)) { p.qa = (Quaternion)cur; p.qb = p.relative ? p.qa * (Quaternion)p.value : (Quaternion)p.value; }
					else { p.a = ToV(cur); p.b = p.relative ? p.a + ToV(p.value) : ToV(p.value); }
				}
			}
			float e = Easing.Evaluate(ease, duration > 0 ? Mathf.Clamp01(time / duration) : 1f);
			foreach (var p in plugs) Set(p, e);
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly List<Tweener> items = new List<Tweener>();

		public Sequence(SequenceParms parms) { loops = parms.loops; }

		public float Append(Tweener tw)
		{
			HOTween.running.Remove(tw);
			items.Add(tw);
			return Length;
		}

		public void Play() { HOTween.Run(this); }

		internal override float Length => items.Sum(i => i.Length);
		internal override bool Dead() { return items.Any(i => i.Dead()); }
		internal override bool Uses(object t) { return items.Any(i => i == t || i.Uses(t)); }

		internal override void Apply(float time)
		{
			float offset = 0;
			foreach (var i in items)
			{
				if (time < offset && offset > 0) break;
				i.Apply(Math.Min(time - offset, i.Length));
				offset += i.Length;
			}
		}
	}

	public static class HOTween
	{
		internal static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
		static readonly Action runner = Update;

		public static Tweener To(object target, float duration, TweenParms parms) { return Start(new Tweener(target, duration, parms, false)); }
		public static Tweener To(object target, float duration, string propName, object endVal) { return To(target, duration, new TweenParms().Prop(propName, endVal)); }
		public static Tweener From(object target, float duration, TweenParms parms) { return Start(new Tweener(target, duration, parms, true)); }

		// Kills every tween.
		public static int Kill() { int n = running.Count; running.Clear(); return n; }

		// Kills the given tween or sequence, or every tween and sequence working on the given target.
		public static int Kill(object target) { return running.RemoveAll(t => t == target || t.Uses(target)); }

		static Tweener Start(Tweener t) { Run(t); return t; }

		internal static void Run(ABSTweenComponent t)
		{
			// A missing runner means the engine loop was reset: old tweens go with it.
			if (!EngineLoop.updaters.Contains(runner)) { running.Clear(); EngineLoop.updaters.Add(runner); }
			if (!running.Contains(t)) running.Add(t);
		}

		static void Update()
		{
			foreach (var t in running.ToList())
				if (running.Contains(t) && t.Step(Time.deltaTime)) running.Remove(t);
		}
	}

	// Robert Penner's easing equations on normalized time 0..1.
	internal static class Easing
	{
		const float Back = 1.70158f;

		internal static float Evaluate(EaseType ease, float t)
		{
			if (ease == EaseType.Linear || ease == EaseType.AnimationCurve) return t;
			int family = ((int)ease - 1) / 3, kind = ((int)ease - 1) % 3;
			if (kind == 0) return In(family, t);
			if (kind == 1) return 1f - In(family, 1f - t);
			if (ease == EaseType.EaseInOutElastic)
			{
				if (t <= 0f || t >= 1f) return t;
				float p = 0.45f, s = p / 4f, u = 2f * t - 1f, w = Mathf.Sin((u - s) * 2f * Mathf.PI / p);
				return u < 0f ? -0.5f * Mathf.Pow(2f, 10f * u) * w : 0.5f * Mathf.Pow(2f, -10f * u) * w + 1f;
			}
			if (ease == EaseType.EaseInOutBack)
			{
				float s = Back * 1.525f, u = 2f * t;
				if (u < 1f) return 0.5f * u * u * ((s + 1f) * u - s);
				u -= 2f;
				return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
			}
			return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
		}

		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case 1: return t * t;
				case 2: return t * t * t;
				case 3: return t * t * t * t;
				case 4: return t * t * t * t * t;
				case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
				case 6: return 1f - Mathf.Sqrt(Math.Max(0f, 1f - t * t));
				case 7:
					if (t <= 0f || t >= 1f) return t;
					return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - 0.075f) * 2f * Mathf.PI / 0.3f);
				case 8: return t * t * ((Back + 1f) * t - Back);
				default: return 1f - BounceOut(1f - t);
			}
		}

		static float BounceOut(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
