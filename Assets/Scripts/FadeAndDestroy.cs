/*
 * Fades the object out from its current alpha over animateTime, then destroys the whole GameObject
 * once that time has passed.
 */
using UnityEngine;
using System.Collections;


public class FadeAndDestroy:MonoBehaviour 
{	
	private float _currentAlpha;
	public float animateTime = 1.0f;
	
	void Start () 
	{
		StartCoroutine("Do");
	}
	
	private IEnumerator Do()
	{
		_currentAlpha = Sprt.GetAlpha(gameObject);
		Sprt.FadeShow(gameObject, false, _currentAlpha, animateTime, true, true);
		
		yield return new WaitForSeconds(animateTime);
		Destroy(gameObject);
	}
}
