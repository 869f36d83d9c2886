/*
 * Toggles the object's alpha between hiAlpha and loAlpha on a timer checked in OnUpdate. Each
 * change is animated over animTime through Sprt.AnimateAlpha.
 */
using UnityEngine;
using System.Collections;

public class DoFlashing : Do
{
	public float cycleTime = 2;
	public float animTime  = 1;
	public float hiAlpha   = 1;
	public float loAlpha   = 0;
	public float randomTime = 0;

	private bool  _currState;
	private float _nextTime;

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
		if (hash.Contains("hiAlpha"))
		{
			hiAlpha = (float)hash["hiAlpha"];
		}
		if (hash.Contains("loAlpha"))
		{
			loAlpha = (float)hash["loAlpha"];
		}
		if (hash.Contains("randomTime"))
		{
			randomTime = (float)hash["randomTime"];
		}

		if (cycleTime < animTime)
		{
			if (ObteRia.Stat.isDebug)
				Debug.LogWarning("cycleTime < animTime for object " + gameObject.name, gameObject);
		}
	}

	protected override void OnInit()
	{
		_currState = false;
		// Setting the next time to now makes the first update flip _currState to true and fade
		// toward hiAlpha.
		_nextTime = Time.time;
	}

	protected override void OnUpdate()
	{
		// Skips work while the renderer is on but off-screen; a disabled renderer still keeps
		// flashing.
		if (renderer.enabled && !renderer.isVisible) return;

		float time = Time.time;

		if (time >= _nextTime)
		{
			_currState = !_currState;

			float hi;

			if (_currState)
			{
				hi = hiAlpha;
			}
			else
			{
				hi = loAlpha;
			}
            
			Sprt.AnimateAlpha(gameObject, hi, animTime, false, false);
			// With cycleTime 2 and randomTime 0.5, the next flip comes 2 to 2.5 s after this one.
			_nextTime = time + cycleTime + randomTime * UnityEngine.Random.value;
		}

	}

	protected override void OnKill()
	{
		CallbackAction();
	}
}
