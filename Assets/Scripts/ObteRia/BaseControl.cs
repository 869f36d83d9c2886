/*
 * Base component for controls whose behaviour comes from a plist config. LoadConfig reads a
 * control's config, keeping a per-player copy once a player is selected. Init registers message
 * handlers, parses the config's "Actions" table into ready-to-send message tables, and runs the
 * "ControlInit" action. Kill reverses this: it runs "ControlKill", unregisters the same handlers
 * and destroys the component, so it assumes Init ran first. CallAction sends each message of an
 * action to the owner object in a sorted group order, optionally after a pause-aware delay or only
 * if a check method passes. The handlers cover tweens, frame animation, particles, FX, sound and
 * registry state. They share the static hint table and the window control's animateFramesState,
 * found by following iOwner links.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.InteropServices;
using ObteRia;

namespace ObteRia{

public class BaseControl : MonoBehaviour {

#region Constants

  /// <summary>
  /// Folder prefix handed to PList.UrlLang together with the control name when LoadConfig resolves
  /// the language-specific source config.
  /// </summary>
  public const string сontrolConfigPath   = "Controls/";
  /// <summary>
  /// Marks a message as switched off. ParseMessage leaves such an entry unparsed, and CallAction
  /// skips it, so a config line like "!PlaySound" stays in the file but is never sent.
  /// </summary>
  public const string commentSymbol       = "!";

#endregion

#region Public

  /// <summary>
  /// Name used in log lines and as the key other code passes to CallActionFor, which looks controls
  /// up by this name in the window's iInterfaceControls.
  /// </summary>
  public string             iName;
  /// <summary>
  /// Set to false by Init and afterwards changed only through ChangeAlive, which ignores calls that
  /// would not change it.
  /// </summary>
  public bool               iAlive;
  /// <summary>
  /// Parent link in the control chain. GetWindowControl follows it until it reaches a control whose
  /// iOwner is null. CallAction sends messages to this object, or to this control's own GameObject
  /// when it is null.
  /// </summary>
  public GameObject         iOwner;  // объект-хозяин
  /// <summary>
  /// Config handed to Init. ParseConfig runs only when this is non-null, and TextColor reads its
  /// "TextColor" key. Kill clears it recursively.
  /// </summary>
  public Hashtable          iConfig;
  /// <summary>
  /// Cleared recursively in Kill along with iConfig and iAction.
  /// </summary>
  public Hashtable          iConfigOriginal;
  /// <summary>
  /// Deep clone of the config's "Actions" table, shaped action name → group key → message entry.
  /// ParseMessage replaces each entry's "Parameters" in place with a parsed table, so later calls
  /// read ready data instead of reparsing strings. It stays null when the config has no Actions.
  /// </summary>
  public Hashtable          iAction; //всевозможные действия, одно действие - это группа сообщений с параметрами

  /// <summary>
  /// Read only by CheckMessage in debug builds, and only for message names that fall through to
  /// ParseMessage's default branch. A name missing here just produces a warning; the message is
  /// still parsed and sent.
  /// </summary>
  public readonly List<string> validMessages = new List<string>() { "SaveLocationConfig", "Log", "AddFX", "DelFX", "CallAction", "ShowPrevious", "ShowPreviousTwo", "ShowGameplay", "HideTips", "DisableTips", "BackScroll", "FoundItem",
  "DisableInterface", "EnableInterface", "DisableInteractive", "EnableInteractive", "ChangeObjectState", "EnableInterfaceNoInteractive", "WindowAction", "ShowThoughtLink", "DiaryMessageLink", "CloseDiaryLink", "SlideUpInventoryLink", "StartDialogueLink",
  "SetInvConsoleLink", "SetDlgConsoleLink", "SetHOConsoleLink", "SetMGConsoleLink", "SetNoneConsoleLink", "GrantCountInc", "GrantCountDec", "RecoverGOState", "SetMap", "GameMapMessageLink", "SetHint",
  "DoMouseEnter", "DoMouseExit", "DoMouseDown", "DoMouseUp", "DoMouseDrag", "DoKeyboardInput", "DoMouseDownWrong", "DoMouseUpWrong", 
  "HideSplash", "ShowSplash", "StartGameplay", "SetWelcomePlayer", "PreparePlayTransition", "DoQuit", "SetQuitTexts", "ShowCredits", "HideCredits", "DiaryBook", 
  "SlideUpInventory", "InventoryPick", "ShowHint", "ShowTask", "InventoryLeft", "InventoryRight", "NextDialogue", "SlideDownInventory", "SetFromConfig", "StopSmoking", "StartSmoking", "LoadSelectedPlayer", "SelectPlayer", 
  "LoadPlayerList", "StopTestSound", "ChangeSound", "ChangeCustomCursor", "ApplyOptions", "ChangeMusic", "ChangeFullScreen", "NextPage", "PrevPage", "DiaryRight", "DiaryLeft", "ShowPage", "Choose", 
  "ChooseExpert", "CloseIntro", "ShowIntro", "PlayTestSound", "CreatePlayer", "ShowCurrent", "DeletePlayer", "TipsYes", "TipsNo", "MoveAndClose", "SetFoundedItem", "SetTips", "UnsetTips", "StopAll", "ChooseObjectSetOf",
  "RotateHandle", "ChipMouseUp", "ChipMouseDown", "SpriteCut", "EnableCountInc", "EnableCountDec", "UpMoveButPres", "DownRotButPres", "DownMoveButPres", "UpRotButPres", "InventoryTipsOn", "InventoryTipsOff", "EnableDisabledInteractive",
  "TurnThis", "SkipDialogue", "ChipMouseDrag", "CheckProfileNew", "CheckCardName", "CardMouseDown", "CheckObject", "SetBackTwoStep", "StopInput", "StartInput", "DiaryJumpSync", "SetInvPrepareConsoleLink", "HideTipsAndSwitch",
  "DifficultyChange", "ObjectToDiary", "ApplicationQuit", "DoMouseDownStar", "DoMouseUpStar", "SlideGroup", "CallActionByObject", "CheckBullet", "ChangeBullet", "EnableBulletLeft", "EnableBulletRight", "ShowGamePause", "HandleRotate",
  "HideCursorObject", "ShowCursorObject", "SaveGOState", "InitGOState", "ResetGOState", "CallActionFor", "CallActionForBehind", "SetTrigger", "CheckTrigger", "SetConfig", 
  "Replay", "OpenForum", "OpenSG", "Next", "Prev","Save", "DrawInventory", "CheckExtrasFlags", "ChooseOk", "ResetMG", "AddMoney", "HideHint", "StopMusic", "SecretFound",
  "HidePage", "TrophyRoomMessageLink", "ShowAchievements",
  "CheckControls", "AchievementsMessageLink", "Launch", "UnloadUnusedAssets", "OpenMoreGamesURL",
  "PauseSound", "SetPause"
  };

#endregion

#region Protected

  //цвет контрола до анимирования
  private Dictionary<GameObject, Color> _colorShowState;   //не сериализуемый

  //объекты, которым нужны хинты, ключ - уникальный GO, значение - их приоритет
  protected static Dictionary<GameObject, int> objectsForHint;

#endregion

#region Control Behavior

  /// <summary>
  /// Returns the parsed config table, or null when the source file is missing or fails to load.
  /// With a player selected (Plr.idx != -1), reads go to a per-player copy. With original set, the
  /// language source is read even when that copy exists. Warnings are printed only when both
  /// Stat.isDebug and log are true.
  /// </summary>
  public static Hashtable LoadConfig(string controlName, bool original = false, bool log = true){
    string path = PList.UrlLang(сontrolConfigPath, controlName);
    string pathForSave;
    // Player folders are numbered from one. Example: with Plr.idx 0 and controlName "Door", the
    // copy lives at Plr.path + "/1/Door.xml".
    if(Plr.idx != -1){
      pathForSave = Plr.path + "/" + (Plr.idx+1) + "/" + controlName + ".xml";
      string dir = Path.GetDirectoryName(pathForSave);
      if(!Directory.Exists(dir)){
        Directory.CreateDirectory(dir);
      }
      // The source is copied only when the player copy is absent, so later saves into the copy
      // survive the next load instead of being overwritten.
      if(File.Exists(path) && !File.Exists(pathForSave)){
        File.Copy(path, pathForSave);
      }
    }else{
      // Without a selected player, the player path and the source path are the same file, so the
      // original flag makes no difference.
      pathForSave = path;
    }

		// Whether the control has a config at all depends on the source file. If it has gone, a
		// leftover player copy is deleted and null is returned.
		if(!File.Exists(path)){
			if(File.Exists(pathForSave)){
				File.Delete(pathForSave);
			}
			if(Stat.isDebug && log){
				Debug.LogWarning("Control [" + controlName + "] config not found!");
			}
			return null;
		}else{
			Hashtable controlConfig = new Hashtable();
			string errorString = string.Empty;
			if(original){
				errorString = PList.Load(path, controlConfig);
			}else{
				errorString = PList.Load(pathForSave, controlConfig);
			}
			// PList.Load reports failure through a non-empty error string. The partly filled table
			// is thrown away and null returned, the same result as a missing file.
			if(errorString != string.Empty){
				if(Stat.isDebug && log){
					Debug.LogWarning("Control [" + controlName + "] config not loaded: " + errorString);
				}
				return null;
			}
			return controlConfig;
		}
	}

  /// <summary>
  /// Order matters here. Fields are set first, then handlers are registered, then DoInit and
  /// parsing run, and only then the ControlInit action. That way messages the action sends to this
  /// object find their handlers, and CallAction finds iAction already built.
  /// </summary>
  public void Init(GameObject controlOwner, string controlName, Hashtable controlConfig = null) {
    iAlive = false;
    iOwner = controlOwner;
    iName = controlName;
    iConfig = controlConfig;

    _colorShowState = new Dictionary<GameObject, Color>();
    // The hint table is static and shared by all controls. The first control to initialise creates
    // it, and it is never recreated, so entries outlive individual controls.
    if(objectsForHint == null){
      objectsForHint = new Dictionary<GameObject, int>();
    }
    // Every registration in this list has a matching RemoveListener in Kill. A new handler must be
    // added in both places, or it stays registered after the component is destroyed.
    Msg.AddListener(gameObject, "FadeShow", FadeShow);
    Msg.AddListener(gameObject, "CalliTween", CalliTween);
    Msg.AddListener(gameObject, "CalliTweenAnchor", CalliTweenAnchor);
    Msg.AddListener(gameObject, "PlugComponent", PlugComponent);
    Msg.AddListener(gameObject, "PlugComponentOn", PlugComponentOn);
    Msg.AddListener(gameObject, "Flashing", Flashing);
    Msg.AddListener(gameObject, "StopFlashing", StopFlashing);
    Msg.AddListener(gameObject, "ElectricFlashingGroup", ElectricFlashingGroup);
    Msg.AddListener(gameObject, "StopElectricFlashingGroup", StopElectricFlashingGroup);
    Msg.AddListener(gameObject, "PutToShared", PutToShared);

    Msg.AddListener(gameObject, "AnimateFrames", AnimateFrames);
    Msg.AddListener(gameObject, "StopAnimateFrames", StopAnimateFrames);

    Msg.AddListener(gameObject, "SaveLocationConfig", SaveLocationConfig);

    Msg.AddListener(gameObject, "PlugParticlesChild", PlugParticlesChild);
    Msg.AddListener(gameObject, "UnplugParticlesChild", UnplugParticlesChild);

    Msg.AddListener(gameObject, "PlaySound", PlaySound);
    Msg.AddListener(gameObject, "PlaySoundInt", PlaySoundInt);
    Msg.AddListener(gameObject, "PlayMusic", PlayMusic);
    Msg.AddListener(gameObject, "StopMusic", StopMusic);
    Msg.AddListener(gameObject, "PlayAmbient", PlayAmbient);
    Msg.AddListener(gameObject, "EnableWithChilds", EnableWithChilds);
    Msg.AddListener(gameObject, "ShowWithChilds", ShowWithChilds);

    Msg.AddListener(gameObject, "VertexSwiming", VertexSwiming);
    Msg.AddListener(gameObject, "StopVertexSwiming", StopVertexSwiming);

    Msg.AddListener(gameObject, "Log", Log);
    Msg.AddListener(gameObject, "iTweenGroup", iTweenGroup);

    Msg.AddListener(gameObject, "AddFX", AddFX);
    Msg.AddListener(gameObject, "DelFX", DelFX);
    Msg.AddListener(gameObject, "CallAction", CallAction);

    Msg.AddListener(gameObject, "PrepareSound", PrepareSound);
    Msg.AddListener(gameObject, "PrepareVideo", PrepareVideo);

    Msg.AddListener(gameObject, "SpriteCut", SpriteCut);
    Msg.AddListener(gameObject, "SafeCopy", SafeCopy);

    Msg.AddListener(gameObject, "DisableHint", DisableHint);
    Msg.AddListener(gameObject, "DisableTask", DisableTask);
    Msg.AddListener(gameObject, "Plug", Plug);
    Msg.AddListener(gameObject, "Unplug", Unplug);

    Msg.AddListener(gameObject, "DisableObjects", DisableObjects);

    Msg.AddListener(gameObject, "StartInput", StartInput);
    Msg.AddListener(gameObject, "StopInput", StopInput);

    Msg.AddListener(gameObject, "ApplicationQuit", ApplicationQuit);

    Msg.AddListener(gameObject, "CallActionByObject", CallActionByObject);

    Msg.AddListener(gameObject, "CallActionFor", CallActionFor);
    Msg.AddListener(gameObject, "CallActionForBehind", CallActionForBehind);

    Msg.AddListener(gameObject, "SetTrigger", SetTrigger);
    Msg.AddListener(gameObject, "CheckTrigger", CheckTrigger);

    Msg.AddListener(gameObject, "SetConfig", SetConfig);

    Msg.AddListener(gameObject, "AddMoney", AddMoney);
    Msg.AddListener(gameObject, "SecretFound", SecretFound);

    Msg.AddListener(gameObject, "Launch", Launch);

    // These two use the overload without a GameObject, unlike the rest, and Kill removes them the
    // same way. They route into this control's own CallAction with actions of the same names.
    Msg.AddListener("CheatsEnable", CheatsEnable);
    Msg.AddListener("CheatsDisable", CheatsDisable);

    Msg.AddListener(gameObject, "PauseSound", PauseSound);
    Msg.AddListener(gameObject, "SetPause", SetPause);

    // DoInit runs before ParseConfig, so state a subclass sets up there is ready when an
    // overridden ParseMessageParams runs during parsing.
    DoInit();
    // With no config, iAction stays null. CallAction then finds no groups, so ControlInit and
    // every other action does nothing.
    if(iConfig != null){
      ParseConfig();
    }

    CallAction("ControlInit");
    // In cheat mode an extra action runs after ControlInit, so its messages can rely on whatever
    // ControlInit set up.
    if(Reg.GetCheatMode()){
      CallAction("CheatsControlInit");
    }
  }

  /// <summary>
  /// The two actions run while the handlers are still registered, so messages they send to this
  /// object are still handled. DoKill runs before unregistering, and the component is destroyed
  /// last.
  /// </summary>
  public void Kill() {
    if(Reg.GetCheatMode()){
      CallAction("CheatsControlKill");
    }
    CallAction("ControlKill");

    DoKill();

    Msg.RemoveListener(gameObject, "FadeShow", FadeShow);
    Msg.RemoveListener(gameObject, "CalliTween", CalliTween);
    Msg.RemoveListener(gameObject, "CalliTweenAnchor", CalliTweenAnchor);
    Msg.RemoveListener(gameObject, "PlugComponent", PlugComponent);
    Msg.RemoveListener(gameObject, "PlugComponentOn", PlugComponentOn);
    Msg.RemoveListener(gameObject, "Flashing", Flashing);
    Msg.RemoveListener(gameObject, "StopFlashing", StopFlashing);
    Msg.RemoveListener(gameObject, "ElectricFlashingGroup", ElectricFlashingGroup);
    Msg.RemoveListener(gameObject, "StopElectricFlashingGroup", StopElectricFlashingGroup);
    Msg.RemoveListener(gameObject, "PutToShared", PutToShared);

    Msg.RemoveListener(gameObject, "AnimateFrames", AnimateFrames);
    Msg.RemoveListener(gameObject, "StopAnimateFrames", StopAnimateFrames);

    Msg.RemoveListener(gameObject, "SaveLocationConfig", SaveLocationConfig);

    Msg.RemoveListener(gameObject, "PlugParticlesChild", PlugParticlesChild);
    Msg.RemoveListener(gameObject, "UnplugParticlesChild", UnplugParticlesChild);

    Msg.RemoveListener(gameObject, "PlaySound", PlaySound);
    Msg.RemoveListener(gameObject, "PlaySoundInt", PlaySoundInt);
    Msg.RemoveListener(gameObject, "PlayMusic", PlayMusic);
    Msg.RemoveListener(gameObject, "StopMusic", StopMusic);
    Msg.RemoveListener(gameObject, "PlayAmbient", PlayAmbient);
    Msg.RemoveListener(gameObject, "EnableWithChilds", EnableWithChilds);
    Msg.RemoveListener(gameObject, "ShowWithChilds", ShowWithChilds);

    Msg.RemoveListener(gameObject, "VertexSwiming", VertexSwiming);
    Msg.RemoveListener(gameObject, "StopVertexSwiming", StopVertexSwiming);

    Msg.RemoveListener(gameObject, "Log", Log);
    Msg.RemoveListener(gameObject, "iTweenGroup", iTweenGroup);

    Msg.RemoveListener(gameObject, "AddFX", AddFX);
    Msg.RemoveListener(gameObject, "DelFX", DelFX);
    Msg.RemoveListener(gameObject, "CallAction", CallAction);

    Msg.RemoveListener(gameObject, "PrepareSound", PrepareSound);
    Msg.RemoveListener(gameObject, "PrepareVideo", PrepareVideo);

    Msg.RemoveListener(gameObject, "SpriteCut", SpriteCut);
    Msg.RemoveListener(gameObject, "SafeCopy", SafeCopy);

    Msg.RemoveListener(gameObject, "DisableHint", DisableHint);
    Msg.RemoveListener(gameObject, "DisableTask", DisableTask);
    Msg.RemoveListener(gameObject, "Plug", Plug);
    Msg.RemoveListener(gameObject, "Unplug", Unplug);

    Msg.RemoveListener(gameObject, "DisableObjects", DisableObjects);

    Msg.RemoveListener(gameObject, "StartInput", StartInput);
    Msg.RemoveListener(gameObject, "StopInput", StopInput);

    Msg.RemoveListener(gameObject, "ApplicationQuit", ApplicationQuit);

    Msg.RemoveListener(gameObject, "CallActionByObject", CallActionByObject);

    Msg.RemoveListener(gameObject, "CallActionFor", CallActionFor);
    Msg.RemoveListener(gameObject, "CallActionForBehind", CallActionForBehind);

    Msg.RemoveListener(gameObject, "SetTrigger", SetTrigger);
    Msg.RemoveListener(gameObject, "CheckTrigger", CheckTrigger);

    Msg.RemoveListener(gameObject, "SetConfig", SetConfig);

    Msg.RemoveListener(gameObject, "AddMoney", AddMoney);
    Msg.RemoveListener(gameObject, "SecretFound", SecretFound);

    Msg.RemoveListener(gameObject, "Launch", Launch);

    Msg.RemoveListener("CheatsEnable", CheatsEnable);
    Msg.RemoveListener("CheatsDisable", CheatsDisable);

    Msg.RemoveListener(gameObject, "PauseSound", PauseSound);
    Msg.RemoveListener(gameObject, "SetPause", SetPause);

    // Empties the stored config, original config and parsed actions, including nested tables,
    // before the component goes away.
    iConfigOriginal.ClearRecursive();
    iConfig.ClearRecursive();
    iAction.ClearRecursive();
    _colorShowState.Clear();

    // The second argument makes iTween also stop tweens on child objects.
    iTween.Stop(gameObject, true);

    // Only this component is destroyed; the GameObject and any other components on it remain.
    Destroy(this);
  }

  /// <summary>
  /// Subclass hook. Init calls it after registering handlers and before the config is parsed.
  /// </summary>
  protected virtual void DoInit() {}

  /// <summary>
  /// Subclass hook. Kill calls it after the ControlKill action and before the handlers are removed.
  /// </summary>
  protected virtual void DoKill() {}

  /// <summary>
  /// Filters out calls that do not change the state, so overrides of DoChangeAlive only see real
  /// transitions.
  /// </summary>
  public void ChangeAlive(bool state) {
    if(iAlive == state)
      return;

    DoChangeAlive(state);
  }

  /// <summary>
  /// The base version only stores the flag. An override that does not call it leaves iAlive
  /// unchanged.
  /// </summary>
  protected virtual void DoChangeAlive(bool state) {
    iAlive = state;
  }
#endregion

#region Parsing

  /// <summary>
  /// трансформация из PList в Hashtable
  /// </summary>
  protected virtual void ParseConfig() {
    // Actions are optional. When they are missing, ParseActions returns at once and iAction stays
    // null.
    Hashtable cfgActions = CfgOptionalVal<Hashtable>(iConfig, "Actions");
    ParseActions(cfgActions);

    // Text colour from the config is applied only when this object carries sprite text.
    if(SpriteTextMeshExtentions.IsSpriteText(gameObject)){
      TextColor(gameObject);
    }
  }

  /// <summary>
  /// Works on a recursive clone, so ParseMessage's in-place writes land in iAction and iConfig
  /// keeps the raw strings. Entries that are not tables are skipped at both the action and the
  /// group level.
  /// </summary>
  private void ParseActions(Hashtable cfg) {
    if(cfg == null)
      return;
    iAction = cfg.CloneRecursive();

    Hashtable cfgActs, cfgMsgs;
    foreach(string actName in iAction.Keys){
      cfgActs = iAction[actName] as Hashtable;
      if(cfgActs == null)
        continue;

      foreach(string cfgName in cfgActs.Keys){
        cfgMsgs = cfgActs[cfgName] as Hashtable;
        if(cfgMsgs == null)
          continue;

        // The return value is not needed because ParseMessage writes its result into the same
        // entry. Switched-off or nameless entries keep their raw Parameters.
        ParseMessage(cfgMsgs);
      }
    }
  }

///<summary>
  ///  Разбор сообщений в actions
  ///</summary>
  protected Hashtable ParseMessage(Hashtable messageHash) {
    // Turns one config entry into a sendable message. It chooses a parser by message name, then
    // adds Sender, CallbackAction, ParametersPairs and OriginalMessageHash, and writes the table
    // back into messageHash["Parameters"]. It returns the same messageHash, or null when the name
    // is missing or switched off, in which case the entry is left untouched.
    string messageName = CfgRequiredVal<string>(iName, messageHash, "Message");
    if(string.IsNullOrEmpty(messageName))
      return null;
    //выключенные сообщения
    if(messageName.StartsWith(commentSymbol))
      return null;

    // The clone is taken before "Parameters" is overwritten, so it still holds the raw parameter
    // string. GetMsgsToWindowInAction reads that string back.
    Hashtable originalMessageHash = messageHash.CloneRecursive();  //исходное чистое описание для повтора

    Hashtable paramHash;
    string paramString;
    switch(messageName){
      // For these wrapper messages, Parameters is itself a message entry, parsed recursively.
      // paramHash becomes that inner entry, with its own parsed Parameters. The Sender and other
      // keys below are added to the inner entry. If the inner message is switched off, the
      // recursion returns null and an empty table takes its place.
      case "CheckIfDisable":
      case "CheckIfEnable":
        if(Stat.isDebug)
          Debug.Log("разбираем CheckIfEnable");
        Hashtable cfgParams = CfgRequiredVal<Hashtable>(iName, messageHash, "Parameters");
        paramHash = ParseMessage(cfgParams);
      break;

      case "CallToWindow":
        cfgParams = CfgRequiredVal<Hashtable>(iName, messageHash, "Parameters");
        paramHash = ParseMessage(cfgParams);
      break;

      default:
        // The window control at the root of the iOwner chain. It is used to resolve object names
        // and to prepare sounds; the sound branches skip preparation when it is null.
        BaseWindowControl wndCtrl = GetWindowControl();

        // Parameters is read as a string here. If the config holds a table instead, the cast fails
        // inside CfgOptionalVal, a debug error is logged, and null reaches the parser.
        paramString = CfgOptionalVal<string>(messageHash, "Parameters");
        switch(messageName){
          case "CalliTween": 
            paramHash = BaseActionsParser.ParseCalliTween(this, paramString); 
          break;

          case "CalliTweenAnchor": 
            paramHash = BaseActionsParser.ParseCalliTweenAnchor(this, paramString); 
          break;

          case "DisableObjects":
          case "iTweenGroup":
          paramHash = BaseActionsParser.ParseGOList(wndCtrl, paramString);
          break;

          // These two cases act on the window while the config is parsed. RecoverGOState calls
          // SaveGOState and ResetGOState calls InitGOState on the listed objects, so the recorded
          // state is the one present when the control initialised, not when the action later runs.
          case "RecoverGOState":
            paramHash = BaseActionsParser.ParseGOList(wndCtrl, paramString);
            wndCtrl.SaveGOState(paramHash);
          break;
          case "SaveGOState":
            paramHash = BaseActionsParser.ParseGOList(wndCtrl, paramString);
          break;
          case "ResetGOState":
            paramHash = BaseActionsParser.ParseGOList(wndCtrl, paramString);
            wndCtrl.InitGOState(paramHash);
          break;
          case "InitGOState":
            paramHash = BaseActionsParser.ParseGOList(wndCtrl, paramString);
          break;

          case "PlugParticlesChild":
          paramHash = BaseActionsParser.ParsePlugParticlesChild(paramString);
          break;

          case "UnplugParticlesChild":
          paramHash = BaseActionsParser.ParseUnplugParticlesChild(paramString);
          break;

          case "FadeShow":
          paramHash = BaseActionsParser.ParseFadeShow(wndCtrl, paramString);
          break;

          case "ShowAchievements":
          case "PlugComponent":
          case "AchievementsMessageLink":
          case "Launch":
          case "OpenMoreGamesURL":
          paramHash = BaseActionsParser.ParseOneString(paramString);
          break;

          case "ShowWithChilds":
          case "EnableWithChilds":
          case "PlugComponentOn":
          paramHash = BaseActionsParser.ParseGOAndOneString(wndCtrl, paramString);
          break;

          case "ObjectToDiary":
          paramHash = BaseActionsParser.ParseGOAndTwoString(wndCtrl, paramString);
          break;

          case "Flashing":
          paramHash = BaseActionsParser.ParseGOAndOneFloat(wndCtrl, paramString);
          break;

          case "SafeCopy":
          case "StopFlashing":
          paramHash = BaseActionsParser.ParseGO(this, paramString);
          break;

          case "VertexSwiming":
          paramHash = BaseActionsParser.ParsePairs(paramString);
          break;
          case "StopVertexSwiming":
          paramHash = BaseActionsParser.ParsePairs(paramString);
          break;
        
          case "ElectricFlashingGroup":
          paramHash = BaseActionsParser.ParseAnimateList(this, paramString);
          break;
          case "StopElectricFlashingGroup":
          paramHash = BaseActionsParser.ParseGO(this, paramString);
          break;

          case "Prev":  
          case "Next":  
          case "Save":  
          case "EnableCountIncTo":
          case "EnableCountDecTo":
          case "ZeroCountStep": 
          case "SetConfig":
          paramHash = BaseActionsParser.ParsePairs(paramString);
          break;

          case "EnableCountSet":
            paramHash = BaseActionsParser.ParseStringInt(paramString);
          break;

          case "PutToShared":
          case "CallActionFor":
          paramHash = BaseActionsParser.ParseTwoString(paramString);
          break;

          // Sounds are prepared on the window at parse time, so they are ready before the action
          // plays them. The folder passed matches the prefix the play handlers add: none for
          // sounds, "Musics" for music and "Ambients" for ambients.
          case "PlaySoundInt": 
            paramHash = BaseActionsParser.ParsePlaySoundInt(paramString);
            if(wndCtrl != null)
              wndCtrl.SoundPrepare(paramHash, string.Empty);
          break;
          case "PlaySound": 
            paramHash = BaseActionsParser.ParsePlaySound(paramString);
            if(wndCtrl != null)
              wndCtrl.SoundPrepare(paramHash, string.Empty);
          break;
          case "PrepareSound":
          case "PrepareVideo":
            paramHash = BaseActionsParser.ParsePlaySound(paramString);
          break;
          case "PlayMusic":
            paramHash = BaseActionsParser.ParsePlaySound(paramString);
            if(wndCtrl != null)
              wndCtrl.SoundPrepare(paramHash, "Musics");
          break;
          case "PlayAmbient":
            paramHash = BaseActionsParser.ParsePlaySound(paramString);
            if(wndCtrl != null)
              wndCtrl.SoundPrepare(paramHash, "Ambients");
          break;

          case "EnableInterfaceGroup": 
          case "DisableInterfaceGroup": 
          case "EnableInteractiveGroup": 
          case "DisableInteractiveGroup":
          case "CheckTrigger":
          paramHash = BaseActionsParser.ParseStringList(paramString);
          break;

          case "AnimateFrames":
          paramHash = BaseActionsParser.ParseAnimateList(this, paramString);
          break;
          case "StopAnimateFrames":
          paramHash = BaseActionsParser.ParseGO(this, paramString);
          break;

          // Besides parsing the target window name, this registers the raw string with the window
          // through AddJumpPrepare while the config is parsed.
          case "ShowWindow":
          paramHash = BaseActionsParser.ParseOneString(paramString);
            if(wndCtrl != null)
              wndCtrl.AddJumpPrepare(paramString);
          break;

          case "ShowTips":
          paramHash = BaseActionsParser.ParsePairs(paramString);
          break;

          case "Plug":
          case "Unplug":
          paramHash = BaseActionsParser.ParsePlug(this, paramString);
          break;

          case "DisableInteractiveExceptList":
          case "DisableHint":
          case "SecretFound":
          case "DisableTask":
          case "CallActionByObject":
          paramHash = BaseActionsParser.ParseStringListEx(paramString);
          break;

          case "SetTrigger":
          case "CallActionForBehind":
          paramHash = BaseActionsParser.ParseStringAndiTween(paramString);
          break;

          case "PauseSound":
          case "SetPause":
          paramHash = BaseActionsParser.ParsePauseSound(paramString);
          break;

          // Names not listed above go to the overridable ParseMessageParams, then to the
          // debug-only check against validMessages.
          default:
            paramHash = ParseMessageParams(messageName, paramString);
            CheckMessage(messageName);
          break;
        }
      break;
    }
    //на всякий случай делаем пустышку - совместимость со старыми вызовами парсинга
    if(paramHash == null){
      paramHash = new Hashtable();
    }

    //собственное имя (для отладки)
    paramHash.AddEx("Sender", this);
    
    //получим и добавим после парсинга имя действия, вызываемого по завершении посылки сообщения
    string actionName = CfgOptionalVal<string>(messageHash, "CallbackAction");
    // Unlike Sender, this key and the two below are added with Hashtable.Add, which throws
    // ArgumentException if a parser has already put the same key into the table.
    if(!string.IsNullOrEmpty(actionName))
      paramHash.Add("CallbackAction", actionName);

    //получим и добавим после парсинга параметры на основе пар ключ-значение
    string strPairs = CfgOptionalVal<string>(messageHash, "ParametersPairs");
    // Only the "Pairs" sub-table of ParsePairs' result is kept. ParamFromPairs and many handlers
    // look up values such as "check", "name" or "fade" in it.
    Hashtable paramsFromPairs = BaseActionsParser.ParsePairs(strPairs);  
    if(paramsFromPairs != null){
      Hashtable pairs = paramsFromPairs["Pairs"] as Hashtable;
      if(pairs != null){
        paramHash.Add("ParametersPairs", pairs);
      }
    }

    //добавляем исходное описание сообщения (для повтора при закрытии сложного окна)
    paramHash.Add("OriginalMessageHash", originalMessageHash);
    
    //заодно возвращаем в messageHash словарь с параметрами (разобранное сообщение)
    messageHash["Parameters"] = paramHash;
    
    // Returns the same table it was given, now holding the parsed Parameters, so callers can use
    // either the return value or the entry itself.
    return messageHash;
  }

  /// <summary>
  /// Paring message in PList. Must override this in derived class, to parse messages with parameters other as string
  /// </summary>
  protected virtual Hashtable ParseMessageParams(string msg, string paramString) {
    // The default treats the whole string as one value. Handlers such as CallAction and Log then
    // read it as StringParameter1.
    return BaseActionsParser.ParseOneString(paramString);
  }

  /// <summary>
  /// Active only in debug builds. The warning names the window, and it names the control too when
  /// the control's name differs from the window's.
  /// </summary>
  private void CheckMessage(string msg){
    if(Stat.isDebug){
      if(!validMessages.Contains(msg)){
        BaseWindowControl wndCtrl = GetWindowControl();
        string str = "Message [" + msg + "] in window '" + wndCtrl.iName + "'";
        if(wndCtrl.iName != iName)
          str += ", control '" + iName + "'";
        str += ", may be not valid. If it's no true - add message name to list BaseControl.validMessages";
        Debug.LogWarning(str);
      }
    }
  }

#endregion

#region Message Sending

  /// <summary>
  /// Runs one action: every non-switched-off message of the action, group by group, sent to iOwner.
  /// Hashtable key order is not defined, so the group keys are sorted with AlphanumComparer to give
  /// a repeatable sending order.
  /// </summary>
  public virtual void CallAction(string actionName) {
    //получаем кэшированные сообщения, описанные в конфиге для данного действия
    Hashtable actMsgs = GetMsgsInAction(actionName);
    if(actMsgs == null)
      return;

    //копируем названия всех групп сообщений из HashTable в массив строк
    string[] actMsgsKeys = new string[actMsgs.Count];
    actMsgs.Keys.CopyTo(actMsgsKeys, 0);

    //помещаем их в список, чтобы отсортировать в алфавитном порядке, строка-строка без учета числовых различий
    var msgsSortingList = new List<string>(actMsgsKeys);
    var cmp = new AlphanumComparer();
    msgsSortingList.Sort(cmp);

    //по порядку сортировки находим по названию в xml текущую группу сообщений и разбираем группу -
    //посылаем все сообщения из группы с параметрами
    Hashtable cfgMsgs;
    string curMsg;
    for(int i=0; i<msgsSortingList.Count; i++){
      curMsg = msgsSortingList[i];
      cfgMsgs = actMsgs[curMsg] as Hashtable;
      if(cfgMsgs == null)
        continue;
      
      //название текущего сообщения
      string msg = CfgRequiredVal<string>(iName, cfgMsgs, "Message");
      if(string.IsNullOrEmpty(msg))
        continue;
      //выключенные сообщения
      if(msg.StartsWith(commentSymbol))
        continue;
      
      //параметры текущего сообщения
      Hashtable prms = CfgOptionalVal<Hashtable>(cfgMsgs, "Parameters");
      if(prms != null){
        //добавляем в параметры имя действия, в котором оно запущено
        prms.AddEx("Action", actionName);
      }
      
      //применяем паузу
      float tmDelay = 0;
      // Delay, Log and Break are unboxed directly, so the plist must store them as a real and as
      // booleans. Any other stored type throws InvalidCastException here.
      if(cfgMsgs.Contains("Delay")){
        tmDelay = (float)cfgMsgs["Delay"];
      }
      bool isLog = false;
      if(cfgMsgs.Contains("Log")){
        isLog = (bool)cfgMsgs["Log"];
      }
      bool doBreak = false;
      if(cfgMsgs.Contains("Break")){
        doBreak = (bool)cfgMsgs["Break"];
      }
      // A positive delay hands the message to the coroutine overload, which counts only unpaused
      // time. Zero or a negative delay sends it in this frame. Example: group "A" with Delay 1 and
      // group "B" with none: B arrives now and A a second of play time later, even though A sorts
      // first.
      if(tmDelay > 0){
        //рассылка сообщений с задержкой (больше нет зависимости от системы частиц : они обновляются всегда - goParticleSystem.particleSystem.isPlaying)
        StartCoroutine(CallMessage(iOwner, msg, prms, isLog, doBreak, tmDelay));
      }else{
        //рассылка сообщений без задержки
        CallMessage(iOwner, msg, prms, isLog, doBreak);
      }
    }
  }

  /// <summary>
  /// Returns the live cached table for the action, or null when there are no actions, the name is
  /// empty, or the action is missing. Changes a caller makes to it affect later CallAction runs.
  /// </summary>
  public Hashtable GetMsgsInAction(string actionName) {
    if(iAction == null)
      return null;
    if(string.IsNullOrEmpty(actionName))
      return null;

    //разобранные сообщения для этого действия, сообщения, описанные в конфиге.
    //каждый раз при вызове действия отсюда будем брать описание, а не разбирать конфиг!
    Hashtable msgsHash = CfgOptionalVal<Hashtable>(iAction, actionName);

    return msgsHash;
  }

  /// <summary>
  /// Collects only the wrapper messages of an action (CallToWindow, CheckIfEnable, CheckIfDisable)
  /// whose inner Window equals windowName. Each becomes a fresh {Message, Parameters} entry under
  /// the same group key, with Parameters back in raw string form, ready to be parsed again by the
  /// receiving window. Returns null when nothing matches.
  /// </summary>
  public Hashtable GetMsgsToWindowInAction(string actionName, string windowName) {
    Hashtable actMsgs = GetMsgsInAction(actionName);
    if(actMsgs == null)
      return null;

    Hashtable retHash = null;  //возвращает сообщения только направленные окну в котором находится данная локация

    foreach(string groupName in actMsgs.Keys){
      Hashtable fullHash = actMsgs[groupName] as Hashtable;
      if(fullHash == null)  continue;

      string msgName = CfgRequiredVal<string>(iName, fullHash, "Message");
      if(string.IsNullOrEmpty(msgName))  continue; 
      if(msgName != "CallToWindow" && msgName != "CheckIfEnable" && msgName != "CheckIfDisable") continue;
 
      Hashtable prms = CfgOptionalVal<Hashtable>(fullHash, "Parameters");
      if(prms == null || prms["Window"] as string != windowName) continue;

      string newMsg = prms["Message"] as string;
      if(string.IsNullOrEmpty(newMsg))  continue;

      Hashtable newMsgHash = new Hashtable();
      newMsgHash.Add("Message", newMsg);

      // After parsing, the inner Parameters is a table, so the string cast yields null and the raw
      // string is recovered from its OriginalMessageHash. An inner entry that was never parsed
      // still holds the string, and that string is used as it is.
      string paramString = prms["Parameters"] as string;
      Hashtable innerPrms = prms["Parameters"] as Hashtable;
      Hashtable innerOrig = innerPrms != null ? innerPrms["OriginalMessageHash"] as Hashtable : null;
      if(innerOrig != null)  paramString = innerOrig["Parameters"] as string;
      if(paramString != null)  newMsgHash.Add("Parameters", paramString);

      if(retHash == null){
        retHash = new Hashtable();
      }

      retHash.Add(groupName, newMsgHash);
    }
    return retHash;
  }

  /// <summary>
  /// Gathers the parsed Parameters of every message with this name across all actions, keyed 0, 1,
  /// 2… in Hashtable enumeration order, which is not the sorted order CallAction uses. Returns null
  /// when nothing matches.
  /// </summary>
  protected Hashtable GetMsgsByName(string messageName) {
    if(iAction == null)
      return null;
    if(string.IsNullOrEmpty(messageName))
      return null;

    Hashtable retHash = null;  //сообщения с таким именем из всех действий
    int i=0;
    foreach(string actName in iAction.Keys){
      Hashtable actHash = iAction[actName] as Hashtable;
      if(actHash == null)  continue;

      foreach(string msgName in actHash.Keys){
        Hashtable msgHash = actHash[msgName] as Hashtable;
        if(msgHash == null)  continue;

        string msg = msgHash["Message"] as string;
        if(msg != messageName)  continue;

        if(retHash == null){
          retHash = new Hashtable();
        }
        retHash.Add(i, msgHash["Parameters"]);
        i++;
      }
    }
    return retHash;
  }

  /// <summary>
  /// Debug trace limited to the BeginInteractive and EndInteractive actions; other action names
  /// print nothing.
  /// </summary>
  private void DebugMessageForAction(string actionName, string msg){
    if(Stat.isDebug){
      switch(actionName){
        case "BeginInteractive":
        case "EndInteractive":
          Debug.Log("....Control [" + iName + "] do action [" + actionName + "] - call message [" + msg + "]");
        break;
      }
    }
  }

  /// <summary>
  /// Builds one trace line from window, sender, action, executing control, message, parameters and
  /// time to three decimals. Example: "…MSG: PlaySound, TIME: 12.345". The string is built in every
  /// build and printed only when Stat.isDebug is set.
  /// </summary>
  private void LogMessage(string senderName, string actionName, string messageName, string prmString){
    string strTmp = 
      "---WINDOW: " + GetWindowControl().iName +
        ", SENDER: " + senderName + 
        ", ACTION: " + actionName + 
        ", EXECUTOR: " + iName + 
        ", MSG: " + messageName;
    if(!string.IsNullOrEmpty(prmString))
      strTmp += ", PRMS: " + prmString;
    strTmp += ", TIME: " + Time.time.ToString("f3");
    if(Stat.isDebug)
      Debug.Log(strTmp);
  }

  /// <summary>
  /// With stringPrms set, which is how the Log handler calls it, only StringParameter1 is printed;
  /// otherwise the whole table is printed recursively. The action name is present only if
  /// CallAction stamped it into the table.
  /// </summary>
  private void LogMessage(string msg, Hashtable prms, bool stringPrms = false){
    string strParams = string.Empty;
    string name = string.Empty;
    string actionName = string.Empty;
    if(prms != null){
      if(stringPrms){
        strParams = prms["StringParameter1"] as string;
      }else{
        strParams = prms.ToStringRecursive();
      }
      BaseControl ownerControl = prms["Sender"] as BaseControl;
      if(ownerControl != null){
        name = ownerControl.iName;
      }
      actionName = prms["Action"] as string;
    }
    LogMessage(name, actionName, msg, strParams);
  }

  //рассылка сообщений с задержкой (больше нет зависимости от системы частиц : они обновляются всегда - goParticleSystem.particleSystem.isPlaying)
  private IEnumerator CallMessage(GameObject owner, string msg, Hashtable prms, bool log, bool doBreak, float tmDelay){
    float tmWait = tmDelay;
    while(tmWait > 0f){
      if(!Reg.isPause)
        tmWait -= Time.deltaTime;
      yield return null;
    }
    CallMessage(owner, msg, prms, log, doBreak);
  }

  /// <summary>
  /// The message goes out only if the optional check passes. A "check" pair names a method on this
  /// control, called by reflection with up to two arguments taken from the pairs.
  /// </summary>
  public void CallMessage(GameObject owner, string msg, Hashtable prms, bool log = false, bool doBreak = false) {
    if(log){
      LogMessage(msg, prms);
    }
    if(doBreak){
      Debug.Break();
    }

    bool isInvoke = true;

    //получаем из пар параметр, указывающий на проверочный метод и его параметры,
    //вызываем метод - проверка - если она прошла - все ок, можно отправлять сообщение
    string method = ParamFromPairs<string>(prms, "check", null);
    if(!string.IsNullOrEmpty(method)){
      object chp = ParamFromPairs<object>(prms, "checkParams", null);
      object chp2 = ParamFromPairs<object>(prms, "checkParams2", null);
      object[] chpArr = null;
      // Example: check "CheckHint" with no params gives a null array, and the parameterless method
      // is invoked. Check "CheckRotation" with checkParams and checkParams2 gives two arguments.
      // Only checkParams2 gives {null, value}, so the method must accept a null first argument.
      if(chp != null && chp2 != null){
        chpArr = new object[2] {chp, chp2};
      }
      else if(chp != null){
        chpArr = new object[1] {chp};
      }
      else if(chp2 != null){
        chpArr = new object[2] {null, chp2};
      }
      isInvoke = InvokeCheck(method, chpArr, msg);
    }

    if(isInvoke){
      GameObject ownerGO;
      // Without an owner the message goes to this control's own GameObject, which is where Init
      // registered the base handlers.
      if(owner == null){
        ownerGO = gameObject;
      }else{
        ownerGO = owner;
      }

      Msg.Call(ownerGO, msg, prms);
    }
  }

  /// <summary>
  /// Type.GetMethod(string) finds public methods only, so a check must be a public method returning
  /// bool, like the Check methods below. A missing method, wrong arguments, an exception thrown by
  /// the method or a non-bool return all give false, and the message is blocked.
  /// </summary>
  protected bool InvokeCheck(string method, object[] chpArr, string fromMsg) {
    bool retVal;
    //делаем вызов метода - проверки
    System.Type thisType = GetType();
    System.Reflection.MethodInfo theMethod = thisType.GetMethod(method);
    if(theMethod == null) {
      if(Stat.isDebug){
        Debug.LogError("Not found method: " + method + ", FROM: " + fromMsg + ", CTRL: " + iName + ", WND: " + GetWindowControl().iName);
      }
      retVal = false;
    }else{
      try{
        retVal = (bool)theMethod.Invoke(this, chpArr);
      }
      catch(Exception err){
        if(Stat.isDebug){
          Debug.LogError("Not invoked method: " + method + ", FROM: " + fromMsg + ", CTRL: " + iName + ", WND: " + GetWindowControl().iName + ", ERR: " + err.Message);
        }
        retVal = false;
      }
    }
    return retVal;
  }

  /// <summary>
  /// Debug-only trace naming whether the message goes to this control itself or to the owner
  /// object.
  /// </summary>
  private void DebugForCallMessage(GameObject owner, string prefix, string msg){
    if(Stat.isDebug){
      if(owner == null){
        if(Stat.isDebug)
          Debug.Log(prefix + "Call action message [" + msg + "] from control [" + iName + "] to self", gameObject);
      }else{
        if(Stat.isDebug)
          Debug.Log(prefix + "Call action message [" + msg + "] from control [" + iName + "] to [" + owner.name + "]", gameObject);
      }
    }
  }

#endregion

#region Other Behaviors

  /// <summary>
  /// Сохраняет свой конфиг и оконный, сохраняет plist файлы
  /// </summary>
  public void SaveConfig() {
    // Saves the window's config, not this control's. OperativeDataToConfig first copies runtime
    // data into the window's iConfig, then the plist is written under the window's name. When the
    // window has no config, nothing is saved.
    BaseWindowControl wndCtrl = GetWindowControl(this);
    if (wndCtrl.iConfig != null) {
      wndCtrl.OperativeDataToConfig();
      Plr.SavePlist(wndCtrl.iName, wndCtrl.iConfig);
    }
  }

  /// <summary>
  /// Получение контрола - окна, в котором находится данный контрол (обратный метод GetControlByWindow)
  /// </summary>
  public BaseWindowControl GetWindowControl() {
    // Starts from the first BaseControl that GetControl finds on this GameObject, which may be a
    // different control from this one, and climbs from there.
    BaseControl ctrl = gameObject.GetControl<BaseControl>();
    return GetWindowControl(ctrl);
  }
  /// <summary>
  /// Follows iOwner links, taking the BaseControl on each owner object, until a control with no
  /// owner is reached. Returns it when it is a BaseWindowControl, else null. Example: button →
  /// location → window with null iOwner gives the window.
  /// </summary>
  public static BaseWindowControl GetWindowControl(BaseControl ctrl) {
    if(ctrl == null){
      return null;
    }
    while(ctrl.iOwner != null){
      ctrl = ctrl.iOwner.GetControl<BaseControl>();
    }
    return ctrl as BaseWindowControl;
  }
  /// <summary>
  /// Climbs the Transform hierarchy to the scene root. This is a different walk from the iOwner
  /// chain that GetWindowControl follows.
  /// </summary>
  public static GameObject GetWindowGO(GameObject go) {
    if(go == null) return  null;

    while(go.transform.parent != null){
      go = go.transform.parent.gameObject;
    }
    return go;
  }

  /// <summary>
  /// отключение интерфейсного контрола, если он есть у гейм объекта
  /// </summary>
  public void DisableIfInterface() {
    // Only master interface controls are affected; for any other control this does nothing. The
    // disable is followed by SaveConfig, so the window's config is written right away.
    BaseMasterInterfaceControl mCtrl = this as BaseMasterInterfaceControl;
    if(mCtrl != null){
      mCtrl.ChangeEnabled(false, false, false, true, true);
      mCtrl.SaveConfig();
    }
  }
#endregion

#region Tools

  /// <summary>
  /// Enum.Parse is case-sensitive here and throws for unknown names; callers get no fallback value.
  /// </summary>
  protected static T EnumParse<T>(string value){
    return (T) Enum.Parse(typeof(T), value);
  }

  /// <summary>
  /// Never throws for a missing key, a failed cast or a null table. Each case gives default(T),
  /// with an error logged in debug builds. Example: a value stored as a string read with T = float
  /// fails the unboxing and returns 0.
  /// </summary>
  public static T CfgRequiredVal<T>(string controlName, Hashtable hashConfig, string valueName) {
    T retVal = default(T);
    try {
      if(hashConfig.Contains(valueName)) {
        retVal = (T)hashConfig[valueName];
      }
      else {
        if(Stat.isDebug){
          Debug.LogError("Control [" + controlName + "]. Not found required config value [" + valueName + "]");
        }
      }
    }
    catch(Exception err) {
      if(Stat.isDebug){
        Debug.LogError("Get config required value [" + valueName + "] in control [" + controlName + "] error: " + err.Message);
      }
    }

    return retVal;
  }
  /// <summary>
  /// Same as the required reader, but a missing key is silent. Only cast failures or a null table
  /// are logged, tagged with this control's iName.
  /// </summary>
  protected T CfgOptionalVal<T>(Hashtable hashConfig, string valueName) {
    T retVal = default(T);
    try {
      if(hashConfig.Contains(valueName)) {
        retVal = (T)hashConfig[valueName];
      }
    }
    catch(Exception err) {
      if(Stat.isDebug){
        Debug.LogError("Get config optional value [" + valueName + "] in control [" + iName + "] error: " + err.Message);
      }
    }

    return retVal;
  }
  /// <summary>
  /// Static form for callers without a control instance; the name used in the log is passed in.
  /// </summary>
  public static T CfgOptionalVal<T>(string controlName, Hashtable hashConfig, string valueName) {
    T retVal = default(T);
    try {
      if(hashConfig.Contains(valueName)) {
        retVal = (T)hashConfig[valueName];
      }
    }
    catch(Exception err) {
      if(Stat.isDebug){
        Debug.LogError("Get config optional value [" + valueName + "] in control [" + controlName + "] error: " + err.Message);
      }
    }
    return retVal;
  }

  /// <summary>
  /// Transform.Find accepts a slash-separated path relative to the parent, as in
  /// "border_Left/btn_Purse" used by AnimateMoneyCor. It searches only below parentGO. Errors are
  /// logged only when errorLog and Stat.isDebug are both true.
  /// </summary>
  public static GameObject FindChildGO(GameObject parentGO, string childName, bool errorLog = true) {
    GameObject childGO = null;
    if(parentGO != null) {
      Transform goTransform = parentGO.transform.Find(childName);
      if(goTransform != null)
        childGO = goTransform.gameObject;
      if (childGO == null && errorLog && Stat.isDebug)
        Debug.LogError("Child [" + childName + "] not found for GO [" + parentGO.name + "]", parentGO);
    }
    else if(errorLog && Stat.isDebug)
      Debug.LogError("Child [" + childName + "] not found for null parentGO");

    return childGO;
  }

  /// <summary>
  /// Minimal parameter table with only Sender set to the BaseControl found on go, for handlers that
  /// read Sender.
  /// </summary>
  public static Hashtable GetEmptyParams(GameObject go){
    Hashtable hash = new Hashtable();
    hash.Add("Sender", go.GetControl<BaseControl>());
    return hash;
  }

#region  SpriteText

  /*************************************в контрол будущего особого объекта текстовой надписи*************************************/
  public void TextInit(GameObject go, string text){
    // Sets the text, applies the config colour, and then makes every vertex fully transparent, so
    // the text starts hidden and can be faded in. The bounds nudge runs only when bounds are set.
    go.SpriteTextSet(text);

    SpriteTextMesh sprt = go.GetComponent<SpriteTextMesh>();
    if(sprt.TextBoundsWidth != 0 || sprt.TextBoundsHeight != 0){
      sprt.TextBoundsHeight += 0.001f;  //пересчет размеров, иначе центрирование текста съезжает в плоскости Х
    }

    TextColor(go);

    go.SpriteTextVertexAlpha(0f);
  }

  /****************************************изменение цвета текстовой надписи*****************************************/
  protected void TextColor(GameObject go){
    // Only the listed lowercase names change the colour. Any other value, or a missing key, leaves
    // the current colour as it is.
    if(iConfig.Contains("TextColor")) {
      string color = iConfig["TextColor"] as string;
      switch(color){
        case "black" :
          go.SpriteTextVertexColor(Color.black);
        break;
        case "red" :
          go.SpriteTextVertexColor(Color.red);
        break;
        case "green" :
          go.SpriteTextVertexColor(Color.green);
        break;
        case "blue" :
          go.SpriteTextVertexColor(Color.blue);
        break;
        case "white" :
          go.SpriteTextVertexColor(Color.white);
        break;
        case "yellow" :
          go.SpriteTextVertexColor(Color.yellow);
        break;
        case "cyan" :
          go.SpriteTextVertexColor(Color.cyan);
        break;
        case "magenta" :
          go.SpriteTextVertexColor(Color.magenta);
        break;
        case "gray" :
          go.SpriteTextVertexColor(Color.gray);
        break;
        case "grey" :
          go.SpriteTextVertexColor(Color.grey);
        break;
      }
    }
  }

#endregion

  /// <summary>
  /// Reads paramHash["ParametersPairs"][paramName]. When any level is missing, or the value is
  /// null, initValue is returned. A null value is warned about in debug even when log is false. The
  /// (T) cast is not guarded, so a stored type that does not match throws. Example:
  /// ParamFromPairs&lt;float&gt;(prms, "blinkTime", 0.01f) gives 0.05 for pairs {blinkTime: 0.05}
  /// and 0.01 without the key.
  /// </summary>
  public static T ParamFromPairs<T>(Hashtable paramHash, string paramName, [Optional] T initValue, string controlName = "", bool log = false){
    T retVal = initValue;
    if(paramHash != null){
      Hashtable pairsHash = paramHash["ParametersPairs"] as Hashtable;
      if(pairsHash != null){
        if(pairsHash.Contains(paramName)){
          object val = pairsHash[paramName];
          if(val != null){
            retVal = (T)val;
          }else{
            if(Stat.isDebug)
              Debug.LogWarning(controlName + ": paramHash[\"ParametersPairs\"][" + paramName + "] is null");
          }
        }
        else{
          if(log && Stat.isDebug){
            Debug.LogWarning(controlName + ": paramHash[\"ParametersPairs\"] not contains [" + paramName + "]");
          }
        }
      }else{
        if(log&& Stat.isDebug){
          Debug.LogWarning(controlName + ": paramHash[\"ParametersPairs\"] is null");
        }
      }
    }else{
      if(log&& Stat.isDebug){
        Debug.LogWarning(controlName + ": paramHash is null");
      }
    }

    return retVal;
  }
#endregion

#region Control Checks

  #region Difficulty Checks

  /// <summary>
  /// These public checks exist to be named by a "check" pair and invoked through InvokeCheck. Each
  /// reads one SETTINGS flag from the registry, and the No variants return its negation.
  /// </summary>
  public bool CheckSurvey() {
    bool isChecked = Reg.Get<bool>("SETTINGS", "Survey");
    return isChecked;
  }

  public bool CheckNoSurvey() {
    bool isChecked = !Reg.Get<bool>("SETTINGS", "Survey");
    return isChecked;
  }

  public bool CheckLimit() {
    bool isChecked = Reg.Get<bool>("SETTINGS", "Limit");
    return isChecked;
  }

  public bool CheckNoLimit() {
    bool isChecked = !Reg.Get<bool>("SETTINGS", "Limit");
    return isChecked;
  }

  public bool CheckExtend() {
    bool isChecked = Reg.Get<bool>("SETTINGS", "Extend");
    return isChecked;
  }

  public bool CheckNoExtend() {
    bool isChecked = !Reg.Get<bool>("SETTINGS", "Extend");
    return isChecked;
  }

  /// <summary>
  /// Local Euler angles are rounded to whole degrees before the exact comparison. Example: (0,
  /// 89.7, 0) becomes (0, 90, 0) and matches a target of (0, 90, 0). Unity reports these angles in
  /// 0..360, so a target written as -90 never matches 270.
  /// </summary>
  public bool CheckRotation(string goName, Vector3 rotation){
    GameObject go = FindChildGO(GetWindowControl().gameObject, goName);
    Vector3 goRot = go.transform.localEulerAngles;
    goRot = new Vector3(Mathf.Round(goRot.x), Mathf.Round(goRot.y), Mathf.Round(goRot.z));
    if(goRot == rotation) return true;
    return false;
  }

  /// <summary>
  /// Exact inverse of CheckRotation, with the same rounding and the same 0..360 range.
  /// </summary>
  public bool CheckNoRotation(string goName, Vector3 rotation){
    GameObject go = FindChildGO(GetWindowControl().gameObject, goName);
    Vector3 goRot = go.transform.localEulerAngles;
    goRot = new Vector3(Mathf.Round(goRot.x), Mathf.Round(goRot.y), Mathf.Round(goRot.z));
    if(goRot != rotation) return true;
    return false;
  }

  /// <summary>
  /// Difficulty 0 or 1 allows hints and 2 or more does not; CheckNoHint is its exact complement.
  /// </summary>
  public bool CheckHint() {
    int diff = Reg.Get<int>("PLAYER", "Difficulty");
    return diff < 2;
  }

  public bool CheckNoHint() {
    int diff = Reg.Get<int>("PLAYER", "Difficulty");
    return diff > 1;
  }

  #endregion Difficulty Checks

#endregion

#region Control Actions

#region FadeShow

  /// <summary>
  /// State, Alpha and Time are unboxed directly, so the parsed table must hold a bool and two
  /// floats. A callback action is run on the window once Time seconds have passed.
  /// </summary>
  private void FadeShow(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in FadeShow for " + iName + " is null!");
      }
      return;
    }

    Sprt.FadeShow(prms["Object"] as GameObject, (bool)prms["State"], (float)prms["Alpha"], (float)prms["Time"]);
    string callbackAction = prms["CallbackAction"] as string;
    if(!string.IsNullOrEmpty(callbackAction)){
      StartCoroutine("FadeShowCor", prms);
    }
  }

  /// <summary>
  /// WaitForSeconds uses scaled game time and, unlike delayed messages, does not watch Reg.isPause.
  /// </summary>
  private IEnumerator FadeShowCor(Hashtable prms){
    yield return new WaitForSeconds((float)prms["Time"]);
    GetWindowControl(this).CallAction(prms["CallbackAction"] as string);
  }
#endregion

#region ColorShow

  /// <summary>
  /// Latest request wins per object. Example: ColorShow(go, red) then ColorShow(go, blue) in the
  /// same frame: after one frame the first coroutine sees blue ≠ red and does nothing, while the
  /// second animates to blue.
  /// </summary>
  protected void ColorShow(GameObject go, Color clr, float tm){
    if(go == null)
      return;
    StartCoroutine(ColorShowCor(go, clr, tm));
  }

  private IEnumerator ColorShowCor(GameObject go, Color clr, float tm){
    //запоминаем состояние объекта
    if(_colorShowState.ContainsKey(go)){
      _colorShowState[go] = clr;
    }else{
      _colorShowState.Add(go, clr);
    }
    //ждем конца кадра
    yield return null;

    Color currState = _colorShowState[go];
    if(currState == clr){
      //если последнее состояние не отличается от заявленного - это не прервавшаяся анимация - идем дальше
      Sprt.AnimateColor(go, clr, tm);
    }
  }
#endregion

#region iTween

  /// <summary>
  /// The iTweenParams table comes from the parsed message and is changed in place, so the callback
  /// keys stay in it for later calls. iTween sends the oncomplete method name to the window's
  /// GameObject, so the window's own CallbackITween runs the named action.
  /// </summary>
  private Hashtable GetiTweenParams(Hashtable prms){
    Hashtable iTweenParams = prms["iTweenParams"] as Hashtable;
    if(iTweenParams == null){
      iTweenParams = new Hashtable();
    }
    string callbackAction = prms["CallbackAction"] as string;
    if(!string.IsNullOrEmpty(callbackAction)){
      iTweenParams.AddEx("oncomplete", "CallbackITween");
      iTweenParams.AddEx("oncompletetarget", GetWindowControl().gameObject);
      iTweenParams.AddEx("oncompleteparams", callbackAction);
    }
    return iTweenParams;
  }

  /// <summary>
  /// Reached by name through iTween's oncomplete on the window object, so this runs the action on
  /// the window control.
  /// </summary>
  private void CallbackITween(string callbackAction){
    CallAction(callbackAction);
  }

  /// <summary>
  /// The target is the Object entry or, when that is null, the child ObjName under Owner.
  /// iTweenMetod chooses the iTween call.
  /// </summary>
  private void CalliTween(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in CalliTween for " + iName + " is null!");
      }
      return;
    }

    GameObject goObject = prms["Object"] as GameObject;
    if(goObject == null){
      GameObject goOwner = prms["Owner"] as GameObject;
      string objName = prms["ObjName"] as string;
      goObject = FindChildGO(goOwner, objName);
      if(goObject == null){
        if(Stat.isDebug){
          Debug.LogWarning("paramHash[Object] in CalliTween for " + iName + " is null!");
        }
        return;
      }
    }
    string action = prms["iTweenMetod"] as string;
    Hashtable iTweenParams = GetiTweenParams(prms);
    CalliTween(goObject, action, iTweenParams);
  }

  /// <summary>
  /// AnchorX and AnchorY are unboxed as ints. The tween runs on the object returned by
  /// Sprt.CreateAnchor, not on the object itself. The StopAnchor cases expect that anchor to be the
  /// object's parent, named "&lt;object&gt;_Anchor".
  /// </summary>
  private void CalliTweenAnchor(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in CalliTweenAnchor for " + iName + " is null!");
      }
      return;
    }

    GameObject goObject = prms["Object"] as GameObject;
    if(goObject == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Object] in CalliTweenAnchor for " + iName + " is null!");
      }
      return;
    }
    string action = prms["iTweenMetod"] as string;
    GameObject anchor = Sprt.CreateAnchor(goObject, new Vector2((int)prms["AnchorX"], (int)prms["AnchorY"]));
    Hashtable iTweenParams = GetiTweenParams(prms);
    CalliTween(anchor, action, iTweenParams);
  }

  /// <summary>
  /// Unknown method names fall through the switch and do nothing. The StopByName variants take the
  /// tween name from the "name" key.
  /// </summary>
  private void CalliTween(GameObject go, string method, Hashtable iTweenParams) {
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("GO in CalliTween for " + iName + " is null!");
      }
      return;
    }

    switch (method) {
      case "RotateBy":
        iTween.RotateBy(go, iTweenParams);
        break;
      case "RotateFrom":
        iTween.RotateFrom(go, iTweenParams);
        break;
      case "RotateTo":
        iTween.RotateTo(go, iTweenParams);
        break;
      case "RotateAdd":
        iTween.RotateAdd(go, iTweenParams);
        break;
      case "MoveTo":
        iTween.MoveTo(go, iTweenParams);
        break;
      case "MoveFrom":
        iTween.MoveFrom(go, iTweenParams);
        break;
      case "MoveBy":
        iTween.MoveBy(go, iTweenParams);
        break;
      case "MoveAdd":
        iTween.MoveAdd(go, iTweenParams);
        break;
      case "ScaleTo":
        iTween.ScaleTo(go, iTweenParams);
        break;
      case "ScaleFrom":
        iTween.ScaleFrom(go, iTweenParams);
        break;
      case "ScaleBy":
        iTween.ScaleBy(go, iTweenParams);
        break;
      case "ScaleAdd":
        iTween.ScaleAdd(go, iTweenParams);
        break;
      case "Stop":
        iTween.Stop(go);
        break;
      case "StopByName":
        string iTweenName = iTweenParams["name"] as string;
        iTween.StopByName(go, iTweenName);
        break;

      //для случаев остановки iTween на GO, имеющем родительский Анкер
      case "StopAnchor":
// Stops only when the parent follows the anchor naming. Example: object "Door" under "Door_Anchor"
// stops the parent's tweens; under any other parent nothing happens.
if(go.transform.parent != null && go.transform.parent.name == go.name + "_Anchor"){
        iTween.Stop(go.transform.parent.gameObject);
  }
        break;
      case "StopByNameAnchor":
        iTweenName = iTweenParams["name"] as string;
if(go.transform.parent != null && go.transform.parent.name == go.name + "_Anchor"){
        iTween.StopByName(go.transform.parent.gameObject, iTweenName);
  }
        break;
    }
  }


  /// <summary>
  /// Applies one iTween call to each listed object. The method name comes from the pairs' "metod"
  /// key, and the whole pairs table, including "metod", is passed as the iTween arguments. Object,
  /// iTweenMetod and iTweenParams are written into the cached table, so they stay there after this
  /// call.
  /// </summary>
  private void iTweenGroup(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in iTweenGroup for " + iName + " is null!");
      }
      return;
    }

    GameObject[] objs = prms["ObjectList"] as GameObject[];
    if(objs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ObjectList] in iTweenGroup for " + iName + " is null!");
      }
      return;
    }
    if(objs.Length == 0){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ObjectList].Length = 0 in iTweenGroup for " + iName);
      }
      return;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs] in iTweenGroup for " + iName + " is null!");
      }
      return;
    }
    string action = prmsPairs["metod"] as string;
    if(string.IsNullOrEmpty(action)) {
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs][metod] in iTweenGroup for " + iName + " is empty or null!");
      }
      return;
    }
    prms.AddEx("iTweenMetod", action);

    prms.AddEx("iTweenParams", prmsPairs);

    for(int i=0; i<objs.Length; i++){
      prms.AddEx("Object", objs[i]);
      CalliTween(prms);
    }
  }
#endregion

#region Do

#region PlugParticlesChild
  /// <summary>
  /// The particle child is attached to the message sender's GameObject, not to this control's.
  /// AnchorX and AnchorY give its local position and are unboxed as ints.
  /// </summary>
  private void PlugParticlesChild(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PlugParticlesChild for " + iName + " is null!");
      }
      return;
    }
    BaseControl sender = (BaseControl)prms["Sender"];
    CreateChild(sender.gameObject, new Vector2((int)prms["AnchorX"], (int)prms["AnchorY"]), prms);
  }

  /// <summary>
  /// Removes the particle child from the sender's GameObject, using the same name and anchor keys
  /// that PlugParticlesChild used.
  /// </summary>
  private void UnplugParticlesChild(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in UnplugParticlesChild for " + iName + " is null!");
      }
      return;
    }
    BaseControl sender = (BaseControl)prms["Sender"];
    DestroyChild(sender.gameObject, prms);
  }

  /// <summary>
  /// The prefab name is the child name up to its first underscore. Example: "Sparks_2" loads
  /// Resources/Particles/Sparks, and the child is named "Sparks_2". The reuse check looks only at
  /// direct children of go, while DestroyChild also searches under the anchor. Returns the new or
  /// existing child, or null when it is skipped or the prefab is missing.
  /// </summary>
  private GameObject CreateChild(GameObject go, Vector2 pos, Hashtable hash) {
    Hashtable iTweenParams = hash["iTweenParams"] as Hashtable;
    string childName = iTweenParams["name"] as string;
    string anchorName = iTweenParams["owner"] as string;
    string goName = childName.Split("_"[0])[0];
    int diff = Reg.Get<int>("PLAYER", "Difficulty");
    // StarOne and StarMany particles are created only at difficulty 0; at any other difficulty
    // nothing is created and null is returned.
    if(diff != 0 && (goName == "StarOne" || goName == "StarMany"))
      return null;

    Transform findChild = go.transform.Find(childName);
    GameObject child;
    if(findChild == null){
      GameObject resObj = Resources.Load("Particles/" + goName) as GameObject;
      if(resObj == null){
        if(Stat.isDebug){
          Debug.LogWarning("Resources/Particles/" + goName + " not found!");
        }
        return null;
      }
      child = Instantiate(resObj) as GameObject;
      child.name = childName;
      if(!string.IsNullOrEmpty(anchorName)){
        Transform anchor = go.transform.Find(anchorName);
        if(anchor != null){
          child.transform.parent = anchor;
        }
      }
      if(child.transform.parent == null){
        child.transform.parent = go.transform;
      }
      // "z" must be stored as a float. Without it, the child sits at z = -5 in its parent's space.
      if(iTweenParams.ContainsKey("z")){
        child.transform.localPosition = new Vector3(pos.x, pos.y, (float)iTweenParams["z"]);
      }else{
        child.transform.localPosition = new Vector3(pos.x, pos.y, -5f);
      }
      // Only the presence of "prewarmTime" matters; its value is never read. The emitter is taken
      // from the child's first child.
      if(iTweenParams.ContainsKey("prewarmTime")){
        ParticleEmitter pe = child.transform.GetChild(0).GetComponent<ParticleEmitter>();
        if(pe != null){
          StartCoroutine(PreWarm(pe));
        }
      }

      // A component named like the prefab is configured with the same parameter table, if the
      // instance has one.
      Do m = child.GetComponent(goName) as Do;
      if(m != null){
        m.Parse(iTweenParams);
      }
    }else{
      child = findChild.gameObject;
    }

    return child;
  }
  //прогонка частиц несколько кадров подряд, чтобы система частиц сразу выглядела уже запущенной
  private IEnumerator PreWarm(ParticleEmitter pe){
    // Eight simulation steps of 0.3 s, one per frame, advance the emitter 2.4 s over eight frames.
    for(int it=0; it<8; it++){
      pe.Simulate(0.3f);
      yield return null;
    }
  }
  /// <summary>
  /// With waitForDie true, emission stops and WaitAndDestroy removes the child after the longest
  /// particle energy, so visible particles finish. Otherwise the child is destroyed at once. A
  /// missing child is ignored.
  /// </summary>
  private void DestroyChild(GameObject go, Hashtable hash) {
    Hashtable iTweenParams = hash["iTweenParams"] as Hashtable;
    string childName = iTweenParams["name"] as string;
    string anchorName = iTweenParams["owner"] as string;
    bool exiting = false;
    if(iTweenParams.Contains("waitForDie")){
      exiting = (bool) iTweenParams["waitForDie"];
    }
    Transform child = go.transform.Find(childName);
    if(child == null && !string.IsNullOrEmpty(anchorName)){
      Transform anchor = go.transform.Find(anchorName);
      if(anchor != null){
        child = anchor.Find(childName);
      }
    }
    if(child != null){
      if(!exiting){
        Destroy(child.gameObject);
      }else{
        child.gameObject.StopParticlesEmit();
        WaitAndDestroy wad = child.gameObject.AddComponent<WaitAndDestroy>();
        wad.waitTime = child.gameObject.GetParticlesMaxEnergy();
      }
    }
  }
#endregion

#region Plug

  /// <summary>
  /// Adds a Do script by type name to the target object. The order is SetCallback, then Parse, then
  /// Init, so the callback and parameters are in place before the script starts. The callback is
  /// set only when a window control exists.
  /// </summary>
  private void Plug(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in Plug for " + iName + " is null!");
      }
      return;
    }
    GameObject go = prms["Object"] as GameObject;
    if(go == null){
      GameObject goOwner = prms["Owner"] as GameObject;
      string objName = prms["ObjName"] as string;
      go = FindChildGO(goOwner, objName);
      if(go == null){
        if(Stat.isDebug){
          Debug.LogWarning("paramHash[Object] in Plug for " + iName + " is null!");
        }
        return;
      }
    }
    string callbackAction = prms["CallbackAction"] as string;
    Hashtable plugParams = prms["Params"] as Hashtable;
    string scriptName = prms["Script"] as string;
    Do script = go.AddComponent(scriptName) as Do;
    if(script != null){
      if(!string.IsNullOrEmpty(callbackAction)){
        BaseWindowControl wndCtrl = GetWindowControl();
        if(wndCtrl != null){
          script.SetCallback(wndCtrl, callbackAction);
        }
      }
      script.Parse(plugParams);
      script.Init();
    }else if(Stat.isDebug){
      Debug.LogWarning("Component: " + prms["Script"] + " in Plug for go: " + go.name + " Control: " + iName + " not found!");
    }
  }

  /// <summary>
  /// Only calls Kill on the script. Removing the component is left to the script itself.
  /// </summary>
  private void Unplug(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in Unplug for " + iName + " is null!");
      }
      return;
    }
    GameObject go = prms["Object"] as GameObject;
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Object] in Unplug for " + iName + " is null!");
      }
      return;
    }
    Do script = go.GetComponent(prms["Script"] as string) as Do;
    if(script != null){
      script.Kill();
    }
  }

  /// <summary>
  /// Adds the named component to this control's own GameObject, unlike PlugComponentOn, which
  /// targets a given object.
  /// </summary>
  private void PlugComponent(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PlugComponent for " + iName + " is null!");
      }
      return;
    }
    string strParam1 = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(string.IsNullOrEmpty(strParam1)){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[StringParameter1] in PlugComponent for " + iName + " is null or empty!");
      }
      return;
    }
    Component comp = gameObject.AddComponent(strParam1);
    if (comp == null) 
   {
      if(Stat.isDebug){
        Debug.LogWarning(strParam1 + " not plugged to object " + gameObject.name, gameObject);
      }
    }
  }

  /// <summary>
  /// The string is compared case-insensitively: "true" activates and "false" deactivates the object
  /// and its children. Any other value does nothing.
  /// </summary>
  private void EnableWithChilds(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      return;
    }
    GameObject go = CfgRequiredVal<GameObject>(iName, prms, "Object");
    string param = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(go != null){
      if(param.ToLower() == "true")
        go.SetActiveRecursively(true);
      if(param.ToLower() == "false")
        go.SetActiveRecursively(false);
    }else{
      if(Stat.isDebug){
        Debug.LogError("EnableWithChilds in location:" + iName + " object:" + prms["Object"] + " not found!");
      }
    }
  }

  /// <summary>
  /// Toggles every MeshRenderer below the object, including inactive ones. Any value other than
  /// "true" (case-insensitive) hides them.
  /// </summary>
  private void ShowWithChilds(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      return;
    }
    GameObject go = CfgRequiredVal<GameObject>(iName, prms, "Object");
    string param = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(go != null){
      bool vis = param.ToLower() == "true";
      MeshRenderer[] rendrs = go.GetComponentsInChildren<MeshRenderer>(true);

      foreach(MeshRenderer rendr in rendrs){
        rendr.enabled = vis;
      }
    }else{
      if(Stat.isDebug){
        Debug.LogError("Location:" + iName + " object:" + prms["Object"] + " not found!");
      }
    }
  }

  /// <summary>
  /// Adds the named component to the Object from the parameters rather than to this control's
  /// GameObject.
  /// </summary>
  private void PlugComponentOn(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PlugComponentOn for " + iName + " is null!");
      }
      return;
    }
    GameObject go = CfgRequiredVal<GameObject>(iName, prms, "Object");
    string strParam1 = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(string.IsNullOrEmpty(strParam1)){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[StringParameter1] in PlugComponentOn for " + iName + " is null or empty!");
      }
      return;
    }
    go.AddComponent(strParam1);
  }
#endregion

#region Flashing

  /// <summary>
  /// Замигивание объекта с заданой частотой с посылкой события с восходящим фронтом
  /// </summary>
  private void Flashing(object paramHash) {
    // If the object already has a Flashing component, nothing happens, so a repeated message
    // neither restarts flashing nor changes its time. Without FloatParameter1 the component stays
    // with its own default time and an error is logged.
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in Flashing for " + iName + " is null!");
      }
      return;
    }
    GameObject go = prms["Object"] as GameObject;
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Object] in Flashing for " + iName + " is null!");
      }
      return;
    }
    Flashing flash = go.GetComponent<Flashing>();
    if(flash != null)
      return;

    flash = go.Plug<Flashing>();
    if(prms.Contains("FloatParameter1")){
      flash.flashTime = (float)prms["FloatParameter1"];
    }else{
      if(Stat.isDebug){
        Debug.LogError("For control [" + iName + "] message [Flashing] not contains flashTime parameter");
      }
    }
  }

  /// <summary>
  /// Остановка мигания объекта и уничтожение компонента Flashing
  /// </summary>
  /// <param name="paramHash">Param hash.</param>
  private void StopFlashing(object paramHash) {
    // Calls Stop on the component; any removal of the component is up to Flashing itself.
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in StopFlashing for " + iName + " is null!");
      }
      return;
    }
    GameObject go = prms["Object"] as GameObject;
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Object] in StopFlashing for " + iName + " is null!");
      }
      return;
    }
    Flashing flash = go.GetComponent<Flashing>() as Flashing;
    if(flash != null){
      flash.Stop();
    }
  }
#endregion

#region VertexSwiming

  /// <summary>
  /// Постоянное качание вершин одного gameobject.
  /// </summary>
  private void VertexSwiming(object paramHash) {
    // An empty "name" falls back to the sender's GameObject; otherwise the name is found under the
    // window. An existing VertexSwiming component is left untouched, so new stepTime or swimRadius
    // values do not apply until it is stopped.
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in VertexSwiming for " + iName + " is null!");
      }
      return;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs] in VertexSwiming for " + iName + " is null!");
      }
      return;
    }
    BaseWindowControl wndCtrl = GetWindowControl();
    if(wndCtrl == null){
      return;
    }
    string goName = prmsPairs["name"] as string;
    GameObject go = null;
    if(string.IsNullOrEmpty(goName)){ 
      //бывали случаи, что локация используется в одной истории, в другой же ссылка идет на объект, находящийся на родит.локации
      BaseControl sender = prms["Sender"] as BaseControl;
      if(sender != null){
        go = sender.gameObject;
      }
    }else{
      go = FindChildGO(wndCtrl.gameObject, goName);
    }

    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("GO: " + goName + " in VertexSwiming for Control: " + iName + " not found!");
      }
      return;
    }

    VertexSwiming vSwim = go.GetComponent<VertexSwiming>();
    if(vSwim != null){
      return;
    }
    vSwim = go.Plug<VertexSwiming>();
    if(prmsPairs.Contains("stepTime")){
      vSwim.stepTime = (float)prmsPairs["stepTime"];
    }
    if(prmsPairs.Contains("swimRadius")){
      vSwim.swimRadius = (float)prmsPairs["swimRadius"];
    }
  }

  /// <summary>
  /// Object lookup is the same as in VertexSwiming; here the component is destroyed outright.
  /// </summary>
  private void StopVertexSwiming(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in StopVertexSwiming for " + iName + " is null!");
      }
      return;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs == null){
      return;
    }
    BaseWindowControl wndCtrl = GetWindowControl();
    if(wndCtrl == null){
      return;
    }
    string goName = prmsPairs["name"] as string;
    GameObject go = null;
    if(string.IsNullOrEmpty(goName)){ 
      //бывали случаи, что локация используется в одной истории, в другой же ссылка идет на объект, находящийся на родит.локации
      BaseControl sender = prms["Sender"] as BaseControl;
      if(sender != null){
        go = sender.gameObject;
      }
    }else{
      go = FindChildGO(wndCtrl.gameObject, goName);
    }
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("GO: " + goName + " in StopVertexSwiming for Control: " + iName + " not found!");
      }
      return;
    }

    VertexSwiming vSwim = go.GetComponent<VertexSwiming>();
    if(vSwim != null){
      Destroy(vSwim);
    }
  }


  /// <summary>
  /// Электрическое мигание объектов из массива в разных позициях
  /// </summary>
  private void ElectricFlashingGroup(object paramHash) {
    // The group component lives on the first listed object, and its presence there blocks a second
    // start. Defaults are sparksPos (0,0) and blinkTime 0.01 when the pairs omit them.
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in ElectricFlashingGroup for " + iName + " is null!");
      }
      return;
    }
    GameObject[] objs = prms["ObjectList"] as GameObject[];
    if(objs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ObjectList] in ElectricFlashingGroup for " + iName + " is null!");
      }
      return;
    }
    ElectricFlashingGroup efg = objs[0].GetComponent<ElectricFlashingGroup>();
    if(efg != null){
      return;
    }
    Vector2 sparksPos = ParamFromPairs<Vector2>(prms, "sparksPos", Vector2.zero, iName);
    float blinkTime = ParamFromPairs<float>(prms, "blinkTime", 0.01f, iName);

    efg = objs[0].Plug<ElectricFlashingGroup>();
    efg.objArray = objs;
    efg.sparksPos = sparksPos;
    efg.blinkTime = blinkTime;
  }

  /// <summary>
  /// Object must be the first object of the list used to start the group, since that is where the
  /// component was plugged.
  /// </summary>
  private void StopElectricFlashingGroup(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in StopElectricFlashingGroup for " + iName + " is null!");
      }
      return;
    }
    GameObject go = prms["Object"] as GameObject;
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Object] in StopElectricFlashingGroup for " + iName + " is null!");
      }
      return;
    }
    ElectricFlashingGroup efg = go.GetComponent<ElectricFlashingGroup>() as ElectricFlashingGroup;
    if(efg != null){
      efg.Stop();
    } 
  }
#endregion
#region PutToShared

  ///помещение в Registry*Shared.xml названия окна и действия, чтобы сбрасывать команды, отложенные в других окнах по причине модальности текущего окна
  private void PutToShared(object paramHash) {
    // Both window name and action name must be non-empty strings, or nothing is stored.
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PutToShared for " + iName + " is null!");
      }
      return;
    }
    string param1 = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(string.IsNullOrEmpty(param1))  return;
    string param2 = CfgRequiredVal<string>(iName, prms, "StringParameter2");
    if(string.IsNullOrEmpty(param2))  return;

    PutToShared(param1, param2);
  }

  /// <summary>
  /// сразу после посылки действия, последующие, посылаемые по его окончанию - помещаются в общую память
  /// </summary>
  public static void PutToShared(string windowName, string actionName){    
    // Stores false under the window and action in the shared registry and writes the shared file
    // at once.
    Reg.SetShared<bool>(windowName, actionName, false);
    Plr.SaveShared();
  }

  /// <summary>
  /// Appends the message entry to the window's "DoMessages" list in the shared registry and saves.
  /// The achievement code below uses this to queue ShowAchievements for other windows.
  /// </summary>
  public static void PutMsgToShared(string windowName, Hashtable msgHash){    
    Reg.SetSharedToArray<Hashtable>(windowName, "DoMessages", msgHash);
    Plr.SaveShared();
  }
#endregion

#region AddMoney

  /// <summary>
  /// Needs a ButtonInterfaceControl sender and a float "value" pair. The value is added to both
  /// PLAYER Money and PLAYER MoneyCount. Example: MoneyCount 1600 plus value 30 gives 1630, which
  /// reaches the 1621 threshold, so gameplay20 is granted if it was still false.
  /// </summary>
  private void AddMoney(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    Hashtable paramPairs = prms["ParametersPairs"] as Hashtable;
    if(paramPairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs] in AddMoney for " + iName + " is null!");
      }
      return;
    }

    //кнопка
    ButtonInterfaceControl sender = prms["Sender"] as ButtonInterfaceControl;
    if(sender == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Sender] in AddMoney for " + iName + " is null!");
      }
      return;
    }
    // The sender is stored in the cached pairs table, where AnimateMoneyCor looks for it. The key
    // stays after the first call, so later calls keep the first sender.
    if(!paramPairs.Contains("Sender"))
      paramPairs.Add("Sender", sender);

    float money = 0;
    float totalMoney = 0;
    //сумма для прибавки
    if(!paramPairs.Contains("value")){
      if(Stat.isDebug){
        Debug.LogWarning("AddMoney must contains float <value> param");
      }
      return;
    }

    //начисляем деньги
    money = (float)paramPairs["value"] + Reg.Get<float>("PLAYER", "Money");
    Reg.Set<float>("PLAYER", "Money", money);
    
    totalMoney = (float)paramPairs["value"] + Reg.Get<float>("PLAYER", "MoneyCount");
    Reg.Set<float>("PLAYER", "MoneyCount", totalMoney);
    
    if(totalMoney >= 1621f){
      Hashtable achiev = Reg.Get<Hashtable>("PLAYER", "Achievements");
      if(achiev == null){
        if(Stat.isDebug){
          Debug.LogError("Achievements table not found in Reg PLAYER section", gameObject);
        }
        return;
      }
      string achievement = string.Empty;
      // The achievement must exist as a bool. Once set to true it is never granted again, so the
      // messages are queued only once.
      if((bool)achiev["gameplay20"] == false){
        achievement = "gameplay20";
      }
      if(!string.IsNullOrEmpty(achievement)){
        achiev[achievement] = true;
        Hashtable paramsMsg = new Hashtable();
        paramsMsg.Add("Message", "ShowAchievements");
        paramsMsg.Add("Parameters", achievement);
        PutMsgToShared("PlayerRoom", paramsMsg);
        PutMsgToShared("Console", paramsMsg);
      }
    }
    // The player is saved even when the threshold was not reached, and the coin animation starts
    // afterwards.
    Plr.SaveActive();

    StartCoroutine("AnimateMoneyCor", paramPairs);
  }
#endregion

#region SecretFound

  /// <summary>
  /// Moves each listed secret from SECRETS Order to History. When Order becomes empty, SecretsAll
  /// is granted once: queued for PlayerRoom and sent to Console at once through CallToWindow.
  /// Unknown names only warn. If the achievements table is missing, the method returns before
  /// SaveSecrets and the sound.
  /// </summary>
  private void SecretFound(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in SecretFound for " + iName + " is null!");
      }
      return;
    }

    Hashtable orderHash = Reg.Get<Hashtable>("SECRETS", "Order");
    Hashtable historyHash = Reg.Get<Hashtable>("SECRETS", "History");
    if(historyHash == null){
      historyHash = new Hashtable();
      Reg.Set<Hashtable>("SECRETS", "History", historyHash);
    }
    List<string> groups = prms["StringList"] as List<string>;
    for(int iGr=0; iGr<groups.Count; iGr++){
      if(orderHash.Contains(groups[iGr])){
        historyHash.Add(groups[iGr], orderHash[groups[iGr]]);
        orderHash.Remove(groups[iGr]);
        if(orderHash.Count == 0){
          Hashtable achiev = Reg.Get<Hashtable>("PLAYER", "Achievements");
          if(achiev == null){
            if(Stat.isDebug){
              Debug.LogError("Achievements table not found in Reg PLAYER section", gameObject);
            }
            return;
          }
          string achievement = string.Empty;
          if((bool)achiev["SecretsAll"] == false && orderHash.Count == 0){
            achievement = "SecretsAll";
          }
          if(!string.IsNullOrEmpty(achievement)){
            achiev[achievement] = true;
            Hashtable paramsMsg = new Hashtable();
            paramsMsg.Add("Message", "ShowAchievements");
            paramsMsg.Add("Parameters", achievement);
            PutMsgToShared("PlayerRoom", paramsMsg);
            Hashtable prmsCall = new Hashtable();
            prmsCall.Add("StringParameter1", achievement);
            prmsCall.Add("OriginalMessageHash", paramsMsg);
            BaseWindowControl.CallToWindow("SecretFound", "Console", "ShowAchievements", prmsCall);
          }
          Plr.SaveActive();
        }
      }
      else{
        if(Stat.isDebug){
          Debug.LogWarning("Not found secret " + groups[iGr] + " in Secrets");
        }
      }
    }
    // Secrets are saved and the sound plays on each call, even when none of the listed names were
    // found.
    Plr.SaveSecrets();

    //озвучка открытия секрета
    SoundMgr.PlaySound(null, "SecretFound", false, false, 999f, false);
  }
#endregion

#region Animation
  #region AnimateFrames
  /// <summary>
  /// Animates a copy of the named "object" child, or of the sender button, flying to the purse in
  /// the Console window over "time" seconds (default 3). It optionally fades (default on) and
  /// scales. The original control is disabled first. At 40% of the time the Console's DoPurseOpen
  /// action runs, and the copy is destroyed at the end.
  /// </summary>
  private IEnumerator AnimateMoneyCor(Hashtable paramPairs){
    GameObject goCopy = null;
    GameObject goWindow = GetWindowGO(gameObject);
    GameObject goCons = WindowMgr.GetWindowControl("Console").gameObject;

    BaseMasterInterfaceControl ctrl;
 
    //возможно передали объект для анимации, если нет - найдется в Sender - но это не та, которая стартанула, она стартанула по подкнопке
    if(paramPairs.Contains("object")){
      GameObject goObject = FindChildGO(goWindow, paramPairs["object"] as string);
      //только если есть такой объект
      if(goObject){
        goCopy = Sprt.SafeCopy(goObject, true);
        ctrl = goObject.GetControl<BaseMasterInterfaceControl>();
        ctrl.ChangeEnabled(false, false, false, true, true);
      }

    }
    else if(paramPairs.Contains("Sender")){  
      GameObject  goSender = ((ButtonInterfaceControl)paramPairs["Sender"]).gameObject;
      goCopy = Sprt.SafeCopy(goSender, true);
      ctrl = goSender.GetComponent<BaseMasterInterfaceControl>();
      ctrl.ChangeEnabled(false, false, false, true, true);
    }

    float time = 3f;
    if(paramPairs.Contains("time")){
      time = (float)paramPairs["time"];
    }

    //берем позицию кошелька в окне Console.unity
    Transform tr = FindChildGO(goCons, "border_Left/btn_Purse").transform;
    // Subtracting (0, 0, -100) adds 100 to z. Example: a purse at z = 0 gives a target z of 100.
    Vector3 pos = tr.position - new Vector3(0,0,-100);

    if(goCopy){    
      iTween.MoveTo(goCopy, iTween.Hash("time", time, "position", pos));
    }

    bool fade = true;
    if(paramPairs.Contains("fade")){
      fade = (bool)paramPairs["fade"];
    }
    if(fade && goCopy){    
      Sprt.FadeShow(goCopy, false, 1f, time);
    }

    float scale = 1f;
    if(paramPairs.Contains("scale") && goCopy){    
      scale = (float)paramPairs["scale"];
      iTween.ScaleTo(goCopy, iTween.Hash("time", time, "x", scale, "y", scale));
    }

    // The two waits split the flight 40/60. Example: time 3 opens the purse at 1.2 s and destroys
    // the copy at 3 s.
    yield return new WaitForSeconds(time * 0.4f);

    if(goCons != null){
      BaseWindowControl wndCtrl = goCons.GetComponent<BaseWindowControl>();
      if(wndCtrl != null){
        wndCtrl.CallAction("DoPurseOpen");
      }
    }

    yield return new WaitForSeconds(time * 0.6f);

    if(goCopy){    
      Destroy(goCopy);
    }
  }

  /// <summary>
  /// Reads the pairs with defaults: looptype "none", vertex true, frametime 0.1, changetime -1
  /// (automatic), randomPart (0,0) (no skipping) and randomRange (3,8). StartCoroutine with a name
  /// looks up the coroutine on this component, so corName must name one of the Animate coroutines
  /// below.
  /// </summary>
  private void AnimateFrames(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in AnimateFrames for " + iName + " is null!");
      }
      return;
    }
    GameObject[] objects = prms["ObjectList"] as GameObject[];
    if(objects == null || objects.Length == 0){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ObjectList] in AnimateFrames for " + iName + " is null or empty!");
      }
      return;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs] in AnimateFrames for " + iName + " is null!");
      }
      return;
    }
    string animName = prmsPairs["name"] as string;
    if(string.IsNullOrEmpty(animName)){
      if(Stat.isDebug){
        Debug.LogWarning("paramPairs[name] in AnimateFrames for " + iName + " is null or empty!");
      }
      return;
    }

    string looptype = "none";
    if(prmsPairs.Contains("looptype")){
      looptype = prmsPairs["looptype"] as string;
    }
    if(string.IsNullOrEmpty(looptype)){
      looptype = "none";
    }

    bool vertex = true;
    if(prmsPairs.Contains("vertex")){
      vertex = (bool)prmsPairs["vertex"];
    }

    float frametime = 0.1f;
    if(prmsPairs.Contains("frametime")){
      frametime = (float)prmsPairs["frametime"];
    }

    float changetime = -1f;
    if(prmsPairs.Contains("changetime")){
      changetime = (float)prmsPairs["changetime"];
    }

    Vector2 randomPart = Vector2.zero;
    if(prmsPairs.Contains("randomPart")){
      randomPart = (Vector2)prmsPairs["randomPart"];
    }
    Vector2 randomRange = new Vector2(3,8);
    if(prmsPairs.Contains("randomRange")){
      randomRange = (Vector2)prmsPairs["randomRange"];
    }

    string callbackAction = prms["CallbackAction"] as string;

    AnimParams param = AnimParams.Create(animName, frametime, changetime, looptype, vertex, randomPart, randomRange, objects, callbackAction);
    StartCoroutine(param.corName, param);
  }

  /// <summary>
  /// A negative changetime means automatic: 20% of frametime, capped at 0.03. Examples: frametime
  /// 0.1 gives 0.02; frametime 0.5 gives 0.1, capped to 0.03. A non-negative value is used as
  /// given.
  /// </summary>
  private static float AnimateFrameChangeTime(float frametime, float changetime){
    if(changetime < 0){      //защита от неправильного входного параметра changetime
      float speed_change = frametime * 0.2f;
      if(speed_change > 0.03f)speed_change = 0.03f;
      return speed_change;
    }else{
      return changetime;
    }
  }

  //анимация крест-накрест вперед
  private IEnumerator AnimateFramesCrossfadeForward(AnimParams animParams){
    // The animation is registered by name on the window, so its name is unique across all controls
    // of that window. If the name is already running, the coroutine does nothing, and the running
    // animation is neither restarted nor duplicated.
    if(!GetWindowControl().animateFramesState.ContainsKey(animParams.animationName)){
      GetWindowControl().animateFramesState.Add(animParams.animationName, animParams);

      animParams.frames[0].renderer.enabled = true;
      Sprt.FadeShow(animParams.frames[0], true, 1f, 0, false, false);

      // The stop flag is checked after every wait below. When StopAnimateFramesCor ends the
      // animation this way, that coroutine, not this one, removes the name and kills the
      // parameters.
      yield return null;          //чтобы другие функции выполнились

      //проверка что StopAnimateFramesCor не был вызван внешней функцией
      if(animParams.stop){
        yield break;
      }

      // Example: frametime 0.1 gives tm2 0.02 and tm1 0.08. Four frames take three steps of 0.1 s
      // each, plus a final 0.1 s to show and fade out the last frame.
      float tm2 = AnimateFrameChangeTime(animParams.frametime, animParams.changetime);  //время одновременного перетекания - fadeout - fadein
      float tm1 = animParams.frametime - tm2 ;  //время просто отображения кадра
      int endFrame = animParams.frames.Length - 1;

      //перетекания один шаг
      for(int i = 0; i < endFrame; i++){
        yield return new WaitForSeconds(tm1);

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop){
          yield break;
        }

        Sprt.FadeShow(animParams.frames[i], false, 1f, tm2, false, false);
        Sprt.FadeShow(animParams.frames[i + 1], true, 1f, tm2, false, false);

        yield return new WaitForSeconds(tm2);

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop){
          yield break;
        }
      }

      // The callback runs when the last frame has been shown, before it fades out.
      if(!string.IsNullOrEmpty(animParams.callbackAction)){
        GetWindowControl(this).CallAction(animParams.callbackAction);
      }

      yield return new WaitForSeconds(tm1);

      Sprt.FadeShow(animParams.frames[endFrame], false, 1f, tm2, false, false);

      yield return new WaitForSeconds(tm2);

      // The normal end path: the name is freed, so the same animation can be started again.
      GetWindowControl().animateFramesState.Remove(animParams.animationName);
      animParams.Kill();
      animParams = null;
    }
  }

  //анимация вертекс вперед
  private IEnumerator AnimateFramesVertexForward(AnimParams animParams){
    // Each step morphs the current frame's vertices toward the next over the full frametime, then
    // fades the next frame in during tm2. The previous frame is not faded out separately.
    if(!GetWindowControl().animateFramesState.ContainsKey(animParams.animationName)){
      GetWindowControl().animateFramesState.Add(animParams.animationName, animParams);
      animParams.frames[0].renderer.enabled = true;
      Sprt.FadeShow(animParams.frames[0], true, 1f, 0f, false, false);

      yield return null;          //чтобы другие функции выполнились

      //проверка что StopAnimateFramesCor не был вызван внешней функцией
      if(animParams.stop){
        yield break;
      }

      float tm2 = AnimateFrameChangeTime(animParams.frametime, animParams.changetime); //время одновременного исчезновения всего кадра и появления целиком следующего
      float tm1 = animParams.frametime - tm2; //время отображения кадра без изменения
      int endFrame = animParams.frames.Length - 1;
      for(int i = 0; i < endFrame; i++){
        Sprt.VertexTo(animParams.frames[i], animParams.frames[i + 1], animParams.frametime);  //scene vertex movement

        yield return new WaitForSeconds(tm1);  //wait until vertex movement complete

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop){
          yield break;
        }

        Sprt.FadeShow(animParams.frames[i + 1], true, 1f, tm2, false, false);  //turn next frame on

        yield return new WaitForSeconds(tm2);  //wait for fade

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop){
          yield break;
        }
      }

      if(!string.IsNullOrEmpty(animParams.callbackAction)){
        GetWindowControl(this).CallAction(animParams.callbackAction);
      }

      yield return new WaitForSeconds(tm1);

      Sprt.FadeShow(animParams.frames[endFrame], false, 1f, tm2, false, false);  //turn last frame off

      yield return new WaitForSeconds(tm2);

      GetWindowControl().animateFramesState.Remove(animParams.animationName);
      animParams.Kill();
      animParams = null;
    }
  }
  #endregion

  //крест-накрест вперед назад
  private IEnumerator AnimateFramesCrossfadePingPong(AnimParams animParams){
    // Loops forward and back while this component is enabled and not stopped. Example with frames
    // 0,1,2: 0→1→2→1→0→1… Each end frame is shown once per turn.
    if(!GetWindowControl().animateFramesState.ContainsKey(animParams.animationName)){
      GetWindowControl().animateFramesState.Add(animParams.animationName, animParams);

      animParams.frames[0].renderer.enabled = true;
      Sprt.FadeShow(animParams.frames[0], true, 1f, 0, false, false);

      yield return null;          //чтобы другие функции выполнились

      //проверка что StopAnimateFramesCor не был вызван внешней функцией
      if(animParams.stop)
        yield break;

      float tm2 = AnimateFrameChangeTime(animParams.frametime, animParams.changetime);  //время одновременного перетекания - fadeout - fadein
      float tm1 = animParams.frametime - tm2 ;  //время просто отображения кадра
      int endFrame = animParams.frames.Length - 1;

      while(enabled && !animParams.stop){
        //перетекания вперед
        for(int i = 0; i < endFrame; i++){
          yield return new WaitForSeconds(tm1);

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;

          Sprt.FadeShow(animParams.frames[i], false, 1f, tm2, false, false);
          Sprt.FadeShow(animParams.frames[i + 1], true, 1f, tm2, false, false);

          yield return new WaitForSeconds(tm2);

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;
         }

        //перетекания назад
        for(int i = endFrame; i > 0; i--){
          yield return new WaitForSeconds(tm1);

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;

          Sprt.FadeShow(animParams.frames[i], false, 1f, tm2, false, false);
          Sprt.FadeShow(animParams.frames[i - 1], true, 1f, tm2, false, false);

          yield return new WaitForSeconds(tm2);

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;
        }
      }

      GetWindowControl().animateFramesState.Remove(animParams.animationName);
      animParams.Kill();
      animParams = null;
    }
  }

  //вертекс вперед назад
  private IEnumerator AnimateFramesVertexPingPong(AnimParams animParams){
    // Vertex version of ping-pong. The backward pass waits frametime - tm2, which equals tm1, the
    // same wait as the forward pass.
    if(!GetWindowControl().animateFramesState.ContainsKey(animParams.animationName)){
      GetWindowControl().animateFramesState.Add(animParams.animationName, animParams);

      animParams.frames[0].renderer.enabled = true;
      Sprt.FadeShow(animParams.frames[0], true, 1f, 0f, false, false);

      yield return null;          //чтобы другие функции выполнились

      //проверка что StopAnimateFramesCor не был вызван внешней функцией
      if(animParams.stop)
        yield break;

      float tm2 = AnimateFrameChangeTime(animParams.frametime, animParams.changetime);  //время одновременного исчезновения всего кадра и появления целиком следующего
      float tm1 = animParams.frametime - tm2 ;  //время просто отображения кадра
      int endFrame = animParams.frames.Length - 1;

      while(enabled && !animParams.stop){
        for(int i = 0; i < endFrame; i++){
          Sprt.VertexTo(animParams.frames[i], animParams.frames[i + 1], animParams.frametime);  //scene vertex movement

          yield return new WaitForSeconds(tm1);  //wait until vertex movement complete

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;

          Sprt.FadeShow(animParams.frames[i + 1], true, 1f, tm2, false, false);  //turn next frame on

          yield return new WaitForSeconds(tm2);  //wait for fade

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;
        }

        for(int i = endFrame; i > 0; i--){
          Sprt.VertexTo(animParams.frames[i], animParams.frames[i - 1], animParams.frametime);  //scene vertex movement

          yield return new WaitForSeconds(animParams.frametime - tm2);  //wait until vertex movement complete

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;

          Sprt.FadeShow(animParams.frames[i - 1], true, 1f, tm2, false, false);  //turn previous frame on

          yield return new WaitForSeconds(tm2);  //wait for fade

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;
        }
      }

      GetWindowControl().animateFramesState.Remove(animParams.animationName);
      animParams.Kill();
      animParams = null;
    }
  }

  /////////////////////////////////// цикличная зацикленная анимация ///////////////////////////////////
  private IEnumerator AnimateFramesCrossfadeLoop(AnimParams animParams){
    // Endless forward crossfade that returns to frame 0 after each pass. With randomPart (x, y), a
    // pass jumps from frame x-1 to index y, except on the cycle counted as randomCycle, which
    // plays in full. Example: 8 frames, randomPart (3,6): cycle 0 shows 0,1,2,7; cycle 1 shows
    // 0…7.
    if(!GetWindowControl().animateFramesState.ContainsKey(animParams.animationName)){
      GetWindowControl().animateFramesState.Add(animParams.animationName, animParams);

      animParams.frames[0].renderer.enabled = true;
      Sprt.FadeShow(animParams.frames[0], true, 1f, 0f, false, false);

      yield return null;          //чтобы другие функции выполнились

      //проверка что StopAnimateFramesCor не был вызван внешней функцией
      if(animParams.stop)
        yield break;

      float tm2 = AnimateFrameChangeTime(animParams.frametime, animParams.changetime);  //время одновременного перетекания - fadeout - fadein
      float tm1 = animParams.frametime - tm2 ;  //время просто отображения кадра
      int endFrame = animParams.frames.Length - 1;

      int randomCycle = 1;
      int currCycle   = 0;
      // Both bounds are truncated to ints. UnityEngine.Random.Range with ints excludes the
      // maximum, so the default (3,8) schedules the next full pass 3 to 7 cycles later.
      int randomRangeMin = (int)animParams.randomRange.x;
      int randomRangeMax = (int)animParams.randomRange.y;
      while(enabled && !animParams.stop){
        //перетекания вперед
        int i = 0;
        int iFade = 0;
        while(i < endFrame){
          yield return new WaitForSeconds(tm1);

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;

          Sprt.FadeShow(animParams.frames[iFade], false, 1f, tm2, false, false);

          // Skipping is checked only at the frame just before randomPart.x. On a cycle equal to
          // randomCycle, the next full cycle is scheduled instead of jumping.
          if(animParams.randomPart != Vector2.zero && i == ((int)animParams.randomPart.x - 1)){
            //случайным образом пропускаем кадры
            if(currCycle != randomCycle){
              i =(int)animParams.randomPart.y;
            }else{
              randomCycle = currCycle + UnityEngine.Random.Range(randomRangeMin, randomRangeMax);
            }
          }

          // If the jump puts i at or past the last index, no further frame is shown in this pass,
          // and the closing crossfade goes from the faded frame back to frame 0.
          if(i < endFrame){
            int iShow = i + 1;
            Sprt.FadeShow(animParams.frames[iShow], true, 1f, tm2, false, false);
            iFade = iShow;

            yield return new WaitForSeconds(tm2);

            //проверка что StopAnimateFramesCor не был вызван внешней функцией
            if(animParams.stop)
              yield break;

            i++;
          }
        }
        // The cycle count grows once per pass and is compared with randomCycle at the skip point
        // of the next pass.
        currCycle++;
        yield return new WaitForSeconds(tm1);

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop)
          yield break;

        Sprt.FadeShow(animParams.frames[iFade], false, 1f, tm2, false, false);
        Sprt.FadeShow(animParams.frames[0], true, 1f, tm2, false, false);

        yield return new WaitForSeconds(tm2);

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop)
          yield break;
      }

      GetWindowControl().animateFramesState.Remove(animParams.animationName);
      animParams.Kill();
      animParams = null;
    }
  }

  //вертекс вперед отдельный циклический
  private IEnumerator AnimateFramesVertexLoop(AnimParams animParams){
    // Vertex version of the loop. After the forward morphs, the last frame morphs back to frame 0,
    // and frame 0 fades in to start the next pass.
    if(!GetWindowControl().animateFramesState.ContainsKey(animParams.animationName)){
      GetWindowControl().animateFramesState.Add(animParams.animationName, animParams);

      animParams.frames[0].renderer.enabled = true;
      Sprt.FadeShow(animParams.frames[0], true, 1f, 0f, false, false);

      yield return null;          //чтобы другие функции выполнились

      //проверка что StopAnimateFramesCor не был вызван внешней функцией
      if(animParams.stop)
        yield break;

      float tm2 = AnimateFrameChangeTime(animParams.frametime, animParams.changetime);  //время одновременного исчезновения всего кадра и появления целиком следующего
      float tm1 = animParams.frametime - tm2 ;  //время просто отображения кадра
      int endFrame = animParams.frames.Length - 1;

      while(enabled && !animParams.stop){
        //перетекания вперед ограниченное
        for(int i = 0; i < endFrame; i++){
          Sprt.VertexTo(animParams.frames[i], animParams.frames[i + 1], animParams.frametime);  //scene vertex movement

          yield return new WaitForSeconds(tm1);  //wait until vertex movement complete

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;

          Sprt.FadeShow(animParams.frames[i + 1], true, 1f, tm2, false, false);  //turn next frame on

          yield return new WaitForSeconds(tm2);  //wait for fade

          //проверка что StopAnimateFramesCor не был вызван внешней функцией
          if(animParams.stop)
            yield break;
        }

        Sprt.VertexTo(animParams.frames[endFrame], animParams.frames[0], animParams.frametime);  //scene vertex movement

        yield return new WaitForSeconds(tm1);  //wait until vertex movement complete

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop)
          yield break;

        Sprt.FadeShow(animParams.frames[0], true, 1f, tm2, false, false);  //turn first frame on

        yield return new WaitForSeconds(tm2);  //wait for fade

        //проверка что StopAnimateFramesCor не был вызван внешней функцией
        if(animParams.stop)
          yield break;
      }

      GetWindowControl().animateFramesState.Remove(animParams.animationName);
      animParams.Kill();
      animParams = null;
    }
  }

  /////////////////////////////////// остановка анимации ///////////////////////////////////
  private void StopAnimateFrames(object paramHash) {
    // Stops a running animation by the "name" pair. If that name is not registered on the window,
    // nothing happens.
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in StopAnimateFrames for " + iName + " is null!");
      }
      return;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs] in StopAnimateFrames for " + iName + " is null!");
      }
      return;
    }
    string animName = prmsPairs["name"] as string;
    if(string.IsNullOrEmpty(animName)){
      if(Stat.isDebug){
        Debug.LogWarning("paramPairs[name] in StopAnimateFrames for " + iName + " is null or empty!");
      }
      return;
    }
    if(!GetWindowControl().animateFramesState.ContainsKey(animName)){
      return;
    }
    AnimParams param = GetWindowControl().animateFramesState[animName];
    if(param == null){
      return;
    }
    StartCoroutine("StopAnimateFramesCor", param);
  }

  /// <summary>
  /// Code entry point taking the parameters object directly; null is ignored.
  /// </summary>
  protected void StopAnimateFrames(AnimParams animParams){  //вызывается не из PList, а из других скриптов
    if(animParams == null){
      return;
    }
    StartCoroutine("StopAnimateFramesCor", animParams);
  }

  /// <summary>
  /// Setting stop makes the running coroutine exit at its next check. Every wait there is at most
  /// frametime long, so after this frametime wait it has finished. Then all frames are hidden at
  /// once and the name is freed.
  /// </summary>
  private IEnumerator StopAnimateFramesCor(AnimParams animParams){
    animParams.stop = true;
    yield return new WaitForSeconds(animParams.frametime);
    foreach(GameObject frame in animParams.frames){
      Sprt.FadeShow(frame, false, 1f, 0, false, false);
    }
    GetWindowControl().animateFramesState.Remove(animParams.animationName);
    animParams.Kill();
    animParams = null;
  }
#endregion

#region Save
  ///////////////////////////// сохранение locationConfig ///////////////////////////////
  private void SaveLocationConfig(object paramHash) {
    // Message entry for SaveConfig, which saves the window's config.
    SaveConfig();
  }
#endregion

#region Hints
  /// <summary>
  /// The priority is parsed from StringParameter1; empty or non-numeric text gives 0. The sender's
  /// GameObject is added.
  /// </summary>
  private static void AddToHintList(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in AddToHintList is null!");
      }
      return;
    }
    BaseControl sender = (BaseControl)prms["Sender"];
    string strParam1 = prms["StringParameter1"] as string;
    int prior = 0;
    if(!string.IsNullOrEmpty(strParam1)){
      int.TryParse(strParam1, out prior);
    }
    GameObject go = sender.gameObject;
    AddToHintList(go, prior);
  }
  /// <summary>
  /// Inserts or updates the priority for go, so the same object appears only once. It uses the
  /// static table that the first Init created.
  /// </summary>
  public static void AddToHintList(GameObject go, int prior){
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("GO in AddToHintList is null!");
      }
      return;
    }
    if(objectsForHint.ContainsKey(go)){
      objectsForHint[go] = prior;
    }
    else{
      objectsForHint.Add(go, prior);
    }
  }

  /// <summary>
  /// Removes the sender's GameObject from the shared hint table.
  /// </summary>
  private void RemoveFromHintList(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in RemoveFromHintList for " + iName + " is null!");
      }
      return;
    }

    BaseControl sender = (BaseControl)prms["Sender"];
    RemoveFromHintList(sender.gameObject);
  }

  /// <summary>
  /// статически удалить из списка подсветки хинтами
  /// </summary>
  public static void RemoveFromHintList(GameObject go){
    // Dictionary.Remove on an absent key returns false without throwing, so removing twice is
    // harmless.
    if(go == null) return;

    objectsForHint.Remove(go);
  }
#endregion
#region Sounds
  /// <summary>
  /// Prepares the sound on the window with no folder prefix, the same preparation PlaySound gets at
  /// parse time.
  /// </summary>
  private void PrepareSound(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PrepareSound for " + iName + " is null!");
      }
      return;
    }
    BaseWindowControl wndCtrl = GetWindowControl();
    wndCtrl.SoundPrepare(prms, string.Empty);
  }
  /// <summary>
  /// Hands the parameters to the window's VideoPrepare.
  /// </summary>
  private void PrepareVideo(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PrepareVideo for " + iName + " is null!");
      }
      return;
    }
    BaseWindowControl wndCtrl = GetWindowControl();
    wndCtrl.VideoPrepare(prms);
  }

  /// <summary>
  /// Without a usable "Internal" entry, the sound counts as external and gets the window name as
  /// prefix, with an error logged in debug. Example: window "Kitchen" and name "door" give
  /// "Kitchen/door". Volume is clamped to 0..1: 1.5 becomes 1 and -0.2 becomes 0.
  /// </summary>
  private void PlaySound(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PlaySound for " + iName + " is null!");
      }
      return;
    }
    string sndName = prms["Name"] as string;

    BaseWindowControl wnd = GetWindowControl();
    bool intrnl = false;
    if(prms.Contains("Internal") && prms["Internal"] != null){
      intrnl = (bool)prms["Internal"];
    }else if(Stat.isDebug){
      Debug.LogError("WND:" + wnd.iName + ", CTRL: " + iName + " - PlaySound. Not defined parameter Internal.");
    }
    if(!intrnl){
      sndName = wnd.iName + "/" + sndName;
    }

    float volume = (float)prms["Volume"];
    if(volume <= 0f){
      volume = 0f;
    }else if(volume > 1f){
      volume = 1f;
    }

    SoundMgr.PlaySound(prms["Object"] as GameObject, sndName, false, true, volume, false);
  }
  
  /// <summary>
  /// Same as PlaySound, except that a missing "Internal" entry counts as internal, so the name is
  /// used without the window prefix.
  /// </summary>
  private void PlaySoundInt(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PlaySoundInt for " + iName + " is null!");
      }
      return;
    }
    string sndName = prms["Name"] as string;

    BaseWindowControl wnd = GetWindowControl();
    bool intrnl = true;
    if(prms.Contains("Internal") && prms["Internal"] != null){
      intrnl = (bool)prms["Internal"];
    }else if(Stat.isDebug){
      Debug.LogError("WND:" + wnd.iName + ", CTRL: " + iName + " - PlaySoundInt. Not defined parameter Internal.");
    }
    if(!intrnl){
      sndName = wnd.iName + "/" + sndName;
    }

    float volume = (float)prms["Volume"];
    if(volume <= 0f){
      volume = 0f;
    }else if(volume > 1f){
      volume = 1f;
    }

    SoundMgr.PlaySound(prms["Object"] as GameObject, sndName, false, true, volume, false);
  }

  /// <summary>
  /// "Internal" is unboxed directly here, so it must be present. External music gets the "Musics/"
  /// prefix. Looping comes from the "loop" pair and defaults to true.
  /// </summary>
  private void PlayMusic(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PlayMusic for " + iName + " is null!");
      }
      return;
    }
    string sndName = prms["Name"] as string;

    string folder = "Musics";
    bool intrnl = (bool)prms["Internal"];
    if(!intrnl){
      sndName = folder + "/" + sndName;
    }

    float volume = (float)prms["Volume"];
    if(volume <= 0f){
      volume = 0f;
    }else if(volume > 1f){
      volume = 1f;
    }
    
    bool loop = true;
    if(prms.ContainsKey("ParametersPairs")){
      Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
      if(prmsPairs != null && prmsPairs.ContainsKey("loop")){
        loop = (bool)prmsPairs["loop"];
      }
    }
    SoundMgr.PlayMusic(sndName, loop, true, volume);
  }

  /// <summary>
  /// Accepts null parameters; the fade time defaults to 1 unless a "fade" pair gives a float.
  /// </summary>
  private void StopMusic(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    float fade = 1;    //по умолчанию
    if(prms != null && prms.ContainsKey("ParametersPairs")){
      Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
      if(prmsPairs != null && prmsPairs.ContainsKey("fade")){
        fade = (float)prmsPairs["fade"];
      }
    }
    SoundMgr.StopMusicFade(fade, string.Empty);
  }

  /// <summary>
  /// Like PlayMusic, but for the "Ambients/" folder, and without a loop option.
  /// </summary>
  private void PlayAmbient(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in PlayAmbient for " + iName + " is null!");
      }
      return;
    }
    string sndName = prms["Name"] as string;

    string folder = "Ambients";
    bool intrnl = (bool)prms["Internal"];
    if(!intrnl){
      sndName = folder + "/" + sndName;
    }

    float volume = (float)prms["Volume"];
    if(volume <= 0f){
      volume = 0f;
    }else if(volume > 1f){
      volume = 1f;
    }

    SoundMgr.PlayAmbient(sndName, true, true, volume);
  }
#endregion

#region Log
  /// <summary>
  /// Prints only StringParameter1 together with the sender and action, through the debug-gated
  /// LogMessage.
  /// </summary>
  private void Log(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    LogMessage("Log", prms, true);
  }
#endregion

#region Disable
  /// <summary>
  /// Only the renderers are turned off; the objects stay active and keep running their scripts.
  /// </summary>
  private void DisableObjects(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in DisableObjects for " + iName + " is null!");
      }
      return;
    }
    GameObject[] objs = prms["ObjectList"] as GameObject[];
    if(objs == null || objs.Length == 0){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ObjectList] in DisableObjects for " + iName + " is null or empty!");
      }
      return;
    }
    foreach(GameObject go in objs) {
      go.renderer.enabled = false;
    }
  }
#endregion

#region FX
  //add and del GO from resourse Resorces/FX
  private void AddFX(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in AddFX for " + iName + " is null!");
      }
      return;
    }
    BaseControl sender = prms["Sender"] as BaseControl;
    if(sender == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Sender] in AddFX for " + iName + " is null!");
      }
      return;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs] in AddFX for " + iName + " is null!");
      }
      return;
    }


    string prefabName = CfgRequiredVal<string>(sender.iName, prmsPairs, "prefab");
    if(string.IsNullOrEmpty(prefabName)) return;

    if(sender.gameObject.transform.FindChild(prefabName)) return;

    GameObject resObj = Resources.Load("FX/" + prefabName) as GameObject;
    GameObject fx;
    if(resObj != null){
      fx = Instantiate(resObj) as GameObject;
    }else{
      if(Stat.isDebug){
        Debug.LogWarning("Prefab: " + prefabName + " in AddFX for " + iName + " not found!");
      }
      return;
    }

    fx.name = prefabName;
    fx.transform.parent = sender.gameObject.transform;
    Vector3 pos;
    if(prmsPairs.Contains("position")){
      pos = (Vector3)prmsPairs["position"];
    }else{
      pos = Vector3.zero;
    }
    fx.transform.localPosition = pos;
    fx.SetActiveRecursively(true);

    string callbackAction = prms["CallbackAction"] as string;
    if(!string.IsNullOrEmpty(callbackAction)){
      Msg.Call(fx, "SetCallback", callbackAction);
    }
    Msg.Call(fx, "Init");
  }

  /// <summary>
  /// The FX gets a Kill message before Destroy, so it can clean up. A missing child is ignored
  /// silently.
  /// </summary>
  private void DelFX(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in DelFX for " + iName + " is null!");
      }
      return;
    }
    BaseControl sender = prms["Sender"] as BaseControl;
    if(sender == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Sender] in DelFX for " + iName + " is null!");
      }
      return;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[ParametersPairs] in DelFX for " + iName + " is null!");
      }
      return;
    }

    string prefabName = CfgRequiredVal<string>(iName, prmsPairs, "prefab");
    if(string.IsNullOrEmpty(prefabName)){
      if(Stat.isDebug){
        Debug.LogWarning("Prefab: " + prefabName + " in DelFX for " + iName + " is empty!");
      }
      return;
    }

    GameObject fx = FindChildGO(sender.gameObject, prefabName, false);
    if(fx == null){
      return;
    }
    
    Msg.Call(fx, "Kill");
    Destroy(fx);
  }
#endregion

#region Action
  /// <summary>
  /// The action runs on the window control, not on this control. Example: a button's action sending
  /// CallAction with "Open" runs the window's "Open" action.
  /// </summary>
  private void CallAction(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      return;
    }
    string actionName = prms["StringParameter1"] as string;
    if(string.IsNullOrEmpty(actionName)){
      return;
    }
    GetWindowControl(this).CallAction(actionName);
  }
#endregion

#region SafeCopy
  /// <summary>
  /// Builds a display-only duplicate next to the original, keeping only Transform, MeshFilter and
  /// MeshRenderer. Children and other components are destroyed.
  /// </summary>
  private void SafeCopy(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in SafeCopy for " + iName + " is null!");
      }
      return;
    }

    GameObject obj = prms["Object"] as GameObject;
    if(obj == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Object] in SafeCopy for " + iName + " is null!");
      }
      return;
    }
    //создаём копию объекта. Это будет иллюзорный (призрачный) объект (не имеющий компонент, поддерживающих полноту функционала объекта)
    GameObject safeObj = Instantiate(obj) as GameObject;
    safeObj.name = obj.name + "_copy";
    safeObj.transform.parent = obj.transform.parent;
    safeObj.transform.localPosition = obj.transform.localPosition;
    //из него везде, где можно, удаляет дочерние объекты
    var children = safeObj.GetComponentsInChildren<Transform>(true);
    foreach(var child in children){
      if(child != safeObj.transform){
        Destroy(child.gameObject);
      }
    }
    //и компоненты, которые являются потенциально опасными для дубля в "игровом" мире
    var oldComponents = safeObj.GetComponents<Component>();
    foreach(var oldComponent in oldComponents){
      if(oldComponent.GetType() != typeof(Transform)
      && oldComponent.GetType() != typeof(MeshFilter)
      && oldComponent.GetType() != typeof(MeshRenderer)){
        Destroy(oldComponent);
      }
    }
    //но при уничтожении компонентов пропадает связь между MeshRender и MeshFilter - восстанавливаем ее
    MeshFilter filter = safeObj.GetComponent<MeshFilter>();
    // Reading MeshFilter.mesh gives the copy its own mesh instance, separate from the shared mesh
    // of the original.
    if(filter.mesh != null){
      filter.mesh = filter.mesh;
    }
  }
#endregion

#region Sprite

  /// <summary>
  /// A "name" pair, resolved under the window, takes priority over the sender's GameObject.
  /// </summary>
  private void SpriteCut(object paramHash){
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in SpriteCut for " + iName + " is null!");
      }
      return;
    }
    GameObject go = null;
    BaseControl sender = prms["Sender"] as BaseControl;   //если окно охватывает один спрайт - достаточно сендера
    if(sender != null){
      go = sender.gameObject;
    }
    Hashtable prmsPairs = prms["ParametersPairs"] as Hashtable;
    if(prmsPairs != null){    //если окно охватывает несколько спрайтов - go передается через ParametersPairs["name"]
      string goName = prmsPairs["name"] as string;
      if(!string.IsNullOrEmpty(goName)){
        BaseWindowControl wcrl = GetWindowControl();
        go = FindChildGO(wcrl.gameObject, goName);
      }
    }
    if(go == null){
      if(Stat.isDebug){
        Debug.LogWarning("GO in SpriteCut for " + iName + " is null!");
      }
      return;
    }
    Sprt.Cut(go); 
  }
#endregion

#region DisableHints

  /// <summary>
  /// Uses "OrderCE" instead of "Order" when Plr.inCE is set. Listed hints move from the order table
  /// into History. Hints already in History are skipped silently, and unknown names only warn.
  /// Hints are saved afterwards.
  /// </summary>
  private void DisableHint(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in DisableHint for " + iName + " is null!");
      }
      return;
    }
    string order = "Order";
    if(Plr.inCE) order += "CE";
    Hashtable orderHash = Reg.Get<Hashtable>("HINTS", order);
    Hashtable historyHash = Reg.Get<Hashtable>("HINTS", "History");
    if(historyHash == null){
      historyHash = new Hashtable();
      Reg.Set<Hashtable>("HINTS", "History", historyHash);
    }
    List<string> groups = prms["StringList"] as List<string>;
    for(int iGr=0; iGr<groups.Count; iGr++){
      if(orderHash.Contains(groups[iGr])){
        historyHash.Add(groups[iGr], orderHash[groups[iGr]]);
        orderHash.Remove(groups[iGr]);
      }
      else if(!historyHash.Contains(groups[iGr])){
        if(Stat.isDebug){
          Debug.LogWarning("Not found hint " + groups[iGr] + " in Hints");
        }
      }
    }
    Plr.SaveHints();
  }
#endregion

#region DisableTasks

  /// <summary>
  /// Same flow as DisableHint, but with ArrayLists, so History records tasks in the order they were
  /// disabled.
  /// </summary>
  private void DisableTask(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in DisableTask for " + iName + " is null!");
      }
      return;
    }
    string order = "Order";
    if(Plr.inCE) order += "CE";
    ArrayList orderHash = Reg.Get<ArrayList>("TASKS", order);
    ArrayList historyHash = Reg.Get<ArrayList>("TASKS", "History");
    if(historyHash == null){
      historyHash = new ArrayList();
      Reg.Set<ArrayList>("TASKS", "History", historyHash);
    }
    List<string> tasks = prms["StringList"] as List<string>;
    for(int iGr=0; iGr<tasks.Count; iGr++){
      if(orderHash.Contains(tasks[iGr])){
        orderHash.Remove(tasks[iGr]);
        historyHash.Add(tasks[iGr]);
      }
      else{
        if(Stat.isDebug){
          Debug.LogWarning("Not found task " + tasks[iGr] + " in Tasks");
        }
      }
    }
    Plr.SaveTasks();
  }
#endregion
#region PauseSound
  /// <summary>
  /// "Params" comes from the pause parser, and "pause" defaults to true when absent.
  /// </summary>
  private void PauseSound(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in FadeShow for " + iName + " is null!");
      }
      return;
    }
    Hashtable pars = prms["Params"] as Hashtable;
    bool pause = true;
    if(pars.Contains("pause")){ 
      pause = (bool)pars["pause"];
    }
    SoundMgr.PauseSound(pause);
  }

  /// <summary>
  /// Sets the global pause flag. Reg.isPause is what delayed messages check, so pausing also
  /// freezes their countdown.
  /// </summary>
  private void SetPause(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in FadeShow for " + iName + " is null!");
      }
      return;
    }
    Hashtable pars = prms["Params"] as Hashtable;
    bool pause = true;
    if(pars.Contains("pause")){ 
      pause = (bool)pars["pause"];
    }
    Reg.SetPause(pause);
  }
#endregion
#region Input
  /// <summary>
  /// Broadcasts without a target and ignores its parameters; StartInput below does the same with
  /// the opposite message.
  /// </summary>
  private void StopInput(object paramHash) {
    
    Msg.Call("StopInputAllow");
  }
  private void StartInput(object paramHash) {   
    
    Msg.Call("StartInputAllow");
  }
#endregion

#region ApplicationQuit
  /// <summary>
  /// Application.Quit has no effect when running inside the Unity editor.
  /// </summary>
  private void ApplicationQuit(object paramHash) { 
if(Stat.isDebug){
    Debug.Log("Application.Quit");
  }
    Application.Quit();
  }
#endregion

#region CallActionByObject
///действие, вызываемое по тому из списка StringList, который лежит в data - sequenceObject (параметр логики чередования действий)
  private void CallActionByObject(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in CallActionByObject for " + iName + " is null!");
      }
      return;
    }
    List<string> params_ = prms["StringList"] as List<string>;
    if(params_ == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[\"StringList\"] in CallActionByObject for " + iName + " is null!");
      }
      return;
    }
    BaseMasterInterfaceControl sender = prms["Sender"] as BaseMasterInterfaceControl;
    if(sender == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[\"Sender\"] in CallActionByObject for " + iName + " is null!");
      }
      return;
    }
    //номер интерфейсного объекта, в свойствах которого указано, что он сработал бы в текущем состоянии монитора
    int workObjectNum = sender.GetWorkObjectNum();
    if(workObjectNum < 0){
      if(Stat.isDebug){
        Debug.LogWarning("Not found worked object number in CallActionByObject for " + iName);
      }
      return;
    }
    string actionName = params_[workObjectNum];
    if(string.IsNullOrEmpty(actionName)){
      if(Stat.isDebug){
        Debug.LogWarning("Not found action name for worked object №" + workObjectNum + " in CallActionByObject for " + iName);
      }
      return;
    }    
    GetWindowControl(this).CallAction(actionName);
  }
#endregion

#region CallActionFor
  /// <summary>
  /// Unlike the message handlers, these run the action on this control, not on the window.
  /// </summary>
  private void CheatsEnable(){
    CallAction("CheatsEnable");
  }

  private void CheatsDisable(){
    CallAction("CheatsDisable");
  }

  /// <summary>
  /// StringParameter1 names the control and StringParameter2 the action; both must be non-empty.
  /// </summary>
  private void CallActionFor(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in CallActionFor for " + iName + " is null!");
      }
      return;
    }
    string ctrlName = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(string.IsNullOrEmpty(ctrlName)){
      if(Stat.isDebug){
        Debug.LogWarning("CallActionFor for " + iName + " not found control name!");
      }
      return;
    }
    string actName = CfgRequiredVal<string>(iName, prms, "StringParameter2");
    if(string.IsNullOrEmpty(actName)){
      if(Stat.isDebug){
        Debug.LogWarning("CallActionFor for " + iName + " not found action name!");
      }
      return;
    }
    CallActionFor(ctrlName, actName);
  }

  //общий метод - для вызова не из message line, а из других методов
  protected void CallActionFor(string ctrlName, string actionName) {
    BaseWindowControl wndCtrl = GetWindowControl();
    if(!wndCtrl.iInterfaceControls.ContainsKey(ctrlName)){
      if(Stat.isDebug){
        Debug.LogWarning("CallActionFor for " + iName + " not found control " + ctrlName);
      }
      return;
    }
    BaseInterfaceControl ctrl = wndCtrl.iInterfaceControls[ctrlName];
    if(ctrl == null){
      if(Stat.isDebug){
        Debug.LogWarning("CallActionFor for " + iName + " found control " + ctrlName + " == null");
      }
      return;
    }
    ctrl.CallAction(actionName);
  }

  /// <summary>
  /// MouseListener.CheckEventFromGO picks a GameObject from the sender's object (or this one) and
  /// the "position" parameter, default zero. The action then runs on the interface control found
  /// there.
  /// </summary>
  private void CallActionForBehind(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in CallActionForBehind for " + iName + " is null!");
      }
      return;
    }
    string actName = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(string.IsNullOrEmpty(actName)){
      if(Stat.isDebug){
        Debug.LogWarning("CallActionForBehind for " + iName + " not found action name!");
      }
      return;
    }
    Hashtable iTweenParams = prms["iTweenParams"] as Hashtable;
    Vector3 pos = Vector3.zero;
    if(iTweenParams != null && iTweenParams.Contains("position")){
      pos = (Vector3)iTweenParams["position"];
    }
    BaseControl sender = prms["Sender"] as BaseControl;
    GameObject sen = sender != null ? sender.gameObject : gameObject;
    GameObject go = MouseListener.CheckEventFromGO(sen, pos);
    BaseInterfaceControl ctrl = go.GetControl<BaseInterfaceControl>();
    if(ctrl == null){
      return;
    }
    string ctrlName = ctrl.iName;
    CallActionFor(ctrlName, actName);
  }
#endregion

#region TriggerControl
  /// <summary>
  /// "in" must be a string when present; "val" may be any type. Both stay null when absent, and
  /// both are passed to TriggerControl.Set.
  /// </summary>
  private void SetTrigger(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in SetTrigger for " + iName + " is null!");
      }
      return;
    }
    string ctrlName = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(string.IsNullOrEmpty(ctrlName)){
      if(Stat.isDebug){
        Debug.LogWarning("SetTrigger for " + iName + " not found trigger name!");
      }
      return;
    }
    Hashtable iTweenParams = prms["iTweenParams"] as Hashtable;
    string inValue = null;
    if(iTweenParams != null && iTweenParams.Contains("in")){
      inValue = (string)iTweenParams["in"];
    }
    object val = null;
    if(iTweenParams != null && iTweenParams.Contains("val")){
      val = iTweenParams["val"];
    }
    BaseWindowControl wndCtrl = GetWindowControl();
    if(!wndCtrl.iInterfaceControls.ContainsKey(ctrlName)){
      if(Stat.isDebug){
        Debug.LogWarning("SetTrigger for " + iName + " not found control " + ctrlName);
      }
      return;
    }
    TriggerControl ctrl = wndCtrl.iInterfaceControls[ctrlName] as TriggerControl;
    if(ctrl == null){
      if(Stat.isDebug){
        Debug.LogWarning("SetTrigger for " + iName + " not found trigger " + ctrlName);
      }
      return;
    }
    ctrl.Set(inValue, val);
  }

  /// <summary>
  /// The named control must be a TriggerControl in the window's iInterfaceControls; its Check is
  /// then called.
  /// </summary>
  private void CheckTrigger(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in CheckTrigger for " + iName + " is null!");
      }
      return;
    }
    string ctrlName = CfgRequiredVal<string>(iName, prms, "StringParameter1");
    if(string.IsNullOrEmpty(ctrlName)){
      if(Stat.isDebug){
        Debug.LogWarning("CheckTrigger for " + iName + " not found trigger name!");
      }
      return;
    }
    BaseWindowControl wndCtrl = GetWindowControl();
    if(!wndCtrl.iInterfaceControls.ContainsKey(ctrlName)){
      if(Stat.isDebug){
        Debug.LogWarning("CheckTrigger for " + iName + " not found control " + ctrlName);
      }
      return;
    }
    TriggerControl ctrl = wndCtrl.iInterfaceControls[ctrlName] as TriggerControl;
    if(ctrl == null){
      if(Stat.isDebug){
        Debug.LogWarning("CheckTrigger for " + iName + " not found trigger " + ctrlName);
      }
      return;
    }
    ctrl.Check();
  }
 #endregion

#region SetConfig

  /// <summary>
  /// "Pairs" is the whole ParsePairs result. Convert.ToInt32 rounds to even, so 2.5 stores 2 and
  /// 3.5 stores 4. If both "int" and "bool" are present, both are written and the bool is written
  /// last. The player is saved afterwards.
  /// </summary>
  private void SetConfig(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in SetConfig in window control " + iName + " is null!");
      }
      return;
    }
    Hashtable pairs = prms["Pairs"] as Hashtable;
    if(pairs == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Pairs] in SetConfig in window control " + iName + " is null!");
      }
      return;
    }
    string tableName = pairs["name"] as string;
    if(string.IsNullOrEmpty(tableName)){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Pairs][name] in SetConfig in window control " + iName + " is empty or null!");
      }
      return;
    }
    string paramName = pairs["param"] as string;
    if(string.IsNullOrEmpty(paramName)){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash[Pairs][param] in SetConfig in window control " + iName + " is empty or null!");
      }
      return;
    }
    if(pairs.ContainsKey("int")){
      int val = Convert.ToInt32(pairs["int"]);
      Reg.Set<int>(tableName, paramName, val);
    }
    if(pairs.ContainsKey("bool")){
      object val = pairs["bool"];
      Reg.Set<object>(tableName, paramName, val);
    }
    
    //аналогично сохранению диффикулта
    Plr.SaveActive();
  }
  
  /// <summary>
  /// The file name is relative to the app's "Load" folder and is opened through Application.OpenURL
  /// only if the file exists; otherwise nothing happens.
  /// </summary>
  private void Launch(object paramHash) {
    Hashtable prms = paramHash as Hashtable;
    if(prms == null){
      if(Stat.isDebug){
        Debug.LogWarning("paramHash in Launch in window control " + iName + " is null!");
      }
      return;
    }
    if(prms.Contains("StringParameter1")){
      string param = prms["StringParameter1"] as string;
      
      param = PathUtils.GetAppPath() + "/Load/" + param;
      
      if(System.IO.File.Exists(param)){
        Application.OpenURL(param);
      }
    }
  }

  
#endregion


#endregion

#endregion
}
}
