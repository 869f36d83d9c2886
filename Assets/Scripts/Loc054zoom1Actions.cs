/*
 * Runs a five-row puzzle in which each row holds four chips, and a move hides one chip and shows
 * the next. DoAwake looks up the twenty controls by name into five row arrays. A ChipMouseDown
 * message reads the row digit from the clicked control's name, and NextChip starts MoveChips on
 * that row's first enabled chip: that chip slides up while the next chip in the row rises into its
 * place. The _canMove flag is shared by all rows and blocks new moves until the slide ends.
 * CheckSolve then runs, and DoCheckSolve wants the third chip enabled in every row.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class Loc054zoom1Actions : MGActions
{
    private Hashtable _saved;
    /// <summary>
    /// One array per row, indexed by column letter: element 0 is that row's A control, 1 is B, 2 is
    /// C and 3 is D.
    /// </summary>
    private BaseMasterInterfaceControl[] _arr1 = new BaseMasterInterfaceControl[4];
    private BaseMasterInterfaceControl[] _arr2 = new BaseMasterInterfaceControl[4];
    private BaseMasterInterfaceControl[] _arr3 = new BaseMasterInterfaceControl[4];
    private BaseMasterInterfaceControl[] _arr4 = new BaseMasterInterfaceControl[4];
    private BaseMasterInterfaceControl[] _arr5 = new BaseMasterInterfaceControl[4];
    /// <summary>
    /// False while MoveChips is animating; NextChip returns at once while it is false, so clicks in
    /// any row are ignored until the current slide ends.
    /// </summary>
    private bool _canMove = true;
    private bool myDebug = true;

    protected override void DoOnEnable () {
        Msg.AddListener (this.gameObject, "ChipMouseDown", ChipMouseDown);
    }

    protected override void DoOnDisable () {
        Msg.RemoveListener (this.gameObject, "ChipMouseDown", ChipMouseDown);
    }

    /// <summary>
    /// Every lookup here has to succeed, because NextChip and DoCheckSolve read all twenty entries
    /// without null checks.
    /// </summary>
    protected override void DoAwake () {
        _arr1[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("A1");
        _arr1[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("B1");
        _arr1[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("C1");
        _arr1[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("D1");
        _arr2[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("A2");
        _arr2[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("B2");
        _arr2[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("C2");
        _arr2[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("D2");
        _arr3[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("A3");
        _arr3[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("B3");
        _arr3[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("C3");
        _arr3[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("D3");
        _arr4[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("A4");
        _arr4[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("B4");
        _arr4[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("C4");
        _arr4[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("D4");
        _arr5[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("A5");
        _arr5[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("B5");
        _arr5[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("C5");
        _arr5[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("D5");
    }

    private void ChipMouseDown (object paramHash) {
        Hashtable sender = paramHash as Hashtable;
        if (sender == null)
            return;
        // A missing Sender entry gives null and the click is ignored; an entry of another type
        // makes the cast throw.
        BaseControl obj = (BaseControl)sender["Sender"];

        if (obj == null) {
            return;
        }

        string iName = obj.iName;
        // The name is read as a letter plus a row digit, so "C4" gives mName "C" and iRow 4. Only
        // the row decides the move, so a click on any chip of a row moves that row's enabled chip.
        // A name shorter than two characters, or one whose second character is not a digit, makes
        // Substring or ToInt32 throw.
        string mName = iName.Substring (0, 1);
        string numCol = iName.Substring (1, 1);
        int iRow = System.Convert.ToInt32 (numCol);
        if (Stat.isDebug && myDebug) Debug.Log ("Двигаем " + mName + ", " + iRow);
        // Rows outside 1..5 fall through the switch and nothing moves.
        switch (iRow) {
            case 1: // первый ряд
                NextChip (_arr1);
                break;
            case 2:
                NextChip (_arr2);
                break;
            case 3:
                NextChip (_arr3);
                break;
            case 4:
                NextChip (_arr4);
                break;
            case 5:
                NextChip (_arr5);
                break;
        }

    }

    /// <summary>
    /// Takes the first enabled chip as cur and the chip after it as next, wrapping from D back to
    /// A. With B2 enabled, cur is B2 and next is C2; with D2 enabled, next is A2. If no chip in the
    /// row is enabled, cur stays null and no animation starts.
    /// </summary>
    private void NextChip (BaseMasterInterfaceControl[] arr) {
        if (!_canMove) return;
        BaseMasterInterfaceControl cur = null;
        BaseMasterInterfaceControl next = null;
        for (int i = 0; i < 4; i++) {
            if (arr[i].interfaceEnabled) {
                cur = arr[i];
                if (i < 3) {
                    next = arr[i+1];
                }
                else {
                    next = arr[0];
                }
                break;
            }
        }
        if (cur != null && next != null) {
            StartCoroutine (MoveChips (cur, next));
        }
    }

    /// <summary>
    /// _canMove is set false before the first yield, so the flag is already down when
    /// StartCoroutine returns to NextChip, and a second click in the same frame is rejected.
    /// </summary>
    private IEnumerator MoveChips (BaseMasterInterfaceControl cur, BaseMasterInterfaceControl next) {
        float tmMove = .5f;
        float yUp = 520;
        float yDown = 418;
        _canMove = false;
        var curPos = cur.gameObject.transform.localPosition;
        // The incoming chip is first dropped to y 418 at its own x and z, then tweened to cur's
        // saved local position while cur tweens up to y 520. Both tweens take tmMove seconds.
        next.gameObject.transform.localPosition = new Vector3 (next.gameObject.transform.localPosition.x, yDown,
            next.gameObject.transform.localPosition.z);
        iTween.MoveTo (cur.gameObject, iTween.Hash ("name", cur.gameObject.name, "isLocal", true, "position",
            new Vector3 (cur.gameObject.transform.localPosition.x, yUp, cur.gameObject.transform.localPosition.z), "easetype",
            iTween.EaseType.easeInSine, "time", tmMove));
        // next is enabled before the wait so it shows while rising; cur is disabled only after the
        // wait, so for tmMove seconds both chips of the row are enabled.
        next.ChangeEnabled (true, true);
        iTween.MoveTo (next.gameObject, iTween.Hash ("name", next.gameObject.name, "isLocal", true, "position", curPos, "easetype",
            iTween.EaseType.easeInSine, "time", tmMove));
        yield return new WaitForSeconds (tmMove);
        cur.ChangeEnabled (false, false);
        _canMove = true;
        // Runs after cur is disabled, so the check sees the row's new state.
        CheckSolve ();
    }

    /* ---- ОБЯЗАТЕЛЬНЫЙ МЕТОД -------- */

    protected override void DoSetFromConfig (Hashtable miniGameSaved) {
        // A null table keeps whatever _saved held before; the table is only stored, and no chip
        // state is read from it.
        if (miniGameSaved != null) {
            _saved = miniGameSaved;
        }
    }

    protected override void DoSaveToConfig (Hashtable miniGameSaved) {
        miniGameSaved = _saved;
    }

    /// <summary>
    /// Solved when the C control (index 2) of all five rows is enabled; other chips are not
    /// checked.
    /// </summary>
    protected override bool DoCheckSolve () {
        bool issolved = false;
        if (_arr1[2].interfaceEnabled && _arr2[2].interfaceEnabled
            && _arr3[2].interfaceEnabled && _arr4[2].interfaceEnabled
            && _arr5[2].interfaceEnabled) {
            issolved = true;
        }
        if (issolved) {
            if (Stat.isDebug && myDebug) Debug.Log ("Решено!");
        }
        else {
            if (Stat.isDebug && myDebug) Debug.Log ("НЕ Решено!");
        }
        return issolved;
    }
}
