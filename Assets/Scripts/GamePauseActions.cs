/*
 * While the pause window is enabled, a global "Escape" message returns from it to the previous
 * window. This happens only when no window show is in progress and "GamePause" is the current
 * window. The return is wrapped between this window's DisableNoSave and EnableNoSave actions.
 */
using UnityEngine;
using ObteRia;
// Available Actions: 
//      No direct actions

public class GamePauseActions : MonoBehaviour {

    #region Subscribes to Message events

    void OnEnable() {
        Msg.AddListener("Escape", Escape);
    }
    void OnDisable() {
        Msg.RemoveListener("Escape", Escape);
    }

    #endregion Subscribes to Message events
    /// <summary>
    /// Static so the static Escape handler can reach it; Awake sets it, so the instance that wakes
    /// last is the one acted on.
    /// </summary>
    private static BaseWindowControl _windowControl;

    private static void Escape() {
        if (!WindowMgr.GetInstance().showInProgress) {
            if (WindowMgr.GetInstance().currWindowName == "GamePause") {
                _windowControl.CallAction("DisableNoSave");
                WindowMgr.GetInstance().ShowPrevious();
                _windowControl.CallAction("EnableNoSave");
            }
        }
    }

    public void Awake() {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();
    }
}
