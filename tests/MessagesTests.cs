using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ObteRia;
using Xunit;

// The window config's action messages, a family per test: the test data config (tests/data/messages/) is the
// profile's saved config of the main menu, the window shown from the start; the player clicks and waits, and the test
// checks what it saw and logged and what the game saved.
public class MessagesTests
{
	/// <summary>
	/// CallerFilePath gives the test source's path at compile time, so the data sits beside the
	/// sources.
	/// </summary>
	static string Data(string name, [CallerFilePath] string src = "")
	{
		return Path.Combine(Path.GetDirectoryName(src), "data", "messages", name);
	}

	static string Saved(string user, string file)
	{
		// Players/1 is the folder of profile 1, the one NewProfile makes.
		return Path.Combine(user, "ObteRia", "Survey", "Players", "1", file);
	}

	// A profile that has played on, with the config as its saved main menu.
	static void Setup(string user, string config)
	{
		PlayerRun.NewProfile(user, "FirstRun", false);
		File.Copy(Data(config), Saved(user, "MainMenu.xml"), true);
	}

	// The player on the given lines.
	static Dictionary<string, string> Play(string user, params string[] lines)
	{
		// Every run ends with "quit", so the game never waits past the script.
		return PlayerRun.Run(user, lines.Concat(new[] { "quit" }).ToArray());
	}

	static Dictionary<string, string> Run(string user, string config, params string[] lines)
	{
		Setup(user, config);
		return Play(user, lines);
	}

	static Hashtable Load(string file)
	{
		var h = new Hashtable();
		PList.Load(file, h);
		return h;
	}

	static Hashtable Control(string user, string name)
	{
		return (Hashtable)((Hashtable)Load(Saved(user, "MainMenu.xml"))["InterfaceControls"])[name];
	}

	// The printed line of an object of the main menu, or null when it is not seen.
	static string See(string block, string name)
	{
		// The two-space indent and " at " after the name keep "O4" from matching "O4_copy" or
		// "Helpers/T1" from matching T10.
		return block.Split('\n').FirstOrDefault(l => l.StartsWith("  see MainMenu/" + name + " at "));
	}

	static bool Clickable(string block, string name)
	{
		string line = See(block, name);
		// A line ends with "[click]" only when its object takes clicks.
		return line != null && line.EndsWith("[click]");
	}

	static int Logged(string block, string prms)
	{
		// The trailing comma keeps one parameter from matching a longer one that starts with it.
		return block.Split('\n').Count(l => l.Contains("MSG: Log, PRMS: " + prms + ","));
	}

	static string NewUser()
	{
		// Each test deletes its folder in finally, so a failed assertion still removes it.
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaMessages" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		return user;
	}

	[Fact]
	public void CallingActionsReachTheirActionsAndAWindowNotLoadedGetsItsMessageWhenShown()
	{
		string user = NewUser();
		try
		{
			var run = Run(user, "Calls.xml", "click MainMenu/A", "wait 1.5", "click MainMenu/B", "click MainMenu/C");
			string start = run["start"];
			// The "Note" string among the actions is skipped; the actions after it are parsed and run.
			foreach (string p in new[] { "act1", "for-A", "window-action", "to-self", "if-enabled", "check-limit", "check-rotation" })
			{
				// Each of these is logged exactly once, so a doubled action also fails.
				Assert.Equal(1, Logged(start, p));
			}
			Assert.Contains("SENDER: A, ACTION: Hello", start);
			Assert.Equal(0, Logged(start, "if-disabled"));
			Assert.Equal(0, Logged(start, "check-nolimit"));
			Assert.Equal(0, Logged(start, "queued"));
			Assert.NotNull(See(start, "Fade"));

			// The fade ends and calls its CallbackAction; the delayed message waits its 1.5 s.
			Assert.Equal(1, Logged(run["click MainMenu/A"], "callback"));
			Assert.Null(See(run["click MainMenu/A"], "Fade"));
			Assert.Equal(0, Logged(run["click MainMenu/A"], "delayed"));
			// The delayed message shows in the "wait 1.5" block, not before.
			Assert.Equal(1, Logged(run["wait 1.5"], "delayed"));

			// B calls the action "Behind" of the control under it.
			Assert.Contains("SENDER: Under, ACTION: Behind, EXECUTOR: MainMenu, MSG: Log, PRMS: behind-B,", run["click MainMenu/B"]);

			// The message to ProfileNew, sent before it was loaded, waited in the shared queue and runs there when it is shown.
			Assert.Contains("WINDOW: ProfileNew, SENDER: ProfileNew, ACTION: , EXECUTOR: ProfileNew, MSG: Log, PRMS: queued,", run["click MainMenu/C"]);
			Hashtable queue = (Hashtable)Load(Saved(user, "Shared.xml"))["ProfileNew"];
			// The queued message was taken out of the queue once it ran.
			Assert.Empty((ArrayList)queue["DoMessages"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	// CallActionByObject and HintsEx need the gameplay: the item on the cursor comes from the HUD's inventory, the hint from
	// its hint button; CheatsControlInit a window made after the editor's cheats are on (the menus are made at the start). Loc_001's saved config is its original with tests/data/messages/Loc_001.xml added.
	[Fact]
	public void AnItemUsedCallsItsOwnActionAndTheHintFliesToTheFirstExtraHintWhoseConditionsHold()
	{
		string user = NewUser();
		try
		{
			PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_001");
			PlayerRun.SaveConfig(user, "Loc_001", "messages/Loc_001.xml");
			// Clone is shallow, but the values are plain numbers and flags, so changing coin's
			// OrderNumber leaves key's untouched.
			Hashtable key = new Hashtable { { "OrderNumber", 1 }, { "OneShot", true }, { "UseCount", 1 } }, coin = (Hashtable)key.Clone();
			coin["OrderNumber"] = 2;
			PList.Save(Saved(user, "Objects.xml"), new Hashtable { { "Enable", new Hashtable { { "Key", key }, { "Coin", coin } } }, { "OrderNumber", 2 } }, false);
			var run = Play(user, "click MainMenu/Play", "wait 60", "click Console/border_Right/btn_Hint", "wait 1.5",
				"click Console/border_Inv/btn_Unlock/btn_Active_Unlock", "wait 1.1", "click Console/border_Inv/Inventory1", "click Loc_001/chest");
			// No rope held: the second place is taken; the hint is spent on it (no hint table of texts).
			string hint = run["click Console/border_Right/btn_Hint"];
			// The hint sentence uses the numero sign "№" before the number.
			Assert.Contains("In window [Loc_001] hint №2.", hint);
			Assert.DoesNotContain("hint №1", hint);
			// After the hint the button at 929,70 no longer takes clicks.
			Assert.DoesNotContain("btn_Hint at 929,70 [click]", run["wait 1.5"]);
			Assert.DoesNotContain("see HintTable/", run["wait 1.5"]);
			// The key, second in the chest's CheckObject, calls the second action.
			Assert.Contains("see Console/Key", run["click Console/border_Inv/Inventory1"]);
			string used = run["click Loc_001/chest"];
			Assert.Contains("ACTION: ByKey, EXECUTOR: Loc_001, MSG: Log, PRMS: by-key,", used);
			Assert.DoesNotContain("by-coin", used);
			// The key is OneShot with a UseCount of 1, so one use moves it to Disable.
			Assert.True(((Hashtable)Load(Saved(user, "Objects.xml"))["Disable"]).Contains("Key"));
			Assert.DoesNotContain(run.Values, b => b.Contains("cheats-init"));

			// In the editor, with the cheats switched on in the main menu, the location is made with its CheatsControlInit.
			var editor = PlayerRun.RunWith("--editor", user, "key LeftControl+LeftAlt+Backspace", "click MainMenu/Play", "quit");
			Assert.Contains("ACTION: CheatsControlInit, EXECUTOR: Loc_001, MSG: Log, PRMS: cheats-init,", editor["click MainMenu/Play"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void ControlStateMessagesChangeTheControlsAndSaveThem()
	{
		string user = NewUser();
		try
		{
			var run = Run(user, "States.xml", "click MainMenu/S", "click MainMenu/Keep", "click MainMenu/Back");
			string start = run["start"];
			Assert.True(Clickable(start, "EI"));
			Assert.Null(See(start, "DI"));
			Assert.NotNull(See(start, "EN"));
			Assert.False(Clickable(start, "EN"));
			Assert.True(Clickable(start, "EA"));
			Assert.NotNull(See(start, "DA"));
			Assert.False(Clickable(start, "DA"));
			Assert.True(Clickable(start, "G1") && Clickable(start, "G2") && Clickable(start, "G5"));
			Assert.Null(See(start, "G3"));
			Assert.Null(See(start, "G4"));
			Assert.False(Clickable(start, "G6"));
			// Counters: K1 reaches its EnableCount 2 by Inc and IncTo, K3 is set to 3, K2 and K4 drop below 1, Z steps to zero.
			Assert.NotNull(See(start, "K1"));
			Assert.NotNull(See(start, "K3"));
			Assert.Null(See(start, "K2"));
			Assert.Null(See(start, "K4"));
			Assert.NotNull(See(start, "Z"));
			// The trigger's And: false after "a", true after "b" and on the check.
			Assert.Equal(1, Logged(start, "trigger-false"));
			// Two true results: one after "b" is set and one on the check.
			Assert.Equal(2, Logged(start, "trigger-true"));

			Assert.Null(See(run["click MainMenu/S"], "S"));
			string except = run["click MainMenu/Keep"];
			Assert.True(Clickable(except, "Keep") && Clickable(except, "Back"));
			Assert.False(Clickable(except, "EA") || Clickable(except, "EI") || Clickable(except, "K1"));
			string back = run["click MainMenu/Back"];
			Assert.True(Clickable(back, "EA") && Clickable(back, "EI") && Clickable(back, "K1"));
			Assert.False(Clickable(back, "DA"));

			// Saved: "save, false" left DA's Interactive alone; the rest is in the window's saved config.
			Assert.Equal(true, Control(user, "DA")["Interactive"]);
			Assert.Equal(false, Control(user, "G6")["Interactive"]);
			Assert.Equal(1, Control(user, "K2")["CurrentGrantCount"]);
			Assert.Equal(2, Control(user, "K1")["CurrentEnableCount"]);
			Assert.Equal("S", Control(user, "S")["ActiveInvisible"]);
			Assert.False(Control(user, "S").Contains("ActiveVisible"));
			string[] inputs = ((string)Control(user, "T")["In"]).Split(',');   // "a,true,b,true" in any order
			// "In" is a flat list of name,value pairs. The pairs are rebuilt and sorted so the
			// stored order does not matter: "b,true,a,true" gives ["a=true", "b=true"].
			Assert.Equal(new[] { "a=true", "b=true" }, Enumerable.Range(0, inputs.Length / 2).Select(i => inputs[2 * i] + "=" + inputs[2 * i + 1]).OrderBy(x => x));
			// Counters for a window not shown wait in its shared section; SetConfig saves the player's values.
			Hashtable shared = (Hashtable)Load(Saved(user, "Shared.xml"))["ProfileNew"];
			Assert.Equal(1, ((Hashtable)shared["EnableCounts"])["Name"]);
			// A zero count for a window not shown may be negative; here it is -1.
			Assert.Equal(-1, ((Hashtable)shared["ZeroCounts"])["Name"]);
			// The active profile's file is found by its "_1_" prefix anywhere under the user
			// folder.
			Hashtable player = Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0]);
			Assert.Equal(2, player["Difficulty"]);
			Assert.Equal(false, player["ShowTips"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void ChangeObjectStateOntoAStateAnotherObjectHoldsTakesItsPlaceAndIsSaved()
	{
		string user = NewUser();
		try
		{
			var run = Run(user, "States.xml", "click MainMenu/L1");
			Assert.True(Clickable(run["start"], "L1"));
			Assert.Null(See(run["click MainMenu/L1"], "L1"));
			Assert.True(Clickable(run["click MainMenu/L1"], "L2"));
			Assert.Equal("L2", Control(user, "L")["ActiveVisible"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void ASwitchTriggerCheckedWhileDisabledKeepsItsSavedCount()
	{
		string user = NewUser();
		try
		{
			Run(user, "States.xml", "wait 1");
			Assert.Equal(2, ((Hashtable)Control(user, "W")["Saved"])["Count"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void ObjectMessagesAndTheCreatedObjectsShowHideCopyAndRestoreObjects()
	{
		string user = NewUser();
		try
		{
			var run = Run(user, "Objects.xml", "click MainMenu/R");
			string start = run["start"];
			// CreateObjects: the back collider, its copy, the planes moved under their parents; TextObjects: every text found
			// gets its text, past the missing child.
			Assert.NotNull(See(start, "collider_back"));
			Assert.NotNull(See(start, "Cpy"));
			foreach (string t in new[] { "T1", "T2", "T3", "T4", "T5" }) Assert.EndsWith("\"Player\"", See(start, "Helpers/" + t));
			// FadeShow, ShowWithChilds, EnableWithChilds (parents with their children), DisableObjects hide; SafeCopy copies.
			foreach (string o in new[] { "O1", "Par", "Par/Kid", "Par2", "Par2/Kid2", "O2", "O3", "O5", "O6" }) Assert.Null(See(start, o));
			Assert.NotNull(See(start, "O4"));
			Assert.NotNull(See(start, "O4_copy"));
			Assert.NotNull(See(start, "O7"));
			// RecoverGOState and ResetGOState bring back the states saved when the config was read (and by InitGOState).
			Assert.NotNull(See(run["click MainMenu/R"], "O5"));
			Assert.NotNull(See(run["click MainMenu/R"], "O6"));
			Hashtable saved = (Hashtable)Load(Saved(user, "MainMenu.xml"))["Saved"];
			// Hashtable keys come in no set order, so they are sorted before comparing.
			Assert.Equal(new[] { "O5", "O7" }, ((Hashtable)saved["GOStatesSaved"]).Keys.Cast<string>().OrderBy(k => k));
			Assert.Contains("renderer, true", (string)((Hashtable)saved["GOStatesInit"])["O6"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void AnimationMessagesMoveFlashSwimAndStop()
	{
		string user = NewUser();
		try
		{
			// The three waits are written differently because the result is keyed by the script
			// line, and equal lines would share one block.
			string[] waits = { "start", "wait 0.3", "wait 0.30", "wait 0.300" };
			var run = Run(user, "Anim.xml", "wait 0.3", "wait 0.30", "wait 0.300", "click MainMenu/S", "wait 0.5");
			string start = run["start"];
			Assert.EndsWith(" at 300,550", See(start, "M1"));
			Assert.Equal(1, Logged(start, "moved"));
			Assert.EndsWith(" at 600,650", See(start, "M2Anchor/M2"));
			Assert.EndsWith(" at 100,350", See(start, "G1"));
			Assert.EndsWith(" at 200,350", See(start, "G2"));
			// The electric group shows its frames (hidden when the config was read); the back scrolls and stays drawn.
			Assert.NotNull(See(start, "E1"));
			Assert.NotNull(See(start, "E2"));
			Assert.NotNull(See(start, "Bk"));
			// AnimateFrames: one frame at a time, every frame in turn; L1 flashes; V1's vertices swim.
			foreach (string f in new[] { "F1", "F2", "F3" }) Assert.Contains(waits, w => See(run[w], f) != null);
			// At no wait is more than one frame seen at a time.
			Assert.All(waits, w => Assert.True(new[] { "F1", "F2", "F3" }.Count(f => See(run[w], f) != null) <= 1));
			Assert.Contains(waits, w => See(run[w], "L1") != null);
			Assert.Contains(waits, w => See(run[w], "L1") == null);
			// V1 leaves its rest place 700,250 at least once while swimming.
			Assert.Contains(waits, w => !See(run[w], "V1").EndsWith(" at 700,250"));
			// Stopped: the frames fade out, the flashing stays as it was, V1 is back as it was.
			string stop = run["click MainMenu/S"], after = run["wait 0.5"];
			Assert.All(new[] { "F1", "F2", "F3" }, f => Assert.Null(See(after, f)));
			// L1 after the stop is just as it was when S was clicked.
			Assert.Equal(See(stop, "L1") == null, See(after, "L1") == null);
			Assert.EndsWith(" at 700,250", See(after, "V1"));
			Assert.DoesNotContain(run.Values, b => b.Contains("Exception"));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void ProgressMessagesSaveTheFoundItemsHintsTasksSecretsMoneyAndHintSteps()
	{
		string user = NewUser();
		try
		{
			Setup(user, "Progress.xml");
			// Hints and Secrets keep their Order as a Hashtable, Tasks as an ArrayList.
			PList.Save(Saved(user, "Hints.xml"), new Hashtable { { "Order", new Hashtable { { "h1", "a" }, { "h2", "b" } } } }, false);
			PList.Save(Saved(user, "Tasks.xml"), new Hashtable { { "Order", new ArrayList { "t1", "t2" } } }, false);
			PList.Save(Saved(user, "Secrets.xml"), new Hashtable { { "Order", new Hashtable { { "s1", "a" }, { "s2", "b" } } } }, false);
			// A step of -1 waits in the shared section for hint 1. The test later expects the hint
			// state to be 0 and the section empty.
			PList.Save(Saved(user, "Shared.xml"), new Hashtable { { "MainMenu", new Hashtable { { "HintSteps", new Hashtable { { "1", -1 } } } } } }, false);
			var run = Play(user, "click MainMenu/Coin");
			Assert.Contains("Founded item [Key] put to inventory", run["start"]);
			Assert.Null(See(run["click MainMenu/Coin"], "Coin"));

			Hashtable objects = (Hashtable)Load(Saved(user, "Objects.xml"))["Enable"];
			Assert.True(objects.Contains("Key"));
			Hashtable shared = Load(Saved(user, "Shared.xml"));
			Assert.Equal(false, ((Hashtable)shared["FoundedItemsList"])["Key"]);
			Assert.Equal(false, ((Hashtable)shared["Loc_001"])["Opened"]);
			Hashtable hints = Load(Saved(user, "Hints.xml"));
			// Finding h1 moves it from Order to History.
			Assert.Equal(new[] { "h2" }, ((Hashtable)hints["Order"]).Keys.Cast<string>());
			Assert.Equal(new[] { "h1" }, ((Hashtable)hints["History"]).Keys.Cast<string>());
			Hashtable tasks = Load(Saved(user, "Tasks.xml"));
			Assert.Equal(new object[] { "t2" }, ((ArrayList)tasks["Order"]).ToArray());
			Assert.Equal(new object[] { "t1" }, ((ArrayList)tasks["History"]).ToArray());
			// The last secret found gives the achievement, shown at once and queued for the player's room.
			Hashtable secrets = Load(Saved(user, "Secrets.xml"));
			Assert.Empty((Hashtable)secrets["Order"]);
			Assert.Equal(2, ((Hashtable)secrets["History"]).Count);
			Hashtable room = (Hashtable)((ArrayList)((Hashtable)shared["PlayerRoom"])["DoMessages"])[0];
			Assert.Equal("SecretsAll", room["Parameters"]);
			Hashtable player = Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0]);
			Assert.Equal(true, ((Hashtable)player["Achievements"])["SecretsAll"]);
			// Convert.ToSingle accepts whatever numeric type the file gives back.
			Assert.Equal(10f, System.Convert.ToSingle(player["Money"]));
			Assert.Equal(10f, System.Convert.ToSingle(player["MoneyCount"]));
			// The config's hints keep their states; hint 1 took its step from the shared section.
			Hashtable states = (Hashtable)((Hashtable)Load(Saved(user, "MainMenu.xml"))["Saved"])["HintStates"];
			Assert.Equal(0, states["1"]);
			Assert.Equal(0, states["2"]);
			Assert.Empty((Hashtable)((Hashtable)shared["MainMenu"])["HintSteps"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void TheRestPlugsLogsLaunchesPausesStopsInputAndQuits()
	{
		string user = NewUser();
		try
		{
			// First start only: the config's own actions; SaveLocationConfig saves the window (with the controls' defaults).
			// In the editor, Ctrl+Alt+Backspace switches the cheats (on by SetConfig) off and on again.
			Setup(user, "Rest.xml");
			// The keys differ only in case so that each press gets its own block.
			string[] keys = { "key LeftControl+LeftAlt+Backspace", "key leftcontrol+leftalt+backspace" };
			var first = PlayerRun.RunWith("--editor", user, keys[0], keys[1], "quit");
			string start = first["start"];
			Assert.Equal(1, Logged(first[keys[0]], "cheats-off"));
			Assert.Equal(0, Logged(first[keys[0]], "cheats-on"));
			Assert.Equal(1, Logged(first[keys[1]], "cheats-on"));
			Assert.EndsWith("\"Tester\"", See(start, "Helpers/textPlayer"));   // PlugComponent MainMenuActions, its SetWelcomePlayer
			Assert.Equal(1, Logged(start, "cheats-init"));                       // SetConfig set the cheat mode before it
			Assert.Equal(1, Logged(start, "hello"));
			Assert.Contains("Application.OpenURL: ", start);
			Assert.Contains("/Load/Controls/MainMenu.xml", start);
			Assert.Contains("Not found MoreGamesUrl_Site in Settings", start);
			// Assets are unloaded only once during the start.
			Assert.Single(start.Split('\n'), l => l.Contains("Unload Unused Assets"));
			Assert.Equal(false, Control(user, "Lg")["WasFirstClick"]);

			// The blocks up to the Unplug click, where both objects must both show and hide at
			// some point.
			string[] flashing = { "start", "wait 0.3", "click MainMenu/In", "click MainMenu/Lg", "wait 1", "click 100 200", "click MainMenu/Pz", "wait 0.9", "click MainMenu/Un" };
			var run = Play(user, "wait 0.3", "click MainMenu/In", "click MainMenu/Lg", "wait 1", "click 100 200",
				"click MainMenu/Pz", "wait 0.9", "click MainMenu/Un", "click MainMenu/Ux", "wait 0.7", "click MainMenu/Q", "wait 2");
			// PlugComponentOn Flashing and Plug DoFlashing flash; after Unplug, Fx stays as it was.
			foreach (string o in new[] { "Lamp", "Fx" })
			{
				Assert.Contains(flashing, b => See(run[b], o) != null);
				Assert.Contains(flashing, b => See(run[b], o) == null);
			}
			Assert.Equal(See(run["click MainMenu/Ux"], "Fx") == null, See(run["wait 0.7"], "Fx") == null);
			// StopInput: the click is lost until StartInput, 1 s later.
			Assert.Equal(0, Logged(run["click MainMenu/Lg"], "lg"));
			Assert.Equal(1, Logged(run["click 100 200"], "lg"));
			// SetPause holds the delayed message until the pause ends.
			Assert.Equal(0, Logged(run["click MainMenu/Pz"] + run["wait 0.9"], "after-pause"));
			Assert.Equal(1, Logged(run["click MainMenu/Un"], "after-pause"));
			// ApplicationQuit ends the game.
			Assert.Contains("Application.Quit", run["click MainMenu/Q"]);
			// The game quit before the last wait, so it has no block.
			Assert.False(run.ContainsKey("wait 2"));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}
}
