using UnityEngine;


// Счётчик кадров в секунду: усредняет за updateInterval секунд. Объект-счётчик создаётся при первом запросе GetFPS.
public class FPS : MonoBehaviour 
{
	public float updateInterval			= 0.5f;

	private static FPS _instance;
	private static float _fps;

	private float _accum;
	private int _frames;

	/// <summary>
	/// Returns 0 until the first interval has passed after the counter object is created.
	/// </summary>
	public static float GetFPS()
	{
		if (_instance == null)
		{
			_instance = new GameObject("FPS").AddComponent<FPS>();
		}
		return _fps;
	}

	void Update()
	{
		_accum += Time.deltaTime;
		_frames++;

		if (_accum >= updateInterval)
		{
			// Example: 30 frames in 0.5 seconds gives 60.
			_fps = _frames / _accum;
			_accum = 0f;
			_frames = 0;
		}
	}
}
