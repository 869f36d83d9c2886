/*
 * Runs a trophy room that pages through 15 herb pictures named "herb1" to "herb15". _order holds
 * the 1-based numbers of found herbs, and _activeNum holds the 0-based index on display; both are
 * saved in the window config under "Saved". A found herb shows its original material, name and
 * description, while an unfound one shows a gray material and blank texts. "HerbMessage" adds a
 * herb and jumps to it, the Diary messages page with wrap-around, and each page display checks the
 * all-found achievement.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ObteRia;

public class TrophyRoomActions:MonoBehaviour {

  private BaseWindowControl _windowControl;
  [SerializeField] private ArrayList _order;
  /// <summary>
  /// Index into _pict, 0-based; the matching herb number is _activeNum+1.
  /// </summary>
  [SerializeField] private int _activeNum;
  private Material _matGray;
  private Material _matOrig;

  private GameObject _textFounded;
  private GameObject _textName;
  private GameObject _textDescription;
  private GameObject[] _pict=new GameObject[15];
  /// <summary>
  /// Herb number from a HerbMessage that came before _order existed; SetFromConfig applies it and
  /// resets it to 0.
  /// </summary>
  private int _numFromMessage;

//----

  void OnEnable() {
    Msg.AddListener(gameObject,"SetFromConfig",SetFromConfig);
    Msg.AddListener(gameObject,"DiaryLeft",DiaryLeft);
    Msg.AddListener(gameObject,"DiaryRight",DiaryRight);
    Msg.AddListener(gameObject,"HidePage",HidePage);
    Msg.AddListener(gameObject,"HerbMessage",HerbMessage);
  }

  void OnDisable() {
    Msg.RemoveListener(gameObject,"SetFromConfig",SetFromConfig);
    Msg.RemoveListener(gameObject,"DiaryLeft",DiaryLeft);
    Msg.RemoveListener(gameObject,"DiaryRight",DiaryRight);
    Msg.RemoveListener(gameObject,"HidePage",HidePage);
    Msg.RemoveListener(gameObject,"HerbMessage",HerbMessage);
  }

  void Awake() {
    _windowControl=gameObject.GetComponent<BaseWindowControl>();
    for(int i=0;i<_pict.Length;i++) {
      string fullName="herb"+(i+1);
      _pict[i]=BaseControl.FindChildGO(gameObject,fullName,true);
      // Every picture starts hidden; ShowPage fades in only the active one.
      _pict[i].FadeShow(false,1f,0f);
    }
    _matOrig=_pict[0].renderer.sharedMaterial;
    Texture orgTexture=_matOrig.mainTexture;
    // The gray material takes over the texture of the first picture's material.
    _matGray=Resources.Load("Materials/HerbGray") as Material;
    if(_matGray!=null) {
      _matGray.mainTexture=orgTexture;
    }
    _textFounded=BaseControl.FindChildGO(gameObject,"Helpers/textFounded",true);
    _textName=BaseControl.FindChildGO(gameObject,"Helpers/textRealName",true);
    _textDescription=BaseControl.FindChildGO(gameObject,"Helpers/textRealDescription",true);
  }

//----

  private void SetFromConfig(object paramHash) {
    if(_order==null) {
      _order=new ArrayList();
    }
    if(_windowControl.iConfig.Contains("Saved")) {
      Hashtable konfig=(Hashtable)_windowControl.iConfig["Saved"];
      if(konfig.Contains("Order")) {
        _order=konfig["Order"] as ArrayList;
      }
      if(konfig.Contains("Active")) {
        _activeNum=(int)konfig["Active"];
      }
    // From Message
      if(_numFromMessage!=0) {
        if(_order.Contains(_numFromMessage)) {
          if(Stat.isDebug) {
            Debug.LogWarning("TrophyRoom already contains page: "+
              _numFromMessage);
          }
        } else {
          _order.Add(_numFromMessage);
        }
        _activeNum=_numFromMessage-1;
        _numFromMessage=0;
        SaveToConfig();
      }
    }
    // Started by name so that HidePage and later calls can stop it with StopCoroutine(string).
    StopCoroutine("ShowPage");
    StartCoroutine("ShowPage");
  }

  private IEnumerator ShowPage() {
    string txt=Reg.GetText("TrophyRoom","Founded")+" "+
      _order.Count+"/"+_pict.Length;
    _textFounded.SpriteTextSet(txt);
    CheckAchievements();
    float tm;
    // The found check uses herb numbers, so index 4 looks up herb 5 and texts "Name5" and "Desc5".
    if(_order.Contains(_activeNum+1)) {
      _pict[_activeNum].renderer.sharedMaterial=_matOrig;
    //info
      txt=Reg.GetText("TrophyRoom","Name"+(_activeNum+1));
      _textName.SpriteTextSet(txt);
      _textName.SpriteTextRebuildSize();
      txt=Reg.GetText("TrophyRoom","Desc"+(_activeNum+1));
      _textDescription.SpriteTextSet(txt);
      _textDescription.SpriteTextRebuildSize();
      tm=0.2f;
    } else {
      _pict[_activeNum].renderer.material=_matGray;
    //info
      _textName.SpriteTextSet(string.Empty);
      _textDescription.SpriteTextSet(string.Empty);
      tm=0.7f;
    }
    // After a short delay, a found herb fades in over 0.2 s and an unfound one over 0.7 s.
    yield return new WaitForSeconds(0.1f);
    _pict[_activeNum].FadeShow(true,1f,tm);
  }

  /// <summary>
  /// Stops any ShowPage still waiting and fades out the current picture before callers change
  /// _activeNum.
  /// </summary>
  private void HidePage(object paramHash) {
    StopCoroutine("ShowPage");
    _pict[_activeNum].FadeShow(false,1f,0.05f);
  }

  private void SaveToConfig() {
    Hashtable konfig;
    // Creates the "Saved" table on the first save; Order and Active are then written into it.
    if(_windowControl.iConfig.Contains("Saved")) {
      konfig=(_windowControl.iConfig["Saved"] as Hashtable);
    } else {
      konfig=new Hashtable();
      _windowControl.iConfig.Add("Saved",konfig);
    }
    konfig.AddEx<ArrayList>("Order",_order);
    konfig.AddEx<int>("Active",_activeNum);
    _windowControl.SaveConfig();
  }

  private void DiaryLeft(object paramHash) {
    // Reacts only when this room is the current window; index 0 wraps to the last index, 14.
    if(this.gameObject==WindowMgr.GetCurrentWindowControl().gameObject) {
      int tmpNum=_activeNum-1;
      if(tmpNum<0) {
        tmpNum=_pict.Length-1;
      }
      HidePage(null);
      _activeNum=tmpNum;
      StartCoroutine("ShowPage");
      SaveToConfig();
    }
  }

  private void DiaryRight(object paramHash) {
    if(this.gameObject==WindowMgr.GetCurrentWindowControl().gameObject) {
      int tmpNum=_activeNum+1;
      // The last index, 14, wraps to 0.
      if(tmpNum>_pict.Length-1) {
        tmpNum=0;
      }
      HidePage(null);
      _activeNum=tmpNum;
      StartCoroutine("ShowPage");
      SaveToConfig();
    }
  }

  private void HerbMessage(object paramHash) {
    Hashtable paramTable=paramHash as Hashtable;
    _numFromMessage=BaseActionsParser.ParseIntFromHash(paramTable);
    // A null _order means SetFromConfig has not run yet; the number then stays in _numFromMessage
    // for it.
    if(_order!=null) {
      if(_order.Contains(_numFromMessage)) {
        if(Stat.isDebug) {
          Debug.LogWarning("TrophyRoom already contains page: "+
            _numFromMessage);
        }
      } else {
        _order.Add(_numFromMessage);
      }
      HidePage(null);
      _activeNum=_numFromMessage-1;
      StartCoroutine("ShowPage");
      SaveToConfig();
      _numFromMessage=0;
    }
  }

//--- achievements

  private void CheckAchievements() {
    Hashtable achTable=Reg.Get<Hashtable>("PLAYER","Achievements");
    if(achTable==null) {
      if(Stat.isDebug) {
        Debug.LogError("Achievements table not found in Reg PLAYER section",
          gameObject);
      }
      return;
    }
    string strParam=string.Empty;
    // TrophyAll is granted once, when _order holds as many entries as there are pictures.
    if(!(bool)achTable["TrophyAll"]) {
      if(_order.Count==_pict.Length) {
        strParam="TrophyAll";
      }
    }
    if(!string.IsNullOrEmpty(strParam)) {
      // Sets the flag, then sends the notice to PlayerRoom's shared messages and to the Console
      // window; the player is saved on every call.
      achTable[strParam]=true;
      Hashtable paramTable=new Hashtable();
      paramTable.Add("Message","ShowAchievements");
      paramTable.Add("Parameters",strParam);
      BaseControl.PutMsgToShared("PlayerRoom",paramTable);
      Hashtable consoleTable=new Hashtable();
      consoleTable.Add("StringParameter1",strParam);
      consoleTable.Add("OriginalMessageHash",paramTable);
      BaseWindowControl.CallToWindow("TrophyRoom","Console",
        "ShowAchievements",consoleTable);
    }
    Plr.SaveActive();
  }

}
