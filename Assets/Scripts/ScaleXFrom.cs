using UnityEngine;


// Растягивает объект по X от startScale до его масштаба за scaleTime секунд (зачёркивание строки), затем удаляется.
public class ScaleXFrom : MonoBehaviour 
{
	public float startScale				= 0.01f;
	public float scaleTime				= 0.5f;

	private float _endScale;
	private float _startTime;

	void Start()
	{
		// The target is the editor-set scale, read before it is overwritten.
		_endScale = transform.localScale.x;
		_startTime = Time.time;
		SetScaleX(startScale);
	}

	void Update()
	{
		float k = 1f;
		// A scaleTime of 0 or below finishes on the first frame.
		if (scaleTime > 0f) k = (Time.time - _startTime) / scaleTime;

		if (k >= 1f)
		{
			SetScaleX(_endScale);
			// Only this component is removed; the object stays at full scale.
			Destroy(this);
		}
		else
		{
			SetScaleX(startScale + (_endScale - startScale) * k);
		}
	}

	private void SetScaleX(float x)
	{
		Vector3 scale = transform.localScale;
		scale.x = x;
		transform.localScale = scale;
	}
}
