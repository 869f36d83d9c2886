/*
 * Runs a 6x6 chip-placing puzzle. Every cell belongs to a coloured region; DoAwake pins 14 fixed
 * chips into cells and collects up to 22 movable chip controls, each tagged with a colour and a
 * class. Update lets the player click a chip to pick it up and carry it with the cursor. The next
 * click snaps it to the nearest cell, swaps it with that cell's chip, or sends it back to its
 * start. PreparePutChip judges each drop against the shared _placeList and _chipList, and a
 * rejected drop flashes the offending cells. Chip positions are saved as text, and the puzzle
 * counts as solved once no cell is empty.
 */
using System; 
using System.Collections;
using ObteRia;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Парсер действий.
/// </summary>
public class Loc007Actions : MGActions
{
    /// <summary>
    /// Side length of one cell in local units. CheckPole pads the grid edges by half of it, and
    /// GetPlaceByDist uses it as the snap radius. The halving is integer division, so 45 gives 22,
    /// not 22.5.
    /// </summary>
    private int _plSize = 45;

    #region Chips

        /// <summary>
        /// Colour of a chip and of a cell's region. A chip keeps none when the first letter of its
        /// control name matches no case in DoAwake. A cell whose colour is never set keeps blue,
        /// the zero value.
        /// </summary>
        public enum Color {
            blue = 0,
            grey,
            pink,
            red,
            white,
            yellow,
            none
        }
        /// <summary>
        /// Chip class, taken from the second letter of a control name. PreparePutChip forbids two
        /// chips of the same class in one row or column.
        /// </summary>
        public enum ChClass {
            a = 0,
            c,
            k,
            p,
            t,
            y,
            none
        }

        /// <summary>
        /// One chip. chip is its control, which is null for chips made by the second constructor;
        /// DoAwake uses that constructor only for fixed chips. initPos is the starting spot that
        /// returns and resets go to. curPos is the last settled spot, read by drops, lookups and
        /// saves.
        /// </summary>
        class Chip {
            public BaseMasterInterfaceControl chip;
            public Vector3 initPos;
            public Vector3 curPos;
            public Color color;
            public ChClass chc;
            public bool isNull;

            public Chip(BaseMasterInterfaceControl ch,
                        Vector3 newPos,
                        Color curColor,
                        ChClass curChc,
                        bool curIsNull = false) {
                chip = ch;
                curPos = newPos;
                color = curColor;
                chc = curChc;
                isNull = curIsNull;
            }
            public Chip(Color curColor,
                        ChClass curChc,
                        bool curIsNull = true) {
                color = curColor;
                chc = curChc;
                isNull = curIsNull;
            }
            public void SetPos(Vector3 newPos) { 
                curPos = newPos;
                chip.gameObject.transform.localPosition = newPos;
            }
        };

        /// <summary>
        /// Every movable chip, in chipArr order minus names with no control. The saved position
        /// list is matched to chips by this index, so the order must stay stable between saving and
        /// loading.
        /// </summary>
        List<Chip> _chipList = new List<Chip>();

        /// <summary>
        /// Rows and columns of the grid. DoAwake looks up cells named A1B1 through A6B6.
        /// </summary>
        int _qcount = 6;

        /// <summary>
        /// One grid cell. obj is its control, faded in and out on errors. Pos is its local
        /// position, which drops snap to and which lookups compare with ==. isNull means empty,
        /// isFixed marks a pinned chip, and color is the region the cell belongs to.
        /// </summary>
        class Place {
            public Chip chip;
            public BaseMasterInterfaceControl obj;
            public Vector3 Pos;
            public bool isNull;
            public bool isFixed;
            public int col;
            public int row;
            public Color color;

            /// <summary>
            /// Cells start empty (isNull true) until PutChip or PutChipNow fills them. Row comes
            /// before col in the parameter list.
            /// </summary>
            public Place(BaseMasterInterfaceControl curAB,
                        Vector3 curPos,
                        int curRow,
                        int curCol,                        
                        bool curIsNull = true) {
                obj = curAB;
                Pos = curPos;
                isNull = curIsNull;
                col = curCol;
                row = curRow;
            }

            public Place(Chip newChip,
                        Vector3 curPos,
                        int curRow,
                        int curCol,                        
                        bool curIsNull = false) {
                chip = newChip;
                Pos = curPos;
                isNull = curIsNull;
                col = curCol;
                row = curRow;
            }        

            public void SetRowCol(int curRow, int curCol) {
                row = curRow;
                col = curCol;
            }

            /// <summary>
            /// Fills the cell and pins the chip when fixChip is true. A pinned cell rejects every
            /// drop in PreparePutChip.
            /// </summary>
            public void PutChip(Chip newChip, bool fixChip) {
                chip = newChip;
                isNull = false;
                isFixed = fixChip;
            }
        };

        /// <summary>
        /// All cells found in DoAwake, in row-major order from A1B1. It is shared by every lookup,
        /// the move coroutines and the solve check.
        /// </summary>
        List<Place> _placeList = new List<Place>();

    #endregion


    /// <summary>
    /// Duration in seconds of both the error fade-in in ShowError and the fade-out in HideError.
    /// </summary>
    private float _shTime = 0.6f;

    /// <summary>
    /// Control currently being carried. _chipMove tells whether the cursor is carrying it.
    /// </summary>
    private BaseMasterInterfaceControl _chip;

    bool myDebug = true;

    GameObject clone;
    bool _chipMove;

    /// <summary>
    /// The minigame's saved table. DoSetFromConfig keeps it, and SetSavedPos writes chip positions
    /// into it.
    /// </summary>
    Hashtable _saved;

    protected override void  DoOnEnable()
    {
        
    }

    protected override void  DoOnDisable()
    {
       
    }

    protected override void DoAwake()
    {
        timeBeforeLocationSolved = 7;//число секунд задержки после прохождения миниигры
        windowControl = gameObject.GetComponent<BaseWindowControl>();

        // The board is built in a fixed order: cells first, because every GetPlaceItem call below
        // needs _placeList filled, then fixed chips, then region colours, then movable chips.
        for (int i = 1; i <= _qcount; i++) {
            for (int j = 1; j <= _qcount; j++) {
                // Cell controls are named A<row>B<col>, and a missing name is skipped. Every cell
                // named in the calls below must exist, or GetPlaceItem returns -1 and indexing
                // _placeList with it throws.
                BaseMasterInterfaceControl go = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("A" + i.ToString() + "B" + j.ToString());
                if (go) {
                    Vector3 newPos = go.gameObject.transform.localPosition;
                    _placeList.Add(new Place(go, newPos, i, j));
                }
            }
        } 

        // Fourteen fixed chips, given by colour and class. Their cells are occupied from the start
        // and cannot be emptied by a drop.
        int num = GetPlaceItem(1, 1);
        _placeList[num].PutChip(new Chip(Color.pink, ChClass.p), true);
        num = GetPlaceItem(1, 4);
        _placeList[num].PutChip(new Chip(Color.red, ChClass.y), true);
        num = GetPlaceItem(2, 4);
        _placeList[num].PutChip(new Chip(Color.yellow, ChClass.c), true);
        num = GetPlaceItem(2, 6);
        _placeList[num].PutChip(new Chip(Color.pink, ChClass.p), true);
        num = GetPlaceItem(3, 1);
        _placeList[num].PutChip(new Chip(Color.pink, ChClass.c), true);
        num = GetPlaceItem(3, 2);
        _placeList[num].PutChip(new Chip(Color.white, ChClass.a), true);
        num = GetPlaceItem(3, 4);
        _placeList[num].PutChip(new Chip(Color.yellow, ChClass.t), true);
        num = GetPlaceItem(4, 3);
        _placeList[num].PutChip(new Chip(Color.white, ChClass.p), true);
        num = GetPlaceItem(4, 5);
        _placeList[num].PutChip(new Chip(Color.yellow, ChClass.y), true);
        num = GetPlaceItem(4, 6);
        _placeList[num].PutChip(new Chip(Color.grey, ChClass.a), true);
        num = GetPlaceItem(5, 1);
        _placeList[num].PutChip(new Chip(Color.blue, ChClass.k), true);
        num = GetPlaceItem(5, 3);
        _placeList[num].PutChip(new Chip(Color.white, ChClass.t), true);
        num = GetPlaceItem(6, 3);
        _placeList[num].PutChip(new Chip(Color.blue, ChClass.c), true);
        num = GetPlaceItem(6, 6);
        _placeList[num].PutChip(new Chip(Color.grey, ChClass.t), true);

        // Region colours for all 36 cells, six per colour. Cell (3,3) is set pink here and white
        // further down; the later assignment wins, so (3,3) ends in the white region.
        num = GetPlaceItem(1, 1);
        _placeList[num].color = Color.pink;
        num = GetPlaceItem(1, 2);
        _placeList[num].color = Color.pink;
        num = GetPlaceItem(1, 3);
        _placeList[num].color = Color.pink;
        num = GetPlaceItem(2, 1);
        _placeList[num].color = Color.pink;
        num = GetPlaceItem(2, 2);
        _placeList[num].color = Color.pink;
        num = GetPlaceItem(3, 1);
        _placeList[num].color = Color.pink;
        num = GetPlaceItem(3, 3);
        _placeList[num].color = Color.pink;

        num = GetPlaceItem(1, 4);
        _placeList[num].color = Color.red;
        num = GetPlaceItem(1, 5);
        _placeList[num].color = Color.red;
        num = GetPlaceItem(1, 6);
        _placeList[num].color = Color.red;
        num = GetPlaceItem(2, 5);
        _placeList[num].color = Color.red;
        num = GetPlaceItem(2, 6);
        _placeList[num].color = Color.red;
        num = GetPlaceItem(3, 6);
        _placeList[num].color = Color.red;

        num = GetPlaceItem(4, 6);
        _placeList[num].color = Color.grey;
        num = GetPlaceItem(5, 5);
        _placeList[num].color = Color.grey;
        num = GetPlaceItem(5, 6);
        _placeList[num].color = Color.grey;
        num = GetPlaceItem(6, 4);
        _placeList[num].color = Color.grey;
        num = GetPlaceItem(6, 5);
        _placeList[num].color = Color.grey;
        num = GetPlaceItem(6, 6);
        _placeList[num].color = Color.grey;

        num = GetPlaceItem(4, 1);
        _placeList[num].color = Color.blue;
        num = GetPlaceItem(5, 1);
        _placeList[num].color = Color.blue;
        num = GetPlaceItem(5, 2);
        _placeList[num].color = Color.blue;
        num = GetPlaceItem(6, 1);
        _placeList[num].color = Color.blue;
        num = GetPlaceItem(6, 2);
        _placeList[num].color = Color.blue;
        num = GetPlaceItem(6, 3);
        _placeList[num].color = Color.blue;

        num = GetPlaceItem(2, 3);
        _placeList[num].color = Color.white;
        num = GetPlaceItem(3, 2);
        _placeList[num].color = Color.white;
        num = GetPlaceItem(3, 3);
        _placeList[num].color = Color.white;
        num = GetPlaceItem(4, 2);
        _placeList[num].color = Color.white;
        num = GetPlaceItem(4, 3);
        _placeList[num].color = Color.white;
        num = GetPlaceItem(5, 3);
        _placeList[num].color = Color.white;

        num = GetPlaceItem(2, 4);
        _placeList[num].color = Color.yellow;
        num = GetPlaceItem(3, 4);
        _placeList[num].color = Color.yellow;
        num = GetPlaceItem(3, 5);
        _placeList[num].color = Color.yellow;
        num = GetPlaceItem(4, 4);
        _placeList[num].color = Color.yellow;
        num = GetPlaceItem(4, 5);
        _placeList[num].color = Color.yellow;
        num = GetPlaceItem(5, 4);
        _placeList[num].color = Color.yellow;

        // Movable chip control names. The first letter picks the colour (B blue, G grey, P pink, R
        // red, W white, Y yellow) and the second picks the class, as the two switches below decode
        // them.
        string[] chipArr = {
            "BA",
            "BP",
            "BT",
            "BY",
            "GC",
            "GK",
            "GP",
            "GY",
            "PA",
            "PK",
            "PT",
            "PY",
            "RA",
            "RC",
            "RK",
            "RT",
            "WC",
            "WK",
            "WY",
            "YA",
            "YP",
            "YK",
        };

        for (int i = 0; i < chipArr.Length; i++) {
            BaseMasterInterfaceControl go = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(chipArr[i]);
            if (go) {
                Color curColor = Color.none;
                ChClass curChc = ChClass.none;
                Vector3 newPos = go.gameObject.transform.localPosition;
                // For example, "RC" gives red and class c. A letter with no matching case leaves
                // none.
                switch (chipArr[i].Substring(0, 1)) {
                    case "B":
                        curColor = Color.blue;
                        break;
                    case "G":
                        curColor = Color.grey;
                        break;
                    case "P":
                        curColor = Color.pink;
                        break;
                    case "R":
                        curColor = Color.red;
                        break;
                    case "W":
                        curColor = Color.white;
                        break;
                    case "Y":
                        curColor = Color.yellow;
                        break;
                }
                switch (chipArr[i].Substring(1, 1)) {
                    case "A":
                        curChc = ChClass.a;
                        break;
                    case "C":
                        curChc = ChClass.c;
                        break;
                    case "K":
                        curChc = ChClass.k;
                        break;
                    case "P":
                        curChc = ChClass.p;
                        break;
                    case "T":
                        curChc = ChClass.t;
                        break;
                    case "Y":
                        curChc = ChClass.y;
                        break;
                }

                // initPos and curPos both start at the control's scene position, so a new chip
                // belongs to no cell until it is dropped or restored.
                Chip ch = new Chip(go, newPos, curColor, curChc, false);
                ch.initPos = newPos;
                ch.curPos = newPos;
                _chipList.Add(ch);
            }            
        }

        
    }

    /// <summary>
    /// Индекс фишки по контролу.
    /// </summary>
    public int GetChipItem(BaseMasterInterfaceControl chip) {
        // Linear search by reference. It returns -1 when the control is not a movable chip, and
        // Update relies on that to ignore clicks on other objects.
        int item = -1;
        for (int i = 0; i < _chipList.Count; i++) {
            if (_chipList[i].chip == chip) {
                return i;
            }
        }
        return item;
    }

    /// <summary>
    /// Индекс фишки по позиции.
    /// </summary>
    public int GetChipItem(Vector3 pos) {
        // Returns the first chip whose curPos equals pos under Unity's Vector3 ==, or -1 if none
        // does.
        int item = -1;
        for (int i = 0; i < _chipList.Count; i++) {
            if (_chipList[i].curPos == pos) {
                return i;
            }
        }
        return item;
    }

    /// <summary>
    /// Индекс ячейки по строке и столбцу.
    /// </summary>
    public int GetPlaceItem(int row, int col) {
        // Returns the first cell with that row and column, or -1 when that cell's control was not
        // found in DoAwake. Many callers index _placeList with the result without checking it.
        int item = -1;
        for (int i = 0; i < _placeList.Count; i++) {
            if (_placeList[i].row == row && _placeList[i].col == col) {
                return i;
            }
        }
        return item;
    }

    /// <summary>
    /// Ячейка выбранных координат.
    /// </summary>
    public int GetPlaceItem(Vector3 pos) {
        // Matches by position, not by nearness: a cell is found only when pos equals its Pos under
        // Unity's Vector3 ==, which allows only a tiny tolerance. This works for curPos values
        // because moves copy Pos into them; a raw cursor position usually yields -1.
        int item = -1;
        for (int i = 0; i < _placeList.Count; i++) {
            if (_placeList[i].Pos == pos) {
                return i;
            }
        }
        return item;
    }

    /// <summary>
    /// Положить фишку в ячейку.
    /// </summary>
    IEnumerator PutChip(Chip fchip, Place fpl, Chip schip, Place spl) {
        // Swap. fchip is the dragged chip going to fpl, and schip is the chip already in fpl.
        // schip goes to spl, or back to its initPos when spl is null because the dragged chip came
        // from outside the grid.
        float tmMove = 0.3f;

        GameObject fgoChip = fchip.chip.gameObject;
        Vector3 fnewPos = fpl.Pos;

        GameObject sgoChip = schip.chip.gameObject;
        Vector3 snewPos = schip.initPos;
        if (spl != null) {
            snewPos = spl.Pos;
        }

        // Both tweens run together for tmMove seconds. The extra 0.01 s in the wait lets them
        // finish before the bookkeeping.
        iTween.MoveTo(fgoChip, iTween.Hash(
            "name", fgoChip.name,
            "isLocal", true,
            "position", (Vector3)fnewPos,
            "easetype", iTween.EaseType.linear,
            "time", tmMove
            ));

        iTween.MoveTo(sgoChip, iTween.Hash(
            "name", sgoChip.name,
            "isLocal", true,
            "position", (Vector3)snewPos,
            "easetype", iTween.EaseType.linear,
            "time", tmMove
            ));

        yield return new WaitForSeconds(tmMove + 0.01f);

        // Cells are looked up after the wait by their chip references: foldpl is the dragged
        // chip's old cell and soldpl is fpl. Cross-assigning them completes the swap, and isNull
        // needs no change because both cells stay occupied. When foldpl is null, only fpl is
        // updated and schip is left with no cell.
        Place foldpl = GetPlaceByChip(fchip);
        Place soldpl = GetPlaceByChip(schip);
        fchip.curPos = fnewPos;
        if (foldpl != null) {
            foldpl.chip = schip;
        }
        if (soldpl != null) {
            soldpl.chip = fchip;
        }
        schip.curPos = snewPos;
        // Each completed move is saved, then the solve check runs on the updated cells.
        SaveToConfig();

        CheckSolve();
    }

    /// <summary>
    /// Положить фишку в ячейку.
    /// </summary>
    IEnumerator PutChip(Chip chip, Place pl) {
        // Moves a chip into an empty cell, or back into its own cell.
        float tmMove = 0.3f;

        GameObject goChip = chip.chip.gameObject;
        Vector3 newPos = pl.Pos;

        iTween.MoveTo(goChip, iTween.Hash(
            "name", goChip.name,
            "isLocal", true,
            "position", (Vector3)newPos,
            "easetype", iTween.EaseType.linear,
            "time", tmMove
            ));

        yield return new WaitForSeconds(tmMove + 0.01f);

        chip.curPos = newPos;
        // The old cell is cleared before the new one is filled. When pl is the chip's own cell,
        // oldpl is pl, and the last two assignments leave it occupied again. A chip coming from
        // its start spot has no old cell.
        Place oldpl = GetPlaceByChip(chip);
        if (oldpl != null) {
            oldpl.isNull = true;
            oldpl.chip = null;
        }
        pl.isNull = false;
        pl.chip = chip;
        SaveToConfig();

        CheckSolve();
    }

    /// <summary>
    /// Положить фишку в ячейку.
    /// </summary>
    IEnumerator PutChip(BaseMasterInterfaceControl chip, Vector3 newPos, float tmMove = 0.3f) {
        // Animated move to any local position, used for returns, reset and the final layout. Cell
        // bookkeeping happens in PutChipNow once the tween time has passed.
        iTween.MoveTo(chip.gameObject, iTween.Hash(
            "name", chip.gameObject.name,
            "isLocal", true,
            "position", (Vector3)newPos,
            "easetype", iTween.EaseType.linear,
            "time", tmMove
            ));

        yield return new WaitForSeconds(tmMove + 0.01f);

        PutChipNow(chip, newPos);

        CheckSolve();
    }

    void PutChipNow(BaseMasterInterfaceControl chip, Vector3 newPos) {
        // Moves the control instantly and updates cells by position. The cell at the chip's last
        // curPos is flagged empty unless the chip stays put, and the cell at newPos, if there is
        // one, takes the chip. Only isNull is set on the old cell, so its chip field can still
        // point here; PreparePutChip therefore tests isNull too. The control must be in _chipList,
        // because an index of -1 is not checked.
        chip.gameObject.transform.localPosition = newPos;
        Chip ucp = _chipList[GetChipItem(chip)];
        Vector3 lastPos = ucp.curPos;
        int lpos = GetPlaceItem(lastPos);
        if (lpos > -1) {
            Place lastpl = _placeList[lpos];
            if(newPos != lastPos)
                lastpl.isNull = true;
        }
        int cpos = GetPlaceItem(newPos);
        if (cpos > -1) {
            Place nwpl = _placeList[cpos];
            nwpl.chip = ucp;
            nwpl.isNull = false;
        }
        ucp.curPos = newPos;
    }

    /// <summary>
    /// Проверка, что позиция внутри игрового поля.
    /// </summary>
    public bool CheckPole(Vector3 Pos) {
        // Bounding box of the grid, taken from the centres of cells (1,1), (1,6) and (6,1) and
        // padded by _plSize / 2 = 22 units. Row 1 is taken as the top, row 6 as the bottom, column
        // 1 as left and column 6 as right. For example, with (1,1) at (-100, 100), minX = -122 and
        // maxY = 122. The z value is ignored, and those three cells must exist.
        bool rslt = false;
        int pos = GetPlaceItem(1, 1);
        float minX = _placeList[pos].Pos.x - _plSize / 2;
        float maxY = _placeList[pos].Pos.y + _plSize / 2;
        pos = GetPlaceItem(1, 6);
        float maxX = _placeList[pos].Pos.x + _plSize / 2;
        pos = GetPlaceItem(6, 1);
        float minY = _placeList[pos].Pos.y - _plSize / 2;

        float curX = Pos.x;
        float curY = Pos.y;

        if (curX >= minX &&
            curX <= maxX &&
            curY >= minY &&
            curY <= maxY) {
            rslt = true;
        }
        return rslt;
    }

    IEnumerator ShowError(List<Place> erList) {
        // Fades in the control of each listed cell over _shTime, waits, then starts HideError to
        // fade them out again. The inner loop keeps only cells that are in _placeList, compared by
        // reference.
        foreach (Place pl in erList) {
            foreach (Place curp in _placeList) {
                if (pl == curp) {
                    Sprt.FadeShow(curp.obj.gameObject, true, 1f, _shTime, false, true);
                }
            }
        }

        yield return new WaitForSeconds(_shTime + 0.01f);

        StartCoroutine(HideError(erList));
    }

    IEnumerator HideError(List<Place> erList) {
        foreach (Place pl in erList) {
            foreach (Place curp in _placeList) {
                if (pl == curp) {
                    Sprt.FadeShow(curp.obj.gameObject, false, 1f, _shTime, false, true);
                }
            }
        }
        yield return new WaitForSeconds(_shTime + 0.01f);
    }

    /// <summary>
    /// поиск ячейки по фишке.
    /// </summary>
    Place GetPlaceByChip(Chip chip) {
        // Returns the first cell whose chip field is this chip, by reference, or null. It does not
        // check isNull, so it can return a cell that PutChipNow flagged empty but left pointing at
        // the chip.
        Place pl = null;
        foreach (Place curpl in _placeList) {
            if (curpl.chip == chip) {
                return curpl;
            }
        }
        return pl;
    }

    /// <summary>
    /// Расчёт фишки в ячейки.
    /// </summary>
    List<Place> PreparePutChip(Chip chip, Place pl) {
        // Returns the cells that make dropping chip into pl illegal; an empty list means the drop
        // is legal. Rules are checked in order, and the first rule that fails returns alone.
        List<Place> errors = new List<Place>();
        // A pinned cell rejects every chip, and only pl itself is reported.
        if (pl.isFixed) {
            if (Stat.isDebug && myDebug) Debug.Log("добавили pl.isFixed");
            errors.Add(pl);
            return errors;            
        }
        else {
            // Wrong region: every cell of pl's region is reported, so the whole region flashes.
            // For example, a blue chip dropped on (1,4) returns the six red cells.
            if (pl.color != chip.color) {
                if (Stat.isDebug && myDebug) Debug.Log("pl.color != chip.color");
                foreach (Place curpl in _placeList) {
                    if (curpl.color == pl.color) {
                        errors.Add(curpl);
                    }
                }
                return errors;
            }
            // Class rule: any other occupied cell in pl's row or column whose chip has the same
            // class is reported. The board is read as it stands before the move, so in a swap both
            // chips are still in their old cells when this runs.
            foreach (Place curpl in _placeList) {
                if (curpl.chip != null && !curpl.isNull) {
                    if (curpl.chip != chip && !curpl.isNull) {
                        if ((curpl.col == pl.col && curpl.chip.chc == chip.chc)
                            || (curpl.row == pl.row && curpl.chip.chc == chip.chc)) {
                            errors.Add(curpl);
                        }
                    }
                }
            }
        }
        return errors;
    }   

    /// <summary>
    /// Поиск ближайшей ячейки.
    /// </summary>
    Place GetPlaceByDist(Vector2 Pos) {
        // Finds the nearest cell centre in x and y, accepted only if it is strictly closer than
        // _plSize. A drop 30 units from the nearest centre snaps there, while one 45 or more from
        // every centre gives null. On a tie, the earlier cell in _placeList is kept.
        Place rslt = null;
        float minDist = _plSize;
        foreach (Place pl in _placeList) {
            float curDist = Vector2.Distance(new Vector2(pl.Pos.x, pl.Pos.y), new Vector2(Pos.x, Pos.y));
            if (curDist < minDist) {
                minDist = curDist;
                rslt = pl;
            }
        }
        return rslt;
    }

    public void Update() {
        // While a chip is carried, it follows the cursor every frame. Cur.worldPos is turned into
        // this object's local space, the same space as cell and chip positions. Assigning the
        // Vector2 to localPosition sets z to 0.
        if (_chipMove) {
            Vector2 CurPosBoard = Cur.worldPos;
            CurPosBoard = gameObject.transform.InverseTransformPoint(CurPosBoard);

            if (_chip) {
                _chip.gameObject.transform.localPosition = CurPosBoard;
            }
        }

        // если отпустили карточку
        if (Input.GetMouseButtonDown(0) && _chipMove) {
            // Picking up and dropping each take a fresh click, not a held button: the first click
            // picks a chip up in the else branch, and the next click drops it here. On this frame
            // the chip has already been moved to the cursor by the block above.
            Vector2 CurPosBoard = Cur.worldPos;
            CurPosBoard = gameObject.transform.InverseTransformPoint(CurPosBoard);
            int item = GetChipItem(_chip);
            if (item < 0) return;
            Chip chip = _chipList[GetChipItem(_chip)];
            // Dropped outside the grid: every cell holding this chip is emptied, and the chip is
            // animated back to its start.
            if (!CheckPole(CurPosBoard)) {
                foreach (Place pl in _placeList) {
                    if (!pl.isNull && pl.chip == chip) {
                        pl.isNull = true;
                        pl.chip = null;
                    }
                }
                chip.curPos = chip.initPos;
                StartCoroutine(PutChip(chip.chip, chip.curPos, 0.3f));
            } else {
                // Inside the grid, the chip snaps to the nearest cell. If no cell is within
                // _plSize, no move starts, and the chip stays where it was released with curPos
                // unchanged.
                Place pl = GetPlaceByDist(CurPosBoard);
                if (pl != null) {
                    List<Place> errors = new List<Place>();
                    // The target holds a different chip, so this is a swap. When the dragged chip
                    // sits in a cell, both directions must be legal: the dragged chip into pl,
                    // then the other chip into plCur. The second check runs only if the first
                    // found no errors.
                    if (!pl.isNull && pl.chip != chip) {                        
                        if (Stat.isDebug && myDebug) Debug.Log("попали в !pl.isNull && pl.chip != _chipList[item]");
                        Chip chipMove = chip;
                        Place plMove = pl;
                        Chip fchipMove = pl.chip;
                        Place plCur = GetPlaceByChip(chip);
                        if (plCur != null) {
                            errors.AddRange(
                                    PreparePutChip(chip, pl).ToArray()
                                );
                            if (errors.Count == 0 && Stat.isDebug && myDebug) Debug.Log("попали в 1-й этаж errors.Count=" + errors.Count);
                            if (errors.Count == 0)
                                errors.AddRange(
                                    PreparePutChip(pl.chip, plCur).ToArray()
                                );
                            if (errors.Count == 0 && Stat.isDebug && myDebug) Debug.Log("попали в 2-й этаж errors.Count=" + errors.Count);
                            if (errors.Count == 0) {
                                StartCoroutine(PutChip(chipMove, plMove, fchipMove, plCur));
                            }
                        }
                        else {
                            // The dragged chip comes from outside the grid, so only its own drop
                            // is checked, and the displaced chip goes back to its start.
                            errors.AddRange(
                                    PreparePutChip(chip, pl).ToArray()
                                );
                            if (errors.Count == 0) {
                                StartCoroutine(PutChip(chipMove, plMove, fchipMove, null));
                            }
                        }
                    }
                    else {
                        // Empty target, or the chip's own cell: a plain move.
                        errors.AddRange(
                                    PreparePutChip(chip, pl).ToArray()
                                );
                        if (errors.Count == 0) {
                            StartCoroutine(PutChip(chip, pl));
                        }
                    }
                    // On any error the cells flash, a sound plays, and the chip returns to curPos,
                    // its last settled spot, which is either a cell or its start.
                    if (errors.Count > 0) {
                        StartCoroutine(ShowError(errors));
                        SoundMgr.PlaySound(null, windowControl.iName + "/PutChipWrong", false, false, 999, false);
                        StartCoroutine(PutChip(chip.chip, chip.curPos, 0.3f));
                    }
                    
                }
            }
            // Carrying ends even when nothing moved. This save records curPos values as they are
            // now, because the coroutines started above update them only after their tweens.
            _chipMove = false;
            SaveToConfig();
        }
        //если схватили карточку
        else if (Input.GetMouseButtonDown(0) && !_chipMove) {
            // A chip is picked up only when the ray hits exactly one collider. The hit object's
            // name, upper-cased, must name a control in _chipList, so cell controls and fixed
            // chips, which have no control there, are ignored.
            Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);

            RaycastHit[] hits;
            hits = Physics.RaycastAll(ray);
            List<RaycastHit> hs = new List<RaycastHit>(hits.Length);
            hs.AddRange(hits);
            if (hs.Count == 1) {
                string res = hs[0].transform.gameObject.name;
                if (Stat.isDebug && myDebug) Debug.Log("Под курсором мыши =" + res);

                BaseMasterInterfaceControl bmic = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(res.ToUpper());
                if (bmic) {
                    int item = GetChipItem(bmic);
                    if (item > -1) {
                        _chip = bmic;
                        _chipMove = true;
                    }
                }
            }
        }
    }
    
    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
        // Keeps the saved table for later saves and, when there is one, moves the chips straight
        // to their stored spots.
        if (miniGameSaved != null) {
            _saved = miniGameSaved;
            GetSavedPos();
        } 
    }

    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {                   
            // Writes the current chip positions into _saved.
            SetSavedPos();
            miniGameSaved = _saved;
    }

    /// <summary>
    /// Проверяем решенность головоломки.
    /// </summary>
    protected override bool DoCheckSolve()
    {
        // Solved as soon as no cell is empty. Colour and class rules are not rechecked here, since
        // Update checks every drop. An empty _placeList counts as solved.
        bool rslt = true;
        foreach (Place pl in _placeList) {
            if (pl.isNull) {
                rslt = false;
            }
        }
        return rslt;
    }

    /// <summary>
    /// Верстка из конфига ини.
    /// </summary>        
    private bool GetSavedPos() {
        // Entry i of ChipsCurrPos is applied to _chipList[i], so the stored order must match
        // _chipList. A stored list longer than _chipList would index past its end. Chips move
        // instantly through PutChipNow, which also refills the cells at those positions. The
        // method returns false on every path.
        bool returnValue = false;
        if (_saved.Contains("ChipsCurrPos")) {
            ArrayList positions = _saved["ChipsCurrPos"] as ArrayList;
            for (int i = 0; i < positions.Count; i++) {
                Vector3 newPos = BaseActionsParser.ParseVector3(positions[i] as string);
                PutChipNow(_chipList[i].chip, newPos);
            }
        }      
        return returnValue;
    }

    /// <summary>
    /// сохранить в словарь позиции чипов.
    /// </summary>
    private void SetSavedPos() {
        // Stores each chip's curPos as "x, y, z" text in _chipList order, the form GetSavedPos
        // hands to ParseVector3.
        ArrayList positions = new ArrayList();
        _saved.AddEx("ChipsCurrPos", positions);

        for (int i = 0; i < _chipList.Count; i++) {
            positions.Add(_chipList[i].curPos.x.ToFloatString() + ", " + _chipList[i].curPos.y.ToFloatString() + ", " + _chipList[i].curPos.z.ToFloatString());
        }
    }

    protected override void DoReset()
    {
        // Animates every movable chip back to its start; as each arrives, PutChipNow empties the
        // cell it left. Fixed chips are not in _chipList and stay where they are.
        foreach (Chip ch in _chipList) {
            StartCoroutine(PutChip(ch.chip, ch.initPos, 0.3f));
        }
    }
    
    Vector3 GetPosForChip(Chip chip) {
        // Gives the solution cell for each of the 22 colour and class pairs named in chipArr, so
        // every movable chip has exactly one target. Together with the 14 fixed chips, these fill
        // all 36 cells. A pair with no rule, or a cell that is missing, gives the zero vector.
        Vector3 rslt = new Vector3(0,0,0);
        if (chip.color == Color.pink && chip.chc == ChClass.k) {
            int i = GetPlaceItem(1, 2);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.pink && chip.chc == ChClass.a) {
            int i = GetPlaceItem(1, 3);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.red && chip.chc == ChClass.t) {
            int i = GetPlaceItem(1, 5);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.red && chip.chc == ChClass.c) {
            int i = GetPlaceItem(1, 6);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.pink && chip.chc == ChClass.y) {
            int i = GetPlaceItem(2, 1);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.pink && chip.chc == ChClass.t) {
            int i = GetPlaceItem(2, 2);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.white && chip.chc == ChClass.k) {
            int i = GetPlaceItem(2, 3);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.red && chip.chc == ChClass.a) {
            int i = GetPlaceItem(2, 5);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.white && chip.chc == ChClass.y) {
            int i = GetPlaceItem(3, 3);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.yellow && chip.chc == ChClass.p) {
            int i = GetPlaceItem(3, 5);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.red && chip.chc == ChClass.k) {
            int i = GetPlaceItem(3, 6);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.blue && chip.chc == ChClass.t) {
            int i = GetPlaceItem(4, 1);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.white && chip.chc == ChClass.c) {
            int i = GetPlaceItem(4, 2);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.yellow && chip.chc == ChClass.k) {
            int i = GetPlaceItem(4, 4);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.blue && chip.chc == ChClass.p) {
            int i = GetPlaceItem(5, 2);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.yellow && chip.chc == ChClass.a) {
            int i = GetPlaceItem(5, 4);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.grey && chip.chc == ChClass.c) {
            int i = GetPlaceItem(5, 5);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.grey && chip.chc == ChClass.y) {
            int i = GetPlaceItem(5, 6);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.blue && chip.chc == ChClass.a) {
            int i = GetPlaceItem(6, 1);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.blue && chip.chc == ChClass.y) {
            int i = GetPlaceItem(6, 2);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.grey && chip.chc == ChClass.p) {
            int i = GetPlaceItem(6, 4);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        if (chip.color == Color.grey && chip.chc == ChClass.k) {
            int i = GetPlaceItem(6, 5);
            if (i > -1) {
                rslt = _placeList[i].Pos;
            }
        }
        return rslt;
    }

    protected override void DoFinalMove()
    {
        // Sends every movable chip to its solution cell over 0.8 s. The unlock action is called as
        // soon as the coroutines start, not after they finish.
        foreach (Chip ch in _chipList) {
            StartCoroutine(PutChip(ch.chip, GetPosForChip(ch), 0.8f));
        }
        windowControl.CallAction("ActionStartUnlock");
    }
}
