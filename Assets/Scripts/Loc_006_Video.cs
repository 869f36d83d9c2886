/*
 * Plays a scripted ghost-and-explosion sequence over the window and then swaps which interface
 * controls are enabled. OnStart finds six child objects, hides the ghost, silences all particle
 * effects and fetches five controls from wnd before starting DoAnimate. DoAnimate runs the
 * timeline with fixed waits: light beams, smoke, a ghost flicker, motion components plugged onto
 * the ghost, a zoom and move of the whole window, a shake, the ghost flickering out, then
 * explosions. Finally the four trailer controls are disabled and Explosive is enabled. End hands
 * over to EndCor, which runs the callback, returns the window to its normal scale and position,
 * and kills the prefab.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

using System.Collections.Generic;

// Loc_006_Video
public class Loc_006_Video : FXPrefab
{
	GameObject _ghost;
	GameObject _lightBeams;
	GameObject _smoke;
	GameObject _ex1;
	GameObject _ex2;
	GameObject _ex3;
	
	BaseMasterInterfaceControl _trailer1;
	BaseMasterInterfaceControl _trailer2;
	BaseMasterInterfaceControl _trailer3;
	BaseMasterInterfaceControl _trailer4;
	BaseMasterInterfaceControl _extrailer;
	
	protected override void OnInit ()
	{
		workingControls = "Menu";
	}
	
	protected override void OnKill ()
	{
		// Stopping by name works only because DoAnimate was started with the string overload.
		// Unplugging the three components added during the sequence leaves the ghost static and
		// hidden if the prefab is killed midway.
		StopCoroutine ("DoAnimate");
		_ghost.UnplugAll<FramesJumping> ();
		_ghost.UnplugAll<VertexSwiming> ();
		_ghost.UnplugAll<ScrollSecondTextureXY> ();
		_ghost.renderer.enabled = false;
	}
	
	protected override void OnClick ()
	{
	}
	
	protected override void OnStart ()
	{
		_ghost = FindChildGO (gameObject, "Ghost", true);
		_lightBeams = FindChildGO (gameObject, "LightBeams", true);
		_smoke = FindChildGO (gameObject, "Smoke", true);
		_ex1 = FindChildGO (gameObject, "Ex1", true);
		_ex2 = FindChildGO (gameObject, "Ex2", true);
		_ex3 = FindChildGO (gameObject, "Ex3", true);
		
		_ghost.renderer.enabled = false;
		_lightBeams.StopParticlesEmit ();
		_smoke.StopParticlesEmit ();
		_ex1.StopParticlesEmit ();
		_ex2.StopParticlesEmit ();
		_ex3.StopParticlesEmit ();
		
		_trailer1 = (BaseMasterInterfaceControl)wnd.GetInterfaceControl ("Trailer");
		_trailer2 = (BaseMasterInterfaceControl)wnd.GetInterfaceControl ("TrailerLight");
		_trailer3 = (BaseMasterInterfaceControl)wnd.GetInterfaceControl ("TrailerLamp");
		_trailer4 = (BaseMasterInterfaceControl)wnd.GetInterfaceControl ("TrailerElectro");
		_extrailer = (BaseMasterInterfaceControl)wnd.GetInterfaceControl ("Explosive");
		
		StartCoroutine ("DoAnimate");
	}
	
	
	private IEnumerator DoAnimate ()
	{
		yield return new WaitForSeconds (0.6f);
		
		_lightBeams.StartParticlesEmit ();
		
		yield return new WaitForSeconds (0.6f);
		
		_smoke.StartParticlesEmit ();
		
		yield return new WaitForSeconds (0.6f);
		
		// Eight toggles starting from hidden leave the ghost hidden, since the count is even. Each
		// state is held for a random 0.01 to 0.06 s, so the flicker lasts about 0.08 to 0.48 s
		// before the ghost is forced visible.
		for (int i=0; i<8; i++) {
			_ghost.renderer.enabled = !_ghost.renderer.enabled;
			
			float tm = Random.Range (0.01f, 0.06f);
			yield return new WaitForSeconds (tm);
		}
		
		_ghost.renderer.enabled = true;
		
		var sst = _ghost.Plug<ScrollSecondTextureXY> ();
		sst.scrollSpeed = new Vector2 (0, 0.4f);
		
		var cmp = _ghost.Plug<VertexSwiming> ();
		cmp.stepTime = 0.2f;
		cmp.swimRadius = 0.1f;
		
		var fj = _ghost.Plug<FramesJumping> ();
		fj.stepTime = 0.05f;
		fj.jumpTime = 0.05f;
		fj.ordinaryJump = 1f;
		fj.bigJump = 5;
		fj.ordinaryJumpNumber = 20;
		
		yield return new WaitForSeconds (3);
		
		// Scales the window to 1.5 in x and y and moves it to y = -188, keeping its current z,
		// both over 1.5 s. The following 1.5 s wait lets the move finish before the shake starts.
		iTween.ScaleTo (wnd.gameObject, iTween.Hash ("scale", new Vector3 (1.5f, 1.5f, 1), "time", 1.5f, "easetype", iTween.EaseType.linear));
		iTween.MoveTo (wnd.gameObject, iTween.Hash ("position", new Vector3 (0, -188, wnd.gameObject.transform.localPosition.z), "time", 1.5f, "easetype", iTween.EaseType.linear));
		
		yield return new WaitForSeconds (1.5f);
		
		iTween.ShakePosition (wnd.gameObject, new Vector3 (1, 1, 0), 5f);
		SoundMgr.PlaySound (null, "Loc_023/StartVibrate", false, false, 999f, false);
		_lightBeams.StopParticlesEmit ();
		
		yield return new WaitForSeconds (0.6f);
		
		// The ghost is visible here, so eight toggles leave it visible again. The assignment after
		// the loop is what actually hides it.
		for (int i=0; i<8; i++) {
			_ghost.renderer.enabled = !_ghost.renderer.enabled;
			
			float tm = Random.Range (0.01f, 0.06f);
			yield return new WaitForSeconds (tm);
		}
		_ghost.renderer.enabled = false;
		yield return new WaitForSeconds (2f);
		
		// The 5 s shake has run only about 2.7 to 3.1 s by now (0.6 s, the flicker and 2 s), so
		// stopping all tweens on the window ends it early. The one-frame yield comes before the
		// stronger explosion shake is started.
		iTween.Stop (wnd.gameObject);
		yield return null;
		
		_ex3.StartParticlesEmit ();
		SoundMgr.PlaySound (null, "Loc_023/Explosion", false, false, 999f, false);
		
		yield return new WaitForSeconds (0.3f);
		
		_ex1.StartParticlesEmit ();
		_ex2.StartParticlesEmit ();
		SoundMgr.PlaySound (null, "Loc_023/Explosion", false, false, 999f, false);
		iTween.ShakePosition (wnd.gameObject, new Vector3 (20, 20, 0), 3f);
		
		yield return new WaitForSeconds (0.4f);
		
		_smoke.StopParticlesEmit (true);
		
		// Every trailer control gets the same flag set with false in front. Explosive gets true in
		// the first two arguments, so it becomes the active control after the blast.
		_trailer1.ChangeEnabled (false, false, false, true, true);
		_trailer2.ChangeEnabled (false, false, false, true, true);
		_trailer3.ChangeEnabled (false, false, false, true, true);
		_trailer4.ChangeEnabled (false, false, false, true, true);
		
		_extrailer.ChangeEnabled (true, true, false, true, true);
		
		yield return new WaitForSeconds (0.5f);
		
		End ();
	}
	
	
	/// <summary>
	/// End hands over to a coroutine so the camera return and Kill can be delayed after the
	/// callback.
	/// </summary>
	void End ()
	{
		ctrl.DisableIfInterface ();
		StartCoroutine ("EndCor");
	}
	
	/// <summary>
	/// The callback fires immediately. The window tween back starts 2.1 s later, and Kill follows
	/// 1.1 s after that, just after the 1 s return tween ends.
	/// </summary>
	IEnumerator EndCor ()
	{
		CallbackAction ();
		
		yield return new WaitForSeconds (2.1f);
		BackCam ();
		yield return new WaitForSeconds (1.1f);
		Kill ();
	}
	
	void BackCam ()
	{
		// Stopping first keeps any leftover shake or move on the window from competing with the
		// return tweens.
		iTween.Stop (wnd.gameObject);
		iTween.ScaleTo (wnd.gameObject, iTween.Hash ("scale", Vector3.one, "time", 1f, "easetype", iTween.EaseType.linear));
		iTween.MoveTo (wnd.gameObject, iTween.Hash ("position", new Vector3 (0, 0, wnd.gameObject.transform.localPosition.z), "time", 1f, "easetype", iTween.EaseType.linear));
	}
}
