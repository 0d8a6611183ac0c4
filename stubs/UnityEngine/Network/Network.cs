// Stand-in for Unity's legacy networking (Network, NetworkPlayer, NetworkMessageInfo and their enums):
// no peers exist, so a server or client runs in this process alone; the network messages (OnServerInitialized,
// OnConnectedToServer, OnDisconnectedFromServer) go to every active object of the scene.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, All = 2 }
	public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }
	public enum NetworkDisconnection { Disconnected = 19, LostConnection = 20 }
	public enum NetworkConnectionError { NoError = 0, AlreadyConnectedToAnotherServer = -1, EmptyConnectTarget = -4 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPCAttribute : Attribute { }

	public struct NetworkPlayer
	{
		readonly int index;
		internal NetworkPlayer(int index) { this.index = index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkMessageInfo
	{
		internal NetworkMessageInfo(NetworkPlayer sender) { this.sender = sender; }
		public NetworkPlayer sender { get; }
	}

	public static class Network
	{
		public static string incomingPassword = "";
		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static NetworkPlayer player
		{
			// A client is always player 1 here, while in Unity the server gives each client its
			// own number; 0 is the server in both.
			get { return new NetworkPlayer(isServer ? 0 : isClient ? 1 : -1); }
		}

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Server;
			Debug.Log("Network: server on port " + listenPort + (useNat ? " (NAT)" : ""));
			EngineLoop.Post(() => { if (isServer) Notify("OnServerInitialized", null); });
			return NetworkConnectionError.NoError;
		}

		/// <summary>
		/// password is ignored, as is the connections limit of InitializeServer; in Unity the
		/// server refuses a client whose password differs from its incomingPassword, and refuses
		/// clients past that limit.
		/// </summary>
		public static NetworkConnectionError Connect(string IP, int remotePort, string password)
		{
			if (string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
			if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			peerType = NetworkPeerType.Client;
			Debug.Log("Network: connecting to " + IP + ":" + remotePort);
			EngineLoop.Post(() => { if (isClient) Notify("OnConnectedToServer", null); });
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			Notify("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			peerType = NetworkPeerType.Disconnected;
		}

		// Whether one of this machine's IPv4 addresses is outside the private, loopback and link-local ranges.
		public static bool HavePublicAddress()
		{
			return NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
				.Select(a => a.Address).Where(a => a.AddressFamily == AddressFamily.InterNetwork)
				.Select(a => a.GetAddressBytes()).Any(b => !(b[0] == 10 || b[0] == 127 || (b[0] == 172 && b[1] >= 16 && b[1] < 32)
					|| (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254)));
		}

		static void Notify(string message, object value)
		{
			foreach (var go in EngineLoop.SceneObjects())
				if (go.activeInHierarchy) go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
