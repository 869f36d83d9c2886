/*
 * Runs a knight's-tour puzzle on a 5x5 grid of cells: a horse piece hops between cells using
 * knight moves, and each cell it lands on is disabled as visited. Awake builds the grid and the
 * horse. Clicking the horse marks its current cell as visited and shows the reachable cells.
 * Clicking a highlighted cell runs MoveChip, which hides the old options, animates the jump,
 * disables the new cell, checks for a solve and then shows the next options. A dead end flashes
 * the remaining cells and resets the horse to the corner, and the horse position is kept in the
 * saved hashtable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class Loc112Actions : MGActions {
	public Horse _horse;
	/// <summary>
	/// Persisted mini-game table, stored from DoSetFromConfig and written by SetSavedPos under the
	/// keys CurPointRow and CurPointCol.
	/// </summary>
	private Hashtable _saved;
	/// <summary>
	/// Depth for the horse sprite; the light is drawn at this value minus 10.
	/// </summary>
	private float _horseZ = 350f;
	/// <summary>
	/// Row-major grid; control E(n) sits at row (n-1)/5, column (n-1)%5, so E6 is [1,0] and E25 is
	/// [4,4].
	/// </summary>
	public Cell[,] _cellArr = new Cell[5,5];
	/// <summary>
	/// The eight knight offsets (row, col): two steps along one axis and one along the other.
	/// </summary>
	private List<Position> _varList = new List<Position> {
		new Position(2,1),
		new Position(1,2),
		new Position(-2,1),
		new Position(-1,2),
		new Position(2,-1),
		new Position(1,-2),
		new Position(-1,-2),
		new Position(-2,-1)
	};
	public bool _canMove = true;
	private bool myDebug = true;

	public class Position {
		public int row;
		public int col;
		public Position (int row, int col ) {
			this.row = row;
			this.col = col;
		}
	}
	public class Cell {
		public BaseMasterInterfaceControl bmi;
		public GameObject obj;
		public Cell(BaseMasterInterfaceControl bmi, GameObject obj) {
			this.bmi = bmi;
			this.obj = obj;
		}
	}
	public class Horse {
		public GameObject objH;
		public GameObject objL;
		/// <summary>
		/// Starts at the top-right cell [0,4], the same cell MoveChipToStart returns to.
		/// </summary>
		public Position curPos = new Position(0,4);
		public Horse(GameObject objH, GameObject objL) {
			this.objH = objH;
			this.objL = objL;
		}
	}
#region Base
	protected override void DoOnEnable() {
		Msg.AddListener ( gameObject, "ChipMouseDown", ChipMouseDown );
	}
	protected override void DoOnDisable() {
		Msg.RemoveListener ( gameObject, "ChipMouseDown", ChipMouseDown );
	}
	protected override void DoAwake() {
		timeBeforeLocationSolved = 2f;
		int row = 0;
		int col = 0;
		// Columns wrap when col passes 4: after E5 fills [0,4], col is 5, so E6 resets it to 0 on
		// row 1.
		for (int i=0; i<25; i++) {
			int num = i + 1;
			BaseMasterInterfaceControl bmi = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("E"+num);
			GameObject curObj = windowControl.transform.FindChild("a"+num).gameObject;
			// Every cell starts non-interactive with its highlight hidden; only CheckPoints makes
			// reachable cells clickable.
			bmi.ChangeInteractive(false, false, true);
			Sprt.FadeShow(curObj, false, 1f, 0f, false, true);
			Cell curClass = new Cell(bmi, curObj);
			if (col > 4) {
				col = 0;
				row += 1;
			}
			_cellArr[row, col] = curClass;
			col += 1;
		}
		GameObject hObj = windowControl.transform.FindChild("horse").gameObject;
		GameObject lObj = windowControl.transform.FindChild("horseLight").gameObject;
		Sprt.FadeShow(lObj, false, 1f, 0f, false, true);
		_horse = new Horse(hObj, lObj);
	}
	/// <summary>
	/// Shows (enable true) or hides (enable false) the knight moves from _horse.curPos onto cells
	/// that are still enabled. From [0,4] only offsets (2,-1) and (1,-2) stay on the board, giving
	/// [2,3] and [1,2].
	/// </summary>
	IEnumerator CheckPoints(bool enable = true) {
		float tmShow = 0.3f;
		List<BaseMasterInterfaceControl> bmiList = new List<BaseMasterInterfaceControl>();
		foreach(Position curPos in _varList) {
			int row = _horse.curPos.row + curPos.row;
			int col = _horse.curPos.col + curPos.col;
			if ((row) < 5 && (row) >= 0 && (col) < 5 && (col) >= 0 ) {
				Cell curCell = _cellArr[row, col];
				BaseMasterInterfaceControl bmi = curCell.bmi;
				// A disabled cell has been visited, so it is never offered as a target.
				if (bmi.interfaceEnabled) {
					bmiList.Add(bmi);
					Sprt.FadeShow(curCell.obj, enable, 1f, tmShow, false, true);
				}
			}
		}
		// Clickability changes only after the highlight fade has run for tmShow.
		yield return new WaitForSeconds(tmShow);
		foreach(BaseMasterInterfaceControl bmi in bmiList) {
			bmi.ChangeInteractive(enable, false, true);
		}
		Debug.Log("CheckPoints: enable=" + enable + " list.Count=" + bmiList.Count);
		// No legal move while unvisited cells remain is a dead end. Each enabled cell blinks for
		// about 1.2 s (six fades of 0.2 s), and the 1.3 s wait lets that finish before DoReset.
		if (enable && bmiList.Count == 0) {
			foreach(Cell cur in _cellArr) {
				if (cur.bmi.interfaceEnabled) {
					StartCoroutine(FlashPoints(cur.bmi.gameObject));
				}
			}
			yield return new WaitForSeconds(1.3f);
			DoReset();
		}
	}
	/// <summary>
	/// Blinks the object three times: off, on, off, on, off, on, with 0.2 s per step.
	/// </summary>
	IEnumerator FlashPoints(GameObject obj) {
		float tmFade = 0.2f;
		Sprt.FadeShow(obj, false, 1f, tmFade, false, true);
		yield return new WaitForSeconds(tmFade);
		Sprt.FadeShow(obj, true, 1f, tmFade, false, true);
		yield return new WaitForSeconds(tmFade);
		Sprt.FadeShow(obj, false, 1f, tmFade, false, true);
		yield return new WaitForSeconds(tmFade);
		Sprt.FadeShow(obj, true, 1f, tmFade, false, true);
		yield return new WaitForSeconds(tmFade);
		Sprt.FadeShow(obj, false, 1f, tmFade, false, true);
		yield return new WaitForSeconds(tmFade);
		Sprt.FadeShow(obj, true, 1f, tmFade, false, true);
	}
	/// <summary>
	/// Moves the horse to the clicked cell in two legs, first along its current row to the target
	/// column, then along that column to the target row. This traces the L of the knight move. Legs
	/// take tmMove each, with 0.3 s light fades around them.
	/// </summary>
	IEnumerator MoveChip(BaseMasterInterfaceControl bmiBtn, float tmMove = 0.5f) {
		_canMove = false;
		// Must run while curPos still holds the old cell, so that it hides the options offered
		// from there.
		StartCoroutine(CheckPoints(false));
		// Offsets from a cell's local position to where the horse sprite (H) and its light (L) are
		// drawn.
		float deltaXH = -36.2f;
		float deltaYH = 44.4f;
		float deltaXL = 1.64f;
		float deltaYL = 51f;
		Position newRC = GetRowCol(bmiBtn);
		if (newRC.row < 0 && newRC.col < 0 && Stat.isDebug && myDebug) {
			Debug.Log("ячейка не найдена");
		}
		Sprt.FadeShow(_horse.objL, true, 1f, 0.3f, false, true);
		yield return new WaitForSeconds(0.3f);
		if (Stat.isDebug && myDebug) {
			Debug.Log("ячейка row=" + newRC.row + " col=" + newRC.col + " name =" + _cellArr[_horse.curPos.row, newRC.col].bmi.iName);
		}
		// The corner of the L: the current row combined with the target column.
		Vector3 posR = _cellArr[_horse.curPos.row, newRC.col].bmi.gameObject.transform.localPosition;
		iTween.MoveTo(_horse.objH, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(posR.x + deltaXH, posR.y + deltaYH, _horseZ),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		iTween.MoveTo(_horse.objL, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(posR.x + deltaXL, posR.y + deltaYL, _horseZ - 10f),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		
		yield return new WaitForSeconds(tmMove);
		Vector3 pos = _cellArr[newRC.row, newRC.col].bmi.gameObject.transform.localPosition;
		iTween.MoveTo(_horse.objH, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(pos.x + deltaXH, pos.y + deltaYH, _horseZ),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		iTween.MoveTo(_horse.objL, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(pos.x + deltaXL, pos.y + deltaYL, _horseZ - 10f),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		yield return new WaitForSeconds(tmMove);
		// curPos is updated only after both legs finish, so CheckPoints calls made during the jump
		// use the old cell.
		_horse.curPos = newRC;
		Sprt.FadeShow(_horse.objL, false, 1f, 0.3f, false, true);
		yield return new WaitForSeconds(0.3f);
		// Marks the landing cell as visited; DoCheckSolve counts enabled cells, so this must
		// happen before CheckSolve.
		_cellArr[newRC.row, newRC.col].bmi.ChangeEnabled(false, false, false, true);

		CheckSolve();
		// On a solve no new options are shown; otherwise the next moves are offered from the new
		// cell.
		if (!solved) {
			StartCoroutine(CheckPoints(true));
			yield return new WaitForSeconds(0.3f);
		}

		SaveToConfig();
		_canMove = true;
	}
	/// <summary>
	/// Places the horse on a restored cell without animation. It hides and locks every enabled
	/// cell's highlight, waits one frame, sets both sprites directly and then shows the moves from
	/// there.
	/// </summary>
	IEnumerator MoveChipNow(int row, int col) {
		foreach(Cell cell in _cellArr) {
			BaseMasterInterfaceControl bmi = cell.bmi;
			if (bmi.interfaceEnabled) {
				bmi.ChangeInteractive(false, false, true);
				Sprt.FadeShow(cell.obj, false, 1f, 0f, false, true);
			}
		}
		yield return null;
		float deltaXH = -36.2f;
		float deltaYH = 44.4f;
		float deltaXL = 1.64f;
		float deltaYL = 51f;
		Vector3 pos = _cellArr[row, col].bmi.gameObject.transform.localPosition;
		_horse.objH.transform.localPosition = new Vector3(pos.x + deltaXH, pos.y + deltaYH, _horseZ);
		_horse.objL.transform.localPosition = new Vector3(pos.x + deltaXL, pos.y + deltaYL, _horseZ - 10f);
		StartCoroutine(CheckPoints());
	}
	/// <summary>
	/// Stops any tweens in flight and jumps the horse back to [0,4] with faster 0.3 s legs.
	/// </summary>
	IEnumerator MoveChipToStart() {
		iTween.Stop(_horse.objH);
		iTween.Stop(_horse.objL);
		StartCoroutine(MoveChip(_cellArr[0,4].bmi, 0.3f));
		// After 0.6 s, roughly the light fade plus the first leg, every cell except the one named
		// B4 is re-enabled. MoveChip then disables [0,4] about 1.2 s after its start, which is
		// later than this loop.
		yield return new WaitForSeconds(0.3f * 2);
		foreach(Cell cell in _cellArr) {
			BaseMasterInterfaceControl bmi = cell.bmi;
			Sprt.FadeShow(cell.obj, false, 1f, 0.3f, false, true);
			if (bmi.iName != "B4") {
				bmi.ChangeEnabled(true, false, false, true);
			}
		}
	}
	/// <summary>
	/// Linear search of the grid for the control. It returns (-1,-1) when the control is absent,
	/// and if a control appeared twice the last match would win.
	/// </summary>
	public Position GetRowCol(BaseMasterInterfaceControl bmi) {
		Position pos = new Position(-1, -1);
		for (int i=0; i<5; i++) {
			for (int j=0; j<5; j++) {
				if(_cellArr[i, j].bmi == bmi) {
					pos.row = i;
					pos.col = j;
				}
			}
		}
		return pos;
	}
	/// <summary>
	/// Handles chip clicks sent through Msg; the sender's name is resolved to a control through
	/// windowControl.
	/// </summary>
	private void ChipMouseDown(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null)
			return;
		BaseControl sender = (BaseControl)hash["Sender"];
		if (sender == null)
			return;
		string senderName = sender.iName;
		if (Stat.isDebug) {
			Debug.Log("ChipMouseDown от " + senderName);
		}
		BaseMasterInterfaceControl bmi = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(senderName);
		if (bmi != null) {
			// Clicking the horse itself starts the tour: the cell under it counts as visited, and
			// its knight moves light up.
			if (bmi.iName == "Horse") {
				_cellArr[_horse.curPos.row, _horse.curPos.col].bmi.ChangeEnabled(false, false, false, true);
				StartCoroutine(CheckPoints());
			}
			else {
				StartCoroutine(MoveChip(bmi, 0.5f));
			}
		}
	}
	protected override void DoSetFromConfig(Hashtable miniGameSaved) {
		if (miniGameSaved != null) {
			_saved = miniGameSaved;
			GetSavedPos();
		}
	}
	
	protected override void DoSaveToConfig(Hashtable miniGameSaved) {
		SetSavedPos();
		miniGameSaved = _saved;
	}
	/// <summary>
	/// Solved only when no cell is still enabled, meaning every one of the 25 cells has been
	/// visited.
	/// </summary>
	protected override bool DoCheckSolve() {
		bool result = true;
		foreach (Cell cell in _cellArr) {
			BaseMasterInterfaceControl curBmi = cell.bmi;
			if (curBmi.interfaceEnabled) {
				result = false;
			}
		}
		if (result) {
			if (Stat.isDebug) {
				Debug.Log("Решено!");
			}
		}
		else {
			if (Stat.isDebug) {
				Debug.Log("НЕ Решено!");
			}
		}
		return result;
	}
	//если загружаем сохраненную позицию ставим коня в то место где были последний раз
	bool GetSavedPos() {
		bool result = false;
		if (solved) {
			return false;
		}
		// Both keys must be present. The values are unboxed as int, so they must have been stored
		// as ints, as SetSavedPos does.
		if (_saved.Contains("CurPointRow") && _saved.Contains("CurPointCol")) {
			int savedRow = (int)_saved["CurPointRow"];
			int savedCol = (int)_saved["CurPointCol"];
			_horse.curPos = new Position(savedRow, savedCol);
			if (Stat.isDebug && myDebug) {
				Debug.Log("Получили из конф row=" + savedRow + " col=" + savedCol);
			}
			result = true;
			StartCoroutine(MoveChipNow(savedRow, savedCol));
		}
		return result;
	}
	//сохраняем данные
	void SetSavedPos() {
		// Each key is first created with -1 if missing, then AddEx writes the current row or
		// column into it.
		if (!_saved.Contains("CurPointRow")) {
			_saved.Add("CurPointRow", -1);
		}
		_saved.AddEx("CurPointRow", _horse.curPos.row);
		if (!_saved.Contains("CurPointCol")) {
			_saved.Add("CurPointCol", -1);
		}
		_saved.AddEx("CurPointCol", _horse.curPos.col);
	}
#endregion
#region Control Events
	/// <summary>
	/// Halts every running coroutine of this component, including pending moves, option fades and
	/// flashes, before the horse goes back to the start.
	/// </summary>
	protected override void DoReset() {
		StopAllCoroutines();
		StartCoroutine(MoveChipToStart());
	}
	/// <summary>
	/// Hides all highlights and disables every cell, which is the same state DoCheckSolve treats as
	/// solved, and then runs the base quick solve.
	/// </summary>
	protected override void DoQuickSolve() {
		foreach(Cell cell in _cellArr) {
			BaseMasterInterfaceControl bmi = cell.bmi;
			Sprt.FadeShow(cell.obj, false, 1f, 0.3f, false, true);
			bmi.ChangeEnabled(false, false, false, true);
		}
		base.DoQuickSolve();
	}
#endregion
#region Final move Target
	/// <summary>
	/// Final animation: locks every cell, hides the current options and moves the horse in the same
	/// two-leg path to the fixed cell [1,4] with 0.8 s legs, then saves. It sets _canMove to false
	/// and does not set it back.
	/// </summary>
	IEnumerator MoveChipToFinal() {
		float tmMove = 0.8f;
		foreach(Cell curCell in _cellArr) {
			BaseMasterInterfaceControl bmi = curCell.bmi;
			bmi.ChangeEnabled(false, false, false, true);
		}
		_canMove = false;
		StartCoroutine(CheckPoints(false));
		float deltaXH = -36.2f;
		float deltaYH = 44.4f;
		float deltaXL = 1.64f;
		float deltaYL = 51f;
		Position newRC = new Position(1, 4);
		if (newRC.row < 0 && newRC.col < 0 && Stat.isDebug && myDebug) {
			Debug.Log("ячейка не найдена");
		}
		Sprt.FadeShow(_horse.objL, true, 1f, 0.3f, false, true);
		yield return new WaitForSeconds(0.3f);
		if (Stat.isDebug && myDebug) {
			// Like MoveChip, the first leg goes to the current row at the target column, here
			// column 4.
			Debug.Log("ячейка row=" + newRC.row + " col=" + newRC.col + " name =" + _cellArr[_horse.curPos.row, newRC.col].bmi.iName);
		}
		Vector3 posR = _cellArr[_horse.curPos.row, newRC.col].bmi.gameObject.transform.localPosition;
		iTween.MoveTo(_horse.objH, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(posR.x + deltaXH, posR.y + deltaYH, _horseZ),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		iTween.MoveTo(_horse.objL, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(posR.x + deltaXL, posR.y + deltaYL, _horseZ - 10f),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		
		yield return new WaitForSeconds(tmMove);
		Vector3 pos = _cellArr[newRC.row, newRC.col].bmi.gameObject.transform.localPosition;
		iTween.MoveTo(_horse.objH, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(pos.x + deltaXH, pos.y + deltaYH, _horseZ),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		iTween.MoveTo(_horse.objL, iTween.Hash("isLocal", true, 
		                                       "position", new Vector3(pos.x + deltaXL, pos.y + deltaYL, _horseZ - 10f),
		                                       "easetype", iTween.EaseType.easeInQuad,
		                                       "time", tmMove));
		yield return new WaitForSeconds(tmMove);
		_horse.curPos = newRC;
		Sprt.FadeShow(_horse.objL, false, 1f, 0.3f, false, true);
		yield return new WaitForSeconds(0.3f);

		// Persists curPos, which is now [1,4], through the inherited save path.
		SaveToConfig();

	}

	protected override void DoFinalMove() {
		StartCoroutine(MoveChipToFinal());
	}
	
#endregion
}
