/*
 * Plays a ghost effect as a per-frame state machine. OnStart runs Start2 first: it hides every
 * descendant renderer whose name starts with "bone", caches the ghost parts, sets clip speeds and
 * disables the background renderer. After that, Update2 scrolls the ghostKind and ghostEvil
 * textures each frame. It walks levelBeh from ghostKind, through the skull fading out during
 * skullFly, to ghostEvilFly, and then calls End. The background material alpha still rises to 0.8
 * and falls back to 0, because each phase sets alphaBSD and alphaBSSpeed and every frame ends with
 * a CurveValue3 step toward them. The sequence waits for that alpha to reach 0 before ending.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using ObteRia;

public class Loc_101_ghost : FXPrefab
{

    bool startUpdate;

    /// <summary>
    /// Phase value; the switch reacts only to 0, 10, 20, 30, 40, 50 and 1000.
    /// </summary>
    int levelBeh;
    float time1;

    float offsetY;

    float scale;
    float scaleD;

    /// <summary>
    /// Alpha of the skull material, driven only during phase 30.
    /// </summary>
    float alpha;

    /// <summary>
    /// Current background alpha, stepped toward alphaBSD at alphaBSSpeed units per second.
    /// </summary>
    float alphaBS;
    float alphaBSD;
    float alphaBSSpeed;

    Vector2 offset;

    GameObject body;
    GameObject skull;
    GameObject ghostKind;
    GameObject ghostEvil;
    GameObject ghostBlackFon;
    GameObject ghostSmoke1;

    Material ghostBSmat;

    ParticleEmitter ghostSmoke1pe;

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

        // time1 starts at 0, so the first tick fires as soon as Time.time passes 0.03. After that,
        // offsetY grows by 0.02 on each tick that is more than 0.03 s after the previous one.
        if (Time.time - time1 > 0.03f)
        {

            time1 = Time.time;

            offsetY += 0.02f;

            offset = new Vector2(0, offsetY);
            ghostKind.renderer.material.SetTextureOffset("_Clouds", offset);
            ghostEvil.renderer.material.SetTextureOffset("_Clouds", offset);

            // Random jitter in x from -0.0001 to 0.001 and in y from ±0.004, replaced on each tick
            // rather than added.
            offset = new Vector2(UnityEngine.Random.Range(-0.0001f, 0.001f), UnityEngine.Random.Range(-0.004f, 0.004f));
            ghostKind.renderer.material.SetTextureOffset("_MainTex", offset);
            ghostEvil.renderer.material.SetTextureOffset("_MainTex", offset);

        }


        switch (levelBeh)
        {
            case 0:
                // Starts the background fading in toward 0.8 at 0.8 per second, which takes about
                // 1 s.
                body.animation.Play("ghostKind");
                levelBeh = 10;
                alphaBSD = 0.8f;
                alphaBSSpeed = 0.8f;
                break;

            case 10:
                if (!body.animation.isPlaying)
                {
                    levelBeh = 20;
                }
                break;

            // This branch runs for a single frame: it swaps the visible parts and restarts the
            // skull at full alpha for phase 30.
            case 20:
                levelBeh = 30;
                body.animation.Play("skullFly");
                HS(ghostKind, false);
                HS(skull, true);
                HS(ghostEvil, true);
                alpha = 1.0f;
                break;

            case 30:
                alpha = CurveValue3(alpha, 0.0f, 1.1f);

                skull.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, alpha);

                if (!body.animation.isPlaying)
                {
                    levelBeh = 40;
                    // The skull is switched off once skullFly stops, even if its fade has not
                    // reached 0.
                    skull.active = false;
                    body.animation.Play("ghostEvilFly");
                }
                break;

            case 40:
                if (!body.animation.isPlaying)
                {
                    levelBeh = 50;
                }
                break;
            
            case 50:
                alphaBSD = 0.0f;
                alphaBSSpeed = 1.1f;
                // Relies on CurveValue3 landing exactly on 0; from 0.8 at 1.1 per second this
                // takes about 0.73 s.
                if (alphaBS == 0.0f)
                {
                    levelBeh = 1000;
                }
                break;

            case 1000:
                End();
                break;
        }


        

        alphaBS = CurveValue3(alphaBS, alphaBSD, alphaBSSpeed);
        // Written every frame, including in phases where the target does not change.
        ghostBSmat.color = new Color(1.0f, 1.0f, 1.0f, alphaBS);

    }

    void HS(GameObject go, bool hs)
    {
        go.active = hs;
    }

    void Start2()
    {
        levelBeh = 0;

        alphaBS = 0.0f;
        alphaBSD = 0.0f;

        // Runs before the child lookups so that bone helpers are hidden from the first rendered
        // frame.
        HideBones(gameObject);

		float speedRatio = 0.6f;
		
        body = gameObject.transform.Find("Loc101_Ghost").gameObject;
		
        body.animation["ghostKind"].speed = speedRatio;
		body.animation["skullFly"].speed = 0.3f;
		// ghostEvilFly runs at 0.4 speed, so phase 40 lasts 2.5 times the clip's length.
		body.animation["ghostEvilFly"].speed = 0.4f;
        
        ghostBlackFon = gameObject.transform.Find("Loc101_Ghost/ghostBlackFon").gameObject;
        
        ghostBSmat = ghostBlackFon.renderer.material;
        ghostBSmat.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // The background renderer is off, so the alpha changes below go to its material without
        // being drawn.
        ghostBlackFon.renderer.enabled = false;
        
        ghostKind = gameObject.transform.Find("Loc101_Ghost/ghostKind").gameObject;
        ghostEvil = gameObject.transform.Find("Loc101_Ghost/ghostEvil").gameObject;
        skull = gameObject.transform.Find("Loc101_Ghost/skull").gameObject;

        HS(skull, false);
        HS(ghostEvil, false);

    }

    /// <summary>
    /// Walks the whole hierarchy depth-first below obj. It disables the renderer of any descendant
    /// whose name starts with "bone", compared case-sensitively; obj itself is not checked.
    /// </summary>
    void HideBones(GameObject obj)
    {
        GameObject go;

        foreach (Transform item in obj.transform)
        {
            go = item.gameObject;

            if (go.name.StartsWith("bone", StringComparison.Ordinal))
            {
                go.renderer.enabled = false;
            }

            HideBones(go);
        }
    }

    /// <summary>
    /// Returns current moved by curve × deltaTime toward destination, clamped at destination.
    /// Example: 0.8 toward 0 at 1.1 with deltaTime 0.02 gives 0.778.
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
        // Keeps Update2 from running until Start2 has set body, the ghost parts and ghostBSmat.
        startUpdate = false;
        Start2();
        startUpdate = true;
    }

    /// <summary>
    /// If started, ends the effect after animateTime seconds; the default of 999994 s is far longer
    /// than the phase sequence.
    /// </summary>
    IEnumerator DoAnimate()
    {

        yield return new WaitForSeconds(animateTime);

        End();

    }

    //ЭНд фила/фкешена!
    void End()
    {

        // Disables through ctrl, then calls CallbackAction.
        ctrl.DisableIfInterface();

        CallbackAction();


    }


}
