// Stand-in for UnityEngine.Texture / Texture2D and their enums: sizes and pixels held in memory; a blank texture is opaque white.
namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		internal int _width, _height;

		public virtual int width { get { return _width; } }
		public virtual int height { get { return _height; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels; // null: blank (every pixel opaque white)

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {}

		internal Texture2D(int width, int height)
		{
			Reset(width, height);
		}

		internal void Reset(int width, int height)
		{
			_width = width < 0 ? 0 : width;
			_height = height < 0 ? 0 : height;
			_pixels = null;
		}

		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x %= _width; if (x < 0) x += _width;
				y %= _height; if (y < 0) y += _height;
			}
			else
			{
				x = x < 0 ? 0 : x >= _width ? _width - 1 : x;
				y = y < 0 ? 0 : y >= _height ? _height - 1 : y;
			}
			return y * _width + x;
		}

		public Color GetPixel(int x, int y)
		{
			if (_width == 0 || _height == 0) return Color.white;
			return _pixels == null ? Color.white : _pixels[Index(x, y)];
		}

		// The block's pixels row by row from the bottom-left, coordinates wrapped or clamped as by wrapMode.
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (blockWidth < 0) blockWidth = 0;
			if (blockHeight < 0) blockHeight = 0;
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != _width * _height)
			{
				Debug.LogError("SetPixels called with invalid number of pixels in the array");
				return;
			}
			_pixels = (Color[])colors.Clone();
		}

		// Uploads to the GPU in Unity; nothing to do headless.
		public void Apply() {}
	}
}
