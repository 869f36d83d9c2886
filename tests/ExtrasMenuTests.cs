/*
 * Menu windows are tested by driving the player as a separate run with a script of commands. Each
 * test starts from an empty user folder and may first write a profile through PlayerRun.NewProfile
 * or a config edited into the player's folder. PlayerRun.Run then returns the output that followed
 * each command, keyed by that command's text. The asserts look in that output for "see
 * Window/Object" lines, for quoted texts, and for the trailing "[click]" marker on controls that
 * can be clicked. Some tests finally read the saved player file back with PList.Load to check what
 * the game stored.
 */
using System;
using System.Collections;
using System.IO;
using ObteRia;
using Xunit;

// The menu windows Help, Info, Intro, Achievements, TrophyRoom, UpgradeRoom, Extras (+ LockedCE) and StrategyGuide,
// played through the player, each opened by its button: Help, Info and TrophyRoom in the main menu, UpgradeRoom (the purse)
// and StrategyGuide in the HUD of a location.
public class ExtrasMenuTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets its own random folder, created
	/// by the constructor and deleted with everything in it by Dispose.
	/// </summary>
	readonly string user = Path.Combine(Path.GetTempPath(), "ObteRiaExtras" + Path.GetRandomFileName());

	public ExtrasMenuTests()
	{
		Directory.CreateDirectory(user);
	}

	public void Dispose()
	{
		Directory.Delete(user, true);
	}

	/// <summary>
	/// Returns a path in the "1" folder under the first "Players" directory found anywhere below
	/// the user folder. Indexing [0] throws when no such directory exists yet, so every caller runs
	/// PlayerRun.NewProfile first.
	/// </summary>
	string PlayerFile(string name)
	{
		return Path.Combine(Directory.GetDirectories(user, "Players", SearchOption.AllDirectories)[0], "1", name);
	}

	[Fact]
	public void HelpTurnsItsPagesRoundBothWays()
	{
		PlayerRun.NewProfile(user);
		// The second Prev is sent as a screen point rather than a name, so its output gets a key
		// of its own in the returned dictionary. The pages trace 1, then Next to 2, then Prev to
		// 1, then Prev again to 8.
		var run = PlayerRun.Run(user, "click MainMenu/Help", "wait 1", "click Help/Next", "click Help/Prev", "click 312 120",
			"click Help/Close", "quit");
		Assert.Contains("\"Help page 1\"", run["wait 1"]);
		Assert.Contains("\"Help page 2\"", run["click Help/Next"]);
		Assert.Contains("\"Help page 1\"", run["click Help/Prev"]);
		Assert.Contains("\"Help page 8\"", run["click 312 120"]);   // Prev again: before page 1 comes the last page
		Assert.DoesNotContain("see Help/", run["click Help/Close"]);
		Assert.Contains("see MainMenu/Help", run["click Help/Close"]);
	}

	[Fact]
	public void InfoShowsTheCreditsAndOpensTheForumLink()
	{
		PlayerRun.NewProfile(user);
		var run = PlayerRun.Run(user, "click MainMenu/Info", "wait 2", "click Info/Forum", "click Info/Close", "quit");
		Assert.Contains("see Info/creditsBack", run["wait 2"]);
		Assert.Contains("Application.OpenURL: https://example.com/forum", run["click Info/Forum"]);
		Assert.DoesNotContain("see Info/", run["click Info/Close"]);
		Assert.Contains("see MainMenu/Info", run["click Info/Close"]);
	}

	[Fact]
	public void IntroAfterDifficultyPlaysWithSubtitlesThenGoesToTheFirstLocation()
	{
		// With no profile written, the run begins at the name prompt. The doubled backslash passes
		// the two characters \n to the script instead of a real line break.
		var run = PlayerRun.Run(user, "type Tester\\n", "click MainMenu/Play", "click Difficulty/Casual", "wait 1", "wait 10", "quit");
		Assert.Contains("see Intro/1 ", run["wait 1"]);
		Assert.Contains("\"The letter came on a stormy night.\"", run["wait 1"]);
		Assert.DoesNotContain("see Intro/", run["wait 10"]);   // the movie (10 s) ended
		Assert.Contains("see Loc_001/", run["wait 10"]);
		var player = new Hashtable();
		// The player's save is the first file in the folder tree matching "_1_*.xml". After the
		// intro, its FirstRun must hold a boxed false.
		PList.Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0], player);
		Assert.Equal(false, player["FirstRun"]);
	}

	[Fact]
	public void IntroSkipAppearsAfterFiveSecondsAndLeavesAtOnce()
	{
		// NewProfile takes alternating key and value arguments after the folder. Here they skip
		// the first-run prompt and reopen on the Intro.
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Intro");
		// The waits add up to 3 s and then 6.5 s, so the skip text is absent before five seconds
		// and present after them.
		var run = PlayerRun.Run(user, "click MainMenu/Play", "wait 3", "wait 3.5", "click Intro/1/textSkip", "wait 1", "quit");
		Assert.DoesNotContain("textSkip", run["wait 3"]);
		Assert.Contains("see Intro/1/textSkip", run["wait 3.5"]);
		Assert.Contains("see Loc_001/", run["wait 1"]);   // 8 s into a 10 s movie
	}

	[Fact]
	public void AnAchievementPopsUpOverTheConsoleAndGoesAway()
	{
		// The first location, as saved by a game in which its start earns the achievement gameplay12 (the popup waits
		// for the console's inventory: its water stream, a mini-game, was already stopped).
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_001");
		// The project's own Loc_001 config is used as the base for the saved state.
		var loc = new Hashtable();
		PList.Load(Path.Combine(UnityEngine.EngineHost.ProjectRoot, "Load", "Controls", "Loc_001.xml"), loc);
		var stream = ((Hashtable)loc["InterfaceControls"])["stream"] as Hashtable;
		// The stream control is disabled only if the config has one.
		if (stream != null) stream["Enabled"] = false;
		var actions = (Hashtable)loc["Actions"];
		// A new action table is made when the config has no BeginInteractive, so the added message
		// still runs on the location's start.
		var begin = actions["BeginInteractive"] as Hashtable ?? new Hashtable();
		begin["99"] = new Hashtable { { "Message", "AchievementsMessageLink" }, { "Parameters", "gameplay12" } };
		actions["BeginInteractive"] = begin;
		// A copy written into the player's folder is read as the location's saved state, taking
		// the place of the project's file.
		PList.Save(PlayerFile("Loc_001.xml"), loc, false);

		// The popup is visible after 2 s and gone by 6 s in total.
		var run = PlayerRun.Run(user, "click MainMenu/Play", "wait 2", "wait 4", "quit");
		Assert.Contains("see Achievements/gameplay12 ", run["wait 2"]);
		Assert.Contains("\"Achievement: gameplay12\"", run["wait 2"]);
		Assert.DoesNotContain("see Achievements/", run["wait 4"]);
	}

	[Fact]
	public void TrophyRoomPagesWrapAndUnfoundHerbsHaveNoName()
	{
		PlayerRun.NewProfile(user);
		var run = PlayerRun.Run(user, "click MainMenu/TrophyRoom", "wait 1", "click TrophyRoom/Left", "click TrophyRoom/Close", "quit");
		Assert.Contains("\"Found 0/15\"", run["wait 1"]);
		Assert.Contains("see TrophyRoom/herb1 ", run["wait 1"]);
		// Left from the first page wraps to the last one. The missing textRealName shows that
		// herbs not yet found carry no name.
		Assert.Contains("see TrophyRoom/herb15 ", run["click TrophyRoom/Left"]);
		Assert.DoesNotContain("textRealName", run["click TrophyRoom/Left"]);
		Assert.DoesNotContain("see TrophyRoom/", run["click TrophyRoom/Close"]);
		Assert.Contains("see MainMenu/TrophyRoom", run["click TrophyRoom/Close"]);
	}

	[Fact]
	public void TrophyRoomWithoutASavedStateShowsItsFirstPage()
	{
		PlayerRun.NewProfile(user);
		var room = new Hashtable();
		PList.Load(Path.Combine(UnityEngine.EngineHost.ProjectRoot, "Load", "Controls", "TrophyRoom.xml"), room);
		// Without "Saved", the room has no saved state, and it must still open on herb1 and count
		// 0 of 15.
		room.Remove("Saved");
		PList.Save(PlayerFile("TrophyRoom.xml"), room, false);
		var run = PlayerRun.Run(user, "click MainMenu/TrophyRoom", "wait 1", "quit");
		Assert.Contains("\"Found 0/15\"", run["wait 1"]);
		Assert.Contains("see TrophyRoom/herb1 ", run["wait 1"]);
	}

	[Fact]
	public void AHerbFoundInTheFirstLocationIsCountedInTheTrophyRoomAndTheMainMenuShowsNoHud()
	{
		// the location's TrophyRoomMessageLink waits in Shared until the trophy room is loaded
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_001", "ShowTips", false);
		// Escape opens the pause window. Its Main menu button returns to the menu, where the
		// trophy room must then count the one herb clicked.
		var run = PlayerRun.Run(user, "click MainMenu/Play", "wait 2", "click Loc_001/herb", "key Escape", "click GamePause/MainMenu",
			"wait 1", "click MainMenu/TrophyRoom", "quit");
		Assert.DoesNotContain("see Loc_001/herb", run["click Loc_001/herb"]);
		Assert.Contains("see MainMenu/Play", run["wait 1"]);
		Assert.DoesNotContain("see Console/", run["wait 1"]);   // the pause's Main menu sets the HUD's None mode
		Assert.Contains("\"Found 1/15\"", run["click MainMenu/TrophyRoom"]);
		Assert.Contains("see TrophyRoom/herb1 ", run["click MainMenu/TrophyRoom"]);
		Assert.Contains("\"Herb 1\"", run["click MainMenu/TrophyRoom"]);
	}

	[Fact]
	public void UpgradeRoomSellsWhatTheMoneyPaysForAndRefusesTheRest()
	{
		// With Money 100, g0 at 50 is bought and leaves 50. g1 at 100 costs more than the 50 left,
		// so it stays unsold and the count stays "50".
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_001", "Money", 100f, "ShowTips", false);
		var run = PlayerRun.Run(user, "click MainMenu/Play", "wait 2", "click Console/border_Left/btn_Purse", "wait 1",
			"click UpgradeRoom/g0_Enabled", "click UpgradeRoom/g1_Enabled", "click UpgradeRoom/Close", "quit");
		Assert.Contains("textMoneyCount at", run["wait 1"]);
		Assert.Contains("\"100\"", run["wait 1"]);
		Assert.Contains("see UpgradeRoom/g0 ", run["click UpgradeRoom/g0_Enabled"]);   // costs 50
		Assert.Contains("\"50\"", run["click UpgradeRoom/g0_Enabled"]);
		Assert.DoesNotContain("see UpgradeRoom/g1 ", run["click UpgradeRoom/g1_Enabled"]);   // costs 100
		Assert.Contains("\"50\"", run["click UpgradeRoom/g1_Enabled"]);
		Assert.DoesNotContain("see UpgradeRoom/", run["click UpgradeRoom/Close"]);
		Assert.Contains("see Loc_001/", run["click UpgradeRoom/Close"]);
		var player = new Hashtable();
		PList.Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0], player);
		// Assert.Equal compares boxed values here, so it passes only if the save keeps Money as
		// the float 50.
		Assert.Equal(50f, player["Money"]);
	}

	[Fact]
	public void ExtrasLocksUnplayedMiniGamesAndTheDemoLocksTheCollectorsEdition()
	{
		// The Minigames list names Loc_007, so only its mini-game should unlock.
		PlayerRun.NewProfile(user, "FirstRun", false, "Minigames", new ArrayList { "Loc_007" });
		var run = PlayerRun.Run(user, "click MainMenu/Extras", "wait 1", "click Extras/ConceptArtNext", "click Extras/ConceptArtSet",
			"click LockedCE/Ok", "quit");
		Assert.Contains("see Extras/MG2 at 680,560 [click]", run["wait 1"]);   // Loc_007 was played
		// A line ending right after the position carries no "[click]" marker, which means MG1 is
		// locked.
		Assert.Contains("see Extras/MG1 at 600,560\n", run["wait 1"]);
		Assert.Contains("\"2/10\"", run["click Extras/ConceptArtNext"]);
		Assert.Contains("see LockedCE/Ok", run["click Extras/ConceptArtSet"]);   // SETTINGS/Limit: the demo
		Assert.DoesNotContain("see LockedCE", run["click LockedCE/Ok"]);
		Assert.Contains("see Extras/ConceptArtSet", run["click LockedCE/Ok"]);
	}

	[Fact]
	public void ExtrasShowsOneSectionAtATimeAndTheirSetStaysLockedInTheDemo()
	{
		PlayerRun.NewProfile(user);
		var run = PlayerRun.Run(user, "click MainMenu/Extras", "wait 1", "click Extras/Wallpapers", "click Extras/WallpapersPrev",
			"click Extras/Screensavers", "click Extras/ScreensaversNext", "click Extras/Music", "click Extras/MusicSet", "quit");
		Assert.Contains("see Extras/ConceptArtNext", run["wait 1"]);
		Assert.DoesNotContain("see Extras/WallpapersNext", run["wait 1"]);
		// WallpapersPrev from the first wallpaper wraps to the last, 8 of 8.
		Assert.Contains("\"8/8\"", run["click Extras/WallpapersPrev"]);
		Assert.DoesNotContain("see Extras/ConceptArtPlane", run["click Extras/WallpapersPrev"]);
		string screensavers = run["click Extras/ScreensaversNext"];
		// The counter and the absent wallpaper parts together show that opening one section hides
		// the one before.
		Assert.Contains("see Extras/Helpers/textScreensavers at 300,343 \"2/3\"", screensavers);
		Assert.DoesNotContain("textWallpapers", screensavers);
		Assert.DoesNotContain("see Extras/WallpapersPlane", screensavers);
		string music = run["click Extras/Music"];
		Assert.Contains("see Extras/MBord5 at 300,400 [click]", music);
		Assert.DoesNotContain("see Extras/ScreensaversPlane", music);
		Assert.Contains("see LockedCE/Ok", run["click Extras/MusicSet"]);   // SETTINGS/Limit: the demo
	}

	[Fact]
	public void ANewProfileThatVisitedTheExtrasKeepsSavingItsGame()
	{
		// The first run names the profile, visits Extras, then starts a game on Expert and waits
		// long enough to reach the location. The second run checks that Play continues that game.
		PlayerRun.Run(user, "type Tester\\n", "click MainMenu/Extras", "wait 1", "click Extras/Close", "wait 1", "click MainMenu/Play",
			"click Difficulty/Expert", "wait 12", "quit");
		var run = PlayerRun.Run(user, "click MainMenu/Play", "wait 2", "quit");
		Assert.Contains("see Loc_001/", run["wait 2"]);   // the next start goes on with the game
		var player = new Hashtable();
		// This time the search is made only directly inside the Players directory. Expert is
		// stored as the int 2.
		PList.Load(Directory.GetFiles(Directory.GetDirectories(user, "Players", SearchOption.AllDirectories)[0], "_1_*.xml")[0], player);
		Assert.Equal(2, player["Difficulty"]);
	}

	[Fact]
	public void StrategyGuideOpensChaptersTurnsPagesWithinTheDemoAndZooms()
	{
		PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_001", "ShowTips", false);
		var run = PlayerRun.Run(user, "click MainMenu/Play", "wait 2", "click Console/border_Right/btn_StrategyGuide", "wait 1",
			"click StrategyGuide/HomeChapter3", "click StrategyGuide/Right", "click 940 400", "click StrategyGuide/Plane1",
			"click StrategyGuide/Close", "quit");
		// Chapter 3 shows "[click]" while chapter 4 at 480 does not, because it lies past the
		// demo's limit.
		Assert.Contains("see StrategyGuide/HomeChapter3 at 512,525 [click]", run["wait 1"]);
		Assert.Contains("see StrategyGuide/HomeChapter4 at 512,480\n", run["wait 1"]);   // past the demo
		Assert.Contains("\"5/6\"", run["click StrategyGuide/HomeChapter3"]);
		Assert.Contains("\"Chapter 3\"", run["click StrategyGuide/HomeChapter3"]);
		Assert.Contains("\"Guide page 5\"", run["click StrategyGuide/HomeChapter3"]);
		Assert.Contains("\"6/6\"", run["click StrategyGuide/Right"]);
		// The second Right is sent as a screen point. From 6 of 6 it wraps to 1 of 6, since the
		// demo allows no page beyond 6.
		Assert.Contains("\"1/6\"", run["click 940 400"]);   // the demo ends before chapter 4 (page 7)
		Assert.Contains("see StrategyGuide/Plane1 at 512,419", run["click StrategyGuide/Plane1"]);
		Assert.DoesNotContain("see StrategyGuide/", run["click StrategyGuide/Close"]);
		Assert.Contains("see Loc_001/", run["click StrategyGuide/Close"]);
	}
}
