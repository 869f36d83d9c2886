using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObteRia;
using Xunit;

// Mini-games, part 1: each game played from its window through the real moves (clicks and drags) to its
// solved state, and the MGActions paths every game shares (skip, reset, a solved game read back from its config).
public class MiniGames1Tests
{
	// What a run leaves in the user folder: the window's saved config, the PLAYER profile, the Shared table.
	class Played
	{
		/// <summary>
		/// Keyed by line text, so a line played more than once has a single entry.
		/// </summary>
		public Dictionary<string, string> Blocks;
		public Hashtable Config, Player, Shared;
		/// <summary>
		/// Throws if the window saved no "Saved" table, because indexing the null cast fails.
		/// </summary>
		public Hashtable MiniGame { get { return (Hashtable)((Hashtable)Config["Saved"])["MiniGame"]; } }
	}

	// A player who got as far as the window: Play shows it, then the moves are played.
	static Played Play(string window, IEnumerable<string> moves, Action<string> beforeRun = null)
	{
		// A fresh, randomly named user folder per run, so runs share no profile; the finally below
		// deletes it.
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaMG1" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			// LastWindow makes the Play click lead straight to this window.
			PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", window);
			string players = Directory.GetDirectories(user, "Players", SearchOption.AllDirectories)[0];
			// The hook gets the player's folder "1" before the run, so a test can put a saved
			// config there for the window to load.
			if (beforeRun != null) beforeRun(Path.Combine(players, "1"));
			var lines = new List<string> { "click MainMenu/Play", "wait 2" };
			lines.AddRange(moves);
			// Lets the last moves' animations and saves finish before quit; several tests read
			// this block as the final state.
			lines.Add("wait 3");
			lines.Add("quit");
			var played = new Played { Blocks = PlayerRun.Run(user, lines.ToArray()) };
			Assert.Contains("see " + window + "/", played.Blocks["wait 2"]);
			// Every file is read here inside the try, before the finally removes the folder.
			played.Config = Load(Path.Combine(players, "1", window + ".xml"));
			played.Shared = Load(Path.Combine(players, "1", "Shared.xml"));
			played.Player = Load(Directory.GetFiles(players, "_1_*.xml")[0]);
			return played;
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	static Hashtable Load(string file)
	{
		var h = new Hashtable();
		PList.Load(file, h);
		return h;
	}

	// The solved game: Solved (not skipped) saved in its config, its LocationSolved action run (it puts "<window>Solved"
	// into the Shared table of the window it reports to), and the game counted for the extras and the MG1 achievement
	// (MGActions counts no zoom window).
	static Played AssertSolved(Played p, string window, string reportsTo = "GameMap")
	{
		Assert.True((bool)p.MiniGame["Solved"]);
		Assert.False((bool)p.MiniGame["Skiped"]);
		Assert.True(((Hashtable)p.Shared[reportsTo]).Contains(window + "Solved"));
		// A profile with no Minigames entry reads as an empty list, so a zoom window passes the
		// check below.
		var minigames = (p.Player["Minigames"] as ArrayList ?? new ArrayList()).Cast<string>();
		var achievements = (Hashtable)p.Player["Achievements"];
		bool counted = !window.Contains("zoom");
		Assert.Equal(counted, minigames.Contains(window));
		// The profile is fresh and only this game was solved, so the counter is 1 if counted, else
		// 0.
		Assert.Equal(counted ? 1 : 0, (int)achievements["MGCounter"]);
		Assert.Equal(counted, (bool)achievements["MG1"]);
		return p;
	}

	static IEnumerable<string> Repeat(string line, int times) { return Enumerable.Repeat(line, times); }

	[Fact]
	public void Loc012_LightsOut_EveryButtonOnceTurnsAllGreen()
	{
		// each click turns its row and column; all 16 start red, clicking every one once turns each 7 times
		var moves = Enumerable.Range(0, 16).Select(i => "click " + (362 + i % 4 * 100) + " " + (534 - i / 4 * 100));
		var p = AssertSolved(Play("Loc_012", moves), "Loc_012");
		Assert.Contains("see Loc_012/GreenGB16", p.Blocks["wait 3"]);
		Assert.DoesNotContain("see Loc_012/RedGB", p.Blocks["wait 3"]);
	}

	[Fact]
	public void Loc030_VesselsPouredToTheirMarks()
	{
		var moves = new List<string>();
		// Each press is followed by a 2 s wait, so one pour ends before the next starts.
		Action<string> m = s => { moves.Add("click Loc_030/" + s); moves.Add("wait 2"); };
		// pair 1 (3 and 5 -> 3, 4): fill 5, pour, empty 3, pour, fill 5, pour
		foreach (string s in new[] { "Green5", "OneUp", "Red1", "OneUp", "Green5", "OneUp" }) m(s);
		// pair 2 (6 and 4 -> 4, 4); pair 3 (9 and 7 -> 9, 4); pair 4 (7 and 5 -> 1, 5)
		foreach (string s in new[] { "Green6", "TwoUp", "Green6" }) m(s);
		foreach (string s in new[] { "Green3", "ThreeDo", "Red7", "ThreeDo", "Green3", "ThreeDo", "Red7", "ThreeDo", "Green3" }) m(s);
		foreach (string s in new[] { "Green8", "FourUp", "Green8", "FourUp", "Red4", "FourUp", "Green8", "FourUp", "Red4", "FourUp", "Green8" }) m(s);
		var p = AssertSolved(Play("Loc_030", moves), "Loc_030");
		// Final ChipsCurrPos in vessel order: the pairs above give 3 4, 9 1, 4 4, 4 5.
		Assert.Equal(new[] { 3, 4, 9, 1, 4, 4, 4, 5 }, ((ArrayList)p.MiniGame["ChipsCurrPos"]).Cast<int>());
		Assert.Contains("see Loc_030/Light8", p.Blocks["wait 3"]);
	}

	[Fact]
	public void Loc002_RailYard_ChipsSwitchedBackToTheirTracks()
	{
		// Blue3 and Green3 start on each other's track; the levers route the junctions, the buttons push
		var p = AssertSolved(Play("Loc_002", new[] {
			"click Loc_002/Bt1", "wait 2",                                           // Green3 out to the end slot
			"click Loc_002/One2", "click Loc_002/One3", "click Loc_002/Bt2", "wait 2",  // Blue3 over to the blue track
			"click Loc_002/One1", "click Loc_002/One2", "click Loc_002/Bt5", "wait 2" }), "Loc_002");
		// Chip positions are stored as "x, y, z" strings; slot 5 is the one Blue3 ends on.
		Assert.Equal("425.5, 390.5, 350", ((ArrayList)p.MiniGame["ChipsCurrPos"])[5]);
	}

	[Fact]
	public void Loc015_CoinsTiltedIntoTheHoleOnThreeLevels()
	{
		var p = AssertSolved(Play("Loc_015", new[] {
			"click Loc_015/Handle", "wait 8",
			"click Loc_015/DownBtn", "wait 1.5", "click Loc_015/TopBtn", "wait 8",
			"click Loc_015/LeftBtn", "wait 1.5", "click Loc_015/RightBtn", "wait 8",
			"click Loc_015/DownBtn", "wait 1.5", "click Loc_015/DownBtn", "wait 6" }), "Loc_015");
		Assert.Equal(0, (int)p.MiniGame["CurLevel"]);   // its final move rolls the drum back to 0
		Assert.Contains("see Loc_015/Sprite at 520,185", p.Blocks["wait 2"]);   // a drum, over the drum art scroll3
		// No block of the whole run may log an exception.
		Assert.DoesNotContain(p.Blocks.Values, b => b.Contains("log Exception"));
	}

	[Fact]
	public void Loc019_RowsSlidIntoBothPatterns_TheHandleReportsTheSolve()
	{
		// its own win check is always false: the handle shown after stage 2 runs LocationSolved from its config
		var p = Play("Loc_019", new[] {
			"click Loc_019/R3", "wait 1", "click Loc_019/R4", "wait 1", "click Loc_019/R4", "wait 8",
			"click Loc_019/B4", "wait 1", "click Loc_019/R6", "wait 1", "click Loc_019/R7", "wait 2",
			"click Loc_019/HandleGo" });
		Assert.True((bool)p.MiniGame["Solved1"]);
		Assert.Contains("see Loc_019/Lamp2", p.Blocks["click Loc_019/HandleGo"]);
		Assert.True(((Hashtable)p.Shared["GameMap"]).Contains("Loc_019Solved"));
		// Solved may be absent or false here; only the handle's LocationSolved is asserted.
		Assert.False(p.MiniGame.Contains("Solved") && (bool)p.MiniGame["Solved"]);
	}

	[Fact]
	public void Loc025_DialsSetSoTheBallRunsThroughToTheExit()
	{
		// dial 1 starts at 3, the others at 1; times 4,6,9,12,3,6,8,12,1,4,2 let the ball pass every station
		int[] clicks = { 1, 5, 8, 11, 2, 5, 7, 11, 0, 3, 1 };
		// Dial i is clicked clicks[i] times: dial 1 goes 3 + 1 = 4, dial 2 goes 1 + 5 = 6, dial 9
		// with 0 clicks stays at 1.
		var moves = clicks.SelectMany((n, i) => Repeat("click Loc_025/Man" + (i + 1), n)).ToList();
		moves.Add("click Loc_025/StartGo");
		// Five 5 s waits, 25 s in all, for the ball to run every station.
		moves.AddRange(Repeat("wait 5", 5));
		var p = AssertSolved(Play("Loc_025", moves), "Loc_025");
		Assert.Equal(new[] { 4, 6, 9, 12, 3, 6, 8, 12, 1, 4, 2 }, ((ArrayList)p.MiniGame["ManCurrPos"]).Cast<int>());
	}

	[Fact]
	public void Loc028_MouseEatsAllCheeseBeforeTheGatesClose()
	{
		// The route revisits points 1, 10 and 17; the cheese table pairs a point with the cheese
		// picked up there.
		int[] path = { 3, 2, 1, 14, 1, 15, 13, 12, 10, 19, 10, 9, 17, 16, 17, 8, 7, 18 };
		var cheese = new Dictionary<int, int> { { 17, 1 }, { 19, 2 }, { 16, 3 }, { 14, 4 }, { 15, 5 }, { 18, 6 } };
		var moves = new List<string>();
		foreach (int point in path)
		{
			moves.Add("click Loc_028/Point" + point);
			moves.Add("wait 3");
			int c;
			// Remove makes each cheese clicked only on the first visit to its point, e.g. C1 at
			// the first 17 only.
			if (cheese.TryGetValue(point, out c) && cheese.Remove(point)) moves.Add("click Loc_028/C" + c);
		}
		var p = AssertSolved(Play("Loc_028", moves), "Loc_028");
		Assert.Equal(18, (int)p.MiniGame["CurPoint"]);
	}

	[Fact]
	public void Loc004Zoom6_ClockHandsDraggedToTheTime_NotCountedAsAZoom()
	{
		// each hand taken and drawn toward its mark (from the dial's centre 501,429): it follows the cursor and snaps to the
		// mark on the cursor's side
		string hour = "drag 486 466 466 357", minute = "drag 511 488 581 489";
		// A zoom reports to its location (Loc_004), not to GameMap, and is not counted.
		var p = AssertSolved(Play("Loc_004_zoom6", new[] { hour, "wait 1", minute }), "Loc_004_zoom6", "Loc_004");
		Assert.Contains("see Loc_004_zoom6/LookAtAnchorH/arrow2_1 at 483,393", p.Blocks[hour]);
		Assert.Contains("see Loc_004_zoom6/LookAtAnchorM/arrow1_1 at 549,465", p.Blocks[minute]);
		Assert.Equal(282f, (float)p.MiniGame["PosH"], 1);
		Assert.Equal(107f, (float)p.MiniGame["PosM"], 1);
	}

	/// <summary>
	/// Chip names in tray order; Cells007 holds the row and column each of them goes to, by the
	/// same index.
	/// </summary>
	static readonly string[] Chips007 = { "BA", "BP", "BT", "BY", "GC", "GK", "GP", "GY", "PA", "PK", "PT", "PY", "RA", "RC", "RK", "RT", "WC", "WK", "WY", "YA", "YP", "YK" };
	static readonly int[,] Cells007 = { { 6, 1 }, { 5, 2 }, { 4, 1 }, { 6, 2 }, { 5, 5 }, { 6, 5 }, { 6, 4 }, { 5, 6 }, { 1, 3 }, { 1, 2 }, { 2, 2 }, { 2, 1 },
		{ 2, 5 }, { 1, 6 }, { 3, 6 }, { 1, 5 }, { 4, 2 }, { 2, 3 }, { 3, 3 }, { 5, 4 }, { 3, 5 }, { 4, 4 } };
	/// <summary>
	/// The first 11 chips sit in two left columns (x 100 or 170), the rest in two right ones (x 840
	/// or 910), rows from y 650 down by 50: i = 3 gives "170 600", i = 21 gives "840 400".
	/// </summary>
	static string Tray007(int i) { return i < 11 ? (100 + 70 * (i % 2)) + " " + (650 - 50 * (i / 2)) : (840 + 70 * ((i - 11) % 2)) + " " + (650 - 50 * ((i - 11) / 2)); }
	/// <summary>
	/// Column c gives x 400 + 50(c - 1), row r gives y 600 - 50(r - 1): (1, 1) is "400 600", (6, 5)
	/// is "600 350".
	/// </summary>
	static string Cell007(int r, int c) { return (400 + 50 * (c - 1)) + " " + (600 - 50 * (r - 1)); }

	[Fact]
	public void Loc007_LetterChipsPlacedOnTheirColoursWithoutRepeats()
	{
		// a chip is picked with one click and put with the next; 22 chips fill the board around the 14 fixed ones
		var moves = Enumerable.Range(0, 22).SelectMany(i => new[] { "click " + Tray007(i), "click " + Cell007(Cells007[i, 0], Cells007[i, 1]) }).ToList();
		moves.Add("wait 8");
		var p = AssertSolved(Play("Loc_007", moves), "Loc_007");
		Assert.Contains("see Loc_007/Unlock", p.Blocks["wait 8"]);   // its final move runs ActionStartUnlock
	}

	// The shared MGActions paths, through the HUD's mini-game console.

	[Fact]
	public void Skip_TheConsoleSkipSolvesTheGameAsSkipped_CountedForTheExtrasButNotTheAchievements()
	{
		// the skip button charges for 90 s in a mini-game, then sends QuickSolve; Loc012 turns all its lights on
		var p = Play("Loc_012", new[] { "click 362 534", "wait 100", "click Console/border_Right/btn_Hint", "wait 1" });
		// The wait of 100 s above outlasts the 90 s charge of the skip button.
		Assert.True((bool)p.MiniGame["Solved"]);
		Assert.True((bool)p.MiniGame["Skiped"]);
		Assert.True(((Hashtable)p.Shared["GameMap"]).Contains("Loc_012Solved"));
		Assert.Contains("Loc_012", ((ArrayList)p.Player["Minigames"]).Cast<string>());
		// A skipped game is listed in Minigames but adds nothing to MGCounter or MG1.
		Assert.Equal(0, (int)((Hashtable)p.Player["Achievements"])["MGCounter"]);
		Assert.False((bool)((Hashtable)p.Player["Achievements"])["MG1"]);
		Assert.DoesNotContain("see Loc_012/RedGB", p.Blocks["wait 1"]);
	}

	[Fact]
	public void Reset_TheConsoleResetPutsTheGameBackToItsStartAndSavesIt()
	{
		var p = Play("Loc_030", new[] { "click Loc_030/Green5", "click Loc_030/OneUp", "wait 2",
			"click Console/border_MiniGame/btn_Reset/btn_Active_Reset" });
		// Reset puts all eight vessels back to 0.
		Assert.Equal(new int[8], ((ArrayList)p.MiniGame["ChipsCurrPos"]).Cast<int>());
		Assert.False((bool)p.MiniGame["Solved"]);
		Assert.Contains("see Loc_030/Power1 at 170,437", p.Blocks["wait 3"]);   // OneUp back at its bottom mark
	}

	[Fact]
	public void ReadBack_ASolvedGameSavedInItsConfigShowsSolved_TakesNoMoves_AndReportsAgain()
	{
		// the profile's saved Loc_030: all vessels at their marks, Solved
		var p = Play("Loc_030", new[] { "click Loc_030/Red3" }, dir =>
		{
			// Walks up from the test binaries until the game's Load/Controls/Loc_030.xml is found;
			// past the root GetDirectoryName gives null and Path.Combine throws.
			string root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Load", "Controls", "Loc_030.xml"))) root = Path.GetDirectoryName(root);
			var config = Load(Path.Combine(root, "Load", "Controls", "Loc_030.xml"));
			var miniGame = new Hashtable { { "ChipsCurrPos", new ArrayList { 3, 4, 9, 1, 4, 4, 4, 5 } }, { "Solved", true }, { "Skiped", false } };
			// The window's own config with a Saved.MiniGame already solved, written into the
			// profile before the run.
			config["Saved"] = new Hashtable { { "MiniGame", miniGame } };
			PList.Save(Path.Combine(dir, "Loc_030.xml"), config, false);
		});
		Assert.Contains("see Loc_030/Power3 at 630,564", p.Blocks["wait 2"]);
		Assert.Contains("see Loc_030/Power3 at 630,564", p.Blocks["wait 3"]);   // the click on Red3 did not empty it
		Assert.Equal(new[] { 3, 4, 9, 1, 4, 4, 4, 5 }, ((ArrayList)p.MiniGame["ChipsCurrPos"]).Cast<int>());
		// A game read back as solved still reports LocationSolved and is counted.
		AssertSolved(p, "Loc_030");
	}

	// Rules and branches the games rest on.

	[Fact]
	public void Loc002_SkipWithAChipInAnEndSlot_SavesEveryChipOnItsSolutionSlot()
	{
		// Green3 pushed out to end slot 1 first; the skip fades every chip onto its own track slot and saves that
		var p = Play("Loc_002", new[] { "click Loc_002/Bt1", "wait 100", "click Console/border_Right/btn_Hint" });
		Assert.True((bool)p.MiniGame["Skiped"]);
		// Skipping saves all nine chips on their solution slots, the one pushed to an end slot
		// included.
		Assert.Equal(new[] { "209, 421, 270", "250.5, 448.5, 280", "294, 476.5, 290", "342.5, 337, 330", "384, 365, 340",
			"425.5, 390.5, 350", "479.5, 254.5, 300", "522, 282, 310", "562.5, 308.5, 320" }, ((ArrayList)p.MiniGame["ChipsCurrPos"]).Cast<string>());
	}

	[Fact]
	public void Loc025_DialsLeftAtTheStart_TheBallDropsIntoAHoleAndComesBack()
	{
		var p = Play("Loc_025", new[] { "click Loc_025/StartGo", "wait 3.2", "wait 5" });
		Assert.Contains("see Loc_025/ballRotate at 157,372", p.Blocks["wait 3.2"]);    // station 2 is not working: its hole
		Assert.Contains("see Loc_025/ballRotate at 109,258", p.Blocks["wait 5"]);   // back at the start
		Assert.Contains("see Loc_025/StartGo at 60,258 [click]", p.Blocks["wait 5"]);
		// GameMap is missing from Shared altogether, since nothing reported to it.
		Assert.False(p.Shared.Contains("GameMap"));   // no LocationSolved
		Assert.Empty((ArrayList)p.Player["Minigames"]);
	}

	[Fact]
	public void Loc007_AChipOnAnotherColourOrRepeatingALetterGoesBack()
	{
		var p = Play("Loc_007", new[] {
			"click " + Tray007(0), "click " + Cell007(1, 2), "wait 1",     // blue A on a pink cell
			"click " + Tray007(8), "click " + Cell007(1, 2), "wait 1.5",   // pink A where column 2 has a fixed A
			"click " + Tray007(8), "click " + Cell007(1, 3) });            // pink A on its cell
		// The player prints positions as "x,y", hence the space swapped for a comma.
		Assert.Contains("see Loc_007/BA at " + Tray007(0).Replace(' ', ','), p.Blocks["wait 1"]);
		Assert.Contains("see Loc_007/PA at " + Tray007(8).Replace(' ', ','), p.Blocks["wait 1.5"]);
		Assert.Contains("see Loc_007/PA at " + Cell007(1, 3).Replace(' ', ','), p.Blocks["wait 3"]);
		Assert.False((bool)p.MiniGame["Solved"]);
	}

	[Fact]
	public void Loc007_AChipDroppedOffTheBoardThenOnAnotherChip_SendsThatChipToTheTray()
	{
		// PK on (1,2), PT on (2,2); PK dropped off the board goes back; PK from the tray onto PT: PT goes to the tray, not to (1,2)
		var p = Play("Loc_007", new[] {
			"click " + Tray007(9), "click " + Cell007(1, 2), "wait 1", "click " + Tray007(10), "click " + Cell007(2, 2), "wait 1",
			"click " + Cell007(1, 2), "click 760 450", "wait 1", "click " + Tray007(9), "click " + Cell007(2, 2) });
		Assert.Contains("see Loc_007/PK at " + Cell007(2, 2).Replace(' ', ','), p.Blocks["wait 3"]);
		Assert.Contains("see Loc_007/PT at " + Tray007(10).Replace(' ', ','), p.Blocks["wait 3"]);
	}

	[Fact]
	public void Loc028_TheLastFlagOfAGateClosesIt_TheMouseCannotGoBack()
	{
		// gate 2-3 has one flag: passing it once closes it
		var p = Play("Loc_028", new[] { "click Loc_028/Point3", "wait 2.5", "click Loc_028/Point2", "wait 2.6", "click 690 215" });
		// The mouse stays at point 2 and point 3 is no longer offered.
		Assert.Contains("see Loc_028/Doc11", p.Blocks["wait 2.6"]);
		Assert.DoesNotContain("see Loc_028/Point3", p.Blocks["wait 2.6"]);
		Assert.Equal(2, (int)p.MiniGame["CurPoint"]);
	}
}
