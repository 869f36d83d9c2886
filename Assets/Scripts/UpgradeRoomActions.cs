/*
 * Runs an upgrade shop with up to 14 items: each index i pairs a bought control "g{i}" with a
 * buyable control "g{i}_Enabled". A "Choose" message names an item. If the cached money covers the
 * price read from the text "g{i}_money", the money is deducted, the two controls swap, dependent
 * items unlock, the upgrade counter drives achievements and the player is saved. Otherwise a "not
 * enough money" hint is shown.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ObteRia;

public class UpgradeRoomActions:MonoBehaviour {

  /// <summary>
  /// Suffix that marks the buyable variant of an item control.
  /// </summary>
  const string _postfixOn="_Enabled";

  [SerializeField] private BaseWindowControl _wndCtrl;
  [SerializeField] private GameObject _wndGO;
  [SerializeField] private WindowMgr _windowMgr;
  [SerializeField] private GameObject _textMoney;
  /// <summary>
  /// Money cached by ShowMoney; Choose compares prices against this value, so it is reloaded after
  /// each purchase.
  /// </summary>
  [SerializeField] private float _playerMoney;
  [SerializeField] private int _current;
  [SerializeField] private float _currentCost;
  [SerializeField] private Dictionary<int,BaseMasterInterfaceControl> _buy;
  [SerializeField] private Dictionary<int,BaseMasterInterfaceControl> _forBuy;
//----

  void OnEnable() {
    Msg.AddListener(gameObject,"SetFromConfig",SetFromConfig);
    Msg.AddListener(gameObject,"Choose",Choose);
  }

  void OnDisable() {
    Msg.RemoveListener(gameObject,"SetFromConfig",SetFromConfig);
    Msg.RemoveListener(gameObject,"Choose",Choose);
  }

  void Awake() {
    _wndGO=BaseControl.GetWindowGO(gameObject);
    _wndCtrl=_wndGO!=null?_wndGO.GetControl<BaseWindowControl>():null;
    _windowMgr=WindowMgr.GetInstance();
    _textMoney=BaseControl.FindChildGO(gameObject,"money/textMoneyCount",true);
  // lists controls
    _buy=new Dictionary<int,BaseMasterInterfaceControl>();
    _forBuy=new Dictionary<int,BaseMasterInterfaceControl>();
    BaseMasterInterfaceControl tmpCtrl;
    // Names that are not found are skipped, so either dictionary can have gaps in its keys.
    for(int i=0;i<14;i++) {
      string idle="g"+i;
      tmpCtrl=(BaseMasterInterfaceControl)
        _wndCtrl.GetInterfaceControl(idle);
      if(tmpCtrl) {
        _buy.Add(i,tmpCtrl);
      }
      tmpCtrl=(BaseMasterInterfaceControl)
        _wndCtrl.GetInterfaceControl(idle+_postfixOn);
      if(tmpCtrl) {
        _forBuy.Add(i,tmpCtrl);
      }
    }
    WindowMgr.GetInstance().Prepare("Console",false);
  }

  private void SetFromConfig(object paramHash) {
    ShowMoney();
  }

  private void ShowMoney() {
    _playerMoney=Reg.Get<float>("PLAYER","Money");
    _textMoney.SpriteTextSet(_playerMoney.ToFloatString());
    _textMoney.SpriteTextRebuild();
    _textMoney.SpriteTextVertexAlpha(1f);
  }
  
  private float GetCostFromText(int num) {
    float res=0f;
    string str=Reg.GetText(_wndCtrl.iName,"g"+num+"_money");
    // Missing or unparsable text gives a cost of 0, since TryParse sets the out value to 0 on
    // failure.
    float.TryParse(str,out res);
    return res;
  }

  private void Choose(object paramHash) {
    Hashtable paramTable=paramHash as Hashtable;
    string str=paramTable["StringParameter1"] as string;
    if(string.IsNullOrEmpty(str)) {
      if(Stat.isDebug) {
        Debug.LogWarning("Choose string parameter is empty!");
      }
      return;
    }
    // A non-numeric string leaves _current at 0, so item 0 is processed.
    int.TryParse(str,out _current);
    // 100 is not an item: it fades out each bought control that is not enabled, reading keys 0 to
    // Count-1.
    if(_current==100) {
      for(int i=0;i<_buy.Count;i++) {
        if(!_buy[i].interfaceEnabled) {
          _buy[i].gameObject.FadeShow(false,1f,0.1f);
        }
      }
      return;
    }
    _currentCost=GetCostFromText(_current);
    // E.g. money 50 and cost 30 stores 20 in the registry, and ShowMoney reloads it.
    if(_playerMoney>=_currentCost) {
      Reg.Set<float>("PLAYER","Money",_playerMoney-_currentCost);
      _buy[_current].ChangeEnabled(true,true,false,false,true);
      _forBuy[_current].ChangeEnabled(false,false,false,false,true);
      _buy[_current].gameObject.FadeShow(true,1f,0f);
      _forBuy[_current].gameObject.FadeShow(false,1f,0f);
      ShowMoney();
      CheckDepend(_current);
      CheckAchievements();
      SoundMgr.PlaySound(null,_wndCtrl.iName+"/BuyUpgrade");
      Plr.SaveActive();
    } else {
      _buy[_current].gameObject.FadeShow(false,1f,0.1f);
      string txt=Reg.GetText("UpgradeRoom","notEnoughMoney");
      StartCoroutine("ShowMsgCor",txt);
    }
    // The window config is saved after both a purchase and a refusal.
    _wndCtrl.SaveConfig();
  }

  private void CheckDepend(int num) {
    // Buying item 0 unlocks items 6 to 11, buying 3 unlocks 4, and buying 4 unlocks 5, which makes
    // a chain.
    if(num==0) {
      for(int i=6;i<12;i++) {
        _forBuy[i].ChangeEnabled(true,true,false,false,true);
      }
    }
    if(num==3) {
      _forBuy[4].ChangeEnabled(true,true,false,false,true);
    }
    if(num==4) {
      _forBuy[5].ChangeEnabled(true,true,false,false,true);
    }
  }

  private IEnumerator ShowMsgCor(string str) {
    _windowMgr.ShowSimple("HintTable");
    BaseWindowControl hintWindow;
    // The HintTable window may exist only after some frames, so this checks each frame until its
    // control is found.
    do {
      yield return null;
      hintWindow=WindowMgr.GetWindowControl("HintTable");
    } while(!hintWindow);
    GameObject msg=hintWindow.transform.Find("Helpers/textMessage").gameObject;
    msg.SpriteTextSet(str);
    msg.SpriteTextRebuild();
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
    // The counter rises with each purchase; at 1, 10 and 14 it grants Upgrade1, Upgrade10 or
    // UpgradeAll, each only if not yet granted, so going from 9 to 10 grants Upgrade10.
    achTable["UpgradeCounter"]=(int)(achTable["UpgradeCounter"])+1;
    if(!(bool)achTable["Upgrade1"]) {
      if((int)achTable["UpgradeCounter"]==1) {
        strParam="Upgrade1";
      }
    }
    if(!(bool)achTable["Upgrade10"]) {
      if((int)achTable["UpgradeCounter"]==10) {
        strParam="Upgrade10";
      }
    }
    if(!(bool)achTable["UpgradeAll"]) {
      if((int)achTable["UpgradeCounter"]==14) {
        strParam="UpgradeAll";
      }
    }
    // A granted achievement is sent to PlayerRoom's shared messages and to the Console window.
    if(!string.IsNullOrEmpty(strParam)) {
      achTable[strParam]=true;
      Hashtable paramTable=new Hashtable();
      paramTable.Add("Message","ShowAchievements");
      paramTable.Add("Parameters",strParam);
      BaseControl.PutMsgToShared("PlayerRoom",paramTable);
      Hashtable consoleTable=new Hashtable();
      consoleTable.Add("StringParameter1",strParam);
      consoleTable.Add("OriginalMessageHash",paramTable);
      BaseWindowControl.CallToWindow("UpgradeRoom","Console",
        "ShowAchievements",consoleTable);
    }
    Plr.SaveActive();
  }

}
