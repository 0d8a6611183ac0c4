// Stand-in for the Foundation library's message bus: Messenger.Subscribe/Publish deliver a message to every
// subscriber's [Subscribe] method taking that message type (an IEnumerator handler runs as a coroutine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Foundation.Messenging
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class SubscribeAttribute : Attribute { }

	public static class Messenger
	{
		static readonly List<object> subscribers = new List<object>();
		static readonly Dictionary<(Type, Type), MethodInfo[]> handlers = new Dictionary<(Type, Type), MethodInfo[]>();

		public static void Subscribe(object subscriber) { if (!subscribers.Contains(subscriber)) subscribers.Add(subscriber); }

		public static void Publish(object message)
		{
			foreach (var s in subscribers.ToList())
			{
				if (s is UnityEngine.Object o && o == null) { subscribers.Remove(s); continue; }
				if (!subscribers.Contains(s)) continue;
				foreach (var m in Handlers(s.GetType(), message.GetType()))
				{
					object result;
					try { result = m.Invoke(s, new[] { message }); }
					catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
					if (result is IEnumerator routine && s is MonoBehaviour mb) mb.StartCoroutine(routine);
				}
			}
		}

		// The [Subscribe] methods of the type and its bases (private included) whose one parameter takes the message.
		static MethodInfo[] Handlers(Type type, Type messageType)
		{
			MethodInfo[] found;
			if (handlers.TryGetValue((type, messageType), out found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ps = m.GetParameters();
					if (m.IsDefined(typeof(SubscribeAttribute), true) && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(messageType)
						&& !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
				}
			return handlers[(type, messageType)] = list.ToArray();
		}
	}
}
