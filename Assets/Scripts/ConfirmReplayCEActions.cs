/*
 * Answers a "Replay" message with the same flow as ConfirmReplayActions: with an active profile it
 * unloads locations, rebuilds the profile through Plr.Delete(true) and Plr.Create, activates it,
 * zeroes PLAYER "Finish", restores "OpenExtras" and shows "Difficulty". Jump preparation is
 * registered for "Extras" and "Difficulty".
 */
using UnityEngine;

using ObteRia;

public class ConfirmReplayCEActions : MonoBehaviour {
  private BaseWindowControl _windowControl;
  private WindowMgr         _windowMgr;

  public ConfirmReplayCEActions() {
  }

  private void OnEnable() {
    Msg.AddListener(gameObject, "Replay", Replay);
  }

  private void OnDisable() {
    Msg.RemoveListener(gameObject, "Replay", Replay);
  }

  public void Awake() {
    _windowMgr    = Reg.Get<WindowMgr>("MANAGERS", "WindowMgr");
    _windowControl = gameObject.GetComponent<BaseWindowControl>();

    _windowControl.AddJumpPrepare("Extras");
    _windowControl.AddJumpPrepare("Difficulty");
  }

  private void Replay(object paramHash) {
    string profile = Plr.GetActive();
    
    // A null or empty active profile makes the message do nothing.
    if (!string.IsNullOrEmpty(profile)) {
      WindowMgr.UnloadLocations();

      bool openExtras = false;

      if (Reg.Cont("PLAYER", "OpenExtras")) {
        openExtras = Reg.Get<bool>("PLAYER", "OpenExtras");
      }

      Plr.Delete(true);
      Plr.Create(profile, ProfilesActions.newPlayer);
      Plr.ChangeActive(ProfilesActions.newPlayer, true);

      // Used only in the debug message before Finish is reset.
      int old = Reg.Get<int>("PLAYER", "Finish");

      if (Stat.isDebug) {
        Debug.Log("Finish = 0 from ReplayCE. old = " + old);
      }

      Reg.Set("PLAYER", "Finish", 0);
      Reg.Set("PLAYER", "OpenExtras", openExtras);
      _windowMgr.Show("Difficulty", false);
    }
  }
}
