// Stand-in for UnityEngine.TextMesh, TextAnchor and TextAlignment: the text settings as stored state (a new
// TextMesh brings a MeshRenderer and starts with the default font), and the text's box for Renderer.bounds.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left = 0, Center, Right }

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		static readonly Regex Tags = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>");
		string _text = "";
		public Font font = Font.Default;
		public int fontSize;
		public FontStyle fontStyle;
		public float characterSize = 1f;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Color color = Color.white;
		public float lineSpacing = 1f;

		public string text { get { return _text; } set { _text = value ?? ""; } }

		// The text's local box: each line as wide as its glyph advances (a tab is four spaces), each line
		// fontSize x lineSpacing high, pixels times characterSize / 10, placed by the anchor. Rich-text tags take no room.
		internal Bounds LocalBounds()
		{
			var f = font ?? Font.Default;
			string s = Tags.Replace(_text, "");
			if (s.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			var lines = s.Split('\n');
			float width = 0;
			foreach (var line in lines)
			{
				float w = 0;
				foreach (char c in line) w += c == '\t' ? 4 * f.Advance(' ', fontSize) : f.Advance(c, fontSize);
				width = Math.Max(width, w);
			}
			float unit = characterSize * 0.1f;
			width *= unit;
			float height = lines.Length * f.LineSize(fontSize) * lineSpacing * unit;
			int col = (int)anchor % 3, row = (int)anchor / 3;
			float x = col == 0 ? width / 2 : col == 1 ? 0 : -width / 2;
			float y = row == 0 ? -height / 2 : row == 1 ? 0 : height / 2;
			return new Bounds(new Vector3(x, y, 0), new Vector3(width, height, 0));
		}
	}
}
