/*
 * Spawns a particle prefab named in the hash from Resources/Particles as a child of this object.
 * The prefab is placed, scaled and rotated about z by the parsed values. It emits for animTime
 * seconds and then the component kills itself. With no prefab name nothing is spawned and no
 * coroutine starts.
 */
using System.Collections;
using ObteRia;
using UnityEngine;

public class DoEmitAndHide : Do
{
    private GameObject _particles;

    public float animTime = 1.0f;
    public float angle = 0.0f;
    public Vector2 size = Vector2.one;
    public Vector3 pos = Vector3.zero;
    public string namePrefab;

	protected override void OnParse(Hashtable hash)
	{
        if (hash.Contains("position"))		{ pos = (Vector3)hash["position"]; }
        // The hash must hold a Vector3 here; it is unboxed as one, and its z is dropped when
        // stored in the Vector2 field.
        if (hash.Contains("size"))			{ size = (Vector3)hash["size"]; }
        if (hash.Contains("animTime"))		{ animTime = (float)hash["animTime"]; }
        if (hash.Contains("angle"))			{ angle = (float)hash["angle"]; }
        if (hash.Contains("prefab"))		{ namePrefab = (string)hash["prefab"]; }
	}

	protected override void OnInit()
	{
		if (!string.IsNullOrEmpty(namePrefab))
		{
			var prefab = Resources.Load("Particles/" + namePrefab) as GameObject;

			if (prefab != null)
			{
				_particles = (GameObject)Instantiate(prefab);
			}
            else
            {
                if (ObteRia.Stat.isDebug)
                    Debug.LogError("Prefab " + name + " not found!");
            }

			_particles.transform.parent = gameObject.transform;
			_particles.transform.localPosition = pos;
			_particles.transform.localScale = new Vector3(size.x, size.y, 1);
            // Keeps the prefab's own x and y rotation and replaces only z with angle, in degrees.
            _particles.transform.localEulerAngles = new Vector3(_particles.transform.localEulerAngles.x, _particles.transform.localEulerAngles.y, angle);

			StartCoroutine("DoAnimate");
		}

	}

	private IEnumerator DoAnimate()
	{
		_particles.StartParticlesEmit();
		yield return new WaitForSeconds(animTime);

		Kill();
	}

	protected override void OnKill()
	{
		StopCoroutine("DoAnimate");
		_particles.StopParticlesEmit(false);
		WaitAndDestroy w = _particles.AddComponent<WaitAndDestroy>();
		// The particle object is left to outlive the kill by the time GetParticlesMaxEnergy
		// returns, so emitted particles can finish.
		w.waitTime = _particles.GetParticlesMaxEnergy();

		CallbackAction();
	}
}
