using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using ObteRia;
using UnityEngine;
using Xunit;

// The gameplay layer: WindowMgr's navigation, the HUD "Console", the inventory, the map, a dialogue,
// a hidden-object scene and the first location Loc_001, each played through the player from the main menu.
public class GameplayTests
{
	// Loc_001 opens on its water stream (a mini-game with no win of its own): the HUD's skip, charged in 90 s at difficulty 0,
	// solves it and the location turns to the inventory.
	static readonly string[] SkipStream = { "wait 92", "click Console/border_Right/btn_Hint", "wait 2" };

	/// <summary>
	/// The defaults skip the first run and start in Loc_001. A caller's pairs are appended after
	/// them, and the Intro test passes LastWindow again expecting it to take effect. The caller
	/// owns the directory and deletes it in its finally.
	/// </summary>
	static string NewUser(params object[] player)
	{
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaGameplay" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		var values = new List<object> { "FirstRun", false, "LastWindow", "Loc_001" };
		values.AddRange(player);
		PlayerRun.NewProfile(user, values.ToArray());
		return user;
	}

	static string ProfileFile(string user, string name)
	{
		// This is a fixed layout: profile 1 under ObteRia/Survey/Players. It fails if the player
		// stores profiles elsewhere.
		return Path.Combine(user, "ObteRia", "Survey", "Players", "1", name + ".xml");
	}

	// A file of tests/data/gameplay as the profile's own file (a saved window config, the objects held...).
	static void ProfileData(string user, string data, [CallerFilePath] string src = "")
	{
		// CallerFilePath is filled in at compile time with this source file's path, so the data is
		// read next to the sources, not the build output. Overwrite is on because the profile may
		// already hold a file of that name.
		File.Copy(Path.Combine(Path.GetDirectoryName(src), "data", "gameplay", data), ProfileFile(user, Path.GetFileNameWithoutExtension(data)), true);
	}

	/// <summary>
	/// Every run opens with Play and a one-second wait and ends with quit. The result is keyed by
	/// input line, and each key holds what was seen after that line, so the lines of one run must
	/// all differ to be told apart.
	/// </summary>
	static Dictionary<string, string> Play(string user, params string[] lines)
	{
		var all = new List<string> { "click MainMenu/Play", "wait 1" };
		all.AddRange(lines);
		all.Add("quit");
		return PlayerRun.Run(user, all.ToArray());
	}

	/// <summary>
	/// The parts are joined in order; later lines follow earlier ones in the run.
	/// </summary>
	static string[] Concat(params string[][] parts)
	{
		var all = new List<string>();
		foreach (string[] p in parts) all.AddRange(p);
		return all.ToArray();
	}

	[Fact]
	public void WindowMgrShowsLocationsUnderTheHudGoesBackAndKeepsLastWindowAndConfigs()
	{
		string user = NewUser();
		try
		{
			// The waits differ by hundredths and the two Escapes by case only so that each line is
			// its own key in the result. The extra fraction of a second does not change what is
			// tested.
			var run = Play(user, Concat(SkipStream, new[] {
				"click Loc_001/toZoom", "wait 1.01", "click Loc_001zoom1/close", "wait 1.02",
				"click Loc_001/toZoom", "wait 1.03", "click Loc_001zoom1/coin", "wait 1.04", "click FoundedItems/Ok", "wait 1.05",
				"key Escape", "key escape" }));
			// a scene comes through the black plane, with the HUD under it
			Assert.Contains("see Main Object/BlackPlane", run["click MainMenu/Play"]);
			Assert.Contains("see Console/border_Right/btn_Hint", run["wait 1"]);
			Assert.Contains("see Loc_001/Back", run["wait 1"]);
			Assert.DoesNotContain("see MainMenu/", run["wait 1"]);
			// a zoom fades in over the scene on the gray plane; its close button goes back
			Assert.Contains("see Loc_001zoom1/coin", run["wait 1.01"]);
			Assert.Contains("see Main Object/GrayBackPlane", run["wait 1.01"]);
			Assert.Contains("see Loc_001/Back", run["wait 1.01"]);
			Assert.DoesNotContain("see Loc_001zoom1/", run["wait 1.02"]);
			// the found coin's window goes two steps back: past the zoom to the location
			Assert.Contains("see FoundedItems/Ok", run["wait 1.04"]);
			Assert.DoesNotContain("see Loc_001zoom1/", run["wait 1.05"]);
			Assert.DoesNotContain("see FoundedItems/", run["wait 1.05"]);
			Assert.Contains("see Loc_001/Back", run["wait 1.05"]);
			// Escape in a location pauses the game; Escape again goes back
			Assert.Contains("see GamePause/Continue", run["key Escape"]);
			Assert.DoesNotContain("see GamePause", run["key escape"]);
			Assert.Contains("see Loc_001/Back", run["key escape"]);

			Assert.Contains("<string>Loc_001</string>", File.ReadAllText(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0]));
			Assert.True(File.Exists(ProfileFile(user, "Loc_001zoom1")));

			// next start: Play leads back to Loc_001 as it was left (stream solved, coin taken, inventory HUD)
			var again = Play(user);
			Assert.Contains("see Loc_001/Back", again["wait 1"]);
			Assert.DoesNotContain("see Loc_001/stream", again["wait 1"]);
			Assert.Contains("textHINT at 931,20 \"Hint\"", again["wait 1"]);
			Assert.Contains("see Console/border_Inv at", again["wait 1"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void HudSkipChargesByDifficultyInventoryScrollsPicksReturnsTipsAndStaysLocked()
	{
		string user = NewUser("Difficulty", 1);
		ProfileData(user, "Objects.xml");   // nine items held
		try
		{
			// At difficulty 1, 92 s is short of the 180 s charge; after "wait 90" (182 s in all)
			// the skip is ready.
			var run = Play(user, "wait 92", "wait 90", "click Console/border_Right/btn_Hint", "wait 2",
				"click Console/border_Inv/btn_Unlock/btn_Active_Unlock", "wait 1.1", "click Console/border_Inv/InventoryRight", "wait 1.2",
				"click Console/border_Inv/Inventory1", "click Console/border_Inv/Inventory2", "click 600 650", "wait 1.3", "click Console/border_Left/btn_Menu");
			// difficulty 1: the mini-game skip charges in 180 s, not 90
			Assert.Contains("textHINT at 931,20 \"Skip\"", run["wait 92"]);
			// "[click]" after a position marks a clickable object. Its absence here means the skip
			// is shown but not yet charged.
			Assert.DoesNotContain("btn_Hint at 929,70 [click]", run["wait 92"]);
			Assert.Contains("btn_Hint at 929,70 [click]", run["wait 90"]);
			Assert.Contains("textHINT at 931,20 \"Hint\"", run["wait 2"]);
			// locked, the inventory stays up: seven slots of nine, scrolled right by one
			Assert.Contains("see Console/border_Inv/Inventory7 at 752,45 [click]", run["wait 1.1"]);
			Assert.Contains("see Console/border_Inv/InventoryLeft at 212,45\n", run["wait 1.1"]);
			Assert.Contains("see Console/border_Inv/InventoryLeft at 212,45 [click]", run["wait 1.2"]);
			// the first slot now holds the second item: picked onto the cursor
			Assert.Contains("see Console/Coin at 272,45", run["click Console/border_Inv/Inventory1"]);
			// held over the next slot, that one's tip shows; a click there swaps: the coin goes back, the lens is taken
			string swapped = run["click Console/border_Inv/Inventory2"];
			Assert.Contains("see Console/Lens at 352,45", swapped);
			Assert.Contains("InvTips at 354,54 \"Lens\"", swapped);
			Assert.DoesNotContain("see Console/Coin", swapped);
			// a click on nothing returns it to its slot, the tip gone with it
			Assert.DoesNotContain("see Console/Lens", run["wait 1.3"]);
			Assert.DoesNotContain("InvTips", run["wait 1.3"]);
			Assert.Contains("see Console/border_Inv/Inventory2 at 352,45 [click]", run["wait 1.3"]);
			// the menu button pauses
			Assert.Contains("see GamePause/Continue", run["click Console/border_Left/btn_Menu"]);

			// the lock is kept in the HUD's config of the profile and read back
			Assert.Contains("<key>isInvLocked</key><true />", File.ReadAllText(ProfileFile(user, "Console")));
			var again = Play(user);
			Assert.Contains("see Console/border_Inv/Inventory1 at 272,45", again["wait 1"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void HiddenObjectScenePenalisesWrongClicksStrikesFoundObjectsAndEndsSolved()
	{
		string user = NewUser("Difficulty", 1);
		try
		{
			// entered from Loc_001 (its stream skipped) and left: the next start goes back into it from the main menu
			Play(user, "wait 182", "click Console/border_Right/btn_Hint", "wait 2", "click Loc_001/toHO", "wait 1.1");
			// This run starts inside Loc_003. "wait 3.1" and "wait 3.2" outlast the input lock a
			// wrong click causes, so the next click counts.
			var run = Play(user, "wait 0.1", "click 100 650", "click Loc_003/cup", "wait 3.1", "click Loc_003/vase", "wait 3.2",
				"click Loc_003/cup", "wait 1.3", "click Loc_003/book", "wait 1.4", "click Loc_003/apple", "wait 3.5");
			// the set chosen: its three objects listed in the HUD; the other set's vase stays in the scene, passive
			string shown = run["wait 0.1"];
			Assert.Contains("see Console/border_HO/textCount at 512,92 \"3\"", shown);
			foreach (string item in new[] { "\"Cup\"", "\"Book\"", "\"Apple\"" }) Assert.Contains(item, shown);
			Assert.DoesNotContain("\"Vase\"", shown);
			Assert.DoesNotContain("\"Sprite text\"", shown);   // the list's unused lines are blank
			// a click beside the objects (difficulty 1) closes the input a while: the cup is not taken
			Assert.Contains("see Loc_003/cup", run["wait 3.1"]);
			Assert.Contains("\"3\"", run["wait 3.1"]);
			// a passive object is a wrong click too
			Assert.Contains("see Loc_003/cup", run["wait 3.2"]);
			Assert.Contains("\"3\"", run["wait 3.2"]);
			// found: it flies to its line of the list, struck out, the count goes down
			Assert.Contains("see cup_found", run["click Loc_003/cup"]);
			Assert.DoesNotContain("see Loc_003/cup", run["wait 1.3"]);
			Assert.Contains("see Console/border_HO/textCount at 512,92 \"2\"", run["wait 1.3"]);
			Assert.Contains("/Stroke", run["wait 1.3"]);
			// the last one solves the set: LocationSolved1 gives the lens and goes to Loc_001 (not back to the main menu); the first scene without hints is an achievement
			string back = run["wait 3.5"];
			Assert.Contains("see Loc_001/Back", back);
			Assert.DoesNotContain("see Loc_003/", back);
			Assert.Contains("see Achievements/", back);
			Assert.DoesNotContain("see Loc_001/toHO", back);   // its way in closed by the scene's LocationSolved1
			string saved = File.ReadAllText(ProfileFile(user, "Loc_003"));
			Assert.Contains("<key>SolvedHOSet</key><array><integer>1</integer></array>", saved);
			Assert.Contains("<key>HOSolvedStarted</key><false />", saved);
			Assert.Contains("<key>LastWindow</key><string>Loc_001</string>", File.ReadAllText(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0]));
			Assert.Contains("<key>Lens</key>", File.ReadAllText(ProfileFile(user, "Objects")));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void FoundItemIsShownFliesIntoTheInventoryIsHeldInTheProfileAndUsedUp()
	{
		string user = NewUser();
		try
		{
			var run = Play(user, Concat(SkipStream, new[] { "click Loc_001/chest", "wait 0.9", "click Loc_001/key", "wait 1.1", "click FoundedItems/Ok", "wait 1.2",
				"click Console/border_Inv", "click Console/border_Inv/Inventory1", "click Loc_001/chest", "wait 1.3" }));
			// the chest wants the key: an empty hand does nothing
			Assert.Contains("see Loc_001/chest", run["wait 0.9"]);
			// the key taken from the scene: the found-item window names it
			string found = run["click Loc_001/key"];
			Assert.Contains("see FoundedItems/Helpers/textItem", found);
			Assert.Contains("\"Old key\"", found);
			Assert.Contains("see FoundedItems/itemPlane", found);
			Assert.DoesNotContain("see Loc_001/key", run["wait 1.1"]);
			// Ok: it flies into the inventory, which slides up to take it into the first slot, then down again
			string taken = run["click FoundedItems/Ok"];
			Assert.DoesNotContain("see FoundedItems/", taken);
			Assert.Contains("see Console/border_Inv/Inventory1 at 272,45 [click]", taken);
			// A y of -33 is the inventory slid back down after taking the key.
			Assert.Contains("see Console/border_Inv at 512,-33", run["wait 1.2"]);
			// taken out again and used on the chest: the chest opens, the one-shot key leaves the inventory for good
			Assert.Contains("see Console/Key at 272,45", run["click Console/border_Inv/Inventory1"]);
			Assert.DoesNotContain("see Loc_001/chest", run["wait 1.3"]);
			Assert.DoesNotContain("see Console/Key", run["wait 1.3"]);
			// The Objects file keeps the key under Disable and nothing under Enable. The Shared
			// file remembers the key as found, so a reload does not place it again.
			Assert.Contains("<key>Enable</key><dict /><key>OrderNumber</key><integer>1</integer>", File.ReadAllText(ProfileFile(user, "Objects")));
			Assert.Contains("<key>Disable</key><dict><key>Key</key>", File.ReadAllText(ProfileFile(user, "Objects")));
			Assert.Contains("<key>FoundedItemsList</key><dict><key>Key</key><true />", File.ReadAllText(ProfileFile(user, "Shared")));
			// next start: the stream solved again on the load does not bring the key back
			Assert.DoesNotContain("see Loc_001/key", Play(user, "wait 2")["wait 2"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void GameMapMarksWhereThePlayerIsAndTravels()
	{
		string user = NewUser();
		try
		{
			var run = Play(user, "click Console/border_Left/btn_Map", "wait 1.1", "click GameMap/map1/Loc_003", "wait 1.2",
				"click Console/border_Left/btn_Map", "wait 1.3", "click GameMap/Close", "wait 1.4");
			string map = run["wait 1.1"];
			Assert.Contains("see GameMap/map1/Loc_001 at 300,400 [click]", map);
			Assert.Contains("see GameMap/map1/here_001", map);
			Assert.DoesNotContain("see GameMap/map1/here_003", map);
			Assert.Contains("see GameMap/Helpers/textSecretValue at 162,660 \"20/20\"", map);
			// a mark travels to its location
			Assert.Contains("see Loc_003/cup", run["wait 1.2"]);
			Assert.DoesNotContain("see GameMap/", run["wait 1.2"]);
			Assert.DoesNotContain("see Loc_001/", run["wait 1.2"]);
			// there the map marks that one; closed, the map goes back to the scene
			Assert.Contains("see GameMap/map1/here_003", run["wait 1.3"]);
			Assert.DoesNotContain("see GameMap/map1/here_001", run["wait 1.3"]);
			Assert.DoesNotContain("see GameMap/", run["wait 1.4"]);
			Assert.Contains("see Loc_003/cup", run["wait 1.4"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void DialogueShowsItsLinesInTheHudTheFaceTalksAndSkipGoesBackAZoomWithoutHudSlidesItOut()
	{
		string user = NewUser();
		try
		{
			var run = Play(user, Concat(SkipStream, new[] { "click Loc_001/stranger", "wait 0.31", "wait 0.32", "wait 0.33", "click Console/NextDialogue", "wait 1.2",
				"click Console/SkipDialogue", "wait 1.3", "click Loc_001/painting", "wait 1.4", "click Loc_001zoom2/close", "wait 1.5" }));
			string first = run["wait 0.33"];
			Assert.Contains("see Loc_001dlg/Back", first);
			Assert.Contains("see Console/border_Dialogue/textDlgMessage at 522,119 \"Good evening, stranger.\"", first);
			Assert.Contains("see Console/NextDialogue at 780,40 [click]", first);
			// the face talks while the line is spoken: its mouth frames change, one shown at a time
			Assert.Contains(new[] { "wait 0.31", "wait 0.32", "wait 0.33" }, w => run[w].Contains("see Loc_001dlg/mouth1 ") != run[w].Contains("see Loc_001dlg/mouth2 "));
			Assert.Contains("\"Take care on the road.\"", run["wait 1.2"]);
			// skipped: the dialogue's callback goes back to the location and its inventory HUD
			string back = run["wait 1.3"];
			Assert.DoesNotContain("see Loc_001dlg/", back);
			Assert.DoesNotContain("see Console/NextDialogue", back);
			Assert.DoesNotContain("textDlgSkip", back);   // the skip's label goes with its button
			Assert.Contains("see Loc_001/stranger", back);
			Assert.Contains("see Console/border_Inv at", back);
			// a zoom with no HUD: the side borders slide out, and back in on return
			Assert.Contains("see Loc_001zoom2/Back", run["wait 1.4"]);
			Assert.DoesNotContain("see Console/border_Left at", run["wait 1.4"]);
			Assert.DoesNotContain("see Console/border_Right at", run["wait 1.4"]);
			Assert.Contains("see Console/border_Left at 95,60", run["wait 1.5"]);
			Assert.Contains("see Console/border_Right at 929,60", run["wait 1.5"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void Loc001FromTheIntroItsStreamDiesAtTheCupboardAndTheSkipSolvesIt()
	{
		string user = NewUser("LastWindow", "Intro");
		ProfileData(user, "Loc_001.xml");   // its config with the cupboard moved under the stream
		try
		{
			var run = Play(user, "wait 5", "click Intro/1/textSkip", "wait 1.1", "wait 88", "click Console/border_Right/btn_Hint", "wait 2");
			// the Intro leads to Loc_001, whose stream is a mini-game: the HUD offers its skip (not yet charged)
			string loc = run["wait 1.1"];
			Assert.Contains("see Loc_001/stream", loc);
			Assert.Contains("see Console/border_MiniGame", loc);
			Assert.Contains("textHINT at 931,20 \"Skip\"", loc);
			// the water reaching the cupboard dies there
			Assert.Contains("log Log: есть дист", loc);
			// skipped: solved as skipped and saved, counted for the extras, LocationSolved turns the location to the inventory
			string solved = run["wait 2"];
			Assert.DoesNotContain("see Loc_001/stream", solved);
			Assert.Contains("see Loc_001/key", solved);
			Assert.Contains("see Console/border_Inv", solved);
			string saved = File.ReadAllText(ProfileFile(user, "Loc_001"));
			Assert.Contains("<key>MiniGame</key><dict><key>Skiped</key><true /><key>Solved</key><true />", saved);
			Assert.Contains("<key>Minigames</key><array><string>Loc_001</string>", File.ReadAllText(Directory.GetFiles(user, "_1_*.xml", SearchOption.AllDirectories)[0]));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void TaskShowsThoughtsChangeAndHideOnAFarClickDiaryMessageGlowsAndTheDiaryOpensAndCloses()
	{
		string user = NewUser();
		try
		{
			var run = Play(user, Concat(SkipStream, new[] { "click Console/border_Left/btn_Eye", "wait 0.9", "click HintTable/Back", "wait 0.95",
				"click Loc_001/window", "click 700 700", "wait 1.1", "click 150 600",
				"click Console/border_Left/btn_Diary", "wait 1.2", "click DiaryBook/Close", "wait 1.3" }));
			// the eye shows the current task over the scene; a click on it hides it
			Assert.Contains("see HintTable/Helpers/textMessage", run["wait 0.9"]);
			Assert.Contains("\"Stop the water, then find what the house hides.\"", run["wait 0.9"]);
			Assert.DoesNotContain("see HintTable/", run["wait 0.95"]);
			// a thought on top of the screen, and a diary entry: the diary button glows
			string first = run["click Loc_001/window"];
			Assert.Contains("see Console/PlaneFieldUp/TextFieldUp", first);
			Assert.Contains("\"It is raining outside.\"", first);
			Assert.Contains("see Console/border_Left/btn_Diary/Diary_Glow", first);
			// a click on nothing hides the thought; the next one is another thought of the list
			Assert.DoesNotContain("see Console/PlaneFieldUp", run["wait 1.1"]);
			Assert.Contains("\"The window is shut tight.\"", run["click 150 600"]);
			// the diary button flips the book open and shows the diary; its close goes straight back to the gameplay window
			Assert.Contains("see Console/border_Left/btn_Diary/Diary6", run["wait 1.2"]);
			Assert.Contains("see DiaryBook/Back", run["wait 1.2"]);
			Assert.DoesNotContain("see DiaryBook/", run["wait 1.3"]);
			Assert.Contains("see Loc_001/window at 150,600 [click]", run["wait 1.3"]);
			Assert.Contains("<key>DiaryPages</key><dict><key>Order</key><array><string>Diary_1</string>", File.ReadAllText(ProfileFile(user, "Shared")));
			Assert.Contains("<key>DiaryMsgAnim</key><false />", File.ReadAllText(ProfileFile(user, "Console")));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void HintInAHiddenObjectSceneChargesIn45SecondsAtDifficulty0MarksTheSceneHintedAndNeverChargesAtDifficulty2()
	{
		string user = NewUser();
		try
		{
			// At difficulty 0 a hidden-object hint charges in 45 s: not ready at 40 s, ready at 46
			// s.
			var run = Play(user, "click Loc_001/toHO", "wait 40", "wait 6", "click Console/border_Right/btn_Hint", "wait 1.2");
			Assert.Contains("textHINT at 931,20 \"Hint\"", run["wait 40"]);
			Assert.DoesNotContain("btn_Hint at 929,70 [click]", run["wait 40"]);
			Assert.Contains("btn_Hint at 929,70 [click]", run["wait 6"]);
			// used before any find: the meter empties and the scene is saved as hinted (no achievement for it)
			Assert.DoesNotContain("btn_Hint at 929,70 [click]", run["wait 1.2"]);
			Assert.DoesNotContain("see Console/border_Right/btn_Hint/hintProg1 ", run["wait 1.2"]);
			Assert.Contains("<key>Hinted</key><true />", File.ReadAllText(ProfileFile(user, "Loc_003")));

			// difficulty 2: no hints and no skips at all
			string hard = NewUser("Difficulty", 2);
			try
			{
				// 200 s outlasts both the 90 s and 180 s skip charges, and 130 s in the scene
				// outlasts the 45 s hint charge. At difficulty 2 neither ever appears.
				var none = Play(hard, "wait 200", "click Loc_001/toHO", "wait 130");
				Assert.DoesNotContain("btn_Hint at 929,70 [click]", none["wait 200"]);
				Assert.DoesNotContain("btn_Hint at 929,70 [click]", none["wait 130"]);
			}
			finally
			{
				Directory.Delete(hard, true);
			}
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void HintInLoc001PointsAtTheNextThingToDoIsSpentAndWhereNothingIsLeftShowsTheHintText()
	{
		string user = NewUser();
		try
		{
			// the hint button clicked at three points of it (a line of input is one block of what was seen)
			var run = Play(user, Concat(SkipStream, new[] { "wait 46", "click 929 70", "wait 1.1", "click Loc_001/key", "wait 1.2", "click FoundedItems/Ok",
				"wait 46.1", "click 930 71", "wait 1.3", "click Loc_001/toZoom", "wait 1.4", "click Loc_001zoom1/coin", "wait 1.5", "click FoundedItems/Ok",
				"wait 1.6", "click Loc_001/toZoom", "wait 46.2", "click 931 72", "wait 1.7" }));
			// the stream stopped, the key is next; taken, the chest it opens: each hint spends the meter
			Assert.Contains("In window [Loc_001] hint №1.", run["click 929 70"]);
			Assert.DoesNotContain("btn_Hint at 929,70 [click]", run["wait 1.1"]);
			Assert.Contains("In window [Loc_001] hint №2.", run["click 930 71"]);
			Assert.DoesNotContain("btn_Hint at 929,70 [click]", run["wait 1.3"]);
			// in the zoom, its coin taken: nothing to point at, the first hint of the order tells where to look
			Assert.DoesNotContain("hint №", run["click 931 72"]);
			Assert.Contains("see HintTable/Helpers/textMessage at 530,640 \"Look around the house for what it hides.\"", run["wait 1.7"]);
			Assert.DoesNotContain("btn_Hint at 929,70 [click]", run["wait 1.7"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	// The main menu's music, then Loc_001's music and ambient, from their configs and placeholders (in this process: the player
	// shows no sound).
	[Fact]
	public void MainMenuAndLoc001PlayTheirMusicAndLoc001ItsAmbient()
	{
		string user = NewUser();
		try
		{
			// The game runs inside this process so SoundMgr and the players' AudioSource can be
			// queried directly. It is stopped in finally, before the directory is deleted.
			InProcess.Start(user, null);
			Assert.True(SoundMgr.IsMusicPlayed("Musics/Abduction") && GameObject.Find("MusicPlayer").audio.isPlaying);
			InProcess.Click(BaseWindowControl.iWindowControls["MainMenu"].transform.Find("Play").gameObject);
			// This advances the engine 2 s, long enough for the location to replace the main menu.
			EngineHost.Run(2f);
			Assert.True(SoundMgr.IsMusicPlayed("Musics/CreepySleepy") && !SoundMgr.IsMusicPlayed("Musics/Abduction"));
			Assert.True(SoundMgr.IsSoundPlayed("Ambients/Rain") && GameObject.Find("AmbientPlayer").audio.isPlaying);
		}
		finally
		{
			InProcess.Stop();
			Directory.Delete(user, true);
		}
	}
}
