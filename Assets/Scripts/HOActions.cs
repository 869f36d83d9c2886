/*
 * Runs a hidden-object scene. ChooseObjectSetOf picks an unsolved object set (or the saved one in
 * progress), enables that set and the current key object, and publishes the controls and remaining
 * count as "HOControlSet" and "HONeedCount" in the interwindow hash. FindHiddenObject forwards
 * each find to the Console window and then checks whether HONeedCount is zero; the first zero runs
 * "LocationSolved<n>" and the achievement count. ShowNextWindowComplete then files the set as
 * solved. Cheat mode swaps in a marker material that Update pulses. Progress lives in the config's
 * "Saved" hash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
//  Available Actions: 
//      No direct actions

public class HOActions : MonoBehaviour {

	private BaseWindowControl _windowControl;

    public float oneMarkTime = 0.4f;
    public float oneMarkScale = 1.03f;
    public Color intensiveColor = Color.red;
    public Color normalColor = new Color32(205, 0, 0, 255);
    /// <summary>
    /// Marker material applied to every hidden object of the current set while cheats are on.
    /// </summary>
    private Material _matHOMarked = (Material)Resources.Load("Materials/HOMarked");

    /// <summary>
    /// 1-based number of the chosen object set. A saved "CurrentHOSet" of 0 means no set is in
    /// progress yet.
    /// </summary>
    private int _hoSet;
    /// <summary>
    /// Count of still-unfound objects in the chosen set plus the current key object, published as
    /// "HONeedCount".
    /// </summary>
    private int _needCount;
    private ArrayList _solvedHOSet;
    /// <summary>
    /// Number of the key object in play: one more than the count of solved sets.
    /// </summary>
    private int _hoKeyObject;
    /// <summary>
    /// Controls of the current set and key object, keyed by control name. It is the same dictionary
    /// published as "HOControlSet".
    /// </summary>
    private Dictionary<string, HiddenObjectInterfaceControl> _controlSet;
    private bool hoComplete = false;
    /// <summary>
    /// Original shared materials keyed by control; it exists only while cheats are on, so
    /// CheatsDisable can put them back.
    /// </summary>
    private Hashtable _matsHONormal;
    /// <summary>
    /// Pulse phase: true means the next Update tick uses the enlarged intensive look.
    /// </summary>
    private bool _currMarker; 
    private bool _cheatsEnabled;
    /// <summary>
    /// Whether this scene was hinted. It is kept in Saved "Hinted", and a hinted solve resets the
    /// achievement streak.
    /// </summary>
    private bool _hinted;    
    private float _currMarkTime;

	#region Subscribes to Message events

	void OnEnable() {
        Msg.AddListener(gameObject, "FindHiddenObject", FindHiddenObject);
        Msg.AddListener(gameObject, "ChooseObjectSetOf", ChooseObjectSetOf);
        Msg.AddListener("HOClickPenalty", HOClickPenalty);
        Msg.AddListener("CheatsEnable", CheatsEnable);
        Msg.AddListener("QuickChargeEnable", CheatsEnable);
        Msg.AddListener("CheatsDisable", CheatsDisable);
        Msg.AddListener("QuickChargeDisable", CheatsDisable);
        Msg.AddListener(gameObject, "ShowWindowComplete", ShowWindowComplete);
        Msg.AddListener(gameObject, "ShowNextWindowComplete", ShowNextWindowComplete);
        // Relies on Awake having set _windowControl. It creates Saved if absent. Otherwise it
        // loads Hinted, or stores the current value (false unless set) when the key is missing.
        if (!_windowControl.iConfig.Contains("Saved")) {
            _windowControl.iConfig.Add("Saved", new Hashtable());
        } else {
            Hashtable savedHash = (Hashtable)_windowControl.iConfig["Saved"];
            if (savedHash.Contains("Hinted")) {
                _hinted = (bool) savedHash["Hinted"];
            } else {
                savedHash.Add("Hinted", _hinted);
            }
        }
	}
	void OnDisable() {
        Msg.RemoveListener(gameObject, "FindHiddenObject", FindHiddenObject);
        Msg.RemoveListener(gameObject, "ChooseObjectSetOf", ChooseObjectSetOf);
        Msg.RemoveListener("HOClickPenalty", HOClickPenalty);
        Msg.RemoveListener("CheatsEnable", CheatsEnable);
        Msg.RemoveListener("QuickChargeEnable", CheatsEnable);
        Msg.RemoveListener("CheatsDisable", CheatsDisable);
        Msg.RemoveListener("QuickChargeDisable", CheatsDisable);
        Msg.RemoveListener(gameObject, "ShowWindowComplete", ShowWindowComplete);
        Msg.RemoveListener(gameObject, "ShowNextWindowComplete", ShowNextWindowComplete);
	}
	
	#endregion Subscribes to Message events

	public void Awake() {
		_windowControl = gameObject.GetComponent<BaseWindowControl>(); 
	}

    private void CheatsEnable() {
        // Runs once per enable. With no control set yet, only the flag is set and no materials are
        // swapped.
        if (!_cheatsEnabled) {
            _cheatsEnabled = true;
            if (_controlSet != null) {
                Texture tmpTexture;
                foreach (HiddenObjectInterfaceControl c in _controlSet.Values) {
                    // сохраняем исходные материалы для hide-объектов
                    if (_matsHONormal == null ) {
                        _matsHONormal = new Hashtable();
                    }
                    // The shared material is recorded before replacement, and the old texture is
                    // copied onto the marker material so each object keeps its own picture.
                    _matsHONormal.AddEx(c, c.renderer.sharedMaterial);
                    tmpTexture = c.renderer.material.mainTexture;
                    c.renderer.material = _matHOMarked;
                    c.renderer.material.mainTexture = tmpTexture;
                    c.gameObject.SetColor(normalColor);
                }
            }
        }
    }

    private void CheatsDisable() {
        // Controls without a recorded material keep their current one. Every control still gets
        // white color and unit scale, then the table is dropped so the next enable records afresh.
        if (_cheatsEnabled) {
            _cheatsEnabled = false;
            if (_matsHONormal != null) {
                foreach (HiddenObjectInterfaceControl c in _controlSet.Values) {
                    // проставляем исходные материалы для hide-объектов
                    if (_matsHONormal.Contains(c)) {
                        Material tmpMatNormal = (Material)_matsHONormal[c];
                        if (tmpMatNormal != null) {
                            c.renderer.sharedMaterial = tmpMatNormal;
                        }
                    }
                    c.gameObject.SetColor(Color.white);
                    c.transform.localScale = Vector3.one;
                }
                _matsHONormal.Clear();
                _matsHONormal = null;
            }
        }
    }

    void Update() {
        if (_cheatsEnabled) {
            if (_controlSet != null) {
                // Every oneMarkTime seconds (0.4 by default) all targets switch together between
                // scale 1.03 with intensiveColor and scale 1 with normalColor.
                if (Time.time >= _currMarkTime) {
                    _currMarkTime = Time.time + oneMarkTime;
                    Vector3 pulseScale;
                    Color pulseColor;
                    if (_currMarker) {
                        pulseScale = Vector3.one * oneMarkScale;
                        pulseColor = intensiveColor;
                    } else {
                        pulseScale = Vector3.one;
                        pulseColor = normalColor;
                    }
                    _currMarker = !_currMarker;
                    foreach (HiddenObjectInterfaceControl c in _controlSet.Values) {
                        c.transform.localScale = pulseScale;
                        c.gameObject.SetColor(pulseColor);
                    }
                }
            }
        }
    }

    // штрафы и выключение кнопок
    private void HOClickPenalty() {
        // A wrong click plays the penalty sound and applies Cur.Penalty only outside cheat mode
        // and when the difficulty is not Easy.
        if (!Reg.GetCheatMode()) {
            // только для игрового режима при сложности выше "Новичка"
            if (Reg.Get<int>("PLAYER", "Difficulty") != (int) GameDifficulty.Easy) {
                SoundMgr.PlaySound(null, "HiddenObjectPenalty", false);
                Cur.Penalty();
            }
        }
    }

    #region HOParams in Saved config handling

    private void ShowWindowComplete() {
        Hashtable savedHash = (Hashtable)_windowControl.iConfig["Saved"];
        if (savedHash.Contains("HOSolvedStarted")) {
            bool hoSolvedStarted = (bool)savedHash["HOSolvedStarted"];
            // On reopening a scene saved mid-solve, the solve check runs again. It reads
            // HONeedCount from the interwindow hash, so that entry must already exist.
            if (hoSolvedStarted) {
                CheckSolve();
            }
        }
    }

    private void ShowNextWindowComplete() {
        Hashtable savedHash = (Hashtable)_windowControl.iConfig["Saved"];
        // Files the chosen set into the saved list, whose ArrayList is the Saved entry itself, so
        // Add updates it in place. It then resets CurrentHOSet to 0, so the next ChooseObjectSetOf
        // draws a new set, and clears HOSolvedStarted.
        if (savedHash != null && savedHash.Contains("HOSolvedStarted") && (bool)savedHash["HOSolvedStarted"] == true) {
            _solvedHOSet = (ArrayList)savedHash["SolvedHOSet"];
            _solvedHOSet.Add(_hoSet);
            savedHash["CurrentHOSet"] = 0;
            savedHash["HOSolvedStarted"] = false;
            _windowControl.SaveConfig();
            if (Stat.isDebug) {
                Debug.LogWarning("Set HOSolvedStarted to false (HO full completed)");
            }
        }
    }

    #endregion HOParams in Saved config handling

    private void CheckAchievements() {
        Hashtable achHash = Reg.Get<Hashtable>("PLAYER", "Achievements");
        if (achHash == null) {
            if (Stat.isDebug) {
                Debug.LogError("Achievements table not found in Reg PLAYER section", gameObject);
            }
            return;
        }
        string achArg = string.Empty;
        // An unhinted solve increments HOCounter. When it reaches 1, 10 or 15 and HO1, HO10 or
        // HO_All is not yet awarded, that flag is set and ShowAchievements goes to Console and
        // PlayerRoom. For example, a counter of 9 becomes 10 and awards HO10 if unset. A hinted
        // solve resets the counter to 0.
        if (!_hinted) {
            achHash["HOCounter"] = (int)achHash["HOCounter"] + 1;
            if (!(bool)achHash["HO1"]) { if ((int)achHash["HOCounter"] == 1) { achArg = "HO1";} }
            if (!(bool)achHash["HO10"]) { if ((int)achHash["HOCounter"] == 10) { achArg = "HO10"; } }
            if (!(bool)achHash["HO_All"]) { if ((int)achHash["HOCounter"] == 15) { achArg = "HO_All"; } }
            if (!string.IsNullOrEmpty(achArg)) {
                achHash[achArg] = true;
                // вывест сообщение о получении ачивмента
                Hashtable param = new Hashtable();
                param.Add("Message", "ShowAchievements");
                param.Add("Parameters", achArg);
                // подбираем обработчик сообщения
                BaseControl.PutMsgToShared("Console", param);
                BaseControl.PutMsgToShared("PlayerRoom", param);
            }
        } else {
            achHash["HOCounter"] = 0;
        }
        Plr.SaveActive();
    }

    /// <summary>
    /// Marks the scene as hinted and saves at once, so the flag survives a reload and
    /// CheckAchievements sees it.
    /// </summary>
    public void SetHinted() {
        Hashtable savedHash = (Hashtable)_windowControl.iConfig["Saved"];
        _hinted = true;
        savedHash.AddEx("Hinted", _hinted);
        _windowControl.SaveConfig();
    }

    #region Methods

    private void FindHiddenObject(object paramHash) {
        Hashtable hash = paramHash as Hashtable;
        if (hash == null) {
            return;
        }
        // The Console window must be registered in iWindowControls, or the lookup fails before
        // CheckSolve runs.
        _windowControl.CallMessage(BaseWindowControl.iWindowControls["Console"].gameObject, "UpdateHOConsole", hash, false, false);
        CheckSolve();
    }

    private void CheckSolve() {
        // проверить инвентарь hide-объектов на наличие ключевого объекта или последнего пустого квадратика, 
        if (!hoComplete && (int)_windowControl.iInterwindowHash["HONeedCount"] == 0) {
            hoComplete = true;
            // выставляем SolvedStarted для значения текущего набора
            Hashtable savedHash = (Hashtable)_windowControl.iConfig["Saved"];
            savedHash.AddEx("HOSolvedStarted", true);
            // если да - выключаем hide-object кнопки (могут влиять на настоящий курсор)
            Msg.Call("HOClickPlainDisable");
            // вызываем действие, сохраняем окно
            _windowControl.CallAction("LocationSolved" + _hoKeyObject);
            // проверяем ачивментсы 
            CheckAchievements(); 
        }
        _windowControl.SaveConfig();
    }

    #endregion Methods


    #region HOSets and KeyObjects

    private void ChooseObjectSetOf(object paramHash) {
        ChooseObjectSetOfCor(paramHash);
    }

    private void ChooseObjectSetOfCor(object paramHash) {
        // Step 1. Load config from saved window, load count of HO sets
        int setCount = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
        Hashtable savedHash = (Hashtable)_windowControl.iConfig["Saved"];
        if (!savedHash.Contains("SolvedHOSet")) {
            savedHash.Add("SolvedHOSet", new ArrayList());
        }
        _solvedHOSet = (ArrayList)savedHash["SolvedHOSet"];
        if (_solvedHOSet.Count >= setCount) {
            if (Stat.isDebug) {
                Debug.LogError("!!! Solved HO sets >= available sets in config-file");
            }
            return;
        }
        // With 2 sets already solved, key object 3 is the one in play.
        _hoKeyObject = _solvedHOSet.Count + 1;
        // Step 2. Choose set, choose key hide-object
        if (!savedHash.Contains("CurrentHOSet")) {
            savedHash.Add("CurrentHOSet", 0);
        }
        _hoSet = (int)savedHash["CurrentHOSet"];
        // Random.Range with int bounds excludes the maximum, so draws fall in 1..setCount. After
        // more than 100 draws that hit solved sets, the loop stops with the last draw.
        if (_hoSet == 0) {
            // выбор сета в зависимости от значения hoSets
            int safeCounter = 0;
            while (true) {
                _hoSet = UnityEngine.Random.Range(1, setCount + 1);
                // проверяем, чтобы номер сета не попал в solvedHOSet
                if (!_solvedHOSet.Contains(_hoSet)) {
                    break;
                }
                // предохранитель для бесконечного цикла
                safeCounter++;
                if (safeCounter > 100) {
                    safeCounter = 0;
                    if (Stat.isDebug) {
                        Debug.LogError("!!! Too many iterations for random select of sets for hidden object game");
                    }
                    break;
                }
            }
            // Stored so that reopening the scene reuses the same set instead of drawing again.
            savedHash["CurrentHOSet"] = _hoSet;
            if (Stat.isDebug) {
                Debug.Log("For hidden object scene [" + _windowControl.iName + "] choosed object set number [" + _hoSet + "]");
            }
        }
        // Step 3.
        if (_controlSet == null) {
            _controlSet = new Dictionary<string, HiddenObjectInterfaceControl>();
        } else {
            // очищаем список объектов для поиска
            CheatsDisable();
            _controlSet.Clear();
        }
        // включаем отображения hide-object идентификаторов, отключаем все сеты, кроме _hoSet
        _needCount = 0;
        HiddenObjectInterfaceControl hideObjCtrl;
        BaseInterfaceControl ctrlTmp;
        foreach (string s in _windowControl.iInterfaceControls.Keys) {
            ctrlTmp = _windowControl.iInterfaceControls[s];
            if (ctrlTmp.iInterfaceType != InterfaceType.HiddenObject) {
                continue;
            }
            hideObjCtrl = (HiddenObjectInterfaceControl)ctrlTmp;
            // keyObjectNum 0 marks an ordinary member of some set; any other value marks a key
            // object.
            if (hideObjCtrl.keyObjectNum == 0) {
                TuneHOControl(hideObjCtrl);
            } else {
                TuneHOKeyObject(hideObjCtrl);
            }
        }
        // записываем hoControl в iInterwindowHash окна
        if (_windowControl.iInterwindowHash.Contains("HOControlSet")) {
            _windowControl.iInterwindowHash["HOControlSet"] = _controlSet;
        } else {
            _windowControl.iInterwindowHash.Add("HOControlSet", _controlSet);
        }
        // записываем needCount в iInterwindowHash окна обработки
        if (_windowControl.iInterwindowHash.Contains("HONeedCount")) {
            _windowControl.iInterwindowHash["HONeedCount"] = _needCount;
        } else {
            _windowControl.iInterwindowHash.Add("HONeedCount", _needCount);
        }
        // сохраняем настройки
        _windowControl.SaveConfig();
        // включаем "пустые клики" на просмотр и поиск hide-object, хотя для этого есть действие Plain.HOSet
        Msg.Call("HOClickPlainEnable");
        // сброс `hoCompleted`
        hoComplete = false;
	    // включаем маркеры на объектах если чит уже активен
	    bool isCheat = Reg.GetCheatMode();
	    if (isCheat) {
		    CheatsEnable();
	    }
    }
    
    private void TuneHOControl(HiddenObjectInterfaceControl hoControl ) {
        hoControl.passive = false;
        // Objects of the chosen set join _controlSet. Found ones get ChangeEnabled(false, false,
        // ...), while unfound ones are enabled, counted, and added to the hint list when their
        // lossy square is positive. Objects of other sets are made passive but stay enabled.
        if ( hoControl.setNum == _hoSet ) {
            if ( hoControl.finded ) {
                hoControl.ChangeEnabled( false, false, true, true, true );
            } else {
                hoControl.ChangeEnabled( true, true, true, true, true );
                _needCount++;
                // создаем хинт для стрелок
                GameObject go = hoControl.gameObject;
                float dist = go.GetLossySquare();
                if (dist > 0f) {
                    // Hint priority is 800000 minus the truncated lossy square: a square of 2500.7
                    // gives 797500.
                    BaseControl.AddToHintList(go, 800000-(int)dist);
                }
            }
            _controlSet.Add(hoControl.iName, hoControl);
        } else {
            hoControl.passive = true;
            hoControl.ChangeEnabled( true, true, true, true, true );
        }
    } 
    
    private void TuneHOKeyObject(HiddenObjectInterfaceControl hoControl) {
        hoControl.passive = false;
        // Only the key object numbered _hoKeyObject is tuned and counted like a set member.
        // Lower-numbered key objects get ChangeEnabled(false, false, ...), and higher-numbered
        // ones are made passive.
        if ( hoControl.keyObjectNum == _hoKeyObject  ) {
            if ( hoControl.finded ) {
                hoControl.ChangeEnabled( false, false, true, true, true );
            } else {
                hoControl.ChangeEnabled( true, true, true, true, true );
                _needCount++;
                // создаем хинт для стрелок
                GameObject go = hoControl.gameObject;
                float dist = go.GetLossySquare();
                if (dist > 0f) {
                    BaseControl.AddToHintList(go, 800000-(int)dist);
                }
            }
            _controlSet.Add(hoControl.iName, hoControl);
        } else if ( hoControl.keyObjectNum < _hoKeyObject  ) {
            hoControl.ChangeEnabled( false, false, true, true, true );
        } else {
            hoControl.passive = true;
            hoControl.ChangeEnabled( true, true, true, true, true );
        }
    } 



    #endregion HOSets and KeyObjects
}
