/*
 * Moves the child object "muha" endlessly between six fixed points. MoveMuha picks a random point,
 * turns toward it, slides there and then starts itself again. Every start and stop of the
 * coroutine uses its string name, which is what lets StopCoroutine("MoveMuha") in DoOnDisable and
 * Update end the loop. Update starts it once each time the window enters the Show state and stops
 * it whenever the window leaves that state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;




public class Loc106Actions : MGActions
{
	private GameObject _muha;
	private float globalZ = 0f;

	private bool _moved = false;
	private Hashtable _saved;

	List<Vector3> listPos = new List<Vector3> {
		new Vector3(727f, 211f, 880f),
		new Vector3(702f, 184f, 880f),
		new Vector3(652f, 207f, 880f),
		new Vector3(698f, 212f, 880f),
		new Vector3(665f, 241f, 880f),
		new Vector3(690f, 237.5f, 880f),
	};

	protected override void DoOnEnable()
	{
	}

	protected override void DoOnDisable()
	{
		StopCoroutine("MoveMuha");
	}
	protected override void DoAwake()
	{
		_muha = windowControl.transform.FindChild("muha").gameObject;
		if (_muha != null)
		{
			globalZ = gameObject.transform.position.z + _muha.transform.localPosition.z;
			StartCoroutine("MoveMuha");
		}
	}


	public IEnumerator MoveMuha()
	{
		int ind = Random.Range(0, listPos.Count);
		float tmMove = 1f;
		float tmRotate = 0.5f;

		Vector3 pos = listPos[ind];

		Vector3 oldAngle = _muha.transform.eulerAngles;
		// LookAt only measures the heading here. The z angle minus 90 is kept as the target, and
		// the old rotation is put back so the tween turns from where the object was.
		_muha.transform.LookAt(new Vector3(pos.x, pos.y, globalZ), Vector3.forward);
		_muha.transform.eulerAngles = new Vector3(0f, 0f, _muha.transform.eulerAngles.z - 90f);
		Vector3 newAngle = _muha.transform.eulerAngles;
		_muha.transform.eulerAngles = oldAngle;
		iTween.RotateTo(_muha, iTween.Hash("isLocal", true, "z", newAngle.z, "time", tmRotate));
		yield return new WaitForSeconds(tmRotate);
		
		iTween.MoveTo(_muha, iTween.Hash("isLocal", true, "position", pos, "easetype", iTween.EaseType.linear, "time", tmMove));
		yield return new WaitForSeconds(tmMove);


		// Starting the next leg by name keeps the loop stoppable through
		// StopCoroutine("MoveMuha").
		StartCoroutine("MoveMuha");
	}

	public void Update()
	{
		if (windowControl.iState == ObteRia.WindowState.Show)
		{
			if (_muha != null && !_moved)
			{
				_moved = true;
				StartCoroutine("MoveMuha"); 
			}
		}
		else 
		{
			StopCoroutine("MoveMuha");
			_moved = false;
		}
	}
}
