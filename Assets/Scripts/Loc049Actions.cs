using System.Collections;
using System.Collections.Generic;
using ObteRia;
using System;
using UnityEngine;

public class Loc049Actions : MGActions {
    List<Point> _listPoint = new List<Point>();
    List<GameObject> _listFog = new List<GameObject>();
    List<GameObject> _openFog = new List<GameObject>();
    GameObject _curObj;
    Point _curPoint;

    GameObject _bluePoint;
    GameObject _outObj;
    GameObject _inObj;

    List<Vector3> _path = new List<Vector3>();
    float _size;

    bool _beginGame;
    bool _blueMoved;


    Hashtable _saved;

    #region Отладка
    private readonly bool myDebug = true;
    #endregion

    #region Инициализации
    protected override void DoOnEnable() {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }
    protected override void DoOnDisable() {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }
    protected override void DoAwake() {
        GameObject fogPref = windowControl.transform.FindChild("fogWar").gameObject;
        GameObject fon = windowControl.transform.FindChild("fon").gameObject;

        _inObj = windowControl.transform.FindChild("in").gameObject;
        _inObj.AddComponent("BoxCollider");
        _outObj = windowControl.transform.FindChild("out").gameObject;
        _outObj.AddComponent("BoxCollider");


        _bluePoint = windowControl.transform.FindChild("bluePoint").gameObject;
        float dist = _bluePoint.transform.renderer.bounds.size.x / 2;
        GameObject roll1 = windowControl.transform.FindChild("blueRoll1").gameObject;
        roll1.transform.parent = _bluePoint.transform;
        roll1.transform.localPosition = new Vector3(dist - 10, 0, -2);
        GameObject roll2 = windowControl.transform.FindChild("blueRoll2").gameObject;
        roll2.transform.parent = _bluePoint.transform;
        roll2.transform.localPosition = new Vector3(-dist + 15, 0, -2);

        Vector3 initPos = fon.transform.localPosition;
        _size = (fon.gameObject.renderer.bounds.size.x - 10) / 9;
        float fogStX = initPos.x - (fon.gameObject.renderer.bounds.size.x - 10) / 2 + _size / 2;
        float fogStY = initPos.y - 15 - fon.gameObject.renderer.bounds.size.y / 2 + _size;
		
		float fogNum = 0;
        if (fogPref) {
            for (int y = 0; y < 9; y++) {
                for (int x = 0; x < 6; x++) {
                    Vector3 newPos = new Vector3(fogStX + _size * y, fogStY + _size * x, 720 + fogNum);
                    GameObject newFog = Sprt.SafeCopy(fogPref, true);
                    newFog.transform.name = "fog" + fogNum;
                    newFog.transform.localPosition = newPos;
                    _listFog.Add(newFog);
                    fogNum++;
                }
            }

            fogPref.active = false;
        }        
        

        for (int numPoint = 1; numPoint <= 76; numPoint++) {
            GameObject point = windowControl.transform.FindChild("p" + numPoint).gameObject;
            if (point) {
                point.AddComponent("BoxCollider");
                Vector3 oldPos = point.transform.localPosition;
                point.transform.localPosition = new Vector3(oldPos.x, oldPos.y, 800);
                _listPoint.Add(new Point(point));
            }
        }
        _listPoint.Add(new Point(_inObj, new GameObject[1]{GameObject.Find("p66") }));
        _curPoint = _listPoint[_listPoint.Count - 1];
        _listPoint.Add(new Point(_outObj, new GameObject[1]{GameObject.Find("p10")}));

        #region Назначение соседних вершин
        _listPoint[0].AddNeigh(new GameObject[1]{GameObject.Find("p11")});
        _listPoint[1].AddNeigh(new GameObject[2]{GameObject.Find("p3"), GameObject.Find("p12")});
        _listPoint[2].AddNeigh(new GameObject[2]{GameObject.Find("p2"), GameObject.Find("p13")});
        _listPoint[3].AddNeigh(new GameObject[4]{GameObject.Find("p14"), GameObject.Find("p15"), GameObject.Find("p16"), GameObject.Find("p5")});
        _listPoint[4].AddNeigh(new GameObject[2]{GameObject.Find("p4"), GameObject.Find("p6")});
        _listPoint[5].AddNeigh(new GameObject[2]{GameObject.Find("p5"), GameObject.Find("p17") });
        _listPoint[6].AddNeigh(new GameObject[2]{GameObject.Find("p18"), GameObject.Find("p19") });
        _listPoint[7].AddNeigh(new GameObject[2]{GameObject.Find("p19"), GameObject.Find("p10") });
        _listPoint[8].AddNeigh(new GameObject[1]{GameObject.Find("p19")});
        _listPoint[9].AddNeigh(new GameObject[2]{GameObject.Find("p8"), GameObject.Find("out")});
        _listPoint[10].AddNeigh(new GameObject[2]{GameObject.Find("p1"), GameObject.Find("p24")});
        _listPoint[11].AddNeigh(new GameObject[3]{GameObject.Find("p2"), GameObject.Find("p38"), GameObject.Find("p25")});
        _listPoint[12].AddNeigh(new GameObject[2]{GameObject.Find("p3"), GameObject.Find("p14")});
        _listPoint[13].AddNeigh(new GameObject[2]{GameObject.Find("p13"), GameObject.Find("p4")});
        _listPoint[14].AddNeigh(new GameObject[2]{GameObject.Find("p4"), GameObject.Find("p29")});
        _listPoint[15].AddNeigh(new GameObject[3]{GameObject.Find("p4"), GameObject.Find("p30"), GameObject.Find("p17")});
        _listPoint[16].AddNeigh(new GameObject[2]{GameObject.Find("p16"), GameObject.Find("p6")});
        _listPoint[17].AddNeigh(new GameObject[2]{GameObject.Find("p32"), GameObject.Find("p7")});
        _listPoint[18].AddNeigh(new GameObject[4]{GameObject.Find("p7"), GameObject.Find("p8"), GameObject.Find("p9"), GameObject.Find("p20")});
        _listPoint[19].AddNeigh(new GameObject[1]{GameObject.Find("p19")});
        _listPoint[20].AddNeigh(new GameObject[2]{GameObject.Find("p32"), GameObject.Find("p34")});
        _listPoint[21].AddNeigh(new GameObject[1]{GameObject.Find("p35")});
        _listPoint[22].AddNeigh(new GameObject[1]{GameObject.Find("p36")});
        _listPoint[23].AddNeigh(new GameObject[3]{GameObject.Find("p11"), GameObject.Find("p37"), GameObject.Find("p38")});
        _listPoint[24].AddNeigh(new GameObject[3]{GameObject.Find("p12"), GameObject.Find("p40"), GameObject.Find("p26")});
        _listPoint[25].AddNeigh(new GameObject[2]{GameObject.Find("p25"), GameObject.Find("p28")});
        _listPoint[26].AddNeigh(new GameObject[2]{GameObject.Find("p41"), GameObject.Find("p45")});
        _listPoint[27].AddNeigh(new GameObject[2]{GameObject.Find("p26"), GameObject.Find("p45") });
        _listPoint[28].AddNeigh(new GameObject[2]{GameObject.Find("p15"), GameObject.Find("p31")});
        _listPoint[29].AddNeigh(new GameObject[2]{GameObject.Find("p16"), GameObject.Find("p33")});
        _listPoint[30].AddNeigh(new GameObject[2]{GameObject.Find("p29"), GameObject.Find("p47") });
        _listPoint[31].AddNeigh(new GameObject[2]{GameObject.Find("p18"), GameObject.Find("p21")});
        _listPoint[32].AddNeigh(new GameObject[2]{GameObject.Find("p30"), GameObject.Find("p49") });
        _listPoint[33].AddNeigh(new GameObject[2]{GameObject.Find("p21"), GameObject.Find("p50")});
        _listPoint[34].AddNeigh(new GameObject[2]{GameObject.Find("p22"), GameObject.Find("p36")});
        _listPoint[35].AddNeigh(new GameObject[3]{GameObject.Find("p35"), GameObject.Find("p23"), GameObject.Find("p52")});
        _listPoint[36].AddNeigh(new GameObject[2]{GameObject.Find("p24"), GameObject.Find("p53")});
        _listPoint[37].AddNeigh(new GameObject[3]{GameObject.Find("p24"), GameObject.Find("p12"), GameObject.Find("p39")});
        _listPoint[38].AddNeigh(new GameObject[2]{GameObject.Find("p38"), GameObject.Find("p54")});
        _listPoint[39].AddNeigh(new GameObject[2]{GameObject.Find("p25"), GameObject.Find("p41")});
        _listPoint[40].AddNeigh(new GameObject[3]{GameObject.Find("p40"), GameObject.Find("p27"), GameObject.Find("p55") });
        _listPoint[41].AddNeigh(new GameObject[2]{GameObject.Find("p56"), GameObject.Find("p44") });
        _listPoint[42].AddNeigh(new GameObject[1]{GameObject.Find("p57")});
        _listPoint[43].AddNeigh(new GameObject[2]{GameObject.Find("p42"), GameObject.Find("p59")});
        _listPoint[44].AddNeigh(new GameObject[3]{GameObject.Find("p27"), GameObject.Find("p28"), GameObject.Find("p46")});
        _listPoint[45].AddNeigh(new GameObject[2]{GameObject.Find("p45"), GameObject.Find("p47")});
        _listPoint[46].AddNeigh(new GameObject[3]{GameObject.Find("p46"), GameObject.Find("p31"), GameObject.Find("p48")});
        _listPoint[47].AddNeigh(new GameObject[1]{GameObject.Find("p47")});
        _listPoint[48].AddNeigh(new GameObject[2]{GameObject.Find("p33"), GameObject.Find("p63")});
        _listPoint[49].AddNeigh(new GameObject[2]{GameObject.Find("p63"), GameObject.Find("p34")});
        _listPoint[50].AddNeigh(new GameObject[2]{GameObject.Find("p64"), GameObject.Find("p65")});
        _listPoint[51].AddNeigh(new GameObject[2]{GameObject.Find("p65"), GameObject.Find("p36")});
        _listPoint[52].AddNeigh(new GameObject[2]{GameObject.Find("p37"), GameObject.Find("p66")});
        _listPoint[53].AddNeigh(new GameObject[2]{GameObject.Find("p39"), GameObject.Find("p55")});
        _listPoint[54].AddNeigh(new GameObject[3]{GameObject.Find("p54"), GameObject.Find("p67"), GameObject.Find("p41")});
        _listPoint[55].AddNeigh(new GameObject[2]{GameObject.Find("p67"), GameObject.Find("p42")});
        _listPoint[56].AddNeigh(new GameObject[2]{GameObject.Find("p43"), GameObject.Find("p58")});
        _listPoint[57].AddNeigh(new GameObject[3]{GameObject.Find("p57"), GameObject.Find("p69"), GameObject.Find("p70")});
        _listPoint[58].AddNeigh(new GameObject[2]{GameObject.Find("p71"), GameObject.Find("p44")});
        _listPoint[59].AddNeigh(new GameObject[2]{GameObject.Find("p72"), GameObject.Find("p61")});
        _listPoint[60].AddNeigh(new GameObject[2]{GameObject.Find("p60"), GameObject.Find("p74")});
        _listPoint[61].AddNeigh(new GameObject[2]{GameObject.Find("p74"), GameObject.Find("p75")});
        _listPoint[62].AddNeigh(new GameObject[2]{GameObject.Find("p49"), GameObject.Find("p50")});
        _listPoint[63].AddNeigh(new GameObject[1]{GameObject.Find("p51")});
        _listPoint[64].AddNeigh(new GameObject[3]{GameObject.Find("p51"), GameObject.Find("p52"), GameObject.Find("p76")});
        _listPoint[65].AddNeigh(new GameObject[3]{GameObject.Find("in"), GameObject.Find("p53"), GameObject.Find("p68")});
        _listPoint[66].AddNeigh(new GameObject[2]{GameObject.Find("p55"), GameObject.Find("p56") });
        _listPoint[67].AddNeigh(new GameObject[3]{GameObject.Find("p66"), GameObject.Find("p70"), GameObject.Find("p69")});
        _listPoint[68].AddNeigh(new GameObject[2]{GameObject.Find("p68"), GameObject.Find("p58")});
        _listPoint[69].AddNeigh(new GameObject[3]{GameObject.Find("p68"), GameObject.Find("p58"), GameObject.Find("p71")});
        _listPoint[70].AddNeigh(new GameObject[4]{GameObject.Find("p70"), GameObject.Find("p59"), GameObject.Find("p72"), GameObject.Find("p73")});
        _listPoint[71].AddNeigh(new GameObject[3]{GameObject.Find("p71"), GameObject.Find("p60"), GameObject.Find("p74")});
        _listPoint[72].AddNeigh(new GameObject[1]{GameObject.Find("p71")});
        _listPoint[73].AddNeigh(new GameObject[3]{GameObject.Find("p72"), GameObject.Find("p61"), GameObject.Find("p62")});
        _listPoint[74].AddNeigh(new GameObject[2]{GameObject.Find("p62"), GameObject.Find("p76")});
        _listPoint[75].AddNeigh(new GameObject[2]{GameObject.Find("p75"), GameObject.Find("p65")});
        #endregion

        Vector3 pos = _bluePoint.transform.localPosition;
        _bluePoint.transform.localPosition = new Vector3(pos.x, pos.y, 800);
    }
    #endregion

    #region Вспомогательные методы  
    void GetOpenFog() {
        foreach (GameObject fog in _listFog) {
            float distance = Vector2.Distance(new Vector2(_inObj.transform.localPosition.x, _inObj.transform.localPosition.y), new Vector2(fog.transform.localPosition.x, fog.transform.localPosition.y));
            if (distance < _size * 1.2f) {
                _openFog.Add(fog);
            }
        }
        foreach (GameObject fog in _listFog) {
            float distance = Vector2.Distance(new Vector2(_outObj.transform.localPosition.x, _outObj.transform.localPosition.y), new Vector2(fog.transform.localPosition.x, fog.transform.localPosition.y));
            if (distance < _size * 1.2f) {
                _openFog.Add(fog);
            }
        }
    }
    void OpenFog(GameObject point) {        
        foreach (GameObject fog in _listFog) {
            float distance = Vector2.Distance(new Vector2(point.transform.localPosition.x, point.transform.localPosition.y), new Vector2(fog.transform.localPosition.x, fog.transform.localPosition.y));
                if (distance < _size * 1.2f) {
                    Sprt.FadeShow(fog, false, 0.4f, 0.3f, false, true);
                } else if (!_openFog.Contains(fog)) {
                    Sprt.FadeShow(fog, true, 1f, 0.3f, false, true);
                }
        }        
    }
    void ChipMouseDown(object paramHash) {
        Hashtable chip = paramHash as Hashtable;
        if(chip == null) {
            return;
        }
        if(!_beginGame) {
            StartCoroutine("RallBlue");
        }
        _beginGame = true;

        OpenFog(_outObj);
        OpenFog(_inObj);
        OpenFog(_bluePoint);
        Vector3 pos = _bluePoint.transform.localPosition;
        GameObject allPoints = windowControl.transform.FindChild("points").gameObject;
        _bluePoint.transform.localPosition = new Vector3(pos.x, pos.y, allPoints.transform.localPosition.z - 1);

        _inObj.transform.localPosition = new Vector3(_inObj.transform.localPosition.x, _inObj.transform.localPosition.y, 700);
        _outObj.transform.localPosition = new Vector3(_outObj.transform.localPosition.x, _outObj.transform.localPosition.y, 700);
    }  
    Point GetPoint(GameObject obj) {
        return _listPoint.Find((Point el) => { return el.obj == obj; });
    }
    public bool CheckPoint(GameObject obj) {
        bool result =  _curPoint.listNeigh.Contains(obj);
        return result;
    }
    public GameObject GetPointObj(Vector3 pos, bool press = false) {
        GameObject result = null;
        Ray r = Scr.cam.ScreenPointToRay(pos);
        RaycastHit[] hits = Physics.RaycastAll(r);
        List<RaycastHit> listHits = new List<RaycastHit>(hits.Length);
        listHits.AddRange(hits);
        if (listHits.Count > 0) {
            GameObject obj = null;
            foreach (RaycastHit hit in listHits) {
                obj = hit.transform.gameObject;
                if (_listPoint.Exists((Point el) => { return el.obj == obj; })) {
                    result = obj;
                    break;
                }
            }
        }
        return result;
    }
    IEnumerator RallBlue() {
        Transform roll1 = _bluePoint.transform.GetChild(0);
        Transform roll2 = _bluePoint.transform.GetChild(1);
        while (true) {
            Vector3 pos = _bluePoint.transform.localPosition;
            roll1.RotateAround(pos, -Vector3.forward, 360 * Time.deltaTime);
            roll2.RotateAround(pos, Vector3.forward, 360 * Time.deltaTime);
            yield return null;
        }
    }
    IEnumerator StartBlue(GameObject point) {
        float tmMove = 1.0f;
        _blueMoved = true;
        Vector3 toPos = point.transform.localPosition;
        toPos = new Vector3(toPos.x, toPos.y, _bluePoint.transform.localPosition.z);
        iTween.MoveTo(_bluePoint, iTween.Hash(
                                    "isLocal", true,
                                    "position", toPos,
                                    "easetype", iTween.EaseType.linear,
                                    "time", tmMove
                                                ));
        OpenFog(point);
        if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/MovePoint")) {
            SoundMgr.PlaySound(null, windowControl.iName + "/MovePoint", false, false, 999, false);
        }
        yield return new WaitForSeconds(tmMove + 0.01f);
        _curPoint = GetPoint(point);
        if (!_path.Contains(point.transform.localPosition)) {
            _path.Add(point.transform.localPosition);
        }
        _blueMoved = false;
        _curObj = null;
        SaveToConfig();
        CheckSolve();
    }
    #endregion

    public void Update() {
        if (windowControl.iState == WindowState.Show && !solved) {
            Vector3 pos = Cur.worldPos;
            pos = gameObject.transform.InverseTransformPoint(pos);
            if (_beginGame) {
                if (pos.y > 190) {//Верхняя граница 
                    GameObject obj = GetPointObj(Input.mousePosition);                    
                    if (obj != null && obj != _curObj) {
                        if (CheckPoint(obj)) { 
                            Cur.Set(Cur.Types.Hand);
                        }
                    } else if (obj == null) {
                        Cur.Set(Cur.Types.Default);
                    }
                    _curObj = obj;
                } else {
                    _curObj = null;
                }

                if (Input.GetMouseButtonDown(0) && !_blueMoved) {
                    GameObject obj = GetPointObj(Input.mousePosition);
                    if (obj != null) {
                        if (CheckPoint(obj)) {
                            StartCoroutine("StartBlue", obj);
                        }                        
                    } 
                }               
            }
        } else {
            if (windowControl.iState != WindowState.StartShowing) {
                StopCoroutine("RallBlue");
                _beginGame = false;
            }
        }          
    }

    #region Переопределенные методы
    protected override void DoSetFromConfig(Hashtable miniGameSaved) {
        if (miniGameSaved != null) {
            _saved = miniGameSaved;
            GetSavedPos();
        }        
    }

    protected override void DoSaveToConfig(Hashtable miniGameSaved) {
        SetSavedPos();    
        miniGameSaved = _saved;       
    }

    protected override bool DoCheckSolve() {
        bool result = _curPoint.obj == _outObj;

        if (result) {
            #if UNITY_EDITOR || UNITY_WEBPLAYER
            if (Stat.isDebug && myDebug) {UnityEngine.Debug.Log("Решено!");}
            #endif
        } else {
            #if UNITY_EDITOR || UNITY_WEBPLAYER
            if (Stat.isDebug && myDebug) {UnityEngine.Debug.Log("НЕ Решено!");}
            #endif
        }
         return result;
    }
    #endregion

    #region Настройки состояния
    bool GetSavedPos() {
        bool result = false;
        if(_saved.Contains("CurPos")) {
            result = true;
            Vector3 startV = BaseActionsParser.ParseVector3((string)_saved["CurPos"]);
            Point el = _listPoint.Find((Point ell) => {
                return ell.obj.transform.localPosition.x == startV.x && ell.obj.transform.localPosition.y == startV.y; 
            });
            if (el != null) {
                _bluePoint.transform.localPosition = startV;
                _curPoint = el;
                OpenFog(el.obj);  
            }
        }
        return result;
    }

    void SetSavedPos() {
        Vector3 curPos = _curPoint.obj.transform.localPosition;
        if (!_saved.Contains("CurPos")) {
            _saved.Add("CurPos", string.Empty);
        }
        string value = curPos.x.ToFloatString() + "," + curPos.y.ToFloatString() + "," + curPos.z.ToFloatString();
        _saved.AddEx("CurPos", value);
    }
    #endregion

    /// <summary>
    /// Сброс игры 
    /// </summary>
    protected override void DoReset() {
        StopAllCoroutines();
        iTween.Stop(_bluePoint);
        foreach (GameObject fog in _listFog) {
            Sprt.FadeShow(fog, true, 1f, 0.3f, false, true);
        }
        Vector3 initPos = _inObj.transform.localPosition;
        initPos.z = windowControl.transform.FindChild("points").localPosition.z - 1;
        _bluePoint.transform.localPosition = initPos;
        _curPoint = _listPoint.Find((Point ell) => { return ell.obj == _inObj; });
        OpenFog(_inObj);
        StartCoroutine("RallBlue");
        _blueMoved = false;
        _curObj = null;
    }

    protected override void DoFinalMove() {
        
    }

    #region Вершины
    class Point{
        public GameObject obj;
        public List<GameObject> listNeigh = new List<GameObject>();
        public List<GameObject> listFog = new List<GameObject>();

        public Point(GameObject newObj) {
            obj = newObj;
        }

        public Point(GameObject newObj, GameObject[] objArr) {
            obj = newObj;
            listNeigh.AddRange(objArr);
        }

        public void AddNeigh(GameObject[] objArr) {
            listNeigh.AddRange(objArr);
        }
    }
    #endregion
}
