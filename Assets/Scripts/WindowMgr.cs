/*
 * Loads game windows from asset bundles and stacks them by depth in front of one camera. It
 * switches between them with fade or black-plane transitions, tracks which windows are visible and
 * which is current, and unloads the ones nothing can reach any more. Show starts ShowCor, which
 * waits for PrepareCor to load the bundle, hides or disables the visible windows the new one
 * covers, animates it in, and then lets AfterShowCor enable its control and record the last scene.
 * The shared planes, the loaded and visible tables and the history list are read by all these
 * coroutines, and every static helper reaches them through _instance, so GetInstance must run
 * before any of them. ShowSimple and HideSimple show or hide a single window without touching the
 * others, the current window or the history.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class WindowMgr : MonoBehaviour
{
    /// <summary>
    /// Holder object created by GetInstance; the manager component is placed on it.
    /// </summary>
    private static GameObject _containerGO;
/// <summary>
/// Seconds a second PrepareCor for the same window keeps polling for the first load to finish
/// before it gives up.
/// </summary>
public const float loadTimeout = 10f;
    public bool isDebugBasic;
    public bool isDebugDetail;
    /// <summary>
    /// Depth step along z. A window at depth d is placed at showPos minus d times this value, so
    /// with showPos.z at 26000 a depth-2 window sits at z 22000.
    /// </summary>
    public static readonly Vector3 deepOffset = new Vector3(0f, 0f, 2000f);
    /// <summary>
    /// Distance along z between a modal or zoom window and the gray plane that is placed behind it.
    /// </summary>
    public static readonly Vector3 bundleFarOffset = new Vector3(0f, 0f, 1000f);
    /// <summary>
    /// Shown position: z is 13 depth steps of 2000, which gives 26000, a value below the 30000 far
    /// clip set in GetInstance.
    /// </summary>
    public static Vector3 showPos = new Vector3(0f, 0f, deepOffset.z * 13);
    public static Vector3 centerScreenPos = new Vector3(512f, 384f, 0f);
    /// <summary>
    /// Same z as showPos but 2000 higher in y. Windows and planes are parked here when hidden, and
    /// CheckXYEquiv tells shown from hidden by comparing only x and y.
    /// </summary>
    public static Vector3 hidePos = new Vector3(0f, 2000f, deepOffset.z * 13);
    /// <summary>
    /// Lazily builds the single manager. It creates the holder object, initialises the tables and
    /// history, and creates the black, gray and two click planes, all parked at hidePos. Static
    /// helpers dereference _instance without a check, so this must have run before any of them is
    /// called.
    /// </summary>
    public static WindowMgr GetInstance()
    {
        if (_instance == null)
        {
            _containerGO = new GameObject("WindowMgr");
            _instance = _containerGO.Plug<WindowMgr>();

            // The far clip becomes 15 depth steps (30000), which is numerically larger than
            // showPos.z and the click plane depths set below.
            Scr.cam.farClipPlane = deepOffset.z * 15;

            _instance.visibleWindows = new System.Collections.Hashtable();
            _instance.windowsHistory = new List<string>();
            _instance.currWindowName = string.Empty;
            _instance.prevWindowName = string.Empty;
            _instance.windowGameplay = string.Empty;
            _instance.loadedWindows = new System.Collections.Hashtable();
            _bndmgr = BundleMgr.GetInstance();
            _dastShot = Resources.Load("Particles/DustShot") as GameObject;

            // Set BlackPlane
            _blackPlane = Sprt.CreateBlackPlane(Scr.cam.transform.parent.gameObject, 50f);
            // The black plane starts parked and fully transparent. Only the BlackPlane transition
            // brings it to the show x/y and fades it.
            _blackPlane.transform.position = Sprt.ReplaceZ(hidePos, _blackPlane.transform.position) + centerScreenPos;
            Sprt.AlphaRecursively(_blackPlane, 0f);


            // The gray plane starts hidden and transparent in the same way. DoAnimateToShowCor
            // later places it behind modal and zoom windows.
            _grayPlane = Sprt.CreateGrayBackPlane(Scr.cam.transform.parent.gameObject, bundleFarOffset.z);
            _grayPlane.transform.position = Sprt.ReplaceZ(hidePos, _grayPlane.transform.position) + centerScreenPos;
            Sprt.AlphaRecursively(_grayPlane, 0f);

            _farClickPlane = Sprt.Create(Vector3.zero, new Vector2(1366f, 768f));
            _farClickPlane.transform.parent = Scr.cam.transform.parent;
            _farClickPlane.name = "FarClickPlane";
            // Z is farClipPlane minus 30, which is 29970. Its renderer is off, so it is never
            // drawn; the FarClickPlainEnable and FarClickPlainDisable messages move it between the
            // show and hide x/y.
            _farClickPlane.transform.position = Sprt.ReplaceZ(hidePos, Scr.cam.farClipPlane - 30f) + centerScreenPos;
            _farClickPlane.renderer.enabled = false;
            _farClickPlane.AddComponent<FarClickControl>();

            // Second invisible plane, carrying HOClickControl and toggled by the
            // HOClickPlainEnable and HOClickPlainDisable messages.
            _hoClickPlane = Sprt.Create(Vector3.zero, new Vector2(1366f, 768f));
            _hoClickPlane.transform.parent = Scr.cam.transform.parent;
            _hoClickPlane.name = "HOClickPlane";
            _hoClickPlane.transform.position = Sprt.ReplaceZ(hidePos, Scr.cam.farClipPlane - loadTimeout) + centerScreenPos;
            _hoClickPlane.renderer.enabled = false;
            _hoClickPlane.AddComponent<HOClickControl>();

            _instance.showInProgress = false;
            _instance._showInProgressWindows = new List<string>();
        }

        return _instance;
    }

    /// <summary>
    /// True while at least one ShowCor is running. SendEscape ignores Escape while it is set.
    /// </summary>
    public bool showInProgress = false;
    /// <summary>
    /// Names of windows whose ShowCor is running. Show rejects a name already in this list, so one
    /// window never has two shows at once.
    /// </summary>
    private List<string> _showInProgressWindows;
    /// <summary>
    /// Particle prefab that CreateDastShot clones when a deeper modal window is hidden by a fade.
    /// </summary>
    private static GameObject _dastShot;
    private static WindowMgr _instance = null;
    private static BundleMgr _bndmgr;

    /// <summary>
    /// Every prepared window, keyed by name with WindowParams values. An entry is added before its
    /// bundle finishes loading and is removed only by UnloadWindow.
    /// </summary>
    public System.Collections.Hashtable loadedWindows;
    /// <summary>
    /// Subset of loadedWindows currently on screen. Entries are added in DoAnimateToShowCor or
    /// ShowSimpleCor and removed when a window is hidden or unloaded.
    /// </summary>
    public System.Collections.Hashtable visibleWindows;
    /// <summary>
    /// This and prevWindowName track the last window shown through ShowCor that is neither a
    /// Console nor a diary page.
    /// </summary>
    public string currWindowName;
    public string prevWindowName;
    /// <summary>
    /// Last gameplay window (Scene, ZoomScene or Zoom2Scene type) shown through ShowCor;
    /// ShowGameplay returns to it.
    /// </summary>
    public string windowGameplay;
    /// <summary>
    /// Gameplay window whose ShowCor is showing Console first. The Console's UnloadOldWindows keeps
    /// this window alive and then clears the field.
    /// </summary>
    private string _startShowWindowGameplay;
    /// <summary>
    /// Duration in seconds of every fade in and fade out in this class.
    /// </summary>
    public float windowShowTime = 0.3f;
    /// <summary>
    /// Names of shown windows, oldest first, capped at 10 entries by AddHistory.
    /// </summary>
    public List<string> windowsHistory;

    private static GameObject _blackPlane;
    private static GameObject _grayPlane;
    private static GameObject _farClickPlane;
    private static GameObject _hoClickPlane;

    /// <summary>
    /// Subscribes the message handlers. OnDisable removes delegates built over the same static
    /// methods, and such delegates compare equal to the ones added here.
    /// </summary>
    private void OnEnable()
    {
        Msg.AddListener("FarClickPlainEnable", new MsgDelegate0(FarClickPlainEnable));
        Msg.AddListener("FarClickPlainDisable", new MsgDelegate0(FarClickPlainDisable));
        Msg.AddListener("HOClickPlainEnable", new MsgDelegate0(HOClickPlainEnable));
        Msg.AddListener("HOClickPlainDisable", new MsgDelegate0(HOClickPlainDisable));
        Msg.AddListener("Escape", new MsgDelegate0(Escape));
        Msg.AddListener("WindowReset", new MsgDelegate0(WindowReset));
        Msg.AddListener("CheatsEnable", new MsgDelegate0(CheatsEnable));
        // ShowWindow is the only handler that takes a payload, the name of the window to show.
        Msg.AddListener("ShowWindow", new MsgDelegate1(ShowWindow));
    }
    private void OnDisable()
    {
        Msg.RemoveListener("FarClickPlainEnable", new MsgDelegate0(FarClickPlainEnable));
        Msg.RemoveListener("FarClickPlainDisable", new MsgDelegate0(FarClickPlainDisable));
        Msg.RemoveListener("HOClickPlainEnable", new MsgDelegate0(HOClickPlainEnable));
        Msg.RemoveListener("HOClickPlainDisable", new MsgDelegate0(HOClickPlainDisable));
        Msg.RemoveListener("Escape", new MsgDelegate0(Escape));
        Msg.RemoveListener("WindowReset", new MsgDelegate0(WindowReset));
        Msg.RemoveListener("CheatsEnable", new MsgDelegate0(CheatsEnable));
        Msg.RemoveListener("ShowWindow", new MsgDelegate1(ShowWindow));
    }

    private static void FarClickPlainEnable()
    {
        // Moving the invisible plane to the show x/y puts it where its FarClickControl can receive
        // clicks; the disable handler parks it again.
        _farClickPlane.transform.position = Sprt.ReplaceZ(showPos, _farClickPlane.transform.position) + centerScreenPos;
    }
    private static void FarClickPlainDisable()
    {
        _farClickPlane.transform.position = Sprt.ReplaceZ(hidePos, _farClickPlane.transform.position) + centerScreenPos;
    }
    private static void HOClickPlainEnable()
    {
        Msg.Call("HOClickReset");
        _hoClickPlane.transform.position = Sprt.ReplaceZ(showPos, _hoClickPlane.transform.position) + centerScreenPos;
    }
    private static void HOClickPlainDisable()
    {
        _hoClickPlane.transform.position = Sprt.ReplaceZ(hidePos, _hoClickPlane.transform.position) + centerScreenPos;
    }

    /// <summary>
    /// Sends the Escape action to the window currently recorded in currWindowName.
    /// </summary>
    private static void Escape()
    {
        SendEscape(GetCurrentWindowControl().iName);
    }
    /// <summary>
    /// Reloads the current window from its original config through ResetWindow.
    /// </summary>
    private static void WindowReset()
    {
        string winName = GetCurrentWindowControl().iName;
        ResetWindow(winName);
    }
    /// <summary>
    /// The message payload is cast to string, and null or empty names are ignored.
    /// </summary>
    private static void ShowWindow(object windowName)
    {
        string winName = (string)windowName;
        if (!string.IsNullOrEmpty(winName))
        {
            GetInstance().Show(winName);
        }
    }
    /// <summary>
    /// In cheat mode, sends the depth-ordered list of active windows and the current window name to
    /// GameEditor.
    /// </summary>
    private static void CheatsEnable()
    {
        if (Reg.GetCheatMode())
        {
            GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
        }
    }

    /// <summary>
    /// Adds a WindowControl to a freshly loaded window and initialises it from the config named
    /// after the window. The original flag is passed to LoadConfig and is true when ResetWindow
    /// reloads a window. In the editor the original config is also kept on iConfigOriginal.
    /// </summary>
    private static void SetControl(string windowName, GameObject go, bool original = false)
    {
        WindowControl control = go.AddComponent<WindowControl>();
        Hashtable props = BaseControl.LoadConfig(windowName, original, true);
        control.Init(null, windowName, props);
        if (Application.isEditor)
        {
            control.iConfigOriginal = BaseControl.LoadConfig(windowName, true);
        }
    }
    private static void CreateDastShot(GameObject go)
    {
        // The particle clone is placed at the window position offset by centerScreenPos, the same
        // offset used for the planes.
        Vector3 position = go.transform.position + centerScreenPos;
        GameObject cloneGO = Instantiate(_dastShot) as GameObject;
        if (cloneGO != null)
        {
            cloneGO.transform.position = position;
        }
    }

    // ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** 
    public void Prepare(string windowName, bool original = false)
    {
        // Starts loading without waiting for it; code that must wait yields on PrepareCor instead.
        StartCoroutine(PrepareCor(windowName, original));
    }
    /// <summary>
    /// Loads a window bundle only once. The first call registers the window in loadedWindows before
    /// loading. Any later call for the same name takes the waiting branch and polls every 0.1 s
    /// until the bundle is loaded, reports an error, or loadTimeout (10 s) has passed.
    /// </summary>
    private IEnumerator PrepareCor(string windowName, bool original = false)
    {
        if (isDebugDetail && Stat.isDebug)
        {
            Debug.Log("/                  Window " + windowName + " start preparing (" + Time.time + ")");
        }

        if (!loadedWindows.Contains(windowName))
        {
            BundleLoadParams blp = BundleLoadParams.Create(windowName, hidePos);
            WindowParams wp = WindowParams.Create(windowName, blp);
            // Registered before the yield so that concurrent callers find the entry and wait
            // instead of loading the same bundle a second time.
            loadedWindows.Add(windowName, wp);

            yield return StartCoroutine(_bndmgr.Load(blp));

            // A failed load keeps its entry, so later calls for that name go to the waiting branch
            // and return as soon as they see the recorded error.
            if (blp.error == string.Empty && blp.isLoaded)
            {
                SetControl(blp.bundleName, blp.go, original);
                // Gameplay windows need the Console. It is preloaded without waiting and added to
                // the window's jump-prepare list.
                if (CheckGameplay(blp.go))
                {
                    Prepare("Console");

                    BaseWindowControl bwCtrl = blp.go.GetControl<BaseWindowControl>();
                    bwCtrl.AddJumpPrepare("Console");
                }
            }
        }
        else
        {
            WindowParams wp = loadedWindows[windowName] as WindowParams;
            if (wp != null)
            {
                BundleLoadParams blp = wp.bundleLoadParams;

                // Example: a wait that starts at Time.time 5.0 gives up at 15.0 even if the bundle
                // is still loading. Callers then check blp.isLoaded themselves.
                float tmEnd = Time.time + loadTimeout;
                while (!blp.isLoaded)
                {
                    // The error is checked before the delay, so a failed load ends the wait
                    // without waiting another 0.1 s.
                    if (blp.error != string.Empty)
                    {
                        break;
                    }

                    yield return new WaitForSeconds(0.1f);

                    if (Time.time >= tmEnd)
                    {
                        break;
                    }
                }
            }
        }

        if (isDebugDetail && Stat.isDebug)
        {
            Debug.Log("/                  Window " + windowName + " preparing is end (" + Time.time + ")");
        }
    }

    private void PrepareJumpList(string windowName)
    {
        StartCoroutine(PrepareJumpListCor(windowName));
    }
    /// <summary>
    /// Loads, one after another, every window in the shown window's jump list, so a jump from it
    /// does not have to wait for a load. Nobody waits for this coroutine.
    /// </summary>
    private IEnumerator PrepareJumpListCor(string windowName)
    {
        WindowParams wp = loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            BundleLoadParams blp = wp.bundleLoadParams;
            BaseWindowControl wCtrl = blp.go.GetControl<BaseWindowControl>();

            List<string> jumpList = wCtrl.GetJumpList();

            foreach (string jumpWindowName in jumpList)
            {
                yield return StartCoroutine(PrepareCor(jumpWindowName));
            }
        }
    }

    /// <summary>
    /// Goes back one step. RemoveHistory drops the current entry and pops the one below it, and
    /// Show then pushes that window again. With history [A, B, C] it shows B. With fewer than two
    /// entries nothing is shown.
    /// </summary>
    public void ShowPrevious()
    {
        string cw = RemoveHistory();
        if (cw != string.Empty)
        {
            Show(cw);
        }
    }
    /// <summary>
    /// Goes back two steps. With history [A, B, C, D] it drops D and C, shows B, and leaves [A]
    /// until B is pushed again.
    /// </summary>
    public void ShowPreviousTwo()
    {
        string cw = RemoveHistoryTwo();
        if (cw != string.Empty)
        {
            Show(cw);
        }
    }
    public void ShowGameplay()
    {
        // Shows the last gameplay window recorded by ShowCor.
        Show(windowGameplay);
    }

    public static BaseWindowControl GetCurrentWindowControl()
    {
        // Hashtable returns null for a missing key, so the result is null before anything has been
        // shown (currWindowName is empty) or after the current window was unloaded.
        WindowParams wParam = _instance.loadedWindows[_instance.currWindowName] as WindowParams;

        if (wParam == null)
        {
            return null;
        }

        BaseWindowControl bwCtrl = wParam.bundleLoadParams.go.GetControl<BaseWindowControl>();

        return bwCtrl;
    }
    /// <summary>
    /// True for DiaryBook or when the current window is a Scene, ZoomScene or Zoom2Scene. False
    /// when no current window is loaded.
    /// </summary>
    public static bool IsGameplay()
    {
        WindowParams wParam = _instance.loadedWindows[_instance.currWindowName] as WindowParams;

        if (wParam == null)
        {
            return false;
        }

        if (_instance.currWindowName == "DiaryBook")
        {
            return true;
        }

        bool igp = CheckGameplay(wParam.bundleLoadParams.go);

        return igp;
    }
    public static BaseWindowControl GetWindowControl(string windowName)
    {
        // Returns null for a name that was never prepared or has been unloaded.
        WindowParams wParam = _instance.loadedWindows[windowName] as WindowParams;

        if (wParam == null)
        {
            return null;
        }

        BaseWindowControl bwCtrl = wParam.bundleLoadParams.go.GetControl<BaseWindowControl>();

        return bwCtrl;
    }

    /// <summary>
    /// Reads the entry below the top of the history without removing it. [A, B, C] gives B; a
    /// history with one entry or none gives an empty string.
    /// </summary>
    public static string GetPreviousWindow()
    {
        int wHistCount = _instance.windowsHistory.Count - 1;
        if (wHistCount < 0)
        {
            return string.Empty;
        }

        int topWindowIndex = wHistCount - 1;
        if (topWindowIndex < 0)
        {
            // Не является ошибкой
            return string.Empty;
        }

        string prvWindowName = _instance.windowsHistory[topWindowIndex];

        return prvWindowName;
    }

    // ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** 
    public void Show(string windowName, bool original = false)
    {
        if (isDebugBasic && Stat.isDebug)
        {
            Debug.Log("\t\t\tTry start showing window [" + windowName + "] (" + Time.time + ")");
        }

        // A second Show for a window whose ShowCor is still running is dropped, not queued.
        if (_showInProgressWindows.Contains(windowName))
        {
            if (isDebugBasic && Stat.isDebug)
            {
                Debug.LogWarning("\t\t\tWindow showing in progress. Reject window [" + windowName + "] (" + Time.time + ")");
            }
            return;
        }

        StartCoroutine(ShowCor(windowName, original));
    }

    /// <summary>
    /// The full show sequence. The old current control is captured before loading so AfterShowCor
    /// can notify it later. Console is shown before a gameplay window, and covered windows are
    /// hidden before the new one animates in. The click planes are parked and unused windows queued
    /// for unloading before BeforeShow runs. The control is enabled only after the animation. If
    /// the load failed or timed out, nothing is shown and only the progress markers are cleared.
    /// </summary>
    public IEnumerator ShowCor(string windowName, bool original = false)
    {

        showInProgress = true;
        _showInProgressWindows.Add(windowName);

        BaseWindowControl oldWnd = GetCurrentWindowControl();

        yield return StartCoroutine(PrepareCor(windowName, original));

        WindowParams wp = loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            BundleLoadParams blp = wp.bundleLoadParams;

            if (blp.isLoaded && blp.error == string.Empty)
            {
                WindowShowAnimation animationKind;
                // A Scene or MainMenu window that is not yet visible goes through the black plane;
                // all other cases fade. Example: a Scene opened from a modal menu gets the black
                // plane, while reopening an already visible Scene or opening a modal fades.
                if (CheckFullWindow(blp.go) && !CheckVizibility(windowName))
                {
                    animationKind = WindowShowAnimation.BlackPlane;
                }
                else
                {
                    animationKind = WindowShowAnimation.Fade;
                }
                
                if (CheckGameplay(blp.go))
                {
                    windowGameplay = windowName;
                }

                // The Console is shown in full, and waited for, before the gameplay window.
                // _startShowWindowGameplay lets the Console's UnloadOldWindows keep this window,
                // which is not visible yet.
                if (CheckGameplay(blp.go))
                {
                    _startShowWindowGameplay = windowName;
                    yield return StartCoroutine(ShowCor("Console"));
                    Msg.Call("HintTrailOff");
                }

                // From this state on, UnloadOldWindows and GetActiveWindowsInfo count the window
                // as active.
                blp.go.SetWindowState(WindowState.StartShowing);
                if (Reg.GetCheatMode())
                {
                    GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
                }

                // Jump targets start loading in parallel with the rest of the show.
                PrepareJumpList(windowName);

                // A window that is already visible with no deeper non-console window above it is
                // not animated, and other windows are not hidden for it. Only the actions and
                // AfterShowCor run.
                bool doShow = !CheckForeground(windowName);
                if (doShow)
                {
                    yield return StartCoroutine(HideAndDisableCor(windowName, animationKind));
                }

                // Both click planes are parked whenever a window is shown through this path.
                Msg.Call("FarClickPlainDisable");
                Msg.Call("HOClickPlainDisable");

                // Not waited for. It delays one frame before scanning, and by then this window is
                // in StartShowing state and kept in any case as the shown window.
                StartCoroutine(UnloadOldWindows(windowName));

                // Shared actions run before BeforeShow, and both run before the window animates
                // in.
                SendSharedActions(windowName);
                SendBeforeShow(windowName);

                if (doShow)
                {
                    if (isDebugBasic && Stat.isDebug)
                    {
                        Debug.Log("Start showing window [" + windowName + "] (" + Time.time + ")", blp.go);
                    }

                        yield return StartCoroutine(DoAnimateToShowCor(windowName, animationKind));
                }

                // Runs whether or not the window was animated; it decides whether the control is
                // enabled and whether the scene is saved.
                yield return StartCoroutine(AfterShowCor(blp, oldWnd));

                if (isDebugBasic && Stat.isDebug)
                {
                    Debug.Log("End showing window [" + windowName + "] (" + Time.time + ")", blp.go);
                }

                // In cheat mode, after a gameplay window is shown, asks the Console window to
                // redraw its inventory.
                if (Reg.GetCheatMode() && CheckGameplay(blp.go))
                {
                    BaseWindowControl.CallToWindow("WindowMgr", "Console", "DrawInventory");
                }
            }
        }

        // Cleared even when the load failed. showInProgress falls to false only when no other
        // ShowCor remains.
        _showInProgressWindows.Remove(windowName);
        if (_showInProgressWindows.Count == 0)
        {
            showInProgress = false;
        }

    }
    /// <summary>
    /// Enables the control and sets Show state for Console, foreground windows and the named
    /// overlay windows; any other window keeps StartShowing. For a window that passes CheckScene it
    /// stores the window as PLAYER LastWindow, saves, and sends ShowWindowComplete to it and
    /// ShowNextWindowComplete to the previously current window.
    /// </summary>
    private IEnumerator AfterShowCor(BundleLoadParams blp, BaseWindowControl oldWnd)
    {
        string windowName = blp.bundleName;
        if (CheckConsole(blp.go) || CheckForeground(windowName) || windowName == "DiaryBook"
            || windowName == "GameMap" || windowName == "PlayerRoom" || windowName == "UpgradeRoom" || windowName == "GamePause")
        {
            blp.go.ControlAlive(true);
            blp.go.SetWindowState(WindowState.Show);
            if (Reg.GetCheatMode())
            {
                GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
            }
            if (isDebugBasic && Stat.isDebug)
            {
                Debug.Log("\t\t\tWindow control [" + windowName + "] is Enabled (" + Time.time + ")", blp.go);
            }

            // Задержка обязательна т.к. при работоспособности AftaLoad из-за левой кнопки мыши закрывается WinMap
            yield return null;

            if (CheckScene(blp.go))
            {
                if (isDebugDetail && Stat.isDebug)
                {
                    Debug.Log("------->     Set LastWindow = " + windowName + " (" + Time.time + ")", blp.go);
                }
                Reg.Set("PLAYER", "LastWindow", windowName);
                Plr.SaveActive();

                Msg.Call(blp.go, "ShowWindowComplete");
                if (oldWnd != null)
                {
                    Msg.Call(oldWnd.gameObject, "ShowNextWindowComplete");
                }
            }
        }
        else if (!CheckForeground(windowName) && CheckScene(blp.go))
        {
            BaseWindowControl frgrndWnd = GetCurrentWindowControl();
            if (!CheckScene(frgrndWnd.gameObject))
            {
                if (isDebugDetail && Stat.isDebug)
                {
                    Debug.Log("------->     Set-2 LastWindow = " + windowName + " (" + Time.time + ")", blp.go);
                }
                Reg.Set("PLAYER", "LastWindow", windowName);
                Plr.SaveActive();

                Msg.Call(blp.go, "ShowWindowComplete");
                if (oldWnd != null)
                {
                    Msg.Call(oldWnd.gameObject, "ShowNextWindowComplete");
                }
            }
        }
    }

    /// <summary>
    /// Adds the window to visibleWindows and makes it current, pushing it onto the history, unless
    /// it is a Console or a diary page. The transition plays only if the window was not visible
    /// before. An already visible modal or zoom window just has the gray plane moved behind it.
    /// </summary>
    private IEnumerator DoAnimateToShowCor(string windowName, WindowShowAnimation animationKind)
    {
        WindowParams wp = loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            bool needAnimate = false;
            if (!visibleWindows.Contains(windowName))
            {
                needAnimate = true;
                // The synchronized wrapper writes through to the same visibleWindows table.
                var vW = System.Collections.Hashtable.Synchronized(visibleWindows);
                vW.Add(windowName, wp);
            }

            if (!CheckConsole(wp.bundleLoadParams.go) && !CheckDiaryPage(wp.bundleLoadParams.go))
            {
                prevWindowName = currWindowName;
                currWindowName = windowName;

                AddHistory(currWindowName);
            }

            if (needAnimate)
            {
                GameObject go = wp.bundleLoadParams.go;

                switch (animationKind)
                {
                    case WindowShowAnimation.Fade:

                        Sprt.AlphaRecursively(go, 0f);
                        // Depth placement example: at depth 3 the window goes to z = 26000 - 3 *
                        // 2000 = 20000, with showPos x and y.
                        go.transform.localPosition = showPos - deepOffset * go.GetWindowDeep();

                        // Modal windows, zoom windows and any name containing Zoom get the gray
                        // plane 1000 units further along z than the window. The plane fades in
                        // only when it is not already at the show x/y; otherwise it is only moved.
                        if (CheckModalMenu(go) || CheckZoomScene(go) || windowName.Contains("Zoom"))
                        {
                            if (!CheckXYEquiv(_grayPlane.transform.position, showPos + centerScreenPos))
                            {
                                _grayPlane.transform.position = Sprt.ReplaceZ(showPos, go.transform.position.z + bundleFarOffset.z) + centerScreenPos;
                                Sprt.Show(_grayPlane, windowShowTime);
                            }
                            else
                            {
                                _grayPlane.transform.position = Sprt.ReplaceZ(showPos, go.transform.position.z + bundleFarOffset.z) + centerScreenPos;
                            }
                        }

                        Sprt.Show(go, windowShowTime);
                        yield return new WaitForSeconds(windowShowTime);

                        break;

                    case WindowShowAnimation.BlackPlane:

                        // The black plane is made opaque at the show x/y and the window is placed
                        // fully opaque behind it. The plane then fades out over windowShowTime and
                        // is parked again at hidePos.
                        _blackPlane.transform.position = Sprt.ReplaceZ(showPos, _blackPlane.transform.position) + centerScreenPos;
                        Sprt.AlphaRecursively(_blackPlane, 1f);

                        go.transform.localPosition = showPos - deepOffset * go.GetWindowDeep();
                        Sprt.AlphaRecursively(go, 1f);

                        Sprt.Hide(_blackPlane, windowShowTime);
                        yield return new WaitForSeconds(windowShowTime);
                        _blackPlane.transform.position = Sprt.ReplaceZ(hidePos, _blackPlane.transform.position) + centerScreenPos;
                        break;
                }
            }
            else
            {
                GameObject go = wp.bundleLoadParams.go;
                if (CheckModalMenu(go) || CheckZoomScene(go))
                {
                    _grayPlane.transform.position = Sprt.ReplaceZ(showPos, go.transform.position.z + bundleFarOffset.z) + centerScreenPos;
                }
            }
        }
    }
    /// <summary>
    /// Marks the window StartHiding and drops it from visibleWindows before the first yield, so
    /// callers started in the same frame already see it gone. It fades the window only for Fade;
    /// with BlackPlane the black plane covers it instead. After windowShowTime it parks the window
    /// at hidePos, sets Hide state and sends AfterHide.
    /// </summary>
    public IEnumerator DoAnimateToHideCor(string windowName, WindowShowAnimation animationKind)
    {
        WindowParams wp = loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            GameObject go = wp.bundleLoadParams.go;
            go.SetWindowState(WindowState.StartHiding);
            if (Reg.GetCheatMode())
            {
                GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
            }

            var vW = System.Collections.Hashtable.Synchronized(visibleWindows);
            vW.Remove(windowName);

            switch (animationKind)
            {
                case WindowShowAnimation.Fade:
                    Sprt.Hide(wp.bundleLoadParams.go, windowShowTime);
                    break;

                case WindowShowAnimation.BlackPlane:
                    break;
            }

            yield return new WaitForSeconds(windowShowTime);
            if (go != null)
            {
                go.transform.localPosition = hidePos;
            }
            go.SetWindowState(WindowState.Hide);
            if (Reg.GetCheatMode())
            {
                GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
            }
            SendAfterHide(windowName);


        }
    }

    /// <summary>
    /// Before a window other than a Console or diary page animates in, checks every other visible
    /// window against the new window's depth through CheckAndHide. If anything was hidden, it then
    /// handles the shared planes once. The visible names are copied to an array first because
    /// DoAnimateToHideCor removes entries from visibleWindows at once, which would break
    /// enumeration of the live key collection.
    /// </summary>
    private IEnumerator HideAndDisableCor(string windowName, WindowShowAnimation animationKind)
    {
        int visWindowCount = visibleWindows.Count;
        if (visWindowCount > 0)
        {
            WindowParams wp = loadedWindows[windowName] as WindowParams;
            if (wp != null)
            {
                BundleLoadParams blp = wp.bundleLoadParams;
                if (!CheckConsole(blp.go) && !CheckDiaryPage(blp.go))
                {
                    int showingDeepLevel = blp.go.GetWindowDeep();

                    BaseWindowControl showingWinCtrl = blp.go.GetControl<BaseWindowControl>();
                    
                    string[] visWindowNames = new string[visWindowCount];
                    visibleWindows.Keys.CopyTo(visWindowNames, 0);

                    bool hiding = false;
                    List<BaseWindowControl> hidedWindows = new List<BaseWindowControl>();
                    foreach (string checkWindowName in visWindowNames)
                    {
                        if (checkWindowName != windowName)
                        {
                            BaseWindowControl hidedWindow = CheckAndHide(showingWinCtrl, showingDeepLevel, checkWindowName, animationKind);
                            if (hidedWindow != null)
                            {
                                hiding = true;
                                hidedWindows.Add(hidedWindow);
                            }
                        }
                    }

                    if (hiding)
                    {
                        switch (animationKind)
                        {
                            // Fade: the gray plane fades out and is parked unless the incoming
                            // window is modal or zoom, which keeps it. In that case only half of
                            // windowShowTime (0.15 s) is waited.
                            case WindowShowAnimation.Fade:

                                if (!CheckModalMenu(blp.go) && !CheckZoomScene(blp.go))
                                {
                                    Sprt.Hide(_grayPlane, windowShowTime);
                                    yield return new WaitForSeconds(windowShowTime);
                                    _grayPlane.transform.position = Sprt.ReplaceZ(hidePos, _grayPlane.transform.position) + centerScreenPos;
                                }
                                else
                                {
                                    yield return new WaitForSeconds(windowShowTime * 0.5f);
                                }
                                break;

                            // BlackPlane: the black plane fades in to cover the windows that
                            // DoAnimateToHideCor parks after the same delay. A gray plane still at
                            // the show x/y is parked and hidden at once; DoAnimateToShowCor later
                            // fades the black plane out.
                            case WindowShowAnimation.BlackPlane:

                                _blackPlane.transform.position = Sprt.ReplaceZ(showPos, _blackPlane.transform.position) + centerScreenPos;
                                Sprt.Show(_blackPlane, windowShowTime);
                                yield return new WaitForSeconds(windowShowTime);
                                if (CheckXYEquiv(_grayPlane.transform.position, showPos + centerScreenPos))
                                {
                                    _grayPlane.transform.position = Sprt.ReplaceZ(hidePos, _grayPlane.transform.position) + centerScreenPos;
                                    Sprt.Hide(_grayPlane, 0f);
                                }
                                break;
                        }
                    }

                    hidedWindows.Clear();
                }
            }
        }
    }
    /// <summary>
    /// Decides what happens to one visible window while another is shown, and returns the control
    /// of a window it hides or null if the window stays on screen. Example with an incoming window
    /// at depth 2: a window at depth 2 or more is disabled and hidden, and a deeper modal also
    /// spawns dust unless BlackPlane is used. A window at depth 1 is disabled, and hidden only if
    /// the incoming window is a Scene or MainMenu.
    /// </summary>
    private BaseWindowControl CheckAndHide(BaseWindowControl showingWinCtrl, int showingDeepLevel, string checkWindowName, WindowShowAnimation animationKind)
    {
        BaseWindowControl hidedWindow = null;
        if (isDebugDetail && Stat.isDebug)
        {
            Debug.Log(".Before showing window [" + showingWinCtrl.iName + "], check for hide window [" + checkWindowName + "] (" + Time.time + ")");
        }

        WindowParams wp = visibleWindows[checkWindowName] as WindowParams;

        if (wp != null)
        {
            BundleLoadParams blp = wp.bundleLoadParams;
            if (blp != null && blp.go != null)
            {
                int checkedDeepLevel = blp.go.GetWindowDeep();

                if (CheckConsole(blp.go))
                {
                    // A Console is never hidden here. Its control is disabled only when it is
                    // shallower than the incoming window or the incoming window is FoundedItems or
                    // Achievements.
                    if (checkedDeepLevel < showingDeepLevel || showingWinCtrl.iName == "FoundedItems" || showingWinCtrl.iName == "Achievements")
                    {
                        blp.go.ControlAlive(false);
                        if (isDebugBasic && Stat.isDebug)
                        {
                            Debug.Log("\t\t\tWindow control [" + checkWindowName + "] is Disabled (checkedDeep: " + checkedDeepLevel + ", showingDeep: " + showingDeepLevel + ") (" + Time.time + ")", blp.go);
                        }
                    }
                }
                else
                {
                    if (checkedDeepLevel >= showingDeepLevel)
                    {
                        blp.go.ControlAlive(false);
                        if (isDebugBasic && Stat.isDebug)
                        {
                            Debug.Log("\t\t\tWindow control [" + checkWindowName + "] is Disabled (checkedDeep: " + checkedDeepLevel + ", showingDeep: " + showingDeepLevel + ") (" + Time.time + ")", blp.go);
                        }

                        if (checkedDeepLevel > showingDeepLevel && CheckModalMenu(blp.go) && animationKind != WindowShowAnimation.BlackPlane)
                        {
                            CreateDastShot(blp.go);
                        }

                        hidedWindow = blp.go.GetControl<BaseWindowControl>();
                        StartCoroutine(DoAnimateToHideCor(checkWindowName, animationKind));

                        if (isDebugBasic && Stat.isDebug)
                        {
                            Debug.Log("-- hide [" + blp.go.name + "] (" + Time.time + ")");
                        }
                    }
                    else if (checkedDeepLevel < showingDeepLevel)
                    {
                        blp.go.ControlAlive(false);
                        if (isDebugBasic && Stat.isDebug)
                        {
                            Debug.Log("\t\t\tWindow control [" + checkWindowName + "] is Disabled (checkedDeep: " + checkedDeepLevel + ", showingDeep: " + showingDeepLevel + ") (" + Time.time + ")", blp.go);
                        }

                        if (CheckFullWindow(showingWinCtrl.gameObject))
                        {
                            hidedWindow = blp.go.GetControl<BaseWindowControl>();
                            StartCoroutine(DoAnimateToHideCor(checkWindowName, animationKind));

                            if (isDebugBasic && Stat.isDebug)
                            {
                                Debug.Log("-- hide [" + blp.go.name + "] (" + Time.time + ")");
                            }
                        }
                    }
                }
            }
        }

        return hidedWindow;
    }

    /// <summary>
    /// After a show, unloads every loaded window that is neither visible nor reachable. The keep
    /// list holds the shown window, for Console the gameplay window that triggered it, and every
    /// window in StartShowing or Show state together with its jump list. Example: Loc_A is shown
    /// with jumps [Zoom_1]; a hidden, unlisted Loc_B is unloaded, while Zoom_1 survives even if it
    /// was never shown.
    /// </summary>
    private IEnumerator UnloadOldWindows(string currWinName)
    {
        yield return null;

        List<string> currJumpList = new List<string>();
        currJumpList.AddEx(currWinName);
        if (currWinName == "Console")
        {
            currJumpList.AddEx(_startShowWindowGameplay);
            _startShowWindowGameplay = string.Empty;
        }

        // Получаем список окон открытых до сих пор. Кроме того, получаем список окон подлежащих закрытию
        foreach (string windowName in loadedWindows.Keys)
        {
            WindowParams wp = loadedWindows[windowName] as WindowParams;
            if (wp == null)
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("!!! WindowParams [" + windowName + "] is null (" + Time.time + ")");
                }
                continue;
            }

            if (wp.bundleLoadParams == null)
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("!!! BundleLoadParams [" + windowName + "] is null (" + Time.time + ")");
                }
                continue;
            }

            if (wp.bundleLoadParams.go == null)
            {
                continue;
            }

            BaseWindowControl wCtrl = wp.bundleLoadParams.go.GetControl<BaseWindowControl>();
            if (wCtrl == null)
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("!!! BaseWindowControl [" + windowName + "] is null (" + Time.time + ")");
                }
                continue;
            }

            if (wCtrl.iState == WindowState.StartShowing || wCtrl.iState == WindowState.Show)
            {
                currJumpList.Add(windowName);
                currJumpList.AddRange(wCtrl.GetJumpList());
            }
        }

        if (isDebugDetail && Stat.isDebug)
        {
            Debug.Log("=  = Window [" + currWinName + "] collect jumps: " + currJumpList.ToDebugString() + " (" + Time.time + ")");
        }

        List<string> killedList = new List<string>();
        // A clone is enumerated because UnloadWindow removes keys from loadedWindows.
        System.Collections.Hashtable loadedHash = loadedWindows.Clone() as System.Collections.Hashtable;
        foreach (string windowName in loadedHash.Keys)
        {
            string checkWindowName = windowName;

            // Пропускаем окна видимые в данный момент. Их не трогаем
            if (visibleWindows.Contains(checkWindowName))
            {
                continue;
            }

            // Пропускаем окна упомянутые в данный момент в текущей цепочке дочерних окон
            if (currJumpList.Contains(checkWindowName))
            {
                continue;
            }

            // А вот окон, которые не попали ни в один список необходимо крайне жестоко закрыть
            UnloadWindow(checkWindowName);
            killedList.AddEx(checkWindowName);

        }
        currJumpList.Clear();

        if (isDebugDetail && Stat.isDebug)
        {
            Debug.Log("=== Window [" + currWinName + "] really kill windows: " + killedList.ToDebugString() + " (" + Time.time + ")");
        }
        killedList.Clear();
    }

    /// <summary>
    /// Removes the window from both tables, kills its control and unloads its bundle. An entry
    /// whose object has no BaseWindowControl is left in place.
    /// </summary>
    public static void UnloadWindow(string winName)
    {
        BundleLoadParams blp;

        WindowParams wp = _instance.loadedWindows[winName] as WindowParams;
        if (wp != null)
        {
            blp = wp.bundleLoadParams;
            BaseWindowControl wCtrl = blp.go.GetControl<BaseWindowControl>();
            if (wCtrl != null)
            {
                _instance.loadedWindows.Remove(winName);
                System.Collections.Hashtable vW = System.Collections.Hashtable.Synchronized(_instance.visibleWindows);
                vW.Remove(winName);

                wCtrl.Kill();
                BundleMgr.Unload(blp);

                if (Stat.isDebug && GetInstance().isDebugDetail)
                {
                    Debug.Log("- Window [" + winName + "] unload complete (" + Time.time + ")");
                }
            }
        }
    }
    /// <summary>
    /// Unloads windows whose names start with Loc or Diary, plus Difficulty, Options and Console;
    /// windows with any other name stay loaded.
    /// </summary>
    public static void UnloadLocations()
    {
        System.Collections.Hashtable loadedHash = _instance.loadedWindows.Clone() as System.Collections.Hashtable;
        foreach (string windowName in loadedHash.Keys)
        {
            if (windowName.StartsWith("Loc") || windowName.StartsWith("Diary") || windowName == "Difficulty" || windowName == "Options" || windowName == "Console")
            {
                UnloadWindow(windowName);
            }
        }
    }

    // ***** ***** ***** ***** ***** Насильственное закрытие всех заграную окон ***** ***** 
    public static void UnloadAll()
    {
        // A clone is enumerated because each UnloadWindow call removes its key from loadedWindows.
        System.Collections.Hashtable loadedHash = _instance.loadedWindows.Clone() as System.Collections.Hashtable;
        foreach (string windowName in loadedHash.Keys)
        {
            UnloadWindow(windowName);
        }
    }

    /// <summary>
    /// Runs on the manager instance: the window is unloaded, a frame passes, and it is shown again
    /// from its original config.
    /// </summary>
    public static void ResetWindow(string winName)
    {
        if (Stat.isDebug)
        {
            Debug.LogWarning("WindowMgr reset window [" + winName + "] (" + Time.time + ")");
        }
        GetInstance().StartCoroutine(GetInstance().ResetWindowCor(winName));
    }
    /// <summary>
    /// При пересоздании остаемся на месте
    /// </summary>
    /// <param name="winName"></param>
    /// <returns></returns>
    private IEnumerator ResetWindowCor(string winName)
    {
        // After the unload, PrepareCor finds no entry for the name and loads the bundle fresh,
        // passing original = true to SetControl.
        UnloadWindow(winName);

        yield return null;

        Show(winName, true);
    }

    // ***** ***** ***** ***** ***** Предварительной окно ***** ***** 
    /// <summary>
    /// Вызывает акшн "BeforeShow" для окна windowName.
    /// </summary>
    /// <param name="windowName"></param>
    private static void SendBeforeShow(string windowName)
    {
        // Triggers the BeforeShow actions on the window's control. Missing params, bundle data or
        // object only log an error in debug builds.
        WindowParams wp = _instance.loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            BundleLoadParams blp = wp.bundleLoadParams;
            if (blp != null)
            {
                if (blp.go != null)
                {
                    BaseWindowControl ctrl = blp.go.GetComponent<BaseWindowControl>();
                    if (CheckGameplay(blp.go))
                    {
                        if (!CheckSetConsole(ctrl))
                        {

                        }
                    }

                    if (_instance.isDebugDetail && Stat.isDebug)
                    {
                        Debug.Log("Call action BeforeShow to window [" + windowName + "] (" + Time.time + ")", blp.go);
                    }

                    ctrl.CallBeforeShow();
                }
                else
                {
                    if (Stat.isDebug)
                    {
                        Debug.LogError("Error call action BeforeShow in window [" + windowName + "] - GO is null (" + Time.time + ")");
                    }
                }
            }
            else
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Error call action BeforeShow in window [" + windowName + "] - bundle is null (" + Time.time + ")");
                }
            }
        }
        else
        {
            if (Stat.isDebug)
            {
                Debug.LogError("Error call action BeforeShow in window [" + windowName + "] - window param is null (" + Time.time + ")");
            }
        }
    }
    /// <summary>
    /// True if the control's BeforeShow actions contain one of the listed console-link messages, or
    /// send one of the listed Set...Console messages to the Console window. False when neither list
    /// matches or both lists are null.
    /// </summary>
    private static bool CheckSetConsole(BaseControl ctrl)
    {
        Hashtable beforeShowActions = ctrl.GetMsgsInAction("BeforeShow");
        if (beforeShowActions != null)
        {
            string Message;
            foreach (Hashtable act in beforeShowActions.Values)
            {
                Message = act["Message"] as string;
                switch (Message)
                {
                    case "SetMGConsoleLink":
                    case "SetHOConsoleLink":
                    case "SetInvConsoleLink":
                    case "SetInvPrepareConsoleLink":
                    case "SetDlgConsoleLink":
                    case "SetNoneConsoleLink":
                        return true;
                }
            }
        }

        Hashtable toWindowActions = ctrl.GetMsgsToWindowInAction("BeforeShow", "Console");
        if (toWindowActions != null)
        {
            string Message;
            foreach (Hashtable act in toWindowActions.Values)
            {
                Message = act["Message"] as string;
                switch (Message)
                {
                    case "SetMGConsole":
                    case "SetHOConsole":
                    case "SetInvConsole":
                    case "SetInvPrepareConsole":
                    case "SetDlgConsole":
                        return true;
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Вызывает акшен Shared.
    /// </summary>
    /// <param name="windowName"></param>
    private static void SendSharedActions(string windowName)
    {
        // Runs the window's actions taken from Shared. ShowCor calls this just before BeforeShow;
        // ShowSimpleCor does not call it.
        WindowParams wp = _instance.loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            BaseWindowControl ctrl = wp.bundleLoadParams.go.GetComponent<BaseWindowControl>();

            if (_instance.isDebugDetail && Stat.isDebug)
            {
                Debug.Log("Call action from Shared to window [" + windowName + "] (" + Time.time + ")", wp.bundleLoadParams.go);
            }

            ctrl.CallActionsFromShared();
        }
    }

    /// <summary>
    /// Вызывает акшен AfterHide для окна windowName.
    /// </summary>
    /// <param name="windowName"></param>
    private static void SendAfterHide(string windowName)
    {
        // Sends AfterHide once a hide has finished and the window is parked.
        WindowParams wp = _instance.loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            BaseWindowControl ctrl = wp.bundleLoadParams.go.GetComponent<BaseWindowControl>();
            ctrl.CallAfterHide();
        }
    }

    /// <summary>
    /// Вызывает акшен Escape для окна windowName.
    /// </summary>
    /// <param name="windowName"></param>
    private static void SendEscape(string windowName)
    {
        // Escape is dropped while any ShowCor runs, so it never reaches a window that is
        // mid-transition.
        if (!GetInstance().showInProgress)
        {
            WindowParams wp = _instance.loadedWindows[windowName] as WindowParams;
            if (wp != null)
            {
                BaseControl ctrl = wp.bundleLoadParams.go.GetComponent<BaseControl>();
                ctrl.CallAction("Escape");
            }
        }
    }

    // ***** ***** ***** ***** ***** Дополнительные проверки ***** ***** 
    private static bool CheckForeground(string windowName)
    {
        // Foreground means visible with no other visible non-Console window of greater depth;
        // equal depth still counts as foreground. Example: with Loc_A at depth 1 and Menu at depth
        // 3 both visible, Menu is foreground and Loc_A is not. A window that is not visible is
        // never foreground.
        if (!CheckVizibility(windowName))
        {
            return false;
        }

        WindowParams wp = _instance.visibleWindows[windowName] as WindowParams;
        if (wp != null)
        {
            int checkWindowDeep = wp.bundleLoadParams.go.GetWindowDeep();

            WindowParams checkWParam;
            foreach (string windname in _instance.visibleWindows.Keys)
            {
                checkWParam = _instance.visibleWindows[windname] as WindowParams;
                if (checkWParam != null)
                {
                    if (!CheckConsole(checkWParam.bundleLoadParams.go))
                    {
                        int chkWinDeep = checkWParam.bundleLoadParams.go.GetWindowDeep();
                        if (chkWinDeep > checkWindowDeep)
                        {
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }
    public static bool CheckVizibility(string windowName)
    {
        // Visibility means only membership in visibleWindows, which is set before a fade-in starts
        // and cleared before a fade-out starts.
        if (_instance.visibleWindows.Contains(windowName))
        {
            return true;
        }

        return false;
    }

    private static bool CheckConsole(GameObject go)
    {
        if (go.GetWindowType() == WindowType.Console)
        {
            return true;
        }

        return false;
    }
    private static bool CheckDiaryPage(GameObject go)
    {
        if (go.GetWindowType() == WindowType.DiaryPage)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Gameplay windows are the three scene types; showing one also brings up the Console and
    /// updates windowGameplay.
    /// </summary>
    private static bool CheckGameplay(GameObject go)
    {
        if (go.GetWindowType() == WindowType.Scene)
        {
            return true;
        }
        if (go.GetWindowType() == WindowType.ZoomScene)
        {
            return true;
        }
        if (go.GetWindowType() == WindowType.Zoom2Scene)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Only Scene type counts, and any object whose name contains Loc_2 is excluded. The result
    /// decides whether a shown window is saved as LastWindow.
    /// </summary>
    private static bool CheckScene(GameObject go)
    {
        if (go.name.Contains("Loc_2")) // объект пещеры под синглтон
        {
            return false;
        }

        if (go.GetWindowType() == WindowType.Scene)
        {
            return true;
        }

        return false;
    }
    private static bool CheckZoomScene(GameObject go)
    {
        if (go.GetWindowType() == WindowType.ZoomScene)
        {
            return true;
        }
        if (go.GetWindowType() == WindowType.Zoom2Scene)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Full windows (Scene and MainMenu) select the BlackPlane transition and make CheckAndHide
    /// hide shallower windows.
    /// </summary>
    private static bool CheckFullWindow(GameObject go)
    {
        if (go.GetWindowType() == WindowType.Scene)
        {
            return true;
        }

        if (go.GetWindowType() == WindowType.MainMenu)
        {
            return true;
        }

        return false;
    }
    private static bool CheckModalMenu(GameObject go)
    {
        if (go.GetWindowType() == WindowType.ModalMenu)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Exact float comparison of x and y only. Plane positions are built from showPos or hidePos
    /// plus centerScreenPos, so a plane placed from showPos matches exactly.
    /// </summary>
    private static bool CheckXYEquiv(Vector3 arg1, Vector3 arg2)
    {
        if (arg1.x == arg2.x && arg1.y == arg2.y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the text for the cheat editor: windows in StartShowing or Show state, sorted by iDeep
    /// in ascending order and joined with " &lt; ". Example: Loc_A at depth 1, Options at 3 and
    /// Console at 4 give "Loc_A &lt; Options &lt; Console". Returns an empty string when no window
    /// is active.
    /// </summary>
    private static string GetActiveWindowsInfo()
    {
        string info = string.Empty;
        Dictionary<string, int> setWindows = new Dictionary<string, int>();

        foreach (string winName in _instance.loadedWindows.Keys)
        {
            WindowParams wp = _instance.loadedWindows[winName] as WindowParams;
            if (wp == null)
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("!!! WindowParams [" + winName + "] is null (" + Time.time + ")");
                }
                continue;
            }

            if (wp.bundleLoadParams == null)
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("!!! BundleLoadParams [" + winName + "] is null (" + Time.time + ")");
                }
                continue;
            }

            if (wp.bundleLoadParams.go == null)
            {
                continue;
            }

            BaseWindowControl wCtrl = wp.bundleLoadParams.go.GetControl<BaseWindowControl>();
            if (wCtrl == null)
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("!!! BaseWindowControl [" + winName + "] is null (" + Time.time + ")");
                }
                continue;
            }

            if (wCtrl.iState == WindowState.StartShowing || wCtrl.iState == WindowState.Show)
            {
                setWindows.Add(wCtrl.iName, wCtrl.iDeep);
            }
        }

        List<KeyValuePair<string, int>> kvpWindows = new List<KeyValuePair<string, int>>(setWindows);
        if (kvpWindows.Count > 0)
        {
            kvpWindows.Sort(
                delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair)
                {
                    return firstPair.Value.CompareTo(nextPair.Value);
                }
            );
            foreach (KeyValuePair<string, int> kvp in kvpWindows)
            {
                if (string.IsNullOrEmpty(info))
                {
                    info = kvp.Key;
                }
                else
                {
                    info = info + " < " + kvp.Key;
                }
            }
            kvpWindows.Clear();
        }
        setWindows.Clear();

        return info;
    }

    /// <summary>
    /// Appends the name and drops the oldest entry once there are more than 10, so the 11th push
    /// removes the first.
    /// </summary>
    private static void AddHistory(string windowName)
    {
        _instance.windowsHistory.Add(windowName);

        if (_instance.windowsHistory.Count > 10)
        {
            _instance.windowsHistory.RemoveAt(0);
        }
    }

    /// <summary>
    /// Pops the top entry, which is the current window, then pops and returns the one below it. [A,
    /// B, C] returns B and leaves [A]. With one entry, that entry is removed and an empty string is
    /// returned.
    /// </summary>
    private static string RemoveHistory()
    {
        int wHistCount = _instance.windowsHistory.Count-1;
        if (wHistCount < 0)
        {
            return string.Empty;
        }
        _instance.windowsHistory.RemoveAt(wHistCount);
        int topWindowIndex = wHistCount - 1;
        if (topWindowIndex < 0)
        {
            // Не является ошибкой
            return string.Empty;
        }
        string wName = _instance.windowsHistory[topWindowIndex];
        _instance.windowsHistory.RemoveAt(topWindowIndex);
        return wName;
    }

    /// <summary>
    /// Pops the top two entries and then pops and returns the third. [A, B] loses both entries and
    /// returns an empty string; [A] loses A and returns an empty string.
    /// </summary>
    private static string RemoveHistoryTwo()
    {
        int wHistCount = _instance.windowsHistory.Count - 1;
        if (wHistCount < 0)
        {
            return string.Empty;
        }
        _instance.windowsHistory.RemoveAt(wHistCount);
        int topWindowIndex = wHistCount - 1;
        if (topWindowIndex < 0)
        {
            // Не является ошибкой
            return string.Empty;
        }
        _instance.windowsHistory.RemoveAt(topWindowIndex);

        int thirdWindowIndex = topWindowIndex - 1;
        if (thirdWindowIndex < 0)
        {
            // Не является ошибкой
            return string.Empty;
        }
        string wName = _instance.windowsHistory[thirdWindowIndex];
        _instance.windowsHistory.RemoveAt(thirdWindowIndex);
        return wName;
    }

    // ***** ***** ***** ***** ***** ***** ***** Упрощенный метод ***** ***** ***** ***** ***** ***** 
    public void ShowSimple(string windowName, float delay = 0, Vector3 shift = default(Vector3))
    {
        // Input stops here, and ShowSimpleCor sends StartInputAllow at its end, even when loading
        // fails.
        if (isDebugDetail && Stat.isDebug)
        {
            Debug.Log("\t\t\tTry start SIMPLE showing window [" + windowName + "] (" + Time.time + ")");
        }

        Msg.Call("StopInputAllow");
        StartCoroutine(ShowSimpleCor(windowName, delay, shift));
    }

    /// <summary>
    /// Loads the window, sends BeforeShow, fades it in at its depth plus shift, and runs
    /// AfterShowCor. Unlike ShowCor, it hides no other window and leaves currWindowName and the
    /// history alone. It also skips Shared actions, the Console and unloading, and no progress
    /// guard stops repeated calls.
    /// </summary>
    private IEnumerator ShowSimpleCor(string windowName, float delay = 0, Vector3 shift = default(Vector3))
    {
        BaseWindowControl oldWnd = GetCurrentWindowControl();

        yield return StartCoroutine(PrepareCor(windowName));

        WindowParams wp = loadedWindows[windowName] as WindowParams;
        if (wp != null)
        {
            BundleLoadParams blp = wp.bundleLoadParams;

            if (blp.isLoaded && blp.error == string.Empty)
            {
                blp.go.SetWindowState(WindowState.StartShowing);
                if (Reg.GetCheatMode())
                {
                    GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
                }

                PrepareJumpList(windowName);

                bool doShow = !CheckForeground(windowName);
                SendBeforeShow(windowName);

                if (doShow)
                {
                    if (isDebugDetail && Stat.isDebug)
                    {
                        Debug.Log("Start SIMPLE showing window [" + windowName + "] (" + Time.time + ")", blp.go);
                    }

                    // The window counts as visible before the optional delay, so during the delay
                    // it is listed as visible while still parked.
                    if (!visibleWindows.Contains(windowName))
                    {
                        var vW = System.Collections.Hashtable.Synchronized(visibleWindows);
                        vW.Add(windowName, wp);
                    }

                    if (delay > 0f)
                    {
                        yield return new WaitForSeconds(delay);
                    }

                    GameObject go = wp.bundleLoadParams.go;

                    Sprt.AlphaRecursively(go, 0f);
                    // Example: shift (100, 0, 0) at depth 2 places the window at (100, 0, 22000).
                    go.transform.localPosition = showPos + shift - deepOffset * go.GetWindowDeep();

                    Sprt.Show(go, windowShowTime);
                    yield return new WaitForSeconds(windowShowTime);
                }

                yield return StartCoroutine(AfterShowCor(blp, oldWnd));
            }
        }

        Msg.Call("StartInputAllow");
    }
        public void HideSimple(string windowName)
    {
        // Starts HideSimpleCor without waiting for it.
        StartCoroutine(HideSimpleCor(windowName));
    }
    /// <summary>
    /// Only windows found in visibleWindows are hidden. The control is disabled first so it takes
    /// no input during the fade. The state stays StartHiding until the window is parked, then
    /// becomes Hide, and AfterHide follows.
    /// </summary>
    public IEnumerator HideSimpleCor(string windowName)
    {
        WindowParams wp = visibleWindows[windowName] as WindowParams;
        if (wp != null)
        {
            BundleLoadParams blp = wp.bundleLoadParams;

            blp.go.ControlAlive(false);
            if (isDebugDetail && Stat.isDebug)
            {
                Debug.Log("\t\t\tWindow control [" + windowName + "] is Disabled (" + Time.time + ")", blp.go);
            }
            blp.go.SetWindowState(WindowState.StartHiding);

            if (Reg.GetCheatMode())
            {
                GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
            }

            var vW = System.Collections.Hashtable.Synchronized(visibleWindows);
            vW.Remove(windowName);

            Sprt.Hide(wp.bundleLoadParams.go, windowShowTime);

            yield return new WaitForSeconds(windowShowTime);
            GameObject go = wp.bundleLoadParams.go;
            if (go != null)
            {
                go.transform.localPosition = hidePos;
                go.SetWindowState(WindowState.Hide);
            }
            else
            {
                if (Stat.isDebug)
                {
                    Debug.LogWarning("HideSimpleCor: go for "+ windowName + " is null");
                }
            }
            if (Reg.GetCheatMode())
            {
                GameEditor.SetLocationInfo(GetActiveWindowsInfo(), _instance.currWindowName);
            }
            SendAfterHide(windowName);

            if (isDebugDetail && Stat.isDebug)
            {
                Debug.Log("-- hide SIMPLE [" + windowName + "] (" + Time.time + ")");
            }
        }
    }
}
