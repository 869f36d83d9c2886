// Stand-in for Unity 4's Input and KeyCode: state set by the host (EngineHost.Set*/TypeText) for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
		internal static bool[] buttons = new bool[3], prevButtons = new bool[3];
		internal static Vector3 mouse;
		internal static string text = "";
		internal static bool resetThisFrame;

		// Pending state set by the host, applied at the start of the next frame.
		internal static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		internal static bool[] nextButtons = new bool[3];
		internal static Vector3 nextMouse;
		internal static System.Text.StringBuilder nextText = new System.Text.StringBuilder();

		internal static void Apply()
		{
			prevKeys = keys;
			keys = new HashSet<KeyCode>(nextKeys);
			prevButtons = buttons;
			buttons = (bool[])nextButtons.Clone();
			mouse = nextMouse;
			text = nextText.ToString();
			nextText.Clear();
			resetThisFrame = false;
		}

		internal static void Clear()
		{
			keys = new HashSet<KeyCode>(); prevKeys = new HashSet<KeyCode>(); nextKeys = new HashSet<KeyCode>();
			buttons = new bool[3]; prevButtons = new bool[3]; nextButtons = new bool[3];
			mouse = nextMouse = Vector3.zero;
			text = "";
			nextText.Clear();
			resetThisFrame = false;
		}

		public static Vector3 mousePosition { get { return mouse; } }

		public static bool GetMouseButton(int button)
		{
			return !resetThisFrame && button >= 0 && button < 3 && buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return !resetThisFrame && button >= 0 && button < 3 && buttons[button] && !prevButtons[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !resetThisFrame && button >= 0 && button < 3 && !buttons[button] && prevButtons[button];
		}

		public static bool GetKey(KeyCode key) { return !resetThisFrame && keys.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return !resetThisFrame && keys.Contains(key) && !prevKeys.Contains(key); }

		// The text typed this frame ("\b" for backspace).
		public static string inputString { get { return resetThisFrame ? "" : text; } }

		// True in the frame a key or mouse button went down (or text was typed).
		public static bool anyKeyDown
		{
			get
			{
				if (resetThisFrame) return false;
				if (text.Length > 0) return true;
				foreach (KeyCode k in keys) if (!prevKeys.Contains(k)) return true;
				for (int i = 0; i < 3; i++) if (buttons[i] && !prevButtons[i]) return true;
				return false;
			}
		}

		// All input reads as released for the rest of this frame.
		public static void ResetInputAxes()
		{
			resetThisFrame = true;
		}
	}

	// Unity's key codes (values as in Unity).
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}
}
