/*
 * Shows a tutorial tip: on "SetTips" it reads the current window's TipsParams, fills the tip text,
 * positions the border and up to two arrows, and keeps input open only for a list of named
 * controls. Input is stopped at once, and the list of allowed controls is sent only after this
 * window reaches the Show state. A press on a listed control (TipsHandler) or a far click
 * (FarClick) hides the tip. "UnsetTips", which OnDisable also runs, unhooks those handlers,
 * removes the arrow motion and the second arrow, and restores input.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using ObteRia;

public class TipsActions:MonoBehaviour {
  public string tipsNumber;
  public string tipsName;
  /// <summary>
  /// When true, SetTips adds "FarClick" to the allowed targets, so a click away from the tip can
  /// reach FarClick.
  /// </summary>
  public bool tipsSkip;

  private BaseWindowControl _windowControl;
  private BaseWindowControl _currentSceneWndCtrl;
  private GameObject _textTips;
  private GameObject _border;
  /// <summary>
  /// Border position captured in Awake; SetTips restores it when TipsParams lacks x or y.
  /// </summary>
  private Vector3 _borderStartPos;
  private GameObject _arrow;
  private GameObject _arrow2;
  /// <summary>
  /// Controls found by the latest SetTipsHandlerTo call in the current window and in the Console
  /// window; UnsetTipsHandler unhooks TipsHandler from these two.
  /// </summary>
  private BaseInterfaceControl _locCtrl;
  private BaseInterfaceControl _consoleCtrl;
  /// <summary>
  /// Control stored under the window's "TipsSender" entry; it is kept in the allowed list and
  /// disabled when the tip is closed.
  /// </summary>
  private BaseMasterInterfaceControl _senderCtrl;

//----

  void OnEnable() {
    Msg.AddListener(gameObject,"SetTips",SetTips);
    Msg.AddListener(gameObject,"UnsetTips",UnsetTips);
    Msg.AddListener("FarClick",FarClick);
  }

  void OnDisable() {
    Msg.RemoveListener(gameObject,"SetTips",SetTips);
    Msg.RemoveListener(gameObject,"UnsetTips",UnsetTips);
    Msg.RemoveListener("FarClick",FarClick);
    // Runs the full cleanup, so input is restored even when the object is disabled without an
    // "UnsetTips" message.
    UnsetTips(null);
  }

  public void Awake() {
    _windowControl=gameObject.GetComponent<BaseWindowControl>();
    _border=BaseControl.FindChildGO(gameObject,"border",true);
    _borderStartPos=_border.transform.localPosition;
    _textTips=BaseControl.FindChildGO(gameObject,"Helpers/textTips",true);
    // Parenting the text under the border makes it follow the border when SetTips moves it.
    _textTips.transform.parent=_border.transform;
  // arrow
    GameObject oldArrow=BaseControl.FindChildGO(gameObject,"Arrow",true);
    MeshFilter mf=oldArrow.GetComponent<MeshFilter>();
    Vector2 sz2d=mf.sharedMesh.bounds.size;
    Vector2[] copyArrowUV=mf.sharedMesh.uv;
    _arrow=Sprt.Create(oldArrow.transform.position,sz2d,new Vector2(sz2d.x,-sz2d.y*0.5f));
    _arrow.transform.parent=oldArrow.transform.parent;
    _arrow.transform.localPosition=_arrow.transform.localPosition.ReplaceZ(
      _border.transform.localPosition.z+5f);
    _arrow.renderer.material=oldArrow.renderer.sharedMaterial;
    _arrow.name="Arrow";
    mf=_arrow.GetComponent<MeshFilter>();
    mf.sharedMesh.uv=copyArrowUV;
    Destroy(oldArrow);
  }

//----

  private void FarClick() {
    Debug.Log("Tips - FarClick");
    // Acts only while the Tips window is visible; unlike TipsHandler it hides through this
    // object's own HideTipsAndSwitch.
    if(WindowMgr.CheckVizibility("Tips")) {
      Msg.Call("FarClickPlainDisable");
      if(_senderCtrl!=null) {
        _senderCtrl.ChangeEnabled(false,false,false,true,true);
      }
      _windowControl.HideTipsAndSwitch();
    }
  }

  private void TipsHandler() {
    // Hooked to DoMouseDown of a target control; hides the tip through whichever window is
    // current.
    Debug.Log("Tips - TipsHandler Sender="+(_senderCtrl!=null?_senderCtrl.iName:"null"));
    if(WindowMgr.CheckVizibility("Tips")) {
      Msg.Call("FarClickPlainDisable");
      if(_senderCtrl!=null) {
        _senderCtrl.ChangeEnabled(false,false,false,true,true);
      }
      WindowMgr.GetCurrentWindowControl().HideTips();
    }
  }

  private void SetTipsHandlerTo(string ctrlName) {
    // Looks the name up in both the current window and the Console window and hooks TipsHandler to
    // each control found; each call overwrites _locCtrl and _consoleCtrl.
    BaseWindowControl curWnd=WindowMgr.GetCurrentWindowControl();
    BaseWindowControl consoleWnd=WindowMgr.GetWindowControl("Console");
    if(curWnd!=null) {
      _locCtrl=curWnd.GetInterfaceControl(ctrlName);
    }
    if(_locCtrl!=null) {
      Msg.AddListener(_locCtrl.gameObject,"DoMouseDown",TipsHandler);
    }
    if(consoleWnd!=null) {
      _consoleCtrl=consoleWnd.GetInterfaceControl(ctrlName);
    }
    if(_consoleCtrl!=null) {
      Msg.AddListener(_consoleCtrl.gameObject,"DoMouseDown",TipsHandler);
    }
  }

  private void UnsetTipsHandler() {
    if(_locCtrl!=null) {
      Msg.RemoveListener(_locCtrl.gameObject,"DoMouseDown",TipsHandler);
    }
    if(_consoleCtrl!=null) {
      Msg.RemoveListener(_consoleCtrl.gameObject,"DoMouseDown",TipsHandler);
    }
  }

  private void SetTips(object paramHash) {
    // Sent before any check, so input is stopped even when the method returns early below.
    Msg.Call("StopInputAllow");
    Hashtable paramTable=paramHash as Hashtable;
    if(paramTable==null) {
      return;
    }
    // If the player's "ShowTips" setting is off, nothing else is set up.
    if(!Reg.Get<bool>("PLAYER","ShowTips")) {
      return;
    }
    _currentSceneWndCtrl=WindowMgr.GetCurrentWindowControl();
    Hashtable tipsParams=_currentSceneWndCtrl.
      iInterwindowHash["TipsParams"] as Hashtable;
    if(tipsParams==null) {
      return;
    }
    // The number is required; its text comes from the "Tips" section, and an empty number leaves
    // the text blank.
    tipsNumber=BaseControl.CfgRequiredVal<string>("Tips",tipsParams,"number");
    string str=string.Empty;
    if(!string.IsNullOrEmpty(tipsNumber)) {
      str=Reg.GetText("Tips",tipsNumber);
    }
    _textTips.SpriteTextSet(str);
    _textTips.SpriteTextRebuildSize();
    tipsName=BaseControl.CfgOptionalVal<string>("Tips",tipsParams,"name");
    tipsSkip=BaseControl.CfgOptionalVal<bool>("Tips",tipsParams,"skip");
    // Collects the controls that keep input while the tip is up: the sender, up to three
    // configured controls, "Menu" and "SkipTips", plus "FarClick" when skipping is allowed.
    List<string> targetNames=new List<string>();
    _senderCtrl=_currentSceneWndCtrl.
      iInterwindowHash["TipsSender"] as BaseMasterInterfaceControl;
    if(_senderCtrl!=null) {
      targetNames.Add(_senderCtrl.iName);
    }
    string ctrlName=tipsParams["control"] as string;
    if(!string.IsNullOrEmpty(ctrlName)) {
      targetNames.Add(ctrlName);
      SetTipsHandlerTo(ctrlName);
    }
    string ctrlName2=tipsParams["control2"] as string;
    if(!string.IsNullOrEmpty(ctrlName2)) {
      targetNames.Add(ctrlName2);
      SetTipsHandlerTo(ctrlName2);
    }
    string ctrlName3=tipsParams["control3"] as string;
    if(!string.IsNullOrEmpty(ctrlName3)) {
      targetNames.Add(ctrlName3);
      SetTipsHandlerTo(ctrlName3);
    }
    Msg.Call("FarClickPlainEnable");
    targetNames.Add("Menu");
    targetNames.Add("SkipTips");
    if(tipsSkip) {
      targetNames.Add("FarClick");
    }
  // Border
    if(tipsParams.Contains("x")&&tipsParams.Contains("y")) {
      int xPos=(tipsParams["x"] as string).ParseInt();
      int yPos=(tipsParams["y"] as string).ParseInt();
      _border.transform.localPosition=new Vector3(xPos,yPos,
        _border.transform.localPosition.z);
    } else {
      _border.transform.localPosition=_borderStartPos;
    }
  // Arrow
    if(tipsParams.Contains("xArrow")&&tipsParams.Contains("yArrow")) {
      _arrow.renderer.enabled=true;
      int xPos=(tipsParams["xArrow"] as string).ParseInt();
      int yPos=(tipsParams["yArrow"] as string).ParseInt();
      _arrow.transform.localPosition=new Vector3(xPos,yPos,
        _arrow.transform.localPosition.z);
      // Turns the sprite's +X toward the vector from the border to the arrow, with z flattened to
      // the border's z; e.g. with the border at (0,0) an arrow at (100,0) gets no rotation and one
      // at (0,100) turns 90 degrees.
      _arrow.transform.rotation=Quaternion.FromToRotation(Vector3.right,
        (new Vector3(_arrow.transform.localPosition.x,
         _arrow.transform.localPosition.y,
         _border.transform.localPosition.z)-
        _border.transform.localPosition).normalized);
      // VertexSwiming with step 0.2 and radius 7; it is removed again when the arrow is hidden or
      // the tip is unset.
      VertexSwiming vsw=_arrow.Plug<VertexSwiming>();
      vsw.stepTime=0.2f;
      vsw.swimRadius=7f;
    } else {
      _arrow.renderer.enabled=false;
      VertexSwiming _objVertexSwiming=_arrow.GetComponent<VertexSwiming>();
      if(_objVertexSwiming!=null) {
        Destroy(_objVertexSwiming);
      }      
    }
  // Arrow2
    if(tipsParams.Contains("xArrow2")&&tipsParams.Contains("yArrow2")) {
      // Cloned from the first arrow after that arrow has been set up, so it keeps the first
      // arrow's material and z; its rotation is computed from its own position.
      _arrow2=Instantiate(_arrow) as GameObject;
      if(_arrow2!=null) {
        _arrow2.transform.parent=_arrow.transform.parent;
        _arrow2.renderer.enabled=true;
        int xPos=(tipsParams["xArrow2"] as string).ParseInt();
        int yPos=(tipsParams["yArrow2"] as string).ParseInt();
        _arrow2.transform.localPosition=new Vector3(xPos,yPos,
          _arrow.transform.localPosition.z);
        _arrow2.transform.rotation=Quaternion.FromToRotation(Vector3.right,
          (new Vector3(_arrow2.transform.localPosition.x,
           _arrow2.transform.localPosition.y,
           _border.transform.localPosition.z)-
          _border.transform.localPosition).normalized);
        VertexSwiming vsw=_arrow2.Plug<VertexSwiming>();
        vsw.stepTime=0.2f;
        vsw.swimRadius=7f;
      }
    } else {
      if(_arrow2!=null) {
        Destroy(_arrow2);
      }
    }
    // The allowed list goes out through a coroutine, because it must wait for the window to be
    // shown.
    StartCoroutine(StopInputEx(targetNames));
  }

  private IEnumerator StopInputEx(List<string> targetNames) {
    // Checks once per frame; StopInputAllowEx is sent only after the state becomes Show.
    while(_windowControl.iState!=WindowState.Show) {
      yield return null;
    }
    Msg.Call("StopInputAllowEx",targetNames);
  }

  private void UnsetTips(object paramHash) {
    // Reverses SetTips: unhooks the handlers, disables the far-click plane, removes the arrow
    // motion and the second arrow, and then restarts input.
    UnsetTipsHandler();
    Msg.Call("FarClickPlainDisable");
    VertexSwiming _objVertexSwiming=_arrow.GetComponent<VertexSwiming>();
    if(_objVertexSwiming!=null) {
      Destroy(_objVertexSwiming);
    }     
    if(_arrow2!=null) {
      Destroy(_arrow2);
    }
    Msg.Call("StartInputAllow");
  }

}
