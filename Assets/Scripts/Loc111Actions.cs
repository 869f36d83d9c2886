/*
 * Runs a puzzle of seven rotating disks. On mouse down, a raycast picks a disk. While the button
 * is held, the disk follows the cursor around its anchor. On release, MoveToAngle snaps it to the
 * nearest of six angles 60 degrees apart, checks whether the puzzle is solved, saves the angles
 * and runs CheckRings. CheckRings briefly shows rings where markers of the same set on certain
 * disk pairs sit the reference distance apart. The puzzle counts as solved when every disk's z
 * rotation is within one degree of zero. Disk angles persist in the saved Hashtable under
 * "BaraPos".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

public class Loc111Actions : MGActions
{
	/// <summary>
	/// Starting z rotation per disk, indexed like "Bara" + i; applied on awake and on reset.
	/// </summary>
	private Vector3[] startPos = new Vector3[] {
		new Vector3(0, 0, 120),
		new Vector3(0, 0, -60),
		new Vector3(0, 0, -180),
		new Vector3(0, 0, 0),
		new Vector3(0, 0, -120),
		new Vector3(0, 0, -60),
		new Vector3(0, 0, 240),
	};
	/// <summary>
	/// Disk transforms, each reparented under the anchor at the same index in _lookArr, so rotating
	/// the anchor carries the disk.
	/// </summary>
	private Transform[] _baraArr = new Transform[7];
	private Transform[] _lookArr = new Transform[7];

	private Vector2 oldCursorPos;
	/// <summary>
	/// Anchor of the disk being dragged; set on mouse down and cleared by MoveToAngle after the
	/// snap.
	/// </summary>
	private Transform _curLook;
	/// <summary>
	/// Six marker sets of the nested Color class, not UnityEngine.Color, each holding one entry per
	/// disk index.
	/// </summary>
	private Color[] blue = new Color[7], dark = new Color[7], 
	green = new Color[7], red = new Color[7], white = new Color[7], yellow = new Color[7];

	/// <summary>
	/// Reference spacing, in the XY plane, between marker 0 and marker 3 of the blue set, measured
	/// once after setup.
	/// </summary>
	private float colorDist;
	private GameObject soundObj;

	private bool allDone;

	private Hashtable _saved;

	/// <summary>
	/// Set on each grab so the first drag frame can restore the disk's world angle after the anchor
	/// turns, which keeps the disk from jumping.
	/// </summary>
	private bool fistTake = true;

	/// <summary>
	/// Cleared while a snap runs so Update ignores input.
	/// </summary>
	private bool canRot = true;

	private float[] _anglArr = new float[6];

	private bool myDebug = true;

	protected override void DoAwake()
	{
		timeBeforeLocationSolved = 2.0f;

		// The ring is a hidden template; each marker gets its own copy of it.
		Transform ring = this.gameObject.transform.FindChild("ring");
		ring.gameObject.FadeShow(false, 1.0f, 0);
		for (int i = 0; i < 7; i++)
		{
			BaseMasterInterfaceControl mic = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bara" + i);
			blue[i] = new Color(this.gameObject.transform.FindChild("b" + i), ring.gameObject.SafeCopy(true).transform);
			dark[i] = new Color(this.gameObject.transform.FindChild("d" + i), ring.gameObject.SafeCopy(true).transform);
			green[i] = new Color(this.gameObject.transform.FindChild("g" + i), ring.gameObject.SafeCopy(true).transform);
			red[i] = new Color(this.gameObject.transform.FindChild("r" + i), ring.gameObject.SafeCopy(true).transform);
			white[i] = new Color(this.gameObject.transform.FindChild("w" + i), ring.gameObject.SafeCopy(true).transform);
			yellow[i] = new Color(this.gameObject.transform.FindChild("y" + i), ring.gameObject.SafeCopy(true).transform);
			if (mic != null)
			{
				Transform itemLook = this.gameObject.transform.FindChild("LookAtAnchor" + i);
				if (itemLook == null)
				{
					// When no anchor child exists, a new empty one is made.
					itemLook = new GameObject("LookAtAnchor" + i).transform;

				}
				// The anchor takes the disk's position and becomes its parent, so rotating the
				// anchor spins the disk about its own centre.
				itemLook.parent = windowControl.transform;
				itemLook.localPosition = mic.transform.localPosition;
				mic.transform.parent = itemLook;
				_baraArr[i] = mic.transform;
				_lookArr[i] = itemLook;
				//Color
				blue[i].color.parent = _baraArr[i];
				dark[i].color.parent = _baraArr[i];
				green[i].color.parent = _baraArr[i];
				red[i].color.parent = _baraArr[i];
				white[i].color.parent = _baraArr[i];
				yellow[i].color.parent = _baraArr[i];
			}
		}
		colorDist = Vector3.Distance(new Vector3(blue[0].color.position.x, blue[0].color.position.y, 0),
			new Vector3(blue[3].color.position.x, blue[3].color.position.y, 0));
		int result = 0;
		// The loop yields -120, -60, 0, 60, 120 and 180, exactly filling the six slots of
		// _anglArr.
		for (int i = -120; i <= 180; i += 60)
		{
			_anglArr[result] = i;
			result++;
		}

		for (int i = 0; i < _baraArr.Length; i++)
		{
			_baraArr[i].eulerAngles = startPos[i];
		}
		soundObj = new GameObject("soundBara");
		soundObj.transform.parent = windowControl.transform;
	}

	/// <summary>
	/// Returns the snap angle with the smallest absolute DeltaAngle, and ties keep the earlier
	/// entry. For example, 330 is 90 from -120, 30 from -60 and 30 from 0, so it gives -60.
	/// </summary>
	public float GetAngle(float curAngle)
	{
		float temp = 180, result = 0;
		foreach (float angle in _anglArr)
		{
			float diff = Mathf.Abs(Mathf.DeltaAngle(angle, curAngle));
			if (diff < temp)
			{
				result = angle;
				temp = diff;
			}
		}
		return result;
	}

	private IEnumerator MoveToAngle(GameObject obj, Vector3 angle, float tmRot, bool check)
	{
		canRot = false;
		iTween.RotateTo(obj, iTween.Hash("easetype", iTween.EaseType.linear, "z", angle.z, "time", tmRot));
		// Waits slightly longer than the tween, then sets the exact angle so that the solve check
		// and the save see a clean value.
		yield return new WaitForSeconds(tmRot + 0.05f);
		obj.transform.eulerAngles = angle;
		_curLook = null;
		CheckSolve();
		SaveToConfig();
		if (check)
		{
			StartCoroutine(CheckRings());
		}
		canRot = true;
	}

	/// <summary>
	/// Compares disk 0's markers with every other disk's, disk 1's with disks 6 and 2, and each of
	/// disks 2 to 5 with its neighbours on both sides. After the fade-in time, it hides every ring
	/// over 0.3 seconds.
	/// </summary>
	private IEnumerator CheckRings()
	{
		float tmFade = 1.0f;
		
		for (int i = 1; i < 7; i++)
		{
			CheckDouble(blue[0], blue[i], tmFade);
		}
		for (int i = 1; i < 7; i++)
		{
			CheckDouble(dark[0], dark[i], tmFade);
		}
		for (int i = 1; i < 7; i++)
		{
			CheckDouble(green[0], green[i], tmFade);
		}
		for (int i = 1; i < 7; i++)
		{
			CheckDouble(red[0], red[i], tmFade);
		}
		for (int i = 1; i < 7; i++)
		{
			CheckDouble(white[0], white[i], tmFade);
		}
		for (int i = 1; i < 7; i++)
		{
			CheckDouble(yellow[0], yellow[i], tmFade);
		}



		CheckDouble(blue[1], blue[6], tmFade);
		CheckDouble(blue[1], blue[2], tmFade);
		CheckDouble(dark[1], dark[6], tmFade);
		CheckDouble(dark[1], dark[2], tmFade);
		CheckDouble(green[1], green[6], tmFade);
		CheckDouble(green[1], green[2], tmFade);
		CheckDouble(red[1], red[6], tmFade);
		CheckDouble(red[1], red[2], tmFade);
		CheckDouble(white[1], white[6], tmFade);
		CheckDouble(white[1], white[2], tmFade);
		CheckDouble(yellow[1], yellow[6], tmFade);
		CheckDouble(yellow[1], yellow[2], tmFade);
		
		for (int i = 2; i < 6; i++)
		{
			CheckDouble(blue[i], blue[i - 1], tmFade);
			CheckDouble(blue[i], blue[i + 1], tmFade);
			CheckDouble(dark[i], dark[i - 1], tmFade);
			CheckDouble(dark[i], dark[i + 1], tmFade);
			CheckDouble(green[i], green[i - 1], tmFade);
			CheckDouble(green[i], green[i + 1], tmFade);
			CheckDouble(red[i], red[i - 1], tmFade);
			CheckDouble(red[i], red[i + 1], tmFade);
			CheckDouble(white[i], white[i - 1], tmFade);
			CheckDouble(white[i], white[i + 1], tmFade);

			CheckDouble(yellow[i], yellow[i - 1], tmFade);
			CheckDouble(yellow[i], yellow[i + 1], tmFade);
		}

		yield return new WaitForSeconds(tmFade + 0.05f);
		StopAllFade(0.3f);
		yield return new WaitForSeconds(0.3f + 0.05f);
		canRot = true;
	}

	/// <summary>
	/// With the default time of 0, as on a grab, every ring hides at once.
	/// </summary>
	private void StopAllFade(float tmFade = 0)
	{
		for (int i = 0; i < blue.Length; i++)
		{
			blue[i].FadeShow(tmFade, false);
			dark[i].FadeShow(tmFade, false);
			green[i].FadeShow(tmFade, false);
			red[i].FadeShow(tmFade, false);
			white[i].FadeShow(tmFade, false);
			yellow[i].FadeShow(tmFade, false);
		}
	}
	/// <summary>
	/// Shows both rings when the markers' XY distance is within 15 units of colorDist. For example,
	/// with a colorDist of 100, a distance of 110 gives a diff of 10 and shows them, while 120
	/// gives 20 and does not.
	/// </summary>
	private void CheckDouble(Color col1, Color col2, float tmFade, float ringZ = 400)
	{
		Vector2 pos1 = new Vector2(col1.color.position.x, col1.color.position.y);
		Vector2 pos2 = new Vector2(col2.color.position.x, col2.color.position.y);
		float diff = Mathf.Abs(Vector2.Distance(pos1, pos2) - colorDist);
		if (diff < 15)
		{
			col1.FadeShow(tmFade);
			col2.FadeShow(tmFade);
		}
	}

	private void Update()
	{
		// Takes input only while the window is shown, no snap is running and the puzzle is
		// unsolved.
		if (windowControl.iState == WindowState.Show && canRot && !allDone)
		{
			Vector2 curPos = Cur.worldPos;
			curPos = gameObject.transform.InverseTransformPoint(curPos);
			if (_curLook != null)
			{
				// The disk index is parsed from the child name after "bara"; disk 0 plays the
				// big-disk sound.
				int result = _curLook.GetChild(0).name.Replace("bara", string.Empty).ParseInt();
				if (Stat.isDebug && myDebug)
					Debug.Log("Курсор мыши на =" + _curLook.GetChild(0).name);
				string soundName;
				soundName = windowControl.iName + "/TurnSmallDisk";
				if (result == 0)
				{
					soundName = windowControl.iName + "/TurnBigDisk";
				}

				// The turn sound starts only when it isn't already playing and the cursor has
				// moved since the last frame.
				if (!SoundMgr.IsSoundPlayed(soundName) && oldCursorPos != curPos)
				{
					SoundMgr.PlaySound(soundObj, soundName, false, false, 999);
				}


				Transform child = _curLook.GetChild(0);
				Vector3 angleLerp = child.eulerAngles;

				// The anchor faces the cursor, then only its z angle is kept, negated, so that it
				// turns in the plane.
				_curLook.LookAt(new Vector3(curPos.x, curPos.y, _curLook.localPosition.z), Vector3.forward);
				_curLook.eulerAngles = new Vector3(0, 0, -_curLook.eulerAngles.z);
				if (fistTake)
				{
					child.eulerAngles = angleLerp;
					fistTake = false;
				}
				oldCursorPos = curPos;
			}

			// On release, the dragged disk snaps to the nearest allowed angle with a ring check.
			if (Input.GetMouseButtonUp(0) && _curLook != null)
			{
				SoundMgr.StopSound(soundObj);
				Transform child = _curLook.GetChild(0);
				float resultAngle = GetAngle(child.eulerAngles.z);
				StartCoroutine(MoveToAngle(child.gameObject, new Vector3(0, 0, resultAngle), 0.2f, true));

				if (Stat.isDebug && myDebug)
					Debug.Log("child.eulerAngles =" + resultAngle);
			}
			// Only the last raycast hit is tested; if it is one of the disks, that disk's anchor
			// becomes the one dragged.
			if (Input.GetMouseButtonDown(0) && _curLook == null)
			{
				Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray);
				List<RaycastHit> collids = new List<RaycastHit>(hits.Length);
				collids.AddRange(hits);
				if (collids.Count > 0)
				{
					Transform result = collids[collids.Count - 1].transform;
					int i = 0;
					foreach (Transform tempBara in _baraArr)
					{
						if (tempBara == result)
						{
							StopAllFade();
							fistTake = true;
							_curLook = _lookArr[i];
						}
						i++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Pairs a marker with its own ring copy. The ring sits 20 units lower in local z under the
	/// marker, and both start hidden. The show flag stops a repeated fade-in, while a hide is
	/// always applied.
	/// </summary>
	private class Color
	{
		public Transform color;
		public Transform ring;
		public bool show;
		public Color(Transform color, Transform ring)
		{
			this.color = color;
			this.ring = ring;
			ring.gameObject.FadeShow(false, 1.0f, 0);
			color.gameObject.FadeShow(false, 1.0f, 0);
			Vector3 position = color.localPosition;
			ring.localPosition = position;
			ring.parent = color;
			ring.localPosition = new Vector3(ring.localPosition.x, ring.localPosition.y, ring.localPosition.z - 20);
		}

		public void FadeShow(float tmFade, bool active = true)
		{
			if (!show && active)
			{
				show = true;
				ring.gameObject.FadeShow(active, 1.0f, tmFade);
			}

			if (!active)
			{
				ring.gameObject.FadeShow(active, 1.0f, tmFade);
				show = false;
			}
		}
	}





	/// <summary>
	/// Only a non-null table is adopted; the same table then receives later saves.
	/// </summary>
	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		if (miniGameSaved != null)
		{
			_saved = miniGameSaved;
			GetSavedPos();
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		// Writes the current disk angles into the table held in _saved.
		SetSavedPos();
		miniGameSaved = _saved;
	}

	/// <summary>
	/// Solved only when every disk's absolute z angle is at most 1; the result also sets allDone,
	/// which stops Update's input.
	/// </summary>
	protected override bool DoCheckSolve()
	{
		bool done = true;
		foreach (Transform child in _baraArr)
		{
			float zAngle = Mathf.Abs(child.eulerAngles.z);
			if (zAngle > 1)
			{
				done = false;
			}
		}

		if (done)
		{
			if (Stat.isDebug)
			{
				Debug.Log("Решено!");
			}
		}
		else
		{
			if (Stat.isDebug)
			{
				Debug.Log("НЕ Решено!");
			}
		}
		allDone = done;
		return done;
	}

	private bool GetSavedPos()
	{
		bool result = false;
		if (_saved.Contains("BaraPos"))
		{
			result = true;
			ArrayList tempGen = _saved["BaraPos"] as ArrayList;
			int i = 0;
			foreach (object pos in tempGen)
			{
				// Saved entries are applied to the disks in array order and unboxed as float.
				_baraArr[i].eulerAngles = new Vector3(0, 0, (float)pos);
				i++;
			}
		}
		return result;
	}
	private void SetSavedPos()
	{
		ArrayList tempGen = new ArrayList();
		// The list is stored under the key first and filled afterwards through the same reference.
		_saved.AddEx("BaraPos", tempGen);
		foreach (Transform pos in _baraArr)
		{
			tempGen.Add(pos.eulerAngles.z);
		}
	}

	protected override void DoReset()
	{
		for (int i = 0; i < _baraArr.Length; i++)
		{
			// Animates every disk back to its start angle without a ring check.
			StartCoroutine(MoveToAngle(_baraArr[i].gameObject, startPos[i], 0.8f, false));
		}
	}
	protected override void DoQuickSolve()
	{
		for (int i = 0; i < _baraArr.Length; i++)
		{
			// Turns every disk to zero with ring checks; each MoveToAngle runs its own solve check
			// and save.
			StartCoroutine(MoveToAngle(_baraArr[i].gameObject, new Vector3(0, 0, 0), 0.8f, true));
		}
		base.DoQuickSolve();
	}

}
