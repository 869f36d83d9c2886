/*
 * Runs a rotating-tile puzzle on a 5 by 7 grid: each tile has four openings, a click turns a tile
 * a quarter step, and power spreads from one fixed tile through pairs of facing openings. DoAwake
 * ties each tile's sprite, power overlay and edge lamps to a Block, then scrambles the tiles with
 * SetStartPos. A click arrives through the ChipMouseDown message and starts the MoveToAngle
 * coroutine, which changes the tile's data, animates, reruns the flood fill in CheckBlocks, saves
 * and checks the solution. The _canMove flag, shared by the coroutines, drops clicks while a turn
 * animates, and turns are saved and restored as a flat row-major list of cycles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class Loc119zoom5Actions : MGActions
{
    /// <summary>
    /// Grid coordinate: row is the first index of _arrBlock (0 to 4) and col the second (0 to 6).
    /// </summary>
    private class Pos
    {
        public Pos(int row, int col)
        {
            this.row = row;
            this.col = col;
        }

        public int row;
        public int col;
    }

    /// <summary>
    /// One tile: its rotating sprite, a power overlay, up to four lamps, and its openings in conf,
    /// indexed by the same direction numbers as _arrNeigh.
    /// </summary>
    private class Block
    {
        /// <summary>
        /// The overlay is parented to the tile so it turns with it, and is hidden at once (time 0)
        /// until the first CheckBlocks. conf stores the given array itself, so each tile needs its
        /// own array, as DoAwake provides.
        /// </summary>
        public Block(GameObject block, GameObject power, int[] conf)
        {
            this.block = block;
            this.power = power;
            power.transform.parent = block.transform;
            Sprt.FadeShow(power, false, 1f, 0, false, true);
            this.conf = conf ;
            // Replaces the field's initial array; slots stay null unless DoAwake assigns a lamp,
            // and CheckLamp skips null slots.
            lamp = new GameObject[4];
        }

        /// <summary>
        /// Steps the turn count through 0, 1, 2, 3 and back to 0 and rotates the openings with it,
        /// so conf always equals the tile's cycle-0 openings shifted by cycle places. Example:
        /// cycle 3 becomes 0 and {1,1,0,1} becomes {1,1,1,0}.
        /// </summary>
        public int AddCycle()
        {
            cycle++;
            if (cycle > 3)
            {
                cycle = 0; 
            }
            AddConf();
            return cycle;
        }

        /// <summary>
        /// Shifts conf one place right with wraparound: new conf[0] is the old last entry, and
        /// every other entry takes the old value before it, read from tmpArr because conf is
        /// overwritten in place. Example: {0,1,0,1} becomes {1,0,1,0}. The tile's own array is
        /// changed and then returned.
        /// </summary>
        public int[] AddConf()
        {
            int[] tmpArr = new int[4];
            conf.CopyTo(tmpArr, 0);
            for (int j = 0; j < conf.Length; j++)
            {
                // Index 0 is written first, while conf still holds old values, so conf[Length-1]
                // here is still the old last entry.
                if (j == 0)
                {
                    conf[j] = conf[conf.Length-1];
                }
                else
                {
                    conf[j] = tmpArr[j - 1];
                }
            }
            return conf;
        }
        
        /// <summary>
        /// Fades the overlay over tmShow seconds; powerOn is set before CheckLamp because the lamps
        /// read it.
        /// </summary>
        public void CheckPower(bool newPowerOn, float tmShow = 0.5f)
        {
            Sprt.FadeShow(power, newPowerOn, 1f, tmShow, false, true);
            powerOn = newPowerOn;
            CheckLamp(tmShow);

        }

        /// <summary>
        /// Shows each attached lamp only when its side is open and the tile is powered. Returns
        /// false if any attached lamp stays dark, and true for a tile with no lamps.
        /// </summary>
        public bool CheckLamp(float tmShow = 0.5f)
        {
            bool result = true;
            for (int i = 0; i < lamp.Length; i++)
            {
                GameObject lampItem = lamp[i];
                if (lampItem != null)
                {
                    Sprt.FadeShow(lampItem, conf[i] == 1 && powerOn, 1f, tmShow, false, true);
                    if (conf[i] == 0 || !powerOn)
                    {
                        result = false; 
                    }
                }
            }
            return result;
        }

        public GameObject block;
        public GameObject power;

        public int cycle;
        public bool powerOn;
        public int[] conf = new int[4];
        public GameObject[] lamp = new GameObject[4];
    }

    /// <summary>
    /// Save table taken from DoSetFromConfig; SetSavedPos writes into it and GetSavedPos reads from
    /// it.
    /// </summary>
    Hashtable _saved;
    /// <summary>
    /// Row and column steps for directions 0 to 3: 0 is row+1, 1 is col+1, 2 is row-1, 3 is col-1.
    /// Opposite directions differ by 2, which CheckNeight relies on.
    /// </summary>
    Pos[] _arrNeigh = new Pos[]{new Pos(1,0),  new Pos(0,1), new Pos(-1,0), new Pos(0,-1)};
    /// <summary>
    /// Filled in DoAwake; every cell must hold a Block, because the foreach loops use each entry
    /// without a null check.
    /// </summary>
    Block[,] _arrBlock = new Block[5, 7];
    /// <summary>
    /// Tiles reached by the current flood fill, rebuilt from empty by each CheckBlocks.
    /// </summary>
    List<Block> listPower = new List<Block>();

    /// <summary>
    /// False while a MoveToAngle coroutine runs; ChipMouseDown ignores clicks until it is true
    /// again.
    /// </summary>
    bool _canMove = true;

    /// <summary>
    /// Lets Update run the first power check once, when the window first reaches the Show state.
    /// </summary>
    bool fistStart = true;

    /// <summary>
    /// Local switch for this class's log lines; Stat.isDebug must also be true.
    /// </summary>
    bool myDebug = true;
    
    protected override void DoOnEnable()
    {
        // This listener is the only way player input reaches the tiles.
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }
    protected override void DoOnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }

    /// <summary>
    /// Each tile takes its sprite from the named interface control and its overlay and lamps from
    /// children of the window found by name. Conf is the tile's openings at cycle 0, the layout
    /// DoQuickSolve turns every tile back to. Every lamp set here sits on a side that faces off the
    /// grid, for example lamp[3] of [0,0] faces col -1, so it lights only when the tile's opening
    /// points outward and power has reached the tile.
    /// </summary>
    protected override void DoAwake()
    {
        GameObject Cabel;
        GameObject Power;
        int[] Conf;
        
        Cabel = windowControl.GetInterfaceControl("E1").gameObject;
        Power = windowControl.transform.FindChild("E1b").gameObject;
        Conf = new int[] { 0, 1, 0, 1 };
        Block btE1  = new Block(Cabel, Power, Conf);
        btE1.lamp[3] = windowControl.transform.FindChild("e1c").gameObject;
        _arrBlock[0, 0] = btE1;

        Cabel = windowControl.GetInterfaceControl("E2").gameObject;
        Power = windowControl.transform.FindChild("E2b").gameObject;
        Conf = new int[] { 1, 1, 0, 1 };
        Block btE2 = new Block(Cabel, Power, Conf);
        _arrBlock[0, 1] = btE2;

        Cabel = windowControl.GetInterfaceControl("E3").gameObject;
        Power = windowControl.transform.FindChild("E3b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btE3 = new Block(Cabel, Power, Conf);
        btE3.lamp[2] = windowControl.transform.FindChild("e4c").gameObject;
        _arrBlock[0, 2] = btE3;

        Cabel = windowControl.GetInterfaceControl("E4").gameObject;
        Power = windowControl.transform.FindChild("E4b").gameObject;
        Conf = new int[] { 0, 1, 1, 0 };
        Block btE4 = new Block(Cabel, Power, Conf);
        _arrBlock[0, 3] = btE4;

        Cabel = windowControl.GetInterfaceControl("E5").gameObject;
        Power = windowControl.transform.FindChild("E5b").gameObject;
        Conf = new int[] { 1, 0, 1, 1 };
        Block btE4_ = new Block(Cabel, Power, Conf);
        btE4_.lamp[2] = windowControl.transform.FindChild("e5c").gameObject;
        _arrBlock[0, 4] = btE4_;

        Cabel = windowControl.GetInterfaceControl("E6").gameObject;
        Power = windowControl.transform.FindChild("E6b").gameObject;
        Conf = new int[] { 0, 1, 0, 1 };
        Block btE6 = new Block(Cabel, Power, Conf);
        _arrBlock[0, 5] = btE6;

        Cabel = windowControl.GetInterfaceControl("E7").gameObject;
        Power = windowControl.transform.FindChild("E7b").gameObject;
        Conf = new int[] { 1, 0, 1, 1 };
        Block btE7 = new Block(Cabel, Power, Conf);
        btE7.lamp[2] = windowControl.transform.FindChild("e7c").gameObject;
        _arrBlock[0, 6] = btE7;

        Cabel = windowControl.GetInterfaceControl("D1").gameObject;
        Power = windowControl.transform.FindChild("D1b").gameObject;
        Conf = new int[] { 1, 1, 1, 0 };
        Block btD1 = new Block(Cabel, Power, Conf);
        _arrBlock[1, 0] = btD1;

        Cabel = windowControl.GetInterfaceControl("D2").gameObject;
        Power = windowControl.transform.FindChild("D2b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btD2 = new Block(Cabel, Power, Conf);
        _arrBlock[1, 1] = btD2;

        Cabel = windowControl.GetInterfaceControl("D3").gameObject;
        Power = windowControl.transform.FindChild("D3b").gameObject;
        Conf = new int[] { 1, 0, 1, 1 };
        Block btD3 = new Block(Cabel, Power, Conf);
        _arrBlock[1, 2] = btD3;

        Cabel = windowControl.GetInterfaceControl("D4").gameObject;
        Power = windowControl.transform.FindChild("D4b").gameObject;
        Conf = new int[] { 1, 1, 1, 0 };
        Block btD4 = new Block(Cabel, Power, Conf);
        _arrBlock[1, 3] = btD4;

        Cabel = windowControl.GetInterfaceControl("D5").gameObject;
        Power = windowControl.transform.FindChild("D5b").gameObject;
        Conf = new int[] { 1, 1, 1, 0 };
        Block btD5 = new Block(Cabel, Power, Conf);
        _arrBlock[1, 4] = btD5;

        Cabel = windowControl.GetInterfaceControl("D6").gameObject;
        Power = windowControl.transform.FindChild("D6b").gameObject;
        Conf = new int[] { 0, 1, 0, 1 };
        Block btD6 = new Block(Cabel, Power, Conf);
        _arrBlock[1, 5] = btD6;

        Cabel = windowControl.GetInterfaceControl("D7").gameObject;
        Power = windowControl.transform.FindChild("D7b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btD7 = new Block(Cabel, Power, Conf);
        btD7.lamp[1] = windowControl.transform.FindChild("d7c").gameObject;
        _arrBlock[1, 6] = btD7;

        Cabel = windowControl.GetInterfaceControl("C1").gameObject;
        Power = windowControl.transform.FindChild("C1b").gameObject;
        Conf = new int[] { 1, 0, 0, 1 };
        Block btC1 = new Block(Cabel, Power, Conf);
        btC1.lamp[3] = windowControl.transform.FindChild("c1c").gameObject;
        _arrBlock[2, 0] = btC1;

        Cabel = windowControl.GetInterfaceControl("C2").gameObject;
        Power = windowControl.transform.FindChild("C2b").gameObject;
        Conf = new int[] { 1, 1, 0, 0 };
        Block btC2 = new Block(Cabel, Power, Conf);
        _arrBlock[2, 1] = btC2;

        Cabel = windowControl.GetInterfaceControl("C3").gameObject;
        Power = windowControl.transform.FindChild("C3b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btC3 = new Block(Cabel, Power, Conf);
        _arrBlock[2, 2] = btC3;

        Cabel = windowControl.GetInterfaceControl("C4").gameObject;
        Power = windowControl.transform.FindChild("C4b").gameObject;
        Conf = new int[] { 1, 0, 1, 1 };
        Block btC4 = new Block(Cabel, Power, Conf);
        _arrBlock[2, 3] = btC4;

        Cabel = windowControl.GetInterfaceControl("C5").gameObject;
        Power = windowControl.transform.FindChild("C5b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btC5 = new Block(Cabel, Power, Conf);
        _arrBlock[2, 4] = btC5;

        Cabel = windowControl.GetInterfaceControl("C6").gameObject;
        Power = windowControl.transform.FindChild("C6b").gameObject;
        Conf = new int[] { 0, 1, 0, 1 };
        Block btC6 = new Block(Cabel, Power, Conf);
        _arrBlock[2, 5] = btC6;

        Cabel = windowControl.GetInterfaceControl("C7").gameObject;
        Power = windowControl.transform.FindChild("C7b").gameObject;
        Conf = new int[] { 1, 1, 0, 1 };
        Block btC7 = new Block(Cabel, Power, Conf);
        btC7.lamp[1] = windowControl.transform.FindChild("c7c").gameObject;
        _arrBlock[2, 6] = btC7;

        Cabel = windowControl.GetInterfaceControl("B1").gameObject;
        Power = windowControl.transform.FindChild("B1b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btB1 = new Block(Cabel, Power, Conf);
        btB1.lamp[3] = windowControl.transform.FindChild("b1c").gameObject;
        _arrBlock[3, 0] = btB1;

        Cabel = windowControl.GetInterfaceControl("B2").gameObject;
        Power = windowControl.transform.FindChild("B2b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btB2 = new Block(Cabel, Power, Conf);
        _arrBlock[3, 1] = btB2;

        Cabel = windowControl.GetInterfaceControl("B3").gameObject;
        Power = windowControl.transform.FindChild("B3b").gameObject;
        Conf = new int[] { 1, 0, 0, 1 };
        Block btB3 = new Block(Cabel, Power, Conf);
        _arrBlock[3, 2] = btB3;

        Cabel = windowControl.GetInterfaceControl("B4").gameObject;
        Power = windowControl.transform.FindChild("B4b").gameObject;
        Conf = new int[] { 0, 1, 1, 0 };
        Block btB4 = new Block(Cabel, Power, Conf);
        _arrBlock[3, 3] = btB4;

        Cabel = windowControl.GetInterfaceControl("B5").gameObject;
        Power = windowControl.transform.FindChild("B5b").gameObject;
        Conf = new int[] { 1, 1, 0, 1 };
        Block btB5 = new Block(Cabel, Power, Conf);
        _arrBlock[3, 4] = btB5;

        Cabel = windowControl.GetInterfaceControl("B6").gameObject;
        Power = windowControl.transform.FindChild("B6b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btB6 = new Block(Cabel, Power, Conf);
        _arrBlock[3, 5] = btB6;

        Cabel = windowControl.GetInterfaceControl("B7").gameObject;
        Power = windowControl.transform.FindChild("B7b").gameObject;
        Conf = new int[] { 1, 0, 1, 1 };
        Block btB7 = new Block(Cabel, Power, Conf);
        _arrBlock[3, 6] = btB7;

        Cabel = windowControl.GetInterfaceControl("A1").gameObject;
        Power = windowControl.transform.FindChild("A1b").gameObject;
        Conf = new int[] { 1, 1, 0, 1 };
        Block btA1 = new Block(Cabel, Power, Conf);
        btA1.lamp[0] = windowControl.transform.FindChild("a1c").gameObject;
        btA1.lamp[3] = windowControl.transform.FindChild("a1c2").gameObject;
        _arrBlock[4, 0] = btA1;

        Cabel = windowControl.GetInterfaceControl("A2").gameObject;
        Power = windowControl.transform.FindChild("A2b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btA2 = new Block(Cabel, Power, Conf);
        _arrBlock[4, 1] = btA2;

        Cabel = windowControl.GetInterfaceControl("A3").gameObject;
        Power = windowControl.transform.FindChild("A3b").gameObject;
        Conf = new int[] { 1, 0, 1, 1 };
        Block btA3 = new Block(Cabel, Power, Conf);
        btA3.lamp[0] = windowControl.transform.FindChild("a3c").gameObject;
        _arrBlock[4, 2] = btA3;

        Cabel = windowControl.GetInterfaceControl("A4").gameObject;
        Power = windowControl.transform.FindChild("A4b").gameObject;
        Conf = new int[] { 1, 1, 0, 1 };
        Block btA4 = new Block(Cabel, Power, Conf);
        btA4.lamp[0] = windowControl.transform.FindChild("a4c").gameObject;
        _arrBlock[4, 3] = btA4;

        Cabel = windowControl.GetInterfaceControl("A5").gameObject;
        Power = windowControl.transform.FindChild("A5b").gameObject;
        Conf = new int[] { 0, 1, 0, 1 };
        Block btA5 = new Block(Cabel, Power, Conf);
        _arrBlock[4, 4] = btA5;

        Cabel = windowControl.GetInterfaceControl("A6").gameObject;
        Power = windowControl.transform.FindChild("A6b").gameObject;
        Conf = new int[] { 0, 1, 1, 1 };
        Block btA6 = new Block(Cabel, Power, Conf);
        _arrBlock[4, 5] = btA6;

        Cabel = windowControl.GetInterfaceControl("A7").gameObject;
        Power = windowControl.transform.FindChild("A7b").gameObject;
        Conf = new int[] { 1, 0, 1, 1 };
        Block btA7 = new Block(Cabel, Power, Conf);
        btA7.lamp[0] = windowControl.transform.FindChild("a7c").gameObject;
        _arrBlock[4, 6] = btA7;

        if (Stat.isDebug && myDebug)
        {
            Debug.Log("работаем DoAwake");
        }
        // Scrambles at once; no power check runs until Update sees the window shown.
        SetStartPos();
    }

    private void Update()
    {
        if (windowControl.iState == WindowState.Show && fistStart)
        {
            fistStart = false;
            // Time 0 sets overlays and lamps with no fade on first show.
            CheckBlocks(0);
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("Первый запуск");
            }
        }
    }

    /// <summary>
    /// Snaps each tile to a fixed turn count. Each call turns forward from the tile's current
    /// cycle, so from any state the result is the same layout.
    /// </summary>
    private void SetStartPos()
    {
        MoveToAngleNow(_arrBlock[0, 0], 2);
        MoveToAngleNow(_arrBlock[0, 1], 2);
        MoveToAngleNow(_arrBlock[0, 2], 3);
        MoveToAngleNow(_arrBlock[0, 3], 2);
        MoveToAngleNow(_arrBlock[0, 4], 0);
        MoveToAngleNow(_arrBlock[0, 5], 0);
        MoveToAngleNow(_arrBlock[0, 6], 2);

        MoveToAngleNow(_arrBlock[1, 0], 1);
        MoveToAngleNow(_arrBlock[1, 1], 0);
        MoveToAngleNow(_arrBlock[1, 2], 1);
        MoveToAngleNow(_arrBlock[1, 3], 0);
        MoveToAngleNow(_arrBlock[1, 4], 3);
        MoveToAngleNow(_arrBlock[1, 5], 1);
        MoveToAngleNow(_arrBlock[1, 6], 3);
        
        MoveToAngleNow(_arrBlock[2, 0], 0);
        MoveToAngleNow(_arrBlock[2, 1], 1);
        MoveToAngleNow(_arrBlock[2, 2], 0);
        MoveToAngleNow(_arrBlock[2, 3], 2);
        MoveToAngleNow(_arrBlock[2, 4], 3);
        MoveToAngleNow(_arrBlock[2, 5], 0);
        MoveToAngleNow(_arrBlock[2, 6], 3);

        MoveToAngleNow(_arrBlock[3, 0], 0);
        MoveToAngleNow(_arrBlock[3, 1], 0);
        MoveToAngleNow(_arrBlock[3, 2], 1);
        MoveToAngleNow(_arrBlock[3, 3], 3);
        MoveToAngleNow(_arrBlock[3, 4], 0);
        MoveToAngleNow(_arrBlock[3, 5], 1);
        MoveToAngleNow(_arrBlock[3, 6], 1);

        MoveToAngleNow(_arrBlock[4, 0], 1);
        MoveToAngleNow(_arrBlock[4, 1], 1);
        MoveToAngleNow(_arrBlock[4, 2], 2);
        MoveToAngleNow(_arrBlock[4, 3], 0);
        MoveToAngleNow(_arrBlock[4, 4], 3);
        MoveToAngleNow(_arrBlock[4, 5], 1);
        MoveToAngleNow(_arrBlock[4, 6], 2);
    }

    /// <summary>
    /// Turns one tile a quarter step after a click. AddCycle updates cycle and conf before the
    /// tween starts, so the flood fill after the wait sees the new openings. The angle is cycle
    /// times -90 degrees, so cycle 3 gives -270 and the next click gives 0.
    /// </summary>
    private IEnumerator MoveToAngle(Block block)
    {
        // Set before anything else so that further clicks are dropped for the whole turn.
        _canMove = false;

        float tmMove = 0.8f;
        GameObject obj = block.block.gameObject;
        float angle = block.AddCycle() * -90;
        iTween.RotateTo(obj, iTween.Hash("easetype", iTween.EaseType.easeInOutCirc, "z", angle, "time", tmMove));
        // Waits slightly past the tween time, then sets the exact angle so the tile ends on an
        // exact quarter step.
        yield return new WaitForSeconds(tmMove + 0.05f);
        obj.transform.eulerAngles = new Vector3(0, 0, angle) ;
        // CheckBlocks runs before SaveToConfig and CheckSolve so that power flags and lamps are
        // current when they run.
        CheckBlocks(0.5f);
        SaveToConfig();
        CheckSolve();
        _canMove = true;
    }

    /// <summary>
    /// Turns a tile to a given cycle with animation; DoQuickSolve uses it. cycle must be 0 to 3,
    /// since AddCycle yields only those values and the loop runs until they match. The data change
    /// finishes before the first yield, so it is done when StartCoroutine returns. No power check
    /// or save happens here.
    /// </summary>
    private IEnumerator MoveToAngle(Block block,int cycle)
    {
        _canMove = false;

        float tmMove = 0.8f;
        GameObject obj = block.block.gameObject;
        while (cycle != block.cycle )
        {
            block.AddCycle();
        }       
        float angle = block.cycle * -90;
        iTween.RotateTo(obj, iTween.Hash("easetype", iTween.EaseType.easeInOutCirc, "z", angle, "time", tmMove));
        yield return new WaitForSeconds(tmMove + 0.05f);
        obj.transform.eulerAngles = new Vector3(0, 0, angle);
        _canMove = true;
    }

    /// <summary>
    /// The same turn without animation: AddCycle runs at most three times, then the angle is set at
    /// once. cycle must be 0 to 3.
    /// </summary>
    private void MoveToAngleNow(Block block, int cycle)
    {
        GameObject obj = block.block.gameObject;
        while (cycle != block.cycle)
        {
            block.AddCycle();
        } 
        float angle = block.cycle * -90;
        obj.transform.eulerAngles = new Vector3(0, 0, angle); 
    }

    /// <summary>
    /// Linear search of all 35 tiles by sprite object; returns null if none matches.
    /// </summary>
    private Block GetBlock(GameObject obj)
    {
        Block result = null;
        foreach (Block blockItem in _arrBlock)
        {
            if (blockItem.block == obj)
            {
                result = blockItem;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Scans the whole grid; returns (-1,-1) when the tile is not in it.
    /// </summary>
    private Pos GetPos(Block block)
    {
        Pos result = new Pos(-1, -1);
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if (_arrBlock[i, j] == block)
                {
                    result = new Pos(i, j);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the tile next to block in direction confItem (0 to 3, an index into _arrNeigh), or
    /// null when block is not found or the step leaves the grid. Example: from [0,3], direction 2
    /// gives row -1, so null.
    /// </summary>
    private Block GetNeight(Block block, int confItem)
    {
        Pos pos = GetPos(block);
        Block result = null;

        if (pos.col !=-1 && pos.row != -1)
        {
            Pos neigh;
            neigh = _arrNeigh[confItem];
            int rowGet = pos.row + neigh.row;
            int colGet = pos.col + neigh.col;
            if (rowGet > -1 && rowGet < 5 && colGet > -1 && colGet < 7)
            {
                result = _arrBlock[rowGet, colGet];
            }
                      
        }
        return result;
    }

    /// <summary>
    /// True when block's opening confItem and the neighbour's opposite opening, (confItem+2) mod 4,
    /// are both 1. Example: tile [1,2] direction 1 checks conf[3] of [1,3]. False when there is no
    /// neighbour, as at the grid edge.
    /// </summary>
    private bool CheckNeight(Block block, int confItem)
    {
        Block neiBlock = GetNeight(block, confItem);
        bool result = false;
        if (neiBlock != null)
        {
            switch (confItem)
            {
                case 0:
                    if (block.conf[confItem] == 1 && neiBlock.conf[2] == 1)
                    {
                        result = true;
                    }
                    break;
                case 1:
                    if (block.conf[confItem] == 1 && neiBlock.conf[3] == 1)
                    {
                        result = true;
                    }
                    break;
                case 2:
                    if (block.conf[confItem] == 1 && neiBlock.conf[0] == 1)
                    {
                        result = true;
                    }
                    break;
                case 3:
                    if (block.conf[confItem] == 1 && neiBlock.conf[1] == 1)
                    {
                        result = true;
                    }
                    break;
                default:
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Recomputes which tiles carry power and updates every overlay and lamp. The source is tile
    /// [0,3], powered only if its conf[2] is open, the side that faces off the grid at row -1; from
    /// there CheckBlock spreads through connected tiles.
    /// </summary>
    private void CheckBlocks(float tmShow = 0.5f)
    {
        listPower.Clear();
        Block startBlock = _arrBlock[0, 3];

        if (Stat.isDebug && myDebug)
        {
            Debug.Log("_arrBlock[0, 3] conf[2]=" + startBlock.conf[2] + " cycle=" + startBlock.cycle);
        }

        // If the source side is closed, listPower stays empty and every tile goes dark.
        if (startBlock.conf[2] == 1)
        {
            listPower.Add(startBlock);
            CheckBlock(startBlock);
        }
        // Every tile gets a call, so tiles cut off by the last turn fade out as well.
        foreach (Block blockItem in _arrBlock)
        {
            blockItem.CheckPower(listPower.Contains(blockItem), tmShow);
        }
    }

    /// <summary>
    /// Depth-first flood fill: in each of the four directions with a matching pair of openings, an
    /// unvisited neighbour is added to listPower before the recursion. This stops the fill from
    /// revisiting a tile or looping, and keeps the depth at most 35.
    /// </summary>
    private void CheckBlock(Block block)
    {
        if (CheckNeight(block, 0))
        {
            Block item = GetNeight(block,0);
            if (!listPower.Contains(item))
            {
                listPower.Add(item);
                CheckBlock(item);
            }
        } 
        if (CheckNeight(block, 1))
        {
            Block item = GetNeight(block, 1);
            if (!listPower.Contains(item))
            {
                listPower.Add(item);
                CheckBlock(item);
            }
        } 
        if (CheckNeight(block, 2))
        {
            Block item = GetNeight(block, 2);
            if (!listPower.Contains(item))
            {
                listPower.Add(item);
                CheckBlock(item);
            }
        } 
        if (CheckNeight(block, 3))
        {
            Block item = GetNeight(block, 3);
            if (!listPower.Contains(item))
            {
                listPower.Add(item);
                CheckBlock(item);
            }
        }
    }

    /// <summary>
    /// Handles a click message: it expects a Hashtable with a BaseControl under "Sender", finds
    /// that control by name in this window and starts a quarter turn of its tile. Clicks during a
    /// turn are dropped, not queued.
    /// </summary>
    private void ChipMouseDown(object paramHash)
    {
        Hashtable param = paramHash as Hashtable;
        if (param == null) return;
        // A missing "Sender" key gives null from the Hashtable; the cast keeps it null and the
        // method returns.
        BaseControl sender = (BaseControl)param["Sender"];
        if (sender == null) return;
        string iName = sender.iName;
        BaseMasterInterfaceControl obj = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(iName);
        // obj is null when the window has no control with that name.
        if (obj != null && _canMove )
        {
            if (Stat.isDebug && myDebug)
            {
                Debug.Log("Двигаем " + iName);
            }
            Block block = GetBlock(obj.gameObject);
            if (block!= null)
            {
                StartCoroutine(MoveToAngle(block));
            }
        }
    }

    /// <summary>
    /// Restores the turns when save data is given; with null the start layout stays.
    /// </summary>
    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
        if (miniGameSaved != null)
        {
            _saved = miniGameSaved as Hashtable;
            GetSavedPos();
        }
    }

    /// <summary>
    /// Writes the current turns into _saved.
    /// </summary>
    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
        SetSavedPos();
        miniGameSaved = _saved;
    }

    /// <summary>
    /// Reads the "BlockCycle" list and snaps the tiles in row-major order, the order foreach uses
    /// over _arrBlock and SetSavedPos writes. The list needs at least 35 int entries, each 0 to 3.
    /// Returns false and changes nothing if the key is absent; _saved must already be set.
    /// </summary>
    private bool GetSavedPos()
    {
        bool result = false;
        if (Stat.isDebug && myDebug)
        {
            Debug.Log("работаем GetSavedPos");
        }
        if (_saved.Contains("BlockCycle"))
        {
            result = true;
            ArrayList arr = _saved["BlockCycle"] as ArrayList;
            int j = 0;
            foreach (Block blockItem in _arrBlock)
            {
                MoveToAngleNow(blockItem, (int)arr[j]);
                j++;
            }
        }
        return result;
    }

    /// <summary>
    /// Stores each tile's cycle in row-major order, 35 entries, under "BlockCycle".
    /// </summary>
    private void SetSavedPos()
    {
        ArrayList arr = new ArrayList();
        _saved.AddEx("BlockCycle", arr);
        foreach (Block blockItem in _arrBlock)
        {
            arr.Add(blockItem.cycle);
        }
    }

    /// <summary>
    /// Solved only when every tile is powered and every attached lamp is lit. CheckLamp also
    /// refreshes the lamps here with a 0.5 s fade, and the loop stops at the first failing tile.
    /// </summary>
    protected override bool DoCheckSolve()
    {
        bool result = true;
        foreach (Block block in _arrBlock)
        {
            if (!block.CheckLamp(0.5f) || !block.powerOn)
            { 
                result = false;
                break;
            }
        }
        if (result)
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

        return result;
    }

    /// <summary>
    /// Stops running turns and tweens first, so none can finish later and overwrite the start
    /// layout. A stopped coroutine never sets _canMove back, so it is set here.
    /// </summary>
    protected override void DoReset()
    {
        if (Stat.isDebug && myDebug)
        {
            Debug.Log("DoReset");
        }

        StopAllCoroutines();
        foreach (Block block in _arrBlock)
        {
            iTween.Stop(block.block.gameObject);
        }
        SetStartPos();
        CheckBlocks(0.5f);
        SaveToConfig();
        _canMove = true;
    }

    /// <summary>
    /// Turns every tile not at cycle 0 back to cycle 0. CheckBlocks can run straight away because
    /// each coroutine has already updated cycle and conf before its first yield; only the
    /// animations are still running.
    /// </summary>
    protected override void DoQuickSolve()
    { 
        foreach (Block block in _arrBlock)
        {
           if (block.cycle !=0)
            {
                StartCoroutine(MoveToAngle(block, 0));
            }
          
        }
        CheckBlocks(0.5f);
        base.DoQuickSolve();
    }
}
