/*
 * Drives one game window from its config and from messages. DoInit adds the window to the static
 * iWindowControls table under iName and binds a fixed set of message names to handlers; DoKill
 * saves, unbinds the same set and releases sounds, videos, controls and tables. ParseConfig builds
 * scene objects first, then master controls on owner objects, then texts and hints, and restores
 * saved object states last. Handlers toggle controls and change counters, saving into the config's
 * Saved section, and reach other windows through CallToWindow. Hint methods pick a point to show
 * the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
    /// <summary>
    /// Each instance is one window; the static iWindowControls table lets any window reach any
    /// other live window by name, and the per-window tables below hold its controls, texts, hints,
    /// sounds and videos.
    /// </summary>
    public class BaseWindowControl : BaseControl
    {
        // основные параметры
        
        public WindowType iWindowType;                                    // Тип окна
        /// <summary>
        /// Set in ParseConfig to the numeric value of iWindowType, so the order of the WindowType
        /// members decides the level.
        /// </summary>
        public int iDeep;                                                 // Уровень окна
        /// <summary>
        /// Controls keyed by config name; ParseWindowCollider and ParseInterfaceControls fill it,
        /// and most handlers look controls up here and cast them to BaseMasterInterfaceControl.
        /// </summary>
        public Dictionary<string,BaseInterfaceControl> iInterfaceControls;// Ссылки на управляющие объекты окна
        /// <summary>
        /// Child objects named in the TextObjects section, keyed by object name; ParseTexts skips
        /// TextInit for names already present here.
        /// </summary>
        public Dictionary<string,GameObject> iTextObjects;                // Ссылки на объекты с текстом
        
        /// <summary>
        /// Shared by all windows and holds a window only between its DoInit and DoKill, so a
        /// missing key means the window is not live and CallToWindow queues the message instead of
        /// delivering it.
        /// </summary>
        public static Dictionary<string,BaseWindowControl> iWindowControls; // Массив окон
        /// <summary>
        /// Per-window scratch data such as TipsParams, TipsSender and the GOUpperPosList object
        /// list; emptied with ClearRecursive in DoKill.
        /// </summary>
        public Hashtable iInterwindowHash;                                // Реестр сообщений между окнами
        /// <summary>
        /// Jump names without duplicates; GetJumpList hands out a copy.
        /// </summary>
        public List<string> jumpList;                                     // Содержит список джампов
        /// <summary>
        /// Maps a prepared sound name to an int use count; SoundUnprepare unregisters the sound
        /// when its count reaches zero.
        /// </summary>
        public Hashtable soundHash;                                       // Содержит список звуков
        /// <summary>
        /// Same use-count scheme as soundHash, but for video names.
        /// </summary>
        public Hashtable videoHash;                                       // Содержит список видеороликов
        /// <summary>
        /// Controls whose interactivity DisableInteractiveExceptList(List) switched off, kept in
        /// memory only; created on first use, so it may still be null.
        /// </summary>
        public List<BaseMasterInterfaceControl> disabledInteractiveList;  // Содержит список контролов, с которых снят Interactive
        /// <summary>
        /// Hint number mapped to its parsed pair table from the Hints section; only hints that
        /// carry a state entry are stored.
        /// </summary>
        public Hashtable iHints;                                          // Содержит список Hint-ов
        /// <summary>
        /// HintsEx number mapped to its parsed pair table; an entry needs pos and condition keys
        /// before GetPosForHintsEx can choose it.
        /// </summary>
        public Hashtable iHintsEx;                                        // Содержит список дополнительных подсказок
        public WindowState iState;                                        // Текущее его состояние
        /// <summary>
        /// Marker for no position found in the hint methods; a real hint placed exactly at (-1, -1)
        /// cannot be told apart from a failure.
        /// </summary>
        public Vector2 failpos = new Vector2 (-1, -1);
        /// <summary>
        /// Frame-animation state by name; DoKill stops each entry with StopAnimateFrames before
        /// clearing the table.
        /// </summary>
        public Dictionary<string, AnimParams> animateFramesState;         // Содержит состояние смены кадров с помощью очереденого имени спрайта
        
        #region Base proc
        // Инициализирует данные
        protected override void DoInit()
        {
           // The static table is created by the first window to initialise and then shared by all
           // later windows.
           if (iWindowControls == null) {
               iWindowControls = new Dictionary<string,BaseWindowControl>();
           }
           // Dictionary.Add throws ArgumentException if another live window already uses the same
           // iName, so window names must be unique among open windows.
           iWindowControls.Add(iName, this);
           // Every init builds fresh tables, so no state from an earlier life of this object is
           // reused.
           iInterfaceControls = new Dictionary<string,BaseInterfaceControl>();
           iTextObjects = new Dictionary<string,GameObject>();
           iInterwindowHash = new Hashtable();
           jumpList = new List<string>();
           soundHash = new Hashtable();
           videoHash = new Hashtable();
           iHints = new Hashtable();
           iHintsEx = new Hashtable();
           animateFramesState = new Dictionary<string, AnimParams>();
           
           // Each message name maps to the handler of the same name; DoKill removes exactly this
           // set, so a handler added here needs the matching RemoveListener call there.
           Msg.AddListener(gameObject, "ShowWindow", ShowWindow);
           Msg.AddListener(gameObject, "ShowPrevious", ShowPrevious);
           Msg.AddListener(gameObject, "ShowPreviousTwo", ShowPreviousTwo);
           Msg.AddListener(gameObject, "ShowGameplay", ShowGameplay);
           Msg.AddListener(gameObject, "ShowTips", ShowTips);
           Msg.AddListener(gameObject, "HideTips", HideTips);
           Msg.AddListener(gameObject, "HideHint", HideHint);
           Msg.AddListener(gameObject, "HideTipsAndSwitch", HideTipsAndSwitch);
           Msg.AddListener(gameObject, "DisableTips", DisableTips);
           Msg.AddListener(gameObject, "BackScroll", BackScroll);
           Msg.AddListener(gameObject, "CallToWindow", CallToWindow);
           Msg.AddListener(gameObject, "CheckIfEnable", CheckIfEnable);
           Msg.AddListener(gameObject, "CheckIfDisable", CheckIfDisable);
           Msg.AddListener(gameObject, "FoundItem", FoundItem);
           Msg.AddListener(gameObject, "DisableInterface", DisableInterface);
           Msg.AddListener(gameObject, "EnableInterface", EnableInterface);
           Msg.AddListener(gameObject, "DisableInteractive", DisableInteractive);
           Msg.AddListener(gameObject, "EnableInteractive", EnableInteractive);
           Msg.AddListener(gameObject, "EnableInterfaceGroup", EnableInterfaceGroup);
           Msg.AddListener(gameObject, "DisableInterfaceGroup", DisableInterfaceGroup);
           Msg.AddListener(gameObject, "EnableInteractiveGroup", EnableInteractiveGroup);
           Msg.AddListener(gameObject, "DisableInteractiveGroup", DisableInteractiveGroup);
           Msg.AddListener(gameObject, "ChangeObjectState", ChangeObjectState);
           Msg.AddListener(gameObject, "EnableInterfaceNoInteractive", EnableInterfaceNoInteractive);
           Msg.AddListener(gameObject, "WindowAction", WindowAction);
           Msg.AddListener(gameObject, "ShowThoughtLink", ShowThoughtLink);
           Msg.AddListener(gameObject, "DiaryMessageLink", DiaryMessageLink);
           Msg.AddListener(gameObject, "TrophyRoomMessageLink", TrophyRoomMessageLink);
           Msg.AddListener(gameObject, "GameMapMessageLink", GameMapMessageLink);
           Msg.AddListener(gameObject, "AchievementsMessageLink", AchievementsMessageLink);
           Msg.AddListener(gameObject, "CloseDiaryLink", CloseDiaryLink);
           Msg.AddListener(gameObject, "SlideUpInventoryLink", SlideUpInventoryLink);
           Msg.AddListener(gameObject, "StartDialogueLink", StartDialogueLink);
           Msg.AddListener(gameObject, "SetInvConsoleLink", SetInvConsoleLink);
           Msg.AddListener(gameObject, "SetInvPrepareConsoleLink", SetInvPrepareConsoleLink);
           Msg.AddListener(gameObject, "SetDlgConsoleLink", SetDlgConsoleLink);
           Msg.AddListener(gameObject, "SetHOConsoleLink", SetHOConsoleLink);
           Msg.AddListener(gameObject, "SetMGConsoleLink", SetMGConsoleLink);
           Msg.AddListener(gameObject, "SetNoneConsoleLink", SetNoneConsoleLink);
           Msg.AddListener(gameObject, "GrantCountInc", GrantCountInc);
           Msg.AddListener(gameObject, "GrantCountDec", GrantCountDec);
           Msg.AddListener(gameObject, "EnableCountInc", EnableCountInc);
           Msg.AddListener(gameObject, "EnableCountDec", EnableCountDec);
           Msg.AddListener(gameObject, "EnableCountSet", EnableCountSet);
           Msg.AddListener(gameObject, "EnableCountIncTo", EnableCountIncTo);
           Msg.AddListener(gameObject, "EnableCountDecTo", EnableCountDecTo);
           Msg.AddListener(gameObject, "DisableInteractiveExceptList", DisableInteractiveExceptList);
           Msg.AddListener(gameObject, "EnableDisabledInteractive", EnableDisabledInteractive);
           Msg.AddListener(gameObject, "ZeroCountStep", ZeroCountStep);
           Msg.AddListener(gameObject, "ObjectToDiary", ObjectToDiary);
           Msg.AddListener(gameObject, "HideCursorObject", HideCursorObject);
           Msg.AddListener(gameObject, "ShowCursorObject", ShowCursorObject);
           Msg.AddListener(gameObject, "RecoverGOState", RecoverGOState);
           Msg.AddListener(gameObject, "SaveGOState", SaveGOState);
           Msg.AddListener(gameObject, "InitGOState", InitGOState);
           Msg.AddListener(gameObject, "ResetGOState", ResetGOState);
           Msg.AddListener(gameObject, "OpenMoreGamesURL", OpenMoreGamesURL);
           Msg.AddListener(gameObject, "UnloadUnusedAssets", UnloadUnusedAssets);
        }
        // Деинициализирует данные
        protected override void DoKill()
        {
           // SaveConfig runs first, while iConfig and the control tables are still intact.
           SaveConfig();
           // Once removed, CallToWindow no longer delivers to this window and queues messages for
           // it instead.
           iWindowControls.Remove(iName);
           Msg.RemoveListener(gameObject, "ShowWindow", ShowWindow);
           Msg.RemoveListener(gameObject, "ShowPrevious", ShowPrevious);
           Msg.RemoveListener(gameObject, "ShowPreviousTwo", ShowPreviousTwo);
           Msg.RemoveListener(gameObject, "ShowGameplay", ShowGameplay);
           Msg.RemoveListener(gameObject, "ShowTips", ShowTips);
           Msg.RemoveListener(gameObject, "HideTips", HideTips);
           Msg.RemoveListener(gameObject, "HideHint", HideHint);
           Msg.RemoveListener(gameObject, "HideTipsAndSwitch", HideTipsAndSwitch);
           Msg.RemoveListener(gameObject, "DisableTips", DisableTips);
           Msg.RemoveListener(gameObject, "BackScroll", BackScroll);
           Msg.RemoveListener(gameObject, "CallToWindow", CallToWindow);
           Msg.RemoveListener(gameObject, "CheckIfEnable", CheckIfEnable);
           Msg.RemoveListener(gameObject, "CheckIfDisable", CheckIfDisable);
           Msg.RemoveListener(gameObject, "FoundItem", FoundItem);
           Msg.RemoveListener(gameObject, "DisableInterface", DisableInterface);
           Msg.RemoveListener(gameObject, "EnableInterface", EnableInterface);
           Msg.RemoveListener(gameObject, "DisableInteractive", DisableInteractive);
           Msg.RemoveListener(gameObject, "EnableInteractive", EnableInteractive);
           Msg.RemoveListener(gameObject, "EnableInterfaceGroup", EnableInterfaceGroup);
           Msg.RemoveListener(gameObject, "DisableInterfaceGroup", DisableInterfaceGroup);
           Msg.RemoveListener(gameObject, "EnableInteractiveGroup", EnableInteractiveGroup);
           Msg.RemoveListener(gameObject, "DisableInteractiveGroup", DisableInteractiveGroup);
           Msg.RemoveListener(gameObject, "ChangeObjectState", ChangeObjectState);
           Msg.RemoveListener(gameObject, "EnableInterfaceNoInteractive", EnableInterfaceNoInteractive);
           Msg.RemoveListener(gameObject, "WindowAction", WindowAction);
           Msg.RemoveListener(gameObject, "ShowThoughtLink", ShowThoughtLink);
           Msg.RemoveListener(gameObject, "DiaryMessageLink", DiaryMessageLink);
           Msg.RemoveListener(gameObject, "TrophyRoomMessageLink", TrophyRoomMessageLink);
           Msg.RemoveListener(gameObject, "GameMapMessageLink", GameMapMessageLink);
           Msg.RemoveListener(gameObject, "AchievementsMessageLink", AchievementsMessageLink);
           Msg.RemoveListener(gameObject, "CloseDiaryLink", CloseDiaryLink);
           Msg.RemoveListener(gameObject, "SlideUpInventoryLink", SlideUpInventoryLink);
           Msg.RemoveListener(gameObject, "StartDialogueLink", StartDialogueLink);
           Msg.RemoveListener(gameObject, "SetInvConsoleLink", SetInvConsoleLink);
           Msg.RemoveListener(gameObject, "SetInvPrepareConsoleLink", SetInvPrepareConsoleLink);
           Msg.RemoveListener(gameObject, "SetDlgConsoleLink", SetDlgConsoleLink);
           Msg.RemoveListener(gameObject, "SetHOConsoleLink", SetHOConsoleLink);
           Msg.RemoveListener(gameObject, "SetMGConsoleLink", SetMGConsoleLink);
           Msg.RemoveListener(gameObject, "SetNoneConsoleLink", SetNoneConsoleLink);
           Msg.RemoveListener(gameObject, "GrantCountInc", GrantCountInc);
           Msg.RemoveListener(gameObject, "GrantCountDec", GrantCountDec);
           Msg.RemoveListener(gameObject, "EnableCountInc", EnableCountInc);
           Msg.RemoveListener(gameObject, "EnableCountDec", EnableCountDec);
           Msg.RemoveListener(gameObject, "EnableCountSet", EnableCountSet);
           Msg.RemoveListener(gameObject, "EnableCountIncTo", EnableCountIncTo);
           Msg.RemoveListener(gameObject, "EnableCountDecTo", EnableCountDecTo);
           Msg.RemoveListener(gameObject, "DisableInteractiveExceptList", DisableInteractiveExceptList);
           Msg.RemoveListener(gameObject, "EnableDisabledInteractive", EnableDisabledInteractive);
           Msg.RemoveListener(gameObject, "ZeroCountStep", ZeroCountStep);
           Msg.RemoveListener(gameObject, "ObjectToDiary", ObjectToDiary);
           Msg.RemoveListener(gameObject, "HideCursorObject", HideCursorObject);
           Msg.RemoveListener(gameObject, "ShowCursorObject", ShowCursorObject);
           Msg.RemoveListener(gameObject, "RecoverGOState", RecoverGOState);
           Msg.RemoveListener(gameObject, "SaveGOState", SaveGOState);
           Msg.RemoveListener(gameObject, "InitGOState", InitGOState);
           Msg.RemoveListener(gameObject, "ResetGOState", ResetGOState);
           Msg.RemoveListener(gameObject, "OpenMoreGamesURL", OpenMoreGamesURL);
           Msg.RemoveListener(gameObject, "UnloadUnusedAssets", UnloadUnusedAssets);
           jumpList.Clear();
           // The loop walks a clone because SoundUnprepare removes keys from soundHash, and
           // changing a Hashtable while enumerating it throws InvalidOperationException.
           Hashtable soundClone = (Hashtable)soundHash.Clone();
           foreach (string sndName in soundClone.Keys) {
               // Sounds that another live window still lists, and any name containing Musics, stay
               // registered; every other sound has its count lowered.
               if (!CheckSoundUse(sndName) && !sndName.Contains("Musics")) {
                   SoundUnprepare(sndName);
               }
           }
           soundClone.Clear();
           soundHash.Clear();
           // Cloned for the same reason as the sounds: VideoUnprepare can remove keys while the
           // loop runs.
           Hashtable videoClone = (Hashtable)videoHash.Clone();
           foreach (string videoName in videoClone.Keys) {
               // The keys here include internal videos, which VideoUnprepare(Hashtable) never
               // releases, so this is where they are dropped.
               if (!CheckVideoUse(videoName)) {
                   VideoUnprepare(videoName);
               }
           }
           videoClone.Clear();
           videoHash.Clear();
           BaseInterfaceControl ctrl;
           // Every control, including the WindowCollider one, is killed before the table is
           // cleared.
           foreach (string ctrrName in iInterfaceControls.Keys) {
               ctrl = iInterfaceControls[ctrrName];
               if (ctrl != null) {
                   ctrl.Kill();
               }
           }
           iInterfaceControls.Clear();
           iTextObjects.Clear();
           iInterwindowHash.ClearRecursive();
           iHints.ClearRecursive();
           iHintsEx.ClearRecursive();
           // Null when DisableInteractiveExceptList(List) was never called, hence the check.
           if (disabledInteractiveList != null) {
               disabledInteractiveList.Clear();
           }
           // Each running frame animation is stopped before its state is dropped.
           foreach (AnimParams prms in animateFramesState.Values) {
               StopAnimateFrames(prms);
           }
           animateFramesState.Clear();
        }
        // Коллбэк для обработки изменения активности
        protected override void DoChangeAlive(bool state)
        {
           // Base handling runs first, then every non-null control receives the same alive state.
           base.DoChangeAlive(state);
           BaseInterfaceControl ctrl;
           foreach (string ctrlName in iInterfaceControls.Keys) {
               ctrl = iInterfaceControls[ctrlName];
               if (ctrl != null) {
                  ctrl.ChangeAlive(state);
               }
           }
           // BeginInteractive and EndInteractive run after the controls have been switched, so
           // those actions see the new control state.
           if (state) {
               CallAction("BeginInteractive");
           } else {
               CallAction("EndInteractive");
           }
        }
        #endregion
        
        #region Parse proc
        // Разбирает конфигурацию
        protected override void ParseConfig()
        {
           // Получаем тип окна 
           string str = CfgRequiredVal<string>(iName, iConfig, "WindowType");
           // WindowType is required; its text is parsed into the enum.
           iWindowType = str.EnumParse<WindowType>();
           iDeep = (int)iWindowType;
           // Zoom windows, whether by type or by a name containing Zoom, get an invisible back
           // plane at the bundle's far z offset.
           if (CheckZoomScene() || iName.Contains("Zoom")) {
               Sprt.CreateInvisibleBackPlane(gameObject, WindowMgr.bundleFarOffset.z);
           }
           // Получаем CreateObjects
           Hashtable createObjectsHash = CfgOptionalVal<Hashtable>(iConfig, "CreateObjects");
           // Created objects come before InterfaceControls because control owners are looked up by
           // name and may be objects made here.
           ParseCreateObjects(createObjectsHash);
           // Получаем InterfaceControls
           Hashtable interfaceControlsHash = CfgOptionalVal<Hashtable>(iConfig, "InterfaceControls");
           ParseInterfaceControls(interfaceControlsHash);
           // Получаем список TextObjects
           Hashtable textObjectsHash = CfgOptionalVal<Hashtable>(iConfig, "TextObjects");
           // Texts, Hints and HintsEx do not depend on each other; base.ParseConfig runs only
           // after all of them.
           ParseTexts(textObjectsHash);
           // Получаем список Hints
           Hashtable hintsHash = CfgOptionalVal<Hashtable>(iConfig, "Hints");
           ParseHints(hintsHash);
           // Получаем список Hints Ex
           Hashtable hintsExHash = CfgOptionalVal<Hashtable>(iConfig, "HintsEx");
           ParseHintsEx(hintsExHash);
           // Вызываем базовые проц-ы разбора 
           base.ParseConfig();
           // Saved object states are restored last, after every created or copied object exists to
           // be found.
           ParseGOStates();
           ParseOperativeData();
        }
        // Разбор CreateObjects
        private void ParseCreateObjects(Hashtable cfg)
        {
            // A missing CreateObjects section is allowed and creates nothing.
            if (cfg == null)
               return;
            // The sub-sections run in this fixed order; SetParent comes last so it can move
            // objects made by the earlier steps.
            Hashtable hashConfig = CfgOptionalVal<Hashtable>(cfg, "WindowCollider");
            ParseWindowCollider(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "ColliderBack");
            ParseColliderBack(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "EmptyObject");
            ParseEmptyObject(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "CopyObject");
            ParseCopyObject(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "ForegroundCollider");
            ParseForegroundCollider(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "BackgroundCollider");
            ParseBackgroundCollider(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "Text");
            ParseCreateText(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "FX");
            ParseFX(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "CreatePlane");
            ParseCreatePlane(hashConfig);
            hashConfig = CfgOptionalVal<Hashtable>(cfg, "SetParent");
            ParseSetParent(hashConfig);
        }
        // Создание коллайдера для окна
        private void ParseWindowCollider(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            // Without PlaneForCopy no window collider is made.
            string colliderName = CfgOptionalVal<string>(cfg, "PlaneForCopy");
            if (string.IsNullOrEmpty(colliderName)) {
                return;
            }
            // AlphaClick defaults to true and that default is written back into cfg, so later
            // readers find the key present.
            bool clickFlag = true;
            if (cfg.Contains("AlphaClick")) {
                clickFlag = (bool)cfg["AlphaClick"];
            } else {
                cfg.Add("AlphaClick", clickFlag);
            }
            // The collider object is built by Sprt.CreateInvisibleBackDoubler from the child named
            // PlaneForCopy, with 5 as its second argument.
            GameObject planeCollider = Sprt.CreateInvisibleBackDoubler(BaseControl.FindChildGO(gameObject,colliderName), 5f);
            // An existing MouseNointeractiveControl on the collider is reused; otherwise one is
            // added.
            MouseNointeractiveControl mnc = planeCollider.GetComponent<MouseNointeractiveControl>();
            if (mnc == null) {
                mnc = planeCollider.AddComponent<MouseNointeractiveControl>();
            }
            mnc.Init(gameObject, "WindowCollider");
            mnc.alphaClick = clickFlag;
            // Registered under the fixed key WindowCollider; because this runs before
            // ParseInterfaceControls, an InterfaceControls entry with that key is rejected there
            // as a duplicate.
            iInterfaceControls.Add("WindowCollider", mnc);
            // Starts in the window's current alive state instead of waiting for the next
            // DoChangeAlive.
            mnc.ChangeAlive(iAlive);
        }
        // Создание задника - статического объекта заднего плана окна
        private void ParseColliderBack(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            // Rect is required; an empty value, or a string ParseRect cannot turn into a Rect,
            // leaves the window without a new back.
            string cols = CfgRequiredVal<string>(iName, cfg, "Rect");
            if (string.IsNullOrEmpty(cols)) {
                return;
            }
            Hashtable hashRect = BaseActionsParser.ParseRect(cols);
            if (!hashRect.Contains("Rect")) {
                return;
            }
            Rect backRect = (Rect)hashRect["Rect"];
            // An existing collider_back is looked up with false as the third argument and then
            // replaced.
            GameObject backPlane = BaseControl.FindChildGO(gameObject, "collider_back", false);
            if (backPlane != null) {
                // Destroy only takes effect at the end of the frame, so the old object is renamed
                // first; otherwise a lookup of collider_back later in the same frame could still
                // find it.
                backPlane.name = "for_Delete";
                Destroy(backPlane);
            }
            // The back sits at z 10; the position is set again after parenting so that it is
            // relative to the window.
            Vector3 backpos = new Vector3(backRect.x, backRect.y, 10f);
            backPlane = Sprt.Create(backpos, new Vector2(backRect.width, backRect.height));
            backPlane.name = "collider_back";
            backPlane.transform.parent = gameObject.transform;
            backPlane.transform.localPosition = backpos;
        }
        /// <summary>
        /// Each entry needs Name; Parent is optional and names a child of the window.
        /// </summary>
        private void ParseEmptyObject(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable item;
            foreach (string key in cfg.Keys) {
                item = cfg[key] as Hashtable;
                string emptyName = CfgRequiredVal<string>(iName, item, "Name");
                if (string.IsNullOrEmpty(emptyName)) {
                    continue;
                }
                string emptyParent = CfgOptionalVal<string>(item, "Parent");
                CreateEmptyGO(emptyName, emptyParent);
            }
        }
        /// <summary>
        /// With no parent name the empty object hangs directly under the window at local zero;
        /// every new object gets a MeshRenderer.
        /// </summary>
        private void CreateEmptyGO(string objName, string parentName = "")
        {
            if (string.IsNullOrEmpty(parentName)) {
                GameObject empty = new GameObject(objName);
                empty.transform.parent = gameObject.transform;
                empty.transform.localPosition = Vector3.zero;
                empty.AddComponent<MeshRenderer>();
            } else {
                // Transform.FindChild searches only below this window; a missing parent logs in
                // debug builds and creates nothing.
                Transform parentTransform = gameObject.transform.FindChild(parentName);
                if (parentTransform == null) {
                    if (Stat.isDebug) Debug.LogWarning("Parent: " + iName + "/" + parentName + " for create EmptyObject: " + objName + " not found!");
                    return;
                }
                GameObject empty = new GameObject(objName);
                empty.transform.parent = parentTransform;
                empty.transform.localPosition = Vector3.zero;
                empty.AddComponent<MeshRenderer>();
            }
        }
        /// <summary>
        /// Each entry copies the child named From into a new child named Name; entries lacking
        /// either value are skipped.
        /// </summary>
        private void ParseCopyObject(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable item;
            foreach (string key in cfg.Keys) {
                item = cfg[key] as Hashtable;
                string toName = CfgRequiredVal<string>(iName, item, "Name");
                if (string.IsNullOrEmpty(toName)) {
                    continue;
                }
                string fromName = CfgRequiredVal<string>(iName, item, "From");
                if (string.IsNullOrEmpty(fromName)) {
                    continue;
                }
                CopyGO(fromName, toName);
            }
        }
        /// <summary>
        /// Moves existing children under another child of the window, or back to the window root
        /// when Parent is empty; a Parent that cannot be found leaves the object where it was.
        /// </summary>
        private void ParseSetParent(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable item;
            foreach (string key in cfg.Keys) {
                item = cfg[key] as Hashtable;
                string myName = CfgRequiredVal<string>(iName, item, "Name");
                if (string.IsNullOrEmpty(myName)) {
                    continue;
                }
                GameObject myObject = BaseControl.FindChildGO(gameObject, myName);
                if (myObject == null) {
                    continue;
                }
                string parentName = CfgRequiredVal<string>(iName, item, "Parent");
                if (!string.IsNullOrEmpty(parentName)) {
                    GameObject parentObject = BaseControl.FindChildGO(gameObject, parentName);
                    if (parentObject != null) {
                        myObject.transform.parent = parentObject.transform;
                    }
                } else {
                    myObject.transform.parent = gameObject.transform;
                } 
            }
        }
        /// <summary>
        /// Sprt.SafeCopy makes the copy with false as its second argument; a null result creates
        /// nothing.
        /// </summary>
        private void CopyGO(string fromName, string toName)
        {
            GameObject originObject = BaseControl.FindChildGO(gameObject,fromName);
            GameObject copyObject = Sprt.SafeCopy(originObject, false);
            if (copyObject != null) {
                copyObject.name = toName;
                copyObject.transform.parent = gameObject.transform;
                // The copy keeps the original's world x and y and gets a z 5 lower; an original at
                // z 20 gives a copy at z 15.
                copyObject.transform.position = Sprt.ReplaceZ(originObject.transform.position, originObject.transform.position.z - 5f);
                copyObject.Plug<MeshRenderer>();
            }
        }
        /// <summary>
        /// Each entry makes a hidden 1366 by 768 plane at local (512, 384, 0); only its name comes
        /// from config.
        /// </summary>
        private void ParseForegroundCollider(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable item;
            foreach (string key in cfg.Keys) {
                item = cfg[key] as Hashtable;
                string collName = CfgRequiredVal<string>(iName, item, "Name");
                if (string.IsNullOrEmpty(collName)) {
                    continue;
                }
                GameObject fgCol = Sprt.Create(new Vector3(), new Vector2(1366f, 768f));
                fgCol.name = collName;
                fgCol.transform.parent = gameObject.transform;
                fgCol.transform.localPosition = new Vector3(512f,384f,0f);
                fgCol.renderer.enabled = false;
            }
        }
        /// <summary>
        /// Same hidden 1366 by 768 plane as ParseForegroundCollider, but placed at the bundle's far
        /// z offset.
        /// </summary>
        private void ParseBackgroundCollider(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable item;
            foreach (string key in cfg.Keys) {
                item = cfg[key] as Hashtable;
                string collName = CfgRequiredVal<string>(iName, item, "Name");
                if (string.IsNullOrEmpty(collName)) {
                    continue;
                }
                GameObject bgCol = Sprt.Create(new Vector3(), new Vector2(1366f, 768f));
                bgCol.name = collName;
                bgCol.transform.parent = gameObject.transform;
                bgCol.transform.localPosition = new Vector3(512f,384f,WindowMgr.bundleFarOffset.z);
                bgCol.renderer.enabled = false;
            }
        }
        // Создание текста
        private void ParseCreateText(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable attribute;
            foreach (string key in cfg.Keys) {
                attribute = cfg[key] as Hashtable;
                // Name and Parent are both required; Parent is a path below the window resolved
                // with Transform.FindChild.
                string textName = CfgRequiredVal<string>(iName, attribute, "Name");
                string textParent = CfgRequiredVal<string>(iName, attribute, "Parent");
                if (string.IsNullOrEmpty(textName) || string.IsNullOrEmpty(textParent)) {
                    continue;
                }
                Transform parentTransform = gameObject.transform.FindChild(textParent);
                if (parentTransform == null) {
                    if (Stat.isDebug) Debug.LogWarning("Anchor: " + iName + "/" + textParent + " for Text: " + key + " Name: " + textName + " not found!");
                    continue;
                }
                // Prefab defaults to Texts/CreateText.
                string prefabName = CfgOptionalVal<string>(attribute, "Prefab");
                if (string.IsNullOrEmpty(prefabName)) {
                    prefabName = "Texts/CreateText";
                }
                // CreateTextFromPrefab also attaches the font texture that matches the prefab's
                // material.
                GameObject newText = CreateTextFromPrefab(prefabName);
                if (newText == null) {
                    if (Stat.isDebug) Debug.LogWarning("Prefab: " + prefabName + " for text " + key + " not found!");
                    continue;
                }
                newText.name = textName;
                newText.transform.parent = parentTransform;
                // The text object is already created and parented at this point, so a missing Rect
                // leaves it in the scene at the prefab's position with none of the settings below.
                string textRect = CfgRequiredVal<string>(iName, attribute, "Rect");
                if (string.IsNullOrEmpty(textRect)) {
                    if (Stat.isDebug) Debug.LogWarning("Anchor: " + iName + "/" + textParent + " for Text: " + key + " Name: " + textName + " not have Rect!");
                    continue;
                }
                Hashtable hashRect = BaseActionsParser.ParseRect(textRect);
                Rect targetRect = (Rect)hashRect["Rect"];
                // A Z of 0, whether given or absent, becomes 10, so a text cannot be placed at
                // local z 0.
                float textZ = CfgOptionalVal<float>(attribute, "Z");
                if (textZ == 0f) {
                    textZ = 10f;
                }
                Vector3 position = new Vector3(targetRect.x, targetRect.y, textZ);
                newText.transform.localPosition = position;
                // Scale stretches x only, with y and z kept at 1; Scale 0.8 gives a local scale of
                // (0.8, 1, 1).
                float textScale = CfgOptionalVal<float>(attribute, "Scale");
                if (textScale != 0f) {
                    newText.transform.localScale = new Vector3(textScale, 1f, 1f);
                }
                // Angle turns the text about z only.
                float textAngle = CfgOptionalVal<float>(attribute, "Angle");
                if (textAngle != 0f) {
                    newText.transform.localEulerAngles = new Vector3(0f,0f,textAngle);
                }
                SpriteTextMesh textmesh = newText.GetComponent<SpriteTextMesh>();
                // FontMat is loaded from Resources and replaces the material of the mesh's
                // SpriteFont; an asset that does not load keeps the old material.
                string fontmat = CfgOptionalVal<string>(attribute, "FontMat");
                if (!string.IsNullOrEmpty(fontmat)) {
                    Material newMat = Resources.Load(fontmat) as Material;
                    if (newMat != null) {
                        textmesh.SpriteFont.material = newMat;
                    } else {
                        if (Stat.isDebug) Debug.LogWarning("Font material: " + fontmat + " for text " + key + " not found!");
                    }
                }
                float textSize = CfgOptionalVal<float>(attribute, "Size");
                if (textSize != 0f) {
                    textmesh.CharacterSize = textSize;
                }
                // A zero width or height in Rect leaves that bound as the prefab has it; a Rect
                // with width 300 and height 0 sets only the width bound.
                if (targetRect.width != 0) {
                    textmesh.textBoundsWidth = targetRect.width;
                }
                if (targetRect.height != 0) {
                    textmesh.TextBoundsHeight = targetRect.height;
                }
                float letterSpacing = CfgOptionalVal<float>(attribute, "LetterSpacing");
                if (letterSpacing != 0f) {
                    textmesh.LetterSpacing = letterSpacing;
                }
                float textLineSpacing = CfgOptionalVal<float>(attribute, "LineSpacing");
                if (textLineSpacing != 0f) {
                    textmesh.LineSpacing = textLineSpacing;
                }
                // Alignment, Anchor and Color are strings converted by BaseActionsParser and
                // applied only when present.
                string textAlign = CfgOptionalVal<string>(attribute, "Alignment");
                if (!string.IsNullOrEmpty(textAlign)) {
                    textmesh.Alignment = BaseActionsParser.ParseAlignment(textAlign);
                }
                string textAnchor = CfgOptionalVal<string>(attribute, "Anchor");
                if (!string.IsNullOrEmpty(textAnchor)) {
                    textmesh.Anchor = BaseActionsParser.ParseAnchor(textAnchor);
                }
                string textColor = CfgOptionalVal<string>(attribute, "Color");
                if (!string.IsNullOrEmpty(textColor)) {
                    Color newColor = BaseActionsParser.ParseColor(textColor);
                    newText.SpriteTextVertexColor(newColor);
                }
                // MaxSize is applied only when positive, while the other numeric options are
                // applied whenever they are non-zero.
                float maxTextSize = CfgOptionalVal<float>(attribute, "MaxSize");
                if (maxTextSize > 0f) {
                    textmesh.MaxCharacterSize = maxTextSize;
                }
            }
        }
        /// <summary>
        /// Returns null if the prefab does not load; otherwise a new instance whose font texture is
        /// assigned here or handed to WaitFntTexture.
        /// </summary>
        public static GameObject CreateTextFromPrefab(string prefab)
        {
            GameObject textPrefab = Resources.Load(prefab) as GameObject;
            GameObject newText = null;
            if (textPrefab != null) {
                newText = Instantiate(textPrefab) as GameObject;
                if (newText != null) {
                    // The shared material's name selects one of four font textures; any other
                    // material name gets no texture and a debug warning.
                    string material = newText.renderer.sharedMaterial.name;
                    string curTexture = string.Empty;
                    switch (material) {
                        case "FontMaterial1":
                            curTexture = "FontTexture1";
                        break;
                        case "FontMaterial2":
                            curTexture = "FontTexture2";
                        break;
                        case "FontMaterial3":
                            curTexture = "FontTexture3";
                        break;
                        case "FontMaterial4":
                            curTexture = "FontTexture4";
                        break;
                    }
                    if (!string.IsNullOrEmpty(curTexture)) {
                        // If the COMMON section already holds the texture it goes onto the
                        // renderer's own material; otherwise WaitFntTexture is attached and given
                        // the texture name.
                        if (Reg.Cont("COMMON", curTexture)) {
                            newText.renderer.material.mainTexture = Reg.Get<Texture2D>("COMMON", curTexture);
                        } else {
                            WaitFntTexture waittexture = newText.AddComponent<WaitFntTexture>();
                            waittexture.textureName = curTexture;
                        }
                    } else {
                        if (Stat.isDebug) Debug.LogWarning("Not found Texture for Material: " + material);
                    }
                }
            }
            return newText;
        }
        /// <summary>
        /// Each entry instantiates one effect prefab under the window or under a named child.
        /// </summary>
        private void ParseFX(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable item;
            foreach (string key in cfg.Keys) {
                item = cfg[key] as Hashtable;
                // Name defaults to the window name plus _FX, and Prefab to FX/ followed by the
                // window name.
                string fxName = CfgOptionalVal<string>(item, "Name");
                if (string.IsNullOrEmpty(fxName)) {
                    fxName = iName + "_FX";
                }
                string fxParent = CfgOptionalVal<string>(item, "Parent");
                string fxPrefab = CfgOptionalVal<string>(item, "Prefab");
                if (string.IsNullOrEmpty(fxPrefab)) {
                    fxPrefab = "FX/" + iName;
                }
                // A language-specific prefab is tried first: with Prefab FX/Menu and Language en,
                // FX/Menu_en is loaded before falling back to FX/Menu.
                string lang = Reg.Get<string>("SETTINGS", "Language");
                GameObject fxPref = Resources.Load(fxPrefab + "_" + lang) as GameObject;
                if (fxPref == null) {
                    fxPref = Resources.Load(fxPrefab) as GameObject;
                }
                GameObject fxObject;
                if (fxPref != null) {
                    fxObject = Instantiate(fxPref) as GameObject;
                } else {
                    if (Stat.isDebug) Debug.LogWarning("Prefab: " + fxPrefab + " for FX " + key + " not found!");
                    continue;
                }
                fxObject.name = fxName;
                Transform parentTransform;
                // An empty Parent means the window itself; a named Parent that is not found logs
                // in debug builds and skips the rest of the entry.
                if (string.IsNullOrEmpty(fxParent)) {
                    parentTransform = gameObject.transform;
                } else {
                    parentTransform = gameObject.transform.FindChild(fxParent);
                }
                if (parentTransform == null) {
                    if (Stat.isDebug) Debug.LogWarning("Anchor: " + iName + "/" + fxParent + " for FX: " + key + " Name: " + fxName + " not found!");
                    continue;
                }
                fxObject.transform.parent = parentTransform;
                // An empty Pos means the local origin 0,0,0.
                string fxPos = CfgRequiredVal<string>(iName, item, "Pos");
                if (string.IsNullOrEmpty(fxPos)) {
                    fxPos = "0,0,0";
                }
                Vector3 fxPos3 = BaseActionsParser.ParseVector3(fxPos);
                fxObject.transform.localPosition = fxPos3;
                // The effect and all its children are activated or deactivated according to
                // Enabled.
                bool fxEnabled = CfgOptionalVal<bool>(item, "Enabled"); 
                fxObject.SetActiveRecursively(fxEnabled);
            }
        }
        // Создание плоскости - статического объекта
        private void ParseCreatePlane(Hashtable cfg)
        {
            if (cfg == null) {
                return;
            }
            Hashtable item;
            foreach (string key in cfg.Keys) {
                item = cfg[key] as Hashtable;
                // Entries need Name and a ParametersPairs string whose Pairs hold position and
                // size; each failed check logs in debug builds and skips the entry.
                string targetName = CfgRequiredVal<string> (iName, item, "Name");
                if (string.IsNullOrEmpty(targetName)) {
                    if (Stat.isDebug) Debug.LogWarning("Anchor: " + iName + " CreatePlane: " + key + " Name not found!");
                    continue;
                }
                string parstr = CfgRequiredVal<string>(iName, item, "ParametersPairs");
                if (string.IsNullOrEmpty(parstr)) {
                    if (Stat.isDebug) Debug.LogWarning ("Anchor: " + iName + " CreatePlane: " + key + " ParametersPairs not found!");
                    continue;
                }
                Hashtable parhash = BaseActionsParser.ParsePairs(parstr)["Pairs"] as Hashtable;
                if (parhash == null) {
                    if (Stat.isDebug) Debug.LogWarning ("Anchor: " + iName + " CreatePlane: " + key + " ParametersPairs not parsed!");
                    continue;
                }
                if (!parhash.Contains("position")) {
                    if (Stat.isDebug) Debug.LogWarning ("Anchor: " + iName + " CreatePlane: " + key + " ParametersPairs not have position!");
                    continue;
                }
                if (!parhash.Contains("size")) {
                    if (Stat.isDebug) Debug.LogWarning ("Anchor: " + iName + " CreatePlane: " + key + " ParametersPairs not have size!");
                    continue;
                }
                Vector3 createPos = (Vector3)parhash["position"];
                // size is stored as a Vector2 and widened to a Vector3 with z 0.
                Vector3 createSize = (Vector2)parhash["size"];
                GameObject newObj = Sprt.Create(createPos, createSize);
                newObj.name = targetName;
                newObj.transform.parent = gameObject.transform;
                // The same position is used for creation and again as local position once the
                // plane is under the window.
                newObj.transform.localPosition = createPos;
            }
        }
        /// <summary>
        /// True only for ModalMenu windows.
        /// </summary>
        private bool CheckModalMenu()
        {
            if (iWindowType == WindowType.ModalMenu)
                return true;
            return false;
        }
        /// <summary>
        /// True for both ZoomScene and Zoom2Scene; ParseConfig also treats any name containing Zoom
        /// as a zoom window.
        /// </summary>
        private bool CheckZoomScene()
        {
            if (iWindowType == WindowType.ZoomScene)
                return true;
            if (iWindowType == WindowType.Zoom2Scene)
                return true;
            return false;
        }
        /// <summary>
        /// True only for Tips windows.
        /// </summary>
        private bool CheckTips()
        {
            if (iWindowType == WindowType.Tips)
                return true;
            return false;
        }
        // Разбор InterfaceControls
        private void ParseInterfaceControls(Hashtable cfg)
        {
           if (cfg == null)
              return;
           Hashtable item;
           string xType;
           foreach(string key in cfg.Keys) {
               // A key already in the table, such as WindowCollider made in CreateObjects, logs an
               // error and is skipped.
               if (iInterfaceControls.ContainsKey(key)) {
                   if (Stat.isDebug) Debug.LogError("On window " + iName + " already added interface control " + key);
                   continue;
               }
               item = cfg[key] as Hashtable;
               xType = CfgRequiredVal<string> (key, item, "Type");
               // A Type that parses as InterfaceType makes a master control; any other Type goes
               // to ParseControls.
               if (xType.EnumTryParse<InterfaceType>()) {
                   // Это главный контрол
                   ParseFirstInterfaceControls (xType, key, item);
               } else {
                   // Это обычный контрол, подключенный в параметре Owner
                   ParseControls (xType, key, item);
               }
           }
        }
        /// <summary>
        /// Builds one master control: resolves the Owner string, finds that object under the
        /// window, adds the control of the parsed type to it, initialises it with its config and
        /// registers it under the config key.
        /// </summary>
        private void ParseFirstInterfaceControls (string typeName, string controlName, Hashtable onecfg)
        {
            // Возможные варианты: имя объекта, = - в качестве имени берем другой объект и не привязываемся к объекту напрямую, + - создаем пустой объект с именем после знака +
            string xOwner = CfgRequiredVal<string> (controlName, onecfg, "Owner");
            // ParseOwnerName may create or copy an object first and returns the name to look up.
            xOwner = ParseOwnerName (xOwner);
            if (!string.IsNullOrEmpty (xOwner)) {
                GameObject xOwnerObject = BaseControl.FindChildGO (gameObject, xOwner);
                if (xOwnerObject != null && !string.IsNullOrEmpty(typeName)) {
                    InterfaceType xType = CommonExtensions.EnumParse<InterfaceType>(typeName);
                    // A null from AddMasterByType leaves the control unregistered without any
                    // message.
                    BaseMasterInterfaceControl newControl = BaseMasterInterfaceControl.AddMasterByType (xOwnerObject, xType);
                    if (newControl != null) {
                        newControl.Init(gameObject, controlName, onecfg);
                        iInterfaceControls.Add(controlName, newControl);
                    }
                }
            }
        }
        /// <summary>
        /// Only the default branch exists, so every type that is not an InterfaceType is logged in
        /// debug builds and skipped.
        /// </summary>
        private void ParseControls(string typeName, string controlName, Hashtable onecfg)
        {
            switch (typeName) {
              default:
                  if (Stat.isDebug) Debug.LogWarning("Not found control type " + typeName + " for control " + controlName);
              break;
            }
        }
        /// <summary>
        /// A leading + creates an empty child named by the rest of the string, a leading = copies
        /// the named object and uses the copy, and any other name is returned unchanged.
        /// </summary>
        private string ParseOwnerName(string ownerName)
        {
            string resultName;
            // Проверяем мы знак +
            if (ownerName.StartsWith("+")) { // создаем пустой объект
                resultName = ownerName.Remove(0,1);
                CreateEmptyGO(resultName);
            } else if (ownerName.StartsWith("=")) { // копируем другой объект в качестве основы.
                ownerName = ownerName.Remove(0,1);
                resultName = ownerName.SubstrAfter("/") + "_copy";
                CopyGO(ownerName, resultName);
            } else { // Обычное имя нового родительского объекта, ничего не делаем
                return ownerName;
            }
            return resultName;
        }
        // Разбор TextObjects
        private void ParseTexts(Hashtable cfg)
        {
           if (cfg == null)
              return;
           string val;
           GameObject textObj;
           string textmsg;
           foreach(string key in cfg.Keys) {
               // Keys are child object names and values are text ids; a key with no matching child
               // is skipped without a message.
               textObj = BaseControl.FindChildGO(gameObject, key);
               if (textObj == null)
                   continue;
               val = cfg[key] as string;
               // Reg.GetText resolves the id within this window's name.
               textmsg = Reg.GetText(iName, val); 
               if (!string.IsNullOrEmpty(textmsg)) {
                   // TextInit runs only once per object name, and only when text was found.
                   if (!iTextObjects.ContainsKey(key)) {
                       TextInit(textObj, textmsg);
                   }
               } else {
                   if (Stat.isDebug) Debug.LogError("On window " + iName + " not found text for " + val);
               }
               // The object is registered even when its text is missing, so it still appears in
               // iTextObjects.
               if (!iTextObjects.ContainsKey(key)) {
                   iTextObjects.Add(key, textObj);
               } else {
                   if (Stat.isDebug) Debug.LogError("On window " + iName + " already added text " + val);
               }
           }
        }
        // Разбор параметров подсказок
        private void ParseHints(Hashtable cfg)
        {
            if (cfg == null)
                return;
            // Saved hint states come from the Saved/HintStates section and persist across runs.
            Hashtable valAll = GetHintStates();
            string prms;
            Hashtable paramHash;
            int val;
            bool changedval = false;
            foreach (string key in cfg.Keys) {
                prms = cfg[key] as string;
                // Invalid entries, whether empty, unparseable, without Pairs or without state,
                // remove any saved state for that key, so a hint dropped from the config stops
                // being offered.
                if (string.IsNullOrEmpty(prms)) {
                    valAll.Remove(key);
                    changedval = true;
                    continue;
                }
                paramHash = BaseActionsParser.ParsePairs(prms);
                if (paramHash == null) {
                    valAll.Remove(key);
                    changedval = true;
                    continue;
                }
                paramHash = paramHash["Pairs"] as Hashtable;
                if (paramHash == null) {
                    valAll.Remove(key);
                    changedval = true;
                    continue;
                }
                if (!paramHash.Contains("state")) {
                    valAll.Remove(key);
                    changedval = true;
                    continue;
                }
                // state is the starting countdown; HintStep lowers it and GetPositionForHint only
                // considers hints whose saved state is 0.
                val = System.Convert.ToInt32(paramHash["state"]);
                // Hashtable.Add throws on a key that is already present, so this table must be
                // filled only once per init.
                iHints.Add(key, paramHash);
                // An existing saved state is kept, so a reload preserves the player's progress: a
                // saved 1 with a configured state of 3 stays 1.
                if (!valAll.Contains(key)) {
                    valAll.Add(key, val);
                    changedval = true;
                }
            }
            // The config is written only when the saved hint table changed.
            if (changedval) {
                SaveConfig();
            }
        }
        // Разбор параметров дополнительных подсказок
        private void ParseHintsEx(Hashtable cfg)
        {
            if (cfg == null)
                return;
            string val;
            Hashtable paramHash;
            foreach (string key in cfg.Keys) {
              val = cfg[key] as string;
              if (string.IsNullOrEmpty(val)) {
                  continue;
              }
              paramHash = BaseActionsParser.ParsePairs(val);
              if (paramHash == null) {
                  continue;
              }
              paramHash = paramHash["Pairs"] as Hashtable;
              if (paramHash == null) {
                  continue;
              }
              // HintsEx entries are stored as parsed; their pos and conditions are checked only
              // when GetPosForHintsEx runs.
              iHintsEx.Add(key, paramHash);
            }
        }
        // Разбор параметров состояний объектов окна
        private void ParseGOStates()
        {
            // States are applied to children of the window that GetWindowControl returns.
            BaseWindowControl target = this.GetWindowControl();
            // GOStatesSaved maps object keys, in the form SaveGOState writes, to serialized
            // GOState strings.
            Hashtable goStatesSaved = GetSubSaved("GOStatesSaved");
            GameObject goObject;
            GOState goState;
            foreach (string key in goStatesSaved.Keys) {
                if (!goStatesSaved.Contains(key)) {
                    continue;
                }
                goObject = BaseControl.FindChildGO(target.gameObject, key);
                if (goObject == null) {
                    continue;
                }
                // Keys that no longer resolve to an object are skipped; the rest are deserialized
                // and applied.
                goState = GOState.Deserialize(goStatesSaved[key] as string);
                GOState.Recover(goObject, goState);
            }
        }
        /// <summary>
        /// Rebuilds the in-memory GOUpperPosList object list from the names saved under
        /// Saved/GOUpperPosList; OperativeDataToConfig writes it back the other way.
        /// </summary>
        public void ParseOperativeData()
        {
            ArrayList resultArrayList = GetSubSavedArrayList("GOUpperPosList");
            if (resultArrayList != null && resultArrayList.Count > 0) {
                // The list is created and stored in iInterwindowHash only when saved names exist.
                List<GameObject> resultGoList = iInterwindowHash["GOUpperPosList"] as List<GameObject>;
                if (resultGoList == null) {
                    resultGoList = new List<GameObject>();
                    iInterwindowHash.AddEx("GOUpperPosList", resultGoList);
                }
                GameObject resultGoObject;
                string goName;
                for (int i = 0; i < resultArrayList.Count; i++) {
                    goName = resultArrayList [i] as string;
                    if (string.IsNullOrEmpty(goName)) {
                        continue;
                    }
                    // Names that are empty or no longer found under the window are dropped.
                    resultGoObject = BaseControl.FindChildGO (gameObject, goName);
                    if (resultGoObject == null) {
                        continue;
                    }
                    resultGoList.AddEx (resultGoObject);
                }
            }
        }
        #endregion
        
        #region Parse message
        // Разбор параметров для сообщений
        protected override Hashtable ParseMessageParams(string msg, string paramString)
        {
            Hashtable returnHash;
            // Only BackScroll gets its own parameter parser; every other message uses the base
            // parser.
            switch (msg) {
                case "BackScroll":
                    returnHash = BaseActionsParser.ParseBackScroll(this, paramString);
                break;
                default:
                    returnHash = base.ParseMessageParams(msg, paramString);
                break;
            }
            return returnHash;
        }
        #endregion

        #region WindowRoutine API
        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public BaseInterfaceControl GetInterfaceControl(string interfaceName)
        {
            if (iInterfaceControls.ContainsKey(interfaceName)) {
                return iInterfaceControls[interfaceName];
            }
            return null;
        }
        /// <summary>
        /// Edit defaults to false when iConfig is missing or has no Edit key.
        /// </summary>
        public bool GetEditPermit()
        {
            bool permit = false;
            if (iConfig != null && iConfig.Contains("Edit")) {
                permit = (bool)iConfig["Edit"];
            }
            return permit;
        }
        /// <summary>
        /// With create true a missing Saved section is added to iConfig; with false the result can
        /// be null.
        /// </summary>
        public Hashtable GetSaved(bool create = true)
        {
            Hashtable saved = iConfig["Saved"] as Hashtable;
            if (saved == null && create) {
                saved = iConfig.AddEx("Saved", new Hashtable());
            }
            return saved;
        }
        /// <summary>
        /// Like GetSaved, one level deeper: Saved and Saved/subSection are both created when create
        /// is true, and with create false either missing level yields null.
        /// </summary>
        public Hashtable GetSubSaved(string subSection, bool create = true)
        {
            Hashtable saved = null;
            Hashtable mainSave = iConfig["Saved"] as Hashtable;
            if (mainSave == null && create) {
                mainSave = iConfig.AddEx("Saved", new Hashtable());
            }
            if (mainSave != null) {
                saved = mainSave[subSection] as Hashtable;
                if (saved == null && create) {
                    saved = mainSave.AddEx(subSection, new Hashtable());
                }
            }
            return saved;
        }
        /// <summary>
        /// Like GetSubSaved, but the subsection holds an ArrayList.
        /// </summary>
        public ArrayList GetSubSavedArrayList(string subSection, bool create = true)
        {
            ArrayList saved = null;
            Hashtable mainSave = iConfig["Saved"] as Hashtable;
            if (mainSave == null && create) {
                mainSave = iConfig.AddEx("Saved", new Hashtable());
            }
            if (mainSave != null) {
                saved = mainSave[subSection] as ArrayList;
                if (saved == null && create) {
                    saved = mainSave.AddEx(subSection, new ArrayList());
                }
            }
            return saved;
        }
        /// <summary>
        /// Adds the names of the live objects in GOUpperPosList to Saved/GOUpperPosList; nothing is
        /// written when the list is missing or empty, and SaveConfig is not called here.
        /// </summary>
        public void OperativeDataToConfig()
        {
            List<GameObject> resultGoList = iInterwindowHash["GOUpperPosList"] as List<GameObject>;
            if (resultGoList != null && resultGoList.Count > 0) {
                ArrayList resultArrayList = GetSubSavedArrayList("GOUpperPosList");
                GameObject resultGoObject;
                for (int i = 0; i < resultGoList.Count; i++) {
                    resultGoObject = resultGoList[i];
                    if (resultGoObject == null) {
                        continue;
                    }
                    // Names are stored as SubstrAfterFirst of GetFullName for a slash, the form
                    // that ParseOperativeData looks up again.
                    resultArrayList.AddEx(resultGoObject.GetFullName().SubstrAfterFirst("/"));
                }
            }
        }
        
        // Показывапет окна по его имени.
        private void ShowWindow(object paramHash)
        {
            Hashtable wndHash = paramHash as Hashtable;
            if (wndHash == null) {
                return;
            }
            // StringParameter1 holds the name of the window to show.
            string newWindowName = CfgRequiredVal<string>(iName, wndHash, "StringParameter1");
            if (string.IsNullOrEmpty(newWindowName)) {
                return;
            }
            WindowMgr wndMgr = WindowMgr.GetInstance();
            wndMgr.Show(newWindowName);
        }
        // Показывает предыдущее окно в списке, замещ текущее.
        private static void ShowPrevious(object paramHash)
        {
            // Ignores paramHash; WindowMgr decides which window is previous.
            WindowMgr wndMgr = WindowMgr.GetInstance();
            wndMgr.ShowPrevious();
        }
        // Показывает окно перед предыдущим
        private static void ShowPreviousTwo(object paramHash) // без параметров
        {
            WindowMgr wndMgr = WindowMgr.GetInstance();
            wndMgr.ShowPreviousTwo();
        }
        // Сразу показывает игровое окно.
        private static void ShowGameplay(object paramHash) // без параметров
        {
            WindowMgr wndMgr = WindowMgr.GetInstance();
            wndMgr.ShowGameplay();
        }
        // Показывает подсказки
        private void ShowTips(object paramHash)
        {
            Hashtable wndHash = paramHash as Hashtable;
            if (wndHash == null) {
                return;
            }
            // Nothing happens while the player's ShowTips flag is off; DisableTips turns it off.
            if (!Reg.Get<bool>("PLAYER", "ShowTips")) {
                return;
            }
            // The tip parameters must be a Pairs table that contains number.
            Hashtable tipsParams = wndHash["Pairs"] as Hashtable;
            if (tipsParams == null) {
                return;
            }
            string tipNumber = CfgRequiredVal<string>(iName, tipsParams, "number");
            if (string.IsNullOrEmpty(tipNumber)) {
                return;
            }
            // Both entries are overwritten on every call, so only the latest request and its
            // sender are kept.
            iInterwindowHash.AddEx("TipsParams", tipsParams);  
            // Сохраняем отправителя, для того, чтобы вызывать метод у него
            iInterwindowHash.AddEx("TipsSender", wndHash["Sender"]); 
            WindowMgr wndMgr = WindowMgr.GetInstance();
            wndMgr.ShowSimple("Tips");
        }
        // Скрывает подсказки
        public void HideTips(object paramHash = null)
        {
            // Runs as a coroutine so the callback can wait for the hide to finish.
            StartCoroutine(HideTipsCor(paramHash));
        }
        public IEnumerator HideTipsCor(object paramHash)
        {
            if(WindowMgr.CheckVizibility("Tips")) {
                WindowMgr windowMgr = WindowMgr.GetInstance();
                // Waits until the Tips window has finished hiding before running the callback.
                yield return StartCoroutine(windowMgr.HideSimpleCor("Tips"));
            }
            Hashtable prms = paramHash as Hashtable;
            if (prms != null && prms.Contains("CallbackAction")) {
               // CallbackAction runs on the window WindowMgr reports as current, which need not be
               // this one.
               WindowMgr.GetCurrentWindowControl().CallAction(prms["CallbackAction"] as string);
            }
        }
        public void HideTipsAndSwitch(object paramHash = null)
        {
            StartCoroutine(HideTipsAndSwitchCor());
        }
        public IEnumerator HideTipsAndSwitchCor()
        {
            if(WindowMgr.CheckVizibility("Tips"))
            {
                // The Tips window reference is taken before hiding, so SwitchTips still reaches it
                // afterwards.
                BaseWindowControl tipsWnd = WindowMgr.GetWindowControl("Tips");
                WindowMgr windowMgr = WindowMgr.GetInstance();
                yield return StartCoroutine(windowMgr.HideSimpleCor("Tips"));
                tipsWnd.CallAction("SwitchTips");
            }
        }
        // Отключает подсказки насовсем
        private void DisableTips(object paramHash)
        {
            // The player flag is cleared first, so later ShowTips messages return early.
            Reg.Set<bool>("PLAYER", "ShowTips", false);
            HideTips(paramHash);
        }
        // Скрывает всплывающую подсказку
        public static void HideHint(object paramHash)
        {
            // HintTable is hidden only when it is visible.
            if (WindowMgr.CheckVizibility("HintTable")) {
                WindowMgr wndMgr = WindowMgr.GetInstance();
                wndMgr.HideSimple("HintTable");
            }
        }
        // Включает прокрутку фона в окне BackScroll
        private static void BackScroll(object paramHash)
        {
            Hashtable wndHash = paramHash as Hashtable;
            if (wndHash == null) {
                return;
            }
            GameObject backgroundObj = wndHash["Object"] as GameObject;
            if (backgroundObj == null) {
                return;
            }
            // A background that already has ScrollSecondTexture is left alone, so repeated
            // BackScroll messages set it up only once.
            ScrollSecondTexture sst = backgroundObj.GetComponent<ScrollSecondTexture>();
            if (sst != null) {
                return;
            }
            Hashtable scrollHash = wndHash["ScrollParams"] as Hashtable;
            if (scrollHash == null) {
                return;
            }
            // texture is optional and names a file under Backgrounds/ used as the second texture.
            string addTexture = string.Empty;
            if (scrollHash.Contains("texture")) {
                addTexture = scrollHash["texture"] as string;
            }
            Material mat = Resources.Load("Backgrounds/ScrollMat") as Material;
            if (mat == null) {
                return;
            }
            Texture2D backSct = Resources.Load("Backgrounds/" + addTexture) as Texture2D;
            // The current main texture is read before the material is swapped, then copied onto
            // ScrollMat as _MainTex.
            Texture2D backTex = backgroundObj.renderer.material.GetTexture("_MainTex") as Texture2D;
            // sharedMaterial here is the ScrollMat asset itself, so every renderer using it shows
            // the textures set last.
            backgroundObj.renderer.sharedMaterial = mat;
            backgroundObj.renderer.sharedMaterial.SetTexture("_MainTex", backTex);
            backgroundObj.renderer.sharedMaterial.SetTexture("_SecondTex", backSct);
            sst = backgroundObj.Plug<ScrollSecondTexture>();
            // Each tuning value is optional and must be a boxed float for its cast to succeed.
            if (scrollHash.Contains("speedX")) {
                sst.scrollSpeedX = (float)scrollHash["speedX"];
            }
            if (scrollHash.Contains("speedY")) {
                sst.scrollSpeedY = (float)scrollHash["speedY"];
            }
            if (scrollHash.Contains("tileX")) {
                sst.tileX = (float)scrollHash["tileX"];
            }
            if (scrollHash.Contains("tileY")) {
                sst.tileY = (float)scrollHash["tileY"];
            }
            if (scrollHash.Contains("offsetX")) {
                sst.offsetX = (float)scrollHash["offsetX"];
            }
            if (scrollHash.Contains("offsetY")) {
                sst.offsetY = (float)scrollHash["offsetY"];
            }
            if (scrollHash.Contains("sinX")) {
                sst.sinX = (float)scrollHash["sinX"];
            }
            if (scrollHash.Contains("sinY")) {
                sst.sinY = (float)scrollHash["sinY"];
            }
        }
        /// <summary>
        /// Message wrapper that sends Message only when all listed controls are enabled.
        /// </summary>
        private void CheckIfEnable(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            CheckIfEnable(prms);
        }
        /// <summary>
        /// Message wrapper with the same check, but all listed controls must be disabled.
        /// </summary>
        private void CheckIfDisable(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            CheckIfEnable(prms, false);
        }
        /// <summary>
        /// Reads CheckControls as a list of control names; each one found must have
        /// interfaceEnabled equal to enable, and names not found do not count against the check.
        /// When it passes, Message with optional Parameters goes to this same window. With A and B
        /// listed and enable true, a disabled B means nothing is sent.
        /// </summary>
        private void CheckIfEnable(Hashtable prms, bool enable = true)
        {
            bool checkFlag = true;
            BaseWindowControl wndControl = this.GetWindowControl();
            if (prms == null || wndControl == null) {
               return;
            }
            string ifname = CfgRequiredVal<string>(iName, prms, "CheckControls");
            if (string.IsNullOrEmpty(ifname)) {
                return;
            }
            string[] listControls = ifname.SplitParamsString();
            BaseMasterInterfaceControl ctrl;
            foreach (string ctrlName in listControls) {
                ctrl = (BaseMasterInterfaceControl)wndControl.GetInterfaceControl(ctrlName);
                if (ctrl != null && ctrl.interfaceEnabled != enable) {
                    checkFlag = false;
                }
            }
            if (checkFlag) {
                string msg = CfgRequiredVal<string>(iName, prms, "Message");
                if (string.IsNullOrEmpty(msg)) {
                    return;
                }
                Hashtable msgParams = CfgOptionalVal<Hashtable>(prms, "Parameters");
                // Addressed to this window by name, so delivery goes through iWindowControls like
                // any other CallToWindow.
                CallToWindow(iName, iName, msg, msgParams);
            }
        }
        // Получает значения из всех проверяемых объектов
        public List<string> GetCheckList()
        {
            List<string> checkList = new List<string>();
            BaseWindowControl wnd = this.GetWindowControl();
            // Outside gameplay the list is always empty.
            if (WindowMgr.IsGameplay()) {
                BaseMasterInterfaceControl baseMasterInterfaceControl;
                BaseInterfaceControl baseInterfaceControl;
                List<string> tempList;
                foreach (string key in wnd.iInterfaceControls.Keys) {
                    baseInterfaceControl = wnd.GetInterfaceControl(key);
                    baseMasterInterfaceControl = baseInterfaceControl as BaseMasterInterfaceControl;
                    if (baseMasterInterfaceControl != null) {
                        tempList = baseMasterInterfaceControl.GetCheckObject();
                        if (tempList != null && tempList.Count > 0) {
                            foreach (string checkName in tempList) {
                                // NoCheck entries are skipped and duplicates kept out, so each
                                // name appears once.
                                if (checkName == "NoCheck") {
                                    continue;
                                }
                                if (!checkList.Contains(checkName)) {
                                    checkList.Add(checkName);
                                }
                            }
                        }
                    }
                }
            }
            return checkList;
        }
        // Вызов сообщения в другом окне, с сохранением последнего пришедшего сообщения (накладывается на прежде имеющееся)
        // параметры: 
        // StringParameter1 = Window - имя окна в котором вызывается сообщение
        // StringParameter2 = Message - имя сообщения
        // StringParameter3 = Params - параметры окна для сообщения в формате {Pairs: {param1: val1, param2: val2, ...}}
        private void CallToWindow (object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            // Window and Message are required; Parameters is optional.
            string window = CfgRequiredVal<string>(iName, prms, "Window");
            if (string.IsNullOrEmpty(window)) {
                return;
            }
            string msg = CfgRequiredVal<string>(iName, prms, "Message");
            if (string.IsNullOrEmpty(msg)) {
                return;
            }
            Hashtable msghash = CfgOptionalVal<Hashtable>(prms, "Parameters");
            CallToWindow(iName, window, msg, msghash);
        }
        /// <summary>
        /// Delivers msg straight away when windowName is live; otherwise queues a copy for that
        /// window with PutMsgToShared. Does nothing before any window has initialised.
        /// </summary>
        public static void CallToWindow(string fromName, string windowName, string msg, Hashtable prms = null)
        {
            if (iWindowControls != null) {
                if (iWindowControls.ContainsKey(windowName)) {
                    iWindowControls[windowName].CallMessage(iWindowControls[windowName].gameObject, msg, prms);
                } else {
                    Hashtable origin;
                    // For a queued message the caller's OriginalMessageHash is stored; without it
                    // only a table holding the message name is stored, so the parameters are not
                    // queued.
                    if (prms != null && prms.Contains("OriginalMessageHash")) {
                        origin = (Hashtable)prms["OriginalMessageHash"];
                    } else {
                        origin = new Hashtable();
                        origin.Add("Message", msg);
                        if (Stat.isDebug) Debug.LogWarning("CallToWindow to " + windowName + " from " + fromName + " not found [OriginalMessageHash] for message: " + msg + " and send this without Parameters");
                    }
                    // A CloneRecursive copy is stored, not the caller's table.
                    Hashtable saveHash = origin.CloneRecursive();
                    PutMsgToShared(windowName, saveHash);
                }
            }
        }
        /// <summary>
        /// Starts a coroutine that waits for windowName to become live before calling it.
        /// </summary>
        public void WaitAndCallToWindow(string windowName, string msg, Hashtable prms)
        {
            StartCoroutine(WaitAndCallToWindowCor(windowName, msg, prms));
        }
        private IEnumerator WaitAndCallToWindowCor(string windowName, string msg, Hashtable prms)
        {
            if (iWindowControls != null) {
                // Polls once per frame, with no time limit, until the window registers.
                while (!iWindowControls.ContainsKey(windowName)) {
                    yield return null;
                }
                CallToWindow(iName, windowName, msg, prms);
            }
        }
        // Помещает найденый игровой объект в инвентарь
        private void FoundItem(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string fName = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(fName)) {
                return;
            }
            // StringParameter1 names the item that goes into the inventory.
            InventoryMgr.PutObject(fName);
            if (Stat.isDebug) Debug.Log("Founded item [" + fName + "] put to inventory");
            // The item name is also added to the shared FoundedItemsList.
            PutToShared("FoundedItemsList", fName);
        }
        // Включение и выключение интерфейсных элементов
        private bool CheckIfEnablePairs(Hashtable prms, string interfaceName)
        {
            // All listed controls must be enabled; an empty list passes and names without a
            // control are ignored. A list of A and B with A enabled and B disabled fails.
            List<string> ifNames = ParamFromPairs<List<string>>(prms, "CheckIfEnable", new List<string>(), interfaceName);
            if (ifNames.Count == 0) {
                return true;
            }
            bool wasEnabled = true;
            BaseWindowControl wnd = this.GetWindowControl();
            BaseMasterInterfaceControl ctrl;
            foreach (string ifName in ifNames) {
                ctrl = (BaseMasterInterfaceControl)(wnd.GetInterfaceControl(ifName));
                if (ctrl != null) {
                    if (!ctrl.interfaceEnabled) {
                        wasEnabled = false;
                        break;
                    }
                }
            }
            return wasEnabled;
        }
        /// <summary>
        /// At least one listed control must be enabled; an empty list passes, but a list whose
        /// names all lack controls fails.
        /// </summary>
        private bool CheckIfEnableOnePairs(Hashtable prms, string interfaceName)
        {
            List<string> ifNames = ParamFromPairs<List<string>>(prms, "CheckIfEnableOne", new List<string>(), interfaceName);
            if (ifNames.Count == 0) {
                return true;
            }
            bool wasEnabled = false;
            BaseWindowControl wnd = this.GetWindowControl();
            BaseMasterInterfaceControl ctrl;
            foreach (string ifName in ifNames) {
                ctrl = (BaseMasterInterfaceControl)(wnd.GetInterfaceControl(ifName));
                if (ctrl != null) {
                    if (ctrl.interfaceEnabled) {
                        wasEnabled = true;
                        break;
                    }
                }
            }
            return wasEnabled;
        }
        /// <summary>
        /// All listed controls must be disabled; an empty list passes and unknown names are
        /// ignored.
        /// </summary>
        private bool CheckIfDisablePairs(Hashtable prms, string interfaceName)
        {
            List<string> ifNames = ParamFromPairs<List<string>>(prms, "CheckIfDisable", new List<string>(), interfaceName);
            if (ifNames.Count == 0) {
                return true;
            }
            bool wasEnabled = true;
            BaseWindowControl wnd = this.GetWindowControl();
            BaseMasterInterfaceControl ctrl;
            foreach (string ifName in ifNames) {
                ctrl = (BaseMasterInterfaceControl)(wnd.GetInterfaceControl(ifName));
                if (ctrl != null) {
                    if (ctrl.interfaceEnabled) {
                        wasEnabled = false;
                        break;
                    }
                }
            }
            return wasEnabled;
        }
        /// <summary>
        /// At least one listed control must be disabled; an empty list passes, but a list of only
        /// unknown names fails.
        /// </summary>
        private bool CheckIfDisableOnePairs(Hashtable prms, string interfaceName)
        {
            List<string> ifNames = ParamFromPairs<List<string>>(prms, "CheckIfDisableOne", new List<string>(), interfaceName);
            if (ifNames.Count == 0) {
                return true;
            }
            bool wasEnabled = false;
            BaseWindowControl wnd = this.GetWindowControl();
            BaseMasterInterfaceControl ctrl;
            foreach (string ifName in ifNames) {
                ctrl = (BaseMasterInterfaceControl)(wnd.GetInterfaceControl(ifName));
                if (ctrl != null) {
                    if (!ctrl.interfaceEnabled) {
                        wasEnabled = true;
                        break;
                    }
                }
            }
            return wasEnabled;
        }
        /// <summary>
        /// Combines the four pair checks with AND, each list read for interfaceName through
        /// ParamFromPairs; a parameter that is not a Hashtable fails.
        /// </summary>
        private bool CheckIfPairs(object paramHash, string interfaceName)
        {
            bool result = true;
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return false;
            }
            // Checks stop at the first failure, in the order EnableOne, Enable, Disable,
            // DisableOne.
            result = CheckIfEnableOnePairs(prms, interfaceName);
            if (!result) {
                return false;
            }
            result = CheckIfEnablePairs(prms, interfaceName);
            if (!result) {
                return false;
            }
            result = CheckIfDisablePairs(prms, interfaceName);
            if (!result) {
                return false;
            }
            result = CheckIfDisableOnePairs(prms, interfaceName);
            if (!result) {
                return false;
            }
            return result;
        }
        // Выключает интерфейсные контролы
        private void DisableInterface(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string disstr = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(disstr)) {
              return;
            }
            // visualize and save are read for this control name and both default to true.
            if (iInterfaceControls.ContainsKey(disstr)) {
                bool visualize = ParamFromPairs<bool>(prms, "visualize", true, disstr);
                bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                // If the conditions fail the control is unchanged, but SaveConfig still runs when
                // save is true.
                if (CheckIfPairs(prms, disstr)) {
                    ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeEnabled(false,false,false,visualize,isSaved);
                }
                if (isSaved) SaveConfig();
            }
        }
        /// <summary>
        /// Group form: every parameter whose key starts with StringParameter names a control to
        /// disable.
        /// </summary>
        private void DisableInterfaceGroup(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            bool storeWindow = false;
            string disstr;
            // Conditions are checked once, with the window name rather than per control, and gate
            // every listed control alike.
            bool checkIf = CheckIfPairs(prms, iName);
            foreach (string key in prms.Keys) {
                if (key.StartsWith("StringParameter")) {
                    disstr = prms[key] as string;
                    if (!string.IsNullOrEmpty(disstr) && iInterfaceControls.ContainsKey(disstr)) {
                        bool visualize = ParamFromPairs<bool>(prms, "visualize", true, disstr);
                        bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                        if (checkIf) {
                            ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeEnabled(false,false,false,visualize,isSaved);
                        }
                        // One SaveConfig after the loop if any listed control asked to be saved.
                        if (isSaved) storeWindow = true;
                    }
                }
            }
            if (storeWindow) SaveConfig();
        }
        // Включает интерфейсные контролы
        private void EnableInterface(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string disstr = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(disstr)) {
              return;
            }
            if (iInterfaceControls.ContainsKey(disstr)) {
                bool visualize = ParamFromPairs<bool>(prms, "visualize", true, disstr);
                bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                // Passes true as the second ChangeEnabled argument, where
                // EnableInterfaceNoInteractive passes false.
                if (CheckIfPairs(prms, disstr)) {
                    ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeEnabled(true,true,false,visualize,isSaved);
                }
                if (isSaved) SaveConfig();
            }
        }
        /// <summary>
        /// Same as EnableInterface except that false is passed as the second ChangeEnabled
        /// argument.
        /// </summary>
        private void EnableInterfaceNoInteractive(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string disstr = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(disstr)) {
              return;
            }
            if (iInterfaceControls.ContainsKey(disstr)) {
                bool visualize = ParamFromPairs<bool>(prms, "visualize", true, disstr);
                bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                if (CheckIfPairs(prms, disstr)) {
                    ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeEnabled(true,false,false,visualize,isSaved);
                }
                if (isSaved) SaveConfig();
            }
        }
        /// <summary>
        /// Group form of EnableInterface, with the same StringParameter keys, window-level
        /// conditions and single save as DisableInterfaceGroup.
        /// </summary>
        private void EnableInterfaceGroup(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            bool storeWindow = false;
            string disstr;
            bool checkIf = CheckIfPairs(prms, iName);
            foreach (string key in prms.Keys) {
                if (key.StartsWith("StringParameter")) {
                    disstr = prms[key] as string;
                    if (!string.IsNullOrEmpty(disstr) && iInterfaceControls.ContainsKey(disstr)) {
                        bool visualize = ParamFromPairs<bool>(prms, "visualize", true, disstr);
                        bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                        if (checkIf) {
                            ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeEnabled(true,true,false,visualize,isSaved);
                        }
                        if (isSaved) storeWindow = true;
                    }
                }
            }
            if (storeWindow) SaveConfig();
        }
        /// <summary>
        /// Changes only the interactivity of one control through ChangeInteractive; save defaults
        /// to true.
        /// </summary>
        private void DisableInteractive(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string disstr = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(disstr)) {
              return;
            }
            if (iInterfaceControls.ContainsKey(disstr)) {
                bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                if (CheckIfPairs(prms, disstr)) {
                    ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeInteractive(false, false, isSaved);
                }
                if (isSaved) SaveConfig();
            }
        }
        /// <summary>
        /// Group form of DisableInteractive, with the conditions checked once at window level.
        /// </summary>
        private void DisableInteractiveGroup(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            bool storeWindow = false;
            string disstr;
            bool checkIf = CheckIfPairs(prms, iName);
            foreach (string key in prms.Keys) {
                if (key.StartsWith("StringParameter")) {
                    disstr = prms[key] as string;
                    if (!string.IsNullOrEmpty(disstr) && iInterfaceControls.ContainsKey(disstr)) {
                        bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                        if (checkIf) {
                            ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeInteractive(false, false, isSaved);
                        }
                        if (isSaved) storeWindow = true;
                    }
                }
            }
            if (storeWindow) SaveConfig();
        }
        // Включает интерфейсные контролы
        private void EnableInteractive(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string disstr = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(disstr)) {
              return;
            }
            if (iInterfaceControls.ContainsKey(disstr)) {
                bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                if (CheckIfPairs(prms, disstr)) {
                    ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeInteractive(true, false, isSaved);
                }
                if (isSaved) SaveConfig();
            }
        }
        /// <summary>
        /// Group form of EnableInteractive, with the conditions checked once at window level.
        /// </summary>
        private void EnableInteractiveGroup(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            bool storeWindow = false;
            string disstr;
            bool checkIf = CheckIfPairs(prms, iName);
            foreach (string key in prms.Keys) {
                if (key.StartsWith("StringParameter")) {
                    disstr = prms[key] as string;
                    if (!string.IsNullOrEmpty(disstr) && iInterfaceControls.ContainsKey(disstr)) {
                        bool isSaved = ParamFromPairs<bool>(prms, "save", true, disstr);
                        if (checkIf) {
                            ((BaseMasterInterfaceControl)(iInterfaceControls[disstr])).ChangeInteractive(true, false, isSaved);
                        }
                        if (isSaved) storeWindow = true;
                    }
                }
            }
            if (storeWindow) SaveConfig();
        }
        // Меняет отображение мастер контрола на конкретном состоянии.
        private void ChangeObjectState(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            // Sender must be the master control whose state objects change; StringParameter1 is
            // the object and StringParameter2 the target state.
            BaseMasterInterfaceControl ctrl = prms["Sender"] as BaseMasterInterfaceControl;
            string objName = CfgRequiredVal<string>(ctrl.iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(objName)) {
                return;
            }
            string stateName = CfgRequiredVal<string>(ctrl.iName, prms, "StringParameter2");
            if (string.IsNullOrEmpty(stateName)) {
                return;
            }
            // save is read with the control's name and defaults to true.
            bool isSaved = ParamFromPairs<bool>(prms, "save", true, ctrl.iName);
            GameObject objObj = BaseControl.FindChildGO(gameObject, objName);
            InterfaceState state;
            // If the object is already bound to some state it is first unbound: its visuals and
            // interactivity are turned off and, when saving, that state's key is removed from the
            // control's config.
            foreach (InterfaceState ist in ctrl.iObjects.Keys) {
                if (ctrl.iObjects[ist] == objObj) {
                    ctrl.DisableStateGO(objObj);
                    ctrl.DisableInteractiveStateGO(ist, objObj);
                    ctrl.iObjects.Remove(ist);
                    if (isSaved) {
                        ctrl.iConfig.Remove(Enum.GetName(typeof(InterfaceState), ist));
                    }
                    // The loop stops right after removing from iObjects, since enumerating a
                    // Dictionary after changing it would throw.
                    break;
                }
            }
            // The control's config then maps the state name to the object name, so a state X moved
            // to object Y stores X as Y before saving.
            if (isSaved) {
                ctrl.iConfig[stateName] = objName;
                SaveConfig();
            }
            // Any object already holding the target state is unbound, so each state keeps a single
            // object.
            state = stateName.EnumParse<InterfaceState>();
            if (ctrl.iObjects.ContainsKey(state)) {
                ctrl.DisableStateGO(ctrl.iObjects[state]);
                ctrl.DisableInteractiveStateGO(state, ctrl.iObjects[state]);
                ctrl.iObjects.Remove(state);
            }
            // The new object then follows the control's current enabled and interactive flags.
            ctrl.AddStateGO(state, objObj);
            if (ctrl.interfaceEnabled) {
                ctrl.TuneupStateGO(state);
            } else {
                ctrl.DisableStateGO(objObj);
            }
            if (ctrl.interfaceInteractive) {
                ctrl.TuneupInteractiveStateGO(state, objObj);
            } else {
                ctrl.DisableInteractiveStateGO(state, objObj);
            }
        }
        // Метод предназначен для вызовов из других окон
        // Требует параметра StringParameter1 - имя сообщения для оконной системы,
        // остальные параметры указывать не надо.
        private void WindowAction(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string msg = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(msg)) {
                return;
            }
            // StringParameter1 is run as an action on this window.
            CallAction(msg);
        }
        // Выдача награды 
        private void GrantCountInc(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string ctname = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(ctname)) {
                return;
            }
            // Adds one grant to the named control; SaveConfig runs even when the name is unknown.
            if (iInterfaceControls.ContainsKey(ctname)) {
                ((BaseMasterInterfaceControl)(iInterfaceControls[ctname])).ChangeGrantCount(1);
            }
            SaveConfig();
        }
        /// <summary>
        /// Mirror of GrantCountInc, passing -1.
        /// </summary>
        private void GrantCountDec(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string ctname = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(ctname)) {
                return;
            }
            if (iInterfaceControls.ContainsKey(ctname)) {
                ((BaseMasterInterfaceControl)(iInterfaceControls[ctname])).ChangeGrantCount(-1);
            }
            SaveConfig();
        }
        // Увеличить значение EnableGrant
        private void EnableCountInc(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string ctname = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(ctname)) {
                return;
            }
            // Adds one to the control's enable count and saves.
            if (iInterfaceControls.ContainsKey(ctname)) {
                ((BaseMasterInterfaceControl)(iInterfaceControls[ctname])).ChangeEnableCount(1);
            }
            SaveConfig();
        }
        // Уменьшить значение EnableGrant
        private void EnableCountDec(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string ctname = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(ctname)) {
                return;
            }
            // Subtracts one from the control's enable count and saves.
            if (iInterfaceControls.ContainsKey(ctname)) {
                ((BaseMasterInterfaceControl)(iInterfaceControls[ctname])).ChangeEnableCount(-1);
            }
            SaveConfig();
        }
        // Установить значение EnableGrant для введнного параметра.
        private void EnableCountSet(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string ctname = CfgRequiredVal<string>(iName, prms, "StringParameter1");
            if (string.IsNullOrEmpty(ctname)) {
                return;
            }
            int newVal = CfgRequiredVal<int>(iName, prms, "IntParameter1");
            // A value of 0 ends the call without saving, so this message cannot set a count of
            // zero.
            if (newVal == 0) {
                return;
            }
            if (iInterfaceControls.ContainsKey(ctname)) {
                ((BaseMasterInterfaceControl)(iInterfaceControls[ctname])).SetEnableCount(newVal);
            }
            SaveConfig();
        }
        /// <summary>
        /// Pairs maps window names to control names; each pair raises that control's enable count
        /// by one.
        /// </summary>
        private void EnableCountIncTo(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in EnableCountIncTo in window control " + iName + " is null!");
                return;
            }
            Hashtable msgPairHash = prms["Pairs"] as Hashtable;
            if (msgPairHash == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs] in EnableCountIncTo in window control " + iName + " is null!");
                return;
            }
            foreach (string windowName in msgPairHash.Keys) {
                string ctName = msgPairHash[windowName] as string;
                // An empty control name returns from the whole method, so the remaining pairs are
                // not handled.
                if (string.IsNullOrEmpty(ctName)) {
                    if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs][windowName:" + windowName + "] in EnableCountIncTo in window control " + iName + " is empty or null!");
                    return;
                }
                BaseWindowControl wControl = this.GetWindowControl();
                // For this window the control changes at once and the config is saved.
                if (windowName == wControl.iName) {
                    if (iInterfaceControls.ContainsKey(ctName)) {
                        ((BaseMasterInterfaceControl)(iInterfaceControls[ctName])).ChangeEnableCount(1);
                    }
                    SaveConfig();
                } else {
                    // For any other window a pending delta is kept per control in that window's
                    // shared EnableCounts table and the shared data is saved;
                    // CallActionsFromShared applies an EnableCounts table through
                    // EnableCountsFromShared. Two IncTo calls and one DecTo for one control leave
                    // 1.
                    Hashtable ecSection = Reg.GetShared<Hashtable>(windowName, "EnableCounts");
                    if (ecSection == null) {
                        ecSection = new Hashtable();
                    }
                    if (ecSection.Contains(ctName)) {
                        ecSection[ctName] = (int)ecSection[ctName] + 1;
                    } else {
                        ecSection.Add(ctName, 1);
                    }
                    Reg.SetShared<Hashtable>(windowName, "EnableCounts", ecSection);
                    Plr.SaveShared();
                }
            }
        }
        /// <summary>
        /// Same as EnableCountIncTo but with -1, including the early return on an empty control
        /// name.
        /// </summary>
        private void EnableCountDecTo(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in EnableCountDecTo in window control " + iName + " is null!");
                return;
            }
            Hashtable msgPairHash = prms["Pairs"] as Hashtable;
            if (msgPairHash == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs] in EnableCountDecTo in window control " + iName + " is null!");
                return;
            }
            foreach (string windowName in msgPairHash.Keys) {
                string ctName = msgPairHash[windowName] as string;
                if (string.IsNullOrEmpty(ctName)) {
                    if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs][windowName:" + windowName + "] in EnableCountDecTo in window control " + iName + " is empty or null!");
                    return;
                }
                BaseWindowControl wControl = this.GetWindowControl();
                if (windowName == wControl.iName) {
                    if (iInterfaceControls.ContainsKey(ctName)) {
                        ((BaseMasterInterfaceControl)(iInterfaceControls[ctName])).ChangeEnableCount(-1);
                    }
                    SaveConfig();
                } else {
                    Hashtable ecSection = Reg.GetShared<Hashtable>(windowName, "EnableCounts");
                    if (ecSection == null) {
                        ecSection = new Hashtable();
                    }
                    if (ecSection.Contains(ctName)) {
                        ecSection[ctName] = (int)ecSection[ctName] - 1;
                    } else {
                        // A first decrement for a control stores -1.
                        ecSection.Add(ctName, -1);
                    }
                    Reg.SetShared<Hashtable>(windowName, "EnableCounts", ecSection);
                    Plr.SaveShared();
                }
            }
        }
        /// <summary>
        /// Lowers a control's zero count by one for each window and control pair, in whichever
        /// place that window currently lives.
        /// </summary>
        private void ZeroCountStep(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in ZeroCountStep in window control " + iName + " is null!");
                return;
            }
            Hashtable msgPairHash = prms["Pairs"] as Hashtable;
            if (msgPairHash == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs] in ZeroCountStep in window control " + iName + " is null!");
                return;
            }
            foreach (string windowName in msgPairHash.Keys) {
                string ctName = msgPairHash[windowName] as string;
                if (string.IsNullOrEmpty(ctName)) {
                    if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs][windowName:" + windowName + "] in ZeroCountStep in window control " + iName + " is empty or null!");
                    return;
                }
                BaseWindowControl wControl = this.GetWindowControl();
                // This window is changed directly.
                if (windowName == wControl.iName) {
                    if (iInterfaceControls.ContainsKey(ctName)) {
                        ((BaseMasterInterfaceControl)(iInterfaceControls[ctName])).ChangeZeroCount(-1);
                    }
                    SaveConfig();
                } else {
                    // Otherwise the window WindowMgr reports as current is tried next and changed
                    // directly if the name matches.
                    BaseWindowControl cwControl = WindowMgr.GetCurrentWindowControl();
                    if (windowName == cwControl.iName) {
                        if (cwControl.iInterfaceControls.ContainsKey(ctName)) {
                            ((BaseMasterInterfaceControl)(cwControl.iInterfaceControls[ctName])).ChangeZeroCount(-1);
                        }
                        cwControl.SaveConfig();
                    } else {
                        // Any other window gets a pending -1 per call in its shared ZeroCounts
                        // table.
                        Hashtable zcSection = Reg.GetShared<Hashtable>(windowName, "ZeroCounts");
                        if (zcSection == null) {
                            zcSection = new Hashtable();
                        }
                        if (zcSection.Contains(ctName)) {
                            zcSection[ctName] = (int)zcSection[ctName] - 1;
                        } else {
                            zcSection.Add(ctName, -1);
                        }
                        Reg.SetShared<Hashtable>(windowName, "ZeroCounts", zcSection);
                        Plr.SaveShared();
                    }
                }
            }
        }
        private void ObjectToDiary(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in ObjectToDiary for " + iName + " is null!");
                return;
            }
            // The whole parameter table is forwarded to the Console window as AddObjectToDiary.
            CallToWindow(iName, "Console", "AddObjectToDiary", prms);
        }
        // Убирает курсор с рамкой
        private void HideCursorObject(object paramHash)
        {
            Cur.HidePluggedObject();
        }
        // Показывает курсор с рамкой
        private void ShowCursorObject(object paramHash)
        {
            Cur.ShowPluggedObject();
        }
        // Восстановление состояний объекта
        private void RecoverGOState(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in RecoverGOState for " + iName + " is null!");
                return;
            }
            // ObjectList must be a non-empty GameObject array; null elements are skipped.
            GameObject[] lst = prms["ObjectList"] as GameObject[];
            if (lst == null || lst.Length == 0) {
                if (Stat.isDebug) Debug.LogWarning("paramHash[ObjectList] in RecoverGOState for " + iName + " is null or empty!");
                return;
            }
            BaseWindowControl targetWindow = this.GetWindowControl();
            // Reads Saved/GOStatesSaved, creating the section if absent.
            Hashtable goStatesSaved = targetWindow.GetSubSaved("GOStatesSaved");
            string objectName;
            GOState objectState;
            foreach (GameObject g in lst) {
                if (g == null) {
                    continue;
                }
                // The key is SubstrAfterFirst of the object's GetFullName for a slash;
                // SaveGOState, ResetGOState, InitGOState and ParseGOStates all depend on this same
                // form.
                objectName = g.GetFullName().SubstrAfterFirst("/");
                if (!goStatesSaved.Contains(objectName)) {
                    continue;
                }
                objectState = GOState.Deserialize(goStatesSaved[objectName] as string);
                // Objects without a saved state stay unchanged, and nothing is saved afterwards.
                GOState.Recover(g,objectState);
            }
        }
        // Сохраняет состояния объекта
        public void SaveGOState(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in SaveGOState for " + iName + " is null!");
                return;
            }
            GameObject[] lst = prms["ObjectList"] as GameObject[];
            if (lst == null || lst.Length == 0) {
                if (Stat.isDebug) Debug.LogWarning("paramHash[ObjectList] in SaveGOState for " + iName + " is null or empty!");
                return;
            }
            BaseWindowControl targetWindow = this.GetWindowControl();
            // Writes each object's current GOState, serialized, under its key in GOStatesSaved.
            Hashtable goStatesSaved = targetWindow.GetSubSaved("GOStatesSaved");
            string goName;
            GOState objectState;
            foreach (GameObject g in lst) {
                if (g == null) {
                    continue;
                }
                goName = g.GetFullName().SubstrAfterFirst("/");
                objectState = GOState.Create(g);
                goStatesSaved.AddEx(goName, objectState.Serialize());
            }
            // Saved on the target window, whose ParseGOStates reads these states on the next init.
            targetWindow.SaveConfig();
        }
        /// <summary>
        /// Like RecoverGOState, but reads the GOStatesInit snapshots taken by InitGOState.
        /// </summary>
        private void ResetGOState(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in ResetGOState for " + iName + " is null!");
                return;
            }
            GameObject[] lst = prms["ObjectList"] as GameObject[];
            if (lst == null || lst.Length == 0) {
                if (Stat.isDebug) Debug.LogWarning("paramHash[ObjectList] in ResetGOState for " + iName + " is null or empty!");
                return;
            }
            BaseWindowControl targetWindow = this.GetWindowControl();
            Hashtable goStatesInit = targetWindow.GetSubSaved("GOStatesInit");
            string objectName;
            GOState objectState;
            foreach (GameObject g in lst) {
                if (g == null) {
                    continue;
                }
                objectName = g.GetFullName().SubstrAfterFirst("/");
                if (!goStatesInit.Contains(objectName)) {
                    continue;
                }
                objectState = GOState.Deserialize(goStatesInit[objectName] as string);
                GOState.Recover(g,objectState);
            }
        }
        // Запоминает состояния объекта
        public void InitGOState(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in InitGOState for " + iName + " is null!");
                return;
            }
            GameObject[] lst = prms["ObjectList"] as GameObject[];
            if (lst == null || lst.Length == 0) {
                if (Stat.isDebug) Debug.LogWarning("paramHash[ObjectList] in InitGOState for " + iName + " is null or empty!");
                return;
            }
            BaseWindowControl targetWindow = this.GetWindowControl();
            // Records states in GOStatesInit for ResetGOState; this section is separate from
            // GOStatesSaved, so ParseGOStates never applies it.
            Hashtable goStatesInit = targetWindow.GetSubSaved("GOStatesInit");
            string goName;
            GOState objectState;
            foreach (GameObject g in lst) {
                if (g == null) {
                    continue;
                }
                goName = g.GetFullName().SubstrAfterFirst("/");
                objectState = GOState.Create(g);
                goStatesInit.AddEx(goName, objectState.Serialize());
            }
            targetWindow.SaveConfig();
        }
        // Открывает URL из параметров Settings
        public void OpenMoreGamesURL(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                if (Stat.isDebug) Debug.LogWarning("paramHash in OpenMoreGamesURL for " + iName + " is null!");
                return;
            }
            string urlKey = prms["StringParameter1"] as string;
            if (urlKey == null) {
                if (Stat.isDebug) Debug.LogWarning("StringParameter1 in OpenMoreGamesURL for " + iName + " is null!");
                return;
            } else {
                // The setting key is MoreGamesUrl_ plus StringParameter1, so StringParameter1 Main
                // reads MoreGamesUrl_Main from SETTINGS.
                urlKey = "MoreGamesUrl_" + urlKey;
                string url = Reg.Get<string>("SETTINGS", urlKey);
                if (string.IsNullOrEmpty(url)) {
                    if (Stat.isDebug) Debug.LogWarning("Not found " + urlKey + " in Settings");
                    return;
                }
                Application.OpenURL(url);
            }
        }
        // Выгрузка неиспользуемых ассетов
        public void UnloadUnusedAssets(object paramHash)
        {
            float curTime = Time.time;
            // Runs at most once per 300 seconds of game time, and a stored time of 0 counts as
            // never. With the last unload at 100 s, a call at 350 s is skipped and one at 400 s
            // runs.
            if (((curTime - Reg.lastTimeUnload) >= 300f) || (Reg.lastTimeUnload == 0f)) {
                Debug.LogWarning("Unload Unused Assets");
                Resources.UnloadUnusedAssets();
                Reg.lastTimeUnload = curTime;
            }
        }
        # region Links
        // Показывает линк
        private void ShowThoughtLink(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            // The thought reaches Console only if the pair conditions pass for this window's name.
            if (CheckIfPairs(prms, iName)) {
                CallToWindow(iName, "Console", "ShowThought", paramHash as Hashtable);
            }
        }
        // Добавляет сообщение в дневник
        private void DiaryMessageLink(object paramHash)
        {
            // Forwarded unchanged to Console as DiaryMessage; like the other links below, it is
            // queued when Console is not live.
            CallToWindow(iName, "Console", "DiaryMessage", paramHash as Hashtable);
        }
        /// <summary>
        /// Forwarded unchanged to the TrophyRoom window as HerbMessage.
        /// </summary>
        private void TrophyRoomMessageLink(object paramHash)
        {
            CallToWindow(iName, "TrophyRoom", "HerbMessage", paramHash as Hashtable);
        }
        /// <summary>
        /// Forwarded unchanged to the GameMap window as SetMap.
        /// </summary>
        private void GameMapMessageLink(object paramHash)
        {
            CallToWindow(iName, "GameMap", "SetMap", paramHash as Hashtable);
        }
        private void AchievementsMessageLink(object paramHash)
        {
            // The PLAYER Achievements table maps achievement names to earned flags; without it the
            // call logs and stops.
            Hashtable achievements = Reg.Get<Hashtable>("PLAYER", "Achievements");
            if (achievements == null) {
                if (Stat.isDebug) Debug.LogError("Achievements table not found in Reg PLAYER section", gameObject);
                return;
            }
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            string achievanceName = prms["StringParameter1"] as string;
            Hashtable origin = prms["OriginalMessageHash"] as Hashtable;
            string param1 = origin["ParametersPairs"] as string;
            // Acts only for a named achievement whose flag is still false.
            if (!string.IsNullOrEmpty(achievanceName) && !(bool)achievements[achievanceName]) {
                // A ShowAchievements message, carrying the original ParametersPairs string when
                // present, is queued for PlayerRoom.
                Hashtable pmhash = new Hashtable();
                pmhash.Add("Message", "ShowAchievements");
                pmhash.Add("Parameters", achievanceName);
                if (!string.IsNullOrEmpty(param1)) {
                    pmhash.Add("ParametersPairs", param1);
                }
                BaseControl.PutMsgToShared("PlayerRoom", pmhash);
                Hashtable awind = new Hashtable();
                awind.Add("StringParameter1", achievanceName);
                if (prms.Contains("ParametersPairs")) {
                    awind.Add("ParametersPairs", prms["ParametersPairs"] as Hashtable);
                }
                // The same table becomes OriginalMessageHash, so if Console is not live
                // CallToWindow queues exactly this message for it.
                awind.Add("OriginalMessageHash", pmhash);
                CallToWindow("AchievementsMessageLink", "Console", "ShowAchievements", awind);
            }
        }
        // Закрывает дневник
        private void CloseDiaryLink(object paramHash)
        {
            CallToWindow(iName, "Console", "CloseDiary", paramHash as Hashtable);
        }
        // Поднимает инвентарь вверх
        private void SlideUpInventoryLink(object paramHash)
        {
            CallToWindow(iName, "Console", "SlideUpInventory", paramHash as Hashtable);
        }
        // Запускает диалог
        private void StartDialogueLink(object paramHash)
        {
            CallToWindow(iName, "Console", "StartDialogue", paramHash as Hashtable);
        }
        /// <summary>
        /// Each console link from here on forwards its parameters to the Console message of the
        /// same name without the Link suffix.
        /// </summary>
        private void SetInvConsoleLink(object paramHash)
        {
            CallToWindow(iName, "Console", "SetInvConsole", paramHash as Hashtable);
        }
        private void SetInvPrepareConsoleLink(object paramHash)
        {
            CallToWindow(iName, "Console", "SetInvPrepareConsole", paramHash as Hashtable);
        }
        private void SetDlgConsoleLink(object paramHash)
        {
            CallToWindow(iName, "Console", "SetDlgConsole", paramHash as Hashtable);
        }
        private void SetHOConsoleLink(object paramHash)
        {
            CallToWindow(iName, "Console", "SetHOConsole", paramHash as Hashtable);
        }
        private void SetMGConsoleLink(object paramHash)
        {
            CallToWindow(iName, "Console", "SetMGConsole", paramHash as Hashtable);
        }
        private void SetNoneConsoleLink(object paramHash)
        {
            CallToWindow(iName, "Console", "SetNoneConsole", paramHash as Hashtable);
        }
        #endregion
        
        /// <summary>
        /// Saved-list form: switches off interactivity of every interactive master control not
        /// named in StringList and records the names in Saved/DisabledInteractiveList, which
        /// EnableDisabledInteractive reads to undo it.
        /// </summary>
        private void DisableInteractiveExceptList(object paramHash)
        {
            Hashtable prms = paramHash as Hashtable;
            if (prms == null) {
                return;
            }
            List<string> names = prms["StringList"] as List<string>;
            if (names == null) {
                names = new List<string>();
            }
            // AllControls in the exception list excludes every control, so nothing changes.
            if (names.Contains("AllControls")) {
                return;
            }
            // Saved and its DisabledInteractiveList are created, or replaced when they hold the
            // wrong type.
            if (!iConfig.Contains("Saved")) {
                iConfig.Add("Saved", new Hashtable());
            }
            Hashtable saved = iConfig["Saved"] as Hashtable;
            if (saved == null) {
                saved = new Hashtable();
                iConfig["Saved"] = saved;
            }
            if (!saved.Contains("DisabledInteractiveList")) {
                saved.Add("DisabledInteractiveList", new ArrayList());
            }
            ArrayList disabledHash = saved["DisabledInteractiveList"] as ArrayList;
            if (disabledHash == null) {
                disabledHash = new ArrayList();
                saved["DisabledInteractiveList"] = disabledHash;
            }
            bool storeChanged = false;
            BaseMasterInterfaceControl ctrl;
            foreach (string controlName in iInterfaceControls.Keys) {
                if (!names.Contains(controlName)) { // если контрол не содержится в списке исключений
                    ctrl = iInterfaceControls[controlName] as BaseMasterInterfaceControl;
                    // Controls that are interactive now are switched off and recorded, whether or
                    // not they are enabled.
                    if (ctrl != null && ctrl.interfaceInteractive) {
                        ctrl.ChangeInteractive(false, false, true);
                        disabledHash.Add(controlName);
                        storeChanged = true;
                    }
                }
            }
            // Saved only when at least one control changed.
            if (storeChanged) {
                SaveConfig();
            }
        }
        /// <summary>
        /// Re-enables interactivity on listed controls that are still off, then empties the saved
        /// list and saves.
        /// </summary>
        private void EnableDisabledInteractive(object paramHash)
        {
            if (!iConfig.Contains("Saved")) {
                return;
            }
            Hashtable saved = iConfig["Saved"] as Hashtable;
            if (saved == null) {
                return;
            }
            if (!saved.Contains("DisabledInteractiveList")) {
                return;
            }
            ArrayList disabledHash = saved["DisabledInteractiveList"] as ArrayList;
            if (disabledHash == null) {
                return;
            }
            BaseMasterInterfaceControl ctrl;
            foreach (string controlName in disabledHash) {
                ctrl = iInterfaceControls[controlName] as BaseMasterInterfaceControl;
                if (ctrl != null && !ctrl.interfaceInteractive) {
                    ctrl.ChangeInteractive(true, false, true);
                }
            }
            // The list is emptied even for controls skipped because they were already interactive.
            disabledHash.Clear();
            SaveConfig();
        }
         
        #region CallAction
        /// <summary>
        /// Applies work left for this window in the SHARED section under its name.
        /// </summary>
        public void CallActionsFromShared()
        {
            Hashtable sharedActions = Reg.Get<Hashtable>("SHARED", iName);
            if (sharedActions == null) {
                return;
            }
            // Walks a clone because entries of sharedActions are overwritten inside the loop, and
            // a live Hashtable enumeration throws after such a change.
            Hashtable clone = (Hashtable)sharedActions.Clone();
            bool changedshared = false;
            bool changed = false;
            foreach (string actionName in clone.Keys) {
                // HintSteps, EnableCounts, ZeroCounts and DoMessages hold tables or lists handled
                // by their helpers; every other key is a bool flag.
                if (actionName == "HintSteps") {
                    changed = HintStepsFromShared((Hashtable)sharedActions[actionName]);
                    if (changed) {
                        changedshared = true;
                    }
                    continue;
                }
                if (actionName == "EnableCounts") {
                    changed = EnableCountsFromShared((Hashtable)sharedActions[actionName]);
                    if (changed) {
                        changedshared = true;
                    }
                    continue;
                }
                if (actionName == "ZeroCounts") {
                    changed = ZeroCountsFromShared((Hashtable)sharedActions[actionName]);
                    if (changed) {
                        changedshared = true;
                    }
                    continue;
                }
                if (actionName == "DoMessages") {
                    changed = DoMessagesFromShared((ArrayList)sharedActions[actionName]);
                    if (changed) {
                        changedshared = true;
                    }
                    continue;
                }
                // A false flag runs the action of that name and is set to true, so it runs only
                // once.
                if (!(bool)sharedActions[actionName]) {
                    CallAction(actionName);
                    sharedActions[actionName] = true;
                    changedshared = true;
                }
            }
            // Shared data is saved once at the end if anything changed.
            if (changedshared) {
               Plr.SaveShared();
            }
        }
        /// <summary>
        /// Adds each shared step to the saved state of an existing hint, so a saved 3 with a step
        /// of -1 becomes 2; steps for unknown hints are dropped.
        /// </summary>
        private bool HintStepsFromShared(Hashtable hintSteps)
        {
            bool wasCangesd = false;
            int newhint;
            Hashtable hintAll = GetHintStates();
            foreach (string hint in hintSteps.Keys) {
                if (hintAll.Contains(hint)) {
                    newhint = (int)hintAll[hint] + (int)hintSteps[hint];
                    hintAll[hint] = newhint;
                    wasCangesd = true;
                }
            }
            // The step table is emptied in every case, so steps apply once.
            hintSteps.Clear();
            if (wasCangesd) {
                SaveConfig();
            }
            return wasCangesd;
        }
        /// <summary>
        /// Adds each pending delta to the matching control's enable count; deltas for unknown
        /// controls are dropped when the table is cleared.
        /// </summary>
        private bool EnableCountsFromShared(Hashtable enableCounts)
        {
            bool wasChanged = false;
            int newingr;
            foreach (string ingr in enableCounts.Keys) {
                newingr = (int)enableCounts[ingr];
                if (iInterfaceControls.ContainsKey(ingr)) {
                   ((BaseMasterInterfaceControl)(iInterfaceControls[ingr])).ChangeEnableCount(newingr);
                   wasChanged = true;
                }
            }
            enableCounts.Clear();
            if (wasChanged) {
                SaveConfig();
            }
            return wasChanged;
        }
        /// <summary>
        /// Same as EnableCountsFromShared, but for zero counts.
        /// </summary>
        private bool ZeroCountsFromShared(Hashtable zeroCounts)
        {
            bool wasChanged = false;
            int newval;
            foreach (string ingr in zeroCounts.Keys) {
                newval = (int)zeroCounts[ingr];
                if (iInterfaceControls.ContainsKey(ingr)) {
                   ((BaseMasterInterfaceControl)(iInterfaceControls[ingr])).ChangeZeroCount(newval);
                   wasChanged = true;
                }
            }
            zeroCounts.Clear();
            if (wasChanged) {
                SaveConfig();
            }
            return wasChanged;
        }
        /// <summary>
        /// Delivers queued messages in order from the front, removing each one only after it was
        /// sent.
        /// </summary>
        private bool DoMessagesFromShared(ArrayList msgArray)
        {
            bool result = false;
            if (msgArray.Count > 0) {
                // The count is fixed before the loop because each pass removes the first element.
                int subarrayCount = msgArray.Count;
                for (int i = 0; i < subarrayCount; i++) {
                    // Processing stops at the first entry that is not a table or lacks Message or
                    // Parameters, leaving it and later entries queued. With three entries and the
                    // second lacking Message, the first is sent and removed and two remain.
                    Hashtable item = msgArray[0] as Hashtable;
                    if (item == null) {
                        break;
                    }
                    // ParseMessage works on a CloneRecursive copy, so the queued entry stays
                    // untouched until it is removed.
                    Hashtable prms = item.CloneRecursive();
                    ParseMessage(prms);
                    string msg = (string)prms["Message"];
                    if (string.IsNullOrEmpty(msg)) {
                        break;
                    }
                    Hashtable msgHash = (Hashtable)prms["Parameters"];
                    if (msgHash == null) {
                        break;
                    }
                    CallMessage(gameObject, msg, msgHash);
                    msgArray.RemoveAt(0);
                    result = true;
                }
            }
            return result;
        }
        // Уменьшение шага подсказки
        public void HintStep(string hintNum)
        {
            // Unknown hint numbers are ignored.
            Hashtable hintAll = GetHintStates();
            if (!hintAll.Contains(hintNum)) return;
            int curProz = (int)hintAll[hintNum];
            // Counts the hint down by one; at 0 it becomes eligible in GetPositionForHint, and
            // below 0 it no longer matches.
            curProz--;
            hintAll[hintNum] = curProz;
            SaveConfig();
        }
        /// <summary>
        /// Returns the first action in section whose flag is false, or an empty string; with
        /// deleteAction true it is marked done and the shared data saved. Hashtable order is
        /// unspecified, so which of several pending actions comes first is not fixed.
        /// </summary>
        public static string GetActionFromShared(string section, bool deleteAction = true)
        {
            string result = string.Empty;
            Hashtable sharedHash = Reg.Get<Hashtable>("SHARED", section);
            if (sharedHash == null) {
                return result;
            }
            Hashtable clone = (Hashtable)sharedHash.Clone();
            bool storeWindow = false;
            foreach (string actionName in clone.Keys) {
                if ((bool)sharedHash[actionName]) {
                    continue;
                }
                result = actionName;
                if (deleteAction) {
                   sharedHash[actionName] = true;
                   storeWindow = true;
                }
                break;
            }
            if (storeWindow) {
               Plr.SaveShared();
            }
            return result;
        }
        /// <summary>
        /// Lists every action in section whose flag is still false, without marking any.
        /// </summary>
        public static List<string> GetListFromShared(string section)
        {
            List<string> murray = new List<string>();
            Hashtable sharedHash = Reg.Get<Hashtable>("SHARED", section);
            if (sharedHash == null) {
                return murray;
            }
            Hashtable clone = (Hashtable)sharedHash.Clone();
            foreach (string actionName in clone.Keys) {
                if ((bool)sharedHash[actionName]) {
                    continue;
                }
                murray.Add(actionName);
            }
            return murray;
        }
        /// <summary>
        /// Marks one named action as done; an absent name changes and saves nothing.
        /// </summary>
        public static void DisableFromShared(string section, string item)
        {
            Hashtable sharedHash = Reg.Get<Hashtable>("SHARED", section);
            if (sharedHash == null) {
                return;
            }
            Hashtable clone = (Hashtable)sharedHash.Clone();
            bool storeWindow = false;
            foreach (string actionName in clone.Keys) {
                if (actionName != item) {
                    continue;
                }
                sharedHash[actionName] = true;
                storeWindow = true;
                break;
            }
            if (storeWindow) {
                Plr.SaveShared();
            }
        }
        #endregion
        
        #region Jump dialog proc
        /// <summary>
        /// Adds a jump name once; a repeat is ignored.
        /// </summary>
        public void AddJumpPrepare(string jumpName)
        {
            if (! jumpList.Contains(jumpName)) {
               jumpList.Add(jumpName);
            }
        }
        public void RemoveJumpPrepare(string jumpName)
        {
            if (jumpList.Contains(jumpName)) {
                jumpList.Remove(jumpName);
            }
        }
        #endregion
        
        #region SoundPrepare
        /// <summary>
        /// Registers an external sound for this window once; internal sounds, empty names, names
        /// already held and a Volume of 0 or less are skipped.
        /// </summary>
        public void SoundPrepare(Hashtable soundParams, string dir = "")
        {
             if (soundParams == null) {
                 return;
             }
             bool intFlag = CfgRequiredVal<bool>(iName, soundParams, "Internal");
             if (intFlag) {
               return;
             }
             string sndName = CfgRequiredVal<string>(iName, soundParams, "Name");
             if (string.IsNullOrEmpty(sndName)) {
                 return;
             }
             // Names are qualified by dir or by the window name, as SoundName builds them.
             sndName = SoundName(sndName, dir);
             if (soundHash.Contains(sndName)) {
                 return;
             }
             float volume = CfgRequiredVal<float>(iName, soundParams, "Volume");
             if (volume <= 0) {
                 return;
             }
             SoundMgr.RegExternalSoundElement(sndName, volume);
             // The count starts at 1; a name already in soundHash returns earlier, so a second
             // prepare does not raise it.
             soundHash.Add(sndName, 1);
        }
        /// <summary>
        /// Releases a sound given the same parameters and dir used with SoundPrepare; internal
        /// sounds are never released here.
        /// </summary>
        public void SoundUnprepare(Hashtable soundParams, string dir = "")
        {
             if (soundParams == null) {
                 return;
             }
             bool intFlag = CfgRequiredVal<bool>(iName, soundParams, "Internal");
             if (intFlag) {
               return;
             }
             string sndName = CfgRequiredVal<string>(iName, soundParams, "Name");
             if (string.IsNullOrEmpty(sndName)) {
                 return;
             }
             sndName = SoundName(sndName, dir);
             SoundUnprepare(sndName);
        }
        /// <summary>
        /// Lowers the use count and unregisters at 0: a count of 1 becomes 0, so
        /// SoundMgr.UnregSoundElement runs and the key is removed.
        /// </summary>
        private void SoundUnprepare(string sndName)
        {
             if (!soundHash.Contains(sndName)) {
                 return;
             }
             soundHash[sndName] = (int)soundHash[sndName] - 1;
             if ((int)soundHash[sndName] == 0) {
                 SoundMgr.UnregSoundElement(sndName);
                 soundHash.Remove(sndName);
             }
        }
        /// <summary>
        /// An empty dir prefixes the window name, so window Menu and sound click give Menu/click,
        /// while dir Common gives Common/click.
        /// </summary>
        private string SoundName(string sndName, string dir = "")
        {
            string resultStr;
            if (string.IsNullOrEmpty(dir)) {
                 resultStr = iName + "/" + sndName;
             } else {
                 resultStr = dir + "/" + sndName;
             }
            return resultStr;
        }
        /// <summary>
        /// True if any other live window holds the same qualified sound name; DoKill keeps such
        /// sounds registered.
        /// </summary>
        private bool CheckSoundUse(string sndName)
        {
            BaseWindowControl wControl;
            foreach (string winName in iWindowControls.Keys) {
                if (winName == iName) {
                    continue;
                }
                wControl = iWindowControls[winName];
                if (wControl.soundHash.Contains(sndName)) {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region VideoPrepare
        /// <summary>
        /// Registers a video once, as internal or external according to the Internal flag; empty
        /// names and names already held are skipped.
        /// </summary>
        public void VideoPrepare(Hashtable videoParams)
        {
             if (videoParams == null) {
                 return;
             }
             bool intFlag = CfgRequiredVal<bool>(iName, videoParams, "Internal");
             string videoName = CfgRequiredVal<string>(iName, videoParams, "Name");
             if (string.IsNullOrEmpty(videoName)) {
                 return;
             }
            // With dir root the bare video name is used, so windows share videos by name.
            string dir = "root";
             videoName = VideoName(videoName, dir);
             if (videoHash.Contains(videoName)) {
                 return;
             }
             if (intFlag) {
                 VideoMgr.RegInternalVideoElement(videoName);
             } else {
                 VideoMgr.RegExternalVideoElement(videoName);
             }
             videoHash.Add(videoName, 1);
        }
        /// <summary>
        /// Releases external videos only; internal ones stay registered until DoKill.
        /// </summary>
        public void VideoUnprepare(Hashtable videoParams)
        {
             if (videoParams == null) {
                 return;
             }
             bool intFlag = CfgRequiredVal<bool>(iName, videoParams, "Internal");
             if (intFlag) {
               return;
             }
             string videoName = CfgRequiredVal<string>(iName, videoParams, "Name");
             if (string.IsNullOrEmpty(videoName)) {
                 return;
             }
            string dir = "root";
             videoName = VideoName(videoName, dir);
             VideoUnprepare(videoName);
        }
        /// <summary>
        /// Same count rule as SoundUnprepare.
        /// </summary>
        private void VideoUnprepare(string videoName)
        {
             if (!videoHash.Contains(videoName)) {
                 return;
             }
             videoHash[videoName] = (int)videoHash[videoName] - 1;
             if ((int)videoHash[videoName] == 0) {
                 VideoMgr.UnregVideoElement(videoName);
                 videoHash.Remove(videoName);
             }
        }
        /// <summary>
        /// An empty dir gives window/name, root gives the bare name, and any other dir gives
        /// dir/name.
        /// </summary>
        private string VideoName(string videoName, string dir = "")
        {
            string resultStr;
            if (string.IsNullOrEmpty(dir)) {
                 resultStr = iName + "/" + videoName;
            } else if (dir == "root") {
                resultStr = videoName;
             } else {
                 resultStr = dir + "/" + videoName;
             }
            return resultStr;
        }
        /// <summary>
        /// True if another live window holds the same video name.
        /// </summary>
        private bool CheckVideoUse(string videoName)
        {
            BaseWindowControl wControl;
            foreach (string winName in iWindowControls.Keys) {
                if (winName == iName) {
                    continue;
                }
                wControl = iWindowControls[winName];
                if (wControl.videoHash.Contains(videoName)) {
                    return true;
                }
            }
            return false;
        }
        #endregion
        public List<string> GetJumpList()
        {
            // Returns a copy, so callers can change it without touching jumpList.
            List<string> newList = jumpList.GetRange(0, jumpList.Count);
            return newList;
        }
        /// <summary>
        /// Picks the live object with the lowest value from BaseControl.objectsForHint.
        /// </summary>
        public static GameObject GetObjectForHint()
        {
            List<KeyValuePair<GameObject,int>> list = new List<KeyValuePair<GameObject,int>>(BaseControl.objectsForHint);
            // Sorted ascending by value, so entries with values 3, 1 and 2 are tried in the order
            // 1, 2, 3.
            list.Sort((firstPair, nextPair) =>
                      {
                         return firstPair.Value.CompareTo(nextPair.Value);
                      }
                     );
            if (list.Count > 0) {
               GameObject resultObject = null;
               BaseControl bCnt;
               // Objects without a BaseControl or not alive are skipped; if none qualifies, null
               // is returned.
               for (int i = 0; i < list.Count; i++) {
                  resultObject = list[i].Key;
                  bCnt = resultObject.GetControl<BaseControl>();
                  if (bCnt == null) {
                      resultObject = null;
                  } else if (!bCnt.iAlive) {
                      resultObject = null;
                  } else {
                      break;
                  }
               }
               if (Stat.isDebug && resultObject != null) Debug.LogWarning("Object for hint: " + resultObject.name);
               return resultObject;
            }
            return null;
        }
        // Отключает интерактив со всех контролов, кроме заданных
        public void DisableInteractiveExceptList(List<string> targetNames)
        {
            // In-memory form; the list is created on first use.
            if (disabledInteractiveList == null) {
                disabledInteractiveList = new List<BaseMasterInterfaceControl>();
            }
            if (targetNames.Contains("AllControls")) {
                return;
            }
            BaseMasterInterfaceControl ctrl;
            foreach (string controlName in iInterfaceControls.Keys) {
                if (!targetNames.Contains(controlName)) { // если контрол не содержится в списке исключений
                    ctrl = iInterfaceControls[controlName] as BaseMasterInterfaceControl;
                    // Unlike the saved form, only controls that are both enabled and interactive
                    // are switched off.
                    if (ctrl != null && ctrl.interfaceEnabled && ctrl.interfaceInteractive) {
                        ctrl.ChangeInteractive(false, false, true);
                        disabledInteractiveList.Add(ctrl);
                    }
                }
            }
        }
        /// <summary>
        /// Restores interactivity on recorded controls that are still enabled and not interactive,
        /// then forgets the list.
        /// </summary>
        public void EnableInteractiveByList()
        {
            if (disabledInteractiveList == null) {
                return;
            }
            foreach (BaseMasterInterfaceControl ctrl in disabledInteractiveList) {
                if (ctrl != null && ctrl.interfaceEnabled && !ctrl.interfaceInteractive) {
                    ctrl.ChangeInteractive(true, false, true);
                }
            }
            disabledInteractiveList.Clear();
        }
        /// <summary>
        /// Keeps both disabled lists in step for one control: state true adds it and false removes
        /// it. The saved list changes only if Saved/DisabledInteractiveList already exists, and
        /// nothing is saved here.
        /// </summary>
        public void ChangeInteractiveList(BaseMasterInterfaceControl ctrl, bool state)
        {
            if (disabledInteractiveList != null) {
                if (disabledInteractiveList.Contains(ctrl)) {
                    if (!state) {
                        disabledInteractiveList.Remove(ctrl);
                    }
                } else {
                    if (state) {
                        disabledInteractiveList.Add(ctrl);
                    }
                }
            }
            if (iConfig.Contains("Saved")) {
                Hashtable saved = iConfig["Saved"] as Hashtable;
                if (saved != null) {
                    if (saved.Contains("DisabledInteractiveList")) {
                        ArrayList disabledHash = saved["DisabledInteractiveList"] as ArrayList;
                        if (disabledHash != null) {
                            if (disabledHash.Contains(ctrl.iName)) {
                                if (!state) disabledHash.Remove(ctrl.iName);
                            } else {
                                if (state) disabledHash.Add(ctrl.iName);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns Saved/HintStates, creating both levels on demand; null only when iConfig is
        /// null.
        /// </summary>
        public Hashtable GetHintStates()
        {
            if (iConfig == null) {
                return null;
            }
            if (!iConfig.Contains("Saved")) {
                iConfig.Add("Saved", new Hashtable());
            }
            Hashtable saved = (Hashtable)iConfig["Saved"];
            if (!saved.Contains("HintStates")) {
                saved.Add("HintStates", new Hashtable());
            }
            Hashtable hints = (Hashtable)saved["HintStates"];
            return hints;
        }
        public Vector2[] GetPositionForHint()
        {
            // Two points; the second is filled only by a HintsEx entry that has pos1.
            Vector2[] resultHintPos = new Vector2[2]{failpos,failpos};
            Hashtable hintAll = GetHintStates();
            // Keys are sorted with AlphanumComparer so hints are tried in a fixed order rather
            // than Hashtable order.
            string[] hintStr = new string[hintAll.Count];
            hintAll.Keys.CopyTo(hintStr,0);
            List<string> hintStrSort = new List<string>(hintStr);
            AlphanumComparer ac = new AlphanumComparer();
            hintStrSort.Sort(ac);
            Hashtable hintParam;
            string placeHolder;
            BaseControl placeControl;
            string dispHint;
            foreach(string hintN in hintStrSort) {
                // The first hint in sorted order that is configured and whose saved state is
                // exactly 0 is chosen.
                if (iHints.Contains(hintN) && hintAll.Contains(hintN) && (int)hintAll[hintN] == 0) {
                    hintParam = iHints[hintN] as Hashtable;
                    if (hintParam == null) {
                        if (Stat.isDebug) Debug.LogError ("In window [" + iName + "] selected hint №" + hintN + ". hintParam is null!");
                        break;
                    }
                    dispHint = string.Empty;
                    if (hintParam.Contains("name")) {
                        dispHint = hintParam["name"] as string;
                    }
                    if (!string.IsNullOrEmpty(dispHint)) {
                        dispHint = ", name: " + dispHint;
                    } else {
                        dispHint = string.Empty;
                    }
                    // With control, the point is the control's world x and y plus the optional
                    // position offset; a control at (400, 300) with position (20, -10) gives (420,
                    // 290).
                    if (hintParam.Contains("control")) {
                        placeHolder = hintParam["control"] as string;
                        if (!string.IsNullOrEmpty(placeHolder)) {
                            if (iInterfaceControls.ContainsKey(placeHolder)) {
                               placeControl = iInterfaceControls[placeHolder];
                               if (placeControl != null) {
                                  resultHintPos[0] = new Vector2(placeControl.gameObject.transform.position.x, placeControl.gameObject.transform.position.y);
                                  if (hintParam.Contains("position")) {
                                      resultHintPos[0] += (Vector2)hintParam["position"];
                                  }
                                  if (Stat.isDebug) Debug.LogWarning ("In window [" + iName + "] selected hint №" + hintN + " to control " + placeControl.iName + " to pos " + resultHintPos + dispHint);
                               } else {
                                  if (Stat.isDebug) Debug.LogError ("In window [" + iName + "] selected hint №" + hintN + " to control " + placeHolder + " to pos " + resultHintPos + ". Control is null!");
                               }
                            } else {
                               if (Stat.isDebug) Debug.LogError ("In window [" + iName + "] selected hint №" + hintN + " to control " + placeHolder + " to pos " + resultHintPos + ". Control not found!");
                            }
                        } else {
                           if (Stat.isDebug) Debug.LogError ("In window [" + iName + "] selected hint №" + hintN + ". Control name is null!");
                        }
                    } else if (hintParam.Contains("position")) {
                        resultHintPos[0] = (Vector2)hintParam["position"];
                        if (Stat.isDebug) Debug.LogWarning ("In window [" + iName + "] selected hint №" + hintN + " to pos " + resultHintPos + dispHint);
                    } else {
                       if (Stat.isDebug) Debug.LogError ("In window [" + iName + "] selected hint №" + hintN + ". Not position in params!");
                    }
                    // The loop ends at the first eligible hint even when no point was found for
                    // it; the fallbacks below then apply.
                    break;
                }
            }
            // Falls back to HintsEx, which also replaces the second point.
            if (resultHintPos[0] == failpos) {
                resultHintPos = GetPosForHintsEx();
            }
            // Last fallback is a hint-flagged control; the second point keeps its value.
            if (resultHintPos[0] == failpos) {
                resultHintPos[0] = GetHintByControls();
            }
            return resultHintPos;
        }
        /// <summary>
        /// Returns pos, and pos1 if present, of the first HintsEx entry in sorted order whose
        /// conditions all hold; both points stay failpos if none matches.
        /// </summary>
        public Vector2[] GetPosForHintsEx()
        {
            Vector2[] resultHintPos = new Vector2[2]{failpos,failpos};
            string[] hintStr = new string[iHintsEx.Count];
            iHintsEx.Keys.CopyTo(hintStr,0);
            List<string> hintStrSort = new List<string>(hintStr);
            AlphanumComparer ac = new AlphanumComparer();
            hintStrSort.Sort(ac);
            Hashtable hintParam;
            string dispHint;
            foreach(string hintN in hintStrSort) {
                if (iHintsEx.Contains(hintN)) {
                    hintParam = iHintsEx[hintN] as Hashtable;
                    if (hintParam == null) {
                        continue;
                    }
                    dispHint = string.Empty;
                    if (hintParam.Contains("name")) {
                        dispHint = hintParam["name"] as string;
                    }
                    if (!string.IsNullOrEmpty(dispHint)) {
                        dispHint = ", name: " + dispHint;
                    } else {
                        dispHint = string.Empty;
                    }
                    // Entries without pos are skipped.
                    if (!hintParam.Contains("pos")) {
                        if (Stat.isDebug) Debug.LogError("In window [" + iName + "] hint №" + hintN + ". Not position (pos) in params!");
                        continue;
                    }
                    // An entry qualifies only if at least one recognised condition key was seen
                    // and none failed.
                    bool resultChecking = true;
                    bool findCheckParametrs = false;
                    foreach (string key in hintParam.Keys) {
                        // Condition keys end in + for must be true or - for must be false; other
                        // keys such as pos and name are ignored here.
                        bool checkPlus = key.EndsWith("+");
                        bool checkMinus = key.EndsWith("-");
                        if (!checkPlus && !checkMinus) {
                            continue;
                        }
                        // The first three letters, lowercased, choose the check: obj for object
                        // flags, dia for diary entries, inv for inventory items; other prefixes
                        // are ignored and do not count as conditions.
                        switch (key.Substring(0, 3).ToLower()) {
                            case "obj":
                                // Ren tests whether the object's ButtonInterfaceControl is
                                // enabled, or else whether its renderer is enabled; objRen- passes
                                // only when it is not.
                                if (key.Contains("Ren")) {
                                    GameObject keyObject = BaseControl.FindChildGO(gameObject, (hintParam[key] as string));
                                    if (keyObject != null) {
                                        ButtonInterfaceControl btnControl = keyObject.GetComponent<ButtonInterfaceControl>();
                                        if (btnControl != null) {
                                            bool rencheck = btnControl.interfaceEnabled;
                                            if (checkPlus && !rencheck) {
                                                resultChecking = false;
                                            }
                                            if (checkMinus && rencheck) {
                                                resultChecking = false;
                                            }
                                        } else {
                                            Renderer renRenderer = keyObject.renderer;
                                            if (renRenderer != null) {
                                                bool rencheck = renRenderer.enabled;
                                                if (checkPlus && !rencheck) {
                                                    resultChecking = false;
                                                }
                                                if (checkMinus && rencheck) {
                                                    resultChecking = false;
                                                }
                                            } else {
                                                if (Stat.isDebug) Debug.LogError("In window [" + iName + "] hint №" + hintN + ".\n" + key + ", " + hintParam[key] + " not found InterfaceControl or Renderer");
                                            }
                                        }
                                    }
                                }
                                // Col tests the button's interactive flag.
                                if (key.Contains("Col")) {
                                    GameObject colObject = BaseControl.FindChildGO(gameObject, (hintParam[key] as string));
                                    if (colObject != null) {
                                        ButtonInterfaceControl btnControl = colObject.GetComponent<ButtonInterfaceControl>();
                                        if (btnControl != null) {
                                            bool colcheck = btnControl.interfaceInteractive;
                                            if (checkPlus && !colcheck) {
                                                resultChecking = false;
                                            }
                                            if (checkMinus && colcheck) {
                                                resultChecking = false;
                                            }
                                        } else {
                                            if (Stat.isDebug) Debug.LogError("In window [" + iName + "] hint №" + hintN + ".\n" + key + ", " + hintParam[key] + " not found InterfaceControl");
                                        }
                                    }
                                }
                                // Clk tests the button's wasFirstClick flag.
                                if (key.Contains("Clk")) {
                                    GameObject clickObject = BaseControl.FindChildGO(gameObject, (hintParam[key] as string));
                                    if (clickObject != null) {
                                        ButtonInterfaceControl btnControl = clickObject.GetComponent<ButtonInterfaceControl>();
                                        if (btnControl != null) {
                                            bool clkcheck = btnControl.wasFirstClick;
                                            if (checkPlus && !clkcheck) {
                                                resultChecking = false;
                                            }
                                            if (checkMinus && clkcheck) {
                                                resultChecking = false;
                                            }
                                        } else {
                                            if (Stat.isDebug) Debug.LogError("In window [" + iName + "] hint №" + hintN + ".\n" + key + ", " + hintParam[key] + " not found InterfaceControl");
                                        }
                                    }
                                }
                                // An obj key counts as a condition even when its object is not
                                // found, in which case it does not fail the entry.
                                findCheckParametrs = true;
                            break;
                            case "dia":
                                // dia values are two integers joined by an underscore and turned
                                // into a diary key; 3_7 becomes Diary_003/7 through the D3 format.
                                string dKey = hintParam[key] as string;
                                string[] dArr = dKey.Split("_"[0]);
                                if (dArr.Length == 2) {
                                    int dKey1, dKey2;
                                    if (int.TryParse(dArr[0], out dKey1) && int.TryParse(dArr[1], out dKey2)) {
                                        dKey = "Diary_" + dKey1.ToString("D3") + "/" + dKey2;
                                        bool diachek = DiaryContains(dKey);
                                        if (checkPlus && !diachek) {
                                            resultChecking = false;
                                        }
                                        if (checkMinus && diachek) {
                                            resultChecking = false;
                                        }
                                    } else {
                                        if (Stat.isDebug) Debug.LogWarning("In window [" + iName + "] hint №" + hintN + ".\n" + key + ", " + dKey + " not int!");
                                    }
                                } else {
                                    if (Stat.isDebug) Debug.LogWarning("In window [" + iName + "] hint №" + hintN + ".\n" + key + ", " + dKey + " not 2 params");
                                }
                                findCheckParametrs = true;
                            break;
                            case "inv":
                                // inv passes when the result of InventoryMgr.Contains matches the
                                // + or - requirement.
                                bool invcheck = InventoryMgr.Contains(hintParam[key] as string);
                                if (checkPlus && !invcheck) {
                                    resultChecking = false;
                                }
                                if (checkMinus && invcheck) {
                                    resultChecking = false;
                                }
                                findCheckParametrs = true;
                            break;
                        }
                        // Stops checking the entry at the first failed condition.
                        if (!resultChecking) {
                            break;
                        }
                    }
                    if (findCheckParametrs && resultChecking) {
                        if (Stat.isDebug) Debug.LogWarning("In window [" + iName + "] hint №" + hintN + ".\n" + hintParam.ToStringRecursive());
                        resultHintPos[0] = (Vector2)hintParam["pos"];
                        if (hintParam.ContainsKey("pos1")) {
                            resultHintPos[1] = (Vector2)hintParam["pos1"];
                        }
                        break;
                    }
                }
            }
            return resultHintPos;
        }
        /// <summary>
        /// Returns the point of a control that is enabled, interactive, flagged for hints and meets
        /// its inventory and diary conditions, offset by hintOffset, or failpos if none. The loop
        /// has no break, so with several matches the last in enumeration order wins.
        /// </summary>
        public Vector2 GetHintByControls()
        {
            Vector2 pos = failpos;
            foreach (BaseInterfaceControl c in iInterfaceControls.Values) {
                BaseMasterInterfaceControl bmic = c as BaseMasterInterfaceControl;
                if (bmic == null) {
                    continue;
                }
                if (!bmic.interfaceEnabled || !bmic.interfaceInteractive) {
                    continue;
                }
                if (!bmic.hint) {
                    continue;
                }
                if (!InventoryMgr.Contains(bmic.hintInvCont)) {
                    continue;
                }
                if (!InventoryMgr.NoContains(bmic.hintInvNoCont)) {
                    continue;
                }
                // With an empty list DiaryContains still returns false while there is no
                // DiaryMessages section.
                if (!DiaryContains(bmic.hintDiaryCont)) {
                    continue;
                }
                if (!DiaryNoContains(bmic.hintDiaryNoCont)) {
                    continue;
                }
                pos = new Vector2(bmic.gameObject.transform.position.x, bmic.gameObject.transform.position.y)
                       + bmic.hintOffset;
            }
            return pos;
        }
        /// <summary>
        /// True only when the DiaryMessages section exists and holds every key; an empty list
        /// passes if the section exists.
        /// </summary>
        private bool DiaryContains(List<string> checkDiaryList)
        {
            Hashtable diary = Reg.GetSharedSection("DiaryMessages");
            if (diary == null) {
                return false;
            }
            foreach (string dkey in checkDiaryList) {
                if (!diary.Contains(dkey)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Single-key form, false when the section is missing.
        /// </summary>
        private bool DiaryContains(string checkDiary)
        {
            Hashtable diary = Reg.GetSharedSection("DiaryMessages");
            if (diary != null && diary.Contains(checkDiary)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when none of the keys is present; a missing section counts as none present.
        /// </summary>
        private bool DiaryNoContains(List<string> checkDiaryList)
        {
            Hashtable diary = Reg.GetSharedSection("DiaryMessages");
            if (diary == null) {
                return true;
            }
            foreach (string dkey in checkDiaryList) {
                if (diary.Contains(dkey)) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns a clone of iHints in which each saved hint state is added as currState; states
        /// for hints absent from iHints get a new table of their own.
        /// </summary>
        public Hashtable GetHintInfo()
        {
            // Hashtable.Clone is shallow, so the per-hint tables edited below are the same objects
            // iHints holds.
            Hashtable resultHash = iHints.Clone() as Hashtable;
            if (resultHash != null) {
                Hashtable hintAll = GetHintStates();
                Hashtable oneHintInfo;
                foreach (string key in hintAll.Keys) {
                    oneHintInfo = resultHash[key] as Hashtable;
                    if (oneHintInfo == null) {
                        oneHintInfo = new Hashtable();
                    }
                    oneHintInfo.AddEx("currState", hintAll[key]);
                    resultHash.AddEx(key, oneHintInfo);
                }
            }
            return resultHash;
        }
        // Отдает объект в инвентарь
        public void ObjectToInventory()
        {
           GameObject cursObj;
           // Acts only when Cur.GetObjectAndUnplug returns an object, which is then sent to
           // Console as ReturnItem under ItemToInventory.
           cursObj = Cur.GetObjectAndUnplug();
           if (cursObj != null) {
               Hashtable newPm = new Hashtable();
               newPm.Add("ItemToInventory", cursObj);
               string fromName = iName;
               CallToWindow(fromName, "Console", "ReturnItem", newPm);
           }
        }
        public void CallBeforeShow()
        {
            // The window's BeforeShow runs before those of its enabled controls; CallAfterHide
            // uses the reverse order.
            CallAction("BeforeShow");
            BaseMasterInterfaceControl ctrl;
            foreach (string ctrlName in iInterfaceControls.Keys) {
                ctrl = iInterfaceControls[ctrlName] as BaseMasterInterfaceControl;
                if (ctrl != null && ctrl.interfaceEnabled) {
                   ctrl.CallAction("BeforeShow");
                }
            }
        }
        /// <summary>
        /// AfterHide runs on enabled controls first and on the window last, mirroring
        /// CallBeforeShow.
        /// </summary>
        public void CallAfterHide()
        {
            BaseMasterInterfaceControl ctrl;
            foreach (string ctrlName in iInterfaceControls.Keys) {
                ctrl = iInterfaceControls[ctrlName] as BaseMasterInterfaceControl;
                if (ctrl != null && ctrl.interfaceEnabled) {
                   ctrl.CallAction("AfterHide");
                }
            }
            CallAction("AfterHide");
        }
        #endregion
    }
}
