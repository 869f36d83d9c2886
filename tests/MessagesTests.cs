using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ObteRia;
using Xunit;

// The window config's action messages (issue 11), a family per test: the test data config (tests/data/messages/) is the
// profile's saved config of the main menu, the window shown from the start; the player clicks and waits, and the test
// checks what it saw and logged and what the game saved.
public class MessagesTests
{
	static string Data(string name, [CallerFilePath] string src = "")
	{
		return Path.Combine(Path.GetDirectoryName(src), "data", "messages", name);
	}

	static string Saved(string user, string file)
	{
		return Path.Combine(user, "ObteRia", "Survey", "Players", "1", file);
	}

	// A profile that has played on, the config as its saved main menu, then the player on the given lines.
	static Dictionary<string, string> Run(string user, string config, params string[] lines)
	{
		PlayerRun.NewProfile(user, "FirstRun", false);
		File.Copy(Data(config), Saved(user, "MainMenu.xml"), true);
		return PlayerRun.Run(user, lines.Concat(new[] { "quit" }).ToArray());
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
		return block.Split('\n').FirstOrDefault(l => l.StartsWith("  see MainMenu/" + name + " at "));
	}

	static bool Clickable(string block, string name)
	{
		string line = See(block, name);
		return line != null && line.EndsWith("[click]");
	}

	static int Logged(string block, string prms)
	{
		return block.Split('\n').Count(l => l.Contains("MSG: Log, PRMS: " + prms + ","));
	}

	static string NewUser()
	{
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
			Assert.Equal(1, Logged(run["wait 1.5"], "delayed"));

			// B calls the action "Behind" of the control under it.
			Assert.Contains("SENDER: Under, ACTION: Behind, EXECUTOR: MainMenu, MSG: Log, PRMS: behind-B,", run["click MainMenu/B"]);

			// The message to ProfileNew, sent before it was loaded, waited in the shared queue and runs there when it is shown.
			Assert.Contains("WINDOW: ProfileNew, SENDER: ProfileNew, ACTION: , EXECUTOR: ProfileNew, MSG: Log, PRMS: queued,", run["click MainMenu/C"]);
			Hashtable queue = (Hashtable)Load(Saved(user, "Shared.xml"))["ProfileNew"];
			Assert.Empty((ArrayList)queue["DoMessages"]);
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
			Assert.Equal("a,true,b,true", Control(user, "T")["In"]);
			// Counters for a window not shown wait in its shared section; SetConfig saves the player's values.
			Hashtable shared = (Hashtable)Load(Saved(user, "Shared.xml"))["ProfileNew"];
			Assert.Equal(1, ((Hashtable)shared["EnableCounts"])["Name"]);
			Assert.Equal(-1, ((Hashtable)shared["ZeroCounts"])["Name"]);
			Hashtable player = Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0]);
			Assert.Equal(2, player["Difficulty"]);
			Assert.Equal(false, player["ShowTips"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}
}
