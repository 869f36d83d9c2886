// Stand-in for the host's part of Unity's player: it opens the game's first scene as Unity loads it, runs the
// frames, plays a player's input read a line at a time from standard input, and after each line prints what the
// player would see (View.cs). With the argument --editor it is the Unity editor's play mode instead (Application.isEditor);
// -projectPath <dir> gives the project folder (holding Load/ and Resources/), as the editor's own argument does.
// Commands (README, "Start"):
//   click <path> | click <x> <y>     drag <x1> <y1> <x2> <y2>     key <KeyCode>[+<KeyCode>...]     type <text> (\n Enter, \b Backspace)
//   gui <label> | gui <label> = <text>   wait <seconds>               quit              # comment
using System;
using System.Globalization;
using ObteRia;
using UnityEngine;

public static class Program
{
	const float Settle = 0.5f;   // game time run after each input line
	const float Boot = 3f;       // game time run after the scene is opened

	static int Main(string[] args)
	{
		EngineHost.IsEditor = Array.IndexOf(args, "--editor") >= 0;
		int project = Array.IndexOf(args, "-projectPath");   // the editor's project folder (Load/, Resources/)
		if (project >= 0 && project + 1 < args.Length) EngineHost.ProjectRoot = args[project + 1];
		View.Listen();
		OpenFirstScene();
		EngineHost.Run(Boot);
		View.Print("start");
		if (EngineHost.QuitRequested) return 0;

		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string error;
			bool go = Do(line, out error);
			if (error != null) Console.WriteLine("> " + line + "\n  error: " + error);
			if (!go) break;
			if (error == null) View.Print(line);
			if (EngineHost.QuitRequested) break;
		}
		return 0;
	}

	// The first scene: the main object with the camera under it and the game's start component on it.
	public static void OpenFirstScene()
	{
		EngineHost.Reset();
		Screen.SetResolution(1024, 768, true);
		// The game's sprite-text prefab (Resources "Texts/CreateText") as the editor imports it: with its font material
		// and no text (the texts a config creates stay blank until set), which a placeholder prefab file can't hold.
		GameObject text = new GameObject("CreateText");
		text.AddComponent<MeshFilter>();
		text.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "FontMaterial1" };
		text.AddComponent<SpriteTextMesh>().text = string.Empty;
		EngineHost.AddAsset("Texts/CreateText", text);

		GameObject main = new GameObject("Main Object");
		GameObject camera = new GameObject("Camera");
		camera.transform.parent = main.transform;
		camera.transform.position = new Vector3(512f, 384f, 0f);
		Camera cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 384f;
		cam.nearClipPlane = 0.3f;
		cam.farClipPlane = 1000f;
		GameObject testCube = new GameObject("TestCube");
		testCube.transform.parent = main.transform;
		testCube.active = false;
		main.AddComponent<GameStart>();
	}

	static bool Do(string line, out string error)
	{
		error = null;
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp);
		string arg = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		string[] a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		Vector3 p, q;
		switch (cmd)
		{
			case "quit":
				return false;
			case "wait":
				float s;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) { error = "wait <seconds>"; return true; }
				EngineHost.Run(s);
				return true;
			case "click":
				if (!Point(a, 0, out p) && !View.PointOf(arg, out p)) { error = "no object or point '" + arg + "' on screen"; return true; }
				Mouse(p); Button(true); Button(false);
				break;
			case "drag":
				if (a.Length != 4 || !Point(a, 0, out p) || !Point(a, 2, out q)) { error = "drag <x1> <y1> <x2> <y2>"; return true; }
				Mouse(p); Button(true);
				for (int i = 1; i <= 10; i++) Mouse(Vector3.Lerp(p, q, i / 10f));
				Button(false);
				break;
			case "key":   // keys joined by '+' are pressed in that order and held together (key LeftAlt+Return)
				string[] names = arg.Split('+');
				KeyCode[] keys = new KeyCode[names.Length];
				for (int i = 0; i < names.Length; i++)
					if (!Enum.TryParse(names[i].Trim(), true, out keys[i])) { error = "no key '" + names[i] + "'"; return true; }
				foreach (KeyCode k in keys) { EngineHost.SetKey(k, true); EngineHost.Step(1); }
				EngineHost.Step(1);
				foreach (KeyCode k in keys) EngineHost.SetKey(k, false);
				EngineHost.Step(1);
				break;
			case "type":
				EngineHost.TypeText(arg.Replace("\\n", "\n").Replace("\\b", "\b")); EngineHost.Step(1);
				break;
			case "gui":
				int eq = arg.IndexOf(" = ");   // gui <label> = <text>: typed into the text field of that label
				if (eq >= 0) EngineHost.TypeGUI(arg.Substring(0, eq), arg.Substring(eq + 3)); else EngineHost.ClickGUI(arg);
				EngineHost.Step(2);
				break;
			default:
				error = "unknown command '" + cmd + "'";
				return true;
		}
		EngineHost.Run(Settle);
		return true;
	}

	static bool Point(string[] a, int i, out Vector3 p)
	{
		float x, y;
		p = Vector3.zero;
		if (a.Length < i + 2
			|| !float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			|| !float.TryParse(a[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return false;
		p = new Vector3(x, y, 0f);
		return true;
	}

	static void Mouse(Vector3 p) { EngineHost.SetMousePosition(p); EngineHost.Step(1); }
	static void Button(bool down) { EngineHost.SetMouseButton(0, down); EngineHost.Step(2); }
}
