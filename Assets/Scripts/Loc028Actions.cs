/*
 * Runs a puzzle in which a mouse sprite walks a fixed graph of clickable points, changing the
 * cheese control at some of them, while gates on certain edges close after being crossed a set
 * number of times. DoAwake builds the graph once. It creates Point objects with their neighbours
 * and per-direction Way paths, then Flag gates keyed by the two points they separate. A click
 * reaches ChipMouseDown, which starts the MouseMove coroutine. MouseMove tweens the mouse along
 * the Way path while MouseAnim cycles frames, and on arrival it calls CheckPoint to spend gate
 * flags and enable the reachable neighbours, then saves and checks for a solve. The shared
 * _mouseMove flag blocks clicks during a move, and Update, CReset and DoFinalMove can cut a move
 * short.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using ObteRia;

public class Loc028Actions : MGActions {
    /// <summary>
    /// Static so the nested Flag class, which holds no reference to an outer instance, can play it.
    /// DoAwake builds it from the window name, so the most recently awakened instance sets it for
    /// all.
    /// </summary>
    public static string closeGateSound;
    /// <summary>
    /// Указатели для границ решений
    /// </summary>
    class Way {

        /// <summary>
        /// Target of this path. GetDist and MouseMove compare it by reference with the
        /// destination's objPoint to pick the path.
        /// </summary>
        public BaseMasterInterfaceControl objPointTo;

        /// <summary>
        /// Intermediate local positions, all at z = _mouseZ, walked in order before the destination
        /// itself is appended. A Way covers one direction only, so the trip back needs its own Way
        /// with the points reversed, as Point1→Point2 and Point2→Point1 show.
        /// </summary>
        public List<Vector3> addV3=new List<Vector3>();        

        public Way(BaseMasterInterfaceControl newPoint, Vector3 [] points ) {
            objPointTo=newPoint;
            addV3.AddRange(points);
        }

    }
    /// <summary>
    /// описываем точки в которых будет находиться мышка
    /// </summary>
    class Point {

        /// <summary>
        /// The clickable control standing for this point. Its gameObject name, such as Point17, is
        /// what GetPoint(string) matches and what SetSavedPos turns into the saved number.
        /// </summary>
        public BaseMasterInterfaceControl objPoint;

        /// <summary>
        /// Null for points without cheese. DoCheckSolve only looks at points where it is set, and
        /// CheckLock reads it whenever objLock is set.
        /// </summary>
        public BaseMasterInterfaceControl objCheese;

        /// <summary>
        /// Set together with objCheese by SetCheese. CheckLock slides it along x according to the
        /// cheese control's state.
        /// </summary>
        public BaseMasterInterfaceControl objLock;

        /// <summary>
        /// Cached cheese state: SetMouse clears it, SetCheeseVisible sets it, and GetSavedPos
        /// resyncs it from objCheese.interfaceEnabled. DoCheckSolve does not read it; it reads the
        /// control.
        /// </summary>
        public bool cheese;

        /// <summary>
        /// True at construction only for Point4, and set again by PutMouseNow. The movement logic
        /// tracks the current point through _curPoint instead.
        /// </summary>
        public bool mouse;

        /// <summary>
        /// Neighbours that CheckPoint enables as click targets once the mouse stands here. A
        /// neighbour listed without a matching Way in listWay is reached by a straight tween.
        /// </summary>
        public List<BaseMasterInterfaceControl> linkPoints = new List<BaseMasterInterfaceControl>();

        /// <summary>
        /// Outgoing paths, looked up by target control in GetDist and MouseMove.
        /// </summary>
        public List<Way> listWay = new List<Way>();

        /// <summary>
        /// che and curMouse only seed the two flags. The cheese and lock controls are attached
        /// later through SetCheese.
        /// </summary>
        public Point(BaseMasterInterfaceControl newPoint, BaseMasterInterfaceControl[] points, bool che = false, bool curMouse = false) {
            objPoint = newPoint;
            linkPoints.AddRange(points);
            cheese = che;
            mouse = curMouse;
        }

        /// <summary>
        /// Устанавливаем сыр для точки
        /// </summary>
        public void SetCheese(BaseMasterInterfaceControl newCheese, BaseMasterInterfaceControl newLock, bool che = true) {
            // A caller must pass a lock whenever it passes a cheese, because CheckLock
            // dereferences objCheese as soon as objLock is non-null.
            objCheese = newCheese;
            objLock = newLock;
            cheese = che;
        }

        /// <summary>
        /// Called on arrival at a point. A point still marked as holding cheese makes the (true,
        /// true, ...) call on it, the same call DoQuickSolve makes for every cheese, and clears the
        /// flag so a second arrival does nothing.
        /// </summary>
        public void SetMouse() {
            if (cheese) {
                objCheese.ChangeEnabled(true, true, false, true, true);
                cheese = false;
            }
        }

        /// <summary>
        /// Used by CReset to restore cheese. It acts only when the cheese control is not
        /// interfaceEnabled, and then marks the point as holding cheese again; points without
        /// cheese are skipped by the null test.
        /// </summary>
        public void SetCheeseVisible() {
            if (objCheese != null &&
                !objCheese.interfaceEnabled) {
                objCheese.ChangeEnabled(true, false, false, true, true);
                cheese = true;
            }
        }

        /// <summary>
        /// Places the lock at one of two x positions chosen from the cheese state. With move false
        /// it snaps, which DoAwake uses once at the end. With move true it tweens linearly over two
        /// seconds, which CReset uses.
        /// </summary>
        public void CheckLock(bool move = false) {
            if (objLock == null) return;
            // status is true when the cheese control is not interfaceEnabled, and it picks the
            // open x; otherwise the closed x is used.
            bool status = !objCheese.interfaceEnabled;
            // The lock number comes from the lower-cased object name with lock removed, so Lock5
            // gives 5.
            string strName = objLock.gameObject.name.ToLower().Replace("lock", string.Empty);
            int numLoc = strName.ParseInt();
            float openX = 863f;
            float closeX = 925f;
            // Locks numbered above 3 use a second pair in which the open x is larger than the
            // closed x instead of smaller. For example, Lock5 gets 1031 open and 965.5 closed,
            // while Lock2 gets 863 open and 925 closed.
            if (numLoc > 3) {
                openX = 1031f;
                closeX = 965.5f;
            }
            float curX = openX;
            float time = 2f;
            if (!status)
                curX = closeX;
            // Only x changes; y and z keep the lock's current local values.
            Vector3 newPos = new Vector3(curX, objLock.gameObject.transform.localPosition.y, objLock.gameObject.transform.localPosition.z);

            if (!move) {
                objLock.gameObject.transform.localPosition = newPos;
            } else {
                // isLocal makes the tween use the same parent-space coordinates as the snap branch
                // above.
                iTween.MoveTo(objLock.gameObject, iTween.Hash("isLocal", true, "position", newPos, "easetype", iTween.EaseType.linear, "time", time));
            }
        }

    }
    /// <summary>
    /// описываем ворота
    /// </summary>
    class Flag {
        /// <summary>
        /// Control shown while the gate is open. Other gates' linkDoor lists name a gate by this
        /// control, and CheckOpen reads its interfaceEnabled to restore isOpen.
        /// </summary>
        public BaseMasterInterfaceControl objOpen;

        /// <summary>
        /// SetOne switches this control on when the gate closes, and SetOpen switches it off again.
        /// </summary>
        public BaseMasterInterfaceControl objClose;

        /// <summary>
        /// Ordered counters: each crossing disables the first one still interfaceEnabled, and using
        /// up the last one closes the gate.
        /// </summary>
        public List<BaseMasterInterfaceControl> Flags = new List<BaseMasterInterfaceControl>();

        /// <summary>
        /// objOpen controls of other gates that also spend one flag when this gate is crossed.
        /// CheckPoint resolves each one by comparing it with every gate's objOpen.
        /// </summary>
        public List<BaseMasterInterfaceControl> linkDoor = new List<BaseMasterInterfaceControl>();

        /// <summary>
        /// The two points whose edge this gate guards. GetFlag matches a gate only when both ends
        /// are in this list.
        /// </summary>
        public List<Point> Points = new List<Point>();

        /// <summary>
        /// Starts true. CheckPoint reads it to decide whether a neighbour across this gate is
        /// enabled.
        /// </summary>
        public bool isOpen = true;

        public Flag(BaseMasterInterfaceControl open, BaseMasterInterfaceControl close, BaseMasterInterfaceControl[] flags, BaseMasterInterfaceControl[] doors, Point[] curPoint) {
            objOpen = open;
            objClose = close;
            Flags.AddRange(flags);
            linkDoor.AddRange(doors);
            Points.AddRange(curPoint);
        }

        /// <summary>
        /// countF ends as the 1-based position of the first interfaceEnabled flag, or as
        /// Flags.Count when none is, and the gate closes when it equals Count. With three enabled
        /// flags, calls one and two return true (countF is 1, then 2) and call three closes the
        /// gate (countF is 3). So n flags give n−1 open results, and a one-flag gate such as the
        /// one holding R22 closes on its first crossing.
        /// </summary>
        public bool SetOne(bool sound = true) {
            int countF = 0;
            bool open = true;
            foreach (BaseMasterInterfaceControl cur in Flags) {
                if (cur.interfaceEnabled) {
                    cur.ChangeEnabled(false, false, false, true, true);
                    countF++;
                    // Stops after one flag, so a single call never spends more than one.
                    break;                    
                }
                countF++;                
            }
            // This is also true when every flag was already disabled, so calling SetOne on a
            // closed gate repeats the close step.
            if (countF == Flags.Count) {
                open = false;
            }
            if (!open) {
                objOpen.ChangeEnabled(false, false, false, true, true);
                objClose.ChangeEnabled(true, false, false, true, true);
                // One CheckPoint call can close several gates, the crossed one and its linked
                // ones. This check keeps that to a single play of the sound.
                if (!SoundMgr.IsSoundPlayed(closeGateSound)) {
                    SoundMgr.PlaySound(null, closeGateSound, false, false, 999f, false);
                }
                isOpen = false;
            }
            return open;
        }
        
        /// <summary>
        /// Used when loading. The open state is taken from the objOpen control rather than stored
        /// separately, and a null objOpen leaves isOpen as it was.
        /// </summary>
        public void CheckOpen() {
            if (objOpen != null) {
                isOpen = objOpen.interfaceEnabled;
            }
        }

        /// <summary>
        /// Reset path: it re-enables every flag and swaps the open and closed controls back, so the
        /// gate again allows its full count of crossings.
        /// </summary>
        public void SetOpen() {
            objOpen.ChangeEnabled(true, false, false, true, true);
            objClose.ChangeEnabled(false, false, false, true, true);
            foreach (BaseMasterInterfaceControl curFlag in Flags) {
                curFlag.ChangeEnabled(true, false, false, true, true);
            }
            isOpen = true;
        }
    }

    /// <summary>
    /// Main mouse sprite (control M1). It is the object tweened along paths, and MouseAnim copies
    /// its position and rotation onto the three frames.
    /// </summary>
    BaseMasterInterfaceControl _mouse;

    /// <summary>
    /// m2, m3 and m4 are shown one at a time by MouseAnim at the mouse's pose during a move.
    /// PutMouseNow and CReset hide them.
    /// </summary>
    BaseMasterInterfaceControl m2;

    BaseMasterInterfaceControl m3;

    BaseMasterInterfaceControl m4;

    /// <summary>
    /// Filled in a fixed order in DoAwake. _curPoint = _listPoint[3] relies on Point4 being the
    /// fourth entry.
    /// </summary>
    private List<Point> _listPoint = new List<Point>();

    /// <summary>
    /// Scanned in order by GetFlag, which returns the first gate containing both points. Each point
    /// pair set up in DoAwake belongs to one gate only.
    /// </summary>
    private List<Flag> _listFlag = new List<Flag>();

    /// <summary>
    /// Child object used as the source of the looping move sound, so every stop call can target it
    /// by object.
    /// </summary>
    GameObject _objSoundMove;

    /// <summary>
    /// True from the first step of MouseAnim until MouseMove finishes or a move is aborted.
    /// ChipMouseDown ignores clicks while it is set, and Update uses it to detect a move to abort.
    /// </summary>
    bool _mouseMove;

    /// <summary>
    /// Point the mouse stands on. During a move it still names the starting point until CheckPoint
    /// finishes, which is why Update can put the mouse back there.
    /// </summary>
    Point _curPoint;

    /// <summary>
    /// Passes the target from ChipMouseDown to MouseMove. MouseMove is started by name, so it
    /// cannot take arguments.
    /// </summary>
    Point _newPoint;

    /// <summary>
    /// z used for the mouse and every path point, so all tweens stay at one depth.
    /// </summary>
    float _mouseZ = 290f;

    /// <summary>
    /// Сохраняемые данные
    /// </summary>
    Hashtable _saved;
    /// <summary>
    /// All debug logging here needs both Stat.isDebug and this flag.
    /// </summary>
    bool myDebug = false;
    /// <summary>
    /// Clicks arrive as ChipMouseDown messages. The listener is removed again in DoOnDisable.
    /// </summary>
    protected override void DoOnEnable() {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);                
    }

    protected override void DoOnDisable() {
        // Stops the looping move sound, which otherwise stops only when a move ends, is aborted or
        // is reset.
        SoundMgr.StopSound(_objSoundMove);
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown); 
    }

    /// <summary>
    /// Builds the whole puzzle once from named window controls. The points must be built before the
    /// gates, because the gate setup looks points up by name through GetPoint, which searches
    /// _listPoint.
    /// </summary>
    protected override void DoAwake() {
        closeGateSound = windowControl.iName + "/CloseGate";
        // M1 is the live mouse; M2 to M4 are the animation frames used by MouseAnim.
        _mouse = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("M1");
        m2 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("M2");
        m3 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("M3");
        m4 = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("M4");
        Vector3[] points;
        Way way;

        #region Создаем точки
        // Each block creates one point with its neighbours, then adds a Way for each neighbour
        // that needs a bent path. Neighbours with no Way, such as Point12 and Point14 as seen from
        // Point1, are reached by a straight tween.
        BaseMasterInterfaceControl objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point1");
        BaseMasterInterfaceControl[] listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point2"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point12"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point14"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point15")
        };
        Point newPoint = new Point(objPoint, listPoint);         
        points = new Vector3[] { new Vector3(789f, 431f, _mouseZ), new Vector3(756f, 392f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point2"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(795f, 550f, _mouseZ), new Vector3(754f, 617.5f, _mouseZ), new Vector3(715.5f, 684f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point15"), points);
        newPoint.listWay.Add(way);
        _listPoint.Add(newPoint);

        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point2");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point1"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point3"),
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(716f, 302f, _mouseZ), new Vector3(707f, 256f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point3"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(756f, 392f, _mouseZ), new Vector3(789f, 431f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point1"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point3");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point2"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point4"), 
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(640f, 184f, _mouseZ), new Vector3(577f, 171f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point4"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(707f, 256f, _mouseZ), new Vector3(716f, 302f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point2"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point4");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point3"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point5"), 
        };
        // Point4 is the only point built with curMouse true, and CReset puts the mouse back on it.
        newPoint = new Point(objPoint, listPoint,false,true);
        points = new Vector3[] { new Vector3(577f, 171f, _mouseZ), new Vector3(640f, 184f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point3"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(407.5f, 170f, _mouseZ), new Vector3(357f, 187f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point5"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        // Index 3 is Point4 because Point1 to Point4 were added first in that order. Reordering
        // the blocks above would change which point is current at start.
        _curPoint = _listPoint[3];
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point5");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point4"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point6"), 
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(357f, 187f, _mouseZ), new Vector3(407.5f, 170f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point4"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(304f, 251f, _mouseZ), new Vector3(290.5f, 302f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point6"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point6");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point5"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point9"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point7"), 
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(290.5f, 302f, _mouseZ), new Vector3(304f, 251f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point5"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(251f, 389f, _mouseZ), new Vector3(214f, 441f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point7"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(307f, 401f, _mouseZ), new Vector3(348f, 442.5f, _mouseZ),
            new Vector3(382f, 468f, _mouseZ), };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point9"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point7");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point6"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point8"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point9"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point18")
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(214f, 441f, _mouseZ),new Vector3(251f, 389f, _mouseZ)};
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point6"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] {new Vector3(160f, 545.5f, _mouseZ), new Vector3(128f, 605f, _mouseZ)};
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point8"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point8");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point7"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point17"),
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(128f, 605f, _mouseZ),new Vector3(160f, 545.5f, _mouseZ)};
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point7"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(140f, 672f, _mouseZ),new Vector3(172f, 687f, _mouseZ),
            new Vector3(214f, 686f, _mouseZ), new Vector3(288f, 673.5f, _mouseZ)
        };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point17"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point9");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point6"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point7"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point10"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point17")
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(382f, 468f, _mouseZ), new Vector3(348f, 442.5f, _mouseZ),
            new Vector3(307f, 401f, _mouseZ)
        };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point6"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point10");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point9"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point12"),
             (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point19"),
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(532.5f, 438f, _mouseZ), new Vector3(504f, 391f, _mouseZ), };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point19"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point12");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point10"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point13"),
             (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point1"),
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(590f, 530f, _mouseZ), new Vector3(564.5f, 576f, _mouseZ), };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point13"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point13");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point12"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point15"),
        };
        newPoint = new Point(objPoint, listPoint);
        points = new Vector3[] { new Vector3(580.5f, 668f, _mouseZ), new Vector3(616f, 704f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point15"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(564.5f, 576f, _mouseZ), new Vector3(590f, 530f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point12"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        // Point14 is a dead end holding cheese C4 and lock Lock4. Neither it nor Point1 has a Way
        // for this edge, so the mouse moves straight in both directions.
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point14");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point1"),      
        };
        newPoint = new Point(objPoint, listPoint, true);
        newPoint.SetCheese((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("C4"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Lock4"), true);
        
        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point15");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point13"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point1"),      
        };
        newPoint = new Point(objPoint, listPoint, true);
        points = new Vector3[] { new Vector3(616f, 704f, _mouseZ),new Vector3(580.5f, 668f, _mouseZ)};
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point13"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(715.5f, 684f, _mouseZ), new Vector3(754f, 617.5f, _mouseZ), new Vector3(795f, 550f, _mouseZ) };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point1"), points);
        newPoint.listWay.Add(way);
        // SetCheese comes after the ways here, but the order does not matter, since SetCheese
        // touches only the cheese fields.
        newPoint.SetCheese((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("C5"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Lock5"), true);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point16");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point17"),      
        };
        newPoint = new Point(objPoint, listPoint, true);
        newPoint.SetCheese((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("C3"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Lock3"), true);
        points = new Vector3[] { new Vector3(431f, 710.5f, _mouseZ), new Vector3(386.5f, 692f, _mouseZ), };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point17"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point17");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point9"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point8"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point16"),      
        };
        newPoint = new Point(objPoint, listPoint, true);
        newPoint.SetCheese((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("C1"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Lock1"), true);
        points = new Vector3[] { new Vector3(386.5f, 692f, _mouseZ), new Vector3(431f, 710.5f, _mouseZ), };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point16"), points);
        newPoint.listWay.Add(way);
        points = new Vector3[] { new Vector3(288f, 673.5f, _mouseZ), new Vector3(214f, 686f, _mouseZ),
            new Vector3(172f, 687f, _mouseZ), new Vector3(140f, 672f, _mouseZ)
        };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point8"), points);
        newPoint.listWay.Add(way);

        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point18");
        listPoint = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point7"),    
        };
        newPoint = new Point(objPoint, listPoint, true);
        newPoint.SetCheese((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("C6"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Lock6"), true);
        
        _listPoint.Add(newPoint);
        objPoint = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point19");
        listPoint = new BaseMasterInterfaceControl[] {  (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point10"),   
        };
        newPoint = new Point(objPoint, listPoint, true);
        newPoint.SetCheese((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("C2"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Lock2"), true);
        points = new Vector3[] { new Vector3(504f, 391f, _mouseZ), new Vector3(532.5f, 438f, _mouseZ), };
        way = new Way((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Point10"), points);
        newPoint.listWay.Add(way);
        _listPoint.Add(newPoint);
        #endregion

        #region Создаем Ворота
        // Each gate names its open and closed controls, its flag counters, the open controls of
        // linked gates, and the two points of the guarded edge. For example, the Doo1 gate guards
        // Point13–Point15 with the single flag R22 and links to Doo8. The Doo8 gate guards
        // Point12–Point13 and links back to Doo1, so crossing either gate also spends a flag of
        // the other.
        BaseMasterInterfaceControl open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo1");
        BaseMasterInterfaceControl close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc1");
        BaseMasterInterfaceControl[] flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R22") };
        BaseMasterInterfaceControl[] doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo8") };
        // GetPoint compares names ignoring case, so point13 finds Point13. A misspelt name would
        // put null into the array, and GetFlag's lookups would then throw on it.
        Point[] curPoint = new Point[] { GetPoint("point13"), GetPoint("point15") };
        Flag newFlag = new Flag(open, close, flags, doors, curPoint);
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo2");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc2");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R20"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R21") };        
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo7"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo13") };
        curPoint = new Point[] { GetPoint("point16"), GetPoint("point17") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo3");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc3");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R1"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R30"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R31")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo4"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo6"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo11")};
        curPoint = new Point[] { GetPoint("point1"), GetPoint("point14") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo4");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc4");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R26"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R25")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo3"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo6"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo11")};
        curPoint = new Point[] { GetPoint("point1"), GetPoint("point12") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo5");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc5");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R11"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R10"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R9")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo9")};
        curPoint = new Point[] { GetPoint("point18"), GetPoint("point7") };
        newFlag = new Flag(open, close, flags, doors, curPoint); ;
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo6");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc6");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R27"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R29"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R28"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R2")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo3"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo4"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo11")};
        curPoint = new Point[] { GetPoint("point1"), GetPoint("point15") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo7");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc7");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R12"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R13"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R14"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R15")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo2"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo13")};
        curPoint = new Point[] { GetPoint("point7"), GetPoint("point8") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo8");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc8");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R24"), 
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R23")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo1")};
        curPoint = new Point[] { GetPoint("point12"), GetPoint("point13") };
        newFlag = new Flag(open, close, flags, doors, curPoint);         
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo9");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc9");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R19") };
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo5")};
        curPoint = new Point[] { GetPoint("point9"), GetPoint("point17") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo10");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc10");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R6"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R5")
        };
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo12")};
        curPoint = new Point[] { GetPoint("point19"), GetPoint("point10") };
        if (Stat.isDebug && myDebug)
            Debug.Log("добовляем ворота -10");
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo11");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc11");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R4") };
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo3"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo4"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo6")};
        curPoint = new Point[] { GetPoint("point2"), GetPoint("point3") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo12");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc12");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R3"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R7"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R8")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo10")};
        curPoint = new Point[] { GetPoint("point5"), GetPoint("point6") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);

        open = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo13");
        close = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doc13");
        flags = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R16"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R17"),(BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R18")};
        doors = new BaseMasterInterfaceControl[] { (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo2"),
            (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Doo7")};
        curPoint = new Point[] { GetPoint("point8"), GetPoint("point17") };
        newFlag = new Flag(open, close, flags, doors, curPoint); 
        _listFlag.Add(newFlag);
        #endregion

        // Snaps every lock to match the cheese controls' state at startup; points without a lock
        // return at once.
        foreach (Point cur in _listPoint) {
            cur.CheckLock();
        }

        // Parented to this object so the sound source is destroyed along with the puzzle.
        _objSoundMove = new GameObject("SoundMouseMove");
        _objSoundMove.transform.parent = this.gameObject.transform;
    }
 
    /// <summary>
    /// Linear search by object name, ignoring case. It returns null when nothing matches, and
    /// GetSavedPos relies on that to skip a saved number with no point.
    /// </summary>
    Point GetPoint(string name) {
        Point returnPoint = null;
        foreach (Point p in _listPoint) {
            if (name.ToUpper() == p.objPoint.gameObject.name.ToUpper()) {
                return p;
            }
        }
        return returnPoint;
    }

    /// <summary>
    /// Reference match against objPoint. It maps a clicked control or a neighbour entry back to its
    /// Point, and returns null when the control is not a point.
    /// </summary>
    Point GetPoint(BaseMasterInterfaceControl obj) {
        Point returnPoint = null;
        foreach (Point p in _listPoint) {
            if (obj == p.objPoint) {
                return p;
            }
        }
        return returnPoint;
    }

    /// <summary>
    /// Returns the first gate whose Points contain both ends, or null for an edge without a gate.
    /// With p1 equal to p2 it would return any gate touching that point, which is why CheckPoint
    /// spends flags only when the two differ.
    /// </summary>
    Flag GetFlag(Point p1, Point p2) {
        foreach (Flag curFlag in _listFlag) {
            if (curFlag.Points.Exists(element => element.objPoint == p1.objPoint) &&
                curFlag.Points.Exists(element => element.objPoint == p2.objPoint)) {
                if (Stat.isDebug && myDebug)
                    Debug.Log("точка1=" + p1.objPoint.gameObject.name + ", точка2="+p2.objPoint.gameObject.name);
                if (Stat.isDebug && myDebug)
                    Debug.Log("вортота=" + curFlag.objOpen.gameObject.name+" "+ curFlag.Points.Exists(element => element.objPoint == p1.objPoint)+", " + 
                        curFlag.Points.Exists(element => element.objPoint == p2.objPoint)+" Count-"+_listFlag.Count);
                return curFlag;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs after each arrival, and with equal arguments after PutMouseNow. For a real move it
    /// disables the old point's neighbours that the new point does not share. It then spends one
    /// flag of the crossed gate and of each gate linked to it, and enables every neighbour of the
    /// new point, following the gate state where the edge has a gate.
    /// </summary>
    private void CheckPoint(Point newPoint, Point oldPoint) {
        if (newPoint != oldPoint) {
            foreach (BaseMasterInterfaceControl cur in oldPoint.linkPoints) {
                BaseMasterInterfaceControl curObj = cur;
                // The copy gives the lambda its own variable for this iteration's control.
                if (!newPoint.linkPoints.Exists(p => p == curObj)) {
                    cur.ChangeEnabled(false, false, false, true, true);
                }
            }
        }
        
        Flag oldFlag = GetFlag(newPoint, oldPoint);
        if (oldFlag!=null&&newPoint!=oldPoint){
            if (Stat.isDebug && myDebug)
                Debug.Log("есть oldflag");
            // The gate is found from the two points, not from the clicked control, so the
            // direction of crossing makes no difference.
            oldFlag.SetOne();
            // Each linked door is matched against every gate's objOpen; a door that matches no
            // gate is ignored.
            foreach (BaseMasterInterfaceControl cur in oldFlag.linkDoor) {
                foreach (Flag curFlag in _listFlag) {
                    if (cur == curFlag.objOpen) {
                        curFlag.SetOne();
                    }
                }
            }
        }
      
        foreach (BaseMasterInterfaceControl cur in newPoint.linkPoints) {
            Point curPoint = GetPoint(cur);
           
            // GetFlag runs after the spending above, so a gate closed by this very crossing
            // already reports isOpen false for the way back. This happens, for example, with the
            // one-flag gate between Point13 and Point15.
            Flag curFlag = GetFlag(newPoint, curPoint);
           
            if (curFlag != null) {
                // isOpen fills the first two ChangeEnabled arguments, the two that are true on the
                // branch for edges without a gate.
                curPoint.objPoint.ChangeEnabled(curFlag.isOpen, curFlag.isOpen, false, true, true);  
                if (Stat.isDebug && myDebug)
                    Debug.Log("oldflag - закрыт!");
            } else {
                if (Stat.isDebug && myDebug)
                    Debug.Log("oldflag - открыт");
                curPoint.objPoint.ChangeEnabled(true, true, false, true, true);
            }            
        }
        // _curPoint changes only here, at the end, so throughout a move it still names the
        // starting point.
        _curPoint = newPoint;
    }

    /// <summary>
    /// Moves the mouse at once with no animation. It shows only the main sprite, disables every
    /// enabled point, waits about 0.06 s, then calls CheckPoint with the same point twice. That
    /// call enables the neighbours and sets _curPoint but spends no gate flags.
    /// </summary>
    IEnumerator PutMouseNow(Point p) {
        float tmSleep = 0.05f;
        _mouse.gameObject.transform.localPosition = new Vector3(p.objPoint.gameObject.transform.localPosition.x, p.objPoint.gameObject.transform.localPosition.y, _mouseZ);
        p.mouse = true;
        Sprt.FadeShow(_mouse.gameObject, true);
        Sprt.FadeShow(m2.gameObject, false);
        Sprt.FadeShow(m3.gameObject, false);
        Sprt.FadeShow(m4.gameObject, false);
        foreach (Point cur in _listPoint) {
            if (cur.objPoint.interfaceEnabled) {
                cur.objPoint.ChangeEnabled(false, false, false, true, true);
            }
        }
        yield return new WaitForSeconds(tmSleep + 0.01f);
        CheckPoint(p, p);
    }

    /// <summary>
    /// Length of the polyline from the start point through the matching Way points to the
    /// destination. With no Way it is the straight distance, and a null end gives 0.
    /// </summary>
    float GetDist(Point from, Point to) {
        float dist = 0f;
        if (from == null || to == null) {
            return dist;
        }
        List<Vector3> mypath = new List<Vector3>();
        Vector3 newpos = new Vector3(to.objPoint.gameObject.transform.localPosition.x, to.objPoint.gameObject.transform.localPosition.y, _mouseZ);
        if (from.listWay.Count > 0) {
            foreach (Way way in from.listWay) {
                if (way.objPointTo == to.objPoint) {
                    mypath.AddRange(way.addV3);
                }
            }
        }
        mypath.Add(newpos);
        Vector3 oldpos = from.objPoint.gameObject.transform.localPosition;
        // Sums the segments from the start to the first path point, from each path point to the
        // next, and from the last one to the destination.
        for (int i = 0; i < mypath.Count; i++) {
            dist += Vector3.Distance(oldpos, mypath[i]);
            oldpos = mypath[i];
        }
        return dist;
    }

    /// <summary>
    /// Scales a 2 s base by the trip length relative to the Point4→Point3 path, so that trip itself
    /// takes 2 s. A trip half as long takes 1 s, and one 1.5 times as long takes 3 s. This relies
    /// on Point4 and Point3 being at different positions, so that total is not zero.
    /// </summary>
    float GetMoveTime(Point to) {
        float timeMove = 2f;
        float total = GetDist(GetPoint("point4"), GetPoint("point3"));
        float cur = GetDist(_curPoint, to); //дистанция между точками
        return ((cur * timeMove) / total);
    }
  
    /// <summary>
    /// Started by name from ChipMouseDown, so Update and CReset can stop it with
    /// StopCoroutine("MouseMove"). It reads _newPoint and _curPoint once at the start, so later
    /// changes to them do not redirect a running move.
    /// </summary>
    IEnumerator MouseMove() {
       
        Point newPoint = _newPoint;
        float tmMove = GetMoveTime(newPoint);
        Point oldPoint = _curPoint;       
        List<Vector3> mypath = new List<Vector3>();
        Vector3 newpos = new Vector3(newPoint.objPoint.gameObject.transform.localPosition.x, newPoint.objPoint.gameObject.transform.localPosition.y, _mouseZ);
        // The destination is appended only when a Way matches. Without one, mypath stays empty and
        // the straight-position branch below is taken; with one it has at least two entries.
        if (oldPoint.listWay.Count > 0) {
            foreach (Way way in oldPoint.listWay) {
                if (way.objPointTo == newPoint.objPoint) {
                    mypath.AddRange(way.addV3);
                    mypath.Add(newpos);
                }
            }
        }
        // MouseAnim runs up to its first wait inside this call and sets _mouseMove there, so
        // further clicks are blocked before ChipMouseDown returns.
        StartCoroutine("MouseAnim");
        if (mypath.Count > 1) {
            // Named iTweenMouse so that Update and CReset can stop this tween with
            // iTween.StopByName.
            iTween.MoveTo(_mouse.gameObject, iTween.Hash("name", "iTweenMouse", "isLocal", true, "path", mypath.ToArray(), "easetype", iTween.EaseType.linear
                                ,
                                "mylook", true, "orienttopath", true, "up", -Vector3.forward, "looktime", 0.002f, "axis", "z", "time", tmMove));
        }else {
            iTween.MoveTo(_mouse.gameObject, iTween.Hash("name", "iTweenMouse", "isLocal", true, "position", newpos, "easetype", iTween.EaseType.linear
                               ,
                               "mylook", true, "orienttopath", true, "up", -Vector3.forward, "looktime", 0.002f, "axis", "z", "time", tmMove));                 
        }
        
        yield return new WaitForSeconds(tmMove + 0.01f); //ждем время анимации        
        // The arrival steps run in order: take the cheese at the new point, stop the frames and
        // sound, spend gate flags and update neighbours, save the new _curPoint, then check for a
        // solve. _mouseMove is cleared last, so no click can start another move before all of that
        // is done.
        newPoint.SetMouse();
        StopCoroutine("MouseAnim");
        SoundMgr.StopSound(_objSoundMove);
        CheckPoint(newPoint, oldPoint); 
        SaveToConfig();
        CheckSolve();
        _mouseMove = false;
    }

    /// <summary>
    /// Cycles the three frame sprites about 0.05 s each, copying the live mouse's position and
    /// rotation onto each so they follow the tween. The main sprite is shown again after each full
    /// cycle. MouseMove stops this coroutine by name before clearing _mouseMove, which is why the
    /// callers also stop the sound themselves.
    /// </summary>
    IEnumerator MouseAnim() {
        float tmMove = 0.04f;        
        _mouseMove = true;
        // Looping sound played from _objSoundMove so the stop calls elsewhere can target it.
        SoundMgr.PlaySound(_objSoundMove, windowControl.iName + "/MouseMove", true, false, 999f, false);
        while (_mouseMove) {
            Sprt.FadeShow(_mouse.gameObject, false);
            m2.gameObject.transform.localPosition = _mouse.gameObject.transform.localPosition;
            m2.gameObject.transform.rotation = _mouse.gameObject.transform.rotation;
            Sprt.FadeShow(m2.gameObject, true);
            yield return new WaitForSeconds(tmMove + 0.01f);
            Sprt.FadeShow(m2.gameObject, false);
            m3.gameObject.transform.localPosition = _mouse.gameObject.transform.localPosition;
            m3.gameObject.transform.rotation = _mouse.gameObject.transform.rotation;
            Sprt.FadeShow(m3.gameObject, true);
            yield return new WaitForSeconds(tmMove + 0.01f);
            Sprt.FadeShow(m3.gameObject, false);
            m4.gameObject.transform.localPosition = _mouse.gameObject.transform.localPosition;
            m4.gameObject.transform.rotation = _mouse.gameObject.transform.rotation;
            Sprt.FadeShow(m4.gameObject, true);
            yield return new WaitForSeconds(tmMove + 0.01f);
            Sprt.FadeShow(m4.gameObject, false);
            Sprt.FadeShow(_mouse.gameObject, true);
        }
        SoundMgr.StopSound(_objSoundMove);
    }

    /// <summary>
    /// Delayed reset: it waits 1.5 s, then runs the same DoReset path as a player reset.
    /// </summary>
    IEnumerator MouseToStart() {
        float tmWait = 1.5f;
        yield return new WaitForSeconds(tmWait);
        DoReset();
    }

    /// <summary>
    /// If the window leaves the Show state mid-move, this stops the tween, coroutines and sound,
    /// then puts the mouse back on _curPoint. That is still the starting point because CheckPoint
    /// has not run, so the aborted crossing spends no gate flags and the save records the start.
    /// </summary>
    public void Update() {
        if (windowControl.iState != WindowState.Show) {
            if (_mouseMove) { //если окно стало неактивным - прерываем анимацию
                iTween.StopByName(_mouse.gameObject, "iTweenMouse");
                StopCoroutine("MouseMove");
                StopCoroutine("MouseAnim");
                SoundMgr.StopSound(_objSoundMove);
                // Has no effect if the cheese at the starting point was already taken on an
                // earlier arrival.
                _curPoint.SetMouse();
                StartCoroutine(PutMouseNow(_curPoint));
                SaveToConfig();
                _mouseMove = false;                 
            }
        }
    }

    /// <summary>
    /// Reads the clicked control from the Sender entry of the message table. It ignores anything
    /// that is not a point, the current point itself, and any click during a move. It does not
    /// check adjacency; which points can be clicked is left to the enabled state set by CheckPoint
    /// and PutMouseNow.
    /// </summary>
    void ChipMouseDown(object paramHash) {
        Hashtable ht = paramHash as Hashtable;
        if (ht == null)
            return;
        BaseControl obj = (BaseControl)ht["Sender"];
        if (obj == null)
            return;
        string objName = obj.iName;
        // Looks the control up again through the window by name, so GetPoint's reference
        // comparison sees the same instance the points were built with.
        var curObj = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(objName);
        if(Stat.isDebug && myDebug)
            Debug.Log("клик по=" + objName);
        // The implicit bool test fails when the window returns no live control for that name.
        if (curObj && !_mouseMove) {
            Point point = GetPoint(curObj);

            if (point != null&&point!=_curPoint) {
                _newPoint = point;              
                StartCoroutine("MouseMove");               
            }
        }
    }
 

    /// <summary>
    /// Keeps a reference to the passed table, so later saves write into it directly. GetSavedPos
    /// then restores gates and cheese flags from the controls and the mouse from the stored number.
    /// </summary>
    protected override void DoSetFromConfig(System.Collections.Hashtable miniGameSaved) {
        if (miniGameSaved != null) {
            _saved = miniGameSaved;
            GetSavedPos();
        }

    }

    /// <summary>
    /// SetSavedPos writes into _saved, the table stored by DoSetFromConfig, so saving relies on
    /// that call having happened with a non-null table.
    /// </summary>
    protected override void DoSaveToConfig(System.Collections.Hashtable miniGameSaved) {
        SetSavedPos();
        miniGameSaved = _saved;
    }

    /// <summary>
    /// Solved when no point has a cheese control that is still interfaceEnabled; points without
    /// cheese never block it. On a solve every point control is disabled, so no further moves can
    /// start from a click.
    /// </summary>
    protected override bool DoCheckSolve() {
        if (Stat.isDebug && myDebug)
            Debug.Log("DoCheckSolve");
        bool isSolved = true;
        foreach (Point curPoint in _listPoint) {
            if (curPoint.objCheese != null && curPoint.objCheese.interfaceEnabled) {
                isSolved = false;
            }
        }
        if (isSolved) {
            foreach (Point curPoint in _listPoint) {
                curPoint.objPoint.ChangeEnabled(false, false, false, true, true);
            }
        }
        if (isSolved) {
            if (Stat.isDebug && myDebug)
                Debug.Log("Решено!");
        } else {
            if (Stat.isDebug && myDebug)
                Debug.Log("НЕ Решено!");
        }
        return isSolved;
    }


    /// <summary>
    /// Gate and cheese states come from the controls' own interfaceEnabled values, so only the
    /// mouse position is read from the table. The stored number is turned back into a name, so 17
    /// gives Point17. A number with no matching point leaves the mouse where it is, and the return
    /// value tells whether the key was present.
    /// </summary>
    bool GetSavedPos() {
        bool solved = false;

        foreach (Flag cur in _listFlag) {
            cur.CheckOpen();
        }
        foreach (Point cur in _listPoint) {
            if (cur.objCheese != null) {
                cur.cheese = cur.objCheese.interfaceEnabled;
            }
        }
        if (_saved.Contains("CurPoint")) {
            // The cast needs a boxed int, which is what SetSavedPos stores.
            int namePoint = (int)_saved["CurPoint"];
            if (Stat.isDebug && myDebug)
                Debug.Log("Получили Level из конф=" + namePoint); 
            Point point = GetPoint("Point" + namePoint);
            if (point != null&&!solved) {
                if (Stat.isDebug && myDebug)
                    Debug.Log("Point"+namePoint);
                // PutMouseNow calls CheckPoint with equal points, so restoring the position spends
                // no gate flags.
                StartCoroutine(PutMouseNow(point));
            }
            solved = true;
        }
        return solved;
    }


    /// <summary>
    /// Strips point from the lower-cased name and parses the rest, so Point17 is stored as 17. A
    /// missing key is first added with -1 before AddEx writes the parsed number.
    /// </summary>
    void SetSavedPos() {
        string curTxt = _curPoint.objPoint.gameObject.name.ToLower().Replace("point", string.Empty);
        if (!_saved.Contains("CurPoint")) {
            _saved.Add("CurPoint", -1);
        }
        if (Stat.isDebug && myDebug)
            Debug.Log("Сохранем " + curTxt.ParseInt() + " от " + curTxt);
        _saved.AddEx("CurPoint", curTxt.ParseInt());
    }

    /// <summary>
    /// Full reset in steps about 0.06 s apart. It stops any move and restores the sprites and
    /// sound, reopens all gates, places the mouse on Point4, brings back each cheese that is not
    /// interfaceEnabled, then tweens each lock and saves. Locks move last because CheckLock
    /// positions each one from its cheese control's state.
    /// </summary>
    IEnumerator CReset() {
        float tmSleep = 0.05f;
        iTween.StopByName(_mouse.gameObject, "iTweenMouse");
        StopCoroutine("MouseMove");
        StopCoroutine("MouseAnim");

        Sprt.FadeShow(_mouse.gameObject, true);
        Sprt.FadeShow(m2.gameObject, false);
        Sprt.FadeShow(m3.gameObject, false);
        Sprt.FadeShow(m4.gameObject, false);
        SoundMgr.StopSound(_objSoundMove);
        foreach (Flag cur in _listFlag) {
            cur.SetOpen();
        }
        yield return new WaitForSeconds(tmSleep + 0.01f);
        // PutMouseNow is started, not awaited, so its own wait overlaps the next one here.
        StartCoroutine(PutMouseNow(GetPoint("point4")));
        yield return new WaitForSeconds(tmSleep + 0.01f);
        foreach (Point curPoint in _listPoint) {
            curPoint.SetCheeseVisible();
        }
        yield return new WaitForSeconds(tmSleep + 0.01f);
        foreach (Point cur in _listPoint) {
            cur.CheckLock(true);
        }

        SaveToConfig();
        // Cleared here because the stopped MouseMove never reached its own reset of the flag, and
        // Update and ChipMouseDown both read it.
        _mouseMove = false;
       
    }
    /// <summary>
    /// Runs the reset as a coroutine because it waits between its steps.
    /// </summary>
    protected override void DoReset() {
        StartCoroutine(CReset());
    }

    /// <summary>
    /// Applies to every cheese the same (true, true, ...) call that SetMouse makes on arrival, then
    /// runs the solve check and saves.
    /// </summary>
    protected override void DoQuickSolve() {
        base.DoQuickSolve();
        foreach (Point curPoint in _listPoint) {
            if (curPoint.objCheese != null) {
                curPoint.objCheese.ChangeEnabled(true, true, false, true, true);
            }
        }
        CheckSolve();
        SaveToConfig();
    }

    /// <summary>
    /// Финальное движение после остановки игры
    /// </summary>
    protected override void DoFinalMove() {
        // Stops every coroutine on this object, including a running move, frame loop or reset,
        // then disables all point controls.
        StopAllCoroutines();
        SoundMgr.StopSound(_objSoundMove);
        foreach (Point curPoint in _listPoint) {
            curPoint.objPoint.ChangeEnabled(false, false, false, true, true);
        }
    }
}
