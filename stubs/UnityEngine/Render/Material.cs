// Stand-in for UnityEngine.Material and Shader: a shader reference and named properties (floats, vectors,
// colours, textures with scale) stored and readable; Shader.Find gives one instance per name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader _shader;
		Dictionary<string, object> props = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } };

		public Material(Shader shader) { _shader = shader; }

		public Shader shader { get { return _shader; } set { _shader = value; } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { return props.TryGetValue(name, out var v) && v is float f ? f : 0f; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public Vector4 GetVector(string name)
		{
			props.TryGetValue(name, out var v);
			if (v is Color c) return new Vector4(c.r, c.g, c.b, c.a);
			return v is Vector4 x ? x : Vector4.zero;
		}
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name)
		{
			props.TryGetValue(name, out var v);
			if (v is Vector4 x) return new Color(x.x, x.y, x.z, x.w);
			return v is Color c ? c : new Color(0, 0, 0, 0);
		}
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out var v) ? v as Texture : null; }
		public void SetTextureScale(string name, Vector2 value) { props[name + "#scale"] = value; }
		public Vector2 GetTextureScale(string name) { return props.TryGetValue(name + "#scale", out var v) ? (Vector2)v : Vector2.one; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> all = new Dictionary<string, Shader>();
		Shader() { }
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (all)
			{
				// Any name gets a shader here, even one that does not exist; Unity's Shader.Find
				// returns null when no shader has that name.
				if (!all.TryGetValue(name, out var s)) all[name] = s = new Shader { name = name };
				return s;
			}
		}
	}
}
