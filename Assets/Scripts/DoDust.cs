/*
 * Plays a one-time dust particle burst as a child of this object. OnParse reads an optional
 * position, size and duration from the hash. OnInit spawns the prefab there and starts DoAnimate,
 * which emits for animTime seconds and then calls Kill.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class DoDust : Do
{
	GameObject _particles;

	public float animTime = 1.0f;
	public Vector2 size = Vector2.one;
	public Vector3 pos = Vector3.zero;

	protected override void OnParse(Hashtable hash)
	{
		if (hash.Contains("position"))
		{
			pos = (Vector3)hash["position"];
		}
		if (hash.Contains("animTime"))
		{
			animTime = (float)hash["animTime"];
		}
		if (hash.Contains("size"))
		{
			size = (Vector2)hash["size"];
		}
	}

	protected override void OnInit()
	{
		GameObject prefab;
		prefab = Resources.Load("Particles/DustShot1") as GameObject;

		if (prefab != null)
		{
			_particles = (GameObject)Instantiate(prefab);
		}

		_particles.transform.parent = this.gameObject.transform;
		_particles.transform.localPosition = pos;
		// Only the x and y of size scale the effect; z scale stays 1.
		_particles.transform.localScale = new Vector3(size.x, size.y, 1);

		StartCoroutine("DoAnimate");
	}

	IEnumerator DoAnimate()
	{
		_particles.StartParticlesEmit();

		yield return new WaitForSeconds(animTime);

		Kill();
	}

	protected override void OnKill()
	{
		StopCoroutine("DoAnimate");
		_particles.StopParticlesEmit(false);
		// Emission stops but the object is not destroyed at once: WaitAndDestroy gets the
		// emitter's maxEnergy, the longest particle lifetime, as its waitTime.
		WaitAndDestroy w = _particles.AddComponent<WaitAndDestroy>();
		w.waitTime = _particles.particleEmitter.maxEnergy;

		CallbackAction();
	}
}
