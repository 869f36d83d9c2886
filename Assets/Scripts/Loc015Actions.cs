/*
 * Runs a sliding-coin puzzle on a 5 by 5 grid whose cells run from -2 to 2 in row and col, with
 * (0,0) as the drop hole. Arrow presses arrive through the ChipMouseDown message and start a slide
 * coroutine, which updates the model, animates the chips, then calls CheckSolve. DoCheckSolve
 * drops gold chips that reach the hole, resets the level when silver does, and advances levels 1
 * to 3 through StartLevel. StartLevel rolls three scroll indicators, then runs MoveChips to swap
 * in the next layout. Chip cells, level layouts and the current level live in the _saved
 * hashtable, and canPress blocks input while animations run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;


/// <summary>
/// All chip state lives in _chipList, whose index order (Gold, Gold1, Silver, Block1 to Block6)
/// must match every saved coordinate list. Index i of a level list gives the start cell of
/// _chipList[i].
/// </summary>
public class Loc015Actions : MGActions {
	// блок переменных по работе со шкалой
	private Vector3[] _indPos = new Vector3[3] { new Vector3(372f, 185, 849), new Vector3(520, 185, 849), new Vector3(667, 185, 849) };
	public GameObject[] _ind = new GameObject[3];
	private readonly Vector2 _tileSize = new Vector2(1f, 2f);
	/// <summary>
	/// Vertical tile offsets for Sprt.Tile and RolldownTile. DoAwake uses entry 0 when TopBtn is
	/// not interactive, and entries 1 and 2 are bases to which multiples of _scrollStep are added
	/// per level. With a tile size of 2 rows, RolldownTile maps an offset p to v = (2 - p - 1) / 2,
	/// so one step of 44 moves v by 22 whole units.
	/// </summary>
	private float[] _scrollPos = new float[] { 1.15f, 0.5f, 1.8f };
	private float _scrollStep = 44f;
	public enum ChClass { gold, silver, block }
	const int _qcount = 2;
	private Material _mat;
	private static float _texel;
	private static float _offset;
	private GameObject[] _digits;
	public Texture2D shkalaTexture;
	public Material shkalaMaterial;
	GameObject _scrollSoundGO;
	private Hashtable _saved;

	// блок переменных по работе с фишками
	private Vector3 GetXY(int row, int col) {
		// Row drives x and col drives y, each cell 64 units wide, and z sits 20 in front of the
		// plane. For example, row -2 and col 1 give plane.x - 128 and plane.y + 64.
		Vector3 res;
		Vector3 v3 = _plane.gameObject.transform.localPosition;
		res = v3;
		float resX = v3.x + _csize * row;
		float resY = v3.y + _csize * col;
		res = new Vector3(resX, resY, v3.z - 20);
		return res;
	}
	/// <summary>
	/// Every chip in the order DoAwake adds them; IsChip, the slide coroutines, saving and loading
	/// all index it in that order.
	/// </summary>
	private List<Chip> _chipList = new List<Chip>();
	private BaseMasterInterfaceControl[] _Btn = new BaseMasterInterfaceControl[4];
	private BaseMasterInterfaceControl _plane;
	private float _csize = 64;
	/// <summary>
	/// Model of one control: row and col are its grid cell, and the GameObject follows them only
	/// when PutChip or PutChipNow is called.
	/// </summary>
	public class Chip {
		public int col;
		public int row;
		public ChClass chc;
		public BaseMasterInterfaceControl chip;
		public Chip(BaseMasterInterfaceControl ch, ChClass curClass) {
			chip = ch;
			chc = curClass;
		}
		public Chip(BaseMasterInterfaceControl ch, int curRow, int curCol) {
			chip = ch;
			row = curRow;
			col = curCol;
		}
		public void SetPos(int curRow, int curCol) {
			row = curRow;
			col = curCol;
		}
	}
	/// <summary>
	/// These comparers order chips so that the chip nearest the wall it slides toward moves first:
	/// Down uses ascending col, Up descending col, Left ascending row and Right descending row.
	/// Followers then see the leader's new cell in IsChip and stop against it.
	/// </summary>
	public class SortByColUpDown : IComparer<Chip> {
		public int Compare(Chip Up, Chip Down) {
			return Up.col.CompareTo(Down.col);
		}
	}
	public class SortByColDownUp : IComparer<Chip> {
		public int Compare(Chip Up, Chip Down) {
			return Down.col.CompareTo(Up.col);
		}
	}
	public class SortByColLeftRight : IComparer<Chip> {
		public int Compare(Chip Right, Chip Left) {
			return Right.row.CompareTo(Left.row);
		}
	}
	public class SortByColRightLeft : IComparer<Chip> {
		public int Compare(Chip Right, Chip Left) {
			return Left.row.CompareTo(Right.row);
		}
	}
	private int _level = 1;
	float _tmMove = 1;

	private class coord {
		public int row;
		public int col;
		public coord(int curRow, int curCol) {
			row = curRow;
			col = curCol;
		}
	}
	/// <summary>
	/// Start cells for levels 1 to 3, filled from ChipsInitPos1..3 by GetSavedPos. PutChipByList,
	/// SetStartLevelPos and MoveChips index them by chip number, so each needs one entry per chip.
	/// </summary>
	private List<coord> arrCoordL1 = new List<coord>();
	private List<coord> arrCoordL2 = new List<coord>();
	private List<coord> arrCoordL3 = new List<coord>();
	/// <summary>
	/// Temporary copies of the chips that MoveChips slides in for the next layout; Update and
	/// MoveChips destroy them.
	/// </summary>
	private List<GameObject> cloneList = new List<GameObject>();

	/// <summary>
	/// False while a slide, indicator roll or layout swap runs, so ChipMouseDown ignores presses.
	/// </summary>
	private bool canPress = true;

	/// <summary>
	/// Pairs with DoOnDisable, which removes the same two listeners by name.
	/// </summary>
	protected override void DoOnEnable() {
		// перемещения по полю
		Msg.AddListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
		// перемещения колесом
		Msg.AddListener(gameObject, "RotateHandle", new MsgDelegate1(RotateHandle));
	}
	protected override void DoOnDisable() {
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.RemoveListener(gameObject, "RotateHandle", RotateHandle);
	}
	bool myDebug = false;
	protected override void DoAwake() {
		timeBeforeLocationSolved = 3.5f;
		_plane = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("GreenPlane");
		// монетки с координатами
		BaseMasterInterfaceControl tmpBereg = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Gold");
		_chipList.Add(new Chip(tmpBereg, ChClass.gold));
		tmpBereg = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Gold1");
		_chipList.Add(new Chip(tmpBereg, ChClass.gold));
		tmpBereg = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Silver");
		_chipList.Add(new Chip(tmpBereg, ChClass.silver));
		// Blocks are named Block1 to Block6, so the loop runs 1 to 6, giving nine chips in total.
		for (int i = 1; i < 7; i++) {
			tmpBereg = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Block" + i);
			_chipList.Add(new Chip(tmpBereg, ChClass.block));
		}

		// стрелки для перемещения
		_Btn[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("TopBtn");
		_Btn[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("DownBtn");
		_Btn[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("LeftBtn");
		_Btn[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("RightBtn");

		// блок по работе со шкалой
		shkalaTexture = GetShkalaTexture(BaseControl.FindChildGO(gameObject, "scroll3", true));
		_mat = Resources.Load("Materials/Shkala1") as Material;
		_mat.mainTexture = shkalaTexture;
		for (int i = 0; i < 3; i++) {
			_ind[i] = Sprt.Create(Vector3.zero, new Vector2(90, 70));
			_ind[i].transform.parent = gameObject.transform;
			_ind[i].transform.localPosition = _indPos[i];
			Sprt.Mat(_ind[i], _mat);
			// Without an interactive TopBtn the indicators start at _scrollPos[0]; otherwise
			// GetSavedPos sets them for the saved level.
			if (!_Btn[0].interfaceInteractive)
				Sprt.Tile(_ind[i], _tileSize, new Vector2(0f, _scrollPos[0]), false);
		}

		// A dedicated sound holder, so the looping drum sound can be stopped by StopSound in
		// StartLevel and Update.
		_scrollSoundGO = new GameObject();
		_scrollSoundGO.transform.parent = windowControl.transform;
	}

	/// <summary>
	/// Tweens the object to its model cell in local space over the given seconds. The model must
	/// already hold the new cell, as the slide coroutines and MoveChips arrange.
	/// </summary>
	private void PutChip(Chip curChip, float time = 0) {
		Vector3 v3New = GetXY(curChip.row, curChip.col);
		iTween.MoveTo(curChip.chip.gameObject, iTween.Hash("name", curChip.chip.gameObject.name, "isLocal", true, "position", v3New,
			"easetype", iTween.EaseType.linear, "time", time));
		if (Stat.isDebug && myDebug)
			Debug.Log(curChip.chip.gameObject.name + ": " + v3New);
	}
	/// <summary>
	/// Snaps the object to its model cell without a tween; used when restoring saved, reset or
	/// swapped layouts.
	/// </summary>
	private void PutChipNow(Chip curChip) {
		Vector3 v3New = GetXY(curChip.row, curChip.col);
		curChip.chip.gameObject.transform.localPosition = v3New;
	}

	private void ChipMouseDown(object paramHash) {
		if (!canPress) return;
		Hashtable hash = paramHash as Hashtable;
		if (hash == null)
			return;
		var ctrl = (BaseControl)hash["Sender"];
		if (ctrl == null) {
			return;
		}
		if (Stat.isDebug && myDebug)
			Debug.Log("Sender =" + hash.ToStringRecursive());

		switch (ctrl.iName) {
			case "DownBtn":
				StartCoroutine(ChipMoveDown());
				break;
			case "TopBtn":
				StartCoroutine(ChipMoveUp());
				break;
			case "LeftBtn":
				StartCoroutine(ChipMoveLeft());
				break;
			case "RightBtn":
				StartCoroutine(ChipMoveRight());
				break;
		}
		// StartCoroutine runs a slide coroutine up to its first yield before returning, so the
		// model cells are already updated when SaveToConfig runs here.
		SaveToConfig();
	}
	bool rotateDrum = false;

	void Update() {
		// If the window leaves both Show and StartShowing while a level change runs, StartLevel
		// and MoveChips are stopped by the same names they were started with. The clones are
		// destroyed, and every chip is shown, enabled and snapped to whatever cell its model
		// holds.
		if (windowControl.iState != WindowState.Show && rotateDrum && windowControl.iState != WindowState.StartShowing) {
			// на случай если закрываем минигру в середине корутин. Останавливаем корутины, чистим клоны
			if (Stat.isDebug)
				Debug.Log("Останавливаем корутины");
			StopCoroutine("StartLevel");
			StopCoroutine("MoveChips");
			SoundMgr.StopSound(_scrollSoundGO);
			foreach (GameObject cloneGo in cloneList) {
				Destroy(cloneGo);
			}
			cloneList.Clear();
			rotateDrum = false;
			for (int i = 0; i < _chipList.Count; i++) {
				Sprt.FadeShow(_chipList[i].chip.gameObject, true, 1, 0);
				_chipList[i].chip.ChangeEnabled(true, false, false, true);
				PutChipNow(_chipList[i]);
			}
		}
	}

	/// <summary>
	/// Only enabled chips occupy a cell, so a gold chip disabled by DoCheckSolve no longer blocks
	/// the hole. The moving chip is never found here, because the tested cell always differs from
	/// its own.
	/// </summary>
	private bool IsChip(int row, int col) {
		bool res = false;
		foreach (Chip ch in _chipList) {
			if (ch.col == col && ch.row == row && ch.chip.interfaceEnabled)
				return true;
		}
		return res;
	}
	// возращаем индекс - номер в _chipList
	private int GetItemChipList(Chip ich) {
		// Matches by reference; tmpList in the slide coroutines holds these same Chip objects, so
		// a match is always found for them. Returns -1 when the chip is absent.
		int res = -1;
		for (int i = 0; i < _chipList.Count; i++) {
			if (_chipList[i] == ich)
				return i;
		}
		return res;
	}
	IEnumerator ChipMoveDown() {
		bool isEmpty = true;
		// A sorted copy lets chips be visited lowest col first while _chipList keeps its saved
		// order.
		List<Chip> tmpList = new List<Chip>();
		foreach (Chip copy in _chipList) {
			tmpList.Add(copy);
		}
		SortByColUpDown up = new SortByColUpDown();
		tmpList.Sort(up);
		foreach (Chip ch in tmpList) {
			int _item = GetItemChipList(ch);
			// Blocks never move, and chips outside -2..2 are skipped.
			if (ch.chc != ChClass.block)
				if (ch.col >= -2 && ch.col <= 2 && ch.row >= -2 && ch.row <= 2) {
					// Up to five single-cell steps, enough to cross the board. An occupied cell
					// ends the slide, and entering (0,0) stops the chip at the hole. A step past
					// -2 is refused, but the loop keeps trying until its five steps end. Example:
					// a chip at row 0, col 2 reaches the hole after two steps and stops.
					for (int i = 0; i < 5; i++) {
						int row = ch.row;
						int col = ch.col - 1;
						if (Stat.isDebug && myDebug)
							Debug.Log("Обрабатыв	аем из _chipList после SORT: " + row + "; " + col + " IsChip = " + IsChip(row, col) + ", name=" + ch.chip.gameObject.name);
						if (!IsChip(row, col)) {
							if ((ch.chc != ChClass.block) && col >= -2) {
								ch.col = col;
								_chipList[_item].col = col;
								// isEmpty turns false on the first step of any chip. If nothing
								// moved, no chip is re-tweened, but the sound still plays and
								// CheckSolve still runs.
								isEmpty = false;
								if (row == 0 && col == 0)
									break;
							}
						} else {
							// есть такабя фишка, дальше не двигаемся
							break;
						}
					}
				}
		}

		// Input stays blocked for the tween time plus 0.1 seconds, so a new press cannot start
		// while chips are still moving.
		canPress = false;
		foreach (Chip ch in _chipList) {
			if ((ch.chc != ChClass.block) && !isEmpty)
				PutChip(ch, _tmMove);
		}
		SoundMgr.PlaySound(null, windowControl.iName + "/MoveCoin", false, false, 999f, false);
		yield return new WaitForSeconds(_tmMove + 0.1f);
		canPress = true;
		tmpList.Clear();
		CheckSolve();
	}
	IEnumerator ChipMoveUp() {
		bool isEmpty = true;
		List<Chip> tmpList = new List<Chip>();
		foreach (Chip copy in _chipList) {
			tmpList.Add(copy);
		}
		// Highest col first, so the top chip settles before the chips below it slide up against
		// it.
		SortByColDownUp up = new SortByColDownUp();
		tmpList.Sort(up);
		foreach (Chip ch in tmpList) {
			int _item = GetItemChipList(ch);
			if (ch.chc != ChClass.block)
				if (ch.col >= -2 && ch.col <= 2 && ch.row >= -2 && ch.row <= 2) {
					for (int i = 0; i < 5; i++) {
						int row = ch.row;
						int col = ch.col + 1;
						if (Stat.isDebug && myDebug)
							Debug.Log("Обрабатываем из _chipList после SORT: " + row + "; " + col + " IsChip = " + IsChip(row, col) + ", name=" + ch.chip.gameObject.name);
						if (!IsChip(row, col)) {
							// The upper edge is col 2; a chip at (0,-2) on an empty column stops
							// at the hole after two steps.
							if ((ch.chc != ChClass.block) && col <= 2) {
								ch.col = col;
								_chipList[_item].col = col;
								isEmpty = false;
								if (row == 0 && col == 0)
									break;
							}
						} else {
							// есть такабя фишка, дальше не двигаемся
							break;
						}
					}
				}
		}
		canPress = false;
		foreach (Chip ch in _chipList) {
			if ((ch.chc != ChClass.block) && !isEmpty)
				PutChip(ch, _tmMove);
		}
		SoundMgr.PlaySound(null, windowControl.iName + "/MoveCoin", false, false, 999f, false);
		yield return new WaitForSeconds(_tmMove + 0.1f);
		canPress = true;
		tmpList.Clear();
		CheckSolve();
	}
	IEnumerator ChipMoveLeft() {
		bool isEmpty = true;
		List<Chip> tmpList = new List<Chip>();
		foreach (Chip copy in _chipList) {
			tmpList.Add(copy);
		}
		// Lowest row first; row is the horizontal axis in GetXY, so Left decreases row.
		SortByColLeftRight up = new SortByColLeftRight();
		tmpList.Sort(up);
		foreach (Chip ch in tmpList) {
			int _item = GetItemChipList(ch);
			if (ch.chc != ChClass.block)
				if (ch.col >= -2 && ch.col <= 2 && ch.row >= -2 && ch.row <= 2) {
					for (int i = 0; i < 5; i++) {
						int col = ch.col;
						int row = ch.row - 1;
						if (Stat.isDebug && myDebug)
							Debug.Log("Обрабатываем из _chipList после SORT: " + row + "; " + col + " IsChip = " + IsChip(row, col) + ", name=" + ch.chip.gameObject.name);
						if (!IsChip(row, col)) {
							if ((ch.chc != ChClass.block) && row >= -2) {
								ch.row = row;
								_chipList[_item].row = row;
								isEmpty = false;
								if (row == 0 && col == 0)
									break;
							}
						} else {
							// есть такабя фишка, дальше не двигаемся
							break;
						}
					}
				}
		}
		canPress = false;
		foreach (Chip ch in _chipList) {
			if ((ch.chc != ChClass.block) && !isEmpty)
				PutChip(ch, _tmMove);
		}
		SoundMgr.PlaySound(null, windowControl.iName + "/MoveCoin", false, false, 999f, false);
		yield return new WaitForSeconds(_tmMove + 0.1f);
		canPress = true;
		tmpList.Clear();
		CheckSolve();
	}
	IEnumerator ChipMoveRight() {
		bool isEmpty = true;
		List<Chip> tmpList = new List<Chip>();
		foreach (Chip copy in _chipList) {
			tmpList.Add(copy);
		}
		SortByColRightLeft up = new SortByColRightLeft();
		tmpList.Sort(up);
		foreach (Chip ch in tmpList) {
			int _item = GetItemChipList(ch);
			if (ch.chc != ChClass.block)
				if (ch.col >= -2 && ch.col <= 2 && ch.row >= -2 && ch.row <= 2) {
					for (int i = 0; i < 5; i++) {
						int row = ch.row + 1;
						int col = ch.col;
						if (Stat.isDebug && myDebug)
							Debug.Log("Обрабатываем из _chipList после SORT: " + row + "; " + col + " IsChip = " + IsChip(row, col) + ", name=" + ch.chip.gameObject.name);
						if (!IsChip(row, col)) {
							// The right edge is row 2; the same five-step limit and hole stop
							// apply as in the other directions.
							if ((ch.chc != ChClass.block) && row <= 2) {
								ch.row = row;
								_chipList[_item].row = row;
								isEmpty = false;
								if (row == 0 && col == 0)
									break;
							}
						} else {
							// есть такабя фишка, дальше не двигаемся
							break;
						}
					}
				}
		}
		canPress = false;
		foreach (Chip ch in _chipList) {
			if ((ch.chc != ChClass.block) && !isEmpty)
				PutChip(ch, _tmMove);
		}
		SoundMgr.PlaySound(null, windowControl.iName + "/MoveCoin", false, false, 999f, false);
		yield return new WaitForSeconds(_tmMove + 0.1f);
		canPress = true;
		tmpList.Clear();
		// CheckSolve runs only after the tween wait, so drops and resets in DoCheckSolve act on
		// chips already at rest.
		CheckSolve();
	}
	// делаем перестановку по какой-то структуре координат
	private void PutChipByList(List<coord> listCoord) {
		// Places chip i at listCoord[i] at once and re-enables it, which brings back gold chips
		// dropped earlier; listCoord needs at least one entry per chip.
		for (int i = 0; i < _chipList.Count; i++) {
			_chipList[i].row = listCoord[i].row;
			_chipList[i].col = listCoord[i].col;
			PutChipNow(_chipList[i]);
			_chipList[i].chip.ChangeEnabled(true, false, false, true);
		}
	}
	IEnumerator StartLevel() {
		// _level is copied once, so this run keeps the level it started with even if _level
		// changes during the waits.
		int clevel = _level;
		// The destination layout and level are written to _saved before anything animates, so a
		// save during the roll already holds the new level's start cells.
		SetStartLevelPos(clevel);
		canPress = false;
		// rotateDrum tells Update that a level change is in progress and must be undone if the
		// window closes.
		rotateDrum = true;
		if (!_saved.Contains("CurLevel"))
			_saved.Add("CurLevel", 0);
		_saved.AddEx("CurLevel", _level);
		float tmScroll = 3;
		// Level 0 rolls each indicator to 0.5 + 176 = 176.5, over 1, 2 and 3 seconds. Level 1
		// rolls all three to 1.8 + 44 = 45.8. Level 2 rolls only indicator 0, to 0.5 + 88 = 88.5.
		// Level 3 rolls only indicator 1, to 0.5 + 132 = 132.5.
		switch (clevel) {
			case 0:
				SoundMgr.PlaySound(_scrollSoundGO, windowControl.iName + "/ScrollDrum", true, false, 999f, false);
				StartCoroutine(RolldownTile(_ind[0], _tileSize, new Vector2(0f, _scrollPos[1] + _scrollStep * 4), 1f, false));
				StartCoroutine(RolldownTile(_ind[1], _tileSize, new Vector2(0f, _scrollPos[1] + _scrollStep * 4), 2, false));
				StartCoroutine(RolldownTile(_ind[2], _tileSize, new Vector2(0f, _scrollPos[1] + _scrollStep * 4), 3, false));
				break;
			case 1:
				SoundMgr.PlaySound(_scrollSoundGO, windowControl.iName + "/ScrollDrum", true, false, 999f, false);
				for (int i = 0; i < 3; i++) {
					StartCoroutine(RolldownTile(_ind[i], _tileSize, new Vector2(0f, _scrollPos[2] + _scrollStep), tmScroll, false));
				}
				break;
			case 2:
				SoundMgr.PlaySound(_scrollSoundGO, windowControl.iName + "/ScrollDrum", true, false, 999f, false);
				StartCoroutine(RolldownTile(_ind[0], _tileSize, new Vector2(0f, _scrollPos[1] + _scrollStep * clevel), tmScroll, false));
				break;
			case 3:
				SoundMgr.PlaySound(_scrollSoundGO, windowControl.iName + "/ScrollDrum", true, false, 999f, false);
				StartCoroutine(RolldownTile(_ind[1], _tileSize, new Vector2(0f, _scrollPos[1] + _scrollStep * clevel), tmScroll, false));
				break;
		}
		// The wait of 3.3 seconds covers the longest roll of 3 seconds in every case.
		yield return new WaitForSeconds(tmScroll + 0.3f);
		SoundMgr.StopSound(_scrollSoundGO);
		canPress = true;
		// Level 0 has no layout, so chips move only for levels 1 to 3. MoveChips is started by
		// name so that Update can stop it.
		if (clevel > 0) {
			_level = clevel;
			StartCoroutine("MoveChips");
		}
	}

	public void SetStartLevelPos(int clevel) {
		// Writes the chosen level's start cells into ChipsCurrPos as "row, col, -100" strings and
		// records the level. A fresh list is created when the saved one is missing or has the
		// wrong length. Levels below 1 leave _saved unchanged.
		if (clevel < 1) {
			return;
		}

		List<coord> listCoord = new List<coord>();
		switch (clevel) {
			case 1:
				listCoord = arrCoordL1;
				break;
			case 2:
				listCoord = arrCoordL2;
				break;
			case 3:
				listCoord = arrCoordL3;
				break;
		}

		ArrayList savedArrayPos = _saved["ChipsCurrPos"] as ArrayList;
		if (savedArrayPos == null || savedArrayPos.Count != _chipList.Count) {
			savedArrayPos = new ArrayList(new string[_chipList.Count]);
			// и добавляем savedArrayPos в _hash по ключу "ChipsCurrPos"
			_saved.AddEx("ChipsCurrPos", savedArrayPos);
		}
		for (int i = 0; i < savedArrayPos.Count; i++) {
			// кладём в ячейку коллекции монетки строку "row, col"
			savedArrayPos[i] = listCoord[i].row.ToFloatString() + ", " + listCoord[i].col.ToFloatString() + ", -100";
		}
		if (!_saved.Contains("CurLevel"))
			_saved.Add("CurLevel", 0);
		_saved.AddEx("CurLevel", clevel);

	}
	IEnumerator MoveChips() {
		// Copied once like StartLevel does; canPress is cleared before the first yield, so no
		// press slips in after StartLevel released it.
		int clevel = _level;
		canPress = false;
		if (Stat.isDebug)
			Debug.Log("пошли MoveChips с level=" + clevel);
		foreach (GameObject goClone in cloneList) {
			Destroy(goClone);
		}
		cloneList.Clear();
		List<coord> listCoord = new List<coord>();
		switch (clevel) {
			case 1:
				listCoord = arrCoordL1;
				break;
			case 2:
				listCoord = arrCoordL2;
				break;
			case 3:
				listCoord = arrCoordL3;
				break;
		}
		float mvTime = 3;
		// Each clone starts five cells above its target. For a target of (1,-2), the clone starts
		// at col 3, plane.y + 192, and ends at plane.y - 128, travelling 320 units.
		for (int i = 0; i < _chipList.Count; i++) {
			GameObject go = BaseControl.FindChildGO(gameObject, _chipList[i].chip.gameObject.name, true);
			GameObject clone = Sprt.SafeCopy(go, true);
			int col = listCoord[i].col + 5;
			Vector3 pos = GetXY(listCoord[i].row, listCoord[i].col + 5);
			clone.transform.localPosition = pos;
			Sprt.FadeShow(clone, true, 1, 0);
			if (Stat.isDebug && myDebug)
				Debug.Log("Расставаляем клоны, pos=" + pos + " row=" + listCoord[i].row + " col = " + col + " от " + _chipList[i].chip.gameObject.name);
			cloneList.Add(clone);
		}
		// Chips on the board slide five cells down while the clones slide from above into the new
		// cells, so the board appears to scroll for 3 seconds. Each chip's model is set to its
		// target cell before the first yield.
		for (int i = 0; i < _chipList.Count; i++) {
			int row = _chipList[i].row;
			int col = _chipList[i].col;
			if (col >= -2 && col <= 2 && row >= -2 && row <= 2) {
				_chipList[i].SetPos(_chipList[i].row, _chipList[i].col - 5);
				PutChip(_chipList[i], mvTime);
			}
			Vector3 pos = GetXY(listCoord[i].row, listCoord[i].col);
			col = listCoord[i].col;
			iTween.MoveTo(cloneList[i], iTween.Hash("name", cloneList[i].name, "isLocal", true, "position", pos,
				"easetype", iTween.EaseType.easeInSine, "time", mvTime));
			_chipList[i].SetPos(listCoord[i].row, listCoord[i].col);

		}
		// The model already holds the new layout here, so the save records it.
		SaveToConfig();
		SoundMgr.PlaySound(null, windowControl.iName + "/ChangeScreen", false, false, 999f, false);
		yield return new WaitForSeconds(mvTime + 0.3f);
		// After the wait the real chips take over the clones' cells, shown and enabled again, and
		// the clones are destroyed.
		for (int i = 0; i < _chipList.Count; i++) {
			Sprt.FadeShow(_chipList[i].chip.gameObject, true, 1, 0);
			_chipList[i].chip.ChangeEnabled(true, false, false, true);
			PutChipNow(_chipList[i]);
		}
		if (Stat.isDebug)
			Debug.Log("rotateDrum = false + SaveToConfig");
		rotateDrum = false;
		foreach (GameObject goClone in cloneList) {
			Destroy(goClone);
		}
		cloneList.Clear();
		canPress = true;
	}

	/// <summary>
	/// Получаем текстуру, соответствующую шкале. c Обновлением на 2 пикселя сверху и снизу, чтобы потом выбирать часть из этой текстуры
	/// вместо использования самой текстуры
	/// </summary>
	private static Texture2D GetShkalaTexture(GameObject goZshkala) {
		// Finds the UV bounding box of the mesh, then copies that pixel region from the material's
		// texture, trimming 2 rows at the bottom and 2 at the top. For a 512 by 512 texture with v
		// from 0.25 to 0.75, y starts at 128 + 2 = 130 and the height is 256 - 4 = 252.
		MeshFilter mf = goZshkala.GetComponent<MeshFilter>();
		Mesh m = mf.sharedMesh;
		Vector2[] uvs = m.uv;
		Vector2 uvmin = uvs[0];
		Vector2 uvmax = uvs[0];
		for (int i = 1; i < uvs.Length; i++) {
			if (uvs[i].x < uvmin.x) {
				uvmin.x = uvs[i].x;
			}
			if (uvs[i].y < uvmin.y) {
				uvmin.y = uvs[i].y;
			}
			if (uvs[i].x > uvmax.x) {
				uvmax.x = uvs[i].x;
			}
			if (uvs[i].y > uvmax.y) {
				uvmax.y = uvs[i].y;
			}
		}
		Texture2D readableTexture = goZshkala.renderer.sharedMaterial.mainTexture as Texture2D;
		// Returns null when the main texture is not a Texture2D, and DoAwake then assigns that
		// null to the material.
		if (readableTexture == null) return null;
		int base_width = readableTexture.width;
		int base_height = readableTexture.height;
		int x_pixels = (int)(uvmin.x * base_width);
		int y_pixels = (int)(uvmin.y * base_height) + 2;
		int width = (int)((uvmax.x - uvmin.x) * base_width);
		int height = (int)((uvmax.y - uvmin.y) * base_height) - 4;
		Texture2D shadowTexture = new Texture2D(width, height, TextureFormat.ARGB32, false); // ARGB32
		shadowTexture.name = "ShkalaTexture";
		// GetPixels needs the source texture to be readable.
		var data = readableTexture.GetPixels(x_pixels, y_pixels, width, height);
		shadowTexture.SetPixels(data);
		shadowTexture.Apply();
		return shadowTexture;
	}

	static IEnumerator RolldownTile(GameObject go, Vector2 atlasSize, Vector2 atlasPos, float time, bool cropping = true) {
		// Builds the four target UVs for the tile at atlasPos in a grid of atlasSize cells, then
		// scrolls the mesh's current UVs toward them at about 30 steps a second.
		Material mat = go.renderer.sharedMaterial;
		Vector2 texel = new Vector2(1f / mat.mainTexture.width, 1f / mat.mainTexture.height);
		// MeshFilter.mesh gives this object its own mesh instance, so changing its UVs leaves the
		// other indicators unchanged.
		Mesh m = go.GetComponent<MeshFilter>().mesh;
		Vector2[] uvs = m.uv;
		Vector3[] vertices = m.vertices;
		Vector2[] newuvs = new Vector2[vertices.Length];
		int index = 0;
		Vector2 sq = new Vector2(1 / atlasSize.x, 1 / atlasSize.y);
		// v counts rows from the top. With atlasSize (1,2) and atlasPos (0,45.8), v = (2 - 45.8 -
		// 1) / 2 = -22.4, and the tile spans v -22.4 to -21.9.
		Vector2 coord = new Vector2(atlasPos.x / atlasSize.x, (atlasSize.y - atlasPos.y - 1) / atlasSize.y);
		// Index runs bottom-left, bottom-right, top-left, top-right in UV space. When cropping,
		// each edge is pulled in by one texel on the low side and two on the high side.
		for (int y = 0; y < 2; y++) {
			for (int x = 0; x < 2; x++) {
				float u = coord.x + sq.x * x;
				float v = coord.y + sq.y * y;
				if (cropping) { // обрезаем
					switch (index) {
						case 0:
							u += texel.x;
							v += texel.y;
							break;
						case 1:
							u -= texel.x * 2;
							v += texel.y;
							break;
						case 2:
							u += texel.x;
							v -= texel.y * 2;
							break;
						case 3:
							u -= texel.x * 2;
							v -= texel.y * 2;
							break;
					}
				}
				newuvs[index] = new Vector2(u, v);
				index++;
			}
		}
		float newV = newuvs[0].y;
		// The distance is split into 30 * time steps, so at 30 steps a second the scroll lasts
		// about time seconds. When the current v is already at or below the target, the loop exits
		// after one step.
		float stepV = (uvs[0].y - newV) / (30 * time);
		while (true) {
			for (int i = 0; i < 4; i++) {
				uvs[i].y -= stepV;
			}
			m.uv = uvs;
			if (uvs[0].y <= newV)
				break;
			yield return new WaitForSeconds(1 / 30f);
		};
		// The exact target UVs are applied last, removing any overshoot from the final step.
		m.uv = newuvs;
	}

	/// <summary>
	/// Вращаем барабан
	/// </summary>
	private void RotateHandle(object paramHash) {
		// A parsed value of 0 is ignored; any other value restarts from level 1, rolling the
		// indicators and loading the level 1 layout.
		Hashtable hash = paramHash as Hashtable;
		int res = BaseActionsParser.ParseIntFromHash(hash);
		if (res == 0)
			return;
		_level = 1;
		StartCoroutine("StartLevel");
	}

	private void SetScrollState(int num, float digitState) {
		Sprt.Tile(_ind[num], _tileSize, new Vector2(0f, digitState), false);
	}

	protected override void DoSetFromConfig(Hashtable miniGameSaved) {
		// _saved keeps a reference to the given table, so later SetSavedPos and SetStartLevelPos
		// calls write into it. A null table leaves _saved and the layouts untouched.
		if (miniGameSaved != null) {
			_saved = miniGameSaved;
			GetSavedPos();
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved) {
		// Writes the current chip cells and level into _saved.
		SetSavedPos();
		miniGameSaved = _saved;
	}

	protected override bool DoCheckSolve() {
		// An enabled gold chip at (0,0) is dropped: it is disabled, so it no longer occupies the
		// hole. Silver at (0,0) resets the level layout and ends the scan.
		bool res = false;
		int countNotShadow = 0;
		foreach (Chip ch in _chipList) {
			if (ch.col == 0 && ch.row == 0 && ch.chip.interfaceEnabled) {
				if (ch.chc == ChClass.silver) {
					// решение не получилось
					res = false;
					SoundMgr.PlaySound(null, windowControl.iName + "/DropSilverCoin", false, false, 999f, false);
					DoReset();
					break;
				} else {
					if (ch.chc == ChClass.gold && ch.chip.interfaceEnabled) {
						SoundMgr.PlaySound(null, windowControl.iName + "/DropCoin", false, false, 999f, false);
						ch.chip.ChangeEnabled(false, false, false, true);
						res = true;
					}
				}
			} else {
				// Any enabled gold chip still on the board keeps the result false. Example: on
				// level 1 the first gold drops while the second sits at (1,2), giving a count of 1
				// and false. When the second drops, the first is disabled and not counted, so the
				// level advances.
				if (ch.chc == ChClass.gold && ch.chip.interfaceEnabled && ch.col >= -2 && ch.col <= 2 && ch.row >= -2 && ch.row <= 2) {
					countNotShadow++;
				}
			}
		}
		if (countNotShadow > 0) {
			res = false;
		}

		// res is cleared before the level 2 check, so one call advances at most one level, and
		// only a drop on level 3 returns true.
		if (res && _level == 1) {
			if (Stat.isDebug)
				Debug.Log("Грузим второй уровень check = " + res);
			res = false;

			_level = 2;
			StartCoroutine("StartLevel");
		}
		if (res && _level == 2) {
			if (Stat.isDebug)
				Debug.Log("Грузим второй уровень check = " + res);
			res = false;

			_level = 3;
			StartCoroutine("StartLevel");
		}

		if (res) {
			if (Stat.isDebug && myDebug)
				Debug.Log("Решено!");
		} else {
			if (Stat.isDebug && myDebug)
				Debug.Log("НЕ Решено!");
		}
		return res;
	}

	private bool GetSavedPos() {
		// Each saved list holds "x, y, z" strings, where x is row, y is col and z is ignored. A
		// list whose length differs from the chip count stops the whole load with false, skipping
		// the level and indicator restore and leaving canPress unchanged.
		bool res = false;
		ArrayList sa = _saved["ChipsInitPos1"] as ArrayList;
		if (sa != null) {
			if (sa.Count != _chipList.Count) {
				if (Stat.isDebug && myDebug)
					Debug.Log("Кол-во объектов не соответсвует загружемым из конфига координатам");
				return false;
			}
			for (int i = 0; i < sa.Count; i++) {
				var v3 = BaseActionsParser.ParseVector3(sa[i] as string);
				// Entries are appended to the level list, not replaced.
				arrCoordL1.Add(new coord((int)v3.x, (int)v3.y));
			}
		}

		sa = _saved["ChipsInitPos2"] as ArrayList;
		if (sa != null) {
			if (sa.Count != _chipList.Count) {
				if (Stat.isDebug && myDebug)
					Debug.Log("Кол-во объектов не соответсвует загружемым из конфига координатам");
				return false;
			}
			for (int i = 0; i < sa.Count; i++) {
				var v3 = BaseActionsParser.ParseVector3(sa[i] as string);
				arrCoordL2.Add(new coord((int)v3.x, (int)v3.y));
			}
		}

		sa = _saved["ChipsInitPos3"] as ArrayList;
		if (sa != null) {
			if (sa.Count != _chipList.Count) {
				if (Stat.isDebug && myDebug)
					Debug.Log("Кол-во объектов не соответсвует загружемым из конфига координатам");
				return false;
			}
			for (int i = 0; i < sa.Count; i++) {
				var v3 = BaseActionsParser.ParseVector3(sa[i] as string);
				arrCoordL3.Add(new coord((int)v3.x, (int)v3.y));
			}
		}

		// значения по положению монеток 
		sa = _saved["ChipsCurrPos"] as ArrayList;
		if (sa != null) {
			if (sa.Count != _chipList.Count) {
				if (Stat.isDebug && myDebug)
					Debug.Log("Кол-во объектов не соответсвует загружемым из конфига координатам");
				return false;
			}
			for (int i = 0; i < sa.Count; i++) {
				var v3 = BaseActionsParser.ParseVector3(sa[i] as string);
				_chipList[i].SetPos((int)v3.x, (int)v3.y);
				if (Stat.isDebug && myDebug)
					Debug.Log("Грузим из конфига=" + (int)v3.x + ", " + (int)v3.y);
				PutChipNow(_chipList[i]);
			}
			// True only when the current positions were restored.
			res = true;
		}

		// значения по скроллу
		if (_saved.Contains("CurLevel")) {
			// The cast needs CurLevel stored as a boxed int.
			int saveLevel = (int)_saved["CurLevel"];
			if (Stat.isDebug && myDebug)
				Debug.Log("Получили Level из конф=" + saveLevel);
			_level = saveLevel;
		}
		// расставляем барабаны по номерам уровней
		// чтобы после перезагрузки уровень остался
		if (_Btn[0].interfaceInteractive) {
			switch (_level) {
				case 1:
					SetScrollState(0, _scrollPos[2] + _scrollStep * _level);
					SetScrollState(1, _scrollPos[2] + _scrollStep * _level);
					SetScrollState(2, _scrollPos[2] + _scrollStep * _level);
					break;
				case 2:
					SetScrollState(0, _scrollPos[1] + _scrollStep * _level);
					SetScrollState(1, _scrollPos[2] + _scrollStep * _level);
					SetScrollState(2, _scrollPos[2] + _scrollStep * _level);
					break;
				case 3:
					SetScrollState(0, _scrollPos[1] + _scrollStep * _level);
					SetScrollState(1, _scrollPos[1] + _scrollStep * _level);
					SetScrollState(2, _scrollPos[2] + _scrollStep * _level);
					break;
			}
		}
		canPress = true;
		return res;
	}

	private void SetSavedPos() {
		// Same "row, col, -100" format as SetStartLevelPos, but with the chips' current cells.
		ArrayList savedArrayPos = _saved["ChipsCurrPos"] as ArrayList;
		if (savedArrayPos == null || savedArrayPos.Count != _chipList.Count) {
			savedArrayPos = new ArrayList(new string[_chipList.Count]);
			// и добавляем savedArrayPos в _hash по ключу "ChipsCurrPos"
			_saved.AddEx("ChipsCurrPos", savedArrayPos);
		}
		for (int i = 0; i < savedArrayPos.Count; i++) {
			// кладём в ячейку коллекции монетки строку "row, col"
			savedArrayPos[i] = _chipList[i].row.ToFloatString() + ", " + _chipList[i].col.ToFloatString() + ", -100";
		}
		if (!_saved.Contains("CurLevel"))
			_saved.Add("CurLevel", 0);
		_saved.AddEx("CurLevel", _level);
	}

	protected override void DoReset() {
		// Snaps every chip back to the current level's start cells and re-enables them; level 0
		// leaves the chips where they are.
		switch (_level) {
			case 1:
				PutChipByList(arrCoordL1);
				break;
			case 2:
				PutChipByList(arrCoordL2);
				break;
			case 3:
				PutChipByList(arrCoordL3);
				break;
		}
	}

	protected override void DoFinalMove() {
		// Level 0 makes StartLevel roll all indicators to the final offset without moving chips,
		// and SetStartLevelPos skips the layout write.
		if (Stat.isDebug && myDebug)
			Debug.Log("В DoFinalMove стартуем StartLevel(0)");
		_level = 0;
		StartCoroutine("StartLevel");
	}
}
