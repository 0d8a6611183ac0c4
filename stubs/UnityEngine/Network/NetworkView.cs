// Stand-in for UnityEngine.NetworkView: RPC calls the named [RPC] method on its own object's scripts when the
// mode includes this process (All; Server on the server), adding a NetworkMessageInfo when the method takes one.
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class NetworkView : Behaviour
	{
		public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (!Network.isServer && !Network.isClient) { Debug.LogError("Can't send RPC function since no connection was started."); return; }
			if (mode == RPCMode.Server && !Network.isServer) return;
			args = args ?? new object[0];
			var info = new NetworkMessageInfo(Network.player);
			foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
			{
				var m = MonoBehaviour.FindMethods(mb.GetType(), name).FirstOrDefault(x => x.IsDefined(typeof(RPCAttribute), true)
					&& (x.GetParameters().Length == args.Length || (x.GetParameters().Length == args.Length + 1 && x.GetParameters().Last().ParameterType == typeof(NetworkMessageInfo))));
				if (m == null) continue;
				try { m.Invoke(mb, m.GetParameters().Length == args.Length ? args : args.Concat(new object[] { info }).ToArray()); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			}
		}
	}
}
