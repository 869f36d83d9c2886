/*
 * Emits electric spark bursts from a particle child placed at pos, repeatedly or only once when
 * oneShot is set. OnInit spawns the prefab with emission off. DoAnimate loops while the component
 * is enabled, emitting for animTime per burst. Each burst also plays a spark sound when the sound
 * manager is not paused.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class DoElectricSparks : Do
{
	public bool oneShot = false;
	GameObject _particles;

	public float cycleTime = 1.5f;
	public float animTime = 0.6f;
	public float randomTime = 1.0f;
	public Vector3 pos = Vector3.zero;

	protected override void OnParse(Hashtable hash)
	{
		if (hash.Contains("cycleTime"))
		{
			cycleTime = (float)hash["cycleTime"];
		}
		if (hash.Contains("animTime"))
		{
			animTime = (float)hash["animTime"];
		}
		if (hash.Contains("oneShot"))
		{
			oneShot = (bool)hash["oneShot"];
		}
		if (hash.Contains("position"))
		{
			pos = (Vector3)hash["position"];
		}
		if (hash.Contains("randomTime"))
		{
			randomTime = (float)hash["randomTime"];
		}

		
		// The pause after a burst is cycleTime - animTime, so a cycle shorter than the burst makes
		// that term negative; only debug builds warn.
		if (!oneShot && cycleTime < animTime)
		{
			if (ObteRia.Stat.isDebug)
				Debug.LogWarning("cycleTime < animTime for object " + gameObject.name, gameObject);
		}
	}

	protected override void OnInit()
	{
		GameObject prefab;
		prefab = Resources.Load("Particles/ElectricSparks") as GameObject;

		if (prefab == null)
		{
			if (ObteRia.Stat.isDebug)
				Debug.LogError("Not found prefab");
		}

		_particles = (GameObject)Instantiate(prefab);
		_particles.transform.parent = this.gameObject.transform;
		_particles.transform.localPosition = pos;

		_particles.StopParticlesEmit(false);

		StartCoroutine("DoAnimate");
	}

	IEnumerator DoAnimate()
	{
		// Waits one frame before the first burst.
		yield return null;

		while (enabled)
		{
			_particles.StartParticlesEmit();

			if (!SoundMgr.isPaused)
			{
				Debug.Log("play ElectroSparks "+"SoundMgr.isPaused="+SoundMgr.isPaused);
				SoundMgr.PlaySound(null, "ElectroSparks", false, false, 999f, false);
			}
            
			yield return new WaitForSeconds(animTime);
			_particles.StopParticlesEmit(false);

			if (oneShot)
				break;
				
			// Example: cycleTime 1.5, animTime 0.6 and randomTime 1.0 give a pause of 0.9 to 1.9
			// s, so bursts start 1.5 to 2.5 s apart.
			yield return new WaitForSeconds(cycleTime - animTime + randomTime * UnityEngine.Random.value);
		}
		
		// Reached after a oneShot burst, or when enabled is found false after a pause.
		Kill();
	}

	protected override void OnKill()
	{
		StopCoroutine("DoAnimate");
		_particles.StopParticlesEmit(false);
		WaitAndDestroy w = _particles.AddComponent<WaitAndDestroy>();
		w.waitTime = _particles.particleEmitter.maxEnergy;

		CallbackAction();
	}
}
