/*
 * Plays a ghost effect that runs without user input. OnStart finds the child objects and sets
 * animation speeds. Update then steps a state machine in levelBeh: it plays the kind ghost
 * animation, swaps it for the skull and evil ghost, fades the skull out, plays the evil ghost
 * flight and ends. The black background's alpha eases toward a target each frame. It rises to 0.8
 * at the start and falls to 0 after the last animation, and reaching 0 leads to End. Both ghost
 * materials get scrolling clouds and a shared random jitter every 0.03 s.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class Loc_73_ghost : FXPrefab
{
    /// <summary>
    /// Update does nothing until Start2 has found the objects it uses.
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

    GameObject body;
    GameObject skull;
    GameObject ghostKind;
    GameObject ghostEvil;
    GameObject ghostBlackFon;
    GameObject ghostSmoke1;

    Material ghostBSmat;

    ParticleEmitter ghostSmoke1pe;

    void Update()
    {
        if (startUpdate)
            Update2();
    }

    void Update2()
    {
        // Throttled to steps at least 0.03 s apart; the same offsets go to both ghosts.
        if (Time.time - time1 > 0.03f)
        {
            time1 = Time.time;
            offsetY += 0.02f;
            offset = new Vector2(0, offsetY);
            ghostKind.renderer.material.SetTextureOffset("_Clouds", offset);
            ghostEvil.renderer.material.SetTextureOffset("_Clouds", offset);

            offset = new Vector2(Random.Range(-0.0001f, 0.001f),
                Random.Range(-0.004f, 0.004f));
            ghostKind.renderer.material.SetTextureOffset("_MainTex", offset);
            ghostEvil.renderer.material.SetTextureOffset("_MainTex", offset);
        }

        switch (levelBeh)
        {
            case 0: body.animation.Play("ghostKind");
                    levelBeh = 10; 
                    alphaBSD = 0.8f;
                    alphaBSSpeed = 0.8f;
                break;

            // Moves on as soon as the kind ghost animation finishes.
            case 10:  if (!body.animation.isPlaying) { levelBeh = 20; }
                break;

            case 20: levelBeh = 30;
                     body.animation.Play("skullFly");
                     // Swaps the kind ghost out for the skull and the evil ghost.
                     HS(ghostKind, false);
                     HS(skull, true);
                     HS(ghostEvil, true);
                     alpha = 1;
                break;

            case 30:
                    // Skull alpha falls by 1.1 per second, from 1 to 0 in about 0.9 s.
                    alpha = CurveValue3(alpha, 0, 1.1f);

                    skull.renderer.material.color = new Color(1, 1, 1, alpha);
                    if (!body.animation.isPlaying) 
                    {
                        levelBeh = 40;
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
                alphaBSD = 0;
                alphaBSSpeed = 1.1f;
                // The exact comparison to 0 works because CurveValue3 snaps to the destination.
                if (alphaBS == 0) { levelBeh = 1000; }


                break;

            case 1000:
                End();
                break;

        }

          // Runs every frame, so the target set in states 0 and 50 takes effect at once.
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

        float speedAnim = 0.6f;

        body = gameObject.transform.Find("Loc73_Ghost").gameObject;
        // At speed 0.6 the kind ghost animation takes about 1.67 times its authored length.
        body.animation["ghostKind"].speed = speedAnim;
        body.animation["skullFly"].speed = 0.3f;
        body.animation["ghostEvilFly"].speed = 1.0f;

        ghostBlackFon = gameObject.transform.Find("Loc73_Ghost/ghostBlackFon").gameObject;
        ghostBSmat = ghostBlackFon.renderer.material;
        ghostBSmat.color = new Color(1, 1, 1, 0);

        ghostKind = gameObject.transform.Find("Loc73_Ghost/ghostKind").gameObject;
        ghostEvil = gameObject.transform.Find("Loc73_Ghost/ghostEvil").gameObject;
        skull = gameObject.transform.Find("Loc73_Ghost/skull").gameObject;
        HS(skull, false);
        // The evil ghost stays hidden until state 20 shows it.
        HS(ghostEvil, false);
    }

    /// <summary>
    /// Steps current toward destination by curve * deltaTime without overshoot. Example: current
    /// 0.8, destination 0, curve 1.1, deltaTime 0.02 gives a step of 0.022 and a result of 0.778.
    /// It snaps to 0 once the gap is under 0.022.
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
    }

    protected override void OnStart()
    {
        startUpdate = false;
        Start2();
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
        // The control is disabled before the callback runs.
        CallbackAction();
    }
}
