/*
 * Lets a host announce itself on the local network and lets clients find such hosts, over UDP
 * multicast on one port and group address. StartServer sends a JSON object with type, name and
 * comment to the group once a second. StartClient listens on that port, keeps hosts whose type
 * matches, and drops any that stay silent for more than five seconds. Both roles share one static
 * socket and endpoint and run as coroutines on one persistent LanLobby object, so starting either
 * role closes the socket the other was using.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Text;
using System.Net.NetworkInformation;
public class LanLobby : MonoBehaviour {
	
	/// <summary>
	/// Hosts found by the client, created by StartClient. The receive callback writes to it and
	/// coroutines read and prune it, so each access holds its lock.
	/// </summary>
	static ArrayList _hostList = null;
	
	public static HostInfo[] hostList {
		get {
			lock (_hostList) return (HostInfo[])_hostList.ToArray(typeof(HostInfo));
		}
		
	}
	
	public static string type = string.Empty;
	
	public static string serverName = string.Empty;
	
	public static string comment = string.Empty;
	
	static int startupPort = 5100;
	
	static IPAddress groupAddress = IPAddress.Parse("224.0.0.224");
	
	private static UdpClient udpClient;
	
	private static IPEndPoint remoteEnd;
	
	static bool receivingData= false;
	
	private static LanLobby _sharedLanSever= null;
	
	/// <summary>
	/// Created on first use. DontDestroyOnLoad keeps the object, and with it the coroutines, alive
	/// across scene loads.
	/// </summary>
	public static LanLobby sharedLanSever {
		get {
			if (_sharedLanSever == null) {
				GameObject lanLobbyObject= new GameObject();
				lanLobbyObject.name= "LanLobby";
				_sharedLanSever= lanLobbyObject.AddComponent<LanLobby>();
				DontDestroyOnLoad(lanLobbyObject);
			}
			return _sharedLanSever;
		}
	}
	
	//Disable server
	public static void ShutDownLobby() {
		// Finds the object by the name set in sharedLanSever. Destroying it stops its coroutines
		// and runs OnDestroy, which closes the socket.
		DestroyImmediate(GameObject.Find("LanLobby"));
		_sharedLanSever= null;
	}
	
	void OnDestroy() {
		if (udpClient != null) {
			udpClient.Close();
		}	
		udpClient = null;
		_sharedLanSever= null;
	}

	//Start the server, broadcast infomation
	public static void StartServer(string type, string serverName, string comment) {
		LanLobby.type= type;
		LanLobby.serverName= serverName;
		LanLobby.comment = comment;
		sharedLanSever.StartCoroutine(StartBroadcast());
	}

	//GET IP address of local device
	private static string GetIP() {
		string rst = string.Empty;
		NetworkInterface[] niArray = NetworkInterface.GetAllNetworkInterfaces();
		foreach (NetworkInterface ni in niArray) {
			if (ni.Supports(NetworkInterfaceComponent.IPv4)) {
				UnicastIPAddressInformationCollection ipAddressCollection = ni.GetIPProperties().UnicastAddresses;
				if (ipAddressCollection.Count > 0)
				{
					foreach (UnicastIPAddressInformation ipInformation in ipAddressCollection)
					{
						if (ipInformation.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							rst= ipInformation.Address.ToString();
						}
					}
				}
			}
		}
		return rst;
	}
	
	//Check if server is still live, remove from list if it's not.
	static IEnumerator ClientCheckServerIsStillAlive() {
		while (true) {
			ArrayList willRemoveHosts= new ArrayList();
			// The receive thread adds to the list, so every use of it holds its lock.
			lock (_hostList) {
			foreach (HostInfo si in _hostList) {
				// Timestamps are whole seconds, and hosts announce once a second, so a host is
				// dropped after about five missed packets.
				if (GetTimeStamp()- si.aliveTime> 5) {
					willRemoveHosts.Add(si);
				}
			}
			// Removal waits until the scan ends because an ArrayList cannot change while it is
			// being enumerated.
			foreach (HostInfo si in willRemoveHosts) {
				_hostList.Remove(si);
			}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	//Start server list, look for available server.
	public static void StartClient(string type) {
		LanLobby.type= type;
		_hostList = new ArrayList();
		remoteEnd = new IPEndPoint(IPAddress.Any, startupPort);
		if (udpClient != null) {
			udpClient.Close();
		}		
		udpClient = new UdpClient(remoteEnd);
		udpClient.JoinMulticastGroup(groupAddress);
		
		sharedLanSever.StartCoroutine(LookUp());
		
		sharedLanSever.StartCoroutine(ClientCheckServerIsStillAlive());
	}
	
	//Looking up for available server
	static IEnumerator LookUp() {
		receivingData= false;
		while (true) {
			// The flag keeps only one receive pending at a time. ServerLookup clears it, so at
			// most one datagram is read per one-second tick.
			if (!receivingData)	
			{
				receivingData= true;
				udpClient.BeginReceive(new System.AsyncCallback(ServerLookup), null);
			}
			yield return new WaitForSeconds(1);
		}
	}
	
	//Get timestamp (utc)
	static long GetTimeStamp() {
		System.DateTime time= new System.DateTime(1970, 1, 1);
		// Ticks are 100 ns units, so dividing by ten million gives whole seconds since the Unix
		// epoch.
		long timestamp= (System.DateTime.UtcNow.Ticks - time.Ticks) /10000000;
		return timestamp;
	}

	//Server lookup implementation
	static void ServerLookup(System.IAsyncResult ar) {
		byte[] receivedData;
		try {
			// Runs off the main thread. EndReceive overwrites remoteEnd with the sender's address,
			// which becomes the host's ip.
			receivedData = udpClient.EndReceive(ar, ref remoteEnd);
		} catch (System.Exception) {
			return;
		}
		try {
		JsonData jd= JsonData.CreateFromString(Encoding.UTF8.GetString(receivedData));
		
		if (jd["Type"].ToString() == type) {
			string ip= remoteEnd.Address.ToString();
			HostInfo hostInfo= new HostInfo();
			hostInfo.ip= ip;
			hostInfo.type= jd["Type"].ToString();
			hostInfo.serverName= jd["serverName"].ToString();
			hostInfo.comment= jd["Comment"].ToString();
			
			hostInfo.aliveTime= GetTimeStamp();
			lock (_hostList) {
			// Hosts are keyed by ip. A repeat announcement only refreshes aliveTime, so each
			// sender is listed once.
			foreach (HostInfo v in _hostList) {
				if (v.ip == hostInfo.ip) {
					v.aliveTime= GetTimeStamp();
					receivingData= false;
					return;
				}
			}
			_hostList.Add(hostInfo);
			}
		}
		} catch (System.Exception) {
			// Not an announcement (no JSON, or a field missing): dropped, and the next packet is read.
		}
        receivingData = false;
	}

	//Start to broadcast infomation
	static IEnumerator StartBroadcast() {
		if (udpClient != null) {
			udpClient.Close();
		}
		udpClient = new UdpClient();
		udpClient.JoinMulticastGroup(groupAddress);
		remoteEnd = new IPEndPoint(groupAddress, startupPort);

		JsonData sendData= new JsonData(JsonType.OBJECT);
		sendData["Type"]= new JsonData(type);
        sendData["serverName"] = new JsonData(serverName);
		sendData["Comment"]= new JsonData(comment);
		// The message is built once, so changes to type, serverName or comment after this point
		// are never sent.
		byte[] sendBytes= Encoding.UTF8.GetBytes(sendData.JsonEncode());
		
		while (true) {
			udpClient.Send(sendBytes, sendBytes.Length, remoteEnd);
            yield return new WaitForSeconds(1.0f);
		}
		
	}

	//Get local IP address
	public static string LocalIPAddress()
	{
		IPHostEntry host;
		string localIP = string.Empty;
		host = Dns.GetHostEntry(Dns.GetHostName());
		foreach (IPAddress ip in host.AddressList)
		{
			if (ip.AddressFamily == AddressFamily.InterNetwork)
			{
				localIP = ip.ToString();
				break;
			}
		}
		return localIP;
	}
}
