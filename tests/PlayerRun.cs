using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using ObteRia;
using Xunit;

// Runs the player (stubs/Player) as its own process on a script of input lines, with the user folder (XDG_DATA_HOME)
// in userDir, and splits what it printed into one block per line ("> line" and what the player saw after it).
public static class PlayerRun
{
	public static Dictionary<string, string> Run(string userDir, params string[] lines)
	{
		return RunWith(string.Empty, userDir, lines);
	}

	// The same with the player's arguments (e.g. "--editor -projectPath <dir>").
	public static Dictionary<string, string> RunWith(string args, string userDir, params string[] lines)
	{
		var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + args)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		psi.Environment["XDG_DATA_HOME"] = userDir;
		using (Process p = Process.Start(psi))
		{
			// Both output pipes are drained asynchronously before stdin is written, so a full
			// stdout or stderr buffer cannot block the player while the test still waits on it.
			var err = p.StandardError.ReadToEndAsync();
			var output = p.StandardOutput.ReadToEndAsync();
			foreach (string line in lines) p.StandardInput.WriteLine(line);
			p.StandardInput.Flush();   // stdin stays open: the player ends by its own "quit"
			// 120000 ms is two minutes; on timeout the whole process tree is killed, so the pipes
			// close and output.Result can complete.
			if (!p.WaitForExit(120000))
			{
				p.Kill(true);
				throw new TimeoutException("the player did not end; it printed:\n" + output.Result);
			}
			if (p.ExitCode != 0) throw new Exception("the player failed (" + p.ExitCode + "):\n" + output.Result + err.Result);
			var blocks = new Dictionary<string, string>();
			string key = null;
			// Text before the first "> " line is dropped. A script line given twice keeps only the
			// block of its last occurrence.
			foreach (string line in output.Result.Split('\n'))
			{
				if (line.StartsWith("> ")) { key = line.Substring(2); blocks[key] = string.Empty; }
				else if (key != null) blocks[key] += line + "\n";
			}
			return blocks;
		}
	}

	// A first start that creates the profile "Tester", then the given PLAYER values (key, value, ...) written into it,
	// as a player who has played that far would have them.
	public static void NewProfile(string userDir, params object[] playerValues)
	{
		Run(userDir, "type Tester\\n", "quit");
		// The "_1_" prefix marks the active profile. Only the first match is used, so userDir
		// should hold one profile.
		string file = Directory.GetFiles(userDir, "_1_*.xml", SearchOption.AllDirectories)[0];
		var player = new Hashtable();
		PList.Load(file, player);
		// Values go in as key/value pairs; a trailing key with no value is ignored.
		for (int i = 0; i + 1 < playerValues.Length; i += 2) player[playerValues[i]] = playerValues[i + 1];
		PList.Save(file, player, false);
	}

	// The window's config (Load/Controls/<window>.xml) with the test data tests/data/<data> added to it dict by dict,
	// saved into the profile as the window's saved config, which BaseControl.LoadConfig reads.
	public static void SaveConfig(string userDir, string window, string data, [CallerFilePath] string src = "")
	{
		string tests = Path.GetDirectoryName(src);
		Hashtable config = new Hashtable(), added = new Hashtable();
		// PList.Load returns an empty string on success, so any error text fails the test here.
		Assert.Equal(string.Empty, PList.Load(Path.Combine(tests, "..", "Load", "Controls", window + ".xml"), config));
		Assert.Equal(string.Empty, PList.Load(Path.Combine(tests, "data", data), added));
		Merge(config, added);
		string profile = Directory.GetFiles(userDir, "_1_*.xml", SearchOption.AllDirectories)[0];
		// The saved config goes into the folder "1" beside the profile file.
		PList.Save(Path.Combine(Path.GetDirectoryName(profile), "1", window + ".xml"), config, false);
	}

	static void Merge(Hashtable into, Hashtable added)
	{
		foreach (DictionaryEntry e in added)
		{
			// Nested dicts are merged key by key; any other value replaces what the config had.
			if (into[e.Key] is Hashtable && e.Value is Hashtable) Merge((Hashtable)into[e.Key], (Hashtable)e.Value);
			else into[e.Key] = e.Value;
		}
	}
}
