/*
 * Runs a gear-swapping puzzle. Six chips sit on eight places joined by a neighbour graph, and the
 * player drags a chip onto a free neighbouring place. Awake builds the chip and place tables but
 * leaves every place's current colour at none. SetFromConfig then fills those colours from saved
 * or starting positions. Update drives dragging: StartMove lifts a chip, and StopMove has
 * CheckAndPut snap it or send it back, counts the move on the big gear and, once the moves are
 * used up, checks the board, ending in FinalMove or ResetState. Moves, resets and the solved flag
 * are stored by SaveToConfig.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;




public class Loc109Actions : MonoBehaviour
{
	private BaseWindowControl _windowControl;
	private GameObject g;
	private bool _solved = false;

	private Chip[] _chips;
	private Place[] _places;

	private Hashtable _saved;

	public Rect sqaureRect = new Rect(310f, 420f-158f, 414f, 414f);

	int nPl = 8;
	int nCh = 6;

	/// <summary>
	/// Index of the chip being dragged, or -1 when none is; Update makes that chip follow the
	/// cursor.
	/// </summary>
	int _chipMove = -1;

	float tmMove = 0.2f;
	float tmRotate = 0.5f;

	/// <summary>
	/// Moves left. It starts at 6 and drops by one for each accepted put, and the gear angle is
	/// this value times 51.5 degrees. A put accepted while it is already 0 triggers CheckSolve.
	/// </summary>
	int curStep = 6;

	/// <summary>
	/// Snap radius in local x/y units. A dropped chip lands on a place only if its centre is closer
	/// than 30 to that place.
	/// </summary>
	int _rPlace = 30;


	GameObject _gear;
	Vector2 _moveOffset;


	BaseMasterInterfaceControl _exit;


	enum color { none, yellow, red };
	/// <summary>
	/// One board slot: pos is its local position, colKey the colour it must hold when solved, col
	/// the colour of the chip on it now (none if empty), and intneighbors the places a chip on it
	/// may move to.
	/// </summary>
	class Place 
	{
		public Vector3 pos;
		public color colKey;
		public color col;
		public int[] intneighbors;

		public static Place Create(GameObject _go, color _col, int[] _intneighbors) 
		{
			return new Place { pos = _go.transform.localPosition, colKey = _col, intneighbors = _intneighbors };
		}
	}
	/// <summary>
	/// One draggable gear: num is its current place, numKey its goal place, numInit its starting
	/// place, and initPos the last accepted position it snaps back to after a failed drop.
	/// </summary>
	class Chip 
	{
		public GameObject go;
		public int num;
		public color color;
		public int numKey;
		public int numInit;

		public Vector3 initPos;
		public Vector3 currPos;

		public static Chip Create(GameObject _go, color _color, int _numPlace, int _numKey) 
		{
			return new Chip 
			{ 
				go = _go, 
				currPos = _go.transform.localPosition, 
				initPos = _go.transform.localPosition, 
				num = _numPlace, 
				numKey = _numKey, 
				numInit = _numPlace,
				color = _color 
			};
		}
		public void PosGOtoCurrent() 
		{
			go.transform.localPosition = currPos; 
		}
		public void Update(Vector3 _pos, int _num) 
		{
			currPos = _pos;
			initPos = currPos;
			num = _num;
		}
	}

	void OnEnable()
	{
		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.AddListener("QuickSolve", QuickSolve);
	}


	void OnDisable()
	{
		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.RemoveListener("QuickSolve", QuickSolve);
	}
	
	
	public void Awake()
	{
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		_chips = new Chip[nCh];

		// Red chips start on places 1 to 3 and must end on 4 to 6; yellow chips start on 4 to 6
		// and must end on 1 to 3.
		_chips[0] = Chip.Create(_windowControl.iInterfaceControls["Chip0"].gameObject, color.red, 1, 4);
		_chips[1] = Chip.Create(_windowControl.iInterfaceControls["Chip1"].gameObject, color.red, 2, 5);
		_chips[2] = Chip.Create(_windowControl.iInterfaceControls["Chip2"].gameObject, color.red, 3, 6);
		_chips[3] = Chip.Create(_windowControl.iInterfaceControls["Chip3"].gameObject, color.yellow, 4, 1);
		_chips[4] = Chip.Create(_windowControl.iInterfaceControls["Chip4"].gameObject, color.yellow, 5, 2);
		_chips[5] = Chip.Create(_windowControl.iInterfaceControls["Chip5"].gameObject, color.yellow, 6, 3);
		


		_places = new Place[nPl];
		// Places 0 and 7 have colKey none, so both must be empty for CheckSolve to succeed.
		_places[0] = Place.Create(_windowControl.iInterfaceControls["Place0"].gameObject, color.none, 	new int[] {1, 4});
		_places[1] = Place.Create(_windowControl.iInterfaceControls["Place1"].gameObject, color.yellow, new int[] {0, 2, 4, 5});
		_places[2] = Place.Create(_windowControl.iInterfaceControls["Place2"].gameObject, color.yellow, new int[] {1, 3, 4, 5, 6});
		_places[3] = Place.Create(_windowControl.iInterfaceControls["Place3"].gameObject, color.yellow, new int[] {2, 5, 6, 7});
		_places[4] = Place.Create(_windowControl.iInterfaceControls["Place4"].gameObject, color.red, new int[] {0, 1, 2, 5});
		_places[5] = Place.Create(_windowControl.iInterfaceControls["Place5"].gameObject, color.red, new int[] {1, 2, 3, 4, 6});
		_places[6] = Place.Create(_windowControl.iInterfaceControls["Place6"].gameObject, color.red, new int[] {2, 3, 5, 7});
		_places[7] = Place.Create(_windowControl.iInterfaceControls["Place7"].gameObject, color.none,	new int[] {3, 6});

		_gear = BaseControl.FindChildGO(gameObject, "BigGear", true);
	}

	/// <summary>
	/// Writes the solved flag, the move counter and each chip's place index, in chip order, to the
	/// "Saved" table, creating the table on first use. SetFromConfig reads the same keys back.
	/// </summary>
	void SaveToConfig()
	{
		Hashtable h = (_windowControl.iConfig["Saved"] as Hashtable);
		if (h == null)
		{
			h = new Hashtable();
			_windowControl.iConfig.AddEx("Saved", h);
		}

		ArrayList chips = new ArrayList(_chips.Length);
		for (int i = 0; i < _chips.Length; i++)
		{
			chips.Add(_chips[i].num);
		}

		h.AddEx("solved", _solved);
		h.AddEx("curstep", curStep);
		h.AddEx("chips", chips);

		_windowControl.SaveConfig();
	}

	/// <summary>
	/// Win sequence. It blocks input, spins all six chips a full turn over 1.5 seconds, plays the
	/// gear sound three times and, after 2.6 seconds of waits in total, reports the solve, sets
	/// _solved, saves and re-enables input.
	/// </summary>
	IEnumerator FinalMove()
	{
		Msg.Call("StopInputAllow");

		yield return new WaitForSeconds(0.6f);

		SoundMgr.PlaySound(null, "Loc_109/GearsRot", false, false, 999f, false);

		for (int i = 0; i < nCh; i++)
		{
			iTween.RotateAdd(_chips[i].go, iTween.Hash(
			"name", "RotateGear",
			"isLocal", true,
			"z", -360,
			"easetype", iTween.EaseType.linear, 
			"time", 1.5f
			));
		}
		yield return new WaitForSeconds(0.5f);
		SoundMgr.PlaySound(null, "Loc_109/GearsRot", false, false, 999f, false);
		yield return new WaitForSeconds(0.5f);
		SoundMgr.PlaySound(null, "Loc_109/GearsRot", false, false, 999f, false);
		yield return new WaitForSeconds(1.6f);

		StartCoroutine(CallLocationSolved());
		_solved = true;

		SaveToConfig();

		Msg.Call("StartInputAllow");
	}

	/// <summary>
	/// Compares every place's current colour with its key. A match starts FinalMove only when
	/// _solved is not yet set, so a board loaded as already solved does not replay the win.
	/// </summary>
	bool CheckSolve()
	{
		bool solved = true;
		for (int i = 0; i < nPl; i++)
		{
			if (_places[i].col != _places[i].colKey)
			{
				solved = false;
			}
		}

		if (solved && !_solved)
		{
			StartCoroutine(FinalMove());
		}
		return solved;
	}

	private IEnumerator CallLocationSolved()
	{
		if (tmMove > 0) yield return new WaitForSeconds(tmMove);
		_windowControl.CallAction("LocationSolved");
	}

	/// <summary>
	/// The offset is the chip position minus the cursor in local space, so Update can keep the chip
	/// under the cursor at the same relative spot instead of jumping its centre to it.
	/// </summary>
	void StartMove(int chipNum)
	{
		_chipMove = chipNum;
		ShiftChips(_chipMove);
		Vector2 wp2 = Cur.worldPos;
		wp2 = gameObject.transform.InverseTransformPoint(wp2);
		_moveOffset = (Vector2)_chips[_chipMove].currPos - wp2;
	}

	/// <summary>
	/// Falling or equal steps set an absolute angle of toStep × 51.5, e.g. 6→5 turns to 257.5° in
	/// 0.5 s with the gear sound. Rising steps add the difference instead, e.g. 2→6 adds 206°
	/// linearly over 1 s. With quick set, the time is 0 and no sound plays.
	/// </summary>
	void RotateGear(int fromStep, int toStep, bool quick = false)
	{
		float angl;
		float tm;

		if (quick) tm = 0;
		else 
		{
			if (fromStep > toStep) SoundMgr.PlaySound(null, "Loc_109/BigGearRot", false, false, 999f, false);
			else SoundMgr.PlaySound(null, "Loc_109/ButtonPressUnpress", false, false, 999f, false);
			tm = tmRotate; 
		}

		if (fromStep >= toStep) 
		{
			angl = toStep * 51.5f;
			iTween.RotateTo(_gear, iTween.Hash(
				"z", angl,
				"time", tm,
				"easetype", iTween.EaseType.easeInOutQuad,
				"isLocal", true));
		}
		else 
		{
			angl = (toStep - fromStep) * 51.5f;
			iTween.RotateAdd(_gear, iTween.Hash(
				"z", angl,
				"time", tm * 2,
				"easetype", iTween.EaseType.linear,
				"isLocal", true));
		}
	}

	/// <summary>
	/// Only the chip being dragged is handled. Failed drops do not count as moves. Starting from 6,
	/// six accepted puts bring curStep to 0, and the seventh accepted put checks the board,
	/// resetting everything if it is not solved. The config is saved on every call.
	/// </summary>
	void StopMove(int chipNum)
	{
		if (chipNum == _chipMove) 
		{
			if (CheckAndPut(_chipMove))
			{
				if (curStep > 0) 
				{
					RotateGear(curStep, curStep - 1);
					curStep--;
				}
				else
				{
					if (!CheckSolve())
					{
						StartCoroutine(ResetState());
					}
				}
			}

			_chipMove = -1;
		}

		SaveToConfig();
	}

	/// <summary>
	/// Brings the dragged chip in front on z. Chips with a smaller z than the dragged one move back
	/// by 10, and the dragged chip takes the smallest z found. Example: chips at z 0, 10 and 20,
	/// dragging the one at 20, gives 10, 20 and 0.
	/// </summary>
	void ShiftChips(int chipNum)
	{
		float zChip = _chips[chipNum].go.transform.localPosition.z;
		float z2 = zChip;
		for (int i = 0; i < _chips.Length; i++)
		{
			if (i != chipNum)
			{
				Chip ch = _chips[i];
				float zGO = ch.go.transform.localPosition.z;
				if (zGO < z2) z2 = zGO;
				if (zGO < zChip)
				{
					ch.currPos = ch.go.transform.localPosition.ReplaceZ(zGO + 10f);
					ch.PosGOtoCurrent();
				}
			}
		}

		_chips[chipNum].currPos = _chips[chipNum].go.transform.localPosition.ReplaceZ(z2);
		_chips[chipNum].PosGOtoCurrent();
	}

	void CheckAndMove(int chipNum)
	{
		Chip ch = _chips[chipNum];
		ch.PosGOtoCurrent();
	}

	/// <summary>
	/// On a valid drop, the old place is cleared before ch.Update changes num. Doing it in the
	/// other order would clear the new place instead.
	/// </summary>
	bool CheckAndPut(int chipNum)
	{
		Chip ch = _chips[chipNum];
		SoundMgr.PlaySound(null, "Loc_109/PutGear", false, false, 999f, false);

		int chNum = -1;
		if (InPlace(ch, out chNum))
		{
			_places[ch.num].col = color.none;

			ch.Update(_places[chNum].pos, chNum);
			_places[ch.num].col = ch.color;

			ChipPut(chipNum);
			return true;
		}
		ChipReset(ch);
		return false;
	}

	/// <summary>
	/// Only free neighbours of the chip's current place are tested, in intneighbors order, and the
	/// first within _rPlace wins. The chip's own place is not its own neighbour, so dropping it
	/// back there fails and returns it through ChipReset.
	/// </summary>
	bool InPlace(Chip ch, out int numPlace)
	{
		foreach (int num in _places[ch.num].intneighbors)
		{
			if (_places[num].col == color.none)
			{
				Vector2 v1 = new Vector2(_places[num].pos.x, _places[num].pos.y);
				Vector2 v2 = new Vector2(ch.currPos.x, ch.currPos.y);
				if (Vector2.Distance(v1, v2) < _rPlace)
				{
					numPlace = num;
					return true;
				}				
			}
		}
		numPlace = -1;
		return false;
	}

	void ChipPut(int chipNum)
	{
		Chip ch = _chips[chipNum];
		ChipGo(ch, 0.2f);
	}

	void ChipReset(Chip ch)
	{
		// Returns the chip to initPos, its last accepted place, using currPos for the z handed to
		// ReplaceZ.
		ch.currPos = ch.initPos.ReplaceZ(ch.currPos);
		ChipGo(ch, 0.2f);
	}

	void ChipGo(Chip ch, float tm = 0.2f)
	{
		// The tween is named per chip from numKey.
		iTween.MoveTo(ch.go, iTween.Hash(
		"name", "PutChip" + ch.numKey,
		"isLocal", true, 
		"position", ch.currPos,
		"easetype", iTween.EaseType.easeOutQuad, 
		"time", tm
		));
	}

	/// <summary>
	/// Clears the board, tweens every chip back to its starting place over 0.5 s, turns the gear
	/// back to step 6, and then saves and re-enables input after 0.6 s.
	/// </summary>
	IEnumerator ResetState()
	{
		Msg.Call("StopInputAllow");

		for (int i = 0; i < nPl; i++)
		{
			_places[i].col = color.none;
		}

		for (int i = 0; i < nCh; i++)
		{
			_chips[i].Update(_places[_chips[i].numInit].pos, _chips[i].numInit);
			_places[_chips[i].numInit].col = _chips[i].color;
			ChipGo(_chips[i], 0.5f);
		}

		RotateGear(curStep, 6);
		curStep = 6;
		yield return new WaitForSeconds(0.6f);
		SaveToConfig();
		Msg.Call("StartInputAllow");
	}

	/// <summary>
	/// Puts every chip directly on its goal place with the counter at 0. CheckSolve then sees a
	/// full match and starts FinalMove unless the puzzle is already marked solved.
	/// </summary>
	IEnumerator SetInPlaces()
	{
		Msg.Call("StopInputAllow");

		for (int i = 0; i < nPl; i++)
		{
			_places[i].col = color.none;
		}
		curStep = 0;

		for (int i = 0; i < nCh; i++)
		{
			_chips[i].Update(_places[_chips[i].numKey].pos, _chips[i].numKey);
			_places[_chips[i].numKey].col = _chips[i].color;
			ChipGo(_chips[i], 0.2f);
		}

		CheckSolve();

		SaveToConfig();
		yield return new WaitForSeconds(0.6f);

		Msg.Call("StartInputAllow");
	}

	private IEnumerator SoundAfterMove()
	{
		yield return new WaitForSeconds(0.2f);
		SoundMgr.PlaySound(null, "Loc_024/PartPut", false, false, 999f, false);
	}


	public void Update() 
	{
		// While dragging, the chip follows the cursor plus the grab offset but keeps the z that
		// ShiftChips gave it.
		if (_chipMove != -1) 
		{
			Vector2 wp2 = Cur.worldPos;
			wp2 = gameObject.transform.InverseTransformPoint(wp2);
			_chips[_chipMove].currPos = ((Vector3)(wp2 + _moveOffset)).ReplaceZ(_chips[_chipMove].currPos.z);
			CheckAndMove(_chipMove);
		}

		if (Input.GetMouseButtonUp(0))
		{ 
			if (_chipMove != -1)
			{
				StopMove(_chipMove);
			}
		}
		else if (Input.GetMouseButtonDown(0))
		{
			// A press starts a drag only when the ray hits exactly one collider whose name, with
			// "gear" removed, is one character. For example, "gear3" gives "3" and chip index 2.
			Ray r = Scr.cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hitArr = Physics.RaycastAll(r);
			List<RaycastHit> hitList = new List<RaycastHit>(hitArr.Length);
			hitList.AddRange(hitArr);

			if (hitList.Count == 1) 
			{
				string name = hitList[0].transform.gameObject.name.Replace("gear", string.Empty);
				if (name.Length == 1) 
				{
					int num = Convert.ToInt32(name) - 1;
					StartMove(num);
					_chipMove = num;
				}
			}
		}
	}

	/// <summary>
	/// Every place is emptied first. Saved "chips" entries are place indices in chip order and are
	/// cast straight to int.
	/// </summary>
	void SetFromConfig(object paramHash)
	{
		for (int i = 0; i < nPl; i++)
		{
			_places[i].col = color.none;
		}

		if (_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable h = (_windowControl.iConfig["Saved"] as Hashtable);
			if (h.Contains("chips"))
			{
				ArrayList chips = (h["chips"] as ArrayList);
				for (int i = 0; i < nCh; i++)
				{
					_chips[i].Update(_places[(int)chips[i]].pos, (int)chips[i]);
					_places[(int)chips[i]].col = _chips[i].color;
					_chips[i].PosGOtoCurrent();
				}
			}
			_solved = h.Contains("solved") && (bool)h["solved"];
			if (h.Contains("curstep")) curStep = (int)h["curstep"];
		}
		// Marks places from each chip's num, which also covers a config without "chips", where
		// chips keep their current places.
		for (int i = 0; i < nCh; i++) _places[_chips[i].num].col = _chips[i].color;

		CheckSolve();
		// Equal from and to steps with quick set snap the gear straight to curStep × 51.5 degrees.
		RotateGear(curStep, curStep, true);
	}

	void ChipMouseDown(object paramHash)
	{
	}

	void ChipMouseUp(object paramHash)
	{
		Hashtable saved = paramHash as Hashtable;
		if (saved == null)
			return;
		
		BaseControl ctrl = saved["Sender"] as BaseControl;
		if (ctrl == null) 
			return;
		
		// Only the control named "Reset" reacts; it restarts the board through ResetState.
		if (ctrl.iName == "Reset")
		{
			SoundMgr.PlaySound(null, "Loc_109/ButtonPressUnpress", false, false, 999f, false);
			StartCoroutine(ResetState());
		}
	}

	void QuickSolve()
	{
		// Acts only when this window is the current one, so other open windows ignore the
		// broadcast.
		if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
		{
			StartCoroutine("SetInPlaces");
		}
	}

}
