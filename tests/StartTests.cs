/*
 * Tests the player's start-up by running it as a separate process through PlayerRun, each test in
 * a fresh temporary user folder that the finally block deletes whatever the outcome. The tests
 * judge what the player showed from the "see" lines in the printed block for each step, and they
 * also check the profile files it left on disk.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartCreatesTheProfileThenTheMainMenuShowsAtOnce()
	{
		// The random folder name keeps runs apart, so no test finds a profile left by another.
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaStart" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			// First run: no profile, so the profile creation asks for a name; the name typed makes the profile.
			var first = PlayerRun.Run(user, "type Alice\\n", "quit");
			// The "start" block holds what the player printed before it read the first scripted
			// line.
			Assert.Contains("see ProfileNew/Helpers/Name", first["start"]);
			Assert.Contains("see ProfileNew/Ok", first["start"]);
			Assert.DoesNotContain("see ProfileNew", first["type Alice\\n"]);
			Assert.Contains("see MainMenu/Play", first["type Alice\\n"]);
			Assert.Contains("\"Alice\"", first["type Alice\\n"]);
			// The search covers the whole user folder, so this also checks that exactly one such
			// profile exists and that it sits in a Players folder.
			string[] profiles = Directory.GetFiles(user, "_1_0041006C006900630065.xml", SearchOption.AllDirectories);
			Assert.Single(profiles);
			Assert.Equal("Players", Path.GetFileName(Path.GetDirectoryName(profiles[0])));

			// Second run: the active profile is loaded and the main menu is shown at once.
			var second = PlayerRun.Run(user, "quit");
			Assert.Contains("see MainMenu/Play", second["start"]);
			Assert.Contains("\"Alice\"", second["start"]);
			Assert.DoesNotContain("see ProfileNew", second["start"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void AStartWithAProfileButNoActiveOneLoadsTheStandardDataAndAsksForAName()
	{
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaStart" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			PlayerRun.Run(user, "type Alice\\n", "quit");
			string active = Directory.GetFiles(user, "_1_0041006C006900630065.xml", SearchOption.AllDirectories)[0];
			// The new name is the same file without its leading underscore, in the same folder;
			// the player must then offer profile creation again, log no error and leave this file
			// in place.
			string inactive = Path.Combine(Path.GetDirectoryName(active), "1_0041006C006900630065.xml");
			File.Move(active, inactive);
			var run = PlayerRun.Run(user, "quit");
			Assert.Contains("see ProfileNew/Ok", run["start"]);
			Assert.DoesNotContain("log Error", run["start"]);
			Assert.True(File.Exists(inactive));
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}

	[Fact]
	public void TheConsoleTextsHaveTheirFontTexture()
	{
		string user = Path.Combine(Path.GetTempPath(), "ObteRiaStart" + Path.GetRandomFileName());
		Directory.CreateDirectory(user);
		try
		{
			// These values are written into the saved profile before the run, so clicking Play is
			// the first step.
			PlayerRun.NewProfile(user, "FirstRun", false, "LastWindow", "Loc_001");
			var run = PlayerRun.Run(user, "click MainMenu/Play", "quit");
			Assert.Contains("see Console/", run["click MainMenu/Play"]);
			Assert.DoesNotContain("Not found Texture for Material", run["click MainMenu/Play"]);
		}
		finally
		{
			Directory.Delete(user, true);
		}
	}
}
