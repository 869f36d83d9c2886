/*
 * Runs a puzzle of sixteen chips, grouped four to a box in four boxes, with a gear that spins
 * during moves. Clicking a chip is reported through the ChipMouseDown message and starts PutChip.
 * The chip turns by -90 degrees, then its box moves to a fixed spot, turns by -90 carrying its
 * four chips, and moves back. Both angles are then snapped to multiples of 90, the state is saved
 * and the solution checked. The puzzle is solved when every chip's local z is 0, with five chips
 * also accepted at 180. The saved state is two lists of z angles, boxes then chips, in list order.
 */
using ObteRia;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
public class Loc053Actions : MGActions 
{
	BaseMasterInterfaceControl _gear;
    /// <summary>
    /// Chips in the order their R1..R16 controls were found; the indices in SetStartPos and the
    /// saved chip list follow this order.
    /// </summary>
    List<BaseMasterInterfaceControl> _listChip = new List<BaseMasterInterfaceControl>();
    /// <summary>
    /// Box1 to Box4 in order; chips are parented to these, so turning a box carries its four chips.
    /// </summary>
    List<BaseMasterInterfaceControl> _listBox = new List<BaseMasterInterfaceControl>();

    /// <summary>
    /// Keeps RotateGear spinning; it is set during a PutChip move and cleared after that move's
    /// snapping.
    /// </summary>
    bool _rotate = false;
    /// <summary>
    /// True when a chip click may start PutChip; false while a move is running.
    /// </summary>
    bool _movePath = true;
    /// <summary>
    /// The boxes' local positions from DoAwake, restored by DoReset.
    /// </summary>
    Vector3 [] startPos = new Vector3[4];
	
    Hashtable _saved;

    bool myDebug = false;
	
	protected override void DoOnEnable () 
	{
		// Paired with the RemoveListener below, so clicks are handled only while the component is
		// enabled.
		Msg.AddListener(gameObject,"ChipMouseDown",ChipMouseDown);
	}
	
	protected override void DoOnDisable ()
	{
		Msg.RemoveListener(gameObject,"ChipMouseDown",ChipMouseDown);
	}

	protected override void DoAwake () 
	{
        windowControl = gameObject.GetComponent<BaseWindowControl>();
        
        _gear = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Gear");
        int i = 0;
        for (int j = 1; j < 5; j++)
        {
            var objBoxOne = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Box" + j);
            // The index i matches the box's place in _listBox when all four boxes are found.
            startPos[i] = objBoxOne.gameObject.transform.localPosition;
            if (objBoxOne)
                _listBox.Add(objBoxOne);
            i++;
        }

        for (int j = 1; j < 17; j++)
        {
            var objBox = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R" + j);
            if (objBox)
            {
                _listChip.Add(objBox);
                // If R1..R16 are read as four rows of four, each box takes one 2-by-2 block of
                // that grid: 1, 2, 5, 6 for box1; 3, 4, 7, 8 for box2; and so on.
                if (j == 1 || j == 2 || j == 5 || j == 6)
                {
                    objBox.gameObject.transform.parent = _listBox[0].gameObject.transform;
                }
                if (j == 3 || j == 4 || j == 7 || j == 8)
                {
                    objBox.gameObject.transform.parent = _listBox[1].gameObject.transform;
                }
                if (j == 9 || j == 10 || j == 13 || j == 14)
                {
                    objBox.gameObject.transform.parent = _listBox[2].gameObject.transform;
                }
                if (j == 11 || j == 12 || j == 15 || j == 16)
                {
                    objBox.gameObject.transform.parent = _listBox[3].gameObject.transform;
                }
            }
        }
        // The scrambled start is applied at once; DoSetFromConfig may later overwrite it with
        // saved angles.
        SetStartPos();
	}

    /// <summary>
    /// Builds the starting scramble. The first call zeroes every box and chip, then each call
    /// repeats the click move instantly; for example, the chip at index 2 and its box are each
    /// turned by -90 three times.
    /// </summary>
    void SetStartPos() 
	{
        if (Stat.isDebug && myDebug)
        {
            Debug.Log("Сбрасываем на SetStartPos");
        }
		
        PutChipNow(_listChip[0], 1, true);
        PutChipNow(_listChip[2], 3);
        PutChipNow(_listChip[5], 2);
        PutChipNow(_listChip[8], 1);
        PutChipNow(_listChip[10], 1);
        PutChipNow(_listChip[11], 2);
        PutChipNow(_listChip[14], 1);
        PutChipNow(_listChip[15], 3);
	}

    /// <summary>
    /// Fades boxes and chips out, rebuilds the scramble while they are hidden, fades them back in,
    /// then re-enables clicks and saves; DoReset uses it.
    /// </summary>
    IEnumerator FadeStartPos()
    {
        float tmFade = 0.8f;
        foreach (var bm in _listBox)
        {
            Sprt.FadeShow(bm.gameObject.transform.gameObject, false, 1.0f, tmFade);
        }
        foreach (var bm in _listChip)
        {
            Sprt.FadeShow(bm.gameObject.transform.gameObject, false, 1.0f, tmFade);
        }

        yield return new WaitForSeconds(tmFade);
        SetStartPos();
        foreach (var bm in _listBox)
        {
            Sprt.FadeShow(bm.gameObject.transform.gameObject, true, 1.0f, tmFade);
        }
        foreach (var bm in _listChip)
        {
            Sprt.FadeShow(bm.gameObject.transform.gameObject, true, 1.0f, tmFade);
        }
        yield return new WaitForSeconds(tmFade);
        _movePath = true;

        SaveToConfig();
    }

    /// <summary>
    /// Runs the quick-solve animation: while hidden, every box and chip is set to local z 0, which
    /// passes DoCheckSolve for all chips.
    /// </summary>
    IEnumerator SetSolvePos()
    {
        float tmFade = 0.8f;
        foreach (var bm in _listBox)
        {
            Sprt.FadeShow(bm.gameObject.transform.gameObject, false, 1.0f, tmFade);
        }
        foreach (var bm in _listChip)
        {
            Sprt.FadeShow(bm.gameObject.transform.gameObject, false, 1.0f, tmFade);
        }

        yield return new WaitForSeconds(tmFade);
        foreach (var bm in _listBox)
        {
            bm.gameObject.transform.localEulerAngles = new Vector3(0,0,0);
            Sprt.FadeShow(bm.gameObject.transform.gameObject, true, 1.0f, tmFade);
        }
        foreach (var bm in _listChip)
        {
            bm.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            Sprt.FadeShow(bm.gameObject.transform.gameObject, true, 1.0f, tmFade);
        }
        yield return new WaitForSeconds(tmFade);
    }

    /// <summary>
    /// Performs an instant click with no animation and no gear: each of num steps turns the chip by
    /// -90 and then its parent box by -90. toNull first zeroes every box and chip, so the scramble
    /// starts from a known state.
    /// </summary>
    void PutChipNow(BaseMasterInterfaceControl obj, int num = 1, bool toNull = false)
    {
        float angle = -90f;
        if (toNull)
        {
            foreach (var bm1 in _listBox)
            {
                bm1.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            foreach (var bm1 in _listChip)
            {
                bm1.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }
        for (int i = 0; i < num; i++)
        {
            obj.gameObject.transform.Rotate(0f, 0, angle);
            Transform parBox = obj.transform.parent;
            parBox.Rotate(0f, 0, angle);
        }
    }

    /// <summary>
    /// Animates a chip click. The chip starts a 1 s local turn of -90. After 0.51 s its box, if
    /// named box1 to box4 in any case, moves to a fixed per-box position, starts its own 1 s turn
    /// of -90 and moves back, with each wait 0.51 s. The 1 s turns overlap the moves, but with
    /// these times both have ended by the snap step at about 2.04 s.
    /// </summary>
    IEnumerator PutChip(BaseMasterInterfaceControl obj)
    {
        float tmMove = 0.5f;
        float tmRotate = 1.0f;
        // Blocks further clicks until the end of this move.
        _movePath = false;
	    _rotate = true;
       
        Vector3 angle = obj.gameObject.transform.localEulerAngles;
		iTween.RotateTo(obj.gameObject,iTween.Hash("isLocal",true,"z",angle.z - 90,"time",tmRotate));
        yield return new WaitForSeconds(tmMove + 0.01f);

        Vector3 boxPos = new Vector3(0, 0, 0);
        Vector3 sPos = new Vector3(0, 0, 0);
        bool canBox = false;
        // The box is the chip's parent, as set up in DoAwake; a chip under any other parent only
        // turns, with no box move and no snap.
        GameObject prt = obj.transform.parent.gameObject;
        if (prt.name.ToLower() == "box1")
        {
            sPos = prt.transform.localPosition;
            boxPos = new Vector3(302f, 609f, sPos.z);
            canBox = true;
        }

        if (prt.name.ToLower() == "box2")
        {
            sPos = prt.transform.localPosition;
            boxPos = new Vector3(745, 609, sPos.z);
            canBox = true;
        }

        if (prt.name.ToLower() == "box3")
        {
            sPos = prt.transform.localPosition;
            boxPos = new Vector3(302f, 165.5f, sPos.z);
            canBox = true;
        }

        if (prt.name.ToLower() == "box4")
        {
            sPos = prt.transform.localPosition;
            boxPos = new Vector3(745f, 165.5f, sPos.z);
            canBox = true;
        }

        if (canBox)
        {
            // The gear spins while _rotate is true, and _rotate is cleared after the snapping
            // below.
            StartCoroutine(RotateGear());
            iTween.MoveTo(prt, iTween.Hash("isLocal", true, "position", boxPos, "easetype", iTween.EaseType.linear, "time", tmMove));
            yield return new WaitForSeconds(tmMove + 0.01f);

            angle = prt.transform.localEulerAngles;
            iTween.RotateTo(prt, iTween.Hash("isLocal", true, "z", angle.z - 90, "time", tmRotate));
            yield return new WaitForSeconds(tmMove + 0.01f);

            iTween.MoveTo(prt, iTween.Hash("isLocal", true, "position", sPos, "easetype", iTween.EaseType.linear, "time", tmMove));
            yield return new WaitForSeconds(tmMove + 0.01f);

            StopCoroutine("RotateGear");

            angle = obj.transform.localEulerAngles;
            if (angle.z > 0 && angle.z < 3)
            {
                obj.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            if (angle.z > 90 && angle.z < 91)
            {
                obj.transform.localEulerAngles = new Vector3(0, 0, 90);
            }
            if (angle.z > 180 && angle.z < 190)
            {
                obj.transform.localEulerAngles = new Vector3(0, 0, 180);
            }
            // Rounds to the nearest multiple of 90 and wraps the result into 0..360, removing
            // drift from the tween. For example, 359.8 gives round(3.998)*90 = 360, which wraps to
            // 0, and 89.6 gives 90.
            obj.transform.localEulerAngles = new Vector3(0, 0, Mathf.Repeat(Mathf.Round(angle.z / 90f) * 90f, 360f));

            angle = prt.transform.localEulerAngles;
            if (angle.z > 0 && angle.z < 3)
            {
                prt.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            if (angle.z > 90 && angle.z < 91)
            {
                prt.transform.localEulerAngles = new Vector3(0, 0, 90);
            }
            if (angle.z > 180 && angle.z < 190)
            {
                prt.transform.localEulerAngles = new Vector3(0, 0, 180);
            }
            // Applies the same snap to the box, so the exact 0 and 180 tests in DoCheckSolve can
            // match.
            prt.transform.localEulerAngles = new Vector3(0, 0, Mathf.Repeat(Mathf.Round(angle.z / 90f) * 90f, 360f));
            _rotate = false;
        }

	    // Runs for boxed and unboxed chips alike; clicks are re-enabled only after saving and
	    // checking.
	    SaveToConfig();
        CheckSolve();
        _movePath = true;
	}

    /// <summary>
    /// Spins the gear's world z by 180 degrees per second, one step per frame, until _rotate is
    /// cleared.
    /// </summary>
    IEnumerator RotateGear()
    {
        _rotate = true;
        while(_rotate)
        {
            Vector3 oldAngle = _gear.gameObject.gameObject.transform.eulerAngles;
            _gear.gameObject.gameObject.transform.eulerAngles = new Vector3(0,0,oldAngle.z + 90f*Time.deltaTime*2f);
            yield return null;
        }
    }	
	
	/// <summary>
	/// Expects a Hashtable with the clicked control under "Sender" and looks that control up by its
	/// iName. Only chips in _listChip react, and only when no move is running.
	/// </summary>
	void ChipMouseDown(object paramHash)
	{
		Hashtable h = paramHash as Hashtable;
		if(h==null)
		{
			return;
		}
		var sender = (BaseControl)h["Sender"];
		if(sender==null)
		{
			return;
		}
		var name = sender.iName;
        BaseMasterInterfaceControl bm = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(name);

        if (Stat.isDebug && myDebug)
        {
            Debug.Log("клик по=" + name);
        }
		// Chip
		if(bm && _movePath==true && _listChip.Contains(bm)==true)
		{
            StartCoroutine(PutChip(bm));
		}
	}

    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
        if (miniGameSaved != null)
        {
            _saved = miniGameSaved;
            GetSavedPos();
        }
    }

    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
        SetSavedPos();
        miniGameSaved = _saved;
    }

    /// <summary>
    /// Checks each chip's local z relative to its box: r3, r5, r8, r9 and r12 pass at 0 or 180, and
    /// every other chip only at 0. Box angles are not checked. The exact float comparisons rely on
    /// the snapping in PutChip, and the loop stops at the first failing chip.
    /// </summary>
    protected override bool DoCheckSolve()
	{
        if (Stat.isDebug && myDebug)
        {
            Debug.Log("DoCheckSolve");
        }
	
		bool isSolve = true;

		foreach (var v in _listChip)
		{
            Transform t1 = v.gameObject.transform;
			
			if(isSolve == false)
				break;
			
			switch(t1.name.ToLower())
			{
				case "r5":
				case "r8":
				case "r9":
				case "r12":
				case "r3":
                    if (t1.localEulerAngles.z != 0 && t1.localEulerAngles.z != 180)
					{
						isSolve = false;
					}
					break;
				default:
                    if (t1.localEulerAngles.z != 0)
					{
						isSolve = false;
					}
					break;
			}
		}

        if (isSolve)
        {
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

    /// <summary>
    /// Restores only when ChipsCurrPos exists; BoxCurrPos is then read as well. Both lists are
    /// applied by index to _listBox and _listChip, in the order SetSavedPos wrote them. Returns
    /// whether anything was restored.
    /// </summary>
    bool GetSavedPos()
    {
        bool stat = false;
        if (_saved.Contains("ChipsCurrPos") == true)
        {
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("берем в GetSavedPos");
            }
            stat = true;
            ArrayList posArr = _saved["BoxCurrPos"] as ArrayList;
            for (int i = 0; i < posArr.Count; i++)
            {
                _listBox[i].gameObject.transform.localEulerAngles = new Vector3(0, 0, (float)posArr[i]);
            }

            posArr = _saved["ChipsCurrPos"] as ArrayList;
            for (int j = 0; j < posArr.Count; j++)
            {
                _listChip[j].gameObject.transform.localEulerAngles = new Vector3(0, 0, (float)posArr[j]);
            }
        }
        return stat;
    }

    /// <summary>
    /// Stores the local z of each box under BoxCurrPos and of each chip under ChipsCurrPos, in list
    /// order. The values are floats, matching the casts in GetSavedPos.
    /// </summary>
    void SetSavedPos()
    {
        ArrayList posArr = new ArrayList();
        _saved.AddEx<ArrayList>("BoxCurrPos", posArr);
        foreach (var v in _listBox)
        {
            posArr.Add(v.gameObject.transform.localEulerAngles.z);
        }

        posArr = new ArrayList();
        _saved.AddEx<ArrayList>("ChipsCurrPos", posArr);
        foreach (var v in _listChip)
        {
            posArr.Add(v.gameObject.transform.localEulerAngles.z);
        }
    }

	/// <summary>
	/// Stops running moves and fades, cancels box tweens and returns the boxes to their DoAwake
	/// positions before the fade back to the scramble. A move cut short leaves _movePath false
	/// until FadeStartPos ends.
	/// </summary>
	protected override void DoReset()
	{
        StopAllCoroutines();
        int i = 0;
        foreach (var bm in _listBox)
        {
            iTween.Stop(bm.gameObject);
            bm.gameObject.transform.localPosition = startPos[i];
            i++;
        }

        StartCoroutine("FadeStartPos");
	}

    protected override void DoQuickSolve()
    {
        if (Stat.isDebug && myDebug)
        {
            Debug.Log("Быстрое решение - DoQuickSolve");
        }
        // The solve fade runs as a coroutine, while base.DoQuickSolve is called right away.
        StartCoroutine("SetSolvePos");
        base.DoQuickSolve();
    }

    protected override void DoFinalMove () 
	{
		
	}
}
