/*
 * Runs a 4x4 toggle puzzle in which each cell is a pair of green and red controls named
 * GreenGB1..16 and RedGB1..16, wrapped in a Button that keeps its on state. DoAwake builds the
 * grid row by row from those controls. A ChipMouseUp message flips the clicked cell's whole row
 * and column, and DoCheckSolve reports solved once every cell is on. Quick solve sets all cells on
 * and reset sets them all off, one row per 0.1 seconds.
 */
using UnityEngine;
using System.Collections;
using ObteRia;
using System;

public class Loc012Actions : MGActions
{
    private Button[,] buttons;
    private Hashtable _saved;
    private BaseMasterInterfaceControl _exit;

    int count = 16;                //всего полей
    /// <summary>
    /// Side length of the square grid, 4 for 16 cells; every loop runs over qcount by qcount.
    /// </summary>
    int qcount = (int)Math.Sqrt(16); //кол-во граней (сторон)

    protected override void DoOnEnable()
    {
        Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
    }

    protected override void DoOnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
    }

    protected override void DoAwake()
    {
        windowControl = gameObject.GetComponent<BaseWindowControl>();
        buttons = new Button[count, count];
        // Controls are numbered from 1 in row-major order, so number 6 lands at row 1, column 1.
        int i = 1;
        for (int j = 0; j < qcount; j++)
        {
            for (int k = 0; k < qcount; k++)
            {
                BaseMasterInterfaceControl goOn = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("GreenGB" + i.ToString());
                BaseMasterInterfaceControl goOff = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("RedGB" + i.ToString());
                buttons[j, k] = new Button(goOn, goOff, i);
                // The initial state is read from the green control's enabled flag rather than set
                // through setOn, so nothing is redrawn here.
                buttons[j, k].isOn = goOn.interfaceEnabled;
                i++;
                
            }
        }

    }

    void ChipMouseUp(object paramHash)
    {
        {
            Hashtable hash = paramHash as Hashtable;

            if (hash == null)
                return;

            BaseControl sender = (BaseControl)hash["Sender"];
            if (sender == null)
            {
                return;
            }
            // Stripping both prefixes makes a green click and a red click map to the same cell
            // number.
            string name = sender.iName.Replace("RedGB", string.Empty).Replace("GreenGB", string.Empty);
            int number = System.Convert.ToInt32(name);

            // Turns the 1-based number back into a row and a column; number 7 gives t = 6 / 4 = 1
            // and u = 6 % 4 = 2.
            int t = (number - 1) / 4;
            int u = (number - 1) % 4;

            if (Stat.isDebug)
                Debug.Log(t + ", " + u);

            // The clicked cell flips once here, and the loop skips it on both axes so it is not
            // flipped again; for number 7 this flips row 1 columns 0, 1 and 3 and column 2 rows 0,
            // 2 and 3, seven cells in all.
            buttons[t, u].setOn(!buttons[t, u].isOn);
            for (int tt = 0; tt < qcount; tt++)
            {
                if (tt != u)
                    buttons[t, tt].setOn(!buttons[t, tt].isOn);
                if (tt != t)
                    buttons[tt, u].setOn(!buttons[tt, u].isOn);
            }
            CheckSolve();
        }
    }

    protected override bool DoCheckSolve()
    {
        {
            bool solved = true;
            for (int i = 0; i < qcount; i++)
            {
                for (int u = 0; u < qcount; u++)
                {
                    if (buttons[i, u].isOn == false)
                        solved = false;
                }
            }
            if (solved)
            {
                if (Stat.isDebug)
                    Debug.Log("Решено!");
            }
            else 
            {
                if (Stat.isDebug)
                    Debug.Log("НЕ Решено!");
            }
            return solved;
        }
    }

    private IEnumerator SetAllBtnToOn(bool on = true)
    {
        for (int i = 0; i < qcount; i++)
        {
            for (int u = 0; u < qcount; u++)
            {
                buttons[i, u].setOn(on);
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    protected override void DoQuickSolve()
    {
        // Unity runs the coroutine up to its first yield at once, so only the first row is on when
        // the base method runs and the other rows follow at 0.1 second steps.
        StartCoroutine(SetAllBtnToOn(true));
        base.DoQuickSolve();
    }

    protected override void DoReset()
    {
        StartCoroutine(SetAllBtnToOn(false));
        if (Stat.isDebug)
            Debug.Log("DoReset отработало");
    }

    class Button
    {
        private BaseMasterInterfaceControl goOn;
        private BaseMasterInterfaceControl goOff;
        public bool isOn;
        public int Number;


        public Button(BaseMasterInterfaceControl cgoOn, BaseMasterInterfaceControl cgoOff, int num)
        {
            goOn = cgoOn;
            goOff = cgoOff;
            Number = num;
        }

        /// <summary>
        /// Passes the state to the green control and its negation to the red one, which keeps the
        /// pair opposite.
        /// </summary>
        public void setOn(bool on = true)
        {
            isOn = on;
            goOn.ChangeEnabled(isOn, isOn, false, true, true);
            goOff.ChangeEnabled(!isOn, !isOn, false, true, true);
        }

    }
}
