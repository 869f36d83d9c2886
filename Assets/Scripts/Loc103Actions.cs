/*
 * Runs a three-level matching puzzle in which a plank steps down a grid of 54 chips. For each row
 * it shows a target element, and clicking a chip of that element in the plank's current row moves
 * the plank one row lower. Awake builds every chip, block cover, highlight and plank from named
 * scene children, and the ChipMouseDown message starts play. Update raycasts under the cursor to
 * highlight and pick chips. MovePlankPos, BlockOpen and ShowType then chain as coroutines, gated
 * by the shared gameStarted, plankMoved and _rotate flags. Plank level and row go into the saved
 * Hashtable after each move.
 */
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;
using System;

/// <summary>
/// Chips are addressed by Pos(row, col, level): rows 0..5 run along the path the plank travels,
/// columns 0..2 across it, and each of the three levels has its own plank.
/// </summary>
public class Loc103Actions : MGActions {
	/// <summary>
	/// Element of a chip; the clicked chip's value is compared with the type of the target picture
	/// currently shown.
	/// </summary>
	private enum TypeChip {fire, ground, water, wind}
	private class Pos {
		public int col;
		public int row;
		public int level;
		
		public Pos(int row, int col, int level) {
			this.row = row;
			this.col = col;
			this.level = level;
		}
	}
	
	/// <summary>
	/// Ties a clickable hot object (pic, named b1..b54 and given a collider) to its sliding block
	/// cover, its highlight overlay and its grid position; startLocalPos is the block's place
	/// before any sliding and is used to restore it.
	/// </summary>
	private class Chip {
		public TypeChip type;
		public GameObject pic;
		public GameObject block;
		public GameObject active;
		public Pos pos;
		public Vector3 startLocalPos;
		
		/// <summary>
		/// This constructor leaves type at its default; Awake then sets every chip's type from a
		/// fixed table.
		/// </summary>
		public Chip(GameObject pic, GameObject block, GameObject active, Pos pos) {
			this.pic = pic;
			this.block = block;
			this.active = active;
			this.pos = pos;
			startLocalPos = block.transform.localPosition;
		}
		
		public Chip(GameObject pic, GameObject block, GameObject active, TypeChip type, Pos pos) {
			this.pic = pic;
			this.block = block;
			this.active = active;
			this.type = type;
			this.pos = pos;
			startLocalPos = block.transform.localPosition;
		}
	}
	
	/// <summary>
	/// One plank per level; both gears are reparented to the plank so they follow it when it
	/// slides. Row starts at 5, the top row, and MovePlankPos updates it only after the move
	/// finishes.
	/// </summary>
	private class Plank {
		public GameObject plank;
		public GameObject gear1;
		public GameObject gear2;
		public int level;
		public int row = 5;
		
		public Plank(GameObject plank, GameObject gear1, GameObject gear2, int level) {
			this.plank = plank;
			this.gear1 = gear1;
			this.gear2 = gear2;
			this.level = level;
			gear1.transform.parent = plank.transform;
			gear2.transform.parent = plank.transform;
		}
	}
	
	/// <summary>
	/// The 54 chips in b-index order, so index k sits at level k/18, Pos.row (k%18)/3 and Pos.col
	/// k%3.
	/// </summary>
	private List<Chip> _listChip = new List<Chip>();
	/// <summary>
	/// Plank of the level being played; BlockOpen, RandomSelectType, CheckChip, RotateGear and
	/// Update all read its row and level.
	/// </summary>
	private Plank _curPlank= null;
	private Plank[] _arrPlank = new Plank[3];
	
	private class Pic {
		public TypeChip type;
		public GameObject go;
		public Pic(GameObject go, TypeChip type) {
			this.type = type;
			this.go = go;
		}
	}
	
	/// <summary>
	/// One target picture per element; _curPicGo is the one currently shown and is compared against
	/// the clicked chip's type.
	/// </summary>
	private List<Pic> _listPic = new List<Pic>();
	private Pic _curPicGo = null;
	private GameObject _yes;
	private GameObject _no;
	/// <summary>
	/// Both arrays are indexed by level: the wrapper shown when that level is solved, and the local
	/// position where that level's pictures and wrapper are placed.
	/// </summary>
	private GameObject[] _right = new GameObject[3];
	private Vector3[] _center = new Vector3[3];
	
	/// <summary>
	/// Height of a block's renderer bounds, the distance a block slides when a row opens or closes.
	/// </summary>
	private float blockSize;
	private bool myDebug = true;
	private bool gameStarted = false;
	private bool gameSolved = false;
	/// <summary>
	/// Set from the start of a plank move until ShowType has shown the next target; while it is
	/// set, clicks are ignored and highlights are switched off.
	/// </summary>
	private bool plankMoved = false;
	/// <summary>
	/// Loop flag for RotateGear; clearing it lets the gear coroutine end on its next frame.
	/// </summary>
	private bool _rotate = false;
	/// <summary>
	/// Cursor position from the previous Update, so highlights are recomputed only when the cursor
	/// has moved.
	/// </summary>
	private Vector2 oldCurPos;
	/// <summary>
	/// Chip whose highlight overlay is currently shown, or null.
	/// </summary>
	private Chip activeChip;
	private Hashtable _saved;
	
	/// <summary>
	/// The ChipMouseDown message is what starts the game; DoOnDisable removes the same listener.
	/// </summary>
	protected override void DoOnEnable () {
		Msg.AddListener(gameObject, "ChipMouseDown", this.ChipMouseDown);
	}
	
	protected override void DoOnDisable () {
		Msg.RemoveListener(gameObject, "ChipMouseDown", this.ChipMouseDown);
	}
	
	protected override void DoAwake () {
		timeBeforeLocationSolved = 2f;
		
		// подготовка
		GameObject obj1;
		// обертки
		obj1 = windowControl.transform.FindChild("yesBig").gameObject;
		// Wrappers, pictures, markers and centre objects are all hidden with zero duration at
		// start; the two copies give one wrapper per level.
		Sprt.FadeShow(obj1, false, 1, 0, false, true);
		_right[0] = obj1;
		
		_right[1] = Sprt.SafeCopy(obj1);
		Sprt.FadeShow(_right[1], false, 1, 0, false, true);
		_right[2] = Sprt.SafeCopy(obj1);	
		Sprt.FadeShow(_right[2], false, 1, 0, false, true);

		// все рисунки
		obj1 = windowControl.transform.FindChild("ground").gameObject;
		_listPic.Add(new Pic(obj1, TypeChip.ground));
		Sprt.FadeShow(obj1, false, 1, 0, false, true);

		obj1 = windowControl.transform.FindChild("water").gameObject;
		_listPic.Add(new Pic(obj1, TypeChip.water));
		Sprt.FadeShow(obj1, false, 1, 0, false, true);

		obj1 = windowControl.transform.FindChild("wind").gameObject;
		_listPic.Add(new Pic(obj1, TypeChip.wind));
		Sprt.FadeShow(obj1, false, 1, 0, false, true);

		obj1 = windowControl.transform.FindChild("fire").gameObject;
		_listPic.Add(new Pic(obj1, TypeChip.fire));
		Sprt.FadeShow(obj1, false, 1, 0, false, true);

		// фишки - правильный ответ
		_yes = windowControl.transform.FindChild("yes").gameObject;
		Sprt.FadeShow (_yes, false, 1, 0, false, true);
		// фишки - неправильный ответ
		_no = windowControl.transform.FindChild("no").gameObject;
		Sprt.FadeShow(_no, false, 1, 0, false, true);

		// центральные позиции (на уровнях)
		obj1 = windowControl.transform.FindChild("centr1").gameObject;
		// The centr objects only supply per-level positions and are hidden right after.
		_center[0] = obj1.transform.localPosition;
		Sprt.FadeShow(obj1, false, 1, 0, false, true);
		obj1 = windowControl.transform.FindChild("centr2").gameObject;
		_center[1] = obj1.transform.localPosition;
		Sprt.FadeShow(obj1, false, 1, 0, false, true);
		obj1 = windowControl.transform.FindChild("centr3").gameObject;
		_center[2] = obj1.transform.localPosition;
		Sprt.FadeShow(obj1, false, 1, 0, false, true);

		// доски и шестеренки на досках
		var plank0 = windowControl.transform.FindChild("plank").gameObject;
		var gear10 = windowControl.transform.FindChild("gear1").gameObject;
		var gear20 = windowControl.transform.FindChild("gear2").gameObject;
		// Plank 0 uses the scene objects and planks 1 and 2 use copies, each keeping its level
		// index for chip lookups.
		_arrPlank[0] = new Plank(plank0, gear10, gear20, 0);
		_arrPlank[1] = new Plank(Sprt.SafeCopy(plank0), Sprt.SafeCopy(gear10), Sprt.SafeCopy(gear20), 1);
		_arrPlank[2] = new Plank(Sprt.SafeCopy(plank0), Sprt.SafeCopy(gear10), Sprt.SafeCopy(gear20), 2);
		_curPlank = _arrPlank[0];

		// получим размер определенной стенки
		var block0 = windowControl.transform.FindChild("block").gameObject;
		blockSize = block0.renderer.bounds.size.y;

		// активная центральная позиция
		var active0 = windowControl.transform.FindChild("active").gameObject;
		
		// все стенки и все фишки активные
		int row = 0;
		int col = 0;
		int level = 0;
		// Highlight overlays are placed at the plank's z minus 10.
		float dz = _curPlank.plank.transform.localPosition.z - 10;
		// i runs 1..54; for i == 1 the scene originals of block and active are used, and for the
		// rest copies named block<i> and active<i>. Each is moved onto its hot object's x and y.
		for (int i = 1; i < 55; i++) {
			var hot = windowControl.transform.FindChild("b" + i).gameObject;
			// для реальных вызовов raycastall объектов
			hot.AddComponent("BoxCollider");
			Vector3 hotPos = hot.transform.localPosition;
			
			GameObject block;
			if (i == 1) {
				block = block0;	
			} else {
				block = Sprt.SafeCopy((GameObject)block0);
				block.name = "block" + i;			
			}			
			block.transform.localPosition = new Vector3(hotPos.x, hotPos.y, block.transform.localPosition.z);
			
			GameObject active;
			if (i == 1) {
				active = active0;	
			} else {
				active = Sprt.SafeCopy((GameObject)active0);
				active.name = "active" + i;			
			}			
			active.transform.localPosition = new Vector3(hotPos.x, hotPos.y, dz);

			Sprt.FadeShow(active, false, 1, 0, false, true);
			
			// Pos takes (row, col, level), so the loop's col (0..5) becomes Pos.row and its row
			// (0..2) becomes Pos.col. Example: b5 is the second chip of loop col 1, giving Pos.row
			// 1, Pos.col 1, level 0.
			Pos pos = new Pos(col, row, level);
			Chip chip = new Chip(hot, block, active, pos);
			_listChip.Add(chip);
			
			// Three chips per plank row and six rows per level, so b19 starts level 1 and b37
			// starts level 2.
			row++;
			if (row > 2) {
				row = 0;
				col++;
			}
			if (col > 5) {
				col = 0;
				level++;
			}
		}
		
		// Fixed element of every chip by index; with the layout above, indices 0-2 form row 0 of
		// level 0, 3-5 form row 1, and so on.
		_listChip[0].type = TypeChip.wind;
		_listChip[1].type = TypeChip.fire;
		_listChip[2].type = TypeChip.ground;
		_listChip[3].type = TypeChip.fire;
		_listChip[4].type = TypeChip.water;
		_listChip[5].type = TypeChip.water;
		_listChip[6].type = TypeChip.wind;
		_listChip[7].type = TypeChip.fire;
		_listChip[8].type = TypeChip.water;
		_listChip[9].type = TypeChip.ground;
		_listChip[10].type = TypeChip.water;
		_listChip[11].type = TypeChip.wind;
		_listChip[12].type = TypeChip.wind;
		_listChip[13].type = TypeChip.ground;
		_listChip[14].type = TypeChip.water;
		_listChip[15].type = TypeChip.wind;
		_listChip[16].type = TypeChip.water;
		_listChip[17].type = TypeChip.ground;
		_listChip[18].type = TypeChip.fire;
		_listChip[19].type = TypeChip.wind;
		_listChip[20].type = TypeChip.ground;
		_listChip[21].type = TypeChip.ground;
		_listChip[22].type = TypeChip.wind;
		_listChip[23].type = TypeChip.water;
		_listChip[24].type = TypeChip.ground;
		_listChip[25].type = TypeChip.fire;
		_listChip[26].type = TypeChip.water;
		_listChip[27].type = TypeChip.water;
		_listChip[28].type = TypeChip.wind;
		_listChip[29].type = TypeChip.ground;
		_listChip[30].type = TypeChip.fire;
		_listChip[31].type = TypeChip.water;
		_listChip[32].type = TypeChip.ground;
		_listChip[33].type = TypeChip.ground;
		_listChip[34].type = TypeChip.fire;
		_listChip[35].type = TypeChip.wind;
		_listChip[36].type = TypeChip.wind;
		_listChip[37].type = TypeChip.fire;
		_listChip[38].type = TypeChip.wind;
		_listChip[39].type = TypeChip.wind;
		_listChip[40].type = TypeChip.water;
		_listChip[41].type = TypeChip.ground;
		_listChip[42].type = TypeChip.wind;
		_listChip[43].type = TypeChip.fire;
		_listChip[44].type = TypeChip.water;
		_listChip[45].type = TypeChip.water;
		_listChip[46].type = TypeChip.ground;
		_listChip[47].type = TypeChip.wind;
		_listChip[48].type = TypeChip.ground;
		_listChip[49].type = TypeChip.fire;
		_listChip[50].type = TypeChip.wind;
		_listChip[51].type = TypeChip.water;
		_listChip[52].type = TypeChip.fire;
		_listChip[53].type = TypeChip.ground;

		// выставим позиции досок сразу
		foreach (Plank plk in _arrPlank) {
			SetPlankPosNow(plk, 5);	
		}

		// покажем первый план
		Sprt.FadeShow(_arrPlank[0].plank, false, 1, 0, true, true);
	}
	
	/// <summary>
	/// Places the plank 3 units left of the middle chip (Pos.col 1) of the given row and level,
	/// keeping the plank's z; if no chip matches, such as row 6, neither the position nor plank.row
	/// changes.
	/// </summary>
	private void SetPlankPosNow(Plank plank, int row) {
		Chip chip = GetChipByPos(row, 1, plank.level);
		if (chip != null) {
			var pos = chip.pic.transform.localPosition;
			plank.plank.transform.localPosition = new Vector3(pos.x - 3, pos.y, plank.plank.transform.localPosition.z);
			plank.row = row;
		}
	}
		
	/// <summary>
	/// Order matters: BlockOpen(false) starts while plank.row still holds the old row, so it closes
	/// that row. plank.row is updated only after the two-second tween, so the later BlockOpen(true)
	/// opens the new one. BlockOpen and RotateGear read _curPlank, so plank is expected to be the
	/// current plank.
	/// </summary>
	private IEnumerator MovePlankPos(Plank plank, int row) {
		float tmMove = 2f;
		
		// The move sound starts only if it is not already playing, so overlapping moves do not
		// stack it.
		if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PlankMove")) 
			SoundMgr.PlaySound(null, windowControl.iName + "/PlankMove", false, false);
		
		Chip chip = GetChipByPos(row, 1, plank.level);
		if (chip != null) {			
			// движение планки
			// все шестеренки крутятся до конца движения
			StartCoroutine("RotateGear");			
			// закрываем все блоки
			StartCoroutine(BlockOpen(false));
			// запрещаем передвижение планки
			plankMoved = true;
			// двигаем планку
			var pos = chip.pic.transform.localPosition;
			pos = new Vector3(pos.x - 3, pos.y, plank.plank.transform.localPosition.z);
			iTween.MoveTo(plank.plank, iTween.Hash(name, "plankMove",
												 "isLocal", true, 
												 "position", pos, 
												 "easetype", iTween.EaseType.easeInOutCirc, 
												 "time", tmMove));			
			yield return new WaitForSeconds(tmMove);			
			plank.row = row;
			// шестеренки перестали крутиться, когда планка встала на место
			_rotate = false;

			// Saving and the solve check run only after the plank has settled on its new row.
			StartCoroutine(BlockOpen(true));
			// запомним
			SaveToConfig();
			// проверка на решенность
			CheckSolve();
		}		
	}	
	
	/// <summary>
	/// Turns the current plank's two gears in opposite directions at 90 degrees per second each
	/// frame until _rotate is cleared; _curPlank is read once, so the gears turned are those of the
	/// plank current when it started.
	/// </summary>
	private IEnumerator RotateGear() {
		if (_curPlank != null) {
			GameObject gear1 = _curPlank.gear1;	
			GameObject gear2 = _curPlank.gear2;
			int speed = 1;
			_rotate = true;
			while (_rotate) {
				Vector3 oldAngle1 = gear1.gameObject.transform.eulerAngles;
				Vector3 oldAngle2 = gear2.gameObject.transform.eulerAngles;
				gear1.gameObject.transform.eulerAngles = new Vector3(0, 0, oldAngle1.z - 90 * Time.deltaTime * speed);
				gear2.gameObject.transform.eulerAngles = new Vector3(0, 0, oldAngle2.z + 90 * Time.deltaTime * speed);
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Linear search over all chips; returns the first match or null.
	/// </summary>
	private Chip GetChipByPos(int row, int col, int level) {
		Chip res = null;
		foreach (Chip chip in _listChip) {
			if (chip.pos.row == row && chip.pos.col == col && chip.pos.level == level) {
				res = chip;
				break;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Same search as the overload above, taking the coordinates from a Pos.
	/// </summary>
	private Chip GetChipByPos(Pos pos) {
		Chip res = null;
		foreach (Chip chip in _listChip) {
			if (chip.pos.row == pos.row && chip.pos.col == pos.col && chip.pos.level == pos.level) {
				res = chip;
				break;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Collects one plank row's chips in list order and stops after three; unfilled slots stay
	/// null, though Awake's layout gives every row 0..5 of each level exactly three chips.
	/// </summary>
	private Chip[] GetChipRow(int row, int level) {
		Chip[] res = new Chip[3];
		int i = 0;
		foreach (Chip chip in _listChip) {
			if (chip.pos.row == row && chip.pos.level == level) {
				res[i] = chip;
				i++;
				if (i > 2)
					break;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Maps a raycast hit object back to its chip by reference; returns null for objects that are
	/// no chip's hot object.
	/// </summary>
	private Chip GetChipByPic(GameObject pic) {
		Chip res = null;
		foreach (Chip chip in _listChip) {
			if (chip.pic == pic) {
				res = chip;
				break;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Slides the blocks of the current plank row. Opening raises the target z by 10 at once and
	/// moves y by blockSize: plus on rows 1..5, minus on row 0. Closing moves y the other way and
	/// lowers z by 10 only after the tween. The chips are read before the first yield, so a later
	/// change of _curPlank does not redirect a running call.
	/// </summary>
	private IEnumerator BlockOpen(bool open) {
		float tmOpen = 1f;
		gameStarted = false; // пока двигается планка нет выбора картинок
		Chip[] chips = GetChipRow(_curPlank.row, _curPlank.level);
		Debug.Log("_curPlank.row=" + _curPlank.row + "_curPlank.level" + _curPlank.level);
		foreach (Chip chip in chips) {
			if (chip != null) {
				GameObject obj = chip.block;
				var pos = obj.transform.localPosition;
				if (open) {
					pos = new Vector3(pos.x, pos.y, pos.z + 10);
					if (_curPlank.row > 0) {
						pos = new Vector3(pos.x, pos.y + blockSize, pos.z);
					} else {
						pos = new Vector3(pos.x, pos.y - blockSize, pos.z);
					}				
				} else {
					if (_curPlank.row > 0) {
						pos = new Vector3(pos.x, pos.y - blockSize, pos.z);	
					} else {
						pos = new Vector3(pos.x, pos.y + blockSize, pos.z);	
					}
				}				
				iTween.MoveTo(obj, iTween.Hash("isLocal", true, 
												 "position", pos, 
												 "easetype", iTween.EaseType.easeInOutCirc, 
												 "time", tmOpen));
			}
		}
		// The extra 0.05 s lets the tweens finish before z is restored or the next target appears.
		yield return new WaitForSeconds(tmOpen + 0.05f);
		// только при закрытии из реального положения убираем наверх
		// чтобы объекты не перескакивали
		if (!open) {
			foreach (Chip chip in chips) {
				if (chip != null) {
					GameObject obj = chip.block;
					var pos = obj.transform.localPosition;
					obj.transform.localPosition = new Vector3(pos.x, pos.y, pos.z - 10);
				}			
			}
		} else {
			// After opening, a new target is shown; ShowType clears plankMoved when done.
			StartCoroutine(ShowType());
		}
		// Re-enables Update's game branch after either direction finishes.
		gameStarted = true;
	}
	
	private Pic GetPicByType(TypeChip type) {
		Pic res = null;
		foreach(Pic pic in _listPic) {
			if (pic.type == type) {
				res = pic;
				break;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Picks a target element from the current row, hides the previous picture at once, places the
	/// new one at its level's centre and fades it in over a second. Only then is plankMoved
	/// cleared, so clicks wait until the target is visible.
	/// </summary>
	private IEnumerator ShowType() {
		float tmShow = 1f;
		Pic pic = GetPicByType(RandomSelectType());
		if (pic != null) {
			if (_curPicGo != null) {
				Sprt.FadeShow(_curPicGo.go, false, 1, 0, false, true);
			}				
			pic.go.transform.localPosition = _center[_curPlank.level];
			Sprt.FadeShow(pic.go, true, 1, tmShow, false, true);
			_curPicGo = pic;
		}		
		yield return new WaitForSeconds(tmShow);
		// можно таскать дальше
		plankMoved = false;
	}
	
	/// <summary>
	/// The int overload of Random.Range excludes its upper bound, so res1 is 1..29: 1-10 pick
	/// column 0, 11-20 column 1 and 21-29 column 2. The target comes from a chip in the current
	/// row, so at least one chip there always matches it.
	/// </summary>
	private TypeChip RandomSelectType() {
		Chip[] chips = GetChipRow(_curPlank.row, _curPlank.level);
		int res = 0;
		int res1 = UnityEngine.Random.Range(1, 30);
		if (res1 > 10 && res1 <= 20) res = 1;
		if (res1 > 20 && res1 <= 30) res = 2;
		
		return chips[res].type;
	}
	
	/// <summary>
	/// Puts the yes or no marker at the clicked chip's highlight x and y with z 250, fades it in
	/// over a second, waits, then fades it out; the sound starts only if it is not already playing.
	/// </summary>
	private IEnumerator ShowAnswer(Chip chip, bool right) {
		if (ObteRia.Stat.isDebug && myDebug)
			Debug.Log ("ShowAnswer");
		float tmShow = 1f;
		GameObject obj = _no;
		string answerSound = windowControl.iName + "/NoAnswer";
		if (right) {
			obj = _yes;	
			answerSound = windowControl.iName + "/YesAnswer";
		}

		if (!SoundMgr.IsSoundPlayed(answerSound)) 
			SoundMgr.PlaySound(null, answerSound, false, false);
		
		var pos = chip.active.transform.localPosition;
		pos = new Vector3(pos.x, pos.y, 250);
		obj.transform.localPosition = pos;
		Sprt.FadeShow(obj, true, 1, tmShow, false, true);
		yield return new WaitForSeconds(tmShow);
		Sprt.FadeShow(obj, false, 1, tmShow, false, true);
	}
	
	/// <summary>
	/// True when the chip belongs to the current plank row, compared by hot object; clicks on any
	/// other row do nothing in Update.
	/// </summary>
	private bool CheckChip(Chip chip) {
		bool res = false;
		// проверим ту ли выбрал фишку игрок
		Chip[] chips = GetChipRow(_curPlank.row, _curPlank.level);
		foreach (Chip chip1 in chips) {
			if (chip1.pic == chip.pic) {
				res = true;
				break;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Fades out the target picture, waits a second, then shows that level's wrapper at the level's
	/// centre.
	/// </summary>
	private IEnumerator SetLevelSolved(int level) {
		float tmFade = 1f;
		if (_curPicGo != null) {
			Sprt.FadeShow(_curPicGo.go, false, 1, tmFade, false, true);
		}
		yield return new WaitForSeconds(tmFade);

		GameObject obj = _right[level];
		Vector3 pos = _center[level];
		obj.transform.localPosition = pos;
		Sprt.FadeShow(obj, true, 1, tmFade, false, true);
	}
	
	/// <summary>
	/// The game branch runs only while the window is shown and alive, play has started, and the
	/// puzzle is not solved.
	/// </summary>
	public void Update () {
		if (windowControl.iState == WindowState.Show &&
			gameStarted && 
			!gameSolved && windowControl.iAlive) {
			
			float activeTime = 0.1f;
			
			Vector2 curPos = (Vector2)Cur.worldPos;
	        // Cursor in this object's local space, used only for the moved-since-last-frame test.
	        curPos = (Vector2)gameObject.transform.InverseTransformPoint(curPos);
			
			Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(ray);
	        List<RaycastHit> hitList = new List<RaycastHit>(hits.Length);
	        hitList.AddRange(hits);
	        Chip curChip = null;			
			if (hitList.Count > 0) {
	            // перебираем со сверху вниз, в т.ч. для дальних ракурсов		
				foreach (RaycastHit hit in hitList) {
	                var hitObject = hit.transform.gameObject;
					
					string picName = hitObject.name;
					picName = picName.Substring(1, picName.Length - 1);
					int index = picName.ParseInt();
					if (index > 0) {
						curChip = GetChipByPic(hitObject);
					}					
				}
			}
			// активная позиция
			// если началось движение планки
			if (plankMoved && activeChip != null) {
				Sprt.FadeShow(activeChip.active, false, 1, activeTime, false, true);
				activeChip = null;
			} else 
			if (curChip == null && activeChip != null) {
				// курсор не над объектом, а позиция еще активна
				Sprt.FadeShow(activeChip.active, false, 1, activeTime, false, true);
				activeChip = null;
			} else
			if (!plankMoved && oldCurPos != curPos && curChip != null) {
				// проверим не держим ли активный выбранный по текущему ряду
				Chip[] chips = GetChipRow(_curPlank.row, _curPlank.level);
				bool inRow = false;
				foreach (Chip chip2 in chips) {
					if (chip2.pic == curChip.pic) {
						inRow = true;
						if (activeChip != chip2) {
							if (activeChip != null) {
								// у старого выключим 
								Sprt.FadeShow(activeChip.active, false, 1, activeTime, false, true);
							}
							activeChip = chip2;
							Sprt.FadeShow(chip2.active, true, 1, activeTime, false, true);
						}
						break;
					}					
				}
				if (!inRow && activeChip != null) {
					Sprt.FadeShow(activeChip.active, false, 1, activeTime, false, true);
					activeChip = null;
				}
			}
			
			// перемещение/выбор фишки
			if (Input.GetMouseButtonDown(0) && !plankMoved) {
				if (curChip != null && CheckChip(curChip)) {
					if (curChip.type == _curPicGo.type) {
						// правильно
						StartCoroutine(ShowAnswer(curChip, true));
						int toRow = _curPlank.row;
						if (toRow > 0) {
							StartCoroutine(MovePlankPos(_curPlank, toRow - 1));
							// опускаем на 1 ряд вниз
						} else {
							plankMoved = false;
							// StartCoroutine runs BlockOpen up to its first yield at once, so it
							// has taken the old plank's row 0 before _curPlank is switched below,
							// and the later BlockOpen(true) opens the new plank's row.
							StartCoroutine(BlockOpen(false));
							// нет ряда ниже
							int level = _curPlank.level;
							if (level < 2) {
								// Example: finishing row 0 of level 1 makes _arrPlank[2] current
								// and shows _right[1].
								_curPlank = _arrPlank[level + 1];
								StartCoroutine(SetLevelSolved(level)); 
								StartCoroutine(BlockOpen(true));
								SaveToConfig();
							} else {
								StartCoroutine(SetLevelSolved(level));
								// Level 2 is the last; gameSolved turns off Update's game branch
								// and makes DoCheckSolve report solved.
								gameSolved = true;
								// скроем все обертки
								foreach (GameObject go in _right) {
									Sprt.FadeShow(go, false, 1, 0, false, true);							
								}
							CheckSolve();
							}
							
						}
					} else {
						// неправильно
						StartCoroutine(ShowAnswer(curChip, false));
						// поднимаем в верхний ряд
						StartCoroutine(MovePlankPos(_curPlank, 5));
					}
				}
			}
			oldCurPos = curPos;
		}
		// все вернем в начальное положение
		if (windowControl.iState != WindowState.Show || !windowControl.iAlive) {
			// Whenever the window is not shown or not alive, every block is put back at its start
			// position, each frame.
			foreach (Chip chip in _listChip) {
				chip.block.transform.localPosition = chip.startLocalPos;
			}
		}
	}
	
	/// <summary>
	/// Expects a Hashtable holding a BaseControl under "Sender" and returns quietly otherwise.
	/// While gameStarted is false it shows plank 0 and opens the current row, which also shows the
	/// first target; the sender's name is only logged.
	/// </summary>
	private void ChipMouseDown(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) {
			return;
		}
		
        BaseControl sender = (BaseControl)hash["Sender"];
		if (sender == null) {
			return;
		}
		
		string nm = sender.iName;
		if (!gameStarted) {
			gameStarted = true;
			// первый план - удобнее всего с первый раз показать тут,
			// когда точно уверены, что была взаимосвязь с объектом
			Sprt.FadeShow(_arrPlank[0].plank, true, 1, 0, true, false);		
			StartCoroutine(BlockOpen(true));
			if (ObteRia.Stat.isDebug)
				Debug.Log ("ChipMouseDown от " + nm);
		}
    }
	
	/// <summary>
	/// Keeps the saved table for later writes and restores the planks from it; a null table leaves
	/// Awake's state of level 0, row 5.
	/// </summary>
	protected override void DoSetFromConfig(Hashtable miniGameSaved) {
		if (miniGameSaved != null) {
			_saved = miniGameSaved;
			GetSavedPos(); 
		}
	}
	
	protected override void DoSaveToConfig (Hashtable miniGameSaved) {
		// Writes the current plank into _saved, the table kept by DoSetFromConfig.
		SetSavedPos();
		miniGameSaved = _saved;
	}
	
	/// <summary>
	/// Defaults to level 0 and row 5; saved values are unboxed with an int cast, so they must be
	/// stored as ints. Planks of earlier levels go to row 0, where a finished level ends, and show
	/// their wrappers unless the game is already solved.
	/// </summary>
	private void GetSavedPos() {
		// если не сохранены - делаем 0-й план
		int level = 0;
		int row = 5;
		// не забудем запиновать gameSolved
		gameSolved = solved;
		if (_saved.Contains("PlankLevel")) {
			level = (int)_saved["PlankLevel"];
		}
		
		_curPlank = _arrPlank[level];
		// выставляем все заготовки
		for (int i = 0; i < level; i++) {
			SetPlankPosNow(_arrPlank[i], 0);
			if (!gameSolved)
				StartCoroutine(SetLevelSolved(i));
		}
		
		// если сохранен хоть какой-то ряд
		if (_curPlank != null && _saved.Contains("PlankRow")) {
			row = (int)_saved["PlankRow"];
		}
		
		// выставляем текущую доску сразу
		_curPlank.row = row;
		SetPlankPosNow(_curPlank, row);
		// это должно быть только если не решено
		if (!gameSolved) {
			// Blocks open only if play had already started; otherwise ChipMouseDown opens them
			// later.
			if (gameStarted)
				StartCoroutine(BlockOpen(true));	
		} else {
			Sprt.FadeShow(_arrPlank[0].plank, true, 1, 0, true, false);
		}
	}
	
	/// <summary>
	/// Adds PlankRow and PlankLevel with defaults -1 and 0 when missing, then writes the current
	/// plank's row and level through AddEx; nothing is written while _curPlank is null.
	/// </summary>
	private void SetSavedPos() {
		if (_curPlank != null) {
			if (!_saved.Contains("PlankRow"))
				_saved.Add("PlankRow", -1);
			if (ObteRia.Stat.isDebug && myDebug) 
				Debug.Log("Сохранем PlankRow" + _curPlank.row);
			_saved.AddEx("PlankRow", _curPlank.row);
			
			if (!_saved.Contains("PlankLevel"))
				_saved.Add("PlankLevel", 0);
			_saved.AddEx("PlankLevel",  _curPlank.level);
		}
	}
	
	/// <summary>
	/// Solved state comes only from gameSolved, which is set when level 2's row 0 is answered or
	/// restored from solved.
	/// </summary>
	protected override bool DoCheckSolve() {
		bool res = false;
		res = gameSolved;
		if (res) {
			if (ObteRia.Stat.isDebug)
				Debug.Log("Решено!");
		} else {
			if (ObteRia.Stat.isDebug)
				Debug.Log("НЕ Решено!");
		}
		return res;
	}
	
	/// <summary>
	/// Walks the planks from level 2 down to 0, making each current in turn and tweening it to row
	/// 5 over two seconds without waiting between them. After the wait, every block returns to its
	/// start, wrappers fade out, plank 0 becomes current, its row opens and the position is saved.
	/// gameStarted stays false meanwhile, so Update ignores input.
	/// </summary>
	private IEnumerator ResetCor() {
		gameStarted = false;
		float tmFade = 0.3f;
		float tmMove = 2f;
		
		int j = _arrPlank.Length - 1;
		while (j >= 0) {
			var plank = _arrPlank[j];
			// двигаем все доски вниз
			iTween.StopByName(plank.plank, "movePlank");
			
			if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PlankMove")) 
				SoundMgr.PlaySound(null, windowControl.iName + "/PlankMove", false, false);
			
			_curPlank = plank;
			Chip chip = GetChipByPos(5, 1, plank.level);
			if (chip != null) {			
				// движение планки
				// все шестеренки крутятся до конца движения
				StartCoroutine("RotateGear");			
				// запрещаем передвижение планки
				plankMoved = true;
				// двигаем планку
				var pos = chip.pic.transform.localPosition;
				pos = new Vector3(pos.x - 3, pos.y, plank.plank.transform.localPosition.z);
				iTween.MoveTo(plank.plank, iTween.Hash("isLocal", true, 
													 "position", pos, 
													 "easetype", iTween.EaseType.easeInOutCirc, 
													 "time", tmMove));
				// Row is set to 5 as the tween starts rather than after it, since this loop does
				// not wait between planks.
				plank.row = 5;
				// шестеренки перестали крутиться, когда планка встала на место
				_rotate = false;
			}
			j--;
		}
		
		// дождемся полного закрытия, чтобы убрать все стенки на место
		yield return new WaitForSeconds(tmMove);
		foreach (Chip chip in _listChip) {
			chip.block.transform.localPosition = chip.startLocalPos;
		}
		foreach (GameObject go in _right) {
			Sprt.FadeShow(go, false, 1, tmFade, false, true);							
		}
		// убираем все картинки
		yield return new WaitForSeconds(tmFade);
		
		// выставляем сначала правильный план
		_curPlank = _arrPlank[0];
		// открываем доступ к игре
		StartCoroutine(BlockOpen(true));
		
		// запомним
		SaveToConfig();
		gameStarted = true;
	}
	
	/// <summary>
	/// Stopping all coroutines first keeps pending plank moves, block slides and target fades from
	/// finishing and overwriting state while ResetCor runs.
	/// </summary>
	protected override void DoReset() {
		StopAllCoroutines();
		StartCoroutine("ResetCor");
    }
	
	/// <summary>
	/// Adds nothing to the base quick-solve; gameSolved is not touched here.
	/// </summary>
	protected override void DoQuickSolve() {
		base.DoQuickSolve();
	}
}
