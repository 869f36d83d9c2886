/*
 * A sliding-chip puzzle: eight chips, four black and four white, sit on twelve places joined by a
 * neighbor graph, and the player drags a chip along a link into an empty neighbor. Mouse-down and
 * mouse-up messages set and clear the dragged chip, and Update follows the cursor along the chosen
 * link, committing the step once the chip passes 60% of it. On release the chip snaps to its
 * place, the state is saved, and the board is checked against each place's key color. A match, or
 * the animate flag set by QuickSolve, runs the final gear animation and reports the location
 * solved.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;


public class Loc114Actions : MonoBehaviour
{
    /// <summary>
    /// In curColor, none marks an empty place; in keyColor, it marks a place that must end up
    /// empty.
    /// </summary>
    enum Clr
    {
        black,
        white,
        none,
    }
    /// <summary>
    /// Delay in seconds between the end of FinalMove's waits and the LocationSolved action.
    /// </summary>
    const float tmFinalAnim = 1f;
    bool _solved;
    bool _doAnimate;
    BaseWindowControl _windowControl;
    /// <summary>
    /// Indexed by the number in the control name "ChipN"; each chip's curNum is an index into
    /// _places.
    /// </summary>
    Chip[] _chips;
    Place[] _places = new Place[12];
    /// <summary>
    /// Must match the lengths of _chips and _places, since loops use these counts instead of the
    /// array lengths.
    /// </summary>
    int nCh = 8;
    int nPl = 12;
    /// <summary>
    /// Index of the chip being dragged, or -1 when no drag is active.
    /// </summary>
    int _chipMove = -1;
    /// <summary>
    /// Target place of the current drag step; -1 makes Update pick a link from the cursor on the
    /// next frame.
    /// </summary>
    int _linkToMove = -1;
    Vector2 _moveOffset;
    /// <summary>
    /// Vector from the chip's current place to _linkToMove; zero when no neighbor was empty.
    /// </summary>
    Vector3 _path;
    GameObject[] _gears = new GameObject[3];

    BaseMasterInterfaceControl _exit;
    /////////////////////////////////////////////////


    class Chip
    {
        public GameObject go;
        public Clr color;		// Given color.
        public int keyNum;	// Correct place number.
        public int curNum;	// Current place number.
        public Vector2 curPos;

        public static Chip Create(GameObject _go, int _curNum, int _keyNum, Clr _clr)
        {
            return new Chip
            {
                go = _go,
                color = _clr,
                curNum = _curNum,
                keyNum = _keyNum,
                curPos = _go.transform.localPosition,
            };
        }
    }
    class Place
    {
        public Vector2 pos;		// localPosition in widget.
        public int[] neighbors;
        public Clr curColor;	// Current chip;
        public Clr keyColor;	

        public static Place Create(Clr _keyCol, Clr _curCol, Vector2 _pos, int[] _neighbors)
        {
            return new Place
            {
                pos = _pos,
                neighbors = _neighbors,
                keyColor = _keyCol,
                curColor = _curCol,
            };
        }
    }

    /// <summary>
    /// Chip and config messages are bound to this object, while QuickSolve is heard globally.
    /// </summary>
    void OnEnable()
    {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener("QuickSolve", QuickSolve);
    }
    void OnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener("QuickSolve", QuickSolve);
    }

    public void Awake()
    {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();

        // Gear1..Gear3 go into slots 0..2.
        for (int g = 1; g < 4; g++)
            _gears[g - 1] = _windowControl.iInterfaceControls["Gear" + g].gameObject;

        _chips = new Chip[nCh];
        for (int i = 0; i < nCh; i++)
        {
            Clr _clr;
            if (i < 4)
                _clr = Clr.black;
            else
                _clr = Clr.white;
            // Chips 0-3 are black and 4-7 white, each starting on the place with its own index,
            // which matches the starting colors of places 0-7 below.
            _chips[i] = Chip.Create(_windowControl.iInterfaceControls["Chip" + i].gameObject, i, 3, _clr);
        }

        // Places 0-3 form the left column and 4-7 the right, and 8-11 are an empty hub that links
        // to them through places 1 and 5. To solve, the columns must swap colors and the hub must
        // end empty. Each link is listed on both ends.
        _places[0] = Place.Create(Clr.white, Clr.black, new Vector2(245, 309.5f), new int[] { 1 });
        _places[1] = Place.Create(Clr.white, Clr.black, new Vector2(245, 417), new int[] { 0, 2, 9 });
        _places[2] = Place.Create(Clr.white, Clr.black, new Vector2(246.5f, 524), new int[] { 1, 3 });
        _places[3] = Place.Create(Clr.white, Clr.black, new Vector2(245, 622.5f), new int[] { 2 });
        _places[4] = Place.Create(Clr.black, Clr.white, new Vector2(775.5f, 308), new int[] { 5 });
        _places[5] = Place.Create(Clr.black, Clr.white, new Vector2(775.5f, 416), new int[] { 4, 6, 11 });
        _places[6] = Place.Create(Clr.black, Clr.white, new Vector2(775.5f, 522.5f), new int[] { 5, 7 });
        _places[7] = Place.Create(Clr.black, Clr.white, new Vector2(775.5f, 622), new int[] { 6 });
        _places[8] = Place.Create(Clr.none, Clr.none, new Vector2(510, 309.5f), new int[] { 10 });
        _places[9] = Place.Create(Clr.none, Clr.none, new Vector2(377.5f, 417), new int[] { 1, 10 });
        _places[10] = Place.Create(Clr.none, Clr.none, new Vector2(510, 417), new int[] { 8, 9, 11 });
        _places[11] = Place.Create(Clr.none, Clr.none, new Vector2(643, 417), new int[] { 5, 10 });

        // The third gear is reparented under a new anchor at (509.5, 549), so its final rotation
        // turns about that point; _gears[2] then holds the anchor.
        var _anchor = new GameObject("anchor");
        _anchor.transform.parent = transform;
        Vector3 v = _gears[2].transform.localPosition;
        _anchor.transform.localPosition = new Vector3(509.5f, 549, v.z);
        _gears[2].transform.parent = _anchor.transform;
        _anchor.transform.localPosition = new Vector3(509.5f, 549, v.z);
        _gears[2] = _anchor;

        // Avoid bug. Drag lost after stop.
        _linkToMove = -1;
    }

    void SaveToConfig()
    {
        
        // Creates the "Saved" table on first save. The chip place numbers are stored in chip
        // order, which is the order SetFromConfig reads them back in.
        var cfg = _windowControl.iConfig["Saved"] as Hashtable;
        if (cfg == null)
        {
            cfg = new Hashtable();
            _windowControl.iConfig.AddEx("Saved", cfg);
        }
        var anchors = new ArrayList(_chips.Length);
        for (var cnt = 0; cnt < _chips.Length; cnt++)
            anchors.Add(_chips[cnt].curNum);
        cfg.AddEx("solved", _solved);
        cfg.AddEx("DoAnimate", _doAnimate);
        cfg.AddEx("chips", anchors);
        _windowControl.SaveConfig();
    }


    public void Update()
    {
        if (_chipMove != -1)
        {
            // 0.Current position.
            Vector2 vC = (Vector2)Cur.worldPos;
            // The cursor offset from the dragged chip's current place; every choice below is made
            // relative to this offset.
            Vector2 posM = vC - _places[_chips[_chipMove].curNum].pos;

            if (_linkToMove == -1)
            {
                _linkToMove = SelectLink((Vector3)posM);
                if (_linkToMove != -1)
                    _path = (Vector3)(_places[_linkToMove].pos - _places[_chips[_chipMove].curNum].pos);
                else
                    _path = Vector3.zero;
            }

            // With no empty neighbor, nothing moves and the link is reselected on the next frame.
            if (_path != Vector3.zero)
            {
                // The drag only follows the link while the cursor points to its forward side;
                // otherwise the chip is held at its place.
                if (Vector3.Angle(_path, (Vector3)posM) < 90f)
                {
                    var v = Vector3.Project((Vector3)posM, _path);
                    // The fraction of the link covered. For example, on the link from place 1
                    // (245,417) to place 9 (377.5,417), a cursor offset of (85,13) projects to
                    // (85,0), giving kF = 85/132.5 ≈ 0.64.
                    float kF = v.magnitude / _path.magnitude;					//Часткова відстань
                    vC = (Vector2)Vector3.Lerp(_places[_chips[_chipMove].curNum].pos, _places[_linkToMove].pos, kF);
                    _chips[_chipMove].go.transform.position =
                        Sprt.ReplaceZ((Vector3)vC, _chips[_chipMove].go.transform.position);	//Перенести

                    // Past 0.6 the step is committed, so the 0.64 in the example moves the chip to
                    // place 9. The next frame then measures from the new place.
                    if (kF > 0.6f)
                    {									//Критична відстань проходу 
                        _places[_chips[_chipMove].curNum].curColor = Clr.none;		//Перекладання з позиції
                        _chips[_chipMove].curNum = _linkToMove;						//Переставлення chip´а до нового номера місця
                        _places[_linkToMove].curColor = _chips[_chipMove].color;	//На нове місце
                        RotateGears();
                    }
                    // Reset on every forward frame, so the target is chosen again each frame and
                    // can change as the cursor moves.
                    _linkToMove = -1;
                }
                else
                {
                    _chips[_chipMove].go.transform.position =
                        Sprt.ReplaceZ((Vector3)_places[_chips[_chipMove].curNum].pos, _chips[_chipMove].go.transform.position);
                }
            }
        }
    }

    void QuickSolve()
    {
        // The flag is saved before animating, so a later SetFromConfig can restart the finale
        // through CheckSolve even if the board does not match.
        _doAnimate = true;
        SaveToConfig();
        StartCoroutine(FinalMove());
    }

    /// <summary>
    /// Started by FinalMove, so LocationSolved fires tmFinalAnim seconds after the flag is saved.
    /// </summary>
    IEnumerator CallLocationSolved()
    {
        yield return new WaitForSeconds(tmFinalAnim);
        _windowControl.CallAction("LocationSolved");
    }

    /// <summary>
    /// Each committed step turns the first two gears by -20 degrees over half a second; the
    /// anchored third gear stays still.
    /// </summary>
    void RotateGears()
    {
        SoundMgr.PlaySound(gameObject, "Loc_114/RotGear2", false, false, 999f, false);

        for (int g = 0; g < 2; g++)
        {		//Обертання 2х
            iTween.RotateAdd(_gears[g], iTween.Hash(
                "name", "RotateGear" + g,
                "isLocal", true,
                "z", -20,
                "easetype", iTween.EaseType.easeOutQuart,
                "time", .5f));
        }
    }


    /// <summary>
    /// Input is blocked while gears 0 and 1 turn -90 degrees and the anchor turns +90 degrees over
    /// 1.5 seconds, and three sounds play across 2.1 seconds. Only then is the solved flag saved
    /// and input restored.
    /// </summary>
    IEnumerator FinalMove()
    {
        Msg.Call("StopInputAllow");
        for (int i = 0; i < 3; i++)
        {
            if (i == 2)
                iTween.RotateAdd(_gears[i], iTween.Hash(
                "name", "RotateGear" + i,
                "isLocal", true,
                "z", 90,
                "easetype", iTween.EaseType.easeOutQuart,
                "time", 1.5f));
            else
                iTween.RotateAdd(_gears[i], iTween.Hash(
                "name", "RotateGear" + i,
                "isLocal", true,
                "z", -90,
                "easetype", iTween.EaseType.easeOutQuart,
                "time", 1.5f));
        }
        SoundMgr.PlaySound((GameObject)null, "Loc_114/RotGear3", false, false, 999f, false);
        yield return new WaitForSeconds(.5f);
        SoundMgr.PlaySound((GameObject)null, "Loc_114/RotGear3", false, false, 999f, false);
        yield return new WaitForSeconds(.5f);
        SoundMgr.PlaySound((GameObject)null, "Loc_114/RotGear3", false, false, 999f, false);
        yield return new WaitForSeconds(1.1f);

        StartCoroutine(CallLocationSolved());
        _solved = true;
        SaveToConfig();
        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// Every one of the twelve places must match its key, including the four hub places, which must
    /// be empty.
    /// </summary>
    bool CheckSolve()
    {
        bool solved = true;
        for (int p = 0; p < nPl; p++)
        {
            if (_places[p].curColor != _places[p].keyColor)
                solved = false;
        }
        if (solved || _doAnimate)
            StartCoroutine(FinalMove());
        return solved;
    }

    /// <summary>
    /// Among empty neighbors only, picks the one whose direction makes the smallest angle with the
    /// cursor offset; occupied neighbors are skipped. At the start, a chip on place 1 can only get
    /// 9, since places 0 and 2 are full.
    /// </summary>
    int SelectLink(Vector3 vM)
    {
        int[] neigh = _places[_chips[_chipMove].curNum].neighbors;
        float angMin = 360f;
        int res = -1;							//Вихідне значення в поганому випадку
        for (int i = 0; i < neigh.Length; i++)
        {
            if (_places[neigh[i]].curColor == Clr.none)
            {
                Vector2 vP = _places[neigh[i]].pos - _places[_chips[_chipMove].curNum].pos;
                float ang = Vector2.Angle((Vector2)vM, vP);
                if (angMin > ang)
                {
                    angMin = ang;
                    res = neigh[i];
                }
            }
        }
        return res;
    }

    void StartMove(int chipNum)
    {
        _chipMove = chipNum;
    }

    /// <summary>
    /// Only a release of the dragged chip ends the drag. The chip eases over 0.2 seconds to its
    /// current place, keeping its z. Saving and checking run on every release.
    /// </summary>
    void StopMove(int chipNum)
    {
        if (chipNum == _chipMove)
        {
            Vector3 vP = Sprt.ReplaceZ((Vector3)_places[_chips[_chipMove].curNum].pos, _chips[_chipMove].go.transform.localPosition);
            iTween.MoveTo(_chips[_chipMove].go, iTween.Hash
                (
                    "position", vP,
                    "isLocal", true,
                    "easetype", iTween.EaseType.easeOutQuart,
                    "time", .2f
                ));

            //////////////// For Link //////////////
            _linkToMove = -1;
            _chipMove = -1;
        }
        SaveToConfig();
        CheckSolve();
    }

    ///////////////////////////////////////////////
    private void ChipMouseDown(object paramHash)
    {
        var h = paramHash as Hashtable;
        if (h == null) return;
        var senderControl = (BaseControl)h["Sender"];
        if (senderControl == null) return;
        // Turns the control name "ChipN" into the chip index N; a name without a numeric remainder
        // makes Convert throw.
        var senderNumS = senderControl.iName.Replace("Chip", string.Empty);
        var senderNum = Convert.ToInt32(senderNumS);
        StartMove(senderNum);
    }

    private void ChipMouseUp(object paramHash)
    {
        var h = paramHash as Hashtable;
        if (h == null) return;
        var senderControl = (BaseControl)h["Sender"];
        if (senderControl == null) return;
        var senderNumS = senderControl.iName.Replace("Chip", string.Empty);
        var senderNum = Convert.ToInt32(senderNumS);
        StopMove(senderNum);
    }

    private void SetFromConfig(object paramHash)
    {
        // All places are cleared first, so only the chips' own places end up colored.
        for (int p = 0; p < nPl; p++)
            _places[p].curColor = Clr.none;

        if (_windowControl.iConfig.Contains("Saved"))
        {
            var cfg = _windowControl.iConfig["Saved"] as Hashtable;
            if (cfg.Contains("chips"))
            {
                ArrayList anchors = cfg["chips"] as ArrayList;
                // The saved list must hold at least nCh place numbers, in chip order.
                for (var cnt = 0; cnt < nCh; cnt++)	//Startplace set
                {
                    _chips[cnt].go.transform.localPosition = _places[(int)anchors[cnt]].pos;
                    _places[(int)anchors[cnt]].curColor = _chips[cnt].color;
                    _chips[cnt].curNum = (int)anchors[cnt];
                }

            }
            // A missing key reads as false.
            _solved = cfg.Contains("solved") && (bool)cfg["solved"];
            _doAnimate = cfg.Contains("DoAnimate") && (bool)cfg["DoAnimate"];
        }
        // Colors places from each chip's curNum, which also covers having no save, where the chips
        // keep their starting places from Awake.
        for (var cnt = 0; cnt < nCh; cnt++) _places[_chips[cnt].curNum].curColor = _chips[cnt].color;

        CheckSolve();
    }

}
