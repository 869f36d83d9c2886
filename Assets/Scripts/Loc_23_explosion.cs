/*
 * Plays a timed ghost-and-explosion sequence as a single coroutine. OnStart finds the child
 * effects, hides the ghost, stops all emitters and looks up five interface controls on wnd before
 * starting DoAnimate. DoAnimate flickers the ghost in and adds scrolling, vertex and frame effects
 * to it. It zooms and shakes wnd, flickers the ghost out, then fires three explosion emitters and
 * swaps which interface controls are enabled. End then runs EndCor, which calls back at once,
 * returns the view to scale 1 and position (0, 0) and finally kills the effect. OnKill stops the
 * coroutine and removes the effects added to the ghost.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using ObteRia;

public class Loc_23_explosion : FXPrefab
{

    GameObject _ghost;
    GameObject _lightBeams;
    GameObject _smoke;

    GameObject _ex1;
    GameObject _ex2;
    GameObject _ex3;

    /// <summary>
    /// Interface controls found on wnd by name. The four trailers and the explosive one are
    /// switched with different ChangeEnabled flags at the end of the sequence.
    /// </summary>
    BaseMasterInterfaceControl _trailer1;
    BaseMasterInterfaceControl _trailer2;
    BaseMasterInterfaceControl _trailer3;
    BaseMasterInterfaceControl _trailer4;

    BaseMasterInterfaceControl _extrailer;

    //Книциализация фкешена
    protected override void OnInit()
    {
        workingControls = "Menu";
    }

    //На момент убийся
    protected override void OnKill()
    {
        // Stops DoAnimate by name; this works because OnStart starts it by name too.
        StopCoroutine("DoAnimate");

        // Removes the three components that DoAnimate adds to the ghost, then hides it.
        _ghost.UnplugAll<FramesJumping>();
        _ghost.UnplugAll<VertexSwiming>();
        _ghost.UnplugAll<ScrollSecondTextureXY>();

        _ghost.renderer.enabled = false;
    }

    //От нажатия клавишь!!
    protected override void OnClick()
    {
    }

    //callback - сработал - упсошн!
    protected override void OnStart()
    {
        _ghost = BaseControl.FindChildGO(gameObject, "Ghost");
        _lightBeams = BaseControl.FindChildGO(gameObject, "LightBeams");
        _smoke = BaseControl.FindChildGO(gameObject, "Smoke");

        _ex1 = BaseControl.FindChildGO(gameObject, "Ex1");
        _ex2 = BaseControl.FindChildGO(gameObject, "Ex2");
        _ex3 = BaseControl.FindChildGO(gameObject, "Ex3");

        // Everything starts hidden or silent; DoAnimate turns the pieces on in order.
        _ghost.renderer.enabled = false;
        _lightBeams.StopParticlesEmit();
        _smoke.StopParticlesEmit();

        _ex1.StopParticlesEmit();
        _ex2.StopParticlesEmit();
        _ex3.StopParticlesEmit();

        _trailer1 =wnd.GetInterfaceControl("Trailer") as BaseMasterInterfaceControl;
        _trailer2 = wnd.GetInterfaceControl("TrailerLight") as BaseMasterInterfaceControl;
        _trailer3 = wnd.GetInterfaceControl("TrailerLamp") as BaseMasterInterfaceControl;
        _trailer4 = wnd.GetInterfaceControl("TrailerElectro") as BaseMasterInterfaceControl;

        _extrailer = wnd.GetInterfaceControl("Explosive") as BaseMasterInterfaceControl;

        // Started by name so that StopCoroutine("DoAnimate") in OnKill can stop it.
        StartCoroutine("DoAnimate");
    }

    IEnumerator DoAnimate()
    {

        // Light beams appear at 0.6 s and smoke at 1.2 s, and the ghost starts flickering at 1.8
        // s.
        yield return new WaitForSeconds(0.6f);
        _lightBeams.StartParticlesEmit();

        yield return new WaitForSeconds(0.6f);
        _smoke.StartParticlesEmit();

        yield return new WaitForSeconds(0.6f);

        int i = 0;
        float tm;


        // Eight toggles, each held for 0.01 to 0.06 s, take 0.08 to 0.48 s in all. An even count
        // leaves the renderer as it started, and the next line forces it on.
        while (i < 8)
        {
            _ghost.renderer.enabled = !_ghost.renderer.enabled;
            tm = UnityEngine.Random.Range(0.01f, 0.06f);

            yield return new WaitForSeconds(tm);
            i++;
        }
        _ghost.renderer.enabled = true;

        // The added components keep the ghost animated: its second texture scrolls at 0.4 on y,
        // its vertices swim and its frames jump.
        ScrollSecondTextureXY sst = _ghost.Plug<ScrollSecondTextureXY>();
        sst.scrollSpeed = new Vector2(0, 0.4f);

        VertexSwiming cmp = _ghost.Plug<VertexSwiming>();
        cmp.stepTime = 0.2f;
        cmp.swimRadius = 0.1f;

        FramesJumping fj = _ghost.Plug<FramesJumping>();
        fj.stepTime = 0.05f;
        fj.jumpTime = 0.05f;
        fj.ordinaryJump = 1f;
        fj.bigJump = 5f;
        fj.ordinaryJumpNumber = 20;

        yield return new WaitForSeconds(3f);

        // Over 1.5 s, scales wnd to 1.5 and moves it to y = -188, keeping its z.
        iTween.ScaleTo(wnd.gameObject, iTween.Hash("scale",new Vector3(1.5f, 1.5f, 1f),"time",1.5f,"easetype",iTween.EaseType.easeOutQuad));
        iTween.MoveTo(wnd.gameObject, iTween.Hash("position", new Vector3(0, -188, wnd.gameObject.transform.localPosition.z), "time", 1.5f, "easetype", iTween.EaseType.easeOutQuad));
        
        yield return new WaitForSeconds(1.5f);

        // Starts a light shake of 5 s. It is still running when iTween.Stop cuts it off, roughly
        // 2.7 to 3.1 s later.
        iTween.ShakePosition(wnd.gameObject, new Vector3(1,1,0), 5);

        SoundMgr.PlaySound(null, "Loc_23/StartVibrate", false, false, 999f);

        _lightBeams.StopParticlesEmit();

        yield return new WaitForSeconds(0.6f);

        i = 0;

        while (i < 8)
        {
            _ghost.renderer.enabled = !_ghost.renderer.enabled;
            tm = UnityEngine.Random.Range(0.01f, 0.06f);

            yield return new WaitForSeconds(tm);
            i++;
        }

        // The ghost ends hidden after the second flicker.
        _ghost.renderer.enabled = false;

        yield return new WaitForSeconds(2f);

        iTween.Stop(wnd.gameObject);

        // Waits one frame after stopping the tweens before starting the explosion and its new
        // shake.
        yield return null;

        // Ex3 fires first; Ex1 and Ex2 fire 0.3 s later with a second sound and a strong 3 s shake
        // of (20, 20).
        _ex3.StartParticlesEmit();
        SoundMgr.PlaySound(null, "Loc_23/Explosion", false, false, 999f);

        yield return new WaitForSeconds(0.3f);

        _ex1.StartParticlesEmit();
        _ex2.StartParticlesEmit();

        SoundMgr.PlaySound(null, "Loc_23/Explosion", false, false, 999f);
        iTween.ShakePosition(wnd.gameObject, new Vector3(20,20,0), 3);

        yield return new WaitForSeconds(0.4f);

        _smoke.StopParticlesEmit(true);

        // After the explosion, the four trailer controls get one flag set and the explosive
        // control gets another, which differs in its first two flags.
        _trailer1.ChangeEnabled(false, false, false, true, true);
        _trailer2.ChangeEnabled(false, false, false, true, true);
        _trailer3.ChangeEnabled(false, false, false, true, true);
        _trailer4.ChangeEnabled(false, false, false, true, true);

        _extrailer.ChangeEnabled(true, true, false, true, true);

        yield return new WaitForSeconds(0.5f);

        End();

    }

    void End()
    {
        ctrl.DisableIfInterface();

        StartCoroutine("EndCor");
    }

    /// <summary>
    /// CallbackAction fires at once. At 2.1 s the view starts returning, and Kill comes 1.1 s after
    /// that, once the 1 s return tween has had time to finish.
    /// </summary>
    IEnumerator EndCor()
    {

        CallbackAction();

        yield return new WaitForSeconds(2.1f);

        BackCam();

        yield return new WaitForSeconds(1.1f);

        Kill();
    }


    void BackCam()
    {

        // Stops any tween still running on wnd, such as the explosion shake, so the return tweens
        // start from the current pose.
        iTween.Stop(wnd.gameObject);

        iTween.ScaleTo(wnd.gameObject, iTween.Hash("scale", Vector3.one, "time", 1f, "easetype", iTween.EaseType.easeOutQuad));
        iTween.MoveTo(wnd.gameObject, iTween.Hash("position", new Vector3(0, 0, wnd.gameObject.transform.localPosition.z), "time", 1f, "easetype", iTween.EaseType.easeOutQuad));

    }

}
