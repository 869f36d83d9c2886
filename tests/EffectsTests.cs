using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ObteRia;
using UnityEngine;
using Xunit;

// Effects, sound, video and text. The game runs in this process, started as the player starts it (the main
// object with its camera and GameStart), so that a test can add the engine's assets (prefabs with children, animations,
// emitters) as the host would and look at what the effects did. The test data config (tests/data/effects/) is merged
// into the main menu's config and saved as the profile's saved main menu, the window shown from the start.
public class EffectsTests : IDisposable, IClassFixture<EffectsTests.UserFolder>
{
	// One user folder for the tests of this class: the game keeps its profile paths in statics, as in one run of the player.
	public sealed class UserFolder : IDisposable
	{
		public readonly string path = Path.Combine(Path.GetTempPath(), "ObteRiaFx" + Path.GetRandomFileName());

		public UserFolder()
		{
			Directory.CreateDirectory(path);
			// Made once for the whole class; each test only saves its own config over the main
			// menu's.
			PlayerRun.NewProfile(path, "FirstRun", false);
		}

		public void Dispose()
		{
			Directory.Delete(path, true);
		}
	}

	readonly string user;
	readonly List<string> log = new List<string>();
	readonly Action<string, string> onLog;

	public EffectsTests(UserFolder folder)
	{
		user = folder.path;
		onLog = (kind, message) => log.Add(kind + ": " + message);
		// Logged is static, so the handler must come off in Dispose, or a later test's messages
		// would land in this list.
		EngineHost.Logged += onLog;
	}

	public void Dispose()
	{
		EngineHost.Logged -= onLog;
		// Stops the game so the next test starts it afresh from its own config.
		InProcess.Stop();
	}

	// The main menu's config with the test's config merged in, saved into the profile, then the game's start (a location's
	// name added to the texts: the game's texts have none).
	GameObject Start(string config, Action assets = null)
	{
		// Saved before the start, which is when the game reads the main menu's config.
		PlayerRun.SaveConfig(user, "MainMenu", "effects/" + config);
		InProcess.Start(user, () =>
		{
			// Runs inside the start, before the assets are added and before the menu is built from
			// them.
			Reg.GetSection("TEXTS")["LocNames"] = new Hashtable { { "045", "Old Mill" } };
			if (assets != null) assets();
		});
		GameObject wnd = GameObject.Find("MainMenu");
		Assert.NotNull(wnd);
		return wnd;
	}

	// How many times the window's action logged that text (a config action "Log <text>").
	int Logged(string text)
	{
		// "PRMS: " and the comma bound the text on both sides, so "ScrollDone" does not count
		// "TexScrollDone".
		return log.Count(l => l.Contains("MSG: Log, PRMS: " + text + ","));
	}

	/// <summary>
	/// Gives "" when there is no error, so Assert.Equal("", Errors()) prints every error when it
	/// fails.
	/// </summary>
	string Errors()
	{
		// (the sounds of the locations the cut-scenes come from are not prepared by the main menu)
		return string.Join("\n", log.Where(l => (l.StartsWith("Error") || l.StartsWith("Exception")) && !l.StartsWith("Error: No SoundElement Loc_")));
	}

	static GameObject Sprite(string name, GameObject parent, float x, float y)
	{
		// Every test sprite is 40 by 40 at depth 60.
		GameObject go = Sprt.Create(new Vector3(x, y, 60f), new Vector2(40f, 40f));
		go.name = name;
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void DoEffectsPluggedByTheConfigRunEndAndCallBack()
	{
		Texture2D art = new Texture2D(8, 8, TextureFormat.ARGB32, false);
		GameObject wnd = Start("Do.xml", () =>
		{
			// the main menu's art: a textured sprite
			GameObject menu = new GameObject("MainMenu");
			// The texture is kept so that the test can check the scroll effect gives back this
			// very object when unplugged.
			Sprite("TexScroll", menu, 940f, 100f).renderer.material.mainTexture = art;
			EngineHost.AddAsset("Menu/Prefabs/MainMenu", menu);
		});
		Assert.Equal("", Errors());
		// Throws a NullReferenceException if the window has no child of that name.
		Func<string, GameObject> obj = n => wnd.transform.Find(n).gameObject;

		// The effects that end by themselves have called back once and are gone; their particles stopped, then destroyed.
		foreach (string done in new[] { "DustDone", "EmitDone", "SparksDone", "QuakeDone", "ZoomDone", "LoopOnceDone" })
		{
			// Exactly once: a second callback would mean the effect ended twice.
			Assert.Equal(1, Logged(done));
		}
		Assert.Null(obj("Dust").GetComponent<DoDust>());
		// The quake and the zoom have given the window back its scale.
		Assert.Equal(new Vector3(1f, 1f, 1f), wnd.transform.localScale);
		Assert.False(obj("Emit").transform.GetChild(0).particleEmitter.emit);
		Assert.Null(obj("LoopOnce").audio);

		// The running ones do what their parameters say.
		ParticleEmitter fire = obj("Fire").transform.GetChild(0).particleEmitter;
		Assert.True(fire.emit);
		Assert.Equal(new[] { 3f, 4f }, new[] { fire.minSize, fire.maxSize });
		Assert.True(fire.gameObject.audio.loop && fire.gameObject.audio.isPlaying);
		Assert.True(obj("LoopOn").audio.loop);
		Assert.Equal("Simple/Back2", obj("Scroll").renderer.material.shader.name);
		Vector2 second = obj("Scroll").renderer.material.GetTextureOffset("_SecondTex");
		Vector2 main = obj("TexScroll").renderer.material.GetTextureOffset("_MainTex");
		Vector3[] grass = obj("Grass").GetComponent<MeshFilter>().mesh.vertices;
		GameObject swing = wnd.transform.Find("Swing_anchor").gameObject;
		Assert.Equal("Swing", swing.transform.GetChild(0).name);
		Assert.Equal("Old Mill", obj("Loc_045").transform.Find("LocLabel/Helpers/LabelText").gameObject.SpriteTextGet());
		Assert.NotNull(obj("Periodic").audio);
		Transform hand = wnd.transform.Find("SmokeAnchor");
		// A step is 1/50 s (1500 steps make 30 s below), so these 50 steps are 1 s. A z above 180
		// is a turn the other way: z = 330 counts as 30.
		float lowest = 1f, turned = 0f;
		for (int i = 0; i < 50; i++)
		{
			EngineHost.Step(1);
			lowest = Mathf.Min(lowest, obj("Flash").renderer.material.color.a);
			if (hand.localEulerAngles.z > 180f) turned = Math.Max(turned, 360f - hand.localEulerAngles.z);
		}
		// The flash dims to between 0.2 and 0.3 of full alpha within that second.
		Assert.InRange(lowest, 0.2f, 0.3f);
		Assert.InRange(turned, 29f, 31f);
		Assert.Equal(new Vector3(760f, 120f, 60f), hand.localPosition);   // the hand swings about its anchor, a point of the window
		Assert.Contains(wnd.GetComponentsInChildren<ParticleEmitter>(false), e => e.name.StartsWith("CigarPuffMini"));
		// The two scrolls move their offsets in opposite directions, each by more than 0.3 in the
		// second.
		Assert.True(obj("Scroll").renderer.material.GetTextureOffset("_SecondTex").x < second.x - 0.3f);
		Assert.True(obj("TexScroll").renderer.material.GetTextureOffset("_MainTex").x > main.x + 0.3f);
		Assert.NotEqual(grass, obj("Grass").GetComponent<MeshFilter>().mesh.vertices);
		Assert.NotEqual(0f, swing.transform.localEulerAngles.z);

		// The config's button unplugs them: each restores what it changed and calls back once.
		InProcess.Click(obj("FxStop"));
		foreach (string done in new[] { "FireDone", "FlashDone", "GrassDone", "PeriodicDone", "ScrollDone", "SmokeDone", "SwingDone", "TemplDone", "TexScrollDone", "LocNameDone" })
		{
			Assert.Equal(1, Logged(done));
		}
		Assert.False(fire.emit);
		Assert.Null(obj("LoopOn").audio);
		Assert.Null(obj("LoopOn").GetComponent<DoLoopSound>());
		Assert.Equal(wnd.transform, obj("Swing").transform.parent);
		Assert.Equal(new Vector3(820f, 100f, 60f), obj("Swing").transform.localPosition);
		Assert.Equal(Vector3.zero, obj("Swing").transform.localEulerAngles);
		// The grass gets the template's vertices back.
		Assert.Equal(obj("Templ").GetComponent<MeshFilter>().mesh.vertices, obj("Grass").GetComponent<MeshFilter>().mesh.vertices);
		Assert.Same(art, obj("TexScroll").renderer.material.mainTexture);
		Assert.Null(wnd.transform.Find("Swing_anchor"));
		Assert.Null(obj("Loc_045").transform.Find("LocLabel"));
		// Two seconds let the last particles of the stopped emitters die.
		EngineHost.Run(2f);
		Assert.Equal(0, obj("Dust").transform.childCount);   // the stopped particles go when their last one has died
		Assert.Equal("", Errors());
	}

	// The Do effects' art of Do.xml: the main menu's textured sprite.
	static Action DoArt(Texture2D art)
	{
		return () =>
		{
			GameObject menu = new GameObject("MainMenu");
			Sprite("TexScroll", menu, 940f, 100f).renderer.material.mainTexture = art;
			EngineHost.AddAsset("Menu/Prefabs/MainMenu", menu);
		};
	}

	[Fact]
	public void ScrollTextureUnpluggedGivesTheSpriteItsOwnMaterialBack()
	{
		Texture2D art = new Texture2D(8, 8, TextureFormat.ARGB32, false);
		GameObject wnd = Start("Do.xml", DoArt(art));
		Renderer scroll = wnd.transform.Find("Scroll").renderer;
		Assert.Equal("Simple/Back2", scroll.material.shader.name);
		InProcess.Click(wnd.transform.Find("FxStop").gameObject);
		Assert.Equal(1, Logged("ScrollDone"));
		Assert.NotNull(scroll.material);
		// The scroll's shader is gone: the sprite has its own material back, not a null one.
		Assert.NotEqual("Simple/Back2", scroll.material.shader.name);
		Assert.Equal("", Errors());
	}

	// The game's own culture, ru-RU, writes a comma for the decimal point: the configs' numbers (0.5) are read all the same.
	[Fact]
	public void TheConfigsDecimalNumbersReadUnderTheGamesOwnCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// CurrentCulture is set for this thread only and is restored in the finally, so that later
		// tests read numbers as before.
		CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
		try
		{
			GameObject wnd = Start("Do.xml", DoArt(new Texture2D(8, 8, TextureFormat.ARGB32, false)));
			Assert.Equal("", Errors());
			Renderer scroll = wnd.transform.Find("Scroll").renderer;
			float offset = scroll.material.GetTextureOffset("_SecondTex").x;
			EngineHost.Run(1f);
			// After 1 s at speed 0.5 the offset is 0.5 lower, checked to one decimal place.
			Assert.Equal(offset - 0.5f, scroll.material.GetTextureOffset("_SecondTex").x, 1);   // speedX 0.5
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	// A sound played again on a source that still holds its clip (the dialogue player keeps its source) plays again.
	[Fact]
	public void ASoundPlayedAgainOnItsSourcePlaysAgain()
	{
		Start("Do.xml", DoArt(new Texture2D(8, 8, TextureFormat.ARGB32, false)));
		SoundMgr.PlayDialogue("SoundTest");
		EngineHost.Step(1);
		AudioSource dialogue = GameObject.Find("DialoguePlayer").audio;
		Assert.True(dialogue.isPlaying);
		// Half a second past the clip's length, so the first playing has surely ended.
		EngineHost.Run(dialogue.clip.length + 0.5f);
		Assert.False(dialogue.isPlaying);
		SoundMgr.PlayDialogue("SoundTest");
		EngineHost.Step(1);
		Assert.True(dialogue.isPlaying && SoundMgr.IsSoundPlayed("SoundTest"));
	}

	// A cut-scene prefab as the engine's asset: the script and an Animation on the root, and the children at these paths
	// (each drawn, with an emitter and an Animation).
	static void AddFX(string name, params string[] paths)
	{
		GameObject root = new GameObject(name);
		root.active = false;   // its scripts wake in the copy AddFX makes
		// The script is added by the prefab's own name, so each name given to AddFX must be a
		// script type.
		root.AddComponent(name);
		root.AddComponent<Animation>();
		foreach (string path in paths)
		{
			Transform parent = root.transform;
			foreach (string part in path.Split('/'))
			{
				// Paths that share a start share its objects: "Plane01/L006z2Poison/Foam" and
				// ".../Sparks1" get one Plane01 and one L006z2Poison.
				Transform child = parent.Find(part);
				if (child == null)
				{
					GameObject go = Sprite(part, parent.gameObject, 0f, 0f);
					go.AddComponent<ParticleEmitter>();
					go.AddComponent<Animation>();
					child = go.transform;
				}
				parent = child;
			}
		}
		EngineHost.AddAsset("FX/" + name, root);
	}

	static string[] Ghost(string n)
	{
		// The five parts of a ghost, all under one node of that name.
		return new[] { n + "/ghostBlackFon", n + "/ghostKind", n + "/ghostEvil", n + "/skull", n + "/bone1" };
	}

	[Fact]
	public void CutScenePrefabsAddedByTheConfigRunToTheirEndChangeTheControlsAndCallBackOnce()
	{
		string[] explosion = { "Ghost", "LightBeams", "Smoke", "Ex1", "Ex2", "Ex3" };
		GameObject wnd = Start("FX.xml", () =>
		{
			AddFX("Knife");
			AddFX("Loc_004z3_Paper", "back", "bone1");
			AddFX("Loc_006_Video", explosion);
			AddFX("Loc_006z2_Bleach", "Plane01/L006z2Poison/Foam", "Plane01/L006z2Poison/Sparks1", "Plane01/L006z2Poison/Sparks2");
			AddFX("Loc_009_SawWood", "sparks1", "sparks2");
			AddFX("Loc_01_ghost", "Loc01_Ghost/ghostKind", "Loc01_Ghost/ghostBlackFon");
			AddFX("Loc_05_ghost", Ghost("Loc05_Ghost"));
			AddFX("Loc_101_ghost", Ghost("Loc101_Ghost"));
			AddFX("Loc_17_ghost", "Loc17_Ghost/ghostKind", "Loc17_Ghost/ghostBlackFon");
			AddFX("Loc_23_explosion", explosion);
			AddFX("Loc_39_ghost", Ghost("Loc39_Ghost"));
			AddFX("Loc_52_ghost", "ghostSmoke", "Loc52_Ghost/ghostBlackFon", "Loc52_Ghost/ghostEvil", "Loc52_Ghost/skull");
			AddFX("Loc_73_ghost", Ghost("Loc73_Ghost"));
			AddFX("VideoBorders", "top", "bottom");
			AddFX("Loc_05_FX");
		});
		Func<string, BaseMasterInterfaceControl> ctrl = n => wnd.transform.Find(n).GetComponent<BaseMasterInterfaceControl>();
		// Before any time passes, the ghost's holder and the trailer are both enabled.
		Assert.True(ctrl("H_Loc_73_ghost").interfaceEnabled && ctrl("Trailer").interfaceEnabled);
		EngineHost.Run(15f);
		// the letter-box borders slide in and stay till the config deletes them, with Loc_05_FX (when the paper is done)
		Assert.Equal(344f, wnd.transform.Find("H_VideoBorders/VideoBorders/top").localPosition.y);
		// the paper and the two ghosts that wait wait for a click on them: the cursor over them, then a press
		foreach (Vector3 at in new[] { new Vector3(290f, 400f, 0f), new Vector3(500f, 400f, 0f) })
		{
			// First the paper at 290,400, then a ghost at 500,400; two steps let the hover
			// register before the press.
			EngineHost.SetMousePosition(at);
			EngineHost.Step(2);
			EngineHost.SetMouseButton(0, true); EngineHost.Step(2);
			EngineHost.SetMouseButton(0, false); EngineHost.Run(0.5f);   // (the game ignores input 0.2 s after a click)
		}
		EngineHost.Run(20f);
		string[] ends = { "Knife", "Loc_004z3_Paper", "Loc_006_Video", "Loc_006z2_Bleach", "Loc_009_SawWood", "Loc_01_ghost", "Loc_05_ghost",
			"Loc_101_ghost", "Loc_17_ghost", "Loc_23_explosion", "Loc_39_ghost", "Loc_52_ghost", "Loc_73_ghost" };
		foreach (string fx in ends)
		{
			// The effect's name is the message, so a failure says which one did not call back.
			Assert.True(1 == Logged(fx + "Done"), fx);
			Assert.False(ctrl("H_" + fx).interfaceEnabled, fx);
		}
		// the explosions swap the trailer for the wreck and give the window back its scale and place
		foreach (string trailer in new[] { "Trailer", "TrailerLight", "TrailerLamp", "TrailerElectro" }) Assert.False(ctrl(trailer).interfaceEnabled);
		Assert.True(ctrl("Explosive").interfaceEnabled);
		Assert.Equal(Vector3.one, wnd.transform.localScale);
		Assert.Null(wnd.transform.Find("H_Loc_23_explosion/Loc_23_explosion"));
		Assert.Null(wnd.transform.Find("H_VideoBorders/VideoBorders"));
		Assert.Null(wnd.transform.Find("H_Loc_05_FX/Loc_05_FX"));
		// Loc_05_FX is deleted by the config, not ended, so it never calls back.
		Assert.Equal(0, Logged("Loc_05_FXDone"));
		Assert.Equal("", Errors());
	}

	[Fact]
	public void SceneBehavioursSoundsVideoAndTextsOfTheConfig()
	{
		GameObject wnd = Start("Scene.xml", () =>
		{
			// the main menu's art: leaves and sparks with their emitters, the crow with its animation
			GameObject menu = new GameObject("MainMenu");
			foreach (string n in new[] { "L1", "L2", "L3", "Spk", "SpkS" }) Sprite(n, menu, 500f, 300f).AddComponent<ParticleEmitter>();
			Sprite("Crow", menu, 600f, 300f).AddComponent<Animation>();
			EngineHost.AddAsset("Menu/Prefabs/MainMenu", menu);
		});
		Assert.Equal("", Errors());
		Func<string, GameObject> obj = n => wnd.transform.Find(n).gameObject;
		foreach (string[] plugged in new[] { new[] { "L1", "leavesWind1_s" }, new[] { "L2", "leavesWind2_s" }, new[] { "L3", "leavesWind3_s" },
			new[] { "Spk", "electroSparcs" }, new[] { "SpkS", "electroSparcsSilent" }, new[] { "Crow", "crow1" }, new[] { "Sky", "sky1" },
			new[] { "Tesla", "Tesla" }, new[] { "Jump", "FramesJumping" }, new[] { "Flash", "Flashing" } })
		{
			// Looked up by type name; the name is the message, so a failure says which behaviour
			// is missing.
			Assert.True(obj(plugged[0]).GetComponent(plugged[1]) != null, plugged[1]);
		}
		Assert.NotNull(wnd.GetComponent<moon_s>());
		Assert.Null(wnd.transform.Find("Fade"));   // faded out and destroyed
		Assert.Equal(3, obj("Tesla").transform.Find("bolts_pool").childCount);

		// the menu's text: a glyph per character on the font texture the start registered; the cursor text of the object
		// "textPlayer_copy" is the window's text "textPlayer"
		GameObject title = obj("Helpers/textPlayer");
		Assert.Equal("Tester", title.SpriteTextGet());
		// "Tester" has 6 characters, 6 vertices each.
		Assert.Equal(6 * 6, title.GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Same(Reg.Get<Texture2D>("COMMON", "FontTexture1"), title.renderer.material.mainTexture);
		Assert.Equal("Player", obj("textPlayer_copy").transform.GetChild(0).gameObject.SpriteTextGet());

		// music and ambient (the interface's sounds), the video on its plane, particles as the window's child
		Assert.True(SoundMgr.IsMusicPlayed("Crow1"));
		Assert.True(GameObject.Find("AmbientPlayer").audio.isPlaying);
		// volumes: the message's times the config's (CONFIG SndMusic, SndEffect 0.7)
		Assert.Equal(0.7f, GameObject.Find("MusicPlayer").audio.volume, 3);
		// The ambient message's 0.5 times the config's 0.7 gives 0.35.
		Assert.Equal(0.35f, GameObject.Find("AmbientPlayer").audio.volume, 3);
		Assert.True(VideoMgr.IsVideoPlayed("Intro"));
		Assert.NotNull(wnd.transform.Find("Intro"));
		Assert.Equal(new Vector3(20f, 10f, -5f), obj("Sparks_fx").transform.localPosition);

		// over 30 s: each behaviour does its part
		Vector3 sky = obj("Sky").renderer.sharedMaterial.GetTextureOffset("_MainTex");
		Vector3 jump = obj("Jump").transform.localPosition;
		var seen = new HashSet<string>();
		// 1500 steps of 1/50 s make the 30 s.
		for (int i = 0; i < 1500; i++)
		{
			EngineHost.Step(1);
			if (!obj("Flash").renderer.enabled || obj("Flash").renderer.material.color.a < 0.5f) seen.Add("flash");
			if (obj("Jump").transform.localPosition != jump) seen.Add("jump");
			// Both states are recorded, so each emitter must have been seen both on and off.
			foreach (string n in new[] { "L1", "L2", "L3", "Spk", "SpkS" }) seen.Add(n + obj(n).particleEmitter.emit);
			if (obj("Crow").transform.localScale == Vector3.one) seen.Add("crow");
			if (obj("EF1").transform.Find("Sparks(Clone)") != null) seen.Add("sparks");
			// 200 steps are 4 s: by then the hint has ended once.
			if (i == 200) Assert.Equal(1, Logged("HintDone"));
		}
		foreach (string s in new[] { "flash", "jump", "crow", "sparks", "L1True", "L1False", "L2True", "L2False", "L3True", "L3False", "SpkTrue", "SpkFalse", "SpkSTrue", "SpkSFalse" })
		{
			Assert.Contains(s, seen);
		}
		Assert.Null(obj("textPlayer_copy").GetComponent<DoCursorText>());
		Assert.Equal(0, obj("textPlayer_copy").transform.childCount);
		Assert.NotEqual(sky, (Vector3)obj("Sky").renderer.sharedMaterial.GetTextureOffset("_MainTex"));
		Assert.Equal(1, Logged("VideoDone"));   // its 10 s played
		Assert.Null(wnd.transform.Find("Intro"));

		// a button's sounds: from the window's own folder, and the interface's
		InProcess.Click(obj("FxSound"));
		Assert.True(SoundMgr.IsSoundPlayed("MainMenu/Lightning") && SoundMgr.IsSoundPlayed("SoundTest"));
		// Half a second passes the 0.2 s in which the game ignores input after a click, so the
		// next click counts.
		EngineHost.Run(0.5f);

		InProcess.Click(obj("FxStop"));
		// One second for the music to fade out and its source to go.
		EngineHost.Run(1f);
		Assert.True(SoundMgr.isPaused);
		Assert.False(SoundMgr.IsMusicPlayed("Crow1"));
		Assert.Null(GameObject.Find("MusicPlayer").audio);   // faded out, its source gone
		Assert.Null(obj("Flash").GetComponent<Flashing>());
		Assert.Null(obj("EF1").GetComponent<ElectricFlashingGroup>());
		Assert.NotNull(obj("Sparks_fx").GetComponent<WaitAndDestroy>());
		Assert.False(obj("Sparks_fx").particleEmitter.emit);
		Assert.Equal("", Errors());
	}
}
