using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObteRia;
using Xunit;

// Mini-games, part 3: each game played from its window through the real moves to its solved state.
public class MiniGames3Tests
{
	// A profile that stands at the window; Play opens it, the lines are played, then the window's saved config and the
	// profile are read back. Returns the printed blocks.
	static Dictionary<string, string> Play(string window, out Hashtable config, out Hashtable player, IEnumerable<string> lines)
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
			PList.Load(Directory.GetFiles(user, window + ".xml", SearchOption.AllDirectories).Single(), config);
			player = new Hashtable();
			PList.Load(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories).Single(), player);
			return run;
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	static string All(Dictionary<string, string> run)
	{
		return string.Join("\n", run.Values);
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

	static void AssertLocationSolved(Dictionary<string, string> run, string window)
	{
		Assert.Contains("ACTION: LocationSolved, EXECUTOR: " + window + ", MSG: Log", All(run));
	}

	static IEnumerable<string> Clicks(string window, IEnumerable<string> names, double wait)
	{
		foreach (string n in names)
		{
			yield return "click " + window + "/" + n;
			yield return "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	[Fact]
	public void Loc102zoom3_StonesInTheirOrder_AfterAWrongPressResets()
	{
		// Stone 2 first is wrong (the order is 5,2,4,1,3): the window's DoReset gives it back; then the right order.
		var moves = Clicks("Loc_102_zoom3", new[] { "Stone2", "Stone5", "Stone2", "Stone4", "Stone1", "Stone3" }, 1.5);
		var run = Play("Loc_102_zoom3", out Hashtable config, out Hashtable player, moves.Concat(new[] { "wait 2" }));
		var saved = (Hashtable)config["Saved"];
		Assert.True((bool)saved["solved"]);
		Assert.Equal(new ArrayList { 5, 2, 4, 1, 3 }, (ArrayList)saved["places"]);
		AssertLocationSolved(run, "Loc_102_zoom3");
		Assert.False(Counted(player, "Loc_102_zoom3"));   // a zoom is not an extras mini-game
	}

	[Fact]
	public void Loc110zoom2_LampsOneTwoFiveSix()
	{
		var run = Play("Loc_110_zoom2", out Hashtable config, out Hashtable player,
			Clicks("Loc_110_zoom2", new[] { "Bt1Copy", "Bt2Copy", "Bt5Copy", "Bt6Copy" }, 0.1).Concat(new[] { "wait 2" }));
		Assert.True(MiniGameSolved(config));
		Assert.Contains("see Loc_110_zoom2/Lamp5", run["wait 2"]);
		Assert.DoesNotContain("see Loc_110_zoom2/Lamp3", run["wait 2"]);
		AssertLocationSolved(run, "Loc_110_zoom2");
		Assert.False(Counted(player, "Loc_110_zoom2"));
	}

	[Fact]
	public void Loc112_KnightsTourFromTheCorner()
	{
		string[] tour = { "E14", "E25", "E18", "E21", "E12", "E1", "E8", "E19", "E10", "E3", "E6", "E17", "E24", "E15",
			"E4", "E7", "E16", "E23", "E20", "E9", "E2", "E13", "E22", "E11" };
		var lines = new List<string> { "click Loc_112/horse", "wait 1" };
		lines.AddRange(Clicks("Loc_112", tour, 2));
		lines.Add("wait 4");
		var run = Play("Loc_112", out Hashtable config, out Hashtable player, lines);
		Assert.True(MiniGameSolved(config));
		AssertLocationSolved(run, "Loc_112");
		Assert.True(Counted(player, "Loc_112"));
		Assert.Equal(1, (int)((Hashtable)player["Achievements"])["MGCounter"]);
	}

	[Fact]
	public void Loc119zoom5_EveryTileTurnedToItsPlace()
	{
		// start cycles of rows E..A; each click turns a tile a quarter (0.85 s), the solution is every tile at cycle 0
		int[,] start = { { 2, 2, 3, 2, 0, 0, 2 }, { 1, 0, 1, 0, 3, 1, 3 }, { 0, 1, 0, 2, 3, 0, 3 }, { 0, 0, 1, 3, 0, 1, 1 }, { 1, 1, 2, 0, 3, 1, 2 } };
		var tiles = new List<string>();
		for (int r = 0; r < 5; r++)
			for (int c = 0; c < 7; c++)
				for (int k = 0; k < (4 - start[r, c]) % 4; k++) tiles.Add("EDCBA"[r] + (c + 1).ToString());
		var run = Play("Loc_119_zoom5", out Hashtable config, out Hashtable player,
			Clicks("Loc_119_zoom5", tiles, 0.5).Concat(new[] { "wait 3" }));
		Assert.True(MiniGameSolved(config));
		var cycles = (ArrayList)((Hashtable)((Hashtable)config["Saved"])["MiniGame"])["BlockCycle"];
		Assert.All(cycles.Cast<int>(), c => Assert.Equal(0, c));
		AssertLocationSolved(run, "Loc_119_zoom5");
		Assert.False(Counted(player, "Loc_119_zoom5"));
	}
}
