/*
 * Runs a sliding-block puzzle on a 3-row by 5-column grid of isometric places. Nine chips of one
 * or two cells slide into two free cells, and each middle-row place is a colored lock that opens
 * when a chip cell with the same-colored key rests on it. DoAwake builds the places, chips and
 * lock pairs. Update turns a click on a chip plus a diagonal drag into a MoveChip direction;
 * MoveChip updates occupancy and coordinates, then PutChip animates, saves and rechecks. Places
 * and chips share state through Place.isEmpty, Place.chip and Chip.curCoord, and the puzzle is
 * solved when CheckOpen opens all five locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class Loc035Actions : MGActions
{
	public Loc035Actions()
	{
	}

	protected override void DoOnEnable()
	{
	}

	protected override void DoOnDisable()
	{
	}

	/// <summary>
	/// Config table received by DoSetFromConfig; SetSavedPos writes the chip positions into it
	/// under "ChipsCurrPos".
	/// </summary>
	private Hashtable _saved;
	/// <summary>
	/// Debug logging happens only when both this flag and Stat.isDebug are true.
	/// </summary>
	private bool myDebug = true;
	/// <summary>
	/// One open/locked visual pair per middle-row column, so index 0..4 equals the column passed to
	/// OpenZamok.
	/// </summary>
	private List<Loc035Actions.zamok> _zamList = new List<Loc035Actions.zamok>();
	/// <summary>
	/// Order matters: saved positions are applied by index, and PutChipToSolved sends chip i to its
	/// i-th target.
	/// </summary>
	private List<Loc035Actions.Chip> _chipList = new List<Loc035Actions.Chip>();
	/// <summary>
	/// Fifteen places in row-major order, so index = row*5 + col.
	/// </summary>
	private List<Loc035Actions.Place> _placeList = new List<Loc035Actions.Place>();

	protected override void DoAwake()
	{
		this.timeBeforeLocationSolved = 2;

		this.windowControl = (BaseWindowControl)base.gameObject.GetComponent(typeof(BaseWindowControl));
		
		// Moving one column adds about (+105.5, +54) and moving one row adds about (-105, +50),
		// which is why Update reads drags diagonally.
		Vector3[] _places = new Vector3[]{
			new Vector3(452, 299, 800),		//0
			new Vector3(557.5F, 353, 800),	//557,353	
			new Vector3(664, 406.5F, 800),
			new Vector3(769.5F, 460.5F, 800),//769,460
			new Vector3(876.5F, 514.5F, 800),//876,514

			new Vector3(347, 349.5F, 800),	//347,349
			new Vector3(453, 406, 800),    	//453,406
			new Vector3(556.5F, 462, 800),  //556,462
			new Vector3(662, 516, 800),		//662,516
			new Vector3(771, 569, 800),		//771,569

			new Vector3(241, 404, 800),		//241,404
			new Vector3(347, 459, 800),		//347,459
			new Vector3(454.5F, 515, 800),	//454,515
			new Vector3(561, 570, 800),		//561,570
			new Vector3(668.5F, 624, 800),	//668,624
		};
		
		//Checkdist = distance between 2 neighbouring places
		_checkdist = Vector2.Distance(new Vector2(_places[0].x, _places[0].y), new Vector2(_places[1].x, _places[1].y));
		
		// row and col walk the array row-major, advancing the row after col 4; for example, index
		// 7 becomes (1,2) and gets the blue lock.
		int col = 0;
		int row = 0;
		foreach(Vector3 v in _places)
		{
			//create Place's
			bool isL = false;
			bool isEmp = false;
			// Cells (0,4) and (2,0) are the two holes at start; every other place starts occupied,
			// matching the chip layout built below.
			if ((row==0)&&(col==4))
				isEmp = true;
			if ((row==2)&&(col==0))
				isEmp = true;
			// Only the middle row holds locks, each with its own color; other places get
			// cLock.none.
			if (row==1) {
				isL=true;
			}
			Loc035Actions.cLock col1;
			if ((row==1)&&(col==0)) col1=Loc035Actions.cLock.green;
			else if ((row==1)&&(col==1)) col1=Loc035Actions.cLock.red;
			else if ((row==1)&&(col==2)) col1=Loc035Actions.cLock.blue;
			else if ((row==1)&&(col==3)) col1=Loc035Actions.cLock.orange;
			else if ((row==1)&&(col==4)) col1=Loc035Actions.cLock.magneta;
			else col1=Loc035Actions.cLock.none;
			this._placeList.Add(new Loc035Actions.Place(v, new Loc035Actions.Coord(row, col, isL, col1), isEmp));
			
			//----
			if (col==4)
			{
				row++;
				col=0;
			}
			else col++;
		}
		
		if(Stat.isDebug && myDebug)  Debug.Log("Создаем Chip's");
		BaseMasterInterfaceControl ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece1");
		// Each chip is anchored at its initial cell, and cList holds cell offsets from that
		// anchor, with a true flag and color marking a key; Piece1 covers (0,0) and (1,0) and
		// carries the green key on its anchor.
		Loc035Actions.Chip newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(0,0));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0, true, Loc035Actions.cLock.green));
		newchip.cList.Add(new Loc035Actions.Coord(1, 0, false));
		 
		this._chipList.Add(newchip);
		//--
		
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece2");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(0, 1));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0, true, Loc035Actions.cLock.blue));
		_chipList.Add(newchip);
		
		//1
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece3");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(0, 2));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0));
		_chipList.Add(newchip);
		
		//2
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece4");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(0, 3));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0));
		_chipList.Add(newchip);
		
		//3
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece5");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(1, 1));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0));
		_chipList.Add(newchip);
		
		//4
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece6");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(2, 1));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0));
		_chipList.Add(newchip);
		
		//5
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece7");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(1, 2));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0));
		// Piece7, anchored at (1,2), covers (1,2) and (2,2), with the red key on its lower cell.
		newchip.cList.Add(new Loc035Actions.Coord(1, 0, true, Loc035Actions.cLock.red));
		_chipList.Add(newchip);
		//6
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece8");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(1, 3));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0));
		// Horizontal two-cell chip covering (1,3) and (1,4).
		newchip.cList.Add(new Loc035Actions.Coord(0, 1));
		_chipList.Add(newchip);
		//7
		ch1 = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Piece9");
		newchip = new Loc035Actions.Chip(ch1, new Loc035Actions.Coord(2, 3));
		newchip.cList.Add(new Loc035Actions.Coord(0, 0, true, Loc035Actions.cLock.orange));
		// Piece9 covers (2,3) and (2,4), with the orange and magneta keys side by side.
		newchip.cList.Add(new Loc035Actions.Coord(0, 1, true, Loc035Actions.cLock.magneta));
		_chipList.Add(newchip);
		//--
		
		for(int i = 1; i <= 5; i++)
		{
			// Open1..Open5 and Lock1..Lock5 fill _zamList indices 0..4.
			BaseMasterInterfaceControl open = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Open" + i);
			BaseMasterInterfaceControl zam = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl("Lock" + i);
			Loc035Actions.zamok z = new Loc035Actions.zamok(open, zam);
			this._zamList.Add(z);
		}
		
		//при старте проверим все
		CheckPlaceAll();
	}
	
	/// <summary>
	/// DoQuickSolve starts this coroutine by its name string, so the name must stay as is. It
	/// tweens chip i to Arr[i] over one second, then opens all five locks, so Arr needs an entry
	/// for each of the nine chips.
	/// </summary>
	private IEnumerator PutChipToSolved()
	{
		float tmMove = 1.0F;
		// Two-cell chips target the midpoint of their cells; for example, Arr[6] is halfway
		// between (0,1) at (557.5,353) and (1,1) at (453,406), which puts Piece7's red key on the
		// red lock.
		Vector3[] Arr = new Vector3[]{
			new Vector3(294, 376.75F, 800),	//place
			new Vector3(556.5F, 462, 800),		//place
			new Vector3(664, 406.5F, 800),		//place

			new Vector3(561, 570, 800),			//place
			new Vector3(668.5F, 624, 800),		//place
			new Vector3(452, 299, 800),			//place

			new Vector3(505.25F, 379.5F, 800),	//between
			new Vector3(823, 487.5F, 800),		//between
			new Vector3(719.5F, 542.5F, 800)		//between
		};
		
		for(int i = 0; i<this._chipList.Count;i++)
		{
			GameObject current = this._chipList[i].chipObj.gameObject;
			// The sound starts only if it is not already playing, so nine simultaneous tweens give
			// one sound.
			if(!SoundMgr.IsSoundPlayed(this.windowControl.iName + "/MoveChip"))
			{
				SoundMgr.PlaySound(null, this.windowControl.iName + "/MoveChip", false, false, 999f, false);
			}
			iTween.MoveTo(current, iTween.Hash("name", current.name, "isLocal", true, "position", Arr[i], "easetype", iTween.EaseType.linear, "time", tmMove));
		}
		
		
		// The extra 0.01 s lets the tweens finish before the lock visuals switch.
		yield return new WaitForSeconds(tmMove+0.01F);
		
		for(int i=0; i<=4; i++)
		{
			this.OpenZamok(i);
		}
	}

	protected override void DoQuickSolve()
	{
		base.DoQuickSolve();
		
		// The string overload of StartCoroutine finds the method by name at run time.
		base.StartCoroutine("PutChipToSolved");
	}
	
	//############################################################
	//вызываем, когда поставили фишку в правильное положение -> проверяем все
	private void CheckPlaceAll()
	{

			// Marks each place under each chip cell as occupied and links it to the chip. It only
			// sets flags and never clears them, so callers that move chips must empty the old
			// cells themselves.
			foreach (Loc035Actions.Chip chip in this._chipList)
			{
					foreach (Loc035Actions.Coord coord in chip.cList)
					{
							// Cell = chip anchor + offset; an offset that leaves the grid would
							// make GetPlace return null.
							Loc035Actions.Place p = this.GetPlace(chip.curCoord.row + coord.row, chip.curCoord.col + coord.col);
							p.isEmpty = false;
							p.chip = chip;
					}
			}

			this.CheckSolve();
	}

	/// <summary>
	/// num is the middle-row column 0..4; open=true shows the open visual and hides the lock, and
	/// false does the reverse.
	/// </summary>
	public void OpenZamok(int num, bool open = true)
	{
			// The sound plays only on a closed-to-open change, so reopening an already open lock
			// is silent.
			if (open && !this._zamList[num].openObj.interfaceEnabled)
					SoundMgr.PlaySound(null, this.windowControl.iName + "/MovePeg", false, false, 999f, false);
			this._zamList[num].openObj.ChangeEnabled(open, open, false, true, true);
			this._zamList[num].zamokObj.ChangeEnabled(!open, !open, false, true, true);
	}

	//////////////////////////////////////////////////////////////
	private enum napr
	{
			up=0,
			down=1,
			left=2,
			right=3
	}
	/// <summary>
	/// Midpoint in x,y keeping v1.z; for example, (452,299) and (347,349.5) give (399.5,324.25).
	/// </summary>
	public Vector3 GetMiddlePos(Vector3 v1, Vector3 v2)
	{
			Vector2 middle = (new Vector2(v2.x, v2.y) - new Vector2(v1.x, v1.y)) * 0.5f;
			Vector2 v =new Vector2(v1.x, v1.y)+middle;
			return new Vector3(v.x, v.y, v1.z);
	}

	/// <summary>
	/// Returns the last place in list order within _checkdist (about 118.5 units) of pos in x,y, or
	/// null. Neighbors lie about that far apart, so when several places qualify, the latest in
	/// row-major order wins.
	/// </summary>
	public Loc035Actions.Place GetPlace(Vector3 pos)
	{
			Loc035Actions.Place p = null;
			foreach (Loc035Actions.Place place in this._placeList)
			{
					Vector2 v1 = new Vector2(place.absPos.x, place.absPos.y);
					Vector2 v2 = new Vector2(pos.x, pos.y);
					var dist = Vector2.Distance(v1, v2);
					if (dist <= this._checkdist)
							p = place;
			}
			return p;
	}
	
	/// <summary>
	/// Linear scan that returns null for a row/col outside the 3x5 grid; MoveChip relies on this to
	/// reject cells off the edge.
	/// </summary>
	public Loc035Actions.Place GetPlace(int row, int col)
	{
		Loc035Actions.Place p = null;
		foreach(Loc035Actions.Place place in this._placeList)
		{
			if((place.curCoord.row == row) && (place.curCoord.col == col))
				p = place;
		}
		return p;
	}

	/// <summary>
	/// Matches only the anchor coordinate, not the second cell of a two-cell chip.
	/// </summary>
	public Loc035Actions.Chip GetChip(int row, int col)
	{
			Loc035Actions.Chip chip = null;
			foreach (Loc035Actions.Chip c in this._chipList)
			{
					if ((c.curCoord.row == row) && (c.curCoord.col == col))
							chip = c;
			}
			return chip;
	}

	/// <summary>
	/// Reference match on the chip's control; returns null when the clicked object is not a chip.
	/// </summary>
	public Loc035Actions.Chip GetChip(BaseMasterInterfaceControl obj)
	{
			Loc035Actions.Chip chip = null;
			foreach (Loc035Actions.Chip c in this._chipList)
			{
					if (c.chipObj == obj)
							chip = c;
			}
			return chip;
	}
	
	/// <summary>
	/// Runs after MoveChip has already updated chip.curCoord, so the first check closes locks in
	/// the new columns and the second closes them in the old ones. After the tween it saves and
	/// rechecks, letting CheckOpen reopen matching locks.
	/// </summary>
	private IEnumerator PutChip(Loc035Actions.Chip chip, Vector3 newPos, Loc035Actions.Place oldPlace)
	{
		float tmMove = 0.6F;
		BaseMasterInterfaceControl obj = chip.chipObj;
		//delete old
		int checkrow = 1;
		Loc035Actions.Place pl = oldPlace; 
		if(pl != null)
		{
			if(Stat.isDebug && myDebug)
			  Debug.Log("Получили place в PutChip");
			
			foreach(Loc035Actions.Coord c in chip.cList)
			{
				if(chip.curCoord.row + c.row == checkrow)
				{
						this.OpenZamok(chip.curCoord.col + c.col, false);
				}
				
				if(pl.curCoord.row + c.row == checkrow)
				{
						this.OpenZamok(pl.curCoord.col + c.col, false);
				}
			}
		}
		
		if(!SoundMgr.IsSoundPlayed(this.windowControl.iName + "/MoveChip"))
		{
			SoundMgr.PlaySound(null, this.windowControl.iName + "/MoveChip", false, false, 999f, false);
		}
		
		iTween.MoveTo(obj.gameObject, iTween.Hash("name", obj.gameObject.name, "isLocal", true, "position", newPos, "easetype", iTween.EaseType.linear, "time", tmMove));
		yield return new WaitForSeconds(tmMove+0.01F);
		this.SaveToConfig();
		this.CheckSolve();
	}
	
	/// <summary>
	/// Places a chip instantly without animation; used for restoring saved positions and for reset.
	/// </summary>
	private void PutChipNow(Loc035Actions.Chip chip, int row, int col)
	{
		Loc035Actions.Place newPlace = this.GetPlace(row, col);
		Vector3 newPos = newPlace.absPos;
		if(newPlace != null)
		{
			// New cells are marked occupied before old cells are emptied, so a cell in both sets,
			// or every cell when row/col is unchanged, ends up empty. Both callers follow with
			// CheckPlaceAll, which re-marks every chip's cells.
			foreach(Loc035Actions.Coord coord in chip.cList)
			{ 
				//фишку помастрячили
				Loc035Actions.Place op = this.GetPlace(newPlace.curCoord.row + coord.row, newPlace.curCoord.col + coord.col);
				op.isEmpty = false;
				op.chip = chip;

				Loc035Actions.Place opp = this.GetPlace(chip.curCoord.row + coord.row, chip.curCoord.col + coord.col);
				opp.isEmpty = true;
				opp.chip = null;
			}
			//новое положение
			newPlace.chip = chip;
			// curCoord changes only after the loop, because the loop needs the old anchor to find
			// the cells to empty.
			chip.curCoord.row = row;
			chip.curCoord.col = col;
			
			//center for chips len=2
			if (chip.cList.Count==2)
			{
					// The two cells' positions feed GetMiddlePos so the sprite sits between them.
					Vector3 v1 = this.GetPlace(newPlace.curCoord.row + chip.cList[0].row, newPlace.curCoord.col + chip.cList[0].col).absPos;
					Vector3 v2 = this.GetPlace(newPlace.curCoord.row + chip.cList[1].row, newPlace.curCoord.col + chip.cList[1].col).absPos;
					Vector2 middle = this.GetMiddlePos(v1, v2);
					newPos = new Vector3(middle.x, middle.y, 800);
			}
		}
		//ставим на позицию без анимации	
		chip.chipObj.gameObject.transform.localPosition = newPos;
	}

	//############################################################
	//---
	private void MoveChip(Loc035Actions.Chip chip, Loc035Actions.napr np)
	{
		// The -1 defaults fail the bounds check if np matches no direction.
		int col = -1;
		int row = -1;
		// "down" lowers the row and "up" raises it; left and right change the column.
		if (np == Loc035Actions.napr.down)
		{
			row = chip.curCoord.row - 1;
			col = chip.curCoord.col;
		}
		if (np == Loc035Actions.napr.up)
		{
			row = chip.curCoord.row + 1;
			col = chip.curCoord.col;
		}

		if (np == Loc035Actions.napr.left)
		{
			col = chip.curCoord.col - 1;
			row = chip.curCoord.row;
		}

		if (np == Loc035Actions.napr.right)
		{
			col = chip.curCoord.col + 1;
			row = chip.curCoord.row;
		}
		if(Stat.isDebug && myDebug)  Debug.Log("row, col=(" + row + ", " +col+")");

		// Only the anchor is bounds-checked here; a second cell off the grid is caught by GetPlace
		// returning null below.
		if ((col >= 0 && col <= 4) && (row >= 0 && row <= 2))
		{
			//есть ли место?
			int hasPlace = 0;
			// Counts blocking cells, meaning off-grid cells or cells held by another chip. Cells
			// held by this chip do not block, so a two-cell chip can slide along its length;
			// Piece1 at (0,0),(1,0) moving up needs (1,0), its own, and (2,0), a start hole.
			foreach (Loc035Actions.Coord coord in chip.cList)
			{
				Loc035Actions.Place newP = this.GetPlace(row + coord.row, col + coord.col);
				if (newP != null)
				{
					if (!newP.isEmpty && newP.chip != chip)
						hasPlace++;
				}
				else
					hasPlace++;
			}
			
			if(hasPlace == 0)
			{
				if((Stat.isDebug) && (myDebug))  Debug.Log("можем двигать");
				Loc035Actions.Place oldP = this.GetPlace(chip.curCoord.row, chip.curCoord.col);
				Loc035Actions.Place newP = this.GetPlace(row, col);
				//фишку убрали
				foreach (Loc035Actions.Coord coord in chip.cList)
				{
					Loc035Actions.Place p1 = this.GetPlace(oldP.curCoord.row + coord.row, oldP.curCoord.col + coord.col);
					p1.isEmpty = true;
					p1.chip = null;
					
					Loc035Actions.Place p2 = this.GetPlace(newP.curCoord.row + coord.row, newP.curCoord.col + coord.col);
					p2.isEmpty = false;
					p2.chip = chip;
				}

				Vector3 newPos = newP.absPos;
				//новое положение
				chip.curCoord.row = row;
				chip.curCoord.col = col;
				
				//center for chips len=2
				if (chip.cList.Count==2)
				{
						// Treats cList[0] as the (0,0) offset, as it is for every two-cell chip
						// built in DoAwake.
						Loc035Actions.Place _p1 = this.GetPlace(chip.curCoord.row, chip.curCoord.col);
						Loc035Actions.Place _p2 = this.GetPlace(chip.curCoord.row + chip.cList[1].row, chip.curCoord.col + chip.cList[1].col);
						_p1.isEmpty = false;
						_p1.chip =chip;
						_p2.isEmpty = false;
						_p2.chip = chip;
						newPos = this.GetMiddlePos(_p1.absPos, _p2.absPos);
				}
				// oldP is the place under the old anchor; PutChip uses it to close the old
				// columns' locks.
				StartCoroutine(this.PutChip(chip, newPos, oldP));
			}
		}
	}
	
	//here we put lock-key in right place and open zamok
	private bool _chipMove = false;
	private Loc035Actions.Chip _curChip;
	private float _checkdist;
	/// <summary>
	/// Click point in this object's local space, compared against the release point.
	/// </summary>
	private Vector2 _mouseDownPos;
	public void Update()
	{
		
		//mouse up
		if (Input.GetMouseButtonUp(0))
		{
			//mouseup -> откуда и куда двигался
			if(this._chipMove)
			{
					Vector2 upMousePos = Cur.worldPos;
					upMousePos = this.gameObject.transform.InverseTransformPoint(upMousePos);
												
					// Drags are read by the signs of dx and dy, matching the grid's diagonal axes.
					// +x+y moves right (col+1), -x-y left, -x+y up (row+1) and +x-y down; zero
					// change on either axis moves nothing.
					if ((upMousePos.x > _mouseDownPos.x) && (upMousePos.y > _mouseDownPos.y))
					{
						MoveChip(_curChip, Loc035Actions.napr.right);
						if(Stat.isDebug && myDebug)  Debug.Log("вправо");
					}
		
					if ((upMousePos.x < _mouseDownPos.x) && (upMousePos.y < _mouseDownPos.y))
					{
						MoveChip(_curChip, Loc035Actions.napr.left);
						if(Stat.isDebug && myDebug)  Debug.Log("влево");
					}

					if ((upMousePos.x < _mouseDownPos.x) && (upMousePos.y > _mouseDownPos.y))
					{
						MoveChip(_curChip, Loc035Actions.napr.up);
						if(Stat.isDebug && myDebug)  Debug.Log("вверх");
					}
		
					if ((upMousePos.x > _mouseDownPos.x) && (upMousePos.y < _mouseDownPos.y))
					{
						MoveChip(_curChip, Loc035Actions.napr.down);
						if(Stat.isDebug && myDebug)  Debug.Log("вниз");
					}
			}
			// Cleared on every mouse-up, even when no chip was grabbed.
			this._chipMove=false;
		}
		else if (Input.GetMouseButtonDown(0))
		{
			// Only reached when the button did not also go up this frame.
			Vector2 worldPos = Cur.worldPos;
			worldPos = this.gameObject.transform.InverseTransformPoint(worldPos);
			
			Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
			// Gathers all colliders under the cursor, then picks the one whose local position is
			// nearest the click.
			RaycastHit[] hits = Physics.RaycastAll(ray);
			List<RaycastHit> hitList = new List<RaycastHit>(hits.Length);
			hitList.AddRange(hits);

			if (hitList.Count>0)
			{
					var vectors = new List<float>();
					var indexNum = 0;
					for (int i = 0; i < hitList.Count; ++i)
					{
							vectors.Add(Vector2.Distance(new Vector2(worldPos.x, worldPos.y), new Vector2(hitList[i].transform.gameObject.transform.localPosition.x, hitList[i].transform.gameObject.transform.localPosition.y)));
					}

					float val = this.min_element(vectors);
					indexNum = vectors.IndexOf(val);

					string name = hitList[indexNum].transform.gameObject.name;
					// Upper-cases the first letter before lookup, so "piece3" becomes "Piece3" to
					// match the control names used in DoAwake.
					name = name.Substring(0, 1).ToUpper() + (name.Length > 1 ? name.Substring(1) : string.Empty);
					BaseMasterInterfaceControl obj = (BaseMasterInterfaceControl)this.windowControl.GetInterfaceControl(name);
					Loc035Actions.Chip chip = this.GetChip(obj);
					if (chip != null)
					{
							if (Stat.isDebug && myDebug)
									Debug.Log("Под мышкой - " + name);
							this._chipMove = true;
							this._curChip = chip;
							this._mouseDownPos = worldPos;
					}
			}
		}
	}

	/// <summary>
	/// The list must be non-empty, since list[0] is read first; Update only calls it when there are
	/// hits.
	/// </summary>
	public float min_element(List<float> list)
	{
			float min = list[0];
			foreach (float val in list)
			{
					if (min > val)
					{
							min = val;
					}
			}
			return min;
	}

	//open zamok and count of opened places
	public int CheckOpen()
	{
		// For each middle-row column, the lock opens only if the chip cell there carries a key of
		// the place's color; a wrong key or no key closes it. An empty place leaves its lock
		// unchanged. Returns the count opened, which is 5 when solved.
		int row = 1;
		int total = 0;
		//перебираем places
		for(int i=0; i<5; i++)
		{
			Loc035Actions.Place p = this.GetPlace(row, i);
			if(!p.isEmpty)
			{
				Loc035Actions.Chip chip = p.chip;
				if(chip != null)
				{
					Loc035Actions.cLock key = Loc035Actions.cLock.none;
					foreach(Loc035Actions.Coord ch in chip.cList)
					{
						// Only the chip cell lying exactly on (1,i) counts; the chip's other cell
						// is ignored.
						if((chip.curCoord.row + ch.row == row) && (chip.curCoord.col + ch.col == i) && ch.isUnlock)
							key = ch.color;
					}
					
					if((p.curCoord.color == key) && (key != Loc035Actions.cLock.none))
					{
						this.OpenZamok(i);
						total++;
					}
					else
						this.OpenZamok(i, false);
				}
			}
		}
		return total;
	}

	//------------------
	//restore saved positions
	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		// Null means nothing was saved, and chips keep their layout from DoAwake.
		if(miniGameSaved != null)
		{
			this._saved = miniGameSaved;
			GetSavedPos();
		}
	}

	private bool GetSavedPos()
	{
		bool result = false;
		// Each entry is "row, col, z" for chip i in _chipList order; x is read as row and y as
		// col, and z is ignored.
		if(this._saved.Contains("ChipsCurrPos"))
		{
			ArrayList pos = this._saved["ChipsCurrPos"] as ArrayList;
			for(int i=0;i<pos.Count;i++)
			{
				Vector3 rowCol = BaseActionsParser.ParseVector3(pos[i] as string);
				Loc035Actions.Chip chip = this._chipList[i];
				// The float casts truncate, which is exact for the whole numbers written by
				// SetSavedPos.
				this.PutChipNow(chip, (int)rowCol.x, (int)rowCol.y);
			}
			// Re-marks occupancy that PutChipNow may have cleared, then rechecks the locks.
			this.CheckPlaceAll();
		}
		return result;
	}
	
	private void SetSavedPos()
	{
		ArrayList pos = new ArrayList();
		this._saved.AddEx("ChipsCurrPos", pos);
		foreach(Loc035Actions.Chip ch in this._chipList)
		{
			// One string per chip, in the order GetSavedPos applies them.
			pos.Add(ch.curCoord.row.ToFloatString() + ", " + ch.curCoord.col.ToFloatString() + ", " + BaseMouseActions.miniGameOutZ.ToFloatString());
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		this.SetSavedPos();
		miniGameSaved = this._saved;
	}

	//-------------------------------
	//всё решаем
	protected override bool DoCheckSolve()
	{
		// Solved exactly when all five middle-row locks are open.
		bool solved = this.CheckOpen() == 5;
		return(solved);
	}
	
	protected override void DoReset()
	{
		if(Stat.isDebug && myDebug)  Debug.Log("Делаем DoReset");
		foreach(Loc035Actions.Chip chip in _chipList)
		{
			if(Stat.isDebug && myDebug)  Debug.Log("newPlace != null Chip="+chip.chipObj.gameObject.name+" cur row/col " +chip.initCoord.row+" "+chip.initCoord.col);
			// CheckPlaceAll after each chip restores the occupancy PutChipNow may clear and
			// re-evaluates the locks.
			this.PutChipNow(chip, chip.initCoord.row, chip.initCoord.col);
			this.CheckPlaceAll();
		}
	}
	
	//--------------------------------------------------------
	private class zamok
	{
		/// <summary>
		/// OpenZamok always shows these two as opposites: one enabled, the other disabled.
		/// </summary>
		public ObteRia.BaseMasterInterfaceControl openObj;
		public ObteRia.BaseMasterInterfaceControl zamokObj;

		//create
		public zamok(ObteRia.BaseMasterInterfaceControl newOpen, ObteRia.BaseMasterInterfaceControl newZamok)
		{
			this.openObj = newOpen;
			this.zamokObj = newZamok;
		}
	}

	//------------
	//Color Places & Keys
	public enum cLock
	{
			/// <summary>
			/// none marks no color, and CheckOpen never treats it as a match.
			/// </summary>
			green = 0,
			red = 1,
			blue = 2,
			orange = 3,
			magneta = 4,
			none = 5,
	}
	/// <summary>
	/// Used two ways: as an absolute cell for places and chip anchors, or as an offset for chip
	/// cells. isUnlock marks a lock place or a key cell.
	/// </summary>
	public class Coord
	{
			public int row;
			public int col;
			public bool isUnlock;
			public Loc035Actions.cLock color;

			public Coord(int newR, int newC, bool newL = false, Loc035Actions.cLock newColor = Loc035Actions.cLock.none)
			{
					this.row = newR;
					this.col = newC;
					this.isUnlock = newL;
					this.color = newColor;
			}
	}

	//chip of key
	public class Chip
	{
		public ObteRia.BaseMasterInterfaceControl chipObj;
		public Loc035Actions.Coord initCoord;
		public Loc035Actions.Coord curCoord;
		//register keys in chip - отдельные замочки набора
		//TRUE - это ключи, если они находятся в правильном положении
		public List<Loc035Actions.Coord> cList = new List<Loc035Actions.Coord>();

			//create
			public Chip(BaseMasterInterfaceControl newChip, Loc035Actions.Coord newInitCrd)
			{
					this.chipObj = newChip;
					// initCoord is a fresh copy, while curCoord is the passed object that moves
					// change; DoReset returns chips to initCoord.
					this.initCoord = new Loc035Actions.Coord(newInitCrd.row, newInitCrd.col);
					this.curCoord = newInitCrd;
			}
	}

	//places for put key & put it
	public class Place
	{
		/// <summary>
		/// Chip occupying this place, or null; MoveChip keeps it in step with isEmpty.
		/// </summary>
		public Loc035Actions.Chip chip;
		public Vector3 absPos;
		public Loc035Actions.Coord curCoord;
		public bool isEmpty;

		//create 
		public Place(Vector3 newPos, Loc035Actions.Coord newRC, bool emp = false)
		{
				this.absPos = newPos;
				this.curCoord = newRC;
				this.isEmpty = emp;
		}

		public Place()
		{
				this.isEmpty = false;
		}
	}
}
