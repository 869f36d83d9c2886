/*
 * Runs a puzzle of nine foam jets fed by eight Man controls, each of which adds a power of +1 or
 * -1 to the jets it lists. DoAwake builds the Foam objects from a particle prefab and their clap
 * sprites, gives each jet a base power, and wires the Man controls to their jets. Clicking two Man
 * colliders swaps their powers. Clicking the valve control runs OpenValve, which styles each jet
 * from its total via GetEnrg, animates jets and arrows for _tmWork seconds, then calls CheckSolve.
 * The puzzle is solved when every jet's total is exactly 3.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using ObteRia;

public class Loc056Actions : MGActions
{
    /// <summary>
    /// Holds the first of the two controls picked for a swap and is cleared once the swap is made.
    /// </summary>
    private Man _selectMan;
    private Hashtable _saved;
    private List<Man> _listMan = new List<Man> ();
    /// <summary>
    /// Seconds the valve stays open in OpenValve; PutToSolve waits the same time.
    /// </summary>
    private float _tmWork = 2;
    private bool myDebug = true;

    protected override void DoOnEnable () {
        Msg.AddListener (this.gameObject, "ChipMouseDown", ChipMouseDown);
    }

    protected override void DoOnDisable () {
        SoundMgr.StopSound (this.gameObject);
        Msg.RemoveListener (this.gameObject, "ChipMouseDown", ChipMouseDown);
    }

    protected override void DoAwake () {
        timeBeforeLocationSolved = 2.5f;
        List<Foam> listFoam = new List<Foam> ();

        // For each num from 1 to 9, this gathers clap sprites a to d and instantiates one prefab
        // named foamN under this object. GetEnrg parses the N back out of the name to choose the
        // jet's direction, so the naming must stay.
        for (int num = 1; num < 10; num++) {
            GameObject[] clap = new GameObject[]
                                {
                                    windowControl.transform.FindChild ("clap" + num + "a").gameObject,
                                    windowControl.transform.FindChild ("clap" + num + "b").gameObject,
                                    windowControl.transform.FindChild ("clap" + num + "c").gameObject,
                                 windowControl.transform.FindChild ("clap" + num + "d").gameObject
                                };

            GameObject prefab = Instantiate(Resources.Load("Particles/L056Foam1")) as GameObject;
            prefab.transform.parent = this.gameObject.transform;
            prefab.transform.name = "foam" + num;
            // Only jets 8 and 9 get a starting velocity here; jets 1 to 7 keep the prefab's own
            // until GetEnrg sets one.
            if (num == 8 || num == 9) {
                prefab.GetComponentInChildren<ParticleEmitter>().worldVelocity = GetVelocity(300, num);
            }

            listFoam.Add (new Foam (prefab, clap));
        }
        // Base powers per jet, where index 0 is foam1; the totals that DoCheckSolve compares with
        // 3 start from these.
        listFoam[0].power = 3;
        listFoam[1].power = 2;
        listFoam[2].power = 3;
        listFoam[3].power = 2;
        listFoam[4].power = 1;
        listFoam[5].power = 2;
        listFoam[6].power = 3;
        listFoam[7].power = 4;
        listFoam[8].power = 3;

        var col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider1");
        // Each Man gets its jet list and a starting power of +1 or -1. The order of _listMan
        // matters, because saved positions, DoReset and PutToSolve address the controls by index.
        // DoReset gives -1 to indices 2, 4 and 6, which matches the values passed here.
        Man m = new Man (new Foam[]
            {
                listFoam[8],listFoam[7],
            }, col.gameObject, windowControl.transform.FindChild ("arrow1").gameObject, windowControl.transform.FindChild ("activeColor1").gameObject, windowControl.transform.FindChild ("color1").gameObject, 1);
        _listMan.Add (m);

        col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider2");
        m = new Man (new Foam[]
            {
                listFoam[7],listFoam[6],
            }, col.gameObject, windowControl.transform.FindChild ("arrow2").gameObject, windowControl.transform.FindChild ("activeColor2").gameObject, windowControl.transform.FindChild ("color2").gameObject, 1);
        _listMan.Add (m);

        col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider3");
        m = new Man (new Foam[]
            {
                listFoam[8],listFoam[7],listFoam[6],listFoam[4],
            }, col.gameObject, windowControl.transform.FindChild ("arrow3").gameObject, windowControl.transform.FindChild ("activeColor3").gameObject, windowControl.transform.FindChild ("color3").gameObject, -1);
        _listMan.Add (m);

        col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider4");
        m = new Man (new Foam[]
            {
                listFoam[5],listFoam[4],
            }, col.gameObject, windowControl.transform.FindChild ("arrow4").gameObject, windowControl.transform.FindChild ("activeColor4").gameObject, windowControl.transform.FindChild ("color4").gameObject, 1);
        _listMan.Add (m);

        col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider5");
        m = new Man (new Foam[]
            {
                listFoam[3],listFoam[4],
            }, col.gameObject, windowControl.transform.FindChild ("arrow5").gameObject, windowControl.transform.FindChild ("activeColor5").gameObject, windowControl.transform.FindChild ("color5").gameObject, -1);
        _listMan.Add (m);

        col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider6");
        m = new Man (new Foam[]
            {
                listFoam[0],listFoam[4],listFoam[2],listFoam[1],
            }, col.gameObject, windowControl.transform.FindChild ("arrow6").gameObject, windowControl.transform.FindChild ("activeColor6").gameObject, windowControl.transform.FindChild ("color6").gameObject, 1);
        _listMan.Add (m);
        col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider7");
        m = new Man (new Foam[]
            {
                listFoam[1],listFoam[2],
            }, col.gameObject, windowControl.transform.FindChild ("arrow7").gameObject, windowControl.transform.FindChild ("activeColor7").gameObject, windowControl.transform.FindChild ("color7").gameObject, -1);
        _listMan.Add (m);

        col = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl ("Collider8");
        m = new Man (new Foam[]
            {
                listFoam[0],listFoam[1],
            }, col.gameObject, windowControl.transform.FindChild ("arrow8").gameObject, windowControl.transform.FindChild ("activeColor8").gameObject, windowControl.transform.FindChild ("color8").gameObject, 1);
        _listMan.Add (m);
    }

    private void ChipMouseDown (object paramHash) {
        Hashtable sender = paramHash as Hashtable;
        if (sender == null)
            return;
        // StringParameter1 must hold an integer string. The value 2 marks the valve control; any
        // other value is handled as a click on a Man collider.
        int par = System.Convert.ToInt32 ((string)sender["StringParameter1"]);
        BaseControl obj = (BaseControl)sender["Sender"];

        if (obj == null) {
            return;
        }
        string iName = obj.iName;
        BaseMasterInterfaceControl clickControl = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl (iName);
        if (Stat.isDebug && myDebug) Debug.Log ("sender =" + sender.ToStringRecursive ());
        if (par == 2) {
            StartCoroutine (OpenValve ());
        }
        else if (clickControl) {
            // The first click highlights a Man and remembers it. The second click swaps powers
            // only if neither arrow is still turning; otherwise the selection is kept. Clicking
            // the selected Man again swaps it with itself, which leaves its power unchanged but
            // clears the highlight and the selection.
            Man m = _listMan.Find (el => el.collider == clickControl.gameObject);
            if (m != null) {
                if (_selectMan == null) {
                    m.actColor.renderer.enabled = true;
                    _selectMan = m;
                }
                else if (_selectMan.canChange && m.canChange) {
                    ChangeMan (_selectMan, m);
                    _selectMan = null;
                }
            }
        }
    }

    /// <summary>
    /// Exchanges powers rather than jet lists, so the jets each Man feeds stay fixed. Both arrows
    /// then turn to match, and the layout is saved after every swap.
    /// </summary>
    private void ChangeMan (Man left, Man right) {
        int power = right.power;
        right.power = left.power;
        left.power = power;
        left.actColor.renderer.enabled = false;
        right.actColor.renderer.enabled = false;
        StartCoroutine (left.PutArrow ());
        StartCoroutine (right.PutArrow ());

        SaveToConfig ();
    }

    /// <summary>
    /// Builds a jet velocity whose length is always height, since each case pairs a cosine and a
    /// sine of the same angle. Jets 1 to 7 point straight along +y, jet 8 points right and down,
    /// and jet 9 points left and down. Any other number gives a zero vector.
    /// </summary>
    private Vector3 GetVelocity (double height, int numFoam) {
        double y = 0;
        double x = 0;
        switch (numFoam) {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                x = 0;
                y = height;
                break;
            case 8:
                x = System.Math.Cos (0.3217) * height;
                y = -1*(System.Math.Sin (0.3217) * height);
                break;
            case 9:
                x = -1*(System.Math.Sin (1.03037) * height);
                y = -1*(System.Math.Cos (1.03037) * height);
                break;
        }
        return new Vector3 ((float)x, (float)y, 0);
    }

    /// <summary>
    /// Each jet's total is its base power plus the power of every Man that lists it. Example at
    /// reset: jet index 4 (base 1) is listed by Men 3, 4, 5 and 6, with powers -1, 1, -1 and 1,
    /// giving 1. The second loop restyles every emitter from these totals.
    /// </summary>
    private List<Enrg> GetEnrg () {
        List<Enrg> listEnrg = new List<Enrg> ();
        foreach (Man cell in _listMan) {
            foreach (Foam f in cell.listFoam) {
                var ff = f;
                Enrg el = listEnrg.Find (e => e.foam == ff);
                if (el != null) {
                    el.power += cell.power;
                }
                else {
                    el = new Enrg ();
                    el.foam = f;
                    el.power = f.power + cell.power;
                    listEnrg.Add (el);
                }
            }
        }
        int power2 = 0;
        var color = new Color[5];
        foreach (Enrg el in listEnrg) {
            var em = el.foam.GetEmitter ();
            power2 = el.power;
            int num = System.Convert.ToInt32 (el.foam.foam.name.Replace ("foam", string.Empty));
            // Totals above 3 give large red-yellow particles, exactly 3 gives medium green ones,
            // and below 3 gives small blue ones. The components are divided by 255 to fit Color's
            // 0-1 range.
            if (power2 > 3) {
                em.maxSize = 30;
                color[0] = new Color (249, 247, 22, 255) / 255;
                color[1] = new Color (255, 252, 52, 255) / 255;
                color[2] = new Color (255, 80, 0, 255) / 255;
                color[3] = new Color (255, 50, 50, 255) / 255;
                color[4] = new Color (255, 0, 0, 255) / 255;
            }
            if (power2 == 3) {
                em.maxSize = 23;
                color[0] = new Color (187, 255, 24, 255) / 255;
                color[1] = new Color (137, 234, 49, 255) / 255;
                color[2] = new Color (124, 215, 54, 255) / 255;
                color[3] = new Color (75, 194, 0, 255) / 255;
                color[4] = new Color (12, 160, 0, 255) / 255;
            }
            if (power2 < 3) {
                em.maxSize = 18;
                color[0] = new Color (24, 183, 255, 255) / 255;
                color[1] = new Color (53, 213, 255, 255) / 255;
                color[2] = new Color (55, 80, 221, 255) / 255;
                color[3] = new Color (19, 118, 249, 255) / 255;
                color[4] = new Color (19, 0, 249, 255) / 255;
            }
            // A total of zero or less changes only maxSize, and colors, emission and velocity keep
            // their earlier values. For a positive total, emission is 30 per point and speed is
            // 100 per point, so a total of 3 gives 90 and 300.
            if (power2 > 0) {
                ParticleAnimator pa = em.GetComponent<ParticleAnimator> ();
                pa.colorAnimation = color;
                em.minEmission = power2 * 30;
                em.maxEmission = power2 * 30;
                em.worldVelocity = GetVelocity (power2 * 100, num);
            }
        }
        return listEnrg;
    }

    /// <summary>
    /// Stops the valve sound on every frame that the window is not shown.
    /// </summary>
    public void Update () {
        if (windowControl.iState != WindowState.Show) {
            SoundMgr.StopSound(this.gameObject);
        }
    }

    /// <summary>
    /// Открытие запорного вентиля
    /// </summary>
    public IEnumerator OpenValve () {
        // Styles every emitter before any jet starts. Jets and arrows are started Man by Man, 0.1
        // s apart, and a jet listed under several Men gets one StartFoamWork run per listing. The
        // looping sound starts only if it is not already playing.
        GetEnrg ();
        foreach (Man cur in _listMan) {
            foreach (Foam f in cur.listFoam) {
                StartCoroutine (f.StartFoamWork ());
                if (!SoundMgr.IsSoundPlayed (windowControl.iName + "/GoFoam")) {
                    SoundMgr.PlaySound (this.gameObject, windowControl.iName + "/GoFoam", true, false, 999);
                }
            }
            yield return new WaitForSeconds (0.1f);
            StartCoroutine (cur.StartManWork ());
        }
        // Clearing worked ends each StartManWork loop on its next frame. That restores the arrow
        // and clears worked on that Man's jets, so their StartFoamWork runs play back.
        yield return new WaitForSeconds (_tmWork);
        SoundMgr.StopSound(this.gameObject);
        foreach (Man cur in _listMan) {
            cur.worked = false;
        }
        windowControl.CallAction ("ActoinCloseValve");
        CheckSolve ();
    }

    /* ---- ОБЯЗАТЕЛЬНЫЙ МЕТОД -------- */

    protected override void DoSetFromConfig (Hashtable miniGameSaved) {
        // A null table keeps the current state; otherwise saved powers are applied at once.
        if (miniGameSaved != null) {
            _saved = miniGameSaved;
            GetSavedPos ();
        }
    }

    protected override void DoSaveToConfig (Hashtable miniGameSaved) {
        SetSavedPos ();
        miniGameSaved = _saved;
    }

    protected override bool DoCheckSolve () {
        // Starts true and is cleared by an empty result or by any jet whose total differs from 3.
        // The GetEnrg call also restyles the emitters.
        bool issolved = true;
        List<Enrg> listE = GetEnrg ();
        if (listE.Count () == 0) {
            issolved = false;
        }
        foreach (Enrg el in listE) {
            if (el.power != 3) {
                issolved = false;
                break;
            }
        }
        if (issolved) {
            if (Stat.isDebug && myDebug) Debug.Log ("Решено!");
        }
        else {
            if (Stat.isDebug && myDebug) Debug.Log ("НЕ Решено!");
        }
        return issolved;
    }

    /// <summary>
    /// Reads powers by index in _listMan order, as SetSavedPos writes them, and turns arrows at
    /// once without animation. The stored list must not be longer than _listMan. Returns false and
    /// changes nothing when the key is absent.
    /// </summary>
    private bool GetSavedPos () {
        bool getPos = false;
        if (_saved.Contains ("ManCurrPos")) {
            if (Stat.isDebug && myDebug) Debug.Log ("берем в GetSavedPos");
            getPos = true;
            ArrayList positions = _saved["ManCurrPos"] as ArrayList;
            for (int i = 0; i < positions.Count; i++) {
                _listMan[i].power = (int)positions[i];
                _listMan[i].SetArrowAngle ();
            }
        }
        return getPos;
    }

    /// <summary>
    /// Положение позиции в коллекцию
    /// </summary>
    private void SetSavedPos () {
        // Records one power per Man in _listMan order, which GetSavedPos relies on.
        ArrayList positions = new ArrayList ();
        _saved.AddEx ("ManCurrPos", positions);
        foreach (Man r in _listMan) {
            positions.Add (r.power);
        }
    }

    /// <summary>
    /// From the reset layout, the three swaps give Men 1 to 8 the powers -1, -1, 1, 1, 1, -1, 1, 1.
    /// Jet index 7 (base 4) gets -1 - 1 + 1 = -1, for a total of 3. Jet index 4 (base 1) gets 1 + 1
    /// + 1 - 1 = 2, also 3, and every other jet totals 3 as well. The 0.5 s wait matches PutArrow's
    /// turn time.
    /// </summary>
    public IEnumerator PutToSolve () {
        ChangeMan (_listMan[0], _listMan[2]);
        ChangeMan (_listMan[1], _listMan[6]);
        ChangeMan (_listMan[4], _listMan[5]);
        yield return new WaitForSeconds (0.5f);
        StartCoroutine ("OpenValve"); 
        yield return new WaitForSeconds (_tmWork); 
    }

    protected override void DoReset () {
        // Stopping every coroutine halts the wobbles and jet animations without their own cleanup.
        // The loop below and SetArrowAngle put flags, emitters and arrows back instead.
        base.StopAllCoroutines();
        SoundMgr.StopSound(this.gameObject);
        foreach (Man m in _listMan) {
            m.worked = false;
            m.canChange = true;
            m.StopFoam();
        }
        windowControl.CallAction("ActoinCloseValve");
        for (int i = 0; i < _listMan.Count (); i++) {
            // Indices 2, 4 and 6 start at -1 and all others at 1, the same layout DoAwake builds.
            if (i == 2 || i == 4 || i == 6) {
                _listMan[i].power = -1;
            }
            else {
                _listMan[i].power = 1;
            }
            _listMan[i].SetArrowAngle ();
        }
    }

    protected override void DoQuickSolve () {
        // Resetting first makes PutToSolve's swaps start from the layout its traced result depends
        // on.
        DoReset ();
        StartCoroutine ("PutToSolve");
        base.DoQuickSolve ();
    }

    protected override void DoFinalMove () {
    }

    class Foam
    {
        public List<GameObject> listClap = new List<GameObject> ();
        public GameObject foam;
        public bool worked;
        public int power = 1;

        /// <summary>
        /// Places the jet at the first clap's position and calls FadeShow with false on claps b to
        /// d.
        /// </summary>
        public Foam (GameObject newfoam, GameObject[] clapArr) {
            foam = newfoam;
            foam.transform.localPosition = clapArr[0].transform.localPosition;
            listClap.AddRange (clapArr);
            for (int i = 1; i < listClap.Count; i++) {
                Sprt.FadeShow (listClap[i], false, 1, 0, false, true);
            }
        }

        public ParticleEmitter GetEmitter () {
            return foam.GetComponentInChildren<ParticleEmitter> ();
        }

        /// <summary>
        /// Steps the claps forward from a to d at 0.15 s per step, 0.45 s for four claps. It then
        /// waits while worked stays true, and finally steps back from d to a with emission off.
        /// </summary>
        public IEnumerator StartFoamWork () {
            float tmMove = 0.15f;
            worked = true;
            foam.GetComponentInChildren<ParticleEmitter> ().emit = true;
            for (int i = 0; i < listClap.Count - 1; i++) {
                Sprt.FadeShow (listClap[i], false, 1, 0, false, true);
                Sprt.FadeShow (listClap[i + 1], true, 1, 0, false, true);
                yield return new WaitForSeconds (tmMove);
            }
            while (worked) {
                yield return new WaitForSeconds (tmMove);
            }
            //исчезновение пены
            foam.GetComponentInChildren<ParticleEmitter> ().emit = false;
            for (int i = listClap.Count - 1; i >= 1; i--) {
                Sprt.FadeShow (listClap[i], false, 1, 0, false, true);
                Sprt.FadeShow (listClap[i - 1], true, 1, 0, false, true);
                yield return new WaitForSeconds (tmMove);
            }
        }
    }

    class Man
    {
        public List<Foam> listFoam = new List<Foam> ();
        public int power = 1;
        public GameObject arrow, actColor;
        public GameObject collider;
        public GameObject znColor;
        public bool worked;
        public bool canChange = true;

        public Man (Foam[] foamArr, GameObject newCol, GameObject newArrow, GameObject aColor, GameObject polColor, int pwr = 1) {
            listFoam.AddRange (foamArr);
            collider = newCol;
            arrow = newArrow;
            actColor = aColor;
            actColor.renderer.enabled = false;
            power = pwr;
            znColor = polColor;
            SetArrowAngle ();
        }

        public Man () {
        }

        /// <summary>
        /// Sets the arrow at once: -225 degrees with the sign marker hidden for negative power, -45
        /// otherwise, so a power of 0 counts as positive.
        /// </summary>
        public void SetArrowAngle () {
            Vector3 from = new Vector3 (0, 0, -45);
            if (power < 0) {
                from = new Vector3 (0, 0, -225);
                znColor.renderer.enabled = false;
            }
            else {
                znColor.renderer.enabled = true;
            }
            arrow.transform.eulerAngles = from;
        }

        /// <summary>
        /// Animated form of SetArrowAngle over 0.5 s. canChange stays false for that time, so
        /// ChipMouseDown cannot swap this Man mid-turn.
        /// </summary>
        public IEnumerator PutArrow () {
            float tmMove = .5f;
            canChange = false;
            if (power < 0) {
                iTween.RotateTo (arrow, iTween.Hash (
                    "isLocal", true,
                    "z", -225,
                    "time", tmMove
                    ));
                znColor.renderer.enabled = false;
            }
            else {
                iTween.RotateTo (arrow, iTween.Hash (
                    "isLocal", true,
                    "z", -45,
                    "time", tmMove
                    ));
                znColor.renderer.enabled = true;
            }
            yield return new WaitForSeconds (tmMove);
            canChange = true;
        }

        /// <summary>
        /// Начало работы клапана
        /// </summary>
        public IEnumerator StartManWork () {
            // Wobbles the arrow around its starting angle at 600 degrees per second. It aims at
            // ±30 but reverses once past ±15, and keeps going until worked is cleared. It then
            // restores the angle and clears worked on this Man's jets.
            worked = true;
            bool up = true;
            Vector3 oldAngle = arrow.transform.eulerAngles;
            float angle = oldAngle.z;
            while (worked) {
                if (angle >= oldAngle.z + 15) {
                    up = false;
                }
                if (angle <= oldAngle.z - 15) {
                    up = true;
                }
                if (up) {
                    angle = Mathf.MoveTowardsAngle (angle, oldAngle.z + 30, Time.deltaTime * 600f);
                }
                else {
                    angle = Mathf.MoveTowardsAngle (angle, oldAngle.z - 30, Time.deltaTime * 600f);

                }
                arrow.transform.eulerAngles = new Vector3 (0, 0, angle);
                yield return null;
            }
            arrow.transform.eulerAngles = oldAngle;
            foreach (Foam f in listFoam) {
                f.worked = false;
            }
        }

        /// <summary>
        /// Used on reset: clears worked and turns emission off directly, because the coroutines
        /// that would do this have been stopped.
        /// </summary>
        public void StopFoam () {
            foreach (Foam f in listFoam) {
                f.worked = false;
                f.GetEmitter ().emit = false;
            }
        }
    }

    /// <summary>
    /// Pairs a jet with its summed total for one GetEnrg call.
    /// </summary>
    class Enrg
    {
        public Foam foam;
        public int power;
    }
}
