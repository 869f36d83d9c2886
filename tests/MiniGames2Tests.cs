using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObteRia;
using Xunit;

// Mini-games, part 2: each game played from its window through the real moves to its solved state.
public class MiniGames2Tests
{
	// Plays the window reached as the saved LastWindow through the moves (after its opening settles); returns what the player
	// saw after each line, the window's saved MiniGame table, the profile's Shared table and the PLAYER table.
	static (Dictionary<string, string> run, Hashtable miniGame, Hashtable shared, Hashtable player) Play(string window, IEnumerable<string> moves)
	{
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaMG2" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", window);
			var lines = new List<string> { "click MainMenu/Play", "wait 2" };
			lines.AddRange(moves);
			// A last wait so animations and saves finish before quit.
			lines.Add("wait 4");
			lines.Add("quit");
			var run = PlayerRun.Run(user, lines.ToArray());
			Assert.Contains("see " + window + "/", run["wait 2"]);

			// Read after the run but inside the try, before the folder is deleted.
			string players = Directory.GetDirectories(user, "Players", SearchOption.AllDirectories)[0];
			var config = Load(Path.Combine(players, "1", window + ".xml"));
			var miniGame = (Hashtable)((Hashtable)config["Saved"])["MiniGame"];
			return (run, miniGame, Load(Path.Combine(players, "1", "Shared.xml")), Load(Directory.GetFiles(players, "_1_*.xml")[0]));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	// A solved game leaves Solved (not skipped) in its config, has run its LocationSolved action (which puts "<window>Solved"
	// into the Shared table of parent), and is counted for the extras (PLAYER/Minigames) unless it is a zoom (MGActions skips those).
	static Hashtable Solve(string window, string parent, IEnumerable<string> moves)
	{
		var r = Play(window, moves);
		Assert.True((bool)r.miniGame["Solved"]);
		Assert.False((bool)r.miniGame["Skiped"]);
		Assert.True(((Hashtable)r.shared[parent]).Contains(window + "Solved"));
		var minigames = r.player["Minigames"] as ArrayList;
		// A zoom may leave no Minigames list at all; a missing list passes.
		if (window.Contains("zoom")) Assert.True(minigames == null || !minigames.Contains(window));
		else Assert.Contains(window, minigames.Cast<string>());
		return r.miniGame;
	}

	static Hashtable Load(string file)
	{
		var h = new Hashtable();
		PList.Load(file, h);
		return h;
	}

	[Fact]
	public void Loc054Zoom1_FiveSymbolLockTurnedToCEverywhere()
	{
		// start: A B D A B; each click advances its slot A->B->C->D->A
		Solve("Loc_054_zoom1", "Loc_054", new[] {
			"click Loc_054_zoom1/A1", "click Loc_054_zoom1/B1", "click Loc_054_zoom1/B2", "click Loc_054_zoom1/D3",
			"click Loc_054_zoom1/A3", "click Loc_054_zoom1/B3", "click Loc_054_zoom1/A4", "click Loc_054_zoom1/B4",
			"click Loc_054_zoom1/B5" });
	}

	[Fact]
	public void Loc102Zoom1_ButtonsPressedInTheKeyOrder()
	{
		var saved = Solve("Loc_102_zoom1", "Loc_102", new[] {
			"click Loc_102_zoom1/K2", "click Loc_102_zoom1/K5", "click Loc_102_zoom1/K3",
			"click Loc_102_zoom1/K6", "click Loc_102_zoom1/K4", "click Loc_102_zoom1/K1" });
		// Btns keeps the presses in the order made.
		Assert.Equal(new[] { "K2", "K5", "K3", "K6", "K4", "K1" }, ((ArrayList)saved["Btns"]).Cast<string>());
	}

	[Fact]
	public void Loc047Zoom4_SixSwitchesSet()
	{
		// pairs 1, 4, 6 must show On (R1, R7, R11), pairs 2, 3, 5 Off; start: pair 2 and 6 On, the rest Off
		Solve("Loc_047_zoom4", "Loc_047", new[] { "click Loc_047_zoom4/R2", "click Loc_047_zoom4/R3", "click Loc_047_zoom4/R8" });
	}

	[Fact]
	public void Loc056_ValvesSwappedThenOpenedGiveEveryJetThree()
	{
		// powers 1 1 -1 1 -1 1 -1 1: swapping valves 1-3, 2-7, 5-6 gives every jet 3; the valve (parameter "2") runs the check
		var saved = Solve("Loc_056", "Loc_055", new[] {
			"click Loc_056/Collider1", "click Loc_056/Collider3", "click Loc_056/Collider2", "click Loc_056/Collider7",
			"click Loc_056/Collider5", "click Loc_056/Collider6", "wait 0.5", "click Loc_056/Valve", "wait 3" });
		// Starting from 1 1 -1 1 -1 1 -1 1, swapping 1-3 gives -1 1 1 1 -1 1 -1 1, 2-7 gives -1 -1
		// 1 1 -1 1 1 1, and 5-6 gives the list below.
		Assert.Equal(new[] { -1, -1, 1, 1, 1, -1, 1, 1 }, ((ArrayList)saved["ManCurrPos"]).Cast<int>());
	}

	[Fact]
	public void Loc053_PipeTilesTurnedUntilEveryTileIsStraight()
	{
		// start turns (x -90): R1 1, R3 3, R6 2, R9 1, R11 1, R12 2, R15 1, R16 3; R3 R5 R8 R9 R12 may also stand at 180
		var moves = new List<string>();
		// The prefix before the slash is the box; clicks per tile come to (4 - start) % 4, e.g. R1
		// from 1 takes 3. R9 takes one click to 180 and R12 none, since both may stand at 180.
		foreach (string r in new[] { "1/R1", "1/R1", "1/R1", "2/R3", "1/R6", "1/R6", "3/R9", "4/R11", "4/R11", "4/R11", "4/R15", "4/R15", "4/R15", "4/R16" })
		{
			moves.Add("click Loc_053/Box" + r);
			moves.Add("wait 1.8");
		}
		var saved = Solve("Loc_053", "Loc_052", moves);
		// Index 8 is R9, left at 180.
		Assert.Equal(180f, (float)((ArrayList)saved["ChipsCurrPos"])[8]);
	}

	[Fact]
	public void Loc040_FiveLensesCarriedFromRedToGreenByTheHanoiRule()
	{
		// the cover (AllBlock) switches the lenses on; then each move is two presses: take from a column, drop on another
		var moves = new List<string> { "click Loc_040/AllBlock", "wait 2" };
		// 31 moves, the 2^5 - 1 needed for five lenses; in each pair the first digit is the source
		// column, the second the target.
		foreach (string m in "12 13 23 12 31 32 12 13 23 21 31 23 12 13 23 12 31 32 12 31 23 21 31 32 12 13 23 12 31 32 12".Split(' '))
		{
			moves.AddRange(new[] { "click Loc_040/Button" + m[0], "wait 1.8", "click Loc_040/Button" + m[1], "wait 1.8" });
		}
		var saved = Solve("Loc_040", "Loc_039", moves);
		// Every lens ends in the green column, at x 512.
		Assert.All(((ArrayList)saved["ChipsCurrPos"]).Cast<string>(), p => Assert.StartsWith("512,", p));
	}

	[Fact]
	public void Loc035_KeysSlidOntoTheirFiveLocks()
	{
		// each drag from a piece's centre, diagonal: (+x,+y) right, (-x,-y) left, (-x,+y) up a row, (+x,-y) down a row
		var saved = Solve("Loc_035", "Loc_034", "drag 769.5 460.5 799.5 490.5|drag 664 406.5 694 436.5|drag 347 459 317 429|drag 453 406 423 436|drag 557.5 353 527.5 383|drag 505.5 488.5 535.5 458.5|drag 347 459 377 489|drag 453 406 423 436|drag 610.25 434.25 580.25 404.25|drag 769.5 460.5 739.5 430.5|drag 664 406.5 634 436.5|drag 876.5 514.5 846.5 484.5|drag 769.5 460.5 739.5 430.5|drag 716.5 542.5 746.5 512.5|drag 614.75 597 644.75 567|drag 454.5 515 484.5 545|drag 556.5 462 526.5 492|drag 561 570 591 600|drag 454.5 515 484.5 545|drag 347 459 377 489|drag 454.5 515 484.5 485|drag 241 404 271 434|drag 399.5 324.25 369.5 354.25".Split('|'));
		// The first four characters are the "row, col" of keys 0, 1, 6 and 8.
		Assert.Equal(new[] { "1, 0", "1, 2", "0, 1", "1, 3" },
			new[] { 0, 1, 6, 8 }.Select(i => ((string)((ArrayList)saved["ChipsCurrPos"])[i]).Substring(0, 4)));
	}

	[Fact]
	public void Loc049_BallLedThroughTheFoggedMazeFromInToOut()
	{
		// any ChipMouseDown starts the game; then only neighbours of the ball's point take a click
		var moves = new List<string> { "click Loc_049/Start" };
		foreach (string p in "p66 p53 p37 p24 p38 p12 p2 p3 p13 p14 p4 p16 p30 p33 p49 p63 p50 p34 p21 p32 p18 p7 p19 p8 p10 out".Split(' '))
		{
			moves.Add("click Loc_049/" + p);
			moves.Add("wait 0.7");
		}
		var saved = Solve("Loc_049", "Loc_048", moves);
		Assert.Equal("950,650,700", saved["CurPos"]);
	}

	[Fact]
	public void Loc050Zoom2_ThreeDialsDraggedRoundToZero()
	{
		// dials at -60, 60, 120 degrees (radius 60 around 312/512/712, 420); a drag turns a dial by the angle it sweeps
		var saved = Solve("Loc_050_zoom2", "Loc_050", new[] { "drag 372 420 342 472", "drag 542 472 572 420", "drag 682 472 772 420" });
		Assert.Equal(0f, (float)saved["AngleRoll1"]);
	}

	[Fact]
	public void Loc057_TeslaChipsPlacedUntilEveryTerminalTakesABolt()
	{
		// a click takes a chip from the tray, the next drops it: blue on the blue plane, red on the red, Double on either;
		// each chip shoots one bolt to each terminal group within the wave radius (100), Double and energised reds two
		var moves = new List<string>();
		// Each entry is "chip x y": a click on the chip, then one on the drop point.
		foreach (string m in "Red3 160 280|Energy1 200 360|Red4 320 280|Red1 160 540|Red2 320 540|Red5 440 410|Energy2 440 330|Double 880 410|Blue1 600 540|Blue2 760 540|Blue3 600 280|Blue4 760 280".Split('|'))
		{
			string[] p = m.Split(' ');
			moves.Add("click Loc_057/" + p[0]);
			moves.Add("click " + p[1] + " " + p[2]);
		}
		var saved = Solve("Loc_057", "Loc_058", moves);
		// Index 9 is Double, kept where it was dropped, z 0.
		Assert.Equal("880, 410, 0", ((ArrayList)saved["ChipsCurrPos"])[9]);
	}

	[Fact]
	public void Loc057_ARedChipPoweredByBothEnergyChipsKeepsTwoBoltsWhenOneLeaves()
	{
		// the solve above, but Energy2 first put beside Red3 too (both power it), then carried on to its place: Red3 keeps
		// the two bolts of g14-g16 that Energy1 still gives it
		var moves = new List<string>();
		// Energy2 is placed twice: first beside Red3 at 120 360, then on its own place at 440 330.
		foreach (string m in "Red3 160 280|Energy1 200 360|Energy2 120 360|Red4 320 280|Red1 160 540|Red2 320 540|Red5 440 410|Energy2 440 330|Double 880 410|Blue1 600 540|Blue2 760 540|Blue3 600 280|Blue4 760 280".Split('|'))
		{
			string[] p = m.Split(' ');
			moves.Add("click Loc_057/" + p[0]);
			moves.Add("click " + p[1] + " " + p[2]);
		}
		Solve("Loc_057", "Loc_058", moves);
	}

	// The rules the wins rest on: a wrong code, refused placements and moves.

	[Fact]
	public void Loc102Zoom1_AWrongCodeReenablesEveryButtonAndClearsThePresses()
	{
		var r = Play("Loc_102_zoom1", new[] {
			"click Loc_102_zoom1/K1", "click Loc_102_zoom1/K2", "click Loc_102_zoom1/K3",
			"click Loc_102_zoom1/K4", "click Loc_102_zoom1/K5", "click Loc_102_zoom1/K6" });
		// A pressed button is no longer shown; the trailing space keeps K1 from matching longer
		// names.
		Assert.DoesNotContain("see Loc_102_zoom1/K1 ", r.run["click Loc_102_zoom1/K5"]);
		for (int k = 1; k <= 6; k++) Assert.Contains("see Loc_102_zoom1/K" + k + " ", r.run["click Loc_102_zoom1/K6"]);
		// After the sixth, wrong press, the press list is emptied and nothing reports to Loc_102.
		Assert.Empty((ArrayList)r.miniGame["Btns"]);
		Assert.False((bool)r.miniGame["Solved"]);
		Assert.False(r.shared.Contains("Loc_102"));
	}

	[Fact]
	public void Loc057_ChipsOffTheirPlaneOrOnATerminalGoBackToTheTray()
	{
		// blue on the red plane, red on the blue plane, red on its plane but on terminal g10: refused; Double on the red plane: kept
		var r = Play("Loc_057", new[] {
			"click Loc_057/Blue1", "click 160 540", "wait 0.5", "click Loc_057/Red1", "click 600 540", "wait 0.5",
			"click Loc_057/Red2", "click 245 545", "wait 0.5", "click Loc_057/Double", "click 160 540" });
		// This is the block after the opening "wait 2": no bolt is drawn at any point of the run.
		Assert.DoesNotContain("/bolts_pool/", r.run["wait 2"]);   // no chip in the tray reaches a terminal
		var pos = (ArrayList)r.miniGame["ChipsCurrPos"];
		// Blue1, Red1 and Red2 are back at the tray (x 985, z 400); Double stays on the red plane.
		Assert.Equal(new object[] { "985, 150, 400", "985, 330, 400", "985, 375, 400", "160, 540, 0" }, new[] { pos[0], pos[4], pos[5], pos[9] });
		Assert.Contains("see Loc_057/Blue1 at 985,150", r.run["wait 4"]);
		Assert.False((bool)r.miniGame["Solved"]);
	}

	[Fact]
	public void Loc040_ALensIsNotDroppedOnASmallerOne()
	{
		// l5 (top, smallest) to green; l4 taken from red is refused on green (l5 there), then dropped on the empty blue column
		var r = Play("Loc_040", new[] {
			"click Loc_040/AllBlock", "wait 2", "click Loc_040/Button1", "wait 1.8", "click Loc_040/Button2", "wait 1.8",
			"click Loc_040/Button1", "wait 1.81", "click Loc_040/Button2", "wait 1.82", "click Loc_040/Button3", "wait 1.83" });
		// Keys are line texts, so the waits here differ (1.81, 1.82, 1.83) to give each block its
		// own entry; l4 refused on green is still held at x 281.
		Assert.Contains("see Loc_040/moveBase/l4 at 281,", r.run["wait 1.82"]);
		Assert.Contains("see Loc_040/l4b at 748,", r.run["wait 1.83"]);
		var pos = (ArrayList)r.miniGame["ChipsCurrPos"];
		// l4 ends on blue (747.5), l5 on green (512).
		Assert.StartsWith("747.5, ", (string)pos[3]);
		Assert.StartsWith("512, ", (string)pos[4]);
	}

	[Fact]
	public void Loc035_APieceDoesNotSlideIntoAnOccupiedCell()
	{
		// Piece2 (0,1) left into Piece1's cell (0,0): refused; Piece4 (0,3) right into the empty (0,4): moved
		var r = Play("Loc_035", new[] { "drag 557.5 353 527.5 323", "drag 769.5 460.5 799.5 490.5" });
		// Piece2 dragged by (-30, -30) (left) stayed at 0, 1; Piece4 dragged by (+30, +30) (right)
		// moved to 0, 4.
		var pos = (ArrayList)r.miniGame["ChipsCurrPos"];
		Assert.StartsWith("0, 1,", (string)pos[1]);
		Assert.StartsWith("0, 4,", (string)pos[3]);
	}
}
