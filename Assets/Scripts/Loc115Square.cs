/*
 * Moves blueObj endlessly around four path points at constant speed and, each frame, latches
 * collis[0] true once blueObj and greenObj come within colSize on the XY plane.
 */
using UnityEngine;

class Square : MonoBehaviour {
	public GameObject blueObj;
	public GameObject greenObj;
	public int curPos;
	public Vector3[] path = new Vector3[4];
	public float colSize = 0.5f;
	public float tmMove = 40f;
	public bool[] collis = new bool[1];

	void Update() {
		if(this.blueObj != null && this.greenObj != null) {
			Vector3 pos1 = this.blueObj.transform.localPosition;
			Vector3 pos2 = this.greenObj.transform.localPosition;
			float dist = Vector2.Distance(new Vector2(pos1.x, pos1.y), new Vector2(pos2.x, pos2.y));
			if(dist <= this.colSize && this.collis[0] == false) {
				this.collis[0] = true;
			}
		}
	}

	public void StartMove() {
		MoveBlue();
	}

	public void MoveBlue() {
		iTween.MoveTo(this.blueObj, iTween.Hash(
			"isLocal", true, 
			"position", path[curPos], 
			"easetype", iTween.EaseType.linear, 
			"oncomplete", "AfterStopBlue",
			"oncompletetarget", this.blueObj,
			"speed", tmMove)
			);
	}

	public void AfterStopBlue() {
		// Wraps 3 back to 0, so the loop runs path[0] to path[3] and repeats.
		if(curPos == 3) curPos = 0;
		else curPos++;
		MoveBlue();
	}
}
