/*
 * Scrolls a renderer's main texture horizontally. OnInit swaps in a copy of the texture set to
 * repeat wrapping, so the shared texture asset is left untouched. OnUpdate moves the x offset each
 * frame. OnKill puts the original texture back.
 */
using System;
using System.Collections;
using UnityEngine;

using ObteRia;


public class DoTextureScroll:Do
{
	public float scrollSpeed = 0.02f;
	private Texture _oldTexture;
	
	#region Constructor
	public DoTextureScroll() {}
	#endregion
	
	protected override void OnParse(Hashtable hash)
	{
		if (hash.Contains("scrollSpeed")) scrollSpeed = (float)hash["scrollSpeed"];
	}
	
	protected override void OnInit()
	{
		// make instance of texture
		_oldTexture = renderer.material.mainTexture;
		Texture obj = (Texture)UnityEngine.Object.Instantiate(_oldTexture);
		obj.wrapMode = TextureWrapMode.Repeat;
		renderer.material.mainTexture = obj;
	}
	
	
	protected override void OnUpdate()
	{
		// Offset only advances while the renderer is enabled and on screen.
		if (renderer.enabled && renderer.isVisible)
		{
			Vector2 f = renderer.material.GetTextureOffset("_MainTex");
			// At 0.02 per second the texture moves one full width every 50 s.
			f.x = f.x + Time.deltaTime * scrollSpeed;
			renderer.material.SetTextureOffset ("_MainTex", f);
		}
	}
	
	
	protected override void OnKill()
	{
		renderer.material.mainTexture = _oldTexture;
		CallbackAction();
	}
}	
