/*
 * Wraps Unity's legacy networking in one persistent object named "SWNetwork". That object either
 * hosts a LAN server or browses for LAN hosts, and it routes RPCs whose arguments are serialized
 * as JSON. HostServer and ListHost create the object, store port and password in static fields,
 * call the matching instance method, and add a NetworkView with state sync off. Listing polls
 * LanLobby.hostList every 0.1 s and raises listHostEvent when the IPs change; ConnectToHost then
 * uses the stored port and password. RPC sends typed JSON bytes to CallRPC, which rebuilds the
 * arguments and invokes the target method by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SWNetwork : MonoBehaviour
{
    /// <summary>
    /// HostServer and ListHost both create the singleton under this name, and GameObject.Find on it
    /// tells them whether one already exists.
    /// </summary>
    private static string objectName = "SWNetwork";
    /// <summary>
    /// Stored by HostServer or ListHost and passed later to Network.Connect by ConnectToHost,
    /// together with port.
    /// </summary>
    public static string password = string.Empty;
    /// <summary>
    /// Handle to the running _List polling coroutine; null when no listing is in progress.
    /// </summary>
    private UnityEngine.Coroutine connectCoroutine;
    public static SWNetwork sharedSWNetwork;
    public static int port;
    /// <summary>
    /// Called by _List with the latest host array whenever it differs from the previous poll.
    /// </summary>
    public ListHostDelegate listHostEvent;

    public UnityEngine.NetworkPlayer[] clientIDs
    {
        get
        {
            return UnityEngine.Network.connections;
        }
    }

    public static bool isServer
    {
        get
        {
            return UnityEngine.Network.isServer;
        }
    }

    public static bool isClient
    {
        get
        {
            return UnityEngine.Network.isClient;
        }
    }

    /// <summary>
    /// Returns null and does nothing if the named object already exists, so only one host or
    /// listing session lives at a time. The object must be created first, because _HostServer
    /// refuses to run unless GameObject.Find can locate it.
    /// </summary>
    public static SWNetwork HostServer(string gameType, string gameName, string comment, int maxConnection, int port, string password = null)
    {
        if (UnityEngine.GameObject.Find(objectName) != null)
        {
            UnityEngine.Debug.Log(gameType + " already created!");
            return null;
        }
        var networkObject = new UnityEngine.GameObject(objectName);
        UnityEngine.Object.DontDestroyOnLoad(networkObject);
        SWNetwork.port = port;
        SWNetwork.password = password;
        var network = networkObject.AddComponent<SWNetwork>();
        network._HostServer(gameType, gameName, comment, maxConnection, port, password);
        SWNetwork.sharedSWNetwork = network;
        // RPC needs this NetworkView to send CallRPC; state sync is off because the view only
        // carries RPC calls.
        if (network.GetComponent<NetworkView>() == null)
        {
            var view = network.gameObject.AddComponent<NetworkView>();
            view.stateSynchronization = NetworkStateSynchronization.Off;
        }
        UnityEngine.Debug.Log("Start Server " + gameType);
        return network;
    }

    /// <summary>
    /// The guard makes a direct call do nothing unless the static HostServer has already created
    /// the named object.
    /// </summary>
    public void _HostServer(string gameType, string hostName, string info, int maxConnection, int port, string password = null)
    {
        if (UnityEngine.GameObject.Find(objectName) == null)
        {
            UnityEngine.Debug.Log("Please call static method instead!");
            return;
        }
        UnityEngine.Network.incomingPassword = password;
        // NAT punchthrough is requested only when the machine has no public address.
        var useNat = !UnityEngine.Network.HavePublicAddress();
        UnityEngine.Network.InitializeServer(maxConnection, port, useNat);
        // Advertises the server in the LAN lobby under gameType, which is the key ListHost passes
        // to LanLobby.StartClient.
        LanLobby.StartServer(gameType, hostName, info);
    }

    public static SWNetwork ListHost(string gameType, int port, ListHostDelegate listHostEvent, string password)
    {
        if (UnityEngine.GameObject.Find(objectName) != null)
        {
            UnityEngine.Debug.Log(gameType + " already created!");
            return null;
        }
        SWNetwork.port = port;
        SWNetwork.password = password;
        var networkObject = new UnityEngine.GameObject(objectName);
        UnityEngine.Object.DontDestroyOnLoad(networkObject);
        var network = networkObject.AddComponent<SWNetwork>();
        // Assigned before _ListHost starts polling, because the first poll may already call the
        // delegate.
        network.listHostEvent = listHostEvent;
        network._ListHost(gameType);
        SWNetwork.sharedSWNetwork = network;
        if (network.GetComponent<NetworkView>() == null)
        {
            var view = network.gameObject.AddComponent<NetworkView>();
            view.stateSynchronization = NetworkStateSynchronization.Off;
        }
        return network;
    }

    public void _ListHost(string gameType)
    {
        if (UnityEngine.GameObject.Find(objectName) == null)
        {
            UnityEngine.Debug.Log("Please call static method instead!");
            return;
        }
        // Stops any earlier listing coroutine so only one poll loop runs at a time.
        this.StopConnecting();
        this.connectCoroutine = base.StartCoroutine(_List(gameType));
    }

    /// <summary>
    /// Does nothing when no session exists. Lobby shutdown and object destruction are wrapped in a
    /// catch-all, so sharedSWNetwork is cleared even if they throw.
    /// </summary>
    public static void Disconnect()
    {
        if (SWNetwork.sharedSWNetwork == null)
        {
            return;
        }
        if (UnityEngine.Network.isClient)
        {
            SWNetwork.sharedSWNetwork.StopConnecting();
        }
        UnityEngine.Network.Disconnect();
        try
        {
            LanLobby.ShutDownLobby();
            UnityEngine.Object.DestroyImmediate(SWNetwork.sharedSWNetwork.gameObject);
        }
        catch
        {
        }
        SWNetwork.sharedSWNetwork = null;
    }

    private void StopConnecting()
    {
        if (this.connectCoroutine != null)
        {
            base.StopCoroutine(this.connectCoroutine);
            this.connectCoroutine = null;
        }
    }

    private static bool ArraysEqual(HostInfo[] a1, HostInfo[] a2)
    {
        if (System.Object.ReferenceEquals(a1, a2))
        {
            UnityEngine.Debug.Log("Same");
            return true;
        }
        if (a1 == null || a2 == null)
        {
            return false;
        }
        if (a1.Length != a2.Length)
        {
            return false;
        }
        var index = 0;
        while (index < a1.Length && index < a2.Length)
        {
            if (a1[index].ip != a2[index].ip)
            {
                return false;
            }
            index++;
        }
        return true;
    }

    /// <summary>
    /// The first comparison is against null, so the event fires on the first poll unless hostList
    /// is itself null. The loop never ends on its own and runs until its coroutine is stopped.
    /// </summary>
    private IEnumerator _List(string gameType)
    {
        HostInfo[] lastServerList = null;
        LanLobby.StartClient(gameType);
        while (true)
        {
            HostInfo[] hostList = LanLobby.hostList;
            if (!ArraysEqual(hostList, lastServerList))
            {
                this.listHostEvent(hostList);
            }
            lastServerList = hostList;
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Requires ListHost to have run, since it uses the stored port and password and stops the
    /// shared instance's listing coroutine.
    /// </summary>
    public static void ConnectToHost(HostInfo hostInfo)
    {
        UnityEngine.Network.Connect(hostInfo.ip, SWNetwork.port, SWNetwork.password);
        SWNetwork.sharedSWNetwork.StopCoroutine(SWNetwork.sharedSWNetwork.connectCoroutine);
    }

    /// <summary>
    /// Unity calls this on disconnect. It stops listing on clients, then destroys the shared object
    /// and clears the reference, swallowing any error from destruction.
    /// </summary>
    private void OnDisconnectedFromServer(UnityEngine.NetworkDisconnection info)
    {
        if (UnityEngine.Network.isClient)
        {
            UnityEngine.Debug.Log("Disconnected from server");
            this.StopConnecting();
        }
        if (SWNetwork.sharedSWNetwork == null)
        {
            return;
        }
        try
        {
            UnityEngine.Object.DestroyImmediate(SWNetwork.sharedSWNetwork.gameObject);
        }
        catch
        {
        }
        SWNetwork.sharedSWNetwork = null;
    }

    private static byte[] GetBytes(string str)
    {
        return System.Text.Encoding.UTF8.GetBytes(str);
    }

    private static string GetString(byte[] bytes)
    {
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    private static byte[] Base64ToBytes(string str)
    {
        return Convert.FromBase64String(str);
    }

    private static string BytesToBase64(byte[] bytes)
    {
        return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Receiving end of RPC; args is the UTF-8 JSON array that RPC builds. The method is looked up
    /// by name, public or not, and runs only if it carries the RPC attribute. Each entry's Type
    /// string picks how its Value is converted, and an unlisted type leaves that slot null.
    /// </summary>
    [RPC]
    private void CallRPC(string gameObjectName, string scriptName, string methodName, byte[] args, NetworkMessageInfo info)
    {
        object component = UnityEngine.GameObject.Find(gameObjectName).GetComponent(scriptName);
        var method = component.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        if (!method.IsDefined(typeof(RPCAttribute), true))
        {
            return;
        }
        var argList = JsonData.CreateFromString(SWNetwork.GetString(args));
        // The array is sized by the method's parameter count, not the argument count, which leaves
        // room for a trailing sender.
        var paramCount = method.GetParameters().Length;
        var parameters = new object[paramCount];
        var index = 0;
        while (index < argList.Count)
        {
            var item = argList[index];
            if (item["Type"].ToString() == "System.String")
            {
                parameters[index] = item["Value"].ToString();
            }
            else if (item["Type"].ToString() == "System.Int32")
            {
                parameters[index] = item["Value"].ToInt();
            }
            else if (item["Type"].ToString() == "System.Single")
            {
                parameters[index] = item["Value"].ToFloat();
            }
            else if (item["Type"].ToString() == "UnityEngine.Vector3")
            {
                parameters[index] = item["Value"].ToVector3();
            }
            else if (item["Type"].ToString() == "System.Boolean")
            {
                parameters[index] = item["Value"].ToBool();
            }
            else if (item["Type"].ToString() == "System.Byte[]")
            {
                parameters[index] = SWNetwork.Base64ToBytes(item["Value"].ToString());
            }
            else if (item["Type"].ToString() == "UnityEngine.Texture2D")
            {
                parameters[index] = item["Value"].ToTexture2D();
            }
            else if (item["Type"].ToString() == "JsonData")
            {
                parameters[index] = item["Value"];
            }
            index++;
        }
        // If the method declares more parameters than were sent, the last slot gets the sender.
        // Example: Foo(string, int, NetworkPlayer) called with two args has paramCount 3 > 2, so
        // parameters[2] = info.sender.
        if (paramCount > argList.Count)
        {
            parameters[(parameters.Length - 1)] = info.sender;
        }
        method.Invoke(component, parameters);
    }

    /// <summary>
    /// Builds a JSON array of {Type, Value} objects, where Type is the runtime type's full name,
    /// and sends it to CallRPC on the receivers that mode selects. Ints and floats go as doubles
    /// and byte arrays as Base64 text; for an unlisted type only Type is written. Every arg must be
    /// non-null, since GetType is called on it, and sharedSWNetwork must exist.
    /// </summary>
    public static void RPC(RPCMode mode, string gameObjectName, string scriptName, string methodName, params object[] args)
    {
        var list = new JsonData(JsonType.ARRAY);
        var index = 0;
        while (index < args.Length)
        {
            var entry = new JsonData(JsonType.OBJECT);
            entry["Type"] = new JsonData(args[index].GetType().ToString());
            if (entry["Type"].ToString() == "System.String")
            {
                entry["Value"] = new JsonData((string)args[index]);
            }
            else if (entry["Type"].ToString() == "System.Int32")
            {
                entry["Value"] = new JsonData((double)(int)args[index]);
            }
            else if (entry["Type"].ToString() == "System.Single")
            {
                entry["Value"] = new JsonData((double)(float)args[index]);
            }
            else if (entry["Type"].ToString() == "UnityEngine.Vector3")
            {
                entry["Value"] = new JsonData((Vector3)args[index]);
            }
            else if (entry["Type"].ToString() == "System.Boolean")
            {
                entry["Value"] = new JsonData((bool)args[index]);
            }
            else if (entry["Type"].ToString() == "System.Byte[]")
            {
                entry["Value"] = new JsonData(SWNetwork.BytesToBase64((byte[])args[index]));
            }
            else if (entry["Type"].ToString() == "UnityEngine.Texture2D")
            {
                entry["Value"] = new JsonData((Texture2D)args[index]);
            }
            else if (entry["Type"].ToString() == "JsonData")
            {
                entry["Value"] = (JsonData)args[index];
            }
            list.AddToArray(entry);
            index++;
        }
        var view = SWNetwork.sharedSWNetwork.GetComponent<NetworkView>();
        // The JSON text travels as UTF-8 bytes, and CallRPC decodes it with the matching GetString
        // helper.
        view.RPC("CallRPC", mode, new object[]{gameObjectName, scriptName, methodName, SWNetwork.GetBytes(list.JsonEncode())});
    }

    private void OnConnectedToServer()
    {
        UnityEngine.Debug.Log("Connected to server");
    }

    /// <summary>
    /// Callback type for ListHost, receiving the current LAN host array.
    /// </summary>
    public delegate void ListHostDelegate(HostInfo[] hostList);
}
