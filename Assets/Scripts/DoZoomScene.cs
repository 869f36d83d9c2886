/*
 * Zooms and pans the window after a delay. WaitZoom starts a scale tween and a move tween
 * together, both named after the window, then kills the action shortly after they finish. OnUpdate
 * aborts early, stopping the coroutine and both tweens, if the window leaves the Show and
 * StartShowing states. The killed flag makes CallbackAction run once even though Kill can be
 * reached from both paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ObteRia;


public class DoZoomScene:Do
{
	
	protected BaseControl ctrl;
	protected BaseWindowControl wnd;
	private bool killed;
	
	#region Public
	public float scale		= 1.5f;
	public float time		= 1.5f;
	public float x;
	public float y;
	public float delay;
	#endregion
	
	#region Constructor
	public DoZoomScene() {}
	#endregion
	
	protected override void OnParse(Hashtable hash)
	{
		if (hash.Contains("scale")) scale = (float)hash["scale"];
		if (hash.Contains("time")) time = (float)hash["time"];
		if (hash.Contains("x")) x = (float)hash["x"];
		if (hash.Contains("y")) y = (float)hash["y"];
		if (hash.Contains("delay")) delay = (float)hash["delay"];
	}
	
	/// <summary>
	/// Whichever component runs this while another DoZoomScene exists removes itself, so a zoom
	/// already in progress keeps going.
	/// </summary>
	private bool CheckDoubleLocal()
	{
		DoZoomScene[] dos = GetComponents<DoZoomScene>();
		if (dos.Length > 1)
		{
			Destroy(this);
			return true;
		}
		return false;
	}
	
	protected override void OnInit()
	{
		if (CheckDoubleLocal()) return;
		StartCoroutine("WaitZoom");
		
	}
	
	protected override void OnUpdate()
	{
		if (_wndCtrl.iState != WindowState.Show && _wndCtrl.iState != WindowState.StartShowing)
		{
			StopCoroutine("WaitZoom");
			iTween.StopByName(_wndCtrl.gameObject, "ZoomPosition" + _wndCtrl.iName);
			iTween.StopByName(_wndCtrl.gameObject, "ZoomScale" + _wndCtrl.iName);
			Kill();
		}
	}
	
	IEnumerator WaitZoom()
	{
		yield return new WaitForSeconds(delay);
		iTween.ScaleTo(_wndCtrl.gameObject, iTween.Hash("name", "ZoomScale" + _wndCtrl.iName, "scale", new Vector3(scale, scale, 1), "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		// x and y come from the parameters; z keeps the window's current local z.
		iTween.MoveTo(_wndCtrl.gameObject, iTween.Hash("name", "ZoomPosition" + _wndCtrl.iName, "position", new Vector3(x, y, _wndCtrl.gameObject.transform.localPosition.z), "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		// The extra 0.05 s lets both tweens finish before Kill.
		yield return new WaitForSeconds(time + 0.05f);
		Kill();
	}
	
	protected override void OnKill()
	{
		if (!killed)
		{
			killed = true;
			CallbackAction();
		}
	}
}	
