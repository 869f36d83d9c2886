/*
 * Stores the player's yes or no answer on showing tips in the PLAYER registry, saves the active
 * player and returns to the previous window; both messages go through TipsAction.
 */
using UnityEngine;

using ObteRia;

public class TipsYesNoActions:MonoBehaviour {

  private WindowMgr _windowMgr;

//----

  void OnEnable() {
    Msg.AddListener(gameObject,"TipsYes",TipsYes);
    Msg.AddListener(gameObject,"TipsNo",TipsNo);
  }

  void OnDisable() {
    Msg.RemoveListener(gameObject,"TipsYes",TipsYes);
    Msg.RemoveListener(gameObject,"TipsNo",TipsNo);
  }

  public void Awake() {
    _windowMgr=WindowMgr.GetInstance();
  }

//----

  private void TipsYes(object paramHash) {
    TipsAction(true);
  }

  private void TipsNo(object paramHash) {
    TipsAction(false);
  }

  private void TipsAction(bool show) {
    Reg.Set<bool>("PLAYER","ShowTips",show);
    Plr.SaveActive();
    _windowMgr.ShowPrevious();
  }

}
