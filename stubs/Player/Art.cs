// Stand-in for the imported art that the game's code looks into and that a blank placeholder file (Resources/, Load/Bundles/)
// can't hold: prefabs with a font material or with children, and the children of the Loc_ bundles that the code finds by
// name, with blank textures (they read opaque white). The player adds them before the first frame, as the editor's import
// has them (EngineHost.AddAsset).
using ObteRia;
using UnityEngine;

public static class Art
{
	public static void Add()
	{
		// the sprite-text prefabs (Resources "Texts/..."): the font material names the font texture the game gives them; no
		// text (the texts a config creates stay blank until set)
		foreach (string name in new[] { "CreateText", "BlockText", "InventoryText" })
		{
			GameObject text = new GameObject(name);
			text.AddComponent<MeshFilter>();
			text.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "FontMaterial1" };
			text.AddComponent<SpriteTextMesh>().text = string.Empty;
			EngineHost.AddAsset("Texts/" + name, text);
		}
		// the location name's panel (DoShowLocName): its frame "border" and "Helpers", which takes the name's text
		GameObject label = new GameObject("LocLabel");
		Sprite("border", Vector3.zero, new Vector2(300f, 60f)).transform.parent = label.transform;
		new GameObject("Helpers").transform.parent = label.transform;
		EngineHost.AddAsset("Menu/Prefabs/LocLabel", label);
		// Loc_015: the drum "scroll3", whose texture its three drums roll over
		Bundle("Loc_015", Sprite("scroll3", new Vector3(520f, 185f, 850f), new Vector2(440f, 70f)));
		// Loc_057: the red and blue planes; a chip is kept only over an opaque pixel of its plane
		Bundle("Loc_057", Sprite("RedPlane", new Vector3(290f, 400f, 600f), new Vector2(380f, 500f)),
			Sprite("BluePlane", new Vector3(730f, 400f, 600f), new Vector2(380f, 500f)));
	}

	static GameObject Sprite(string name, Vector3 position, Vector2 size)
	{
		GameObject go = Sprt.Create(position, size);
		go.name = name;
		go.renderer.sharedMaterial.mainTexture = new Texture2D(64, 64, TextureFormat.ARGB32, false);
		return go;
	}

	// A bundle's main asset: the window's root with its art, under the bundle file's path.
	static void Bundle(string window, params GameObject[] art)
	{
		GameObject root = new GameObject(window);
		foreach (GameObject go in art) go.transform.parent = root.transform;
		EngineHost.AddAsset("Load/Bundles/" + window + ".assetbundle", root);
	}
}
