/*
 * Makes a particle emitter spark in bursts, with a random sound. Update alternates the emitter
 * between 0.3 s on and a random 3 to 16 s off. Timing uses the component's own clock, which
 * advances 0.05 per tick. Start gives each instance a random first delay of 3 to 16 s.
 */
using UnityEngine;

public class electroSparcs : MonoBehaviour {
    float time1 = 0.0f;
    float time2 = 0.0f;

    float timeCr = 0.0f;
    float timeCrDelay = 0.0f;

    float localTimerTime1 = 0.0f;
    float localTimerGlobal = 0.0f;

    ParticleEmitter pe;
    bool enabled1 = false;

	void Update () 
    {
        LocalTimer();
        // Toggles only when the current phase has run out and the first delay has passed; timeCr
        // stays 0, so the second test measures the delay from start.
        if (localTimerGlobal - time1 > time2 && localTimerGlobal - timeCr > timeCrDelay)
        {
            time1 = localTimerGlobal;

            if (enabled1)
            {
                enabled1 = false;
                time2 = Random.Range(3f, 16f);
            }
            else
            {
                enabled1 = true;
                Sound();
                time2 = 0.3f;
            }

            pe.emit = enabled1;
        }
	}

    void LocalTimer()
    {
        // Adds at most 0.05 per frame, so at 10 fps the clock gains 0.05 per 0.1 s and runs at
        // half speed.
        if (Time.time - localTimerTime1 > 0.05f) //timer
        {
            localTimerTime1 = Time.time;
            localTimerGlobal += 0.05f;
        }
    }

    void Sound()
    {
        // No sound while paused, but the emitter still toggles.
        if (SoundMgr.isPaused) { return;}

        // The integer Random.Range(0, 3) returns 0, 1 or 2, one for each sound.
        switch (Random.Range(0, 3))
        {
            case 0:
                SoundMgr.PlaySound(null, "ElectroSparks1", false, false, 999.0f, false); break;
            case 1:
                SoundMgr.PlaySound(null, "ElectroSparks2", false, false, 999.0f, false); break;
            default:
                SoundMgr.PlaySound(null, "ElectroSparks3", false, false, 999.0f, false); break;
        }
    }

    void Start()
    {
        pe = gameObject.GetComponent("ParticleEmitter") as ParticleEmitter;
        timeCr = 0;
        timeCrDelay = Random.Range(3f, 16f);
    }
}
