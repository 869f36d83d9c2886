/*
 * Runs a particle emitter on a fixed cycle of 1 s on and 10 s off. The first burst starts on the
 * first Update, since time2 starts at 0.
 */
using UnityEngine;

public class leavesWind3_s : MonoBehaviour {
    float time1 = 0.0f;
    float time2 = 0.0f;

    ParticleEmitter pe;
    bool enabled1 = false;

    void Update()
    {
        if (Time.time - time1 > time2)
        {
            time1 = Time.time;

            if (enabled1)
            {
                enabled1 = false;
                time2 = 10;
            }
            else
            {
                enabled1 = true;
                time2 = 1;
            }

            pe.emit = enabled1;
        }

    }

    // Use this for initialization
    void Start()
    {
        pe = gameObject.GetComponent("ParticleEmitter") as ParticleEmitter;
    }
}
