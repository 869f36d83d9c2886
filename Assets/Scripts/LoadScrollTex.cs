using UnityEngine;


// Текстуры прокрутки для DoScrollTexture (вторая текстура материала), загружаются из Resources "Backgrounds/" при первом обращении.
public static class LoadScrollTex
{
	/// <summary>
	/// Loaded when the class is first accessed. A missing resource leaves its field null.
	/// </summary>
	public static Texture2D sky1		= Load("sky1");
	public static Texture2D displayPC	= Load("displayPC");
	public static Texture2D vertAppear	= Load("vertAppear");
	public static Texture2D trans		= Load("trans");

	private static Texture2D Load(string texName)
	{
		return Resources.Load("Backgrounds/" + texName) as Texture2D;
	}
}
