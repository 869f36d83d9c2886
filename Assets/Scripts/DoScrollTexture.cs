/*
 * Replaces the object's material with one that scrolls a second texture over its main one. OnInit
 * picks the second texture and shader by texName, copies over the original main texture, and sets
 * the second texture's tiling and offset. OnUpdate moves that offset each frame, with an optional
 * wobble. OnKill puts the original material back and destroys the new one.
 */
using UnityEngine;
using System;
using System.Collections;

public class DoScrollTexture : Do
{
	private Material mat = null;
	private Material origMat = null;
	private Texture2D tex1 = null;
	private Texture2D tex2 = null;

	public string texName = "Sky";
	public float scrollSpeedX = 0.02f;
	public float scrollSpeedY = 0.02f;
	public float tileX = 1;
	public float tileY = 1;
	public float offsetX = 0;
	public float offsetY = 0;
	public float sinX = 0;
	public float sinY = 0;
	float sinRX;
	float sinRY;

	protected override void OnParse (Hashtable hash)
	{
        if (hash.Contains("texName"))
		{
			texName = (string)hash["texName"];
		}
		if (hash.Contains("speedX"))
		{
			scrollSpeedX = (float)hash["speedX"];
		}
		if (hash.Contains("speedY"))
		{
			scrollSpeedY = (float)hash["speedY"];
		}
		if (hash.Contains("tileX"))
		{
			tileX = (float)hash["tileX"];
		}
		if (hash.Contains("tileY"))
		{
			tileY = (float)hash["tileY"];
		}
		if (hash.Contains("offsetX"))
		{
			offsetX = (float)hash["offsetX"];
		}
		if (hash.Contains("offsetY"))
		{
			offsetY = (float)hash["offsetY"];
		}
		if (hash.Contains("sinX"))
		{
			sinX = (float)hash["sinX"];
		}
		if (hash.Contains("sinY"))
		{
			sinY = (float)hash["sinY"];
		}
	}

	protected override void OnInit ()
	{
		// Only one scroller runs per object: a second copy kills itself before touching the
		// material.
		var doScripts = GetComponents<DoScrollTexture>();
		if (doScripts.Length > 1)
		{
			Kill();
			return;
		}
		
		tex1 = renderer.material.GetTexture("_MainTex") as Texture2D;

		switch (texName)
		{
		case "Sky":
			tex2 = LoadScrollTex.sky1;
			mat = new Material(Shader.Find("Simple/Back2"));
			break;
		case "DisplayPC":
			tex2 = LoadScrollTex.displayPC;
			mat = new Material(Shader.Find("Simple/Back"));
			break;
		case "VertAppear":
			tex2 = LoadScrollTex.vertAppear;
			mat = new Material(Shader.Find("Simple/Back"));
			break;
		// Any unknown texName falls back to the trans texture with the Simple/Back shader.
		default:
			tex2 = LoadScrollTex.trans;
			mat = new Material(Shader.Find("Simple/Back"));
			break;
		}
		// The current material is stored before the swap so OnKill can restore it.
		origMat = renderer.material;
		renderer.material = mat;

		mat.SetTexture("_SecondTex", tex2);
		if (tex1 != null)
			mat.SetTexture("_MainTex", tex1);

		mat.SetTextureScale("_SecondTex", new Vector2(tileX, tileY));
		mat.SetTextureOffset("_SecondTex", new Vector2(offsetX, offsetY));
	}
	
	protected override void OnUpdate()
	{
		// An off-screen but enabled renderer skips the update, so the scroll pauses and later
		// resumes where it stopped.
		if (renderer.enabled && !renderer.isVisible) return;

		if (sinX != 0)
		{
			// The wobble stays on one side of zero: with sinX 1 it moves between 0.015 and 0.045
			// as the cosine runs from -1 to 1. With sinX 0, sinRX keeps its last value, which is 0
			// by default.
			sinRX = sinX * 0.03f * (Mathf.Cos(Time.time) * 0.5f + 1);
		}
		if (sinY != 0)
		{
			sinRY = sinY * 0.03f * (Mathf.Sin(Time.time) * 0.5f + 1);
		}
		
		// Offsets decrease, so positive speeds scroll toward negative u and v. At a speed of 0.02,
		// the texture shifts by one full tile every 50 s.
		offsetX -= Time.deltaTime * scrollSpeedX;
		offsetY -= Time.deltaTime * scrollSpeedY;
		renderer.material.SetTextureOffset("_SecondTex", new Vector2(offsetX + sinRX, offsetY + sinRY));
	}

	protected override void OnKill()
	{
		if (origMat != null)
			renderer.material = origMat;
		Destroy(mat);
		CallbackAction();
	}
}
