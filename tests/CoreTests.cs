using System.Collections;
using System.Collections.Generic;
using System.IO;
using ObteRia;
using UnityEngine;
using Xunit;

// The game's own core (issues 5, 6, 7): the message bus, plist configs, the natural order of an action's messages,
// the controls driven by the mouse, a tween started by an action. tests/data/core/MainMenuTestControls.xml adds to the
// main menu's config a Button, a Checkbox (marker TestCheckMark), a Chip, TestMover and their actions; the test puts
// the result into the profile as the menu's saved config, which BaseControl.LoadConfig reads.
public class CoreTests
{
	static string NewUser()
	{
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaCore" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		return user;
	}

	// The main menu's config with the test's objects, controls and actions added (merged dict by dict), saved into the
	// profile as the menu's saved config.
	static Dictionary<string, string> RunWithTestMenu(string user, params string[] lines)
	{
		PlayerRun.NewProfile(user);
		string root = System.AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "tests", "data", "core", "MainMenuTestControls.xml"))) root = Path.GetDirectoryName(root);
		Hashtable config = new Hashtable(), added = new Hashtable();
		Assert.Equal(string.Empty, PList.Load(Path.Combine(root, "Load", "Controls", "MainMenu.xml"), config));
		Assert.Equal(string.Empty, PList.Load(Path.Combine(root, "tests", "data", "core", "MainMenuTestControls.xml"), added));
		Merge(config, added);
		string profile = Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0];
		PList.Save(Path.Combine(Path.GetDirectoryName(profile), "1", "MainMenu.xml"), config, false);
		return PlayerRun.Run(user, lines);
	}

	static void Merge(Hashtable into, Hashtable added)
	{
		foreach (DictionaryEntry e in added)
		{
			if (into[e.Key] is Hashtable && e.Value is Hashtable) Merge((Hashtable)into[e.Key], (Hashtable)e.Value);
			else into[e.Key] = e.Value;
		}
	}

	static string Sent(string control, string action, string text)
	{
		return "SENDER: " + control + ", ACTION: " + action + ", EXECUTOR: MainMenu, MSG: Log, PRMS: " + text + ",";
	}

	[Fact]
	public void ButtonCheckboxAndChipClickedSendTheirActionsInNaturalOrder()
	{
		string user = NewUser();
		try
		{
			var run = RunWithTestMenu(user, "click MainMenu/TestButton", "click MainMenu/TestCheck", "click MainMenu/TestChip",
				"click 300 100", "quit");
			Assert.DoesNotContain("see MainMenu/TestCheckMark", run["start"]);

			// The button's MouseUp messages "10", "2", "1" go out as 1, 2, 10 (AlphanumComparer in BaseControl.CallAction).
			string button = run["click MainMenu/TestButton"];
			int one = button.IndexOf(Sent("TestButton", "MouseUp", "one"));
			int two = button.IndexOf(Sent("TestButton", "MouseUp", "two"));
			int ten = button.IndexOf(Sent("TestButton", "MouseUp", "ten"));
			Assert.True(one >= 0 && one < two && two < ten, button);

			// The check box toggles on each press, its marker following, and sends MouseDown.
			Assert.Contains(Sent("TestCheck", "MouseDown", "checked"), run["click MainMenu/TestCheck"]);
			Assert.Contains("see MainMenu/TestCheckMark", run["click MainMenu/TestCheck"]);
			Assert.Contains(Sent("TestCheck", "MouseDown", "checked"), run["click 300 100"]);
			Assert.DoesNotContain("see MainMenu/TestCheckMark", run["click 300 100"]);

			Assert.Contains(Sent("TestChip", "MouseDown", "chipdown"), run["click MainMenu/TestChip"]);
			Assert.Contains(Sent("TestChip", "MouseUp", "chipup"), run["click MainMenu/TestChip"]);
			Assert.DoesNotContain("SENDER: TestChip", run["click MainMenu/TestCheck"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void ATweenStartedByAnActionMovesItsObjectOverItsTimeThenCallsBack()
	{
		string user = NewUser();
		try
		{
			// The button's MouseDown: CalliTween MoveTo TestMover from 700,100 to 700,300 in 1 s, CallbackAction TweenDone.
			var run = RunWithTestMenu(user, "click MainMenu/TestButton", "wait 1", "quit");
			string during = run["click MainMenu/TestButton"];
			int at = during.IndexOf("see MainMenu/TestMover at 700,");
			Assert.True(at >= 0, during);
			int y = int.Parse(during.Substring(at + 30, 3));
			Assert.InRange(y, 150, 250);
			Assert.DoesNotContain("tween done", during);
			Assert.Contains("see MainMenu/TestMover at 700,300", run["wait 1"]);
			Assert.Contains("ACTION: TweenDone, EXECUTOR: MainMenu, MSG: Log, PRMS: tween done", run["wait 1"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void ProfileNewShowsItsTextsAndAnswersItsButtonAndTheKeyboard()
	{
		string user = NewUser();
		try
		{
			// Texts of the config's TextObjects show with the window; Ok with an empty name: "CreatePlayer" to the window
			// (one argument); a key then: the global "OnKeyboardInput" (no argument) puts the message back.
			var run = PlayerRun.Run(user, "type \\b", "click ProfileNew/Ok", "type B", "quit");
			Assert.Matches("see ProfileNew/Helpers/textTitle at [0-9,]+ \"Enter your name\"", run["start"]);
			Assert.Matches("see ProfileNew/Helpers/textDownMessage at [0-9,]+ \"Type a name and press Enter\"", run["start"]);
			Assert.Matches("see ProfileNew/Helpers/textDownMessage at [0-9,]+ \"The name is empty\"", run["click ProfileNew/Ok"]);
			Assert.Matches("see ProfileNew/Helpers/textDownMessage at [0-9,]+ \"Type a name and press Enter\"", run["type B"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void MsgReachesOnlyItsObjectsListenersAndNotOneRemovedDuringTheCall()
	{
		EngineHost.Reset();
		GameObject a = new GameObject("A"), b = new GameObject("B");
		var got = new List<string>();
		MsgDelegate0 second = delegate { got.Add("second"); };
		MsgDelegate0 first = delegate { got.Add("first"); Msg.RemoveListener("CoreTest", second); };
		MsgDelegate1 onA = delegate(object p) { got.Add("A " + p); };
		Msg.AddListener("CoreTest", first);
		Msg.AddListener("CoreTest", second);
		Msg.AddListener(a, "CoreTest", onA);
		Msg.AddListener(b, "CoreTest", delegate(object p) { got.Add("B " + p); });

		Msg.Call(a, "CoreTest", 1);
		Msg.Call("CoreTest");
		Msg.Call("CoreTest");
		Msg.RemoveListener(a, "CoreTest", onA);
		Msg.Call(a, "CoreTest", 2);
		Msg.RemoveListener("CoreTest", first);
		Assert.Equal(new[] { "A 1", "first", "first" }, got);
	}

	[Fact]
	public void RegSectionSurvivesAPlistSaveAndLoad()
	{
		Reg.Init();
		string file = Path.Combine(Path.GetTempPath(), "ObteRiaCore" + Path.GetRandomFileName() + ".xml");
		try
		{
			var inner = new Hashtable { { "Loc_045", true } };
			Reg.SetSection("CoreTest", new Hashtable {
				{ "Name", "Alice & <Bob>" }, { "Difficulty", 2 }, { "SndMusic", 0.7f }, { "FirstRun", false },
				{ "Visited", inner }, { "Items", new ArrayList { "Key", 3 } } });
			Assert.Equal(string.Empty, Reg.Save("CoreTest", file));
			Reg.DelSection("CoreTest");
			Assert.Equal(string.Empty, Reg.Load("CoreTest", file));
			Assert.Equal("Alice & <Bob>", Reg.Get<string>("CoreTest", "Name"));
			Assert.Equal(2, Reg.Get<int>("CoreTest", "Difficulty"));
			Assert.Equal(0.7f, Reg.Get<float>("CoreTest", "SndMusic"));
			Assert.False(Reg.Get<bool>("CoreTest", "FirstRun"));
			Assert.True((bool)Reg.Get<Hashtable>("CoreTest", "Visited")["Loc_045"]);
			Assert.Equal(new ArrayList { "Key", 3 }, Reg.Get<ArrayList>("CoreTest", "Items"));

			// A broken file is an error, not an empty section.
			File.WriteAllText(file, "<plist><dict><key>A</key>");
			Assert.NotEqual(string.Empty, Reg.Load("CoreTest", file));
		}
		finally
		{
			File.Delete(file);
			Reg.DelSection("CoreTest");
		}
	}
}
