// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption): headless, nothing is drawn. Each OnGUI pass records the
// controls drawn ("Button: Ok", "Label: text", "TextField: text", "TextArea: text", "Toggle: label", "Window: title",
// "Texture: name"), readable as EngineHost.GUIControls; clicks and typing queued by EngineHost.ClickGUI/TypeGUI act in the next pass:
//  - a Button with that label returns true (once); a Toggle with that label returns the flipped value;
//  - a TextField/TextArea whose current text is the label, or that comes right after a Label control with that text, returns the
//    typed text (replacing its text); a Toggle with an empty label is matched the same way by the Label before it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		public delegate void WindowFunction(int id);

		internal static List<string> controls = new List<string>();
		internal static List<string> lastControls = new List<string>();
		static List<string> queuedClicks = new List<string>(), activeClicks = new List<string>();
		static List<KeyValuePair<string, string>> queuedTypes = new List<KeyValuePair<string, string>>(),
			activeTypes = new List<KeyValuePair<string, string>>();
		static string prevLabel; // text of the control just drawn, if it was a Label

		internal static void QueueClick(string label)
		{
			queuedClicks.Add(label ?? string.Empty);
		}

		internal static void QueueType(string label, string text)
		{
			queuedTypes.Add(new KeyValuePair<string, string>(label ?? string.Empty, text ?? string.Empty));
		}

		internal static void BeginPass()
		{
			controls = new List<string>();
			activeClicks = queuedClicks;
			queuedClicks = new List<string>();
			activeTypes = queuedTypes;
			queuedTypes = new List<KeyValuePair<string, string>>();
			prevLabel = null;
		}

		internal static void EndPass()
		{
			lastControls = controls;
			activeClicks.Clear();
			activeTypes.Clear();
		}

		internal static void ResetState()
		{
			controls = new List<string>();
			lastControls = new List<string>();
			queuedClicks.Clear();
			activeClicks.Clear();
			queuedTypes.Clear();
			activeTypes.Clear();
			prevLabel = null;
		}

		static void Record(string kind, string text)
		{
			controls.Add(kind + ": " + text);
			prevLabel = kind == "Label" ? text : null;
		}

		internal static void DoLabel(string text)
		{
			Record("Label", text);
		}

		internal static bool DoButton(string text)
		{
			bool clicked = activeClicks.Remove(text ?? string.Empty);
			Record("Button", text);
			return clicked;
		}

		internal static bool DoToggle(bool value, string text)
		{
			bool clicked = activeClicks.Remove(text ?? string.Empty) ||
				(string.IsNullOrEmpty(text) && prevLabel != null && activeClicks.Remove(prevLabel));
			if (clicked) value = !value;
			Record("Toggle", text);
			return value;
		}

		internal static string DoTextField(string kind, string text)
		{
			for (int i = 0; i < activeTypes.Count; i++)
			{
				string label = activeTypes[i].Key;
				if (label == (text ?? string.Empty) || (prevLabel != null && label == prevLabel))
				{
					text = activeTypes[i].Value;
					activeTypes.RemoveAt(i);
					break;
				}
			}
			Record(kind, text);
			return text;
		}

		internal static void DoWindow(int id, WindowFunction func, string title)
		{
			Record("Window", title);
			if (func != null) func(id);
		}

		public static bool Button(Rect position, string text)
		{
			return DoButton(text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			DoLabel(text);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Record("Texture", (object)image == null ? string.Empty : image.name);
		}
	}

	// A layout option (size hint): nothing is laid out headless.
	public sealed class GUILayoutOption
	{
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

		public static void FlexibleSpace() {}
		public static void BeginHorizontal(params GUILayoutOption[] options) {}
		public static void EndHorizontal() {}
		public static void BeginVertical(params GUILayoutOption[] options) {}
		public static void EndVertical() {}
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() {}

		public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoToggle(value, text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.DoTextField("TextField", text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.DoTextField("TextArea", text); }

		// Records the window and runs its contents at once.
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUI.DoWindow(id, func, text);
			return screenRect;
		}
	}
}
