// Stand-in for the app's billing server (POSTs to …/karaoke/action.php, any host name, as the http_proxy setting sends them):
// a small HTTP/1.1 server on 127.0.0.1 answering by the form's Action with JSON {"ErrorCode": n, "Result": …}.
// Every song is unpaid; only a test's subclass may override IsPaid.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace Billing
{
	public class BillingServer
	{
		TcpListener listener;

		public void Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			_ = AcceptLoop(listener);
		}

		public void Stop()
		{
			listener?.Stop();
		}

		protected virtual bool IsPaid(string songId, string deviceUuid) => false;

		async Task AcceptLoop(TcpListener l)
		{
			while (true)
			{
				TcpClient client;
				try { client = await l.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(client));
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				var stream = new BufferedStream(client.GetStream());
				var head = new StringBuilder();
				while (head.Length < 4 || head.ToString(head.Length - 4, 4) != "\r\n\r\n")
				{
					int b = stream.ReadByte();
					if (b < 0) return;
					head.Append((char)b);
				}
				var lines = head.ToString().Split("\r\n");
				var request = lines[0].Split(' ');
				var lengthLine = lines.FirstOrDefault(line => line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
				var body = new byte[lengthLine == null ? 0 : int.Parse(lengthLine.Substring(15).Trim())];
				for (int read = 0, n; read < body.Length; read += n)
					if ((n = stream.Read(body, read, body.Length - read)) == 0) return;

				bool found = request[0] == "POST" && request[1].Split('?')[0].EndsWith("/karaoke/action.php");
				var reply = Encoding.UTF8.GetBytes(found ? Answer(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body))) : "");
				stream.Write(Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
					+ "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n"));
				stream.Write(reply);
				stream.Flush();
			}
		}

		string Answer(NameValueCollection form)
		{
			switch (form["Action"])
			{
				case "GetSinglePurchaseSongInfo":
					return IsPaid(form["SongId"], form["DeviceUUID"]) ? Reply(0, form["SongId"]) : Reply(1, "unpaid");
				case "GetAlipayQrcode":
					return Reply(0, PayUrl("alipay", form));
				case "GetWechatQrcode":
					return Reply(0, PayUrl("wechat", form));
				default:
					return Reply(2, "unknown action");
			}
		}

		static string PayUrl(string method, NameValueCollection form)
		{
			return "http://127.0.0.1/pay/" + method + "?" + string.Join("&",
				new[] { "SongId", "Subject", "TotalAmount", "DeviceUUID" }.Select(name => name + "=" + Uri.EscapeDataString(form[name] ?? "")));
		}

		static string Reply(int errorCode, string result) => JsonSerializer.Serialize(new { ErrorCode = errorCode, Result = result });
	}
}
