/*
 * Blinks the object by toggling it shown or hidden with a 0.2 s fade every flashTime seconds,
 * pausing while it is enabled but off screen; Stop removes the component.
 */
using UnityEngine;


public class Flashing:MonoBehaviour
{
	private bool _currState;
	private float _nextTime;

	public float flashTime			= 0.5f;

	void Start()
	{
		_currState = false;
		_nextTime = Time.time + flashTime;
	}
	
	void Update () 
	{
		if (renderer.enabled && !renderer.isVisible) return;
		
		float t = Time.time;
		if (t >= _nextTime) 
		{
			// Since state starts false, the first toggle is to shown.
			_currState = !_currState;
			Sprt.FadeShow(gameObject, _currState, 1.0f, 0.2f, false, false);
			_nextTime = t + flashTime;
		}
	}

	public void Stop()
	{
		Destroy(this);
	}
	
}
