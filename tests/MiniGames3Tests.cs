using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObteRia;
using Xunit;

// Mini-games, part 3: each game played from its window through the real moves to its solved state.
public class MiniGames3Tests
{
	// A profile that stands at the window; Play opens it, the lines are played, then the window's saved config, the
	// profile and its Shared table are read back. Returns the printed blocks.
	static Dictionary<string, string> Play(string window, out Hashtable config, out Hashtable player, out Hashtable shared, IEnumerable<string> lines)
	{
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaMG3" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", window);
			var all = new List<string> { "click MainMenu/Play", "wait 1" };
			all.AddRange(lines);
			all.Add("quit");
			var run = PlayerRun.Run(user, all.ToArray());
			config = new Hashtable();
			// Single: exactly one such file must exist under the user folder, or the test throws.
			PList.Load(Directory.GetFiles(user, window + ".xml", SearchOption.AllDirectories).Single(), config);
			player = new Hashtable();
			PList.Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories).Single(), player);
			shared = new Hashtable();
			PList.Load(Directory.GetFiles(user, "Shared.xml", SearchOption.AllDirectories).Single(), shared);
			return run;
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	static bool MiniGameSolved(Hashtable config)
	{
		return (bool)((Hashtable)((Hashtable)config["Saved"])["MiniGame"])["Solved"];
	}

	static bool Counted(Hashtable player, string window)
	{
		var games = player["Minigames"] as ArrayList;
		return games != null && games.Contains(window);
	}

	// LocationSolved puts "<window>Solved" into the Shared table of the parent: the location of a zoom, else GameMap.
	static bool LocationSolved(Hashtable shared, string window)
	{
		int zoom = window.IndexOf("_zoom");
		// "Loc_102_zoom3" reports to "Loc_102" and "Loc_112" to "GameMap"; a missing parent table
		// reads as unsolved.
		var parent = shared[zoom < 0 ? "GameMap" : window.Substring(0, zoom)] as Hashtable;
		return parent != null && parent.Contains(window + "Solved");
	}

	static IEnumerable<string> Clicks(string window, IEnumerable<string> names, double wait)
	{
		foreach (string n in names)
		{
			yield return "click " + window + "/" + n;
			// Invariant culture, so 1.5 prints as "1.5" and not "1,5" under a comma-decimal
			// culture.
			yield return "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	[Fact]
	public void Loc102zoom3_StonesInTheirOrder_AfterAWrongPressResets()
	{
		// Stone 2 first is wrong (the order is 5,2,4,1,3): the window's DoReset gives it back; then the right order.
		var moves = Clicks("Loc_102_zoom3", new[] { "Stone2", "Stone5", "Stone2", "Stone4", "Stone1", "Stone3" }, 1.5);
		var run = Play("Loc_102_zoom3", out Hashtable config, out Hashtable player, out Hashtable shared, moves.Concat(new[] { "wait 2" }));
		var saved = (Hashtable)config["Saved"];
		// This window keeps its state in lowercase keys straight under Saved, not in a MiniGame
		// table.
		Assert.True((bool)saved["solved"]);
		Assert.Equal(new ArrayList { 5, 2, 4, 1, 3 }, (ArrayList)saved["places"]);
		Assert.True(LocationSolved(shared, "Loc_102_zoom3"));
		Assert.False(Counted(player, "Loc_102_zoom3"));   // a zoom is not an extras mini-game
	}

	[Fact]
	public void Loc102zoom3_AfterARightThenAWrongPressTheSkipSetsEveryStone()
	{
		// Stone 5 (right), Stone 3 (wrong: the window's DoReset gives both back); the HUD's skip, once charged, presses all five
		var moves = Clicks("Loc_102_zoom3", new[] { "Stone5", "Stone3" }, 1.5);
		// 120 s outlasts the charge of the skip button.
		var run = Play("Loc_102_zoom3", out Hashtable config, out Hashtable player, out Hashtable shared,
			moves.Concat(new[] { "wait 120", "click Console/border_Right/btn_Hint", "wait 5" }));
		var saved = (Hashtable)config["Saved"];
		Assert.True((bool)saved["solved"]);
		Assert.Equal(new ArrayList { 5, 2, 4, 1, 3 }, (ArrayList)saved["places"]);
		Assert.Contains("see Loc_102_zoom3/ST_on/st_on5", run["wait 5"]);
	}

	[Fact]
	public void Loc110zoom2_LampsOneTwoFiveSix()
	{
		var run = Play("Loc_110_zoom2", out Hashtable config, out Hashtable player, out Hashtable shared,
			Clicks("Loc_110_zoom2", new[] { "Bt1Copy", "Bt2Copy", "Bt5Copy", "Bt6Copy" }, 0.1).Concat(new[] { "wait 2" }));
		Assert.True(MiniGameSolved(config));
		Assert.Contains("see Loc_110_zoom2/Lamp5", run["wait 2"]);
		Assert.DoesNotContain("see Loc_110_zoom2/Lamp3", run["wait 2"]);
		Assert.True(LocationSolved(shared, "Loc_110_zoom2"));
		Assert.False(Counted(player, "Loc_110_zoom2"));
	}

	[Fact]
	public void Loc112_KnightsTourFromTheCorner()
	{
		// 24 clicks after the horse's own square: every square of the 5 by 5 board once.
		string[] tour = { "E14", "E25", "E18", "E21", "E12", "E1", "E8", "E19", "E10", "E3", "E6", "E17", "E24", "E15",
			"E4", "E7", "E16", "E23", "E20", "E9", "E2", "E13", "E22", "E11" };
		var lines = new List<string> { "click Loc_112/horse", "wait 1" };
		lines.AddRange(Clicks("Loc_112", tour, 2));
		lines.Add("wait 4");
		var run = Play("Loc_112", out Hashtable config, out Hashtable player, out Hashtable shared, lines);
		Assert.True(MiniGameSolved(config));
		Assert.True(LocationSolved(shared, "Loc_112"));
		Assert.True(Counted(player, "Loc_112"));
		Assert.Equal(1, (int)((Hashtable)player["Achievements"])["MGCounter"]);
	}

	[Fact]
	public void Loc119zoom5_EveryTileTurnedToItsPlace()
	{
		// start cycles of rows E..A; each click turns a tile a quarter (0.85 s), the solution is every tile at cycle 0
		int[,] start = { { 2, 2, 3, 2, 0, 0, 2 }, { 1, 0, 1, 0, 3, 1, 3 }, { 0, 1, 0, 2, 3, 0, 3 }, { 0, 0, 1, 3, 0, 1, 1 }, { 1, 1, 2, 0, 3, 1, 2 } };
		var tiles = new List<string>();
		// Clicks per tile are (4 - start) % 4, so a tile at 2 takes 2, one at 3 takes 1, and one
		// at 0 takes none.
		for (int r = 0; r < 5; r++)
			for (int c = 0; c < 7; c++)
				for (int k = 0; k < (4 - start[r, c]) % 4; k++) tiles.Add("EDCBA"[r] + (c + 1).ToString());
		var run = Play("Loc_119_zoom5", out Hashtable config, out Hashtable player, out Hashtable shared,
			Clicks("Loc_119_zoom5", tiles, 0.5).Concat(new[] { "wait 3" }));
		Assert.True(MiniGameSolved(config));
		var cycles = (ArrayList)((Hashtable)((Hashtable)config["Saved"])["MiniGame"])["BlockCycle"];
		Assert.All(cycles.Cast<int>(), c => Assert.Equal(0, c));
		Assert.True(LocationSolved(shared, "Loc_119_zoom5"));
		Assert.False(Counted(player, "Loc_119_zoom5"));
	}

	// A drag of a piece from place a toward place b: pressed a little off its centre toward b (as a hand does), released
	// three quarters of the way.
	static string DragToward(float[] a, float[] b)
	{
		// a and b must differ: d is their distance and divides. E.g. from 245,417 toward 245,309.5
		// (d = 107.5) it presses at 245,402 and releases at 245,336.
		float dx = b[0] - a[0], dy = b[1] - a[1], d = (float)System.Math.Sqrt(dx * dx + dy * dy);
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0:0} {1:0} {2:0} {3:0}",
			a[0] + 15 * dx / d, a[1] + 15 * dy / d, a[0] + 0.75f * dx, a[1] + 0.75f * dy);
	}

	[Fact]
	public void Loc109_GearsSwappedInSevenSteps()
	{
		// places of the window's config; reds on 1-3 go to 4-6, yellows the other way, in the seven steps of the big gear
		var p = new Dictionary<int, string> { { 0, "250 400" }, { 1, "400 550" }, { 2, "400 400" }, { 3, "400 250" },
			{ 4, "600 550" }, { 5, "600 400" }, { 6, "600 250" }, { 7, "750 400" } };
		// Each pair is a from and a to place; every step fills the place the step before emptied,
		// starting with the free place 0.
		int[,] moves = { { 1, 0 }, { 5, 1 }, { 3, 5 }, { 6, 3 }, { 2, 6 }, { 4, 2 }, { 0, 4 } };
		var lines = new List<string>();
		for (int i = 0; i < moves.GetLength(0); i++) { lines.Add("drag " + p[moves[i, 0]] + " " + p[moves[i, 1]]); lines.Add("wait 0.3"); }
		lines.Add("wait 5");
		var run = Play("Loc_109", out Hashtable config, out Hashtable player, out Hashtable shared, lines);
		var saved = (Hashtable)config["Saved"];
		Assert.True((bool)saved["solved"]);
		Assert.Equal(new ArrayList { 4, 6, 5, 2, 1, 3 }, (ArrayList)saved["chips"]);
		// The step count is back at 0 once solved.
		Assert.Equal(0, (int)saved["curstep"]);
		Assert.True(LocationSolved(shared, "Loc_109"));
	}

	[Fact]
	public void Loc114_BlackAndWhiteSwappedAlongTheRails()
	{
		var pl = new[] { new[] { 245f, 309.5f }, new[] { 245f, 417f }, new[] { 246.5f, 524f }, new[] { 245f, 622.5f },
			new[] { 775.5f, 308f }, new[] { 775.5f, 416f }, new[] { 775.5f, 522.5f }, new[] { 775.5f, 622f },
			new[] { 510f, 309.5f }, new[] { 377.5f, 417f }, new[] { 510f, 417f }, new[] { 643f, 417f } };
		// the shortest solution (104 single steps along the rails; a chip goes only to a free neighbour)
		const string solution = "1-9 0-1 5-11 11-10 10-8 9-10 1-9 10-11 9-10 11-5 10-11 8-10 10-9 9-1 1-0 11-10 5-11 4-5 10-9 9-1 " +
			"11-10 5-11 10-9 11-10 10-8 9-10 1-9 2-1 3-2 10-11 9-10 1-9 0-1 11-5 5-4 10-11 9-10 1-9 2-1 1-0 9-1 1-2 2-3 11-5 10-11 " +
			"8-10 10-9 9-1 1-2 11-10 5-11 6-5 7-6 10-9 9-1 11-10 5-11 4-5 10-9 11-10 5-11 6-5 5-4 10-8 9-10 1-9 0-1 11-5 5-6 6-7 " +
			"10-11 9-10 1-9 11-5 5-6 10-11 9-10 11-5 10-11 8-10 10-9 9-1 1-0 11-10 5-11 4-5 10-9 9-1 11-10 5-11 10-9 11-10 10-8 " +
			"9-10 1-9 10-11 9-10 11-5 5-4 10-11 8-10 10-9 9-1 11-5";
		// Each "a-b" step becomes a drag from place a toward place b.
		var lines = solution.Split(' ').Select(m => m.Split('-')).Select(m => DragToward(pl[int.Parse(m[0])], pl[int.Parse(m[1])])).ToList();
		lines.Add("wait 5");
		var run = Play("Loc_114", out Hashtable config, out Hashtable player, out Hashtable shared, lines);
		var saved = (Hashtable)config["Saved"];
		Assert.True((bool)saved["solved"]);
		Assert.Equal(new ArrayList { 6, 7, 4, 5, 2, 3, 0, 1 }, (ArrayList)saved["chips"]);
		Assert.True(LocationSolved(shared, "Loc_114"));
	}

	[Fact]
	public void Loc116_AStepIntoABlueSparksWaySendsTheGreenBack_AWellTimedRouteSolves()
	{
		// the blue sparks circle their squares from the window's start; the seconds waited before each press of the route
		// p1..p33 and out, so that no step meets a spark
		double[] route = { 0, 0, 0, 0, 0, 0.5, 0.1, 0, 0, 0.2, 0.9, 0, 0, 0, 0.1, 0, 0, 0, 0, 0, 0, 0.1, 0.1, 0, 0.1, 0.2, 0, 0.1, 0.2, 0.1, 0.3, 0.3, 0 };
		var lines = Enumerable.Repeat("click Loc_116/Button", 5).ToList();
		// The route starts after five presses; here the sixth press is timed to meet the spark and
		// be sent back.
		lines.AddRange(new[] { "wait 4.25", "click Loc_116/Button", "wait 2.5" });   // p6 to p7 as the spark of its square passes
		lines.AddRange(route.SelectMany(w => new[] { "wait " + w.ToString(System.Globalization.CultureInfo.InvariantCulture), "click Loc_116/Button" }));
		lines.Add("wait 4");
		var run = Play("Loc_116", out Hashtable config, out Hashtable player, out Hashtable shared, lines);
		Assert.Contains("see Loc_116/green at 636,300", run["wait 4.25"]);
		Assert.Contains("see Loc_116/green at 610,192", run["wait 2.5"]);     // hit: back at p1
		Assert.True(MiniGameSolved(config));
		// 33 is the last route point before "out".
		Assert.Equal(33, (int)((Hashtable)((Hashtable)config["Saved"])["MiniGame"])["CurPoint"]);
		Assert.Contains("see Loc_116/green at 800,760", run["wait 4"]);
		Assert.True(LocationSolved(shared, "Loc_116"));
		Assert.True(Counted(player, "Loc_116"));
	}

	[Fact]
	public void Loc106_FlyFliesBetweenItsPointsAndTheSkipSolves()
	{
		// no win of its own: while the window is shown the fly turns and flies between six fixed points; the HUD's skip
		// (the hint button in mini-game mode, once charged) solves it through QuickSolve
		var run = Play("Loc_106", out Hashtable config, out Hashtable player, out Hashtable shared,
			new[] { "wait 1.5", "wait 1.5", "wait 1.5", "wait 1.5", "wait 120", "click Console/border_Right/btn_Hint", "wait 3" });
		string[] points = { "727,211", "702,184", "652,207", "698,212", "665,241", "690,238" };
		// "wait 1" is the opening block; the four "wait 1.5" lines share one key, so one of their
		// blocks is read.
		var seen = new[] { "wait 1", "wait 1.5" }.Concat(new[] { "wait 120" })
			.Select(k => run[k]).SelectMany(b => b.Split('\n')).Where(l => l.Contains("see Loc_106/muha at ")).ToList();
		// At least one seen line is on a fixed point, and more than one distinct line shows the
		// fly moved.
		Assert.Contains(seen, l => points.Any(p => l.EndsWith(" " + p)));
		Assert.True(seen.Distinct().Count() > 1);
		var miniGame = (Hashtable)((Hashtable)config["Saved"])["MiniGame"];
		Assert.True((bool)miniGame["Solved"]);
		Assert.True((bool)miniGame["Skiped"]);
		Assert.True(LocationSolved(shared, "Loc_106"));
	}

	[Fact]
	public void Loc111_DiscsTurnedByHandToZero()
	{
		// each disc grabbed 30 px right of its centre and turned about it (start angles 120,-60,-180,0,-120,-60,240);
		// the release snaps it to the nearest sixth
		string[] drags = { "drag 542 400 497 374", "drag 542 620 527 646", "drag 351 510 336 536", "drag 351 510 306 536",
			"drag 542 180 497 206", "drag 733 290 718 316", "drag 733 510 688 536" };
		// Each drag starts at (30, 0) from a disc's centre. The disc about 321,510 is dragged
		// twice, by 60 and then 120 degrees.
		var run = Play("Loc_111", out Hashtable config, out Hashtable player, out Hashtable shared, drags.SelectMany(d => new[] { d, "wait 2" }).Concat(new[] { "wait 3" }));
		Assert.True(MiniGameSolved(config));
		var pos = (ArrayList)((Hashtable)((Hashtable)config["Saved"])["MiniGame"])["BaraPos"];
		// Convert so a float or double saved value compares the same, to 3 places.
		Assert.All(pos.Cast<object>(), a => Assert.Equal(0.0, System.Convert.ToDouble(a), 3));
		Assert.True(LocationSolved(shared, "Loc_111"));
		Assert.True(Counted(player, "Loc_111"));
	}

	[Fact]
	public void Loc115_MirrorsTurnedIntoTheChainToTheLastLamp()
	{
		// the five mirrors are set up when the window shows (each sends TurnThis); the ray then starts at mirror 1 and the
		// chain 1-2-3-4-5 with the angles 1,1,2,1,2 lights every lamp
		string[] turns = { "1", "2", "3", "3", "4", "5", "5" };
		// Mirror 3 and mirror 5 are clicked twice, the others once, giving the angles 1, 1, 2, 1,
		// 2.
		var run = Play("Loc_115", out Hashtable config, out Hashtable player, out Hashtable shared,
			turns.SelectMany(n => new[] { "click Loc_115/anchormirror" + n + "/mirror" + n, "wait 0.5" }).Concat(new[] { "wait 3" }));
		var saved = (Hashtable)config["Saved"];
		Assert.True((bool)saved["solved"]);
		Assert.Equal(new ArrayList { 1, 1, 2, 1, 2 }, (ArrayList)saved["chips"]);
		foreach (string n in new[] { "2", "3", "4", "5" }) Assert.Contains("see Loc_115/anchormirror" + n + "/lamp" + n, run["wait 3"]);
		Assert.True(LocationSolved(shared, "Loc_115"));
	}

	[Fact]
	public void Loc115_ReopenedMirrorsStandAsTheyWereTurned()
	{
		// mirrors 1, 2, 3, 3 turned (angles 1,1,2,0,0), then the game left; the next start shows each mirror (with its lamp) as it was
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaMG3" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_115");
			// The first run turns the mirrors and quits; the second run on the same profile only
			// opens the window.
			var first = PlayerRun.Run(user, new[] { "click MainMenu/Play", "wait 1" }.Concat(new[] { "1", "2", "3", "3" }
				.SelectMany(n => new[] { "click Loc_115/anchormirror" + n + "/mirror" + n, "wait 0.5" })).Concat(new[] { "wait 1.5", "quit" }).ToArray());
			var again = PlayerRun.Run(user, "click MainMenu/Play", "wait 1", "quit");
			foreach (string n in new[] { "2", "3" })
			{
				// Exactly one lamp line per mirror; the very same text, position included, must
				// show in the reopened window.
				string lamp = first["wait 1.5"].Split('\n').Single(l => l.Contains("see Loc_115/anchormirror" + n + "/lamp" + n + " "));
				Assert.Contains(lamp, again["wait 1"]);
			}
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	// The player as a running process, played a line at a time (the next move depends on what it shows): after each line a
	// "wait 0" marks the end of that line's block.
	sealed class LivePlayer : IDisposable
	{
		readonly Process p;

		public LivePlayer(string user)
		{
			var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			// XDG_DATA_HOME is set to the folder where NewProfile made the profile.
			psi.Environment["XDG_DATA_HOME"] = user;
			p = Process.Start(psi);
			// Stderr is read and dropped, so a full error pipe cannot stall the child process.
			p.ErrorDataReceived += (o, e) => { };
			p.BeginErrorReadLine();
		}

		public string Do(string line)
		{
			p.StandardInput.WriteLine(line);
			// "wait 0" ends each block: its echo is where reading stops.
			p.StandardInput.WriteLine("wait 0");
			p.StandardInput.Flush();
			var block = new System.Text.StringBuilder();
			bool inBlock = false;
			for (string l; (l = p.StandardOutput.ReadLine()) != null; )
			{
				// Output before the echo of this line is skipped; if stdout closes first, what was
				// read is returned.
				if (l == "> " + line) inBlock = true;
				else if (l == "> wait 0" && inBlock) break;
				else if (inBlock) block.AppendLine(l);
			}
			return block.ToString();
		}

		public void Dispose()
		{
			p.StandardInput.WriteLine("quit");
			p.StandardInput.Flush();
			// After 60 s the process and its children are killed.
			if (!p.WaitForExit(60000)) p.Kill(true);
			p.Dispose();
		}
	}

	[Fact]
	public void Loc103_EachPictureMatchedInItsRowOnAllThreePlanks()
	{
		// the element of tile b1..b54 (as the script sets them); tile of plank row r, column c on level l: b(l*18 + r*3 + c + 1)
		string[] type = ("wind fire ground fire water water wind fire water ground water wind wind ground water wind water ground " +
			"fire wind ground ground wind water ground fire water water wind ground fire water ground ground fire wind wind fire " +
			"wind wind water ground wind fire water water ground wind ground fire wind water fire ground").Split(' ');
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaMG3" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_103");
			using (var player = new LivePlayer(user))
			{
				player.Do("click MainMenu/Play");
				player.Do("wait 1");
				player.Do("click Loc_103/Start");          // the first touch shows the first plank and opens its row
				string block = player.Do("wait 3");
				for (int level = 0; level < 3; level++)
					for (int row = 5; row >= 0; row--)
					{
						// the element picture shown at the level's centre; the tile of that element in the plank's row
						string shown = type.Distinct().Single(t => block.Contains("see Loc_103/" + t + " at"));
						// Tile b(level*18 + row*3 + column + 1), e.g. level 1, row 5, column 0 is
						// b34; exactly one of the row's three must match the shown element.
						int tile = Enumerable.Range(level * 18 + row * 3 + 1, 3).Single(n => type[n - 1] == shown);
						player.Do("click Loc_103/b" + tile);
						block = player.Do("wait 4.5");
						// The "no" picture would mean a wrong tile.
						Assert.DoesNotContain("see Loc_103/no at", block);
					}
				player.Do("wait 3");
			}
			var config = new Hashtable();
			PList.Load(Directory.GetFiles(user, "Loc_103.xml", SearchOption.AllDirectories).Single(), config);
			var miniGame = (Hashtable)((Hashtable)config["Saved"])["MiniGame"];
			Assert.True((bool)miniGame["Solved"]);
			// Level 2 is the last of the three planks, 0 to 2.
			Assert.Equal(2, (int)miniGame["PlankLevel"]);
			var shared = new Hashtable();
			PList.Load(Directory.GetFiles(user, "Shared.xml", SearchOption.AllDirectories).Single(), shared);
			Assert.True(LocationSolved(shared, "Loc_103"));
			var profile = new Hashtable();
			PList.Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories).Single(), profile);
			Assert.True(Counted(profile, "Loc_103"));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void Loc109_AGearGoesOnlyToAFreeNeighbour_AndWhenTheStepsRunOutTheBoardResets()
	{
		// A gear is refused on an occupied place and returns.
		var lines = new List<string> { "drag 400 550 400 400", "wait 0.5" };      // gear 1 onto gear 2's place: it goes back
		// Gear 1 is shuttled to the free 250 400 and back; this uses all seven steps without a
		// solve.
		for (int i = 0; i < 7; i++) { lines.Add(i % 2 == 0 ? "drag 400 550 250 400" : "drag 250 400 400 550"); lines.Add("wait 0.3"); }
		lines.Add("wait 2");                                                     // the seventh step leaves it unsolved
		var run = Play("Loc_109", out Hashtable config, out Hashtable player, out Hashtable shared, lines);
		Assert.Contains("see Loc_109/gear1 at 400,550", run["drag 400 550 400 400"]);
		Assert.Contains("see Loc_109/gear2 at 400,400", run["drag 400 550 400 400"]);
		var saved = (Hashtable)config["Saved"];
		Assert.False((bool)saved["solved"]);
		// Once the steps run out, the chips are back in their starting order.
		Assert.Equal(new ArrayList { 1, 2, 3, 4, 5, 6 }, (ArrayList)saved["chips"]);
		Assert.Equal(6, (int)saved["curstep"]);
		Assert.Contains("see Loc_109/gear1 at 400,550", run["wait 2"]);
		Assert.False(LocationSolved(shared, "Loc_109"));
	}

	[Fact]
	public void Loc114_AChipDoesNotGoOntoAnOccupiedPlace()
	{
		// chip 1 pulled toward place 0 (chip 0 stands there; its only free way is to place 9)
		var run = Play("Loc_114", out Hashtable config, out Hashtable player, out Hashtable shared, new[] { "drag 245 402 245 336", "wait 0.5" });
		// This is DragToward from place 1 toward place 0; chip 0 stands there, so chip 1 stays
		// put.
		Assert.Contains("see Loc_114/Chip1 at 245,417", run["wait 0.5"]);
		Assert.Contains("see Loc_114/Chip0 at 245,310", run["wait 0.5"]);
	}

	[Fact]
	public void Loc110zoom2_FourLampsButWrongAllGoOut()
	{
		var run = Play("Loc_110_zoom2", out Hashtable config, out Hashtable player, out Hashtable shared,
			Clicks("Loc_110_zoom2", new[] { "Bt1Copy", "Bt2Copy", "Bt3Copy", "Bt4Copy" }, 0.1).Concat(new[] { "wait 1" }));
		Assert.Contains("see Loc_110_zoom2/Lamp3", run["click Loc_110_zoom2/Bt3Copy"]);
		// The fourth, wrong lamp puts every lamp out.
		Assert.DoesNotContain("see Loc_110_zoom2/Lamp", run["wait 1"]);
		Assert.False(LocationSolved(shared, "Loc_110_zoom2"));
	}
}
