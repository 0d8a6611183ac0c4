// Stand-in for the PNG codec behind Unity's Texture2D.EncodeToPNG/LoadImage: writes and reads
// non-interlaced 8-bit RGBA images (all five row filters).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class Png
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint[] CrcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			var t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}
		static uint Crc(byte[] data, int offset, int count)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++) c = CrcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}
		static uint BE(byte[] d, int i) { return (uint)(d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]); }
		static void PutBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var buf = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, buf, 0);
			Array.Copy(data, 0, buf, 4, data.Length);
			PutBE(s, (uint)data.Length);
			s.Write(buf, 0, buf.Length);
			PutBE(s, Crc(buf, 0, buf.Length));
		}

		// Pixels are bottom row first (Unity's order); PNG rows are top first.
		public static byte[] Encode(Color32[] pixels, int w, int h)
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++) { var p = pixels[y * w + x]; raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var ihdr = new MemoryStream();
			PutBE(ihdr, (uint)w); PutBE(ihdr, (uint)h);
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			var png = new MemoryStream();
			png.Write(Signature, 0, 8);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Returns the pixels bottom row first, or null when the data isn't a PNG this reads.
		public static Color32[] Decode(byte[] d, out int w, out int h)
		{
			w = h = 0;
			try { return DecodeOrThrow(d, out w, out h); }
			catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is InvalidDataException || e is OverflowException) { return null; }
		}

		static Color32[] DecodeOrThrow(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 8) return null;
			for (int i = 0; i < 8; i++) if (d[i] != Signature[i]) return null;
			int depth = 0, colorType = 0, interlace = 0;
			var idat = new MemoryStream();
			for (int pos = 8; pos + 8 <= d.Length;)
			{
				int len = checked((int)BE(d, pos));
				string type = Encoding.ASCII.GetString(d, pos + 4, 4);
				int data = pos + 8;
				if (data + len > d.Length) return null;
				if (type == "IHDR") { w = (int)BE(d, data); h = (int)BE(d, data + 4); depth = d[data + 8]; colorType = d[data + 9]; interlace = d[data + 12]; }
				else if (type == "IDAT") idat.Write(d, data, len);
				else if (type == "IEND") break;
				pos = data + len + 4;
			}
			// Only non-interlaced 8-bit RGBA images decode here; anything else gives null. Unity's
			// LoadImage also reads the other PNG colour types and bit depths, and JPG.
			if (w <= 0 || h <= 0 || colorType != 6 || interlace != 0 || depth != 8) return null;
			int bpp = 4, stride = w * bpp;
			var raw = new byte[(stride + 1) * h];
			idat.Position = 0;
			using (var zs = new ZLibStream(idat, CompressionMode.Decompress))
				for (int n = 0, r; n < raw.Length; n += r) if ((r = zs.Read(raw, n, raw.Length - n)) == 0) return null;

			var pixels = new Color32[w * h];
			var prev = new byte[stride];
			var row = new byte[stride];
			for (int y = 0; y < h; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, row, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= bpp ? row[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					switch (filter)
					{
						case 0: break;
						case 1: row[i] += (byte)a; break;
						case 2: row[i] += (byte)b; break;
						case 3: row[i] += (byte)((a + b) / 2); break;
						case 4: row[i] += (byte)Paeth(a, b, c); break;
						default: return null;
					}
				}
				for (int x = 0; x < w; x++)
					pixels[(h - 1 - y) * w + x] = new Color32(row[x * 4], row[x * 4 + 1], row[x * 4 + 2], row[x * 4 + 3]);
				var t = prev; prev = row; row = t;
			}
			return pixels;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}
