using System;
using System.Linq;
using System.Reflection;
using ObteRia;
using UnityEngine;

// The game run in this process, started as the player starts it (stubs/Player: the main object with its camera and
// GameStart), so that a test can add the engine's assets as the host would (prefabs and bundles with children) before
// the first frame, then drive it by the mouse and look at the objects.
public static class InProcess
{
	// The start with the user folder (XDG_DATA_HOME) in user, as a new run of the player: the statics an earlier start in this
	// process left (its registry, profiles, windows, sound pause) reset; the assets added before any frame; the boot run.
	public static void Start(string user, Action assets)
	{
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", user);
		Reg.isInitialized = false;
		Plr.pathConfig = null;
		// _isInitialized is private, so it is reached by reflection; if the field is renamed,
		// GetField returns null and SetValue throws.
		typeof(Plr).GetField("_isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		BaseWindowControl.iWindowControls = null;
		SoundMgr.isPaused = false;
		Program.OpenFirstScene();
		// After the first scene opens but before any frame, so the boot finds the assets in place.
		if (assets != null) assets();
		EngineHost.Run(3f);
	}

	// The scene unloaded as Unity does it, its objects told (their global listeners go), then emptied.
	public static void Stop()
	{
		// Only the roots are destroyed, and their children go with them; ToList takes a copy
		// first, so the walk doesn't run over a scene that is changing.
		foreach (GameObject go in EngineHost.SceneObjects().ToList()) if (go.transform.parent == null) UnityEngine.Object.Destroy(go);
		// Destroy takes effect at the end of a frame, so one step runs before Reset.
		EngineHost.Step(1);
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
	}

	// A click on the object's centre on the screen, or on a screen point: the cursor there, a frame, then a press.
	public static void Click(GameObject go)
	{
		Click(Camera.main.WorldToScreenPoint(go.renderer.bounds.center));
	}

	public static void Click(Vector3 screenPoint)
	{
		EngineHost.SetMousePosition(screenPoint);
		EngineHost.Step(1);
		EngineHost.SetMouseButton(0, true); EngineHost.Step(2);
		EngineHost.SetMouseButton(0, false); EngineHost.Step(2);
	}
}
