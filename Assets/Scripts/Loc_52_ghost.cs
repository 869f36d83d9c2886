/*
 * Plays a clickable ghost effect as a state machine held in levelBeh, stepped every frame from
 * Update once OnStart has found the child objects. It plays the kind ghost animation and then
 * waits. In that state the cursor becomes a hand over a fixed world rectangle, and a click there
 * plays a sound and starts the skull and evil ghost animations. The black background's alpha
 * (alphaBS) eases each frame toward alphaBSD at alphaBSSpeed per second. Later states wait for it
 * to reach 1, hold for 2.2 s, invoke the callback, fade back to 0 and end. The evil ghost's
 * textures scroll every 0.03 s in every state.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class Loc_52_ghost : FXPrefab
{
    /// <summary>
    /// Update does nothing until Start2 has run, because the state machine uses the objects found
    /// there.
    /// </summary>
    bool startUpdate = false;

    int levelBeh = 0;
    float time1;
    float offsetY = 0;
    float scale;
    float scaleD;
    float alpha;
    float alphaBS;
    float alphaBSD;
    float alphaBSSpeed;
    Vector2 offset;

    public float animateTime = 999994f;
    bool cursorHand = false;

    GameObject body;
    GameObject skull;
    GameObject ghostKind;
    GameObject ghostEvil;
    GameObject ghostBlackFon;
    GameObject ghostSmoke1;

    Material ghostBSmat;

    float cX, cY;

    ParticleEmitter ghostSmoke1pe;

    void Update()
    {
        if (startUpdate)
            Update2();
    }

    void Update2()
    {
        // Throttled to steps at least 0.03 s apart. _Clouds scrolls by 0.02 per step, and _MainTex
        // gets a small random jitter.
        if (Time.time - time1 > 0.03f)
        {
            time1 = Time.time;
            offsetY += 0.02f;
            offset = new Vector2(0, offsetY);
            ghostEvil.renderer.material.SetTextureOffset("_Clouds", offset);

            offset = new Vector2(Random.Range(-0.0001f, 0.001f),
                Random.Range(-0.004f, 0.004f));
            ghostEvil.renderer.material.SetTextureOffset("_MainTex", offset);
        }

        switch (levelBeh)
        {
            // State 0 lasts one frame: it starts the animation and sets the background to fade up
            // to 0.8.
            case 0: body.animation.Play("ghostKind");
                    levelBeh = 10; 
                    alphaBSD = 0.8f;
                    alphaBSSpeed = 0.8f;
                break;

            case 10: 
                    cX = Cur.worldPos.x;
                    cY = Cur.worldPos.y;
                    // Cursor.Set is called only when the cursor crosses the rectangle's edge;
                    // cursorHand remembers the current shape.
                    if (cX > 412 && cX < 584 && cY > 213 && cY < 548)
                     { if (!cursorHand) {  cursorHand = true; Cur.Set("Hand"); } }
                     else
                      { if (cursorHand) { cursorHand = false; Cur.Set("Default"); } }
                break;

            // State 20 is reached only through OnClick.
            case 20: levelBeh = 30;
                     ghostSmoke1pe.emit = false;
                     body.animation.Play("skullFly");
                     HS(skull, true);
                     HS(ghostEvil, true);
                     alpha = 1;
                break;

            case 30:
                    alphaBSD = 0.9f; 
                    alphaBSSpeed = 0.3f;
                    // Skull alpha falls by 1.1 per second, from 1 to 0 in about 0.9 s.
                    alpha = CurveValue3(alpha, 0, 1.1f);

                    skull.renderer.material.color = new Color(1, 1, 1, alpha);
                    // When skullFly ends, the skull is switched off and the evil ghost flight
                    // starts; state 40 waits for that flight to finish.
                    if (!body.animation.isPlaying) 
                    {
                        levelBeh = 40;
                        skull.active = false;
                        body.animation.Play("ghostEvilFly");
                    }
                break;

            case 40:
                    if (!body.animation.isPlaying) {levelBeh = 50;}
                break;

            case 50:
                alphaBSD = 1;
                alphaBSSpeed = 0.3f;
                // The exact comparison works because CurveValue3 snaps to the destination instead
                // of overshooting.
                if (alphaBS == 1) { animateTime = Time.time; levelBeh = 60;}
                break;
            case 60:
                // Here animateTime holds the moment state 60 began, so the hold lasts 2.2 s.
                if (Time.time - animateTime > 2.2f)
                {
                    alphaBSD = 0;
                    alphaBSSpeed = 0.6f;
                    levelBeh = 70;

                    // The callback fires as the fade-out begins, before the effect ends.
                    CallbackAction();
                }
                break;
            case 70:
                if (alphaBS == 0)
                {
                    animateTime = Time.time;
                    levelBeh = 1000;

                }
                break;

            case 1000:
                End();
                break;

        }

          // Runs every frame in every state, so any alphaBSD set above takes effect at once.
          alphaBS = CurveValue3(alphaBS, alphaBSD, alphaBSSpeed); 

          ghostBSmat.color = new Color(1, 1, 1, alphaBS);
    }

    void HS(GameObject go, bool hs)
    {
        go.active = hs;
    }

    void Start2()
    {
        levelBeh = 0;
        alphaBS = 0;
        alphaBSD = 0;

        HideBones(gameObject);

       
        body = gameObject.transform.Find("Loc52_Ghost").gameObject;
        body.animation["skullFly"].speed = 0.3f;
        body.animation["ghostEvilFly"].speed = 1.0f;

        ghostSmoke1pe = gameObject.transform.Find("ghostSmoke").gameObject.GetComponent("ParticleEmitter") as ParticleEmitter;

        ghostBlackFon = gameObject.transform.Find("Loc52_Ghost/ghostBlackFon").gameObject;
        ghostBSmat = ghostBlackFon.renderer.material;
        ghostBSmat.color = new Color(1, 1, 1, 0);

        ghostEvil = gameObject.transform.Find("Loc52_Ghost/ghostEvil").gameObject;
        skull = gameObject.transform.Find("Loc52_Ghost/skull").gameObject;
        HS(skull, false);
    }

    void HideBones(GameObject obj)
    {
        GameObject go;
        foreach (Transform child in obj.transform)
        {
            go = child.gameObject;
            // Recursively hides the renderer of every descendant whose name starts with "bone".
            if (go.name.Length >= 4 && go.name.Substring(0, 4) == "bone")
            {
                go.renderer.enabled = false;
            }
            HideBones(go);
        }
    }


    /// <summary>
    /// Moves current toward destination by curve * deltaTime and snaps to it when one step would
    /// overshoot. Example: current 0.5, destination 1, curve 0.3, deltaTime 0.02 gives a step of
    /// 0.006 and a result of 0.506. Once the gap falls below 0.006, the result is exactly 1.
    /// </summary>
    float CurveValue3(float current, float destination, float curve)
    {
        curve *= Time.deltaTime;
        float k = curve * Mathf.Sign(destination - current);

        if (Mathf.Abs(k) > Mathf.Abs(destination - current))
        { current = destination; }
        else
        {
            current += curve * Mathf.Sign(destination - current);
        }

        return current;
    }


    protected override void OnInit()
    {
        workingControls = "Menu";
    }
    
    protected override void OnKill()
    {
        gameObject.StopParticlesEmit(false);
    }

    protected override void OnClick()
    {
        // A click counts only in the waiting state while the cursor is over the rectangle.
        if (levelBeh == 10 && cursorHand)
        {
            Cur.Set("Default");
            SoundMgr.StopSound(gameObject);
            SoundMgr.PlaySound(null, "Loc_52/TerribleSound", false, false, 999.0f, false);
            levelBeh = 20;
        }
    }



    protected override void OnStart()
    {
        startUpdate = false;
        Start2();
        // Started on gameObject so that OnClick can end it with StopSound(gameObject).
        SoundMgr.PlaySound(gameObject, "Loc_52/GhostWaitSound", true, true, 999.0f, false);
        startUpdate = true;
    }

    IEnumerator DoAnimate()
    {
        yield return new WaitForSeconds(animateTime);
        End();
    }

    void End()
    {
        ctrl.DisableIfInterface();
    }
}
