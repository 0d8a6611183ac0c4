// Stand-in for UnityEngine.Texture, Texture2D, Sprite and the texture enums: pixels kept as Color32 rows
// (row 0 at the bottom, as in Unity), real PNG through EncodeToPNG/LoadImage; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int w, h;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public sealed class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored, so pixels are always held as Color32 with
		/// no mip levels. Unity stores the texture in the given format and builds mip levels when
		/// mipmap is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Reset(width, height);
		}

		void Reset(int width, int height)
		{
			if (width < 0 || height < 0) throw new ArgumentException("Texture has out of range width / height");
			w = width; h = height;
			pixels = new Color32[width * height];
		}

		int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return Math.Clamp(v, 0, size - 1);
			v %= size;
			return v < 0 ? v + size : v;
		}
		int Index(int x, int y) { return Wrap(y, h) * w + Wrap(x, w); }

		public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[Index(x, y)] = color; }
		public Color GetPixel(int x, int y) { return pixels.Length > 0 ? pixels[Index(x, y)] : new Color32(); }
		public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			Check(x, y, blockWidth, blockHeight);
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
		}
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length < pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
			Array.Copy(colors, pixels, pixels.Length);
		}
		void Check(int x, int y, int bw, int bh)
		{
			if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h) throw new ArgumentException("Texture rectangle is out of bounds");
		}

		/// <summary>
		/// Does nothing here, whereas Unity's Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		// There is no screen: the read area is filled with clear pixels, as an empty frame.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					if (destX + i >= 0 && destX + i < w && destY + j >= 0 && destY + j < h) pixels[(destY + j) * w + destX + i] = new Color32();
		}

		public byte[] EncodeToPNG() { return Png.Encode(pixels, w, h); }

		// Decodes a PNG into this texture (resized to the image). Data that isn't a PNG gives Unity's 8x8
		// error image (red here) and false.
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		/// <summary>
		/// markNonReadable is ignored, so the pixels stay readable. In Unity, true frees the CPU
		/// copy after loading.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int width, height;
			var decoded = Png.Decode(data, out width, out height);
			if (decoded == null)
			{
				Reset(8, 8);
				for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 0, 0, 255);
				return false;
			}
			Reset(width, height);
			pixels = decoded;
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
		}
	}
}
