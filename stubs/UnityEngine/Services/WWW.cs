// Stand-ins for UnityEngine.WWW (file:// and http(s) read for real in the background: HttpClient, so
// http_proxy applies; results land on the frame loop; Dispose lets go of the data), WWWForm (form-urlencoded) and AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly string _url;
		byte[] data = new byte[0];
		string _error;
		volatile bool done;
		AssetBundle bundle;
		bool bundleTried;

		public WWW(string url)
		{
			_url = url;
			Task.Run(Fetch);
		}

		async Task Fetch()
		{
			byte[] result = null; string err = null;
			try
			{
				if (_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					var path = Uri.UnescapeDataString(_url.Substring(7));
					if (File.Exists(path)) result = File.ReadAllBytes(path);
					else err = "Couldn't open file " + path;
				}
				else
				{
					using (var r = await client.GetAsync(_url))
					{
						result = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
			}
			catch (Exception e) { err = e.Message; }
			EngineLoop.Post(() =>
			{
				data = result ?? new byte[0];
				_error = err;
				done = true;
			});
		}

		/// <summary>
		/// Only the data held so far is dropped. A fetch still running goes on and posts its result
		/// afterwards, whereas Unity's Dispose aborts a download in progress.
		/// </summary>
		public void Dispose() { data = new byte[0]; bundle = null; }

		public bool isDone { get { return done; } }
		public string error { get { return _error; } }

		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				if (done && !tex.LoadImage(data)) Debug.LogError("WWW: the data from " + _url + " is not an image");
				return tex;
			}
		}

		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (!done || _error != null) return null;
			var path = _url.Split('?')[0];
			return AudioClip.FromFile(Path.GetFileNameWithoutExtension(path), data);
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!done || bundleTried) return bundle;
				bundleTried = true;
				bundle = AssetBundle.FromBytes(Path.GetFileName(_url), _error == null ? data : new byte[0], _url);
				return bundle;
			}
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)))); }
		}
	}

	// A bundle is recognised by the Unity bundle signature only; the stand-in reads none of its contents.
	public class AssetBundle : Object
	{
		internal static AssetBundle FromBytes(string name, byte[] d, string source)
		{
			var head = Encoding.ASCII.GetString(d, 0, Math.Min(8, d.Length));
			if (head.StartsWith("UnityFS") || head.StartsWith("UnityRaw") || head.StartsWith("UnityWeb")) return new AssetBundle { name = name };
			Debug.LogError("The AssetBundle '" + source + "' can't be loaded because it is not a valid AssetBundle.");
			return null;
		}
	}
}
