using System.Collections;
using System.Collections.Generic;
using System.IO;
using ObteRia;
using UnityEngine;
using Xunit;

// Input: InputMgr and MouseListener, the cheat keys, DelayInput, the mouse and keyboard controls, the game editor
// (GameEditor, in the editor only: the player's --editor), and windows whose bundle or config is missing. The menu tests add
// tests/data/input/MainMenu*.xml to the main menu's config as the profile's saved config; the editor and location tests run
// on a project folder of their own (-projectPath: links to Load/ and Resources/, with their own Controls, Bundles and texts),
// as the editor writes window configs and texts into the project.
public class InputTests : System.IDisposable
{
	/// <summary>
	/// Random names keep runs from sharing folders. The project folder is made only by the tests
	/// that call NewProject, hence the Exists check in Dispose.
	/// </summary>
	readonly string user = Path.Combine(Path.GetTempPath(), "ObteRiaInput" + Path.GetRandomFileName());
	readonly string project = Path.Combine(Path.GetTempPath(), "ObteRiaInputProject" + Path.GetRandomFileName());

	public InputTests()
	{
		Directory.CreateDirectory(user);
	}

	public void Dispose()
	{
		Directory.Delete(user, true);
		if (Directory.Exists(project)) Directory.Delete(project, true);
	}

	static string Root()
	{
		string root = System.AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "tests", "data", "input", "MainMenuMouse.xml"))) root = Path.GetDirectoryName(root);
		return root;
	}

	// A profile whose saved main menu config is the original with tests/data/input/<file> added; then the run.
	Dictionary<string, string> RunMenu(string file, params string[] lines)
	{
		return RunMenuWith(string.Empty, file, lines);
	}

	Dictionary<string, string> RunMenuWith(string args, string file, params string[] lines)
	{
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Nowhere");
		PlayerRun.SaveConfig(user, "MainMenu", "input/" + file);
		return PlayerRun.RunWith(args, user, lines);
	}

	// The project folder: Resources and Load's files linked, Load/Controls and Load/Bundles of links, the texts copied;
	// then the given files of tests/data/input put into it (Load/... paths).
	void NewProject(params string[] files)
	{
		string root = Root();
		Directory.CreateDirectory(Path.Combine(project, "Load", "Language"));
		Directory.CreateSymbolicLink(Path.Combine(project, "Resources"), Path.Combine(root, "Resources"));
		foreach (string entry in Directory.GetFileSystemEntries(Path.Combine(root, "Load")))
		{
			string name = Path.GetFileName(entry), to = Path.Combine(project, "Load", name);
			// Controls and Bundles are real folders of links to single files, so NewProject can
			// replace one file there without touching the rest.
			if (name == "Controls" || name == "Bundles")
			{
				Directory.CreateDirectory(to);
				foreach (string f in Directory.GetFiles(entry)) File.CreateSymbolicLink(Path.Combine(to, Path.GetFileName(f)), f);
			}
			else if (name == "Language")
			{
				foreach (string lang in Directory.GetDirectories(entry))
				{
					string langTo = Path.Combine(to, Path.GetFileName(lang));
					Directory.CreateDirectory(langTo);
					foreach (string f in Directory.GetFiles(lang)) File.Copy(f, Path.Combine(langTo, Path.GetFileName(f)));
				}
			}
			else if (Directory.Exists(entry)) Directory.CreateSymbolicLink(to, entry);
			else File.CreateSymbolicLink(to, entry);
		}
		foreach (string f in files)
		{
			string to = Path.Combine(project, f);
			// File.Copy fails on an existing target. Deleting a link removes only the link, not
			// the linked source.
			if (File.Exists(to)) File.Delete(to);
			// Only the file name is used: the sources lie flat in tests/data/input, whatever
			// Load/... path they go to.
			File.Copy(Path.Combine(root, "tests", "data", "input", Path.GetFileName(f)), to);
		}
	}

	Dictionary<string, string> RunProject(bool editor, params string[] lines)
	{
		// The path is quoted in case the temp folder has a space.
		return PlayerRun.RunWith((editor ? "--editor " : "") + "-projectPath \"" + project + "\"", user, lines);
	}

	static string Sent(string control, string action, string text)
	{
		// The trailing comma ends PRMS, so a text can't match the start of a longer one.
		return "SENDER: " + control + ", ACTION: " + action + ", EXECUTOR: MainMenu, MSG: Log, PRMS: " + text + ",";
	}

	[Fact]
	public void MouseEventsReachTheNearestListenerThatPassesTheAlphaTest()
	{
		// InFront (alpha click, nothing opaque) lies over InBack; OtherFront (no alpha click) over Other
		var run = RunMenu("MainMenuMouse.xml", "click 150 650", "click 350 650", "quit");
		Assert.Contains(Sent("InBack", "MouseEnter", "back enter"), run["click 150 650"]);
		Assert.Contains(Sent("InBack", "MouseDown", "back down"), run["click 150 650"]);
		Assert.Contains(Sent("InBack", "MouseUp", "back up"), run["click 150 650"]);
		Assert.DoesNotContain("front down", run["click 150 650"]);
		Assert.Contains(Sent("InBack", "MouseExit", "back exit"), run["click 350 650"]);
		Assert.Contains(Sent("OtherFront", "MouseDown", "other front down"), run["click 350 650"]);
		Assert.DoesNotContain("other down", run["click 350 650"]);
	}

	[Fact]
	public void InputStoppedByAnActionLetsNoClickOrEscapeThroughUntilStartedAgain()
	{
		// Each line is also the key of its output, so repeated commands are made distinct by case
		// (Escape, escape, ESCAPE) or by a pixel (350, 351).
		var run = RunMenu("MainMenuStop.xml", "key Escape", "click MainMenu/Stopper", "click 350 650", "key escape", "wait 2",
			"click 351 650", "key ESCAPE", "quit");
		Assert.Contains("PRMS: escape,", run["key Escape"]);
		Assert.DoesNotContain("other down", run["click 350 650"]);
		Assert.DoesNotContain("PRMS: escape,", run["key escape"]);
		Assert.Contains("PRMS: restarted,", run["wait 2"]);
		Assert.Contains("PRMS: other down,", run["click 351 650"]);
		Assert.Contains("PRMS: escape,", run["key ESCAPE"]);
	}

	[Fact]
	public void AnOpenEditorListStopsTheMouseAndClosingItStartsItAgain()
	{
		// in the editor, with cheats on: the locations list (GameEditor) sends StopInputAllowByGUI while it is open
		var run = RunMenuWith("--editor", "MainMenuStop.xml", "key LeftControl+LeftAlt+Backspace", "gui WND: MainMenu",
			"click 350 650", "gui  WND: MainMenu", "click 351 650", "quit");
		Assert.Contains("gui Window: Locations list", run["gui WND: MainMenu"]);
		Assert.DoesNotContain("other down", run["click 350 650"]);
		Assert.DoesNotContain("Locations list", run["gui  WND: MainMenu"]);
		Assert.Contains("PRMS: other down,", run["click 351 650"]);
	}

	[Fact]
	public void AltEnterSwitchesToAWindowAndBackSavingTheModeInTheConfig()
	{
		// the player switches Screen.fullScreen on Alt+Enter; the game follows it: CONFIG/FullScreen saved, Scr.ChangeRes
		PlayerRun.NewProfile(user);
		var run = PlayerRun.Run(user, "key LeftAlt+Return", "key RightAlt+Return", "quit");
		Assert.Contains("New Window: 800x600 Full: False", run["key LeftAlt+Return"]);
		Assert.Contains("see MainMenu/Play at 400,344", run["key LeftAlt+Return"]);
		Assert.Contains("New Window: 1024x768 Full: True", run["key RightAlt+Return"]);
		Hashtable config = new Hashtable();
		PList.Load(Directory.GetFiles(user, "Config.xml", SearchOption.AllDirectories)[0], config);
		// Switched twice, so the mode is full screen again, and that is what is saved.
		Assert.Equal(true, config["FullScreen"]);
	}

	[Fact]
	public void AWindowedScreenIsKeptAtTheNextStart()
	{
		// the player reopens in the screen mode it quit in (Unity's prefs), so the game reads no Alt+Enter into the start
		PlayerRun.NewProfile(user);
		PlayerRun.Run(user, "key LeftAlt+Return", "quit");
		var run = PlayerRun.Run(user, "quit");
		// "start" holds the output before the first line.
		Assert.Contains("see MainMenu/Play at 400,344", run["start"]);
		Assert.DoesNotContain("Alt+Enter hooked", run["start"]);
	}

	[Fact]
	public void AButtonUnderTheMouseShowsTheHandCursor_TheDefaultOneWithTheCustomCursorOff()
	{
		// the cursors of Load/Cursors given to the native plug-in, which shows the one the game sets
		PlayerRun.NewProfile(user);
		var run = PlayerRun.Run(user, "click MainMenu/Options", "click Options/CustomCursor", "click Options/Ok", "click 512 300", "quit");
		Assert.Contains("cursor Hand", run["click MainMenu/Options"]);
		Assert.Contains("cursor Default", run["click Options/CustomCursor"]);
		Assert.Contains("cursor Default", run["click 512 300"]);   // MainMenu/Options again
	}

	[Fact]
	public void AMenuButtonPressedOnTheWayInIsEnteredAndPressedAtOnce()
	{
		var run = RunMenu("MainMenuControls.xml", "drag 40 500 150 500", "quit");
		Assert.Contains(Sent("MenuBtn", "MouseEnter", "menu enter"), run["drag 40 500 150 500"]);
		Assert.Contains(Sent("MenuBtn", "MouseDown", "menu down"), run["drag 40 500 150 500"]);
		Assert.Contains(Sent("MenuBtn", "MouseUp", "menu up"), run["drag 40 500 150 500"]);
	}

	[Fact]
	public void ASliderKnobFollowsTheDragWithinTheBar()
	{
		var run = RunMenu("MainMenuControls.xml", "drag 520 650 800 650", "quit");
		Assert.Contains(Sent("Bar", "MouseDown", "bar down"), run["drag 520 650 800 650"]);
		Assert.Contains(Sent("Bar", "MouseDrag", "bar drag"), run["drag 520 650 800 650"]);
		Assert.Contains("see MainMenu/Knob at 725,650", run["drag 520 650 800 650"]);   // 25 px inside the bar's right end
	}

	[Fact]
	public void ATriggerAndIsTrueOnlyOnceBothInputsAreSet()
	{
		var run = RunMenu("MainMenuControls.xml", "click MainMenu/SetA", "click MainMenu/SetB", "quit");
		Assert.Contains(Sent("Trig", "False", "trig false"), run["click MainMenu/SetA"]);
		Assert.DoesNotContain("trig true", run["click MainMenu/SetA"]);
		Assert.Contains(Sent("Trig", "True", "trig true"), run["click MainMenu/SetB"]);
	}

	[Fact]
	public void ATextInputTakesLettersAndDigitsBackspaceDeletesAndEnterEnds()
	{
		// the profile name field (ProfileNew/Helpers/Name) at the first start
		var run = PlayerRun.Run(user, "type Al-i ce\\b\\bx2", "type \\n", "quit");
		// "Al-i ce" gives "Alice", since the hyphen and the space are dropped; the two \b (the
		// player's escape, not a regex) take it back to "Ali", and x2 makes "Alix2". The last
		// character is the caret or a blank, as it blinks.
		Assert.Matches("see ProfileNew/Helpers/Name at \\S+ \"Alix2[| ]\"", run["type Al-i ce\\b\\bx2"]);
		Assert.Contains("\"Alix2\"", run["type \\n"]);
		Assert.Contains("see MainMenu/Play", run["type \\n"]);
	}

	static Hashtable Saved(string user, string file)
	{
		Hashtable h = new Hashtable();
		PList.Load(Path.Combine(Directory.GetDirectories(user, "Players", SearchOption.AllDirectories)[0], "1", file), h);
		return h;
	}

	[Fact]
	public void CheatKeysWorkInTheEditorOnlyQuickChargeResetAndQuickSolve()
	{
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_012");
		// The same lines in both runs, so each serves as a key into either result.
		string[] keys = { "click MainMenu/Play", "wait 2", "key LeftControl+LeftAlt+H", "key LeftControl+LeftAlt+Backspace" };
		// the player: no cheats
		var player = PlayerRun.Run(user, keys[0], keys[1], keys[2], keys[3], "key Space", "wait 3", "quit");
		Assert.DoesNotContain("QuickCharge mode", player[keys[2]]);
		Assert.DoesNotContain("Cheat mode", player[keys[3]]);
		// No "Saved" entry: in the player, Space solved nothing.
		Assert.False(Saved(user, "Loc_012.xml").Contains("Saved"));
		// the editor: quick charge, cheats on (the game editor shows), Ctrl+R with its list open resets the window,
		// Space skips the mini-game, cheats off again
		var editor = PlayerRun.RunWith("--editor", user, keys[0], keys[1], keys[2], keys[3], "gui WND: Loc_012 < Console",
			"key LeftControl+R", "gui  WND: Loc_012 < Console", "key Space", "wait 3", "key leftcontrol+leftalt+backspace", "quit");
		Assert.Contains("Hint QuickCharge mode set to [True]", editor[keys[2]]);
		Assert.Contains("Cheat mode set to [True]", editor[keys[3]]);
		Assert.Contains("gui Button: WND: Loc_012", editor[keys[3]]);
		Assert.Contains("WindowMgr reset window [Loc_012]", editor["key LeftControl+R"]);
		Assert.DoesNotContain("Locations list", editor["gui  WND: Loc_012 < Console"]);
		// In the editor, Space solved the mini-game, and the save shows it.
		Assert.True((bool)((Hashtable)((Hashtable)Saved(user, "Loc_012.xml")["Saved"])["MiniGame"])["Solved"]);
		Assert.Contains("Cheat mode set to [False]", editor["key leftcontrol+leftalt+backspace"]);
		Assert.DoesNotContain("gui Button: WND", editor["key leftcontrol+leftalt+backspace"]);
	}

	[Fact]
	public void AClickOnAWindowsNonInteractiveSurfaceHidesTheThought()
	{
		// run in this process (InProcess) on the project: the bundle added as the host would, with its art Back (opaque)
		NewProject("Load/Controls/Loc_026.xml", "Load/Bundles/Loc_026.assetbundle");
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_026");
		string root = EngineHost.ProjectRoot;
		// Swapped for the in-process run and restored in finally, so the tests after this one see
		// the original root.
		EngineHost.ProjectRoot = project;
		try
		{
			InProcess.Start(user, () =>
			{
				GameObject bundle = new GameObject("Loc_026");
				GameObject back = Sprt.Create(new Vector3(512f, 384f, 900f), new Vector2(1024f, 768f));
				back.name = "Back";
				back.transform.parent = bundle.transform;
				back.renderer.sharedMaterial.mainTexture = new Texture2D(64, 64, TextureFormat.ARGB32, false);   // blank: opaque white
				EngineHost.AddAsset("Load/Bundles/Loc_026.assetbundle", bundle);
			});
			Vector3 seen;
			InProcess.Click(GameObject.Find("MainMenu").transform.Find("Play").gameObject);
			// Time for the Loc_026 window to load after Play.
			EngineHost.Run(2.5f);
			InProcess.Click(GameObject.Find("Loc_026").transform.Find("thinker").gameObject);
			EngineHost.Run(0.5f);
			Assert.True(View.PointOf("Console/PlaneFieldUp", out seen));
			// A point on Back, away from any control.
			InProcess.Click(new Vector3(800f, 600f, 0f));
			EngineHost.Run(0.5f);
			Assert.False(View.PointOf("Console/PlaneFieldUp", out seen));
		}
		finally
		{
			// Stop is in finally, so a failing assert leaves no scene or XDG_DATA_HOME for the
			// next test.
			InProcess.Stop();
			EngineHost.ProjectRoot = root;
		}
	}

	[Fact]
	public void AWindowWithoutItsBundleOrConfigIsLoggedAndTheGameGoesOn()
	{
		NewProject("Load/Bundles/Loc_027.assetbundle");
		// no bundle: the error is logged, the main menu stays and answers
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_005");
		var run = RunProject(false, "click MainMenu/Play", "click MainMenu/Options", "quit");
		Assert.Contains("Error load bundle Loc_005: Couldn't open file", run["click MainMenu/Play"]);
		Assert.Contains("see Options/Ok", run["click MainMenu/Options"]);
		// a bundle without a config: logged, the window is shown as it is, Escape still goes to it
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_027");
		run = RunProject(false, "click MainMenu/Play", "wait 2", "key Escape", "quit");
		Assert.Contains("Control [Loc_027] config not found!", run["click MainMenu/Play"]);
		Assert.DoesNotContain("see MainMenu/", run["wait 2"]);
		// The outputs of both lines are checked together.
		Assert.DoesNotContain("Exception", run["wait 2"] + run["key Escape"]);
	}

	[Fact]
	public void TheEditorsLocationListOpensALocationAndSwitchesTheStageFlags()
	{
		PlayerRun.NewProfile(user, "FirstRun", false);
		var run = PlayerRun.RunWith("--editor", user, "key LeftControl+LeftAlt+Backspace", "gui WND: MainMenu",
			"gui Current stage (SE/CE) finished", "gui Current stage (SE/CE) opened", "gui 003", "wait 2", "quit");
		Assert.Contains("gui Button: 027", run["gui WND: MainMenu"]);   // SETTINGS/Survey: 27 locations
		Assert.DoesNotContain("gui Button: 028", run["gui WND: MainMenu"]);
		Assert.Contains("see Loc_003/", run["wait 2"]);
		Assert.Contains("gui Button: WND: Loc_003", run["wait 2"]);
		Assert.DoesNotContain("Locations list", run["wait 2"]);
		Hashtable player = new Hashtable();
		// The profile's file, its name matched by pattern.
		PList.Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0], player);
		// Set by the two stage buttons of the list.
		Assert.Equal(1, player["Finish"]);
		Assert.Equal(true, player["OpenExtras"]);
		Assert.Equal("Loc_003", player["LastWindow"]);
	}

	[Fact]
	public void TheEditorMakesAMissingWindowConfigFromATemplateThenAddsAControlToIt()
	{
		NewProject("Load/Bundles/Loc_027.assetbundle");
		PlayerRun.NewProfile(user, "FirstRun", false);
		var run = RunProject(true, "key LeftControl+LeftAlt+Backspace", "gui WND: MainMenu", "gui 027", "key BackQuote",
			"gui 50.00", "gui Wnd type", "gui Scene", "gui Ok", "gui GO list", "gui Back", "gui Button", "gui  Ok", "gui  50.00",
			"gui Contrls", "gui >", "quit");
		Assert.Contains("Control [Loc_027] config not found!", run["gui 027"]);
		Assert.Contains("gui Button: Wnd type", run["gui 50.00"]);
		// the window type's parameters, with the location's own ones
		Assert.Contains("gui Label: Loc_027", run["gui Scene"]);
		Assert.Contains("gui TextField: Back", run["gui Scene"]);
		Assert.Contains("see Loc_027/Back", run["gui Ok"]);
		Assert.Contains("gui Button: Back", run["gui GO list"]);
		Assert.Contains("gui TextField: BackControl", run["gui Button"]);
		// the control made from its template, and the window reset with it
		Assert.Contains("gui Button: *Back", run["gui  50.00"]);
		Assert.Contains("gui Label: BackControl", run["gui Contrls"]);
		Assert.Contains("see Loc_027/Back at 512,384 [click]", run["gui Contrls"]);
		Assert.Contains("gui Window: BackControl", run["gui >"]);   // the control's own window
		Hashtable config = new Hashtable();
		Assert.Equal(string.Empty, PList.Load(Path.Combine(project, "Load", "Controls", "Loc_027.xml"), config));
		Assert.Equal("Scene", config["WindowType"]);
		Assert.Equal(true, config["Edit"]);
		Hashtable control = (Hashtable)((Hashtable)config["InterfaceControls"])["BackControl"];
		Assert.Equal("Back", control["Owner"]);
		Assert.Contains(Directory.GetFiles(user, "Loc_027.xml", SearchOption.AllDirectories),   // the template's copy
			f => Path.GetFileName(Path.GetDirectoryName(f)) == "Edit");
	}

	[Fact]
	public void TheTextsEditorAddsTheWindowsControlsTakesAnEditSavesTheTextsAndExportsThemAsCsv()
	{
		NewProject();
		PlayerRun.NewProfile(user, "FirstRun", false);
		var run = RunProject(true, "key BackQuote", "gui 50.00", "gui Texts", "gui MainMenu", "gui Add controls from current window",
			"gui textPlayer = Gamer", "gui Save", "gui Export", "quit");
		Assert.Contains("gui Window: Texts", run["gui Texts"]);
		Assert.Contains("gui Label: textPlayer", run["gui MainMenu"]);
		Assert.Contains("gui Label: Play", run["gui Add controls from current window"]);
		Hashtable texts = new Hashtable();
		string lang = Path.Combine(project, "Load", "Language", "English");
		Assert.Equal(string.Empty, PList.Load(Path.Combine(lang, "Texts.xml"), texts));
		Assert.Equal("Play", ((Hashtable)texts["MainMenu"])["Play"]);
		Assert.Equal("Gamer", ((Hashtable)texts["MainMenu"])["textPlayer"]);
		string csv = File.ReadAllText(Path.Combine(lang, "Texts.csv"));
		// Quoted fields separated by ';', with each row ending in CRLF.
		Assert.Contains("\"MainMenu\";\"Play\";\"Play\"\r\n", csv);
		Assert.Contains("\"MainMenu\";\"textPlayer\";\"Gamer\"\r\n", csv);
	}

	// ---- in the test's own process: the allow list (its only sender, the tip, has it cleared by the end of the tip
	// window's own show) and DelayInput (the player's lines are further apart than its 0.2 s) ----

	static void Click(float x)
	{
		EngineHost.SetMousePosition(new Vector3(x, 384f, 0f));
		EngineHost.Step(1);
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step(1);
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step(1);
	}

	[Fact]
	public void TheAllowListLetsOnlyTheListedControlsHaveTheMouseUntilInputStartsAgain()
	{
		EngineHost.Reset();
		Screen.SetResolution(1024, 768, true);   // as the player opens (CONFIG/FullScreen: no Alt+Enter to follow)
		Reg.Init();
		GameObject camera = new GameObject("Camera");
		camera.transform.position = new Vector3(512f, 384f, 0f);
		Camera cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
		// Half-height 384 with the camera at 512,384 shows 768 units over 768 pixels: one unit per
		// pixel, so the control at world x 100 is clicked at screen x 100.
		cam.orthographicSize = 384f;
		Scr.cam = cam;
		InputMgr.GetInstance();
		var downs = new List<string>();
		foreach (string name in new[] { "A", "B" })
		{
			GameObject go = new GameObject(name);
			// z 50 puts it in front of the camera at z 0, which looks along +z.
			go.transform.position = new Vector3(name == "A" ? 100f : 300f, 384f, 50f);
			go.transform.localScale = new Vector3(40f, 40f, 1f);
			go.AddComponent<FarClickControl>().iName = name;
			Msg.AddListener(go, "RayMouseDown", (MsgDelegate0)delegate { downs.Add(name); });
		}
		// A frame first, so A and B are running before input is stopped.
		EngineHost.Step(1);
		// Only A is listed: the click on B at 300 counts nothing.
		Msg.Call("StopInputAllowEx", new List<string> { "A" });
		Click(300f);
		Click(100f);
		Assert.Equal(new[] { "A" }, downs);
		Msg.Call("StartInputAllow");
		Click(300f);
		// "AllControls" as the listed name gives every control the mouse again. The downs are A,
		// then B after the restart, then A.
		Msg.Call("StopInputAllowEx", new List<string> { "AllControls" });
		Click(100f);
		Assert.Equal(new[] { "A", "B", "A" }, downs);
	}

	/// <summary>
	/// Counts what Unity's Input reports, so anything DelayInput swallows is missing here.
	/// </summary>
	class InputProbe : MonoBehaviour
	{
		public int downs, escapes;

		void Update()
		{
			if (Input.GetMouseButtonDown(0)) downs++;
			if (Input.GetKeyDown(KeyCode.Escape)) escapes++;
		}
	}

	[Fact]
	public void DelayInputSwallowsInputForAFifthOfASecondAfterAClickOrEscape()
	{
		EngineHost.Reset();
		GameObject main = new GameObject("Main Object");
		main.AddComponent<DelayInput>();
		InputProbe probe = main.AddComponent<InputProbe>();
		// 0.3 s, more than the delay, passes before the first click.
		EngineHost.Run(0.3f);
		Click(10f);
		// Three frames after the first click, well within 0.2 s, so this press is swallowed.
		Click(10f);
		Assert.Equal(1, probe.downs);
		// Once 0.2 s have passed, a click counts again.
		EngineHost.Run(0.2f);
		Click(10f);
		Assert.Equal(2, probe.downs);
		EngineHost.Run(0.3f);
		// Two presses within four frames: only the first counts.
		foreach (int i in new[] { 1, 2 })
		{
			EngineHost.SetKey(KeyCode.Escape, true);
			EngineHost.Step(1);
			EngineHost.SetKey(KeyCode.Escape, false);
			EngineHost.Step(1);
		}
		Assert.Equal(1, probe.escapes);
		EngineHost.Run(0.2f);
		EngineHost.SetKey(KeyCode.Escape, true);
		// A press after the delay counts on its own frame: 2.
		EngineHost.Step(1);
		Assert.Equal(2, probe.escapes);
	}
}
