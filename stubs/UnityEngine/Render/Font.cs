// Stand-in for UnityEngine.Font, CharacterInfo and FontStyle: a dynamic font with simple monospace metrics
// (advance 0.6 x size, ascent 0.8, descent 0.2, in pixels at the requested size) and a stand-in glyph atlas.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public struct CharacterInfo
	{
		public int advance, minX, maxX, minY, maxY;
		public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight;
	}

	public sealed class Font : Object
	{
		const int Cells = 16;
		static Font _default;
		// The built-in Arial that Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") returns.
		internal static Font Default { get { return _default ?? (_default = new Font("Arial")); } }

		readonly Dictionary<(char, int, FontStyle), int> atlas = new Dictionary<(char, int, FontStyle), int>();
		public Material material;
		public int fontSize = 13;

		public static event Action<Font> textureRebuilt;

		public Font(string name)
		{
			this.name = name;
			material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material", mainTexture = new Texture2D(256, 256) { name = "Font Texture" } };
		}

		int Size(int size) { return size > 0 ? size : fontSize; }

		// Puts the glyphs in the atlas; when some were new the atlas is rebuilt and textureRebuilt is raised, as in Unity.
		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			bool added = false;
			foreach (char c in characters ?? "")
			{
				var key = (c, Size(size), style);
				if (!atlas.ContainsKey(key)) { atlas[key] = atlas.Count; added = true; }
			}
			if (added) textureRebuilt?.Invoke(this);
		}

		// Like Unity, only glyphs already requested into the atlas are found.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			int cell;
			if (!atlas.TryGetValue((ch, Size(size), style), out cell)) { info = default(CharacterInfo); return false; }
			info = Metrics(ch, Size(size));
			cell %= Cells * Cells;
			float x0 = (cell % Cells) / (float)Cells, y1 = 1f - (cell / Cells) / (float)Cells, d = 1f / Cells;
			info.uvBottomLeft = new Vector2(x0, y1 - d);
			info.uvBottomRight = new Vector2(x0 + d, y1 - d);
			info.uvTopLeft = new Vector2(x0, y1);
			info.uvTopRight = new Vector2(x0 + d, y1);
			return true;
		}

		// The monospace metrics in pixels at a size; white space has an empty glyph but the same advance.
		internal static CharacterInfo Metrics(char ch, int size)
		{
			var info = new CharacterInfo { advance = (int)Math.Round(0.6 * size) };
			if (!char.IsWhiteSpace(ch))
			{
				info.maxX = info.advance;
				info.maxY = (int)Math.Round(0.8 * size);
				info.minY = -(int)Math.Round(0.2 * size);
			}
			return info;
		}
		internal int Advance(char ch, int size) { return Metrics(ch, Size(size)).advance; }
		internal int LineSize(int size) { return Size(size); }
	}
}
