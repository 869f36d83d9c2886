/*
 * Drives one interactive UI element from its config hashtable. It maps each InterfaceState to a
 * child GameObject, fades those objects in or out as the element is enabled or disabled, attaches
 * or removes BaseInteractiveControl components on the clickable state objects, and swaps visuals
 * between waiting, active and pressed looks. ParseConfig reads every setting, writes defaults back
 * into iConfig, builds the state-object map, then calls ChangeEnabled, which always ends in
 * ChangeInteractive. Along that path the named actions BeforeShow, AfterHide, Enable or Disable,
 * and BeginInteractive or EndInteractive are fired. The counter methods re-run ChangeEnabled, and
 * AddMasterByType picks the concrete subclass to add for an InterfaceType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
    public class BaseMasterInterfaceControl : BaseInterfaceControl
    {
        /// <summary>
        /// Fade time in seconds that ChangeState uses for every visual swap.
        /// </summary>
        public const float changeStateTime = 0.05f;
        /// <summary>
        /// Fade time in seconds for enabling or disabling outside the first parse; also the delay
        /// before AfterHide fires.
        /// </summary>
        public const float changeEnableTime = 0.1f;
        /// <summary>
        /// Only state objects for these states get a BaseInteractiveControl when the control turns
        /// interactive. Waiting, Pressed, FindedObject, Marker, Text and Disable objects are never
        /// made clickable.
        /// </summary>
        private static readonly List<InterfaceState> InteractiveStates = new List<InterfaceState> {
            InterfaceState.ActiveVisible,
            InterfaceState.ActiveInvisible,
            InterfaceState.ActiveInvisibleCopy,
            InterfaceState.ActiveSwitched,
            InterfaceState.ActiveText1,
            InterfaceState.ActiveText2
        };

        /// <summary>
        /// One GameObject per state, filled by AddStateGO, where the first object registered for a
        /// state wins. ChangeEnabled and ChangeInteractive iterate its keys.
        /// </summary>
        public Dictionary<InterfaceState, GameObject> iObjects;
        /// <summary>
        /// Vertex colour of each sprite-text state object, captured after TextColor runs in
        /// AddStateGO. ChangeState restores these colours when leaving an active state.
        /// </summary>
        private Dictionary<InterfaceState, Color> _iObjectsColor;
        /// <summary>
        /// Interactive components this control attached. Their alive state follows DoChangeAlive,
        /// and DoKill kills them.
        /// </summary>
        private List<BaseInteractiveControl> _iInteractiveControls;

        /// <summary>
        /// Last visual state applied. ChangeState ignores a request equal to this. ParseConfig sets
        /// it to Null before applying Waiting on an enabled control, and straight to Waiting on a
        /// disabled one, so a later Waiting request is then skipped.
        /// </summary>
        private InterfaceState _iState;

        /// <summary>
        /// Persisted under the config key Enabled whenever ChangeEnabled is called with save set.
        /// </summary>
        public bool interfaceEnabled;
        /// <summary>
        /// Persisted under the config key Interactive. It can be true while interfaceEnabled is
        /// false, but then no components are attached.
        /// </summary>
        public bool interfaceInteractive;
        /// <summary>
        /// Forwarded as the childs argument of every Sprt call in this class; read from the config
        /// key Childs, default true.
        /// </summary>
        public bool childs;

        /// <summary>
        /// Threshold for CheckGrantCount; nothing in this class changes enabling based on it.
        /// </summary>
        public int grantCount;
        /// <summary>
        /// ChangeEnableCount and SetEnableCount enable the control once currentEnableCount reaches
        /// this value.
        /// </summary>
        public int enableCount;
        /// <summary>
        /// The control counts as enabled by this counter only while the value is exactly zero.
        /// </summary>
        public int zeroCount;
        public int currentGrantCount;
        public int currentEnableCount;

        /// <summary>
        /// Set on the first MouseDown or MouseDownFirst action and saved, so MouseDownFirst fires
        /// once across saved sessions.
        /// </summary>
        public bool wasFirstClick;

        /// <summary>
        /// Lets BeginInteractive and EndInteractive alternate, each firing once per transition.
        /// </summary>
        private bool _interfaceInteractiveBegined;

        /// <summary>
        /// Parsed from the config key CheckObject. It stays null when the key is missing or empty.
        /// The same list reference is handed to every interactive component.
        /// </summary>
        private List<string> _checkObject;
        /// <summary>
        /// Not assigned in this class; GetWorkObjectNum looks it up in the CheckObject list.
        /// </summary>
        public string workObject;

        /// <summary>
        /// Config key Cursor. An empty value makes TuneCursor derive the cursor from iName and the
        /// CheckObject list.
        /// </summary>
        public string cursorType;

        public bool hint;
        public Vector2 hintOffset;
        /// <summary>
        /// The four hint lists stay null unless their config key holds a non-empty string.
        /// </summary>
        public List<string> hintInvCont;
        public List<string> hintInvNoCont;
        public List<string> hintDiaryCont;
        public List<string> hintDiaryNoCont;

        /// <summary>
        /// Creates the collections, then subscribes ten message names to handlers on this
        /// GameObject. DoKill removes the same ten, so any new name must be added in both places.
        /// </summary>
        protected override void DoInit()
        {
            iObjects = new Dictionary<InterfaceState, GameObject>();
            _iObjectsColor = new Dictionary<InterfaceState, Color>();
            _iInteractiveControls = new List<BaseInteractiveControl>();

            Msg.AddListener(gameObject, "DoMouseEnter", DoMouseEnter);
            Msg.AddListener(gameObject, "DoMouseExit", DoMouseExit);
            Msg.AddListener(gameObject, "DoMouseDown", DoMouseDown);
            Msg.AddListener(gameObject, "DoMouseUp", DoMouseUp);
            Msg.AddListener(gameObject, "DoMouseDrag", DoMouseDrag);
            Msg.AddListener(gameObject, "DoKeyboardInput", DoKeyboardInput);
            Msg.AddListener(gameObject, "DoMouseDownWrong", DoMouseDownWrong);
            Msg.AddListener(gameObject, "DoMouseUpWrong", DoMouseUpWrong);
            Msg.AddListener(gameObject, "DoMouseDownStar", DoMouseDownStar);
            Msg.AddListener(gameObject, "DoMouseUpStar", DoMouseUpStar);
        }

        /// <summary>
        /// Reverses DoInit: unsubscribes the same ten messages and clears the parsed lists in
        /// place. It kills every attached interactive component before emptying the maps.
        /// </summary>
        protected override void DoKill()
        {
            Msg.RemoveListener(gameObject, "DoMouseEnter", DoMouseEnter);
            Msg.RemoveListener(gameObject, "DoMouseExit", DoMouseExit);
            Msg.RemoveListener(gameObject, "DoMouseDown", DoMouseDown);
            Msg.RemoveListener(gameObject, "DoMouseUp", DoMouseUp);
            Msg.RemoveListener(gameObject, "DoMouseDrag", DoMouseDrag);
            Msg.RemoveListener(gameObject, "DoKeyboardInput", DoKeyboardInput);
            Msg.RemoveListener(gameObject, "DoMouseDownWrong", DoMouseDownWrong);
            Msg.RemoveListener(gameObject, "DoMouseUpWrong", DoMouseUpWrong);
            Msg.RemoveListener(gameObject, "DoMouseDownStar", DoMouseDownStar);
            Msg.RemoveListener(gameObject, "DoMouseUpStar", DoMouseUpStar);
            if (_checkObject != null)
            {
                _checkObject.Clear();
            }
            if (hintInvCont != null)
            {
                hintInvCont.Clear();
            }
            if (hintInvNoCont != null)
            {
                hintInvNoCont.Clear();
            }
            if (hintDiaryCont != null)
            {
                hintDiaryCont.Clear();
            }
            if (hintDiaryNoCont != null)
            {
                hintDiaryNoCont.Clear();
            }

            foreach (BaseInteractiveControl iInteractiveControl in _iInteractiveControls)
            {
                // Unity reports destroyed components as null, so entries destroyed elsewhere are
                // skipped.
                if (iInteractiveControl != null)
                {
                    iInteractiveControl.Kill();
                }
            }
            iObjects.Clear();
            _iObjectsColor.Clear();
            _iInteractiveControls.Clear();
        }

        /// <summary>
        /// After passing the alive flag to every attached component, it re-evaluates the
        /// interactive actions, because iAlive is one of their three conditions.
        /// </summary>
        protected override void DoChangeAlive(bool state)
        {
            base.DoChangeAlive(state);

            foreach (BaseInteractiveControl iInteractiveControl in _iInteractiveControls)
            {
                if (iInteractiveControl != null)
                {
                    iInteractiveControl.ChangeAlive(state);
                }
            }

            CallChangeInteractiveActions();
        }

        /// <summary>
        /// BeginInteractive fires only when alive, enabled and interactive are all true and it has
        /// not fired yet. EndInteractive fires when any of the three goes false after a begin. For
        /// example, disabling a live interactive control fires EndInteractive once, and disabling
        /// it again fires nothing.
        /// </summary>
        private void CallChangeInteractiveActions()
        {
            if (iAlive && interfaceEnabled && interfaceInteractive)
            {
                if (!_interfaceInteractiveBegined)
                {
                    CallAction("BeginInteractive");
                    _interfaceInteractiveBegined = true;
                }
            }
            else
            {
                if (_interfaceInteractiveBegined)
                {
                    _interfaceInteractiveBegined = false;
                    CallAction("EndInteractive");
                }
            }
        }

        /// <summary>
        /// Runs on every ChangeInteractive call, so Enable or Disable fires even when the value did
        /// not change.
        /// </summary>
        private void CallChangeEnabledActions()
        {
            if (interfaceEnabled)
            {
                CallAction("Enable");
            }
            else
            {
                CallAction("Disable");
            }
        }

        /// <summary>
        /// Skipped for a control that is not alive.
        /// </summary>
        private void CallBeforeShow()
        {
            if (iAlive)
            {
                CallAction("BeforeShow");
            }
        }

        private void CallAfterHide()
        {
            StartCoroutine(CallAfterHideCor());
        }

        /// <summary>
        /// iAlive is checked once, before the 0.1 s wait. If the control dies during the wait,
        /// AfterHide still fires.
        /// </summary>
        private IEnumerator CallAfterHideCor()
        {
            if (iAlive)
            {
                yield return new WaitForSeconds(changeEnableTime);
                CallAction("AfterHide");
            }
            yield break;
        }

        /// <summary>
        /// Each setting is read when its key is present; otherwise the default is written back, so
        /// iConfig holds these keys afterwards. Hint keys and CheckObject are never written back.
        /// The direct casts need the stored boxed type to match exactly, for example bool for
        /// Enabled and int for the counts.
        /// </summary>
        protected override void ParseConfig()
        {
            interfaceEnabled = true;
            if (iConfig.Contains("Enabled"))
            {
                interfaceEnabled = (bool)iConfig["Enabled"];
            }
            else
            {
                iConfig.Add("Enabled", interfaceEnabled);
            }

            // Interactive defaults to the Enabled value, so a control disabled in config is also
            // non-interactive unless the config says otherwise.
            interfaceInteractive = interfaceEnabled;
            if (iConfig.Contains("Interactive"))
            {
                interfaceInteractive = (bool)iConfig["Interactive"];
            }
            else
            {
                iConfig.Add("Interactive", interfaceInteractive);
            }

            childs = true;
            if (iConfig.Contains("Childs"))
            {
                childs = (bool)iConfig["Childs"];
            }
            else
            {
                iConfig.Add("Childs", childs);
            }

            wasFirstClick = false;
            if (iConfig.Contains("WasFirstClick"))
            {
                wasFirstClick = (bool)iConfig["WasFirstClick"];
            }
            else
            {
                iConfig.Add("WasFirstClick", wasFirstClick);
            }

            // Defaults alphaClick to true only for HiddenObject controls; the AlphaClick key can
            // override this either way.
            switch (iInterfaceType)
            {
                case InterfaceType.HiddenObject:
                    alphaClick = true;
                    break;
                default:
                    alphaClick = false;
                    break;
            }
            if (iConfig.Contains("AlphaClick"))
            {
                alphaClick = (bool)iConfig["AlphaClick"];
            }
            else
            {
                iConfig.Add("AlphaClick", alphaClick);
            }

            if (iConfig.Contains("CheckObject"))
            {
                var checkObjStr = iConfig["CheckObject"] as string;
                if (!string.IsNullOrEmpty(checkObjStr))
                {
                    _checkObject = BaseActionsParser.ParseStringToList(checkObjStr);
                }
            }

            grantCount = 0;
            if (iConfig.Contains("GrantCount"))
            {
                grantCount = (int)iConfig["GrantCount"];
            }
            else
            {
                iConfig.Add("GrantCount", grantCount);
            }

            currentGrantCount = 0;
            if (iConfig.Contains("CurrentGrantCount"))
            {
                currentGrantCount = (int)iConfig["CurrentGrantCount"];
            }
            else
            {
                iConfig.Add("CurrentGrantCount", currentGrantCount);
            }

            enableCount = 0;
            if (iConfig.Contains("EnableCount"))
            {
                enableCount = (int)iConfig["EnableCount"];
            }
            else
            {
                iConfig.Add("EnableCount", enableCount);
            }

            currentEnableCount = 0;
            if (iConfig.Contains("CurrentEnableCount"))
            {
                currentEnableCount = (int)iConfig["CurrentEnableCount"];
            }
            else
            {
                iConfig.Add("CurrentEnableCount", currentEnableCount);
            }

            zeroCount = 0;
            if (iConfig.Contains("ZeroCount"))
            {
                zeroCount = (int)iConfig["ZeroCount"];
            }
            else
            {
                iConfig.Add("ZeroCount", zeroCount);
            }

            cursorType = string.Empty;
            if (iConfig.Contains("Cursor"))
            {
                cursorType = (string)iConfig["Cursor"];
            }
            else
            {
                iConfig.Add("Cursor", cursorType);
            }

            hint = false;
            if (iConfig.Contains("Hint"))
            {
                hint = (bool)iConfig["Hint"];
            }
            hintOffset = Vector2.zero;
            if (iConfig.Contains("HintOffset"))
            {
                hintOffset = ((string)iConfig["HintOffset"]).ParseVector2();
            }
            if (iConfig.Contains("HintInvCont"))
            {
                var hInvCont = iConfig["HintInvCont"] as string;
                if (!string.IsNullOrEmpty(hInvCont))
                {
                    hintInvCont = BaseActionsParser.ParseStringToList(hInvCont);
                }
            }
            if (iConfig.Contains("HintInvNoCont"))
            {
                var hInvNoCont = iConfig["HintInvNoCont"] as string;
                if (!string.IsNullOrEmpty(hInvNoCont))
                {
                    hintInvNoCont = BaseActionsParser.ParseStringToList(hInvNoCont);
                }
            }
            if (iConfig.Contains("HintDiaryCont"))
            {
                var hDiaryCont = iConfig["HintDiaryCont"] as string;
                if (!string.IsNullOrEmpty(hDiaryCont))
                {
                    hintDiaryCont = BaseActionsParser.ParseStringToList(hDiaryCont);
                }
            }
            if (iConfig.Contains("HintDiaryNoCont"))
            {
                var hDiaryNoCont = iConfig["HintDiaryNoCont"] as string;
                if (!string.IsNullOrEmpty(hDiaryNoCont))
                {
                    hintDiaryNoCont = BaseActionsParser.ParseStringToList(hDiaryNoCont);
                }
            }

            // State objects must be mapped before ChangeEnabled runs, because it iterates iObjects
            // for fading and for attaching interactive components.
            ParseInterfaceStates();

            base.ParseConfig();

            // Passing isInitParse as true means zero fade time, no BeforeShow or AfterHide, and no
            // update of the window's interactive list.
            ChangeEnabled(interfaceEnabled, interfaceInteractive, true, true, true);

            if (interfaceEnabled)
            {
                _iState = InterfaceState.Null;
                ChangeState(InterfaceState.Waiting);
            }
            else
            {
                _iState = InterfaceState.Waiting;
            }
        }

        /// <summary>
        /// Any InterfaceState name used as a config key names a child of iOwner to use for that
        /// state. An empty or missing value leaves the state without an object.
        /// </summary>
        private void ParseInterfaceStates()
        {
            var interfaceStates = Enum.GetNames(typeof(InterfaceState));
            foreach (var interfaceStateName in interfaceStates)
            {
                var stateObjectName = this.CfgOptionalVal<string>(iConfig, interfaceStateName);
                if (!string.IsNullOrEmpty(stateObjectName))
                {
                    var interfaceState = interfaceStateName.EnumParse<InterfaceState>();
                    GameObject stateObject;
                    // For ActiveInvisibleCopy the found child is cloned rather than used directly.
                    // The copy gets the original name plus Doubler, the same parent, and a local z
                    // offset of 5.
                    if (interfaceState == InterfaceState.ActiveInvisibleCopy)
                    {
                        var origGO = BaseControl.FindChildGO(iOwner, stateObjectName, true);
                        stateObject = Instantiate(origGO, origGO.transform.position, origGO.transform.rotation) as GameObject;
                        if (stateObject != null)
                        {
                            stateObject.name = origGO.name + "Doubler";
                            stateObject.transform.parent = origGO.transform.parent;
                            stateObject.transform.localPosition += new Vector3(0, 0, 5);
                        }
                    }
                    else
                    {
                        stateObject = BaseControl.FindChildGO(iOwner, stateObjectName, true);
                    }
                    AddStateGO(interfaceState, stateObject);
                }
            }
        }

        /// <summary>
        /// Applies the per-state baseline visibility first; EnableStateGO then fades in only
        /// objects left with their renderer enabled.
        /// </summary>
        public void TuneupStateGO(InterfaceState interfaceState, float tm = 0f)
        {
            var stateGO = TuneStateGOParams(interfaceState);
            EnableStateGO(stateGO, tm);
        }

        /// <summary>
        /// Enabling forces the object visible before fading, so it fades in even if
        /// TuneStateGOParams would have hidden it.
        /// </summary>
        public void ChangeEnabledStateGO(GameObject stateGO, bool goEnable, float tm)
        {
            if (goEnable)
            {
                GOSetVisibility(stateGO, true);
                EnableStateGO(stateGO, tm);
            }
            else
            {
                DisableStateGO(stateGO, tm);
            }
        }

        /// <summary>
        /// Objects with no renderer or a disabled renderer are left alone, which keeps states
        /// hidden by TuneStateGOParams hidden.
        /// </summary>
        private void EnableStateGO(GameObject stateGO, float tm)
        {
            if (stateGO != null && GOGetVisibility(stateGO))
            {
                Sprt.FadeShow(stateGO, true, 1f, tm, childs, true);
            }
        }

        /// <summary>
        /// A control that is not alive fades out with zero time regardless of tm.
        /// </summary>
        public void DisableStateGO(GameObject stateGO, float tm = 0f)
        {
            if (stateGO != null)
            {
                if (iAlive)
                {
                    Sprt.FadeShow(stateGO, false, 1f, tm, childs, true);
                }
                else
                {
                    Sprt.FadeShow(stateGO, false, 1f, 0f, childs, true);
                }
            }
        }

        /// <summary>
        /// Sets the visibility an enabled control starts with in each state and returns that
        /// state's object, or null. ActiveVisible and FindedObject resolve against each other: when
        /// both exist as different objects, ActiveVisible is shown and FindedObject hidden. When
        /// they are the same object it is shown. States not listed keep their current visibility.
        /// </summary>
        private GameObject TuneStateGOParams(InterfaceState interfaceState)
        {
            var stateGO = GetStateGO(interfaceState);
            switch (interfaceState)
            {
                case InterfaceState.ActiveSwitched:
                    GOSetVisibility(stateGO, false);
                    break;
                case InterfaceState.ActiveVisible:
                    var foundedGO = GetStateGO(InterfaceState.FindedObject);
                    if (foundedGO != null)
                    {
                        if (foundedGO != stateGO)
                        {
                            GOSetVisibility(foundedGO, false);
                            GOSetVisibility(stateGO, true);
                        }
                        else
                        {
                            GOSetVisibility(stateGO, true);
                        }
                    }
                    else
                    {
                        GOSetVisibility(stateGO, true);
                    }
                    break;
                case InterfaceState.ActiveInvisible:
                    GOSetVisibility(stateGO, false);
                    break;
                case InterfaceState.ActiveInvisibleCopy:
                    GOSetVisibility(stateGO, false);
                    break;
                case InterfaceState.ActiveText1:
                    GOSetVisibility(stateGO, true);
                    break;
                case InterfaceState.ActiveText2:
                    GOSetVisibility(stateGO, true);
                    break;
                case InterfaceState.Pressed:
                    GOSetVisibility(stateGO, false);
                    break;
                case InterfaceState.FindedObject:
                    var activeGO = GetStateGO(InterfaceState.ActiveVisible);
                    if (activeGO != null)
                    {
                        if (activeGO != stateGO)
                        {
                            GOSetVisibility(activeGO, true);
                            GOSetVisibility(stateGO, false);
                        }
                        else
                        {
                            GOSetVisibility(stateGO, true);
                        }
                    }
                    else
                    {
                        GOSetVisibility(stateGO, false);
                    }
                    break;
                case InterfaceState.Waiting:
                    GOSetVisibility(stateGO, true);
                    break;
                case InterfaceState.Marker:
                    GOSetVisibility(stateGO, true);
                    break;
                case InterfaceState.Disable:
                    stateGO.active = false;
                    break;
                case InterfaceState.Text:
                    GOSetVisibility(stateGO, true);
                    break;
            }
            return stateGO;
        }

        /// <summary>
        /// A null object is ignored. Enabling picks Sprt.Enable when the owning window is visible
        /// according to WindowMgr, and Sprt.EnableZero otherwise.
        /// </summary>
        protected void GOSetVisibility(GameObject go, bool vEnable)
        {
            if (go == null)
            {
                return;
            }
            var wControl = this.GetWindowControl();
            var wVisible = WindowMgr.CheckVizibility(wControl.iName);
            if (vEnable)
            {
                if (wVisible)
                {
                    Sprt.Enable(go, childs);
                }
                else
                {
                    Sprt.EnableZero(go, childs);
                }
            }
            else
            {
                Sprt.Disable(go, childs);
            }
        }

        /// <summary>
        /// Visibility is judged only by the object's own renderer, so a renderer-less parent counts
        /// as invisible.
        /// </summary>
        private static bool GOGetVisibility(GameObject go)
        {
            if (go == null)
            {
                return false;
            }
            if (go.renderer == null)
            {
                return false;
            }

            return go.renderer.enabled;
        }

        /// <summary>
        /// Works only on an enabled control and only for states in InteractiveStates. The component
        /// gets this GameObject and iName, the current alphaClick, and the same CheckObject list
        /// instance. It is tracked for Kill and ChangeAlive, and its alive state is synced at once.
        /// </summary>
        public void TuneupInteractiveStateGO(InterfaceState interfaceState, GameObject stateGO)
        {
            if (!interfaceEnabled)
            {
                return;
            }
            if (InteractiveStates.Contains(interfaceState))
            {
                var interactiveControl = AddInteractiveControl(stateGO);
                if (interactiveControl != null)
                {
                    interactiveControl.Init(gameObject, iName, null);
                    interactiveControl.alphaClick = alphaClick;
                    interactiveControl.checkObject = _checkObject;

                    _iInteractiveControls.Add(interactiveControl);
                    interactiveControl.ChangeAlive(iAlive);
                }
                else
                {
                    // AddInteractiveControl returned null: the base version finds no existing
                    // BaseInteractiveControl on the object.
                    if (Stat.isDebug)
                    {
                        Debug.LogError(
                            "Interface control "
                            + iName
                            + " can not add interactive component on GO "
                            + stateGO.name
                            + " with type "
                            + Enum.GetName(typeof(InterfaceType), iInterfaceType)
                            + " for state "
                            + Enum.GetName(typeof(InterfaceState), interfaceState)
                            , stateGO
                        );
                    }
                }
            }
        }

        /// <summary>
        /// The component is made not alive before Destroy, because Unity destroys components only
        /// at the end of the frame.
        /// </summary>
        public void DisableInteractiveStateGO(InterfaceState interfaceState, GameObject stateGO)
        {
            if (InteractiveStates.Contains(interfaceState))
            {
                var bInteractiveControl = stateGO.GetComponent<BaseInteractiveControl>();
                if (bInteractiveControl != null)
                {
                    bInteractiveControl.ChangeAlive(false);
                    Destroy(bInteractiveControl);
                    if (_iInteractiveControls.Contains(bInteractiveControl))
                    {
                        _iInteractiveControls.Remove(bInteractiveControl);
                    }
                }
            }
        }

        /// <summary>
        /// A second object for a state that is already mapped is ignored, with a debug warning.
        /// Sprite-text objects have TextColor applied before their colour is stored, so the stored
        /// value is the colour after TextColor.
        /// </summary>
        public void AddStateGO(InterfaceState interfaceState, GameObject go)
        {
            if (iObjects.ContainsKey(interfaceState))
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("Interface control " + iName + " already have GO " + iObjects[interfaceState].name + " for state " + interfaceState, gameObject);
                }
            }
            else
            {
                iObjects.Add(interfaceState, go);

                if (go.IsSpriteText())
                {
                    TextColor(go);
                    _iObjectsColor.Add(interfaceState, go.SpriteTextGetVertexColor());
                }
            }
        }

        /// <summary>
        /// Returns null for a state with no object, so callers must handle a missing state.
        /// </summary>
        protected GameObject GetStateGO(InterfaceState interfaceState)
        {
            if (iObjects.ContainsKey(interfaceState))
            {
                return iObjects[interfaceState];
            }
            return null;
        }

        /// <summary>
        /// Falls back to black for a state that has no stored text colour.
        /// </summary>
        private Color GetStateGOColor(InterfaceState interfaceState)
        {
            if (_iObjectsColor.ContainsKey(interfaceState))
            {
                return _iObjectsColor[interfaceState];
            }
            return Color.black;
        }

        /// <summary>
        /// An existing BaseMasterInterfaceControl is reused, with a debug error, and still gets its
        /// iInterfaceType overwritten by the requested type. A type missing from the switch adds
        /// nothing and returns null.
        /// </summary>
        public static BaseMasterInterfaceControl AddMasterByType(GameObject receiver, InterfaceType interfaceType)
        {
            var masterIntetfaceControl = receiver.GetComponent<BaseMasterInterfaceControl>();
            if (masterIntetfaceControl == null)
            {
                switch (interfaceType)
                {
                    case InterfaceType.Button:
                        masterIntetfaceControl = receiver.AddComponent<ButtonInterfaceControl>();
                        break;
                    case InterfaceType.MenuButton:
                        masterIntetfaceControl = receiver.AddComponent<MenuButtonInterfaceControl>();
                        break;
                    case InterfaceType.Checkbox:
                        masterIntetfaceControl = receiver.AddComponent<CheckboxInterfaceControl>();
                        break;
                    case InterfaceType.Slider:
                        masterIntetfaceControl = receiver.AddComponent<SliderInterfaceControl>();
                        break;
                    case InterfaceType.Chip:
                        masterIntetfaceControl = receiver.AddComponent<ChipInterfaceControl>();
                        break;
                    case InterfaceType.Room:
                        masterIntetfaceControl = receiver.AddComponent<RoomInterfaceControl>();
                        break;
                    case InterfaceType.Map:
                        masterIntetfaceControl = receiver.AddComponent<MapInterfaceControl>();
                        break;
                    case InterfaceType.Extras:
                        masterIntetfaceControl = receiver.AddComponent<ExtrasInterfaceControl>();
                        break;
                    case InterfaceType.TextInput:
                        masterIntetfaceControl = receiver.AddComponent<TextInputInterfaceControl>();
                        break;
                    case InterfaceType.HiddenObject:
                        masterIntetfaceControl = receiver.AddComponent<HiddenObjectInterfaceControl>();
                        break;
                    case InterfaceType.HiddenButton:
                        masterIntetfaceControl = receiver.AddComponent<HiddenButtonInterfaceControl>();
                        break;
                    case InterfaceType.Trigger:
                        masterIntetfaceControl = receiver.AddComponent<TriggerControl>();
                        break;
                }
            }
            else
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("GO [" + receiver.name + "] in window [" + BaseControl.GetWindowControl(masterIntetfaceControl).iName + "] already have MasterInterfaceControl", receiver);
                }
            }
            if (masterIntetfaceControl != null)
            {
                masterIntetfaceControl.iInterfaceType = interfaceType;
            }
            return masterIntetfaceControl;
        }

        protected override Hashtable ParseMessageParams(string msg, string paramString)
        {
            switch (msg)
            {
                // ChangeObjectState takes two string parameters; every other message uses the base
                // parsing.
                case "ChangeObjectState":
                    return BaseActionsParser.ParseTwoString(paramString);

                default:
                    return base.ParseMessageParams(msg, paramString);
            }
        }

        /// <summary>
        /// Picks the cursor, starting from Hand. With no Cursor setting, a non-empty CheckObject
        /// list lacking NoCheck gives Gear. Otherwise iName is used if Cur.names has it, or else
        /// the text before the first underscore: for example Door_2 gives Door when Door is listed.
        /// A Cursor setting missing from Cur.names falls back to Hand. The nm parameter is not
        /// read.
        /// </summary>
        protected void TuneCursor(string nm)
        {
            var newCursor = "Hand";

            if (string.IsNullOrEmpty(cursorType))
            {
                var check = true;
                if (_checkObject != null)
                {
                    if (_checkObject.Count > 0)
                    {
                        if (!_checkObject.Contains("NoCheck"))
                        {
                            check = false;
                        }
                    }
                }

                if (check)
                {
                    if (Cur.names.Contains(iName))
                    {
                        newCursor = iName;
                    }
                    else if (iName.IndexOf("_") > -1)
                    {
                        var mas = iName.Split('_');
                        if (Cur.names.Contains(mas[0]))
                        {
                            newCursor = mas[0];
                        }
                    }
                }
                else
                {
                    newCursor = "Gear";
                }
            }
            else
            {
                if (Cur.names.Contains(cursorType))
                {
                    newCursor = cursorType;
                }
            }
            Cur.Set(newCursor);
        }

        /// <summary>
        /// Order matters: BeforeShow fires before the objects fade in, and AfterHide is scheduled
        /// after they fade out. ChangeInteractive then always runs, so Enable or Disable and the
        /// interactive actions follow every call.
        /// </summary>
        public void ChangeEnabled(bool state, bool interactiveState, bool isInitParse = false, bool visualize = true, bool save = true)
        {
            interfaceEnabled = state;

            if (!isInitParse)
            {
                if (interfaceEnabled)
                {
                    CallBeforeShow();
                }
            }

            // The fade time is 0 during the first parse and changeEnableTime, 0.1 s, on later
            // calls.
            var tmEnable = 0f;
            if (!isInitParse)
            {
                tmEnable = changeEnableTime;
            }

            if (visualize)
            {
                foreach (var interfaceState in iObjects.Keys)
                {
                    if (interfaceEnabled)
                    {
                        TuneupStateGO(interfaceState, tmEnable);
                    }
                    else
                    {
                        DisableStateGO(iObjects[interfaceState], tmEnable);
                    }
                }
            }

            if (!isInitParse)
            {
                if (!interfaceEnabled)
                {
                    CallAfterHide();
                }
            }

            if (save)
            {
                iConfig["Enabled"] = interfaceEnabled;
            }

            ChangeInteractive(interactiveState, isInitParse, save);
        }

        /// <summary>
        /// The window's interactive list is updated only outside the first parse. It then attaches
        /// or removes components on every mapped state object, saves the flag, and fires the Enable
        /// or Disable and the interactive-transition actions.
        /// </summary>
        public void ChangeInteractive(bool state, bool isInitParse = false, bool save = true)
        {
            interfaceInteractive = state;
            if (!isInitParse)
            {
                BaseControl.GetWindowControl(this).ChangeInteractiveList(this, state);
            }

            foreach (var interfaceState in iObjects.Keys)
            {
                if (interfaceInteractive)
                {
                    // Attaches nothing when interfaceEnabled is false, even though the interactive
                    // flag is still recorded.
                    TuneupInteractiveStateGO(interfaceState, iObjects[interfaceState]);
                }
                else
                {
                    DisableInteractiveStateGO(interfaceState, iObjects[interfaceState]);
                }
            }

            if (save)
            {
                iConfig["Interactive"] = interfaceInteractive;
            }

            CallChangeEnabledActions();
            CallChangeInteractiveActions();
        }

        /// <summary>
        /// Only adds the delta and saves it. Enabling does not depend on this counter here.
        /// </summary>
        public void ChangeGrantCount(int value)
        {
            currentGrantCount += value;
            iConfig["CurrentGrantCount"] = currentGrantCount;
        }

        /// <summary>
        /// Adds the delta, saves it, then enables and makes interactive when currentEnableCount is
        /// at least enableCount, or disables while keeping the current interactive flag. For
        /// example, enableCount 3, current 1 and value 2 gives 3, so the control is enabled.
        /// ChangeEnabled runs even when the state does not change.
        /// </summary>
        public void ChangeEnableCount(int value)
        {
            currentEnableCount += value;
            iConfig["CurrentEnableCount"] = currentEnableCount;

            if (CheckEnableCount())
            {
                ChangeEnabled(true, true);
            }
            else
            {
                ChangeEnabled(false, interfaceInteractive);
            }
        }

        /// <summary>
        /// Same as ChangeEnableCount but sets the counter to an absolute value instead of adding to
        /// it.
        /// </summary>
        public void SetEnableCount(int value)
        {
            currentEnableCount = value;
            iConfig["CurrentEnableCount"] = currentEnableCount;

            if (CheckEnableCount())
            {
                ChangeEnabled(true, true);
            }
            else
            {
                ChangeEnabled(false, interfaceInteractive);
            }
        }

        /// <summary>
        /// Changes zeroCount itself and enables the control only when it lands on exactly zero. For
        /// example, 1 plus -1 gives 0 and enables it, while 0 plus -1 gives -1 and disables it.
        /// </summary>
        public void ChangeZeroCount(int value)
        {
            zeroCount += value;
            iConfig["ZeroCount"] = zeroCount;

            if (CheckZeroCount())
            {
                ChangeEnabled(true, true);
            }
            else
            {
                ChangeEnabled(false, interfaceInteractive);
            }
        }

        public bool CheckGrantCount()
        {
            if (currentGrantCount >= grantCount)
            {
                return true;
            }
            return false;
        }

        public bool CheckEnableCount()
        {
            if (currentEnableCount >= enableCount)
            {
                return true;
            }
            return false;
        }

        public bool CheckZeroCount()
        {
            if (zeroCount == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The first MouseDown fires MouseDownFirst before MouseDown itself. A MouseDownFirst
        /// action sent directly only records the flag. Both paths save the flag with SaveConfig so
        /// it survives reloads.
        /// </summary>
        public override void CallAction(string actionName)
        {
            if (actionName == "MouseDown" && !wasFirstClick)
            {
                base.CallAction("MouseDownFirst");
                wasFirstClick = true;
                iConfig["WasFirstClick"] = wasFirstClick;
                SaveConfig();
            }
            if (actionName == "MouseDownFirst" && !wasFirstClick)
            {
                wasFirstClick = true;
                iConfig["WasFirstClick"] = wasFirstClick;
                SaveConfig();
            }
            base.CallAction(actionName);

            if (actionName == "DoMouseEnter")
            {
                if (Stat.isDebug)
                {
                    Debug.Log(actionName);
                }
            }
        }

        public string GetWorkObject()
        {
            return workObject;
        }

        /// <summary>
        /// Needs the CheckObject list to exist; returns -1 when workObject is not in it.
        /// </summary>
        public int GetWorkObjectNum()
        {
            return _checkObject.IndexOf(workObject);
        }

        /// <summary>
        /// Returns the live list, shared with the interactive components, not a copy.
        /// </summary>
        public List<string> GetCheckObject()
        {
            return _checkObject;
        }

        /// <summary>
        /// The base version only finds a component already on the object and returns null when
        /// there is none.
        /// </summary>
        protected virtual BaseInteractiveControl AddInteractiveControl(GameObject receiver)
        {
            BaseInteractiveControl iControl = receiver.GetComponent<BaseInteractiveControl>();
            return iControl;
        }

        /// <summary>
        /// The message handlers below are empty hooks for subclasses; DoInit wires them to their
        /// message names.
        /// </summary>
        protected virtual void DoMouseEnter()
        {
        }

        protected virtual void DoMouseExit()
        {
        }

        protected virtual void DoMouseDown()
        {
        }

        protected virtual void DoMouseUp()
        {
        }

        protected virtual void DoMouseDownWrong()
        {
        }

        protected virtual void DoMouseDownStar()
        {
        }

        protected virtual void DoMouseUpWrong()
        {
        }

        protected virtual void DoMouseUpStar()
        {
        }

        protected virtual void DoMouseDrag()
        {
        }

        protected virtual void DoKeyboardInput()
        {
        }

        /// <summary>
        /// Does nothing when the requested state equals the current one. Waiting hides the switched
        /// and pressed objects and restores the stored text colours. Every active state shows the
        /// switched object, hides the pressed one and whitens the texts. Pressed swaps in the
        /// pressed object and restores the text colours. Any other state only updates _iState.
        /// </summary>
        protected virtual void ChangeState(InterfaceState toState)
        {
            if (_iState != toState)
            {
                var pressedGO = GetStateGO(InterfaceState.Pressed);
                var activeSwitchedGO = GetStateGO(InterfaceState.ActiveSwitched);
                var activeText1GO = GetStateGO(InterfaceState.ActiveText1);
                var textGO = GetStateGO(InterfaceState.Text);
                var activeText1GColor = GetStateGOColor(InterfaceState.ActiveText1);
                var textGOColor = GetStateGOColor(InterfaceState.Text);
                var activeText2GO = GetStateGO(InterfaceState.ActiveText2);
                var activeText2GColor = GetStateGOColor(InterfaceState.ActiveText2);
                switch (toState)
                {
                    case InterfaceState.Waiting:
                        ChangeEnabledStateGO(activeSwitchedGO, false, changeStateTime);
                        ChangeEnabledStateGO(pressedGO, false, changeStateTime);
                        ColorShow(activeText1GO, activeText1GColor, changeStateTime);
                        ColorShow(activeText2GO, activeText2GColor, changeStateTime);
                        ColorShow(textGO, textGOColor, changeStateTime);
                        break;

                    case InterfaceState.ActiveVisible:
                    case InterfaceState.ActiveInvisible:
                    case InterfaceState.ActiveSwitched:
                        ChangeEnabledStateGO(activeSwitchedGO, true, changeStateTime);
                        ChangeEnabledStateGO(pressedGO, false, changeStateTime);
                        ColorShow(activeText1GO, Color.white, changeStateTime);
                        ColorShow(activeText2GO, Color.white, changeStateTime);
                        ColorShow(textGO, Color.white, changeStateTime);
                        break;

                    case InterfaceState.Pressed:
                        // Without a pressed object, the switched object stays as it was.
                        if (pressedGO != null)
                        {
                            ChangeEnabledStateGO(activeSwitchedGO, false, changeStateTime);
                            ChangeEnabledStateGO(pressedGO, true, changeStateTime);
                        }
                        ColorShow(activeText1GO, activeText1GColor, changeStateTime);
                        ColorShow(activeText2GO, activeText2GColor, changeStateTime);
                        ColorShow(textGO, textGOColor, changeStateTime);
                        break;
                }
                _iState = toState;
            }
        }
    }
}
