/*
 * A puzzle of eleven stations, each with a dial that the player sets to one of twelve 30-degree
 * slots, and a ball that rolls from station to station. DoAwake builds the stations with their
 * stop points, hole points and waypoints. ChipMouseDown sends dial clicks to PutManTime and start
 * clicks to StartBall. StartBall runs ArrowRotate and RallBall alongside itself: ArrowRotate
 * writes checkArr every frame, and StartBall reads it after each leg to decide whether the ball
 * drops into a hole (PutToStart) or rolls on toward _exit. The flags _ballRolled and manStarted
 * end these loops, and Update and DoReset clear them to abort a run.
 */
using System;
using System.Linq;
using ObteRia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Loc025Actions : MGActions
{
    /// <summary>
    /// Logging happens only when both this flag and Stat.isDebug are true.
    /// </summary>
    private bool myDebug = true;
    
    /// <summary>
    /// Keeps the ArrowRotate loop running; StartBall, Update and DoReset clear it.
    /// </summary>
    private bool manStarted = false;

    /// <summary>
    /// After the ball passes the last station it is tweened here, and DoCheckSolve counts the
    /// puzzle solved only when the ball's x and y are within 1 unit of this point.
    /// </summary>
    private Vector3 _exit = new Vector3(482, 246, 730);

    /// <summary>
    /// The ball is placed here in DoAwake and after a drop. With the first station's posMan it also
    /// sets the reference distance that GetMoveTime scales travel times by.
    /// </summary>
    private Vector3 _startHole = new Vector3(109, 258, 730);
    
    /// <summary>
    /// Captured in DoAwake right after the ball is put at _startHole, so it holds the same point.
    /// </summary>
    private Vector3 _startPos;
    
    private GameObject _ball;
    public GameObject _ballMask1;
    public GameObject _ballMask2;

    /// <summary>
    /// PutToStart moves the ball to this depth for 0.31 s before putting it back at _startHole.
    /// </summary>
    private float _zHole = 830f;

    /// <summary>
    /// True while a run is in progress. RallBall loops on it, PutManTime clicks are ignored while
    /// it is set, and StartBall checks it after every wait so that an abort stops any further
    /// moves.
    /// </summary>
    private bool _ballRolled = false;

    private GameObject _objSoundMove;

    /// <summary>
    /// One entry per station, in _listMan order. Entry i is true only on frames when station i is
    /// working and the ball is within half its own rendered width of that station's posMan.
    /// </summary>
    public bool[] checkArr = new bool[11];
    
    /// <summary>
    /// The order matters: index i is the i-th station the ball visits, and it is also the index
    /// into checkArr.
    /// </summary>
    private List<Man> _listMan = new List<Man>();

    private BaseMasterInterfaceControl _objButton;

    

    /// <summary>
    /// The hashtable passed to DoSetFromConfig; SetSavedPos writes the dial settings back into it.
    /// </summary>
    private Hashtable _saved;



    public Loc025Actions() : base()
    {

    }

    // called when object is enabled
    protected override void DoOnEnable()
    {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }
    

    protected override void DoOnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }

    protected override void DoAwake()
    {
        windowControl = gameObject.GetComponent<BaseWindowControl>();
        _objButton = (BaseMasterInterfaceControl) windowControl.GetInterfaceControl("StartGo");

        _ball = GameObject.Find("ballRotate");

        _ballMask1 = GameObject.Find("ballMask1");
        // Mask 1 is parented so it follows the ball. Mask 2 is not, so RallBall repositions it
        // each frame.
        _ballMask1.transform.parent = _ball.transform;
        _ballMask2 = GameObject.Find("ballMask2");
        
        _ball.transform.localPosition = _startHole;
        _ballMask2.transform.localPosition = _ball.transform.localPosition;

        _startPos = _ball.transform.localPosition;
        
        // Builds 11 stations from controls named Man1..Man11, Foam1..Foam11, time1_1..time1_11 and
        // arrow_1..arrow_11, so the list index is i - 1.
        for (int i = 1; i < 12; i++)
        {
            BaseMasterInterfaceControl obj = (BaseMasterInterfaceControl) windowControl.GetInterfaceControl("Man" + i);
            BaseMasterInterfaceControl foam = (BaseMasterInterfaceControl) windowControl.GetInterfaceControl("Foam" + i);

            GameObject objTime = GameObject.Find("time1_" + i);
            
            Man man = new Man(obj, foam, objTime);

            GameObject objArrow = GameObject.Find("arrow_" + i);
            man.arrow = objArrow;

            _listMan.Add(man);
        }

        // posMan is where the ball stops at a station, and posHole is where it drops if the
        // station rejects it.
        Man curMan = _listMan[0]; //замок1
        curMan.posMan = new Vector3(332.5f, 258, 730);
        curMan.posHole = new Vector3(371, 259f, 730); //замок дырка и точка 1-ой манипуалтора

        curMan = _listMan[1]; //замок2
        curMan.posMan = new Vector3(200, 374, 730);//точка 2-ой манипулятора
        curMan.posHole = new Vector3(157, 372.5f, 730);//замок дырка
      
        // Waypoints from the first station's stop to the second's. StartBall appends posMan after
        // them, so the list must not end with posMan itself.
        List<Vector3> list = new List<Vector3> { new Vector3(329, 287.5f, 730), new Vector3(305, 338, 730),
            new Vector3(267, 365, 730), new Vector3(220, 374, 730) };
        
        curMan.listWay.AddRange(list);

        curMan = _listMan[2]; //замок3
        curMan.posMan = new Vector3(200, 496, 730);//точка 3-ой манипулятора
        curMan.posHole = new Vector3(199, 535.5f, 730); //замок дырки
        
        curMan = _listMan[3]; //замок4
        curMan.posMan = new Vector3(347, 496, 730);//точка 4-ой манипулятора
        curMan.posHole = new Vector3(387, 497, 730);//замок дырки
        
        curMan = _listMan[4]; //замок5
        curMan.posMan = new Vector3(505, 497, 730);
        curMan.posHole = new Vector3(505, 458, 730);
        
         list = new List<Vector3>
        {
            new Vector3(351, 545, 730),
            new Vector3(383, 582, 730),
            new Vector3(416, 592, 730),
            new Vector3(454.5f, 588.5f, 730),
            new Vector3(489, 561, 730),
            new Vector3(502.5f, 529, 730)
        };
        
        curMan.listWay.AddRange(list);

        curMan = _listMan[5]; //замок6
        curMan.posMan = new Vector3(653, 497, 730);
        curMan.posHole = new Vector3(694, 498.5f, 730);

        curMan = _listMan[6]; //замок7
        curMan.posMan = new Vector3(652, 562.5f, 730);
        curMan.posHole = new Vector3(653, 596, 730);

        curMan = _listMan[7]; //замок8
        curMan.posMan = new Vector3(816, 389, 730);
        curMan.posHole = new Vector3(855, 389, 730);
        
         list = new List<Vector3>
        {
            new Vector3(687.5f, 560, 730),
            new Vector3(734.5f, 556, 730),
            new Vector3(773, 540.5f, 730),
            new Vector3(798.5f, 512, 730),
            new Vector3(812, 470, 730),
            new Vector3(813, 428, 730)
        };
        
        // An inverted station counts as working when its arrow is outside the chosen slot, not
        // inside it.
        curMan.invert = true;
        curMan.listWay.AddRange(list);

        curMan = _listMan[8]; //замок9
        curMan.posMan = new Vector3(812, 302, 730);
        curMan.posHole = new Vector3(814, 259, 730);

        curMan = _listMan[9]; //замок10
        curMan.posMan = new Vector3(646, 305, 730);
        curMan.posHole = new Vector3(600, 303.5f, 730);

        curMan = _listMan[10]; //замок11
        curMan.posMan = new Vector3(479, 322, 730);
        curMan.posHole = new Vector3(440, 322, 730);
        
         list = new List<Vector3>{
             new Vector3(636, 343, 730),
             new Vector3(596, 387, 730), new Vector3(557, 396, 730), new Vector3(502.5f, 370, 730), new Vector3(484, 340.5f, 730)
         };

        
        curMan.invert = true;
        curMan.listWay.AddRange(list);

        // Before any run, every arrow is set to angle zero and its foam emitter is switched off.
        foreach (var man in _listMan)
            man.SetArrowToNull();

        // This is the same button state that PutToStart and DoReset set. StartBall sets a
        // different one while the ball is rolling.
        _objButton.ChangeEnabled(true, true, false, true, true);
        
        // An empty object that carries the looping roll sound, so the sound can be stopped by
        // reference.
        _objSoundMove = new GameObject("SoundRallBall");
        _objSoundMove.transform.parent = gameObject.transform;
        
        // SetTimeToStart turns the marker a full 360 degrees from slot 1, leaving it unchanged.
        // SetCurTime(3) then adds 30 * (3 - 1) = 60 degrees, so the first station starts on slot
        // 3.
        _listMan[0].SetTimeToStart(true);

        _listMan[0].SetCurTime(3);
    }

    /// <summary>
    /// Clicks on controls that are not stations are ignored. For a station, the press sound plays
    /// unless it is already playing, the dial moves on one slot (12 wraps to 1), and the new
    /// settings are saved at once.
    /// </summary>
    private void PutManTime(BaseMasterInterfaceControl obj)
    {
        Man findMan = _listMan.Find(el => el.obj == obj);
        if (findMan != null)
        {
            
            if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PressMan"))
            {
                SoundMgr.PlaySound(null, windowControl.iName + "/PressMan", false);
            }
            

            findMan.SetTime();

            if (Stat.isDebug && myDebug)
                Debug.Log(obj.gameObject.transform.name + " newTime =" + findMan.time);


            SaveToConfig();
        }
    }



     /// <summary>
     /// Length of the polyline from the ball's current position through each point in turn. For
     /// example, with the ball at (0,0) and a path of (3,4),(3,10), the result is 5 + 6 = 11. An
     /// empty path gives 0.
     /// </summary>
     private float GetDist(List<Vector3> path)
     {
          float dist = 0;

          Vector3 startPoint = _ball.transform.localPosition;
          
          for (int i = 0; i < path.Count; i++)
          {
               dist += Vector3.Distance(startPoint, path[i]);
               startPoint = path[i];
          }
          
          return dist;
     }
     
     /// <summary>
     /// Gives a constant speed: the distance from _startHole to the first stop, (109,258) to
     /// (332.5,258) = 223.5, takes 1.5 s, so a 447-unit path takes 3 s. It must be called before
     /// the tween starts, because GetDist measures from the ball's current position.
     /// </summary>
     private float GetMoveTime(List<Vector3> path)
     {
          float standartTime = 1.5f;
          float standartDist = Vector3.Distance(_startHole, _listMan[0].posMan);
          
          float dist = GetDist(path);
          
          return dist * standartTime / standartDist;
     }

    public IEnumerator ArrowRotate()
    {
        // Half the ball's rendered width, used as the tolerance for whether the ball has arrived
        // at a station.
        float size = _ball.gameObject.GetComponent<Renderer>().bounds.size.x/2;
        
        manStarted = true;

        while (manStarted)
        {
            int i = 0;
            foreach (Man man in _listMan)
            {
                Transform arrow = man.arrow.transform;

                Vector3 oldAngle = arrow.eulerAngles;

                float dist = Vector3.Distance(man.posMan, _ball.transform.localPosition);
                
                float tmMove;
                
                if (man.invert == false)
                {

                    // The slot for dial value t is the z range [360 - 30t, 360 - 30(t - 1)]. For
                    // example, t = 3 gives [270, 300]; the arrow turns by decreasing z, so it
                    // enters that range from above.
                    if (oldAngle.z >= 360 - man.time * 30  && oldAngle.z <= 360 - (man.time - 1) * 30 )
                    {
                        tmMove = man.timeWork;
                        man.work = true;
                        
                        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/AirSteam"))
                        {
                            SoundMgr.PlaySound(null, windowControl.iName + "/AirSteam", false, false);
                        }
                    }
                    else
                    {
                        tmMove = man.timeGo;
                        man.work = false;
                    }
                }
                else
                {
                    if (oldAngle.z >= 360 - man.time * 30 && oldAngle.z <= 360 - (man.time - 1) * 30  )
                    {
                        tmMove = man.timeGo;
                        man.work = false;
                    }
                    else
                    {
                        tmMove = man.timeWork;
                        man.work = true;
                        
                        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/AirSteam"))
                        {
                            SoundMgr.PlaySound(null, windowControl.iName + "/AirSteam", false, false);
                        }
                    }
                }
                
                ParticleEmitter emiter = man.foam.gameObject.gameObject.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
                if (emiter != null)
                   emiter.emit = man.work;
                
                // The arrow turns at 30 / tmMove degrees per second for normal stations: 20 inside
                // the slot and 100 outside it. Inverted stations multiply instead, giving 9 inside
                // the slot and 45 outside.
                if (man.invert == false)
                    arrow.eulerAngles = new Vector3(0f, 0f, oldAngle.z - (30 * Time.deltaTime / tmMove));
                else
                    arrow.eulerAngles = new Vector3(0f, 0f, oldAngle.z - 30 * Time.deltaTime  * tmMove);
                
                // Rewritten every frame, so StartBall reads the state on the first frame after its
                // wait ends.
                if (man.work && dist <= size)
                     checkArr[i] = true;
                else
                     checkArr[i] = false;
                
                i++;
            }
            yield return null;
        }
    }
    
    /// <summary>
    /// Spins the ball about 667 degrees per second clockwise. It restores its first child's world
    /// rotation each frame so the child does not spin, and it keeps mask 2 offset by (-10.5, 0,
    /// -10) from the ball. The looping sound stops once _ballRolled is cleared.
    /// </summary>
    private IEnumerator RallBall()
    {
        SoundMgr.PlaySound(_objSoundMove, windowControl.iName + "/RallBall", true, false);
        
        Transform ball = _ball.transform;
        Transform ballChild0 = _ball.gameObject.transform.GetChild(0).transform;
        float tmMove = 0.09f;

        _ballRolled = true;
        
        while (_ballRolled)
        {
            Vector3 oldAngle = ball.eulerAngles;
            Vector3 oldChildAngle = ballChild0.eulerAngles;
            ball.eulerAngles = new Vector3(0f, 0f, oldAngle.z - (60 * Time.deltaTime / tmMove));
            
            ballChild0.eulerAngles = oldChildAngle;
            
            _ballMask2.transform.localPosition = new Vector3(ball.localPosition.x - 10.5f,
                ball.localPosition.y,
                ball.localPosition.z - 10);
            
            yield return null;
        }
        
        SoundMgr.StopSound(_objSoundMove);
    }

    private IEnumerator StartBall()
    {
        float tmMove = 1.5f;
        
        bool toStart = false;

        // These are started by name so that Update and DoReset can stop them with
        // StopCoroutine(string).
        StartCoroutine("ArrowRotate");
        StartCoroutine("RallBall");

        _objButton.ChangeEnabled(false, false, false, true, true);
        
        int i = 0;
        while (i < _listMan.Count)
        {
            Man man = _listMan[i];
            
            Vector3 toPos = man.posMan;

            List<Vector3> path = new List<Vector3>();

            path.AddRange(man.listWay.ToArray());
            
            path.Add(toPos);
            
            tmMove = GetMoveTime(path);
            
            // iTween's path mode is used only for two or more points; a bare stop point is sent as
            // a position target.
            if (path.Count > 1)
            {
                iTween.MoveTo(_ball, iTween.Hash("isLocal", true, "path", path.ToArray(), "easetype",
                    iTween.EaseType.linear, "time", tmMove));
            }
            else
            {
                iTween.MoveTo(_ball, iTween.Hash("isLocal", true, "position", toPos, "easetype",
                    iTween.EaseType.linear, "time", tmMove));
            }
            
			// Waiting a little longer than the tween lets the ball settle on posMan before
			// checkArr is read.
			yield return new WaitForSeconds(tmMove + 0.01f);

            //проверяем если на конце типа зеленый то падает в дырку дальше круг вылетает в углу
            if (i == 7 || i == 10)
            {
                // Stations 8 and 11 (indexes 7 and 10) are the inverted ones, so here a true flag
                // means the arrow is outside its slot. For both kinds of station, a ball that has
                // arrived goes on only when the arrow sits inside the chosen slot.
                if (checkArr[i] && _ballRolled)
                {
                    iTween.MoveTo(_ball, iTween.Hash("isLocal", true, "position", man.posHole, "easetype",
                        iTween.EaseType.linear, "time", 0.5f));
                    
                    yield return new WaitForSeconds(tmMove + 0.01f);
                    
                    // PutToStart resets the ball and arrows, and toStart keeps the exit move below
                    // from running.
                    StartCoroutine(PutToStart());
                    toStart = true;
                    break;
                }
            }
            else if (!checkArr[i] && _ballRolled)
            {
                // A normal station that is not working as the ball arrives drops the ball into its
                // hole.
                iTween.MoveTo(_ball, iTween.Hash("isLocal", true, "position", man.posHole, "easetype",
                    iTween.EaseType.linear, "time", 0.5f));
                
                yield return new WaitForSeconds(tmMove + 0.01f);
                
                StartCoroutine(PutToStart());
                toStart = true;
                break;
            }
            
            i++;
        }
        
        // Clearing manStarted ends ArrowRotate on its next frame.
        StartMans(false);
        manStarted = false;
        
        // The ball rolls to _exit only after all 11 stations are passed without an abort; this
        // move uses the last leg's duration.
        if (!toStart && _ballRolled)
        {
            iTween.MoveTo(_ball, iTween.Hash("isLocal", true, "position", _exit, "easetype",
                iTween.EaseType.linear, "time", tmMove));

            yield return new WaitForSeconds(tmMove + 0.01f);
            
            _ballRolled = false;
        }

        // Runs after every finished run, won or lost.
        CheckSolve();
    }

    public void Update()
    {
        //если круг в движении и окно закрыли
        if (windowControl.iState != WindowState.Show && _ballRolled)
        {
            // Clearing the flags first makes any loop that survives end by itself. The sound is
            // stopped here because stopping RallBall skips its own StopSound call.
            manStarted = false;
            _ballRolled = false;
            SoundMgr.StopSound(_objSoundMove);
            StopCoroutine("ArrowRotate");
            StopCoroutine("PutToStart");
            StopCoroutine("RallBall");
            StopCoroutine("StartBall");
            
            StartMans(false);
            iTween.Stop(_ball);
            
            StartCoroutine("PutToStart");
            _objButton.ChangeEnabled(true,true, false,true, true);
            
        }

    }
    
    /// <summary>
    /// Plays the hole sound and sinks the ball to depth _zHole at the start hole, then restores it
    /// after 0.31 s. Next it re-enables the button, zeroes the arrows and clears _ballRolled, which
    /// also ends RallBall.
    /// </summary>
    private IEnumerator PutToStart()
    {
        float tmMove = 0.3f;
        
        

        SoundMgr.PlaySound(null, windowControl.iName + "/BallToHole", false);
        
        _ball.transform.localPosition = new Vector3(_startHole.x, _startHole.y, _zHole);

        yield return new WaitForSeconds(tmMove + 0.01f);

        _ball.transform.localPosition = _startHole;
        
        
        iTween.MoveTo(_ball, iTween.Hash("isLocal", true, "position", _startPos, "easetype",
            iTween.EaseType.linear, "time", 1f));

        yield return new WaitForSeconds(tmMove + 0.01f);
        
        _objButton.ChangeEnabled(true,true, false,true, true);
        
        foreach (var man in _listMan)
            man.SetArrowToNull();

        _ballRolled = false;
    }
    
    

    /// <summary>
    /// Sets the started flag that Man.ArrowRotate loops on. The default is true, but every call
    /// here passes false.
    /// </summary>
    private void StartMans(bool start = true)
    {
        foreach (var man in _listMan)
            man.started = start;

    }

    /// <summary>
    /// The payload must be a Hashtable whose "Sender" is the clicked control. Names are matched in
    /// lower case: any name containing "man" is a dial click, and any containing "startgo" starts a
    /// run.
    /// </summary>
    private void ChipMouseDown(object paramHash)
    {
        Hashtable paramTable = paramHash as Hashtable;

        if (paramTable == null)
            return;

        BaseControl sender = (BaseControl)paramTable["Sender"];

        if (sender == null)
            return;

        string controlName = sender.iName;

        BaseMasterInterfaceControl chip =
            (BaseMasterInterfaceControl) windowControl.GetInterfaceControl(controlName);
        if (chip)
        {
            if (controlName.ToLower().Contains("man") && !_ballRolled)
            {
                PutManTime(chip);
            }

            if (controlName.ToLower().Contains("startgo"))
            {
                StartCoroutine("StartBall");
            }
        }
    }

    /// <summary>
    /// A null table is ignored, so the dials keep their DoAwake settings.
    /// </summary>
    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
        if (miniGameSaved != null)
        {
            _saved = miniGameSaved;
            GetSavedPos();
        }
    }


    /// <summary>
    /// Writes the current dial values into the stored table before each save.
    /// </summary>
    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
        SetSavedPos();
        miniGameSaved = _saved;
    }

    protected override bool DoCheckSolve()
    {
        bool isSolved = false;
        if (Vector2.Distance(new Vector2(_ball.transform.localPosition.x,_ball.transform.localPosition.y),new Vector2(_exit.x,_exit.y)) < 1)
        {
            isSolved = true;
        }

        if (isSolved)
        {
            if( Stat.isDebug && myDebug)
                Debug.Log("Решено!");
        }
        else
        {
            if( Stat.isDebug && myDebug)
                Debug.Log("НЕ Решено!");
        }

        return isSolved;
    }

    /// <summary>
    /// Each station's marker is first turned back to slot 1, then advanced to the saved slot. For
    /// example, a saved 4 gives 30 * 3 = 90 degrees. Returns whether any saved data was found.
    /// </summary>
    private bool GetSavedPos()
    {
        bool result = false;
        if (_saved.Contains("ManCurrPos"))
        {
            if( Stat.isDebug && myDebug)
                Debug.Log("берем в GetSavedPos");
            
            result = true;
            ArrayList curPosArr = _saved["ManCurrPos"] as ArrayList;

            for (int i = 0; i < curPosArr.Count; i++)
            {
                _listMan[i].SetTimeToStart(true);
                _listMan[i].SetCurTime((int)curPosArr[i]);
            }
        }

        return result;
    }

    /// <summary>
    /// Replaces "ManCurrPos" with a fresh list of dial values in _listMan order, the order
    /// GetSavedPos reads back by index.
    /// </summary>
    private void SetSavedPos()
    {
        ArrayList curPosArr = new ArrayList();
        _saved.AddEx("ManCurrPos", curPosArr);

        foreach (var man in _listMan)
        {
            curPosArr.Add(man.time);
        }
    }

    /// <summary>
    /// Aborts a running ball the same way Update does. Every dial then goes back to slot 1 and the
    /// start button is re-enabled.
    /// </summary>
    protected override void DoReset()
    {
        if (_ballRolled)
        {
            _ballRolled = false;
            manStarted = false;
            SoundMgr.StopSound(_objSoundMove);
            StopCoroutine("ArrowRotate");
            StopCoroutine("PutToStart");
            StopCoroutine("RallBall");
            StopCoroutine("StartBall");

            StartMans(false);
            StartCoroutine(PutToStart());
        }

        foreach (var man in _listMan)
        {
            man.SetTimeToStart(true);
        }

        _objButton.ChangeEnabled(true, true, false, true, true);
    }

    /// <summary>
    /// SetCurTime adds 30 * (value - 1) degrees to each marker's current rotation before the base
    /// solve runs.
    /// </summary>
    protected override void DoQuickSolve()
    {
        _listMan[0].SetCurTime(4);
        _listMan[1].SetCurTime(6);
        _listMan[2].SetCurTime(9);
        _listMan[3].SetCurTime(12);
        _listMan[4].SetCurTime(3);
        _listMan[5].SetCurTime(6);
        _listMan[6].SetCurTime(8);
        _listMan[7].SetCurTime(12);
        _listMan[8].SetCurTime(1);
        _listMan[9].SetCurTime(4);
        _listMan[10].SetCurTime(2);
        base.DoQuickSolve();
    }

    /// <summary>
    /// Plays the steam sound unless it is already playing and turns on every station's foam.
    /// </summary>
    protected override void DoFinalMove()
    {
        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/AirSteam"))
        {
            SoundMgr.PlaySound(null, windowControl.iName + "/AirSteam", false, false);
        }
        
        foreach (var man in _listMan)
        {
            ParticleEmitter emiter = man.foam.gameObject.gameObject.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
            if (emiter != null)
                emiter.emit = true;
        }
    }

    /// <summary>
    /// One station: its dial control, foam control, time marker and arrow; its stop point, hole
    /// point and waypoints; and the slot chosen, from 1 to 12.
    /// </summary>
    public class Man
    {
        public BaseMasterInterfaceControl obj;
        public BaseMasterInterfaceControl foam;

        public GameObject arrow;
        private GameObject objTime;

        public Vector3 posMan;
        public Vector3 posHole;

        public int time = 1;
        public bool work;

        /// <summary>
        /// Speed parameters for the arrow. Which one applies depends on the work and invert flags.
        /// </summary>
        public float timeGo = 0.3f;
        public float timeWork = 1.5f;

        public List<Vector3> listWay = new List<Vector3>();

        public bool started;

        public bool invert;

        public Man(BaseMasterInterfaceControl newObj, BaseMasterInterfaceControl newFoam, GameObject newobjTime, int newTime = 1)
        {
            obj = newObj;
            objTime = newobjTime;
            time = newTime;
            foam = newFoam;
        }

        /// <summary>
        /// Cycles 1..12, with 12 wrapping to 1.
        /// </summary>
        public int AddTime()
        {
            if (time == 12)
            {
                time = 1;
            }
            else
            {
                time++;
            }

            return time;
        }
        
        /// <summary>
        /// Turns the arrow at 30 / tmMove degrees per second while started is true. Inverted
        /// stations swap which time applies when working.
        /// </summary>
        public IEnumerator ArrowRotate()
        {
            while (started)
            {
                float tmMove;
                
                if (invert == false)
                {
                    tmMove = timeGo;
                    if (work)
                    {
                        tmMove = timeWork;
                    }
                }
                else
                {
                    tmMove = timeWork;
                    if (work)
                    {
                        tmMove = timeGo;
                    }
                }
                
                Vector3 oldAngle = arrow.transform.eulerAngles;
                arrow.transform.eulerAngles = new Vector3(0f, 0f, oldAngle.z - (30 * Time.deltaTime / tmMove));
                yield return null;
            }
        }

        /// <summary>
        /// Zeroes the arrow's angle and stops the station's foam emitter, if it has one.
        /// </summary>
        public void SetArrowToNull()
        {
            arrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);
            
            ParticleEmitter emiter = foam.gameObject.gameObject.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
            
            if (emiter != null)
            {
                if( Stat.isDebug)
                 Debug.Log("есть эмиттер на " + foam.gameObject.name);
                emiter.emit = false;

            }
        }
        
        /// <summary>
        /// Turns the marker by the change in slot, about a pivot 2 units right of the dial control.
        /// Going from 12 to 1 gives 30 * (0 - 11) = -330 degrees, which looks the same as +30.
        /// </summary>
        public void SetTime()
        {
            int oldTime = time - 1;

            int newTime = AddTime() - 1;

            GameObject objTime = this.objTime;
            Vector3 position = this.obj.gameObject.transform.localPosition;
            objTime.transform.RotateAround(new Vector3(position.x + 2, position.y, position.z), -Vector3.forward, 30 * (newTime - oldTime));
        }
        
        /// <summary>
        /// A value of 0 or less keeps the current slot. The rotation is added to the marker's
        /// present one, so it lands on slot time only when the marker starts at slot 1.
        /// </summary>
        public void SetCurTime(int newtime = 0, bool isLocal = false)
        {
            if (newtime > 0)
            {
                time = newtime;
            }
            
            Vector3 position = this.obj.gameObject.transform.position;
            if (isLocal)
            {
                position = this.obj.gameObject.transform.localPosition;
            }
            objTime.transform.RotateAround(new Vector3(position.x + 2, position.y, position.z), -Vector3.forward, 30 * (time - 1));
        }

        /// <summary>
        /// From slot t this adds 30 * (13 - t) degrees on top of the 30 * (t - 1) already applied:
        /// 360 in total, so the marker is back at slot 1. With setTime false, it still turns but
        /// time is kept.
        /// </summary>
        public void SetTimeToStart(bool setTime = true)
        {
            int oldTime = time - 1;
            
            if (setTime)
            {
                time = 1;
            }

            Vector3 position = this.obj.gameObject.transform.position;
            objTime.transform.RotateAround(new Vector3(position.x + 2, position.y, position.z), -Vector3.forward, 30 * (12 - oldTime));
        }
    }
}
