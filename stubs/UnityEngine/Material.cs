// Stand-in for UnityEngine.Material and Shader: a material holds its shader, colours, textures and texture offsets/scales by property name.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		Shader(string shaderName)
		{
			name = shaderName;
		}

		// Any shader name is known headless: the same Shader object per name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!shaders.TryGetValue(name, out s) || s == null) shaders[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
		internal Renderer instanceOwner; // the renderer whose Renderer.material made this copy

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		// The copy Renderer.material makes ("<name> (Instance)").
		internal Material(Material source)
		{
			// Unity offers this copy as a public Material(Material) constructor; here it is
			// internal, so game code cannot call it.
			shader = source.shader;
			name = source.name + " (Instance)";
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
			_scales = new Dictionary<string, Vector2>(source._scales);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color)
		{
			_colors[propertyName] = color;
		}

		/// <summary>
		/// Private here, so game code reads colours only through color; Unity's GetColor is public.
		/// </summary>
		Color GetColor(string propertyName)
		{
			Color c;
			return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return _textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			_offsets[propertyName] = offset;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			_scales[propertyName] = scale;
		}

		/// <summary>
		/// Private here, unlike Unity's public GetTextureScale; game code reads the scale through
		/// mainTextureScale.
		/// </summary>
		Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
	}
}
