/*
 * Loads a PNG file into a texture (null when there is no file) and writes a colour as the
 * "rrggbbaa" hex that rich text's color tag takes.
 */
using System;
using System.IO;
using UnityEngine;

public class TextureUtility {
	public static Texture2D LoadTexture(string path) {
		if (!File.Exists(path)) {
			return null;
		}
		Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		tex.LoadImage(File.ReadAllBytes(path));
		return tex;
	}

	public static string EncodeColor(Color color) {
		return string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
	}

	static int ToByte(float value) {
		return (int)Math.Round(Math.Min(1f, Math.Max(0f, value)) * 255f);
	}
}
