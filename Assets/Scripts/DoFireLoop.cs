/*
 * Runs a looping fire particle effect with a looping FireLoop sound attached to it, both kept
 * going until the effect is killed. OnParse reads a particle size range, x/y scale and position.
 * OnInit applies them to a child instance of the fire prefab. OnKill stops both the emission and
 * the sound.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class DoFireLoop : Do
{
    GameObject _particles;

    public Vector3 pos = Vector3.zero;

    public float scaleX = 2;
    public float scaleY = 2;

    public float minSize = 30f;
    public float maxSize = 40f;
    public float minEmission = 20f;
    public float maxEmission = 25f;

    protected override void OnParse(Hashtable hash)
    {

        if (hash.Contains("minSize"))
            minSize = (float)hash["minSize"];

        if (hash.Contains("maxSize"))
            maxSize = (float)hash["maxSize"];

        if (hash.Contains("minEmission"))
            minEmission = (float)hash["minEmission"];

        if (hash.Contains("maxEmission"))
            maxEmission = (float)hash["maxEmission"];

        if (hash.Contains("scaleX"))
            scaleX = (float)hash["scaleX"];

        if (hash.Contains("scaleY"))
            scaleY = (float)hash["scaleY"];

        if (hash.Contains("position"))
            pos = (Vector3)hash["position"];

    }

	protected override void OnInit()
	{
		GameObject prefab;
		prefab = Resources.Load("Particles/AnimFire3") as GameObject;

		if (prefab == null)
		{
			if (ObteRia.Stat.isDebug)
				Debug.LogError("Not found prefab");
			// Without the prefab, _particles stays null and neither emission nor sound starts.
			return;
		}

		_particles = (GameObject)Instantiate(prefab);

		_particles.transform.parent = this.gameObject.transform;
		_particles.transform.localPosition = pos;

        // The size range is written to the emitter before emission starts, so the first particles
        // already use it.
        _particles.particleEmitter.minSize = minSize;
        _particles.particleEmitter.maxSize = maxSize;

		_particles.transform.localScale = new Vector3(scaleX, scaleY, 1);

		_particles.StartParticlesEmit();
        // The sound is played on the particle object, which is also the object OnKill passes to
        // StopSound.
        SoundMgr.PlaySound(_particles, "FireLoop", true, true, 999.0f, false);
	}

	protected override void OnKill()
	{
		_particles.StopParticlesEmit(false);
        SoundMgr.StopSound(_particles);
        WaitAndDestroy w = _particles.AddComponent<WaitAndDestroy>();
		// WaitAndDestroy gets maxEnergy as its waitTime, so flames already emitted can fade out
		// before the object goes.
		w.waitTime = _particles.particleEmitter.maxEnergy;

		CallbackAction();
   }

}
