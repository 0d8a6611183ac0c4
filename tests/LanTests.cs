// LAN play: LanLobby's broadcast and host list over the namespace's loopback multicast group, with a plain
// UdpClient playing the other device; SWNetwork hosting, listing, connecting and its RPC argument coding.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class LanTests : EngineTest
{
	static readonly IPAddress group = IPAddress.Parse("224.0.0.224");

	public override void Dispose()
	{
		// Disconnecting and shutting the lobby before the base clean-up frees port 5100 and the
		// shared instances for the next test.
		SWNetwork.Disconnect();
		LanLobby.ShutDownLobby();
		base.Dispose();
	}

	// The other device listening on the group.
	static UdpClient Listen()
	{
		var u = new UdpClient();
		// ReuseAddress must be set before Bind so this listener can share port 5100 with the
		// lobby's own socket.
		u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		u.Client.Bind(new IPEndPoint(IPAddress.Any, 5100));
		u.JoinMulticastGroup(group);
		return u;
	}

	// Every announcement waiting at the listener, each as its fields.
	static List<Dictionary<string, string>> Heard(UdpClient u)
	{
		var r = new List<Dictionary<string, string>>();
		var from = new IPEndPoint(IPAddress.Any, 0);
		// Poll takes microseconds, so this drains packets until 0.3 s passes with nothing new.
		while (u.Client.Poll(300000, SelectMode.SelectRead))
			r.Add(JsonSerializer.Deserialize<Dictionary<string, string>>(Encoding.UTF8.GetString(u.Receive(ref from))));
		return r;
	}

	// The other device hosting: one announcement from its own loopback address.
	static void Announce(string ip, string type, string name = "Room", string comment = "")
	{
		// The announcement is a JSON object of strings with keys Type, serverName and Comment.
		Send(ip, JsonSerializer.Serialize(new Dictionary<string, string> { ["Type"] = type, ["serverName"] = name, ["Comment"] = comment }));
	}

	static void Send(string ip, string packet)
	{
		// Binding to a distinct 127.0.0.x source lets each fake host be listed under its own
		// address.
		using var u = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), 0));
		var b = Encoding.UTF8.GetBytes(packet);
		u.Send(b, b.Length, new IPEndPoint(group, 5100));
	}

	static bool Listed(string ip, float seconds = 3) { return EngineLoop.RunUntil(() => LanLobby.hostList.Any(h => h.ip == ip), seconds); }

	[Fact]
	public void StartServerBroadcastsItsTypeNameAndCommentEverySecond()
	{
		using var u = Listen();
		LanLobby.StartServer("Karaoke", "Living room", "2 mics");
		// Sending at start and then every second gives packets at 0, 1 and 2 s within 2.5 s: three
		// in all.
		EngineLoop.Run(2.5f);
		var heard = Heard(u);
		Assert.Equal(3, heard.Count);
		Assert.All(heard, h => Assert.Equal(new Dictionary<string, string> { ["Type"] = "Karaoke", ["serverName"] = "Living room", ["Comment"] = "2 mics" }, h));
	}

	[Fact]
	public void StartClientDropsAHostSilentForOverFiveSecondsAndKeepsARefreshedOne()
	{
		LanLobby.StartClient("Karaoke");
		Announce("127.0.0.2", "Karaoke");
		Announce("127.0.0.3", "Karaoke");
		Assert.True(Listed("127.0.0.3"));
		var start = DateTime.UtcNow;
		// Waits three seconds of real time; the timing check below is also in real time.
		System.Threading.Thread.Sleep(3000);
		Announce("127.0.0.2", "Karaoke");
		Assert.True(EngineLoop.RunUntil(() => LanLobby.hostList.Length == 1, 4));
		Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 4, 7);
		Assert.Equal("127.0.0.2", Assert.Single(LanLobby.hostList).ip);
	}

	// What is listed after announcements (ip:type:name), then a last one from .9 to know all were read.
	[Theory]
	[InlineData("127.0.0.2:Karaoke:A 127.0.0.2:Karaoke:B", "127.0.0.2:A")]
	[InlineData("127.0.0.2:Karaoke:A 127.0.0.3:Quiz:B 127.0.0.4:Karaoke:C", "127.0.0.2:A 127.0.0.4:C")]
	public void StartClientListsOneEntryPerAddressAndOnlyItsType(string announced, string listed)
	{
		LanLobby.StartClient("Karaoke");
		foreach (var a in announced.Split(' ').Select(a => a.Split(':'))) Announce(a[0], a[1], a[2]);
		Announce("127.0.0.9", "Karaoke");
		Assert.True(Listed("127.0.0.9"));
		// A second announcement from the same address keeps the first name (A, not B), and a Quiz
		// announcement is not listed.
		Assert.Equal(listed, string.Join(" ", LanLobby.hostList.Where(h => h.ip != "127.0.0.9").Select(h => h.ip + ":" + h.serverName)));
	}

	[Theory]
	[InlineData("hello")]
	[InlineData("{\"Type\":\"Karaoke\"}")]
	public void StartClientGoesOnListingAfterAPacketThatIsNoAnnouncement(string packet)
	{
		LanLobby.StartClient("Karaoke");
		// Neither plain text nor a JSON object lacking the other fields stops the listener from
		// listing the next host.
		Send("127.0.0.2", packet);
		Announce("127.0.0.3", "Karaoke");
		Assert.True(Listed("127.0.0.3"));
	}

	[Fact]
	public void ShutDownLobbyStopsTheBroadcast()
	{
		using var u = Listen();
		LanLobby.StartServer("Karaoke", "Room", "");
		LanLobby.ShutDownLobby();
		// Drains anything sent before the shutdown; the 3 s that follow must then be silent.
		Heard(u);
		EngineLoop.Run(3);
		Assert.Empty(Heard(u));
		Assert.Null(GameObject.Find("LanLobby"));
	}

	[Fact]
	public void ShutDownLobbyStopsListingAndFreesThePort()
	{
		LanLobby.StartClient("Karaoke");
		LanLobby.ShutDownLobby();
		Announce("127.0.0.2", "Karaoke");
		Assert.False(Listed("127.0.0.2", 1));
		// Binding 5100 without ReuseAddress succeeds, which shows the lobby's socket was closed.
		using var u = new UdpClient(new IPEndPoint(IPAddress.Any, 5100));
		Assert.Equal(5100, ((IPEndPoint)u.Client.LocalEndPoint).Port);
	}

	[Fact]
	public void LocalIPAddressIsThisMachinesIPv4Address()
	{
		var ip = IPAddress.Parse(LanLobby.LocalIPAddress());
		Assert.Equal(AddressFamily.InterNetwork, ip.AddressFamily);
		// Binding to the returned address succeeds, so it belongs to this machine.
		using var u = new UdpClient(new IPEndPoint(ip, 0));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ASecondHostOrListIsRefused(bool hostFirst)
	{
		var first = hostFirst ? SWNetwork.HostServer("Karaoke", "Room", "", 4, 25000) : SWNetwork.ListHost("Karaoke", 25000, l => { }, null);
		// While one instance exists, both HostServer and ListHost return null, even on another
		// port, and the shared instance stays the first one.
		Assert.Null(SWNetwork.HostServer("Karaoke", "Other", "", 4, 25001));
		Assert.Null(SWNetwork.ListHost("Karaoke", 25001, l => { }, null));
		Assert.Same(first, SWNetwork.sharedSWNetwork);
		Assert.Equal(hostFirst, SWNetwork.isServer);
	}

	[Fact]
	public void ListHostReportsEachChangeOfTheHostList()
	{
		var reports = new List<string>();
		SWNetwork.ListHost("Karaoke", 25000, l => reports.Add(string.Join(" ", l.Select(h => h.ip))), null);
		EngineLoop.Run(0.5f);
		Announce("127.0.0.2", "Karaoke");
		Assert.True(Listed("127.0.0.2"));
		EngineLoop.Run(0.5f);
		Announce("127.0.0.2", "Karaoke");
		Announce("127.0.0.3", "Karaoke");
		Assert.True(Listed("127.0.0.3"));
		EngineLoop.Run(0.5f);
		// The callback gets the empty list first, then each list that differs. Repeating .2 alone
		// changes nothing, so it adds no report.
		Assert.Equal(new[] { "", "127.0.0.2", "127.0.0.2 127.0.0.3" }, reports);
	}

	[Fact]
	public void ConnectToHostConnectsAndStopsListing()
	{
		var reports = 0;
		SWNetwork.ListHost("Karaoke", 25000, l => reports++, "pw");
		Announce("127.0.0.2", "Karaoke");
		Assert.True(Listed("127.0.0.2"));
		EngineLoop.Run(0.5f);
		SWNetwork.ConnectToHost(LanLobby.hostList[0]);
		var seen = reports;
		Announce("127.0.0.3", "Karaoke");
		// After connecting, the lobby's list still gains .3, but the ListHost callback is not
		// called again.
		Assert.True(Listed("127.0.0.3"));
		EngineLoop.Run(0.5f);
		Assert.True(SWNetwork.isClient);
		Assert.Equal(seen, reports);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DisconnectEndsServerOrClientAndTheLobby(bool server)
	{
		if (server) SWNetwork.HostServer("Karaoke", "Room", "", 4, 25000);
		else
		{
			SWNetwork.ListHost("Karaoke", 25000, l => { }, null);
			SWNetwork.ConnectToHost(new HostInfo { ip = "127.0.0.2" });
		}
		EngineLoop.Run(0.2f);
		Assert.True(server ? SWNetwork.isServer : SWNetwork.isClient);
		SWNetwork.Disconnect();
		Assert.False(SWNetwork.isServer || SWNetwork.isClient);
		Assert.Null(SWNetwork.sharedSWNetwork);
		Assert.Null(GameObject.Find("SWNetwork"));
		Assert.Null(GameObject.Find("LanLobby"));
		// After Disconnect, hosting works again, since the shared instance was cleared.
		Assert.NotNull(SWNetwork.HostServer("Karaoke", "Room", "", 4, 25000));
	}

	[Fact]
	public void RPCCarriesEachArgumentKindToTheNamedScript()
	{
		SWNetwork.HostServer("Karaoke", "Room", "", 4, 25000);
		var player = new GameObject("Player").AddComponent<Probe>();
		var tex = new Texture2D(2, 1);
		tex.SetPixels(new[] { Color.red, new Color(0, 0.5f, 1, 0.25f) });
		var json = JsonData.CreateFromString("{\"score\":[1,2]}");
		// The arguments cover a string with quotes, non-ASCII text and a newline, a negative int,
		// a float, a Vector3, a bool, bytes including 0 and 255, a texture and JSON.
		SWNetwork.RPC(RPCMode.All, "Player", "Probe", "Take", "Tom \"T\" ü\n", -42, 0.1f, new Vector3(1.5f, -2, 3), true, new byte[] { 0, 255, 7 }, tex, json);
		var g = player.args;
		Assert.Equal(new object[] { "Tom \"T\" ü\n", -42, 0.1f, new Vector3(1.5f, -2, 3), true, new byte[] { 0, 255, 7 } }, g.Take(6));
		// The texture and JSON arrive as new objects, so they are compared by pixels and by
		// encoding rather than by identity.
		Assert.Equal(tex.GetPixels32(), ((Texture2D)g[6]).GetPixels32());
		Assert.Equal(json.JsonEncode(), ((JsonData)g[7]).JsonEncode());
	}

	[Theory]
	[InlineData("Said", false)]
	[InlineData("SaidBy", true)]
	public void CallRPCAddsTheSenderWhenTheMethodTakesOneMore(string method, bool withSender)
	{
		SWNetwork.HostServer("Karaoke", "Room", "", 4, 25000);
		var player = new GameObject("Player").AddComponent<Probe>();
		SWNetwork.RPC(RPCMode.Server, "Player", "Probe", method, "hi");
		// SaidBy receives Network.player as an extra last argument after "hi"; Said receives only
		// "hi".
		Assert.Equal(withSender ? new object[] { "hi", Network.player } : new object[] { "hi" }, player.args);
	}

	[Fact]
	public void CallRPCRunsOnlyAMethodMarkedRPC()
	{
		SWNetwork.HostServer("Karaoke", "Room", "", 4, 25000);
		var player = new GameObject("Player").AddComponent<Probe>();
		SWNetwork.RPC(RPCMode.All, "Player", "Probe", "Done");
		// Calling Done through RPC leaves the probe's record empty.
		Assert.Empty(player.got);
	}
}
