/*
 * Runs a two-stage sliding puzzle on a 7 by 7 grid: a click on a control named by a direction
 * letter and a digit shifts every chip in that row or column one cell, and a chip pushed past the
 * edge wraps to the far side while a fake chip slides out. After each shift's tween, the active
 * stage's nine target cells are checked. Solving stage one plays a plane fly-over, then moves the
 * chips to the stage-two layout from ChipsInitPos2; solving stage two blinks Lamp2 and shows
 * HandleGo. Chip cells and both stage flags are kept in the saved Hashtable and restored by
 * DoSetFromConfig, which may restart an interrupted fly-over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

public class Loc019Actions : MGActions
{
    /// <summary>
    /// Distance in local units between neighbouring cell centres; GetXY and GetXYPlane step by it,
    /// while their half-cell offset comes from the plane width divided by seven.
    /// </summary>
    float _csize = 64;

    static Dictionary<string, int> mf;

    /// <summary>
    /// Grid cell as row and column, counted from 1 on the field; used for target lists and the
    /// stage-two start layout.
    /// </summary>
    class coord
    {
        public int row, col;

        public coord(int r, int c) 
        {
            row = r;
            col = c;
        }
    }

    /// <summary>
    /// Pairs a chip control with its logical cell, which decides where PutChip and PutChipNow place
    /// it and what the stage checks compare; row or column 0 and 8 are off-field cells used only
    /// while wrapping.
    /// </summary>
    class Chip 
    {
        public int col, row;

        public BaseMasterInterfaceControl chip;

        public Chip(BaseMasterInterfaceControl ch)
        {
            chip = ch;
        }

        public Chip(BaseMasterInterfaceControl ch, int curRow, int curCol)
        {
            chip = ch;
            row = curRow;
            col = curCol;
        }

        public void SetPos(int curRow, int curCol)
        {
            row = curRow;
            col = curCol;
        }
    }

    /// <summary>
    /// _solved1 switches the checks and DoReset from stage one to stage two; _planeMoved is true
    /// only while PlaneMove runs, so a save taken during the fly-over makes GetSavedPos start it
    /// again.
    /// </summary>
    bool _solved1, _planeMoved;

    /// <summary>
    /// Local target position of the fly-over plane and its tween duration in seconds; PlaneMove
    /// sets the duration to 5 again before using it.
    /// </summary>
    float _xPlane = 513.5f, _yPlane = 435.5f, _zPlane = 834, _ptime = 5f;

    const int _qcount = 9; // количество фишек
    /// <summary>
    /// _qup and _qdown are the first and last index in both directions; _qup - 1 and _qdown + 1 are
    /// the off-field cells a wrapping chip passes through.
    /// </summary>
    const int _qup = 1; // уровень 
    const int _qdown = 7; // уровень

    /// <summary>
    /// Single extra chip used only for the wrap animation: it copies the leaving chip's cell and
    /// slides off the field while the real chip enters from the opposite side.
    /// </summary>
    Chip _fakechip;
    Chip[] _chips;

    BaseMasterInterfaceControl _Answer1, _Answer2, _hole1, _hole2, _hole3, _lamp1, _lamp2, _plane, _planeMove, _handleGo, _animHandle, _exit;

    /// <summary>
    /// Table received in DoSetFromConfig; loads, saves and DoReset all read or write it in place,
    /// so it has to be set before the first save.
    /// </summary>
    Hashtable _saved;

    /// <summary>
    /// PlaneMove indexes _chips with _qcount, so both counts stay at 9, matching the controls Chip1
    /// to Chip9 looked up in DoAwake.
    /// </summary>
    int _chipCount = 9;

    /// <summary>
    /// Cleared when a shift moves at least one chip and set again after that shift's wait and stage
    /// check, so clicks during an animation are ignored.
    /// </summary>
    bool canPress = true;

    bool myDebug = true;

    /// <summary>
    /// Stage-two start cells, filled from ChipsInitPos2 in GetSavedPos; PlaneMove reads entries 0
    /// to 8 by chip index, so it needs at least nine.
    /// </summary>
    List<coord> arrCordL2;

    /// <summary>
    /// Duration of one shift tween and of the wait before the stage check.
    /// </summary>
    float _tmMove = 0.6f;

    /// <summary>
    /// Converts a cell to local x, y: the origin is the top-left corner of _plane's renderer
    /// bounds, the first centre lies half of width / 7 inside it, each further cell adds _csize,
    /// and 2 is taken off both axes. For a plane 448 wide at x 0, column 1 gives -224 + 32 - 2 =
    /// -194 and column 7 gives -194 + 6 * 64 = 190; column 0 or 8 lands one step outside the field.
    /// </summary>
    void GetXY(int row, int col, out float x, out float y)
    {
        Vector3 size = _plane.gameObject.renderer.bounds.size;
        Vector3 planeP = _plane.gameObject.transform.localPosition;

        // Левый Верхний - Точка начала координат 
        Vector3 startPos = new Vector3(planeP.x - size.x / 2, planeP.y + size.y / 2, planeP.z);

        float partSize = size.x / 7;

        // Расстояние между centrами по X, Y
        x = startPos.x + partSize / 2 + _csize * (col - 1) - 2;
        y = startPos.y - partSize / 2 - _csize * (row - 1) - 2;
    }

    /// <summary>
    /// Clicks on the direction controls reach ChipMouseDown as a message on this object; the
    /// listener is removed again in DoOnDisable.
    /// </summary>
    protected override void DoOnEnable()
    {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }

    protected override void DoOnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }

    /// <summary>
    /// Finds each control by name, builds the chips Chip1 to Chip9 with row and column still 0, and
    /// parks the fake chip at cell 0, 0, outside the field.
    /// </summary>
    protected override void DoAwake()
    {
        timeBeforeLocationSolved = 1f;

        _Answer1 = windowControl.GetInterfaceControl("Answer1") as BaseMasterInterfaceControl;

        _Answer2 = windowControl.GetInterfaceControl("Answer2") as BaseMasterInterfaceControl;

        _lamp1 = windowControl.GetInterfaceControl("Lamp1") as BaseMasterInterfaceControl;

        _lamp2 = windowControl.GetInterfaceControl("Lamp2") as BaseMasterInterfaceControl;

        _hole1 = windowControl.GetInterfaceControl("Hole1") as BaseMasterInterfaceControl;

        _hole2 = windowControl.GetInterfaceControl("Hole2") as BaseMasterInterfaceControl;

        _hole3 = windowControl.GetInterfaceControl("Hole3") as BaseMasterInterfaceControl;

        _planeMove = windowControl.GetInterfaceControl("PlaneMove") as BaseMasterInterfaceControl;

        _plane = windowControl.GetInterfaceControl("Plane") as BaseMasterInterfaceControl;

        _handleGo = windowControl.GetInterfaceControl("HandleGo") as BaseMasterInterfaceControl;

        _animHandle = windowControl.GetInterfaceControl("AnimHandle") as BaseMasterInterfaceControl;

        _fakechip = new Chip(windowControl.GetInterfaceControl("FakeChip") as BaseMasterInterfaceControl);

        _chips = new Chip[_chipCount];
        for (int i = 0; i < _chipCount; i++)
        {
            int id = i + 1;
            _chips[i] = new Chip(windowControl.GetInterfaceControl("Chip" + id) as BaseMasterInterfaceControl);
        }

        _fakechip.SetPos(0, 0);

        PutChipNow(_fakechip);

        // Shows the fake chip only while Answer1 or Answer2 is enabled; CheckSecond and
        // DoQuickSolve hide the Answers together with the fake chip.
        if (_Answer1.interfaceEnabled || _Answer2.interfaceEnabled)
        {
            _fakechip.chip.ChangeEnabled(true, true, false, true, true);
        }
    }

    /// <summary>
    /// Stage-one targets: the 3 by 3 block of rows 3 to 5 and columns 4 to 6, nine cells, one per
    /// chip.
    /// </summary>
    void GetCheckList1(List<coord> list)
    {
        for (int i = 3; i < 6; i++)
        {
            for (int j = 4; j < 7; j++)
            {
                coord c = new coord(i, j);
                list.Add(c);
            }
        }
    }

    /// <summary>
    /// Stage-two targets: nine fixed cells, as many as there are chips, so every chip has to sit on
    /// one of them.
    /// </summary>
    void GetCheckList2(List<coord> list)
    {
        coord c = new coord(3, 1);
        list.Add(c);

        c = new coord(3, 2);
        list.Add(c);

        c = new coord(4, 1);
        list.Add(c);

        c = new coord(4, 2);
        list.Add(c);

        c = new coord(4, 4);
        list.Add(c);

        c = new coord(6, 2);
        list.Add(c);

        c = new coord(6, 3);
        list.Add(c);

        c = new coord(7, 2);
        list.Add(c);

        c = new coord(7, 3);
        list.Add(c);
    }

    /// <summary>
    /// Tweens the chip to its cell's local position over time seconds with ease-in-sine, the tween
    /// named after the object and z fixed at 835.
    /// </summary>
    void PutChip(Chip curChip, float time = 0)
    {
        float x, y;
        GetXY(curChip.row, curChip.col, out x, out y);

        iTween.MoveTo(curChip.chip.gameObject, iTween.Hash(
          "name", curChip.chip.gameObject.name,
          "isLocal", true,
          "position", new Vector3(x, y, 835),
          "easetype", iTween.EaseType.easeInSine,
          "time", time));

        if (Stat.isDebug && myDebug)
            Debug.Log(curChip.chip.gameObject.name + ": " + x + ", " + y);
    }

    /// <summary>
    /// Same placement as PutChip without a tween; used for loads, resets and to put a wrapping chip
    /// on its off-field start cell before its tween.
    /// </summary>
    void PutChipNow(Chip curChip)
    {
        float x, y;
        GetXY(curChip.row, curChip.col, out x, out y);
        curChip.chip.gameObject.transform.localPosition = new Vector3(x, y, 835);
    }

    /// <summary>
    /// Shifts every chip in column col one row down, wrapping row 7 to row 1. Example in column 3:
    /// a chip at row 7 puts the fake chip at (7, 3) and tweens it to row 8, while the real chip
    /// snaps to row 0 and tweens to row 1; a chip at row 4 just tweens to row 5. All tweens start
    /// together and share one wait.
    /// </summary>
    IEnumerator MoveChipsDown(int col)
    {
        // Started only if not already playing, so a repeat click during the sound does not stack
        // it.
        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PressBtn"))
        {
            SoundMgr.PlaySound(null, windowControl.iName + "/PressBtn", false);
        }

        bool hasChips = false;

        float curTime = _tmMove;

        for (int i = 0; i < _chipCount; i++)
        {
            if (_chips[i].col == col)
            {
                int row = _chips[i].row + 1;

                canPress = false;

                hasChips = true;

                if (row > _qdown)
                {

                    // The fake chip takes the leaving chip's current cell, is shown, and slides
                    // one row further to row 8.
                    _fakechip.SetPos(_chips[i].row, _chips[i].col);
                    PutChipNow(_fakechip);
                    _fakechip.chip.ChangeEnabled(true, true, false, true, true);
                    _fakechip.row = _qdown + 1;

                    PutChip(_fakechip, _tmMove);

                    // Snapping to row 0 first makes the real chip enter from above the field
                    // instead of sliding back across it.
                    _chips[i].row = 0;
                    PutChipNow(_chips[i]);
                    _chips[i].row = _qup;

                    PutChip(_chips[i], _tmMove);
                }
                else
                {
                    _chips[i].SetPos(row, col);

                    PutChip(_chips[i], _tmMove);
                }


                // Reached once per moved chip, but the sound starts only when not already playing,
                // so a shift plays it once.
                if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/MoveChip"))
                {
                    SoundMgr.PlaySound(null, windowControl.iName + "/MoveChip", false);
                }
            }
        }

        // A line with no chips skips the wait and never clears canPress, but the stage check below
        // still runs.
        if (!hasChips)
        {
            curTime = 0;
        }

        yield return new WaitForSeconds(curTime);

        // _solved1 selects which target list is checked; CheckFist may set it and start the
        // fly-over.
        if (!_solved1)
        {
            CheckFist();
        }
        else
        {
            CheckSecond();
        }

        canPress = true;
    }

    /// <summary>
    /// Mirror of MoveChipsDown: chips in column col move one row up, and a chip at row 1 wraps to
    /// row 7, the fake chip leaving to row 0 and the real chip entering from row 8.
    /// </summary>
    IEnumerator MoveChipsUp(int col)
    {
        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PressBtn"))
        {
            SoundMgr.PlaySound(null, windowControl.iName + "/PressBtn", false);
        }

        bool hasChips = false;

        float curTime = _tmMove;

        for (int i = 0; i < _chipCount; i++)
        {
            if (_chips[i].col == col)
            {
                int row = _chips[i].row - 1;

                canPress = false;

                hasChips = true;

                if (row < _qup)
                {

                    _fakechip.SetPos(_chips[i].row, _chips[i].col);
                    PutChipNow(_fakechip);
                    _fakechip.chip.ChangeEnabled(true, true, false, true, true);
                    _fakechip.row = _qup - 1;

                    PutChip(_fakechip, _tmMove);

                    _chips[i].row = _qdown + 1;
                    PutChipNow(_chips[i]);
                    _chips[i].row = _qdown;

                    PutChip(_chips[i], _tmMove);
                }
                else
                {
                    _chips[i].SetPos(row, col);

                    PutChip(_chips[i], _tmMove);
                }


                if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/MoveChip"))
                {
                    SoundMgr.PlaySound(null, windowControl.iName + "/MoveChip", false);
                }
            }
        }

        if (!hasChips)
        {
            curTime = 0;
        }

        yield return new WaitForSeconds(curTime);

        if (!_solved1)
        {
            CheckFist();
        }
        else
        {
            CheckSecond();
        }

        canPress = true;
    }

    /// <summary>
    /// Same scheme along row row: columns grow by one, column 7 wraps to 1, the fake chip leaves to
    /// column 8 and the real chip enters from column 0.
    /// </summary>
    IEnumerator MoveChipsRight(int row)
    {
        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PressBtn"))
        {
            SoundMgr.PlaySound(null, windowControl.iName + "/PressBtn", false);
        }

        bool hasChips = false;

        float curTime = _tmMove;

        for (int i = 0; i < _chipCount; i++)
        {
            if (_chips[i].row == row)
            {
                int col = _chips[i].col + 1;


                canPress = false;

                hasChips = true;

                if (col > _qdown)
                {

                    _fakechip.SetPos(_chips[i].row, _chips[i].col);
                    PutChipNow(_fakechip);
                    _fakechip.chip.ChangeEnabled(true, true, false, true, true);
                    _fakechip.col = _qdown + 1;

                    PutChip(_fakechip, _tmMove);

                    _chips[i].col = 0;
                    PutChipNow(_chips[i]);
                    _chips[i].col = _qup;

                    PutChip(_chips[i], _tmMove);
                }
                else
                {
                    _chips[i].SetPos(row, col);

                    PutChip(_chips[i], _tmMove);
                }


                if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/MoveChip"))
                {
                    SoundMgr.PlaySound(null, windowControl.iName + "/MoveChip", false);
                }
            }
        }

        if (!hasChips)
        {
            curTime = 0;
        }

        yield return new WaitForSeconds(curTime);

        if (!_solved1)
        {
            CheckFist();
        }
        else
        {
            CheckSecond();
        }

        canPress = true;
    }


    /// <summary>
    /// Along row row, columns drop by one; column 1 wraps to 7, the fake chip leaves to column 0
    /// and the real chip enters from column 8.
    /// </summary>
    IEnumerator MoveChipsLeft(int row)
    {
        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PressBtn"))
        {
            SoundMgr.PlaySound(null, windowControl.iName + "/PressBtn", false);
        }

        bool hasChips = false;

        float curTime = _tmMove;

        for (int i = 0; i < _chipCount; i++)
        {
            if (_chips[i].row == row)
            {
                int col = _chips[i].col - 1;

                canPress = false;

                hasChips = true;

                if (col < _qup)
                {

                    _fakechip.SetPos(_chips[i].row, _chips[i].col);
                    PutChipNow(_fakechip);
                    _fakechip.chip.ChangeEnabled(true, true, false, true, true);
                    _fakechip.col = _qup - 1;

                    PutChip(_fakechip, _tmMove);

                    _chips[i].col = _qdown + 1;
                    PutChipNow(_chips[i]);
                    _chips[i].col = _qdown;

                    PutChip(_chips[i], _tmMove);
                }
                else
                {
                    _chips[i].SetPos(row, col);

                    PutChip(_chips[i], _tmMove);
                }

                if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/MoveChip"))
                {
                    SoundMgr.PlaySound(null, windowControl.iName + "/MoveChip", false);
                }
            }
        }

        if (!hasChips)
        {
            curTime = 0;
        }

        yield return new WaitForSeconds(curTime);


        if (!_solved1)
        {
            CheckFist();
        }
        else
        {
            CheckSecond();
        }

        canPress = true;
    }

    /// <summary>
    /// Decodes the sender's name: the first character picks the direction and the second, a single
    /// digit, gives the column for B and T or the row for L and R, so B3 shifts column 3 down and
    /// L5 shifts row 5 left. Convert.ToInt32 throws on a non-digit, and a name shorter than two
    /// characters makes Substring throw.
    /// </summary>
    void ChipMouseDown(object paramHash)
    {
        if (!canPress) return;

        Hashtable paramTable = paramHash as Hashtable;

        if (paramTable == null)
            return;

        BaseControl micro = (BaseControl)paramTable["Sender"];

        if (micro == null)
            return;

        string iName = micro.iName;

        string s1 = iName.Substring(0, 1);
        string s2 = iName.Substring(1, 1);

        int id = Convert.ToInt32(s2);

        if (Stat.isDebug && myDebug)
            Debug.Log("Двигаем " + s1 + ", " + id);

        switch (s1)
        {
            case "B": StartCoroutine(MoveChipsDown(id)); break;
            case "T": StartCoroutine(MoveChipsUp(id)); break;
            case "L": StartCoroutine(MoveChipsLeft(id)); break;
            case "R": StartCoroutine(MoveChipsRight(id)); break;
        }

        // StartCoroutine runs the move up to its first yield before returning, so the new cells
        // are already set when saved here; a letter matching no case still saves. Stage-one
        // completion found after the wait is saved by PlaneMove.
        SaveToConfig();
    }

    /// <summary>
    /// Same cell-to-position rule as GetXY, but for entry num of arrCordL2 and centred on 0, 0
    /// instead of the plane's position, because the copies it places are children of _planeMove and
    /// use its local space.
    /// </summary>
    void GetXYPlane(int num, out float cX, out float cY)
    {
        Vector3 size = _planeMove.gameObject.renderer.bounds.size;
        Vector3 planeP = _planeMove.gameObject.transform.localPosition;

        // Левый Верхний - Точка начала координат 
        Vector3 startPos = new Vector3(0 - size.x / 2, 0 + size.y / 2, planeP.z);

        float partSize = size.x / 7;

        // Расстояние между centrами по X, Y
        cX = startPos.x + partSize / 2 + _csize * (arrCordL2[num].col - 1) - 2;
        cY = startPos.y - partSize / 2 - _csize * (arrCordL2[num].row - 1) - 2;
    }

    /// <summary>
    /// Blinks Lamp1 on, off, on, off, on with 0.3 s between steps, ending lit after 1.2 s.
    /// </summary>
    IEnumerator LampMove1()
    {
        float cur = 0.3f;

        _lamp1.ChangeEnabled(true, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp1.ChangeEnabled(false, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp1.ChangeEnabled(true, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp1.ChangeEnabled(false, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp1.ChangeEnabled(true, false, false, true, true);
    }

    /// <summary>
    /// Same blink for Lamp2, run when stage two is solved or quick-solved.
    /// </summary>
    IEnumerator LampMove2()
    {
        float cur = 0.3f;

        _lamp2.ChangeEnabled(true, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp2.ChangeEnabled(false, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp2.ChangeEnabled(true, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp2.ChangeEnabled(false, false, false, true, true);
        yield return new WaitForSeconds(cur);

        _lamp2.ChangeEnabled(true, false, false, true, true);
    }

    void SetTsratLevelPos()
    {

    }

    /// <summary>
    /// Fly-over between stages: shows _planeMove, hangs nine copies of the child named chip on it
    /// at the stage-two cells, tweens it to _xPlane, _yPlane, _zPlane, and after the tween swaps
    /// the copies for the real chips on the same cells.
    /// </summary>
    IEnumerator PlaneMove()
    {
        _ptime = 5f;

        // Saved as true before the first yield, so a reload during the fly-over finds PlaneMoved
        // set and GetSavedPos restarts it.
        _planeMoved = true;

        SaveToConfig();

        _planeMove.ChangeEnabled(true, true, false, true, true);

        List<GameObject> cloneList = new List<GameObject>();

        for (int i = 0; i < _qcount; i++)
        {
            GameObject clone = (GameObject)Sprt.SafeCopy(BaseControl.FindChildGO(gameObject, "chip", true), true);

            float curX, curY;
            GetXYPlane(i, out curX, out curY);

            clone.name = "Clone" + i;

            clone.transform.parent = _planeMove.gameObject.transform;

            clone.transform.localPosition = new Vector3(curX, curY, -1);

            cloneList.Add(clone);
        }

        Vector3 startV = _planeMove.gameObject.transform.position;

        SoundMgr.PlaySound(null, windowControl.iName + "/ChangeScreen", false);

        iTween.MoveTo(_planeMove.gameObject, iTween.Hash(
              "name", _planeMove.gameObject.name,
              "isLocal", true,
              "position", new Vector3(_xPlane, _yPlane, _zPlane),
              "easetype", iTween.EaseType.linear,
              "time", _ptime)); // 5

        // The extra 0.2 s lets the tween finish before the copies are destroyed.
        yield return new WaitForSeconds(_ptime + 0.2f);

        for (int i = 0; i < _qcount; i++)
        {
            Destroy(cloneList[i]);
            _chips[i].SetPos(arrCordL2[i].row, arrCordL2[i].col);
            PutChipNow(_chips[i]);
        }

        cloneList.Clear();

        _planeMove.ChangeEnabled(false, false, false, false, true);

        // Returns the plane to its starting world x and z but at y 1000.
        _planeMove.gameObject.transform.position = new Vector3(startV.x, 1000, startV.z);


        StartCoroutine(LampMove1());

        _Answer2.ChangeEnabled(true, false, false, true, true);

        // Cleared and saved again so a later load does not replay the fly-over.
        _planeMoved = false;

        SaveToConfig();

        // Pairs with the StopInputAllow sent by CheckFist when stage one is solved.
        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// Keeps the given table as _saved, then restores state; chips are placed only when
    /// ChipsCurrPos existed, and a null table leaves _saved unset.
    /// </summary>
    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
        if (miniGameSaved != null)
        {
            _saved = miniGameSaved;

            // Здесь устанавливаем состояние 
            if (GetSavedPos())
            {
                for (int i = 0; i < _chips.Length; i++)
                {
                    PutChipNow(_chips[i]);
                }
            }
        }
    }

    /// <summary>
    /// Writes state into _saved through SetSavedPos; the table changed is the one stored by
    /// DoSetFromConfig.
    /// </summary>
    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
        if (Stat.isDebug && myDebug)
            Debug.Log("Выполняется DoSaveToConfig");

        SetSavedPos();

        miniGameSaved = _saved;
    }

    /// <summary>
    /// Loads in a fixed order: ChipsInitPos sets start cells and puts Hole1 to Hole3 under the
    /// first three, ChipsInitPos2 fills arrCordL2, ChipsCurrPos overrides the cells and makes the
    /// result true, then both flags. Each entry is a Vector3 string with x as row and y as column,
    /// truncated to int. arrCordL2 has to load before the PlaneMoved restart, since PlaneMove reads
    /// it at once.
    /// </summary>
    bool GetSavedPos()
    {
        bool bSolve = false;

        ArrayList chPos = _saved["ChipsInitPos"] as ArrayList;

        if (chPos != null)
        {
            // Entries go to _chips by index, so the list cannot be longer than nine.
            for (int i = 0; i < chPos.Count; i++)
            {
                Vector3 cv = BaseActionsParser.ParseVector3(chPos[i] as string);

                _chips[i].SetPos((int)cv.x, (int)cv.y);

                float x, y;

                GetXY((int)cv.x, (int)cv.y, out x, out y);

                x += 1;

                y -= 1;


                // Holes end x + 1 and y - 1 from the chip position; indices above 2 set the chip
                // cell only.
                switch (i)
                {
                    case 0: _hole1.gameObject.transform.localPosition = new Vector3(x, y, 835); break;
                    case 1: _hole2.gameObject.transform.localPosition = new Vector3(x, y, 835); break;
                    case 2: _hole3.gameObject.transform.localPosition = new Vector3(x, y, 835); break;
                }
            }
        }

        chPos = _saved["ChipsInitPos2"] as ArrayList;

        if (chPos != null)
        {
            arrCordL2 = new List<coord>();

            for (int i = 0; i < chPos.Count; i++)
            {
                Vector3 cv = BaseActionsParser.ParseVector3(chPos[i] as string);
                coord n = new coord((int)cv.x, (int)cv.y);
                arrCordL2.Add(n);
            }
        }

        chPos = _saved["ChipsCurrPos"] as ArrayList;

        if (chPos != null)
        {
            for (int i = 0; i < chPos.Count; i++)
            {
                Vector3 cv = BaseActionsParser.ParseVector3(chPos[i] as string);

                _chips[i].SetPos((int)cv.x, (int)cv.y);
            }

            bSolve = true;
        }

        if (_saved.Contains("Solved1"))
        {
            _solved1 = (bool)_saved["Solved1"];
        }

        if (_saved.Contains("PlaneMoved"))
        {
            _planeMoved = (bool)_saved["PlaneMoved"];
        }

        if (_planeMoved)
        {
            StartCoroutine(PlaneMove());
        }

        return bSolve;
    }

    /// <summary>
    /// Writes each chip as "row, col, -1", the layout GetSavedPos parses with x as row and y as
    /// column. A missing list or one of the wrong length is replaced, so entry i always matches
    /// chip i.
    /// </summary>
    void SetSavedPos()
    {
        System.Collections.ArrayList chPos = _saved["ChipsCurrPos"] as System.Collections.ArrayList;

        if (chPos == null || chPos.Count != _chips.Length)
        {
            chPos = new System.Collections.ArrayList(new object[_chips.Length]);

            _saved.AddEx("ChipsCurrPos", chPos);

        }

        for (int i = 0; i < chPos.Count; i++)
        {
            chPos[i] = CommonExtensions.ToFloatString(_chips[i].row) + ", " + CommonExtensions.ToFloatString(_chips[i].col) + ", -1";
        }


        if (!_saved.Contains("Solved1"))
        {
            _saved.Add("Solved1", false);
        }

        _saved.AddEx("Solved1", _solved1);

        if (!_saved.Contains("PlaneMoved"))
        {
            _saved.Add("PlaneMoved", false);
        }

        _saved.AddEx("PlaneMoved", _planeMoved);
    }

    /// <summary>
    /// Removes each target cell found under a chip; if none remain, the whole block is covered.
    /// _solved1 is set before PlaneMove starts, so the save it makes at once records Solved1 as
    /// true along with PlaneMoved.
    /// </summary>
    void CheckFist()
    {
        List<coord> chList = new List<coord>();

        GetCheckList1(chList);

        for (int i = 0; i < _chips.Length; i++)
            for (int j = 0; j < chList.Count; j++)
                if (_chips[i].row == chList[j].row && _chips[i].col == chList[j].col)
                {
                    chList.RemoveAt(j);
                }

        if (chList.Count == 0)
        {
            _solved1 = true;

            if (Stat.isDebug && myDebug)
                Debug.Log("Уровень1 решен!");

            _Answer1.ChangeEnabled(false, false, false, true, true);

            StartCoroutine(PlaneMove());

            Msg.Call("StopInputAllow");
        }

    }

    /// <summary>
    /// Same coverage test against the stage-two cells; on success it blinks Lamp2, hides the fake
    /// chip and Answer2, and shows HandleGo, without saving or changing _solved1.
    /// </summary>
    void CheckSecond()
    {
        List<coord> chList = new List<coord>();

        GetCheckList2(chList);

        for (int i = 0; i < _chips.Length; i++)
            for (int j = 0; j < chList.Count; j++)
            {
                if (_chips[i].row == chList[j].row && _chips[i].col == chList[j].col)
                {
                    chList.RemoveAt(j);
                }
            }

        if (chList.Count == 0)
        {

            StartCoroutine(LampMove2());

            _fakechip.chip.ChangeEnabled(false, false, false, true, true);

            _Answer2.ChangeEnabled(false, false, false, true, true);

            _handleGo.ChangeEnabled(true, true, false, true, true);
        }
    }

    protected override bool DoCheckSolve()
    {
        bool bResult = false;

        if (bResult)
        {
            if (Stat.isDebug && myDebug)
                Debug.Log("Решено!");
        }
        else
        {
            if (Stat.isDebug && myDebug)
                Debug.Log("НЕ Решено!");
        }
        return bResult;
    }

    /// <summary>
    /// Restores the current stage's start cells: ChipsInitPos before stage one is solved,
    /// ChipsInitPos2 after, since appending 2 gives that key. Chips are placed without tweens; an
    /// absent key changes nothing.
    /// </summary>
    protected override void DoReset()
    {
        string s = "ChipsInitPos";

        if (_solved1)
            s += 2;

        ArrayList chPos = _saved[s] as ArrayList;

        if (chPos != null)
        {
            for (int i = 0; i < chPos.Count; i++)
            {
                Vector3 cv = BaseActionsParser.ParseVector3(chPos[i] as string);

                _chips[i].SetPos((int)cv.x, (int)cv.y);

                PutChipNow(_chips[i]);
            }
        }
    }

    /// <summary>
    /// Gives the solved look without moving chips: hides the fake chip and both Answers and shows
    /// AnimHandle, not the HandleGo shown by CheckSecond, then calls the base implementation.
    /// </summary>
    protected override void DoQuickSolve()
    {
        //при быстром решении открываем лампочку
        StartCoroutine(LampMove2());

        _fakechip.chip.ChangeEnabled(false, false, false, true, true);

        _Answer1.ChangeEnabled(false, false, false, true, true);

        _Answer2.ChangeEnabled(false, false, false, true, true);

        _animHandle.ChangeEnabled(true, true, false, true, true);

        base.DoQuickSolve();
    }
}
