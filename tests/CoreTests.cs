using System.Collections.Generic;
using System.IO;
using Xunit;

// The game's own core: the natural order of an action's messages, the controls driven by the mouse,
// a tween started by an action. tests/data/core/MainMenuTestControls.xml adds to the
// main menu's config a Button, a Checkbox (marker TestCheckMark), a Chip, TestMover and their actions; the test puts
// the result into the profile as the menu's saved config, which BaseControl.LoadConfig reads.
public class CoreTests
{
	static string NewUser()
	{
		// A fresh random folder per test, so the profiles of tests never meet; the finally below
		// deletes it.
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaCore" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		return user;
	}

	// The main menu's config with the test's objects, controls and actions added (merged dict by dict), saved into the
	// profile as the menu's saved config.
	static Dictionary<string, string> RunWithTestMenu(string user, params string[] lines)
	{
		PlayerRun.NewProfile(user);
		PlayerRun.SaveConfig(user, "MainMenu", "core/MainMenuTestControls.xml");
		return PlayerRun.Run(user, lines);
	}

	/// <summary>
	/// The trailing comma bounds the text, so "one" cannot match a longer parameter that starts
	/// with it.
	/// </summary>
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
			// Each command's output is keyed by the command itself; "start" holds what came before
			// the first one.
			var run = RunWithTestMenu(user, "click MainMenu/TestButton", "click MainMenu/TestCheck", "click MainMenu/TestChip",
				"click 300 100", "quit");
			// The check box starts unchecked: its marker is not shown.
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
			// The point 300,100 lands on the check box: the second press sends the same message
			// but hides the marker again.
			Assert.Contains(Sent("TestCheck", "MouseDown", "checked"), run["click 300 100"]);
			Assert.DoesNotContain("see MainMenu/TestCheckMark", run["click 300 100"]);

			Assert.Contains(Sent("TestChip", "MouseDown", "chipdown"), run["click MainMenu/TestChip"]);
			Assert.Contains(Sent("TestChip", "MouseUp", "chipup"), run["click MainMenu/TestChip"]);
			// Clicking the check box must not reach the chip.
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
			// The tween takes 1 s, so it cannot have called back in the click's own frame.
			Assert.DoesNotContain("tween done", run["click MainMenu/TestButton"]);
			Assert.Contains("see MainMenu/TestMover at 700,300", run["wait 1"]);
			Assert.Contains("ACTION: TweenDone, EXECUTOR: MainMenu, MSG: Log, PRMS: tween done", run["wait 1"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}
}
