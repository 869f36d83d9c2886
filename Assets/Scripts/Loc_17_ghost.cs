/*
 * Shows a ghost that idles in one animation while a dark background fades in. The background holds
 * at 0.8 while a smoke emitter runs for about 4 s, and then it fades out. OnStart runs Start2,
 * which places the effect and starts the body's default clip at 0.3 speed for idle. Start2 also
 * spawns the smoke prefab under the background with emission off. From then on, Update2 scrolls
 * the ghost texture and advances levelBeh. It calls End on any frame where the body animation is
 * not playing, regardless of phase.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using ObteRia;

public class Loc_17_ghost : FXPrefab
{

    bool startUpdate;

    /// <summary>
    /// Phase value: 0 records the start time, 10 fades in, 20 emits smoke, 30 fades out and 40
    /// idles.
    /// </summary>
    int levelBeh;
    /// <summary>
    /// Time.time when the current timed phase began; phase 20 measures its 4 seconds from it.
    /// </summary>
    float levelBehTime;

    float time1;

    float offsetY;

    float scale;
    float scaleD;

    float alpha;

    /// <summary>
    /// Second alpha that fades from 1 at 1.9 per second during phase 30.
    /// </summary>
    float alpha2;

    Vector2 offset;

    GameObject body;
    GameObject particleTur;
    GameObject ghostKind;
    GameObject ghostBlackFon;
    GameObject ghostSmoke1;
    GameObject ghostSmoke2;

    Transform particleTurT;
    Transform ghostKindT;
    Transform pivotRot1T;

    Material ghostBSmat;

    float x, y, z;

    ParticleEmitter ghostSmoke1pe;
    ParticleEmitter ghostSmoke2pe;

    public float animateTime = 999994f;

    //Сами методы

    void Update()
    {
        if (startUpdate)
        {
            Update2();
        }
    }

    void Update2()
    {

        if (Time.time - time1 > 0.03f)
        {

            time1 = Time.time;

            offsetY += 0.02f;

            offset = new Vector2(0, offsetY);
            ghostKind.renderer.material.SetTextureOffset("_Clouds", offset);

            // This y jitter range (±0.01) is wider than the x range (-0.0001 to 0.001); both are
            // redrawn each tick.
            offset = new Vector2(UnityEngine.Random.Range(-0.0001f, 0.001f), UnityEngine.Random.Range(-0.01f, 0.01f));
            ghostKind.renderer.material.SetTextureOffset("_MainTex", offset);

        }

        // Checked before the switch, so the clip ending cuts the sequence short in any phase.
        if (!body.animation.isPlaying)
        {
            End();
        }

        switch (levelBeh)
        {
            case 0:
                levelBehTime = Time.time;
                levelBeh = 10;
                break;

            case 10:

                // Fades in from 0 to 0.8 at 0.4 per second, which takes about 2 s.
                alpha = CurveValue3(alpha, 0.8f, 0.4f);

                // Reaching exactly 0.8 is possible because CurveValue3 snaps to its destination.
                if (alpha == 0.8f)
                {
                    levelBeh = 20;
                    levelBehTime = Time.time;
                    ghostSmoke1pe.emit = true;
                }

                break;

            case 20:

                // Smoke emits for a little over 4 s after the fade-in completes.
                if (Time.time - levelBehTime > 4)
                {
                    ghostSmoke1pe.emit = false;
                    // Detaching the smoke from the background means it no longer follows the ghost
                    // once emission stops.
                    ghostSmoke1.transform.parent = null;
                    levelBeh = 30;
                }

                break;

            case 30:

                // Fades the background from 0.8 to 0 at 0.8 per second, which takes about 1 s.
                alpha = CurveValue3(alpha, 0.0f, 0.8f);
                alpha2 = CurveValue3(alpha2, 0.0f, 1.9f);
                
                if (alpha == 0)
                {
                    levelBeh = 40;
                }

                break;


            case 40:
                break;
        }

        // The background alpha is taken from alpha each frame, so phases 10 and 30 set what is
        // seen.
        ghostBSmat.color = new Color(1.0f, 1.0f, 1.0f, alpha);

    }

    void Start2()
    {
        levelBeh = 0;
        alpha = 0.0f;
        alpha2 = 1.0f;

        // Fixed placement in the parent's local space.
        transform.localPosition = new Vector3(385, 451, 0);

        body = gameObject.transform.Find("Loc17_Ghost").gameObject;
        
        body.animation["idle"].speed = 0.3f;
        // Play() with no name plays the default clip.
        body.animation.Play();

        ghostKind = gameObject.transform.Find("Loc17_Ghost/ghostKind").gameObject;
        ghostBlackFon = gameObject.transform.Find("Loc17_Ghost/ghostBlackFon").gameObject;

        ghostBSmat = ghostBlackFon.renderer.material;
        ghostBSmat.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        
        GameObject go;

        //особая анимция

        go = Resources.Load("FX/Res/ghostSmoke3") as GameObject;
        // The prefab is loaded from Resources and a new smoke instance is created on every
        // OnStart.
        ghostSmoke1 = (GameObject)GameObject.Instantiate(go);
        ghostSmoke1.transform.parent = gameObject.transform.Find("Loc17_Ghost/ghostBlackFon");
        // Placed at (30, 0, 300) relative to the background, with emission off until the fade-in
        // finishes.
        ghostSmoke1.transform.localPosition = new Vector3(30, 0, 300);
        ghostSmoke1pe = ghostSmoke1.GetComponent("ParticleEmitter") as ParticleEmitter;
        ghostSmoke1pe.emit = false;

    }

    /// <summary>
    /// Steps current toward destination by at most curve × deltaTime and clamps at destination.
    /// Example: 0 toward 0.8 at 0.4 with deltaTime 0.02 gives 0.008.
    /// </summary>
    float CurveValue3(float current, float destination, float curve)
    {
        curve *= Time.deltaTime;
        float direction = Mathf.Sign(destination - current);
        float newValue = curve * direction;
        if (Mathf.Abs(newValue) > Mathf.Abs(destination - current))
            current = destination;
        else
            current += newValue;
        return current;
    }

    //Книциализация фкешена
    protected override void OnInit()
    {
        workingControls = "Menu";
    }

    //На момент убийся
    protected override void OnKill()
    {
        gameObject.StopParticlesEmit();
    }

    //От нажатия клавишь!!
    protected override void OnClick()
    {
    }

    //callback - сработал - упсошн!
    protected override void OnStart()
    {
        startUpdate = false;
        // Update2 runs only after Start2 has set the objects and the emitter it uses.
        Start2();
        startUpdate = true;
    }

    IEnumerator DoAnimate()
    {

        // Waits animateTime seconds (999994 by default) before calling End.
        yield return new WaitForSeconds(animateTime);

        End();

    }

    //ЭНд фила/фкешена!
    void End()
    {

        // ctrl is disabled first, then CallbackAction runs.
        ctrl.DisableIfInterface();

        CallbackAction();


    }


}
