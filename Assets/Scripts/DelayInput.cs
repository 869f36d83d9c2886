using UnityEngine;

public class DelayInput : MonoBehaviour {
	
	private float wasClickTime = 0;
	private float timeLimit;
	private float timeClick;
	
	// Update is called once per frame
	void Update () {
		timeClick = Time.time - wasClickTime;
		if (timeClick < timeLimit) {
			Input.ResetInputAxes();
		} else {
			if (Input.GetMouseButtonUp(0)) {
				wasClickTime = Time.time;
			}
			if (Input.GetKeyDown(KeyCode.Escape)) {
				wasClickTime = Time.time;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		timeLimit = 0.2f;
	}
	
}
