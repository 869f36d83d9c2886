// Stand-in for UnityEngine.GUIStyle, GUIStyleState, GUISkin, Font and the text enums: plain holders of the values the game sets.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
			normal = new GUIStyleState();
		}

		public GUIStyleState normal { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
	}

	public sealed class GUISkin : Object
	{
		internal GUISkin()
		{
			button = new GUIStyle();
		}

		public GUIStyle button { get; set; }
	}

	// A font asset; its material (the glyph atlas in Unity) is a blank material named after the font.
	public sealed class Font : Object
	{
		Material _material;

		internal Font() {}

		public Material material
		{
			get
			{
				if ((object)_material == null) _material = new Material(Shader.Find("GUI/Text Shader")) { name = name };
				return _material;
			}
			set { _material = value; }
		}
	}
}
