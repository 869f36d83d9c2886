/*
 * Toggles a particle emitter between 0.3 s on and a random 3 to 16 s off, timed on Time.time. Each
 * time it turns on, a spark sound plays, but only if the window control that was current at Start
 * is alive.
 */
using UnityEngine;
using ObteRia;

public class electroSparcsSilent : MonoBehaviour {
    float time1 = 0.0f;
    float time2 = 0.0f;

    ParticleEmitter pe;
    bool enabled1 = false;

    BaseWindowControl _windowControl;

    void Start()
    {
        // The window control is captured once here and used for every later check.
        _windowControl = WindowMgr.GetCurrentWindowControl();
        pe = gameObject.GetComponent("ParticleEmitter") as ParticleEmitter;
    }

	void Update () 
    {
        if (Time.time - time1 > time2)
        {
            time1 = Time.time;

            if (enabled1)
            {
                enabled1 = false;
                time2 = Random.Range(3f, 16f);
            }
            else
            {
                enabled1 = true;
                // The sound is skipped while the window is not alive, but the sparks still emit.
                if (_windowControl.iAlive) Sound();
                time2 = 0.3f;
            }

            pe.emit = enabled1;
        }
	}

    void Sound()
    {
        switch (Random.Range(0, 3))
        {
            case 0:
                SoundMgr.PlaySound(null, "ElectroSparks1", false, false, 0.4f, false); break;
            case 1:
                SoundMgr.PlaySound(null, "ElectroSparks2", false, false, 0.4f, false); break;
            default:
                SoundMgr.PlaySound(null, "ElectroSparks3", false, false, 0.4f, false); break;
        }
    }
}
