/*
 * Runs a sliding-chip puzzle in which nine coloured chips travel along a small track graph made of
 * coloured rows, end slots and three junctions. The active button in each of three groups decides,
 * through CheckTurn, which single pair of neighbours each junction connects. A click message then
 * has CheckWay trace a path from a fixed entry point, and ChipMove slides the chip nearest the
 * junction along it as far as free slots allow. Board occupancy lives in the shared _ways array:
 * PutChip and RemChip update it, and save, reset, quick-solve and the solve check all read it. The
 * puzzle counts as solved when every chip sits on its own colour row in the order of arrSolv.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class Loc002Actions : MGActions
{
    /// <summary>
    /// The nine chip controls; DoAwake also copies them into _chips in blue, green, red order.
    /// </summary>
    private BaseMasterInterfaceControl _blue1;
    private BaseMasterInterfaceControl _blue2;
    private BaseMasterInterfaceControl _blue3;

    private BaseMasterInterfaceControl _green1;
    private BaseMasterInterfaceControl _green2;
    private BaseMasterInterfaceControl _green3;

    private BaseMasterInterfaceControl _red1;
    private BaseMasterInterfaceControl _red2;
    private BaseMasterInterfaceControl _red3;

    private BaseMasterInterfaceControl _animGearA;

    // Кнопки нажатия
    private BaseMasterInterfaceControl _one1;
    private BaseMasterInterfaceControl _one2;
    private BaseMasterInterfaceControl _one3;

    private BaseMasterInterfaceControl _two1;
    private BaseMasterInterfaceControl _two2;
    private BaseMasterInterfaceControl _two3;
    private BaseMasterInterfaceControl _two4;
    private BaseMasterInterfaceControl _two5;
    private BaseMasterInterfaceControl _two6;

    private BaseMasterInterfaceControl _three1;
    private BaseMasterInterfaceControl _three2;
    private BaseMasterInterfaceControl _three3;

    /// <summary>
    /// Track nodes. Indices 0–11 are the three colour rows and the three end slots; 12–23 are
    /// alternative wirings of the junctions at _vt1 (12–14), _vt2 (15–20) and _vt3 (21–23). Several
    /// nodes therefore share one position, and CheckTurn leaves one variant per junction enabled.
    /// </summary>
    private Way[] _ways = new Way[24];
    /// <summary>
    /// Parallel to arrSolv: chip i counts as solved only when it occupies arrSolv[i], and saved
    /// position lists use the same index order.
    /// </summary>
    private BaseMasterInterfaceControl[] _chips = new BaseMasterInterfaceControl[9];

    /// <summary>
    /// Node positions: _vb, _vg and _vr are the three slots of each colour row, _ve the three end
    /// slots and _vt the three junctions. Both arrSolv and the Way list use these exact values.
    /// </summary>
    private Vector3 _vb1 = new Vector3(209, 421, 270);
    private Vector3 _vb2 = new Vector3(250.5f, 448.5f, 280);
    private Vector3 _vb3 = new Vector3(294, 476.5f, 290);

    private Vector3 _vg1 = new Vector3(342.5f, 337, 330);
    private Vector3 _vg2 = new Vector3(384, 365, 340);
    private Vector3 _vg3 = new Vector3(425.5f, 390.5f, 350);

    private Vector3 _vr1 = new Vector3(479.5f, 254.5f, 300);
    private Vector3 _vr2 = new Vector3(522, 282, 310);
    private Vector3 _vr3 = new Vector3(562.5f, 308.5f, 320);

    private Vector3 _ve1 = new Vector3(168, 670, 400);
    private Vector3 _ve2 = new Vector3(669, 549, 400);
    private Vector3 _ve3 = new Vector3(866, 233, 400);

    private Vector3 _vt1 = new Vector3(381, 536, 400);
    private Vector3 _vt2 = new Vector3(510, 453, 400);
    private Vector3 _vt3 = new Vector3(646, 368, 400);

    /// <summary>
    /// Target position for each entry of _chips, filled in DoAwake with the blue, green and red
    /// rows in order.
    /// </summary>
    private Vector3[] arrSolv = new Vector3[9];

    /// <summary>
    /// Gate read by ChipMouseDown; EnableInput sets it, and DoCheckSolve clears it once the puzzle
    /// is solved.
    /// </summary>
    private bool _canPress = true;

    /// <summary>
    /// ChipMove treats none, which marks the junction nodes, as the boundary between the start side
    /// and the end side of a path.
    /// </summary>
    private enum Place { blue, green, red, end, none }

    private class Chip
    {
        public Vector3 pos;
        public BaseMasterInterfaceControl chip;
        public Chip(BaseMasterInterfaceControl ch)
        {
            this.chip = ch;
        }
        public Chip(BaseMasterInterfaceControl ch, Vector3 curPos)
        {
            this.pos = curPos;
        }
        public void SetPos(Vector3 curPos)
        {
            pos = curPos;
        }
    }

    /// <summary>
    /// One node of the track: a position, its neighbour positions, the region it belongs to and
    /// which chip, if any, currently occupies it.
    /// </summary>
    private class Way
    {
        public Vector3 pos;
        /// <summary>
        /// Neighbour positions. Colour row ends and end slots have one, every other node has two,
        /// and CheckWay uses the one-neighbour nodes as the places where a path may begin and
        /// finish.
        /// </summary>
        public Vector3[] link;
        private int num;
        public BaseMasterInterfaceControl chip;
        public bool hasChip;
        public bool canPutChip;
        public Place place = Place.none;
        /// <summary>
        /// Cleared by CheckTurn for junction variants not selected by the active buttons; CheckWay
        /// skips disabled nodes.
        /// </summary>
        public bool enabled = true;

        public Way(Vector3 cur, Vector3[] curArr, Place pl, bool canchip = false)
        {
            this.link = curArr;
            this.pos = cur;
            canPutChip = canchip;
            this.place = pl;
        }

        /// <summary>
        /// Unity's Vector3 equality is approximate, so positions match within a small tolerance.
        /// </summary>
        public bool inLink(Vector3 curV)
        {
            bool isIn = false;
            foreach (Vector3 v in link)
            {
                if (v == curV)
                    isIn = true;
            }
            return isIn;
        }

        /// <summary>
        /// Returns the neighbour other than curV, that is, where a path continues after arriving
        /// from curV; if every link equals curV it yields (-1,-1,-1).
        /// </summary>
        public Vector3 GetSecondLink(Vector3 curV)
        {
            foreach (Vector3 v in link)
            {
                if (v != curV)
                {
                    return v;
                }
            }
            return new Vector3(-1, -1, -1);
        }
    }

    /// <summary>
    /// Config table handed in by DoSetFromConfig; this class reads "ChipsInitPos" for resets and
    /// reads and writes "ChipsCurrPos" for the current layout.
    /// </summary>
    private System.Collections.Hashtable _saved;

    // debug
    public bool myDebug = false;

    protected override void DoOnEnable()
    {
        // ChipMouseDown receives the click message for the entry buttons; the listener is removed
        // again in DoOnDisable.
        Msg.AddListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
    }

    protected override void DoOnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
    }

    protected override void DoAwake()
    {
        timeBeforeLocationSolved = 0.5f;

        _blue1 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Blue1");
        _blue2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Blue2");
        _blue3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Blue3");

        _green1 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Green1");
        _green2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Green2");
        _green3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Green3");

        _red1 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Red1");
        _red2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Red2");
        _red3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Red3");

        _animGearA = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("AnimGearA");

        // The order of _chips must match arrSolv below, since DoCheckSolve compares them index by
        // index.
        _chips[0] = _blue1;
        _chips[1] = _blue2;
        _chips[2] = _blue3;

        _chips[3] = _green1;
        _chips[4] = _green2;
        _chips[5] = _green3;

        _chips[6] = _red1;
        _chips[7] = _red2;
        _chips[8] = _red3;

        arrSolv[0] = _vb1;
        arrSolv[1] = _vb2;
        arrSolv[2] = _vb3;

        arrSolv[3] = _vg1;
        arrSolv[4] = _vg2;
        arrSolv[5] = _vg3;

        arrSolv[6] = _vr1;
        arrSolv[7] = _vr2;
        arrSolv[8] = _vr3;

        _one1 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("One1");
        _one2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("One2");
        _one3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("One3");

        _two1 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Two1");
        _two2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Two2");
        _two3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Two3");
        _two4 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Two4");
        _two5 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Two5");
        _two6 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Two6");

        _three1 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Three1");
        _three2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Three2");
        _three3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Three3");

        // Параметры связей точек
        _ways[0] = new Way(_vb1, new Vector3[] { _vb2 }, Place.blue, true);
        _ways[1] = new Way(_vb2, new Vector3[] { _vb1, _vb3 }, Place.blue, true);
        _ways[2] = new Way(_vb3, new Vector3[] { _vb2, _vt1 }, Place.blue, true);

        _ways[3] = new Way(_vg1, new Vector3[] { _vg2 }, Place.green, true);
        _ways[4] = new Way(_vg2, new Vector3[] { _vg1, _vg3 }, Place.green, true);
        _ways[5] = new Way(_vg3, new Vector3[] { _vg2, _vt2 }, Place.green, true);

        _ways[6] = new Way(_vr1, new Vector3[] { _vr2 }, Place.red, true);
        _ways[7] = new Way(_vr2, new Vector3[] { _vr1, _vr3 }, Place.red, true);
        _ways[8] = new Way(_vr3, new Vector3[] { _vr2, _vt3 }, Place.red, true);

        _ways[9] = new Way(_ve1, new Vector3[] { _vt1 }, Place.end, true);
        _ways[10] = new Way(_ve2, new Vector3[] { _vt2 }, Place.end, true);
        _ways[11] = new Way(_ve3, new Vector3[] { _vt3 }, Place.end, true);

        // Junction variants at _vt1, one per pair among _vb3, _vt2 and _ve1. All start enabled
        // until CheckTurn runs.
        _ways[12] = new Way(_vt1, new Vector3[] { _vb3, _vt2 }, Place.none, false);
        _ways[13] = new Way(_vt1, new Vector3[] { _vb3, _ve1 }, Place.none, false);
        _ways[14] = new Way(_vt1, new Vector3[] { _ve1, _vt2 }, Place.none, false);

        // Six variants at _vt2, one for each pair among _vg3, _vt1, _vt3 and _ve2.
        _ways[15] = new Way(_vt2, new Vector3[] { _vg3, _vt3 }, Place.none, false);
        _ways[16] = new Way(_vt2, new Vector3[] { _vg3, _vt1 }, Place.none, false);
        _ways[17] = new Way(_vt2, new Vector3[] { _vg3, _ve2 }, Place.none, false);
        _ways[18] = new Way(_vt2, new Vector3[] { _ve2, _vt1 }, Place.none, false);
        _ways[19] = new Way(_vt2, new Vector3[] { _vt1, _vt3 }, Place.none, false);
        _ways[20] = new Way(_vt2, new Vector3[] { _ve2, _vt3 }, Place.none, false);

        // Three variants at _vt3, one for each pair among _vr3, _ve3 and _vt2.
        _ways[21] = new Way(_vt3, new Vector3[] { _vr3, _ve3 }, Place.none, false);
        _ways[22] = new Way(_vt3, new Vector3[] { _vr3, _vt2 }, Place.none, false);
        _ways[23] = new Way(_vt3, new Vector3[] { _ve3, _vt2 }, Place.none, false);

        // Input is turned on at start only when the Red2 control is enabled.
        if (_red2.interfaceEnabled)
        {
            EnableInput();
        }
    }

    /// <summary>
    /// Passes enable to ChangeEnabled on whichever buttons in the three groups are currently
    /// interfaceEnabled, leaving the others untouched. It then records the value in _canPress, so
    /// chip clicks are ignored while input is disabled.
    /// </summary>
    protected void EnableInput(bool enable = true)
    {
        // Блокировка нажатия на кнопки
        if (_one1.interfaceEnabled)
        {
            _one1.ChangeEnabled(true, enable);
        }
        if (_one2.interfaceEnabled)
        {
            _one2.ChangeEnabled(true, enable);
        }
        if (_one3.interfaceEnabled)
        {
            _one3.ChangeEnabled(true, enable);
        }
        if (_two1.interfaceEnabled)
        {
            _two1.ChangeEnabled(true, enable);
        }
        if (_two2.interfaceEnabled)
        {
            _two2.ChangeEnabled(true, enable);
        }
        if (_two3.interfaceEnabled)
        {
            _two3.ChangeEnabled(true, enable);
        }
        if (_two4.interfaceEnabled)
        {
            _two4.ChangeEnabled(true, enable);
        }
        if (_two5.interfaceEnabled)
        {
            _two5.ChangeEnabled(true, enable);
        }
        if (_two6.interfaceEnabled)
        {
            _two6.ChangeEnabled(true, enable);
        }
        if (_three1.interfaceEnabled)
        {
            _three1.ChangeEnabled(true, enable);
        }
        if (_three2.interfaceEnabled)
        {
            _three2.ChangeEnabled(true, enable);
        }
        if (_three3.interfaceEnabled)
        {
            _three3.ChangeEnabled(true, enable);
        }
        _canPress = enable;
    }

    // Определяем куда можно двигаться игровым фишкам в зависимости от активной кнопки
    protected void CheckTurn()
    {
        if (_ways.Length == 0)
        {
            return;
        }
        // Each group's enabled button selects exactly one variant for its junction: One1–One3 pick
        // nodes 12–14, Two1–Two6 nodes 15–20, Three1–Three3 nodes 21–23. If several buttons in a
        // group are enabled, the later check wins; if none is, that junction keeps its previous
        // flags.
        if (_one1.interfaceEnabled)
        {
            _ways[12].enabled = true;
            _ways[13].enabled = false;
            _ways[14].enabled = false;
        }
        if (_one2.interfaceEnabled)
        {
            _ways[12].enabled = false;
            _ways[13].enabled = true;
            _ways[14].enabled = false;
        }
        if (_one3.interfaceEnabled)
        {
            _ways[12].enabled = false;
            _ways[13].enabled = false;
            _ways[14].enabled = true;
        }
        if (_two1.interfaceEnabled)
        {
            _ways[15].enabled = true;
            _ways[16].enabled = false;
            _ways[17].enabled = false;
            _ways[18].enabled = false;
            _ways[19].enabled = false;
            _ways[20].enabled = false;
        }
        if (_two2.interfaceEnabled)
        {
            _ways[15].enabled = false;
            _ways[16].enabled = true;
            _ways[17].enabled = false;
            _ways[18].enabled = false;
            _ways[19].enabled = false;
            _ways[20].enabled = false;
        }
        if (_two3.interfaceEnabled)
        {
            _ways[15].enabled = false;
            _ways[16].enabled = false;
            _ways[17].enabled = true;
            _ways[18].enabled = false;
            _ways[19].enabled = false;
            _ways[20].enabled = false;
        }
        if (_two4.interfaceEnabled)
        {
            _ways[15].enabled = false;
            _ways[16].enabled = false;
            _ways[17].enabled = false;
            _ways[18].enabled = true;
            _ways[19].enabled = false;
            _ways[20].enabled = false;
        }
        if (_two5.interfaceEnabled)
        {
            _ways[15].enabled = false;
            _ways[16].enabled = false;
            _ways[17].enabled = false;
            _ways[18].enabled = false;
            _ways[19].enabled = true;
            _ways[20].enabled = false;
        }
        if (_two6.interfaceEnabled)
        {
            _ways[15].enabled = false;
            _ways[16].enabled = false;
            _ways[17].enabled = false;
            _ways[18].enabled = false;
            _ways[19].enabled = false;
            _ways[20].enabled = true;
        }
        if (_three1.interfaceEnabled)
        {
            _ways[21].enabled = true;
            _ways[22].enabled = false;
            _ways[23].enabled = false;
        }
        if (_three2.interfaceEnabled)
        {
            _ways[21].enabled = false;
            _ways[22].enabled = true;
            _ways[23].enabled = false;
        }
        if (_three3.interfaceEnabled)
        {
            _ways[21].enabled = false;
            _ways[22].enabled = false;
            _ways[23].enabled = true;
        }
    }

    // Вставить фишку на определенное поле
    private void PutChip(Vector3 place, BaseMasterInterfaceControl chip, bool now)
    {
        // Marks every node at place as holding chip, so a junction position sets all its variants.
        // It does not clear the chip's old node, so callers run RemChip or empty all nodes first.
        // When now is false the chip object is not moved, as after a tween that already brought it
        // there.
        for (int i = 0; i < _ways.Length; i++)
        {
            if (_ways[i].pos == place)
            {
                _ways[i].chip = chip;
                _ways[i].hasChip = true;
            }
        }
        if (now)
        {
            chip.gameObject.transform.localPosition = place;
        }
    }

    // Убрать фишку поля
    private void RemChip(BaseMasterInterfaceControl chip)
    {
        // Clears every node that references the chip, including all variants sharing a junction
        // position.
        for (int i = 0; i < _ways.Length; i++)
        {
            if (_ways[i].chip == chip)
            {
                _ways[i].chip = null;
                _ways[i].hasChip = false;
            }
        }
    }

    private void ChipMouseDown(object paramHash)
    {
        if (!_canPress)
        {
            return;
        }
        // The hash must carry the clicked control under "Sender"; anything else is ignored.
        Hashtable hash = paramHash as Hashtable;
        if (hash == null)
        {
            return;
        }
        BaseControl sender = (BaseControl)hash["Sender"];
        if (sender == null)
        {
            return;
        }
        string resname = sender.iName;
        // Junction flags are refreshed from the buttons before tracing, so the path follows the
        // current settings.
        CheckTurn();
        // Each entry button maps to a one-neighbour node: Bt1, Bt2 and Bt3 to the first slot of
        // the blue, green and red rows (_vb1, _vg1, _vr1), and Bt4, Bt5 and Bt6 to end slots _ve3,
        // _ve1 and _ve2. Any other name falls back to _vb1.
        Vector3 start = new Vector3(209, 421, 270);
        switch (resname)
        {
            case "Bt1":
                start = new Vector3(209, 421, 270);
                break;
            case "Bt2":
                start = new Vector3(342.5f, 337, 330);
                break;
            case "Bt3":
                start = new Vector3(479.5f, 254.5f, 300);
                break;
            case "Bt4":
                start = new Vector3(866, 233, 400);
                break;
            case "Bt5":
                start = new Vector3(168, 670, 400);
                break;
            case "Bt6":
                start = new Vector3(669, 549, 400);
                break;
            default:
                break;
        }
        if (Stat.isDebug && myDebug == true)
        {
            Debug.Log("Работаем ChipMouseDown - CheckWay");
        }
        List<Vector3> list = CheckWay(start, -1);
        // The move runs as a coroutine, and ChipMove disables input at its first step.
        StartCoroutine(ChipMove(list));
    }

    // Строит путь по которому планирует двигаться фишука
    private List<Vector3> CheckWay(Vector3 startV, int numLink = -1)
    {
        // Walks node to node. A single-link node moves on to its only neighbour, and a two-link
        // node continues to the neighbour it was not reached from. The walk stops at the second
        // single-link node reached, or at an enabled node not linked to the previous position.
        // startV must be a single-link node, since a two-link node met first would read the last
        // element of an empty list.
        List<Vector3> list = new List<Vector3>();
        Vector3 start = startV;
        bool firstWay = true;
        bool waySuccess = true;
        // Several nodes can share a position, so one pass over _ways may advance more than once;
        // further passes run until the walk ends. Example with One1 (node 12) and Two2 (node 16)
        // active, starting at _vb1: _vb1, _vb2, _vb3, _vt1, _vt2, _vg3, _vg2, _vg1, stopping when
        // _vg1 points back to _vg2.
        while (waySuccess)
        {
            for (int i = 0; i < _ways.Length; i++)
            {
                if (_ways[i].pos == start && _ways[i].enabled == true)
                {
                    if (_ways[i].link.Length == 1)
                    {
                        list.Add(start);
                        start = _ways[i].link[0];
                        // The start node is the first single-link node and is passed through;
                        // reaching another one ends the path after adding it.
                        if (firstWay)
                        {
                            firstWay = false;
                        }
                        else
                        {
                            waySuccess = false;
                            break;
                        }
                    }
                    else if (_ways[i].inLink(list[list.Count - 1]))
                    {
                        Vector3 curL = list[list.Count - 1];
                        list.Add(start);
                        start = _ways[i].GetSecondLink(curL);
                    }
                    else
                    {
                        // An enabled junction variant that does not connect to where the path came
                        // from blocks it; the path ends before that junction, and the junction is
                        // not added.
                        waySuccess = false;
                        break;
                    }
                }
            }
        }
        if (Stat.isDebug && myDebug == true)
        {
            Debug.Log("Попали в конец ChackWay");
        }
        return list;
    }

    /// <summary>
    /// Возвращает позицию фишки.
    /// </summary>
    private Vector3 GetChipPos(BaseMasterInterfaceControl chip)
    {
        // Returns the position of the last node holding chip, or (-1,-1,-1) if the chip is on no
        // node; SetSavedPos writes that value as it is.
        Vector3 pos = new Vector3(-1, -1, -1);
        foreach (Way w in _ways)
        {
            if (w.chip == chip)
            {
                pos = w.pos;
            }
        }
        return pos;
    }

    private Way GetWayItem(Vector3 pos)
    {
        // Returns the last node at pos, or null if none; for a junction this is its last variant.
        // That is enough here because callers read only place and hasChip, and PutChip, RemChip
        // and the resets set hasChip on all variants together.
        Way item = null;
        for (int i = 0; i < _ways.Length; i++)
        {
            if (_ways[i].pos == pos)
            {
                item = _ways[i];
            }
        }
        return item;
    }

    /// <summary>
    /// Slides the chip nearest the junction on the start side into the free slots on the far side,
    /// node by node, then updates occupancy, saves and checks the solution. Input is locked for the
    /// whole move.
    /// </summary>
    private IEnumerator ChipMove(List<Vector3> list)
    {
        EnableInput(false);
        float time = 0.5f; // время перемещения
        bool canMoveStart = false;
        bool canMoveEnd = false;
        BaseMasterInterfaceControl curChip = null;
        List<Vector3> remList = new List<Vector3>();
        // Scans from the start up to the first junction. Every occupied slot is dropped from the
        // path, and the last one found supplies curChip, the chip closest to the junction.
        for (int i = 0; i < list.Count; i++)
        {
            if (GetWayItem(list[i]).place == Place.none)
            {
                break;
            }
            if (GetWayItem(list[i]).hasChip)
            {
                canMoveStart = true;
                curChip = GetWayItem(list[i]).chip;
                remList.Add(list[i]);
            }
        }
        // Scans back from the end up to the last junction. Occupied slots are dropped, and any
        // free slot there means the chip has somewhere to go.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (GetWayItem(list[i]).place == Place.none)
            {
                break;
            }
            if (!GetWayItem(list[i]).hasChip)
            {
                canMoveEnd = true;
            }
            else
            {
                remList.Add(list[i]);
            }
        }
        // Example: blue chips on _vb1 and _vb2, _vb3 empty, and a path ending _vg3, _vg2, _vg1
        // with only _vg1 taken. The chip from _vb2 travels _vb3, _vt1, _vt2, _vg3 and stops at
        // _vg2. list.Remove drops one occurrence per entry, so a slot collected by both scans is
        // still removed.
        foreach (Vector3 v in remList)
        {
            list.Remove(v);
        }

        if (list.Count != 0)
        {
            // A path whose remaining slots begin and end in the same region does not count as a
            // move.
            if (GetWayItem(list[0]).place == GetWayItem(list[list.Count - 1]).place)
            {
                canMoveEnd = false;
            }
        }

        // canMoveEnd means a free end-side slot survived the removal, so list is not empty here.
        if (canMoveStart && canMoveEnd)
        {
            _animGearA.ChangeEnabled(true, true);
            for (int i = 0; i < list.Count; i++)
            {
                // One linear half-second tween per node, each awaited before the next, so the chip
                // visibly follows the track through the junctions.
                iTween.MoveTo(curChip.gameObject, iTween.Hash("name", curChip.gameObject.name,
                    "isLocal", true,
                    "position", list[i],
                    "easetype", iTween.EaseType.linear,
                    "time", time));
                yield return new WaitForSeconds(time);
            }
            RemChip(curChip);
            // The tween already placed the object, so only occupancy is updated.
            PutChip(list[list.Count - 1], curChip, false);
            _animGearA.ChangeEnabled(false, false);

            // Saving happens before the solve check, so the stored layout includes this move.
            SaveToConfig();

            CheckSolve();
        }

        // Input comes back one frame later, whether or not a move happened.
        yield return null;
        EnableInput();
    }

    protected override void DoSetFromConfig(System.Collections.Hashtable miniGameSaved)
    {
        // With a null table, _saved stays unset and no positions are restored.
        if (miniGameSaved != null)
        {
            _saved = miniGameSaved;
            GetSavedPos();
        }
    }

    protected override void DoSaveToConfig(System.Collections.Hashtable miniGameSaved)
    {
        // Writes the current layout into the table held in _saved, which is the one
        // DoSetFromConfig received.
        SetSavedPos();
        miniGameSaved = _saved;
    }

    protected override bool DoCheckSolve()
    {
        bool isSolve = true;
        // Every chip is compared, with no early exit; a chip on no node reports (-1,-1,-1) and
        // never matches.
        for (int i = 0; i < _chips.Length; i++)
        {
            if (GetChipPos(_chips[i]) != arrSolv[i])
            {
                isSolve = false;
            }
        }
        if (isSolve == true)
        {
            // Blocks further chip clicks once the puzzle is solved.
            _canPress = false;
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("Решено!");
            }
        }
        else
        {
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("НЕ Решено!");
            }
        }

        return isSolve;
    }

    private bool GetSavedPos()
    {
        bool getsaved = false;
        // Entry i is a string "x, y, z" for _chips[i]; more than nine entries would index past
        // _chips. The method returns whether a saved list was found.
        ArrayList tArr = _saved["ChipsCurrPos"] as ArrayList;
        if (tArr != null)
        {
            for (int i = 0; i < tArr.Count; i++)
            {
                Vector3 pos = BaseActionsParser.ParseVector3(tArr[i] as string);
                PutChip(pos, _chips[i], true);
            }
            getsaved = true;
        }
        return getsaved;
    }

    private void SetSavedPos()
    {
        ArrayList tArr = _saved["ChipsCurrPos"] as ArrayList;
        // A missing or wrong-sized list is replaced by nine empty entries, so every chip index can
        // be written.
        if (tArr == null || tArr.Count != _chips.Length)
        {
            tArr = new ArrayList(new string[_chips.Length]);
            _saved.AddEx("ChipsCurrPos", tArr);
        }
        for (int i = 0; i < _chips.Length; i++)
        {
            Vector3 pos = GetChipPos(_chips[i]);
            // Written as "x, y, z" so that GetSavedPos and FadeShowForReset can read it back with
            // ParseVector3.
            tArr[i] = pos.x.ToFloatString() + ", " + pos.y.ToFloatString() + ", " + pos.z.ToFloatString();
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("Сохраняем" + pos);
            }
        }
    }

    /// <summary>
    /// Fades every chip out, waits the fade time plus 0.1 s, places the chips at their
    /// "ChipsInitPos" positions, fades them back in and saves. DoReset has already emptied all
    /// nodes, which PutChip relies on.
    /// </summary>
    private IEnumerator FadeShowForReset(bool state, float alpha, float tm)
    {
        ArrayList tmpArr = _saved["ChipsInitPos"] as ArrayList;
        foreach (BaseMasterInterfaceControl ctrl in _chips)
        {
            Sprt.FadeShow(ctrl.gameObject, false, 1, tm, false, true);
        }
        yield return new WaitForSeconds(tm + 0.1f);
        // Uses the same index order as _chips; entries beyond nine would index past the array.
        for (int i = 0; i < tmpArr.Count; i++)
        {
            Vector3 pos = BaseActionsParser.ParseVector3(tmpArr[i] as string);
            PutChip(pos, _chips[i], true);
        }
        foreach (BaseMasterInterfaceControl ctrl in _chips)
        {
            Sprt.FadeShow(ctrl.gameObject, true, 1, tm, false, true);
        }
        SaveToConfig();
    }

    private IEnumerator FadeShowForQuickSolve(float tm)
    {
        foreach (BaseMasterInterfaceControl ctrl in _chips)
        {
            Sprt.FadeShow(ctrl.gameObject, false, 1, tm, false, true);
        }
        yield return new WaitForSeconds(tm + 0.1f);
        // Occupancy is cleared after the fade-out, so the solved layout is rebuilt from an empty
        // board.
        foreach (Way w in _ways)
        {
            w.hasChip = false;
            w.chip = null;
        }
        for (int i = 0; i < _chips.Length; i++)
        {
            // Each chip goes to its own arrSolv slot, which DoCheckSolve accepts.
            PutChip(arrSolv[i], _chips[i], true);
        }
        foreach (BaseMasterInterfaceControl ctrl in _chips)
        {
            Sprt.FadeShow(ctrl.gameObject, true, 1, tm, false, true);
        }
        SaveToConfig();
    }

    protected override void DoReset()
    {
        float tm = 0.5f;
        // Reset only runs when initial positions were saved; otherwise nothing changes.
        ArrayList tmpArr = _saved["ChipsInitPos"] as ArrayList;
        if (tmpArr != null)
        {
            // Nodes are emptied at once, while the coroutine places the chips after the fade
            // delay.
            foreach (Way w in _ways)
            {
                w.hasChip = false;
                w.chip = null;
            }
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("Стартуем FadeShow");
            }
            StartCoroutine(FadeShowForReset(false, 0, tm));
        }
    }

    protected override void DoQuickSolve()
    {
        float tm = 0.5f;
        // StartCoroutine returns once the fade-out has begun, so base.DoQuickSolve runs before the
        // chips reach their solved slots.
        StartCoroutine(FadeShowForQuickSolve(tm));
        base.DoQuickSolve();
    }

    protected override void DoFinalMove()
    {
        // Chip input is locked before the base final move runs.
        EnableInput(false);
        base.DoFinalMove();
    }
}
