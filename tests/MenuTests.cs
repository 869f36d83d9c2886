/*
 * Runs the game player on scripted lines (type, click, key, drag, wait, quit) against a fresh
 * temporary user folder, then checks the printed step blocks and the profile and config files the
 * game saved. The constructor makes the folder and Dispose deletes it with everything the player
 * wrote, so no test sees another's profiles. Profiles live under Survey/Players; the one whose
 * file name starts with "_" is active, and its window configs sit in the numbered folder beside
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using ObteRia;
using Xunit;

// The menus, run through the player from the start: the main menu, the profiles (ProfileNew, PlayerRoom), Options,
// Difficulty, ConfirmReplay, Tips, TipsYesNo and GamePause.
public class MenuTests : IDisposable
{
	/// <summary>
	/// A random name per test instance keeps parallel or leftover runs apart.
	/// </summary>
	readonly string user = Path.Combine(Path.GetTempPath(), "ObteRiaMenus" + Path.GetRandomFileName());

	public MenuTests() { Directory.CreateDirectory(user); }

	public void Dispose() { Directory.Delete(user, true); }

	/// <summary>
	/// The game's data folder inside the user folder; Profiles, ActiveProfile and SavedConfig all
	/// build on it.
	/// </summary>
	string Survey { get { return Path.Combine(user, "ObteRia", "Survey"); } }

	// The profile files (Players/[_]<n>_<name>.xml; "_" marks the active one).
	string[] Profiles() { return Directory.GetFiles(Path.Combine(Survey, "Players"), "*.xml"); }

	/// <summary>
	/// Fails the test at once when PList.Load reports an error, since an empty string means the
	/// file parsed.
	/// </summary>
	static Hashtable Load(string file)
	{
		var h = new Hashtable();
		Assert.Equal(string.Empty, PList.Load(file, h));
		return h;
	}

	Hashtable ActiveProfile()
	{
		// Exactly one profile file may carry the "_" mark; Assert.Single fails on none or several.
		string[] active = Array.FindAll(Profiles(), f => Path.GetFileName(f).StartsWith("_"));
		Assert.Single(active);
		return Load(active[0]);
	}

	// A window config of the test data as the profile's saved config of that window.
	void SavedConfig(string data, string window, [CallerFilePath] string src = "")
	{
		// CallerFilePath gives this source file's path, so the data is found beside the tests
		// whatever the working folder; true overwrites a config the game already saved.
		File.Copy(Path.Combine(Path.GetDirectoryName(src), "data", "menus", data), Path.Combine(Survey, "Players", "1", window + ".xml"), true);
	}

	[Fact]
	public void FirstPlayGoesToDifficultyWhoseChoiceIsSavedToTheProfile()
	{
		// Without NewProfile the game starts on ProfileNew, so "type Alice\n" makes the first
		// profile.
		var run = PlayerRun.Run(user, "type Alice\\n", "click MainMenu/Play", "click Difficulty/Expert", "quit");
		Assert.Contains("see Difficulty/Expert", run["click MainMenu/Play"]);
		// Expert is stored as 2, the value the replay test later expects to fall back to 0.
		Assert.Equal(2, ActiveProfile()["Difficulty"]);
	}

	[Fact]
	public void PlayAfterAFinishedGameAsksToReplayAndYesStartsTheSameProfileAnew()
	{
		// NewProfile takes key and value pairs; Finish 1 marks a completed game, which is what
		// makes Play ask for a replay.
		PlayerRun.NewProfile(user, "FirstRun", false, "Finish", 1, "LastWindow", "Loc_001", "Difficulty", 2);
		var run = PlayerRun.Run(user, "click MainMenu/Play", "click ConfirmReplay/Yes", "quit");
		Assert.Contains("see ConfirmReplay/Yes", run["click MainMenu/Play"]);
		Assert.Contains("see Difficulty/Casual", run["click ConfirmReplay/Yes"]);
		// The replay resets the profile in place rather than adding a second one.
		Assert.Single(Profiles());
		Hashtable player = ActiveProfile();
		Assert.Equal(0, player["Finish"]);
		Assert.Equal(true, player["FirstRun"]);
		Assert.Equal(0, player["Difficulty"]);
	}

	[Fact]
	public void ReplayOfOneOfTwoProfilesKeepsTheOtherOne()
	{
		// The leading backspace empties the name field, as the refusal test shows one backspace
		// leaving it empty.
		PlayerRun.Run(user, "type Alice\\n", "click MainMenu/Profiles", "click PlayerRoom/New", "type \\bBob\\n", "quit");
		// The name part is four hex digits per character, so Bob's three letters give twelve
		// digits; "_2" marks the second, active profile.
		string bob = Path.Combine(Survey, "Players", "_2_0042006F0062.xml");
		Hashtable player = Load(bob);
		player["FirstRun"] = false;
		player["Finish"] = 1;
		// Editing the saved file before the next run makes Bob look finished without playing
		// through.
		PList.Save(bob, player, false);
		var run = PlayerRun.Run(user, "click MainMenu/Play", "click ConfirmReplay/Yes", "quit");
		Assert.Contains("see Difficulty/Casual", run["click ConfirmReplay/Yes"]);
		Assert.Equal(2, Profiles().Length);
		// Alice's file keeps no "_" because Bob stayed active, and it still exists after the
		// replay.
		Assert.True(File.Exists(Path.Combine(Survey, "Players", "1_0041006C006900630065.xml")));   // Alice, untouched
		Assert.Equal(0, ActiveProfile()["Finish"]);
		Assert.Contains(Profiles(), f => Path.GetFileName(f).StartsWith("_") && f.EndsWith("_0042006F0062.xml"));
	}

	[Fact]
	public void ProfileNewRefusesAnEmptyAndATakenNameThenCreatesTheNewActiveProfile()
	{
		// Five backspaces later clear the five letters of "A" plus "LICE".
		var run = PlayerRun.Run(user, "type Alice\\n", "click MainMenu/Profiles", "click PlayerRoom/New", "type \\b", "click ProfileNew/Ok",
			"type A", "type LICE\\n", "type \\b\\b\\b\\b\\bBob\\n", "quit");
		Assert.Contains("\"The name is empty\"", run["click ProfileNew/Ok"]);
		// Any key after the empty-name message restores the prompt text.
		Assert.Contains("\"Type a name and press Enter\"", run["type A"]);   // a key puts the prompt back
		// The name check ignores case: "ALICE" is refused while Alice exists.
		Assert.Contains("\"This name is taken\"", run["type LICE\\n"]);
		Assert.Matches("see MainMenu/Helpers/textPlayer at \\S+ \"Bob\"", run["type \\b\\b\\b\\b\\bBob\\n"]);
		Assert.DoesNotContain("see ProfileNew", run["type \\b\\b\\b\\b\\bBob\\n"]);
		Assert.Equal(2, Profiles().Length);
		Assert.Contains(Profiles(), f => Path.GetFileName(f) == "_2_0042006F0062.xml");
	}

	[Fact]
	public void PlayerRoomListsTheProfilesAndTheChosenOneBecomesActive()
	{
		var run = PlayerRun.Run(user, "type Alice\\n", "click MainMenu/Profiles", "click PlayerRoom/New", "type \\bBob\\n",
			"click MainMenu/Profiles", "click PlayerRoom/Player1", "click PlayerRoom/Choose", "quit");
		string list = run["click MainMenu/Profiles"];
		Assert.Matches("see PlayerRoom/Helpers/textPlayer1 at \\S+ \"Alice\"", list);
		Assert.Contains("\"Bob\"", list);
		// The Selected marker starts on the active row and moves 80 px, from 520 to 600, when
		// Player1 is clicked.
		Assert.Contains("see PlayerRoom/Selected at 200,520", list);   // the active one, Bob
		Assert.Contains("see PlayerRoom/Selected at 200,600", run["click PlayerRoom/Player1"]);
		Assert.Matches("see MainMenu/Helpers/textPlayer at \\S+ \"Alice\"", run["click PlayerRoom/Choose"]);
		Assert.Contains(Profiles(), f => Path.GetFileName(f) == "_1_0041006C006900630065.xml");
	}

	[Fact]
	public void DeletingAProfileRemovesItFromTheList()
	{
		var run = PlayerRun.Run(user, "type Alice\\n", "click MainMenu/Profiles", "click PlayerRoom/New", "type \\bBob\\n",
			"click MainMenu/Profiles", "click PlayerRoom/Player1", "click PlayerRoom/Delete", "quit");
		string afterFirst = run["click PlayerRoom/Delete"];
		Assert.DoesNotContain("\"Alice\"", afterFirst);
		// The remaining profile keeps its slot: Bob is still shown as Player2, not renumbered to
		// Player1.
		Assert.DoesNotContain("see PlayerRoom/Player1", afterFirst);
		Assert.Contains("see PlayerRoom/Player2", afterFirst);
		Assert.Single(Profiles());
	}

	[Fact]
	public void DeletingTheLastProfileBringsTheMainMenuWhichAsksForANewOne()
	{
		PlayerRun.NewProfile(user);
		var run = PlayerRun.Run(user, "click MainMenu/Profiles", "click PlayerRoom/Player1", "click PlayerRoom/Delete", "quit");
		// With no profile left, the main menu opens ProfileNew straight away.
		Assert.Contains("see ProfileNew/Ok", run["click PlayerRoom/Delete"]);
		Assert.Empty(Profiles());
	}

	[Fact]
	public void DeletingTheActiveProfileMakesTheOtherActiveAndLogsNoError()
	{
		// the options, once shown, stay loaded with their config in the active profile's folder
		var run = PlayerRun.Run(user, "type Alice\\n", "click MainMenu/Profiles", "click PlayerRoom/New", "type \\bBob\\n",
			"click MainMenu/Options", "click Options/Ok", "click MainMenu/Profiles", "click PlayerRoom/Delete", "quit");
		// Delete with no row clicked removes the active profile, Bob, leaving Alice active.
		Assert.Matches("see MainMenu/Helpers/textPlayer at \\S+ \"Alice\"", run["click PlayerRoom/Delete"]);
		// Options, loaded while Bob was active, must not fail when his folder disappears.
		Assert.DoesNotContain("log Error", run["click PlayerRoom/Delete"]);
	}

	[Fact]
	public void AnAchievementEarnedIsShownOnThePlayerRoomWallOfItsPlayerOnly()
	{
		PlayerRun.NewProfile(user);
		// as a solved mini-game leaves it for the player room (BaseControl.PutMsgToShared)
		var msg = new Hashtable { { "Message", "ShowAchievements" }, { "Parameters", "MG1" } };
		// Shared.xml holds per-window queues of messages that run when that window is shown.
		var shared = new Hashtable { { "PlayerRoom", new Hashtable { { "DoMessages", new ArrayList { msg } } } } };
		PList.Save(Path.Combine(Survey, "Players", "1", "Shared.xml"), shared, false);
		// "click 512 370" and "click 512 371": the main menu's Profiles again, as another player and then as the first one
		var run = PlayerRun.Run(user, "click MainMenu/Profiles", "click PlayerRoom/New", "type \\bBob\\n", "click 512 370",
			"click PlayerRoom/Player1", "click PlayerRoom/Choose", "click 512 371", "quit");
		// The queue belongs to profile 1, so the first PlayerRoom view, as that player, shows the
		// earned wall.
		string wall = run["click MainMenu/Profiles"];
		Assert.Contains("see PlayerRoom/MG1_Enabled at", wall);
		Assert.DoesNotContain("see PlayerRoom/MG1 at", wall);
		Assert.Contains("see PlayerRoom/MG10 at", wall);   // not earned
		Assert.DoesNotContain("see PlayerRoom/MG10_Enabled", wall);
		// As Bob the same badge shows unearned, so achievements are read per player.
		Assert.Contains("see PlayerRoom/MG1 at", run["click 512 370"]);
		Assert.DoesNotContain("see PlayerRoom/MG1_Enabled", run["click 512 370"]);
		Assert.Contains("see PlayerRoom/MG1_Enabled at", run["click 512 371"]);
		// The NewProfile default profile got the achievement written into its own file.
		Hashtable tester = Load(Path.Combine(Survey, "Players", "_1_005400650073007400650072.xml"));
		Assert.Equal(true, ((Hashtable)tester["Achievements"])["MG1"]);
	}

	[Fact]
	public void OptionsAreAppliedAndSavedToTheConfig()
	{
		PlayerRun.NewProfile(user);
		// The drag at y 370 moves the music knob; the drag at y 310 leftward lowers the other
		// volume.
		var run = PlayerRun.Run(user, "click MainMenu/Options", "click Options/CustomCursor", "click Options/FullScreen",
			"drag 400 370 600 370", "drag 600 310 400 310", "click Options/Ok", "quit");
		Assert.Contains("see Options/CustomCursorMark", run["click MainMenu/Options"]);
		Assert.DoesNotContain("see Options/CustomCursorMark", run["click Options/CustomCursor"]);
		Assert.Contains("see Options/MusicKnob at 600,370", run["drag 400 370 600 370"]);
		Assert.DoesNotContain("see Options/", run["click Options/Ok"]);
		Hashtable config = Load(Path.Combine(Survey, "Config.xml"));
		Assert.Equal(false, config["CustomCursor"]);
		Assert.Equal(false, config["FullScreen"]);
		// The precision argument compares after rounding to three decimal places.
		Assert.Equal(0.852f, (float)config["SndMusic"], 3);
		Assert.Equal(0.052f, (float)config["SndEffect"], 3);
	}

	[Fact]
	public void TipsYesNoSavesTheAnswerAndGoesBack()
	{
		PlayerRun.NewProfile(user);
		var run = PlayerRun.Run(user, "click MainMenu/Options", "click Options/Tips", "click TipsYesNo/No", "quit");
		Assert.Contains("see TipsYesNo/No", run["click Options/Tips"]);
		Assert.DoesNotContain("see TipsYesNo", run["click TipsYesNo/No"]);
		Assert.Contains("see Options/Ok", run["click TipsYesNo/No"]);
		Assert.Equal(false, ActiveProfile()["ShowTips"]);
	}

	[Fact]
	public void TheFirstLocationShowsItsFirstTipOnlyWithTheTipsOn()
	{
		// With tips off, Loc_001 shows no tip; the second run turns them on through Options before
		// playing.
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_001", "ShowTips", false);
		Assert.DoesNotContain("see Tips/", PlayerRun.Run(user, "click MainMenu/Play", "wait 2", "quit")["wait 2"]);
		var run = PlayerRun.Run(user, "click MainMenu/Options", "click Options/Tips", "click TipsYesNo/Yes", "click Options/Ok",
			"click MainMenu/Play", "wait 2", "click Loc_001/herb", "quit");
		Assert.Matches("see Tips/border/textTips at \\S+ \"Click the highlighted object\"", run["wait 2"]);
		Assert.Contains("see Tips/Arrow", run["wait 2"]);
		// Clicking the control the tip points at dismisses the tip.
		Assert.DoesNotContain("see Tips/", run["click Loc_001/herb"]);   // the control it points at, clicked
	}

	[Fact]
	public void ATipPointsAtAControlAndClickingItHidesTheTip()
	{
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Nowhere");
		// a window whose control "Tip1" sends ShowTips (number 1, the control Play) as it becomes interactive
		SavedConfig("MainMenuTip.xml", "MainMenu");
		var run = PlayerRun.Run(user, "click MainMenu/Play", "quit");
		// The tip appears before any click, in the start block, because Tip1 sends it when the
		// menu becomes interactive.
		Assert.Matches("see Tips/border/textTips at \\S+ \"Click the highlighted object\"", run["start"]);
		Assert.Contains("see Tips/Arrow", run["start"]);
		Assert.DoesNotContain("see Tips/", run["click MainMenu/Play"]);
		// Tip1 is hidden after its tip is answered.
		Assert.DoesNotContain("see MainMenu/Tip1", run["click MainMenu/Play"]);   // the sender is done
	}

	[Fact]
	public void ASkippableTipSentByTheWindowItselfHidesOnAFarClick()
	{
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Nowhere");
		// the main menu's own BeginInteractive sends ShowTips (number 1, skip): no control is the sender
		PlayerRun.SaveConfig(user, "MainMenu", "menus/MainMenuWindowTip.xml");
		// "click 60 60" hits empty space far from every control, which a skippable tip treats as
		// dismissal.
		var run = PlayerRun.Run(user, "wait 1", "click 60 60", "quit");
		Assert.Contains("see Tips/border/textTips", run["wait 1"]);
		Assert.DoesNotContain("see Tips/", run["click 60 60"]);
		// With no sending control to clear, hiding the tip must still raise no exception.
		Assert.DoesNotContain("Exception", run["click 60 60"]);
	}
}
