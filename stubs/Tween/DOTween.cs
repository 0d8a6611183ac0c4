// Stand-in for the DOTween tween library (DG.Tweening): the Transform shortcuts DOScale, DOMoveX and
// DOLocalMoveY, Tweener.OnKill and DOTween.KillAll. Tweens ease OutQuad (DOTween's default) on the
// stand-in engine's frame loop, advanced by Time.deltaTime; a tween on a destroyed Transform stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public class Tweener
	{
		readonly Transform target;
		readonly float duration;
		readonly Func<Vector3> get;
		readonly Action<Vector3> set;
		readonly Vector3 endValue;
		readonly int axis;
		Vector3 from;
		bool started;
		float elapsed;
		TweenCallback onKill;

		// axis -1 tweens the whole vector; 0..2 only that component, leaving the others as they are.
		internal Tweener(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, int axis)
		{
			this.target = target; this.duration = duration; this.get = get; this.set = set; this.endValue = endValue; this.axis = axis;
		}

		public Tweener OnKill(TweenCallback action) { onKill = action; return this; }

		internal bool Dead => target == null;

		// Advances by dt; true when the end is reached.
		internal bool Step(float dt)
		{
			if (!started) { started = true; from = get(); }
			elapsed += dt;
			float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
			var v = Vector3.LerpUnclamped(from, endValue, 1f - (1f - t) * (1f - t));
			if (axis >= 0) { var cur = get(); cur[axis] = v[axis]; v = cur; }
			set(v);
			return t >= 1f;
		}

		internal void Killed() { onKill?.Invoke(); }
	}

	public static class DOTween
	{
		static readonly List<Tweener> running = new List<Tweener>();
		static readonly Action runner = Update;

		// Kills every running tween (their OnKill callbacks run); the project passes complete false.
		public static int KillAll(bool complete = false)
		{
			var all = running.ToList();
			running.Clear();
			foreach (var t in all) t.Killed();
			return all.Count;
		}

		internal static Tweener Run(Tweener t)
		{
			// A missing runner means the engine loop was reset: old tweens go with it.
			if (!EngineLoop.updaters.Contains(runner)) { running.Clear(); EngineLoop.updaters.Add(runner); }
			running.Add(t);
			return t;
		}

		static void Update()
		{
			foreach (var t in running.ToList())
			{
				if (!running.Contains(t)) continue;
				if (t.Dead) { running.Remove(t); continue; }
				if (!t.Step(Time.deltaTime)) continue;
				running.Remove(t);
				t.Killed();
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Run(new Tweener(target, duration, () => target.localScale, v => target.localScale = v, endValue, -1));
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return DOTween.Run(new Tweener(target, duration, () => target.position, v => target.position = v, new Vector3(endValue, 0, 0), 0));
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.Run(new Tweener(target, duration, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue, 0), 1));
		}
	}
}
