/*
 * Makes a group of sprites flicker like a faulty electric light. Update triggers a burst every
 * minOnTime to minOnTime + 2 seconds and plays one of three spark sounds. ElectricFlash alternates
 * the group between dimmed and full alpha, spawning sparks on full steps, then fades the group
 * back to full. Stop ends the effect by removing the component.
 */
using UnityEngine;
using System.Collections;


public class ElectricFlashingGroup:MonoBehaviour 
{
	public GameObject[] objArray;
	private float _nextTime;
	private bool _iFlashing;

	public float minOnTime = 2.0f;
	public float flashAlpha = 0.8f;
	public GameObject prefabSparks;
	public Vector2 sparksPos = Vector2.zero;
	public float blinkTime = 0.01f;
	
	void Start () 
	{
		_iFlashing = false;
		_nextTime =  Time.time;
		if (prefabSparks == null) prefabSparks = Resources.Load("Particles/Sparks") as GameObject;
	}
	
	public void Stop()
	{
		StopCoroutine("ElectricFlash");
		Destroy(this);
	}
	
	void Update () 
	{
		// Skips work only when the first object is enabled but off screen; a disabled first
		// renderer does not stop the bursts.
		if (objArray[0].renderer.enabled && !objArray[0].renderer.isVisible) return;
		
		float t = Time.time;
		if (t >= _nextTime) 
		{            
			StartCoroutine("ElectricFlash");
			// Integer Range excludes the upper bound, so this picks 0, 1 or 2.
			int _rnd = UnityEngine.Random.Range(0, 3);
			switch (_rnd)
			{
			case 0: SoundMgr.PlaySound(null, "ElectroSparks", false, false); break;
			case 1: SoundMgr.PlaySound(null, "ElectroSparks2", false, false); break;
			case 2: SoundMgr.PlaySound(null, "ElectroSparks3", false, false); break;
			}
			// With t = 10 and minOnTime 2, the next burst comes between 12 and 14.
			_nextTime =  t + minOnTime + 2*UnityEngine.Random.value;
		}
	}
	
	private IEnumerator ElectricFlash()
	{
		// A burst that starts while another is still running does nothing.
		if (!_iFlashing)
		{
			_iFlashing = true;
			// Gives 3 to 12 steps; state starts false, so even steps dim and odd steps restore
			// full alpha with sparks. For example, cnt 5 dims at steps 0, 2 and 4 and sparks at 1
			// and 3.
			int cnt = UnityEngine.Random.Range(3, 13);
			bool state = false;
			for (int i = 0;i < cnt;i++)
			{		
				if (state)
				{
					AnimateGroup(true, 1.0f, 0);
					
					GameObject sparks = Instantiate(prefabSparks) as GameObject;
					if (sparks != null)
					{
						sparks.transform.parent = gameObject.transform;
						sparks.transform.localPosition = sparksPos;
					}
				}
				else
				{
					AnimateGroup(true, flashAlpha, 0);
				}
				yield return null;
				// Each step lasts one frame plus blinkTime to twice blinkTime.
				yield return new WaitForSeconds(blinkTime + blinkTime*UnityEngine.Random.value);
				state = !state;
			}
			// Ends every burst with a 0.2 s fade back to full alpha.
			AnimateGroup(true, 1.0f, 0.2f);
			_iFlashing = false;
		}
	}
	
	
	private void FlashGroup(bool state)
	{
		for (int i = 0;i < objArray.Length;i++)
		{
			objArray[i].renderer.enabled = state;
		}
	}
	
	private void AnimateGroup(bool state, float alpha, float time)
	{
		for (int i = 0; i < objArray.Length;i++)
		{
			Sprt.FadeShow(objArray[i], state, alpha, time, false, false);
		}
	}
	
}
