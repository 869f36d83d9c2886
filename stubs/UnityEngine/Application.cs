// Stand-in for UnityEngine.Application, RuntimePlatform, PlayerPrefs and Resolution: a headless Linux player.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public sealed class Application
	{
		// A Linux player: the game's Windows/OSX-only branches (path separators, Documents folder, media formats) stay off.
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		// The host says whether it is the editor's play mode (EngineHost.IsEditor) or a player (the default).
		public static bool isEditor { get { return EngineHost.IsEditor; } }

		// Unity editor semantics: <project>/Assets (the game takes its parent folder as the one holding Load/).
		public static string dataPath { get { return EngineHost.ProjectRoot + "/Assets"; } }

		// Nothing is opened headless: the URL is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// The host reads EngineHost.QuitRequested.
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}

	// Preferences kept in memory for the run.
	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		public static void SetInt(string key, int value)
		{
			ints[key] = value;
		}
	}
}
