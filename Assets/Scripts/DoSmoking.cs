/*
 * Plays a looping smoking gesture: it rotates a hand anchor out, spawns a smoke puff, holds, then
 * rotates back. OnParse defaults both the anchor and the puff position to the object's position,
 * then applies any overrides from the hash. OnInit creates the anchor, loads the puff prefab and
 * starts DoAnimate. DoAnimate repeats the cycle while the component stays enabled. OnKill stops
 * the loop and reports completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ObteRia;

public class DoSmoking:Do
{	
	public Vector2 handAnchor;
	public Vector2 smokePos;
	private GameObject _handAnchorGO;
	private GameObject _cigarPuffPrefab;
	private GameObject _cigarPuff;
	
	
	/// <summary>
	/// The hold between raising and lowering is pauseTime plus a random 0..randomTime; with the
	/// defaults that is 7 to 9 s.
	/// </summary>
	public float pauseTime = 7.0f;
	public float randomTime = 2.0f;
	public float smokeTime = 1.5f;
	public float handAngle = -20f;
	
	public DoSmoking() {}
	
	protected override void OnParse(Hashtable hash)
	{
		
		// World position is cut to x and y; a "handAnchor" entry replaces it, but smokePos keeps
		// this value unless it is given separately.
		handAnchor = gameObject.transform.position;
		smokePos = handAnchor;
		
		if (hash.Contains("pauseTime")) pauseTime = (float)hash["pauseTime"];
		if (hash.Contains("randomTime")) randomTime = (float)hash["randomTime"];
		if (hash.Contains("smokeTime")) smokeTime = (float)hash["smokeTime"];
		if (hash.Contains("handAngle")) handAngle = (float)hash["handAngle"];
		if (hash.Contains("handAnchor")) handAnchor = (Vector2)hash["handAnchor"];
		if (hash.Contains("smokePos")) smokePos = (Vector2)hash["smokePos"];
	}
	
	protected override void OnInit()
	{
		_handAnchorGO = Sprt.CreateAnchor(gameObject, new Vector2(handAnchor.x, handAnchor.y));
		
		_cigarPuffPrefab = Resources.Load("Particles/CigarPuffMini") as GameObject;
		if (_cigarPuffPrefab == null && Stat.isDebug) Debug.LogError("Not found prefab [Particles/CigarPuffMini]");
		
		
		StartCoroutine("DoAnimate");
	}
	
	private IEnumerator DoAnimate()
	{
		// Waits one frame before the first rotation.
		yield return null;
		while (enabled)
		{
			iTween.RotateTo(_handAnchorGO, iTween.Hash("name","SmokingOut", "z", handAngle, "easetype", iTween.EaseType.linear, "time",0.3f));
			_cigarPuff = Instantiate(_cigarPuffPrefab) as GameObject;
			if (_cigarPuff != null)
			{
				// The puff is parented to the anchor's parent, not the anchor, so later hand
				// rotation does not carry it.
				_cigarPuff.transform.parent = _handAnchorGO.transform.parent;
				_cigarPuff.transform.localPosition = smokePos;
			}
			yield return new WaitForSeconds(pauseTime + randomTime * UnityEngine.Random.value);
			iTween.RotateTo(_handAnchorGO, iTween.Hash("name","SmokingIn", "z", 0, "easetype", iTween.EaseType.linear, "time",0.3f));
			// One cycle lasts hold plus smokeTime, for example 7 + 1.2 + 1.5 = 9.7 s; each 0.3 s
			// rotation runs inside these waits.
			yield return new WaitForSeconds(smokeTime);
		}
	}
	
	protected override void OnKill()
	{
		StopCoroutine("DoAnimate");
		CallbackAction();
	}
}
