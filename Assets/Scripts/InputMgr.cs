/*
 * Polls input each frame and turns it into broadcast messages, gated by two flags that other code
 * toggles through Msg events: inputAllowed and inputAllowedByGUI. Mouse handling and the
 * OnKeyboardInput and Escape messages run only when both flags are true, while the full-screen
 * check runs every frame. In the editor, key chords switch the cheat, edit and hint modes stored
 * in Reg and announce each change by message. The static message handlers work through _instance,
 * so they rely on GetInstance having set it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ObteRia;

public class InputMgr : MonoBehaviour {
	
	private const bool cheats = false;
	
	/// <summary>
	/// This is the exclude list last handed to MouseListener; SetExcludeList clears it and replaces
	/// it.
	/// </summary>
	[SerializeField]
	private List<string> _excludeList = null;
	private static GameObject _containerGO;
	
	private static InputMgr _instance;
	
	public bool inputAllowed = true;
	public bool inputAllowedByGUI = true;
	
	void OnEnable () {
		Msg.AddListener("AltEnter", new MsgDelegate0(AltEnter));
		
		Msg.AddListener("StartInputAllow", new MsgDelegate0(StartInputAllow));
		Msg.AddListener("StopInputAllow", new MsgDelegate0(StopInputAllow));
		Msg.AddListener("StartInputAllowByGUI", new MsgDelegate0(StartInputAllowByGUI));
		Msg.AddListener("StopInputAllowByGUI", new MsgDelegate0(StopInputAllowByGUI));
		Msg.AddListener("StopInputAllowEx", new MsgDelegate1(StopInputAllowEx));
	}
	
	void OnDisable () {
		Msg.RemoveListener("AltEnter", new MsgDelegate0(AltEnter));
		
		Msg.RemoveListener("StartInputAllow", new MsgDelegate0(StartInputAllow));
		Msg.RemoveListener("StopInputAllow", new MsgDelegate0(StopInputAllow));
		Msg.RemoveListener("StartInputAllowByGUI", new MsgDelegate0(StartInputAllowByGUI));
		Msg.RemoveListener("StopInputAllowByGUI", new MsgDelegate0(StopInputAllowByGUI));
		Msg.RemoveListener("StopInputAllowEx", new MsgDelegate1(StopInputAllowEx));
	}
	
	private void AltEnter() {
		if (Stat.isDebug) {
			Debug.LogWarning("Alt+Enter hooked");
		}
		
		// Flips the stored FullScreen setting and saves the config, then lets Scr.ChangeRes apply
		// the new mode.
		bool fscreen = Reg.Get<bool>("CONFIG", "FullScreen");
		Reg.Set("CONFIG", "FullScreen", !fscreen);
		Plr.SaveConfig();
		
		StartCoroutine(Scr.ChangeRes(!fscreen));
	}
	
	private static void StartInputAllow() {
		SetExcludeList(null);
		_instance.inputAllowed = true;
	}
	
	private static void StopInputAllow() {
		SetExcludeList(null);
		_instance.inputAllowed = false;
	}
	
	private static void StartInputAllowByGUI() {
		_instance.inputAllowedByGUI = true;
	}
	
	private static void StopInputAllowByGUI() {
		_instance.inputAllowedByGUI = false;
	}
	
	/// <summary>
	/// A list containing AllControls is emptied and passed on as null, which is the same as
	/// StartInputAllow. In every case input is re-enabled.
	/// </summary>
	private static void StopInputAllowEx(object exList) {
		List<string> eList = (List<string>)exList;
		if (eList != null && eList.Contains("AllControls")) {
			eList.Clear();
			eList = null;
		}
		SetExcludeList(eList);
		_instance.inputAllowed = true;
	}
	
	public static InputMgr GetInstance() {
		if (_instance == null) {
			_containerGO = new GameObject("InputMgr");
			_instance = _containerGO.Plug<InputMgr>();
			// New instances start with input allowed and no exclude list.
			StartInputAllow();
		}
		return _instance;
	}
	
	// Update is called once per frame
	void Update () {
		if (inputAllowedByGUI && inputAllowed) {
			CheckMouse();
		}
		
		// This runs regardless of the input flags, so syncing the full-screen state is never
		// blocked.
		CheckAltEnter();
		
		if (Input.anyKeyDown) {
			CheckKeyboard(inputAllowed, inputAllowedByGUI);
		}
	}
	
	private static void CheckAltEnter() {
		if (!Scr.settingInProgress) {
			bool fscreen = Reg.Get<bool>("CONFIG", "FullScreen");
			
			// Suppose the stored value is true while the window is not full screen. AltEnter then
			// stores false and calls ChangeRes(false), so the two match again and this check stops
			// firing. The check is skipped while Scr.settingInProgress is set.
			if (fscreen != Screen.fullScreen && !Application.isEditor) {
				Msg.Call("AltEnter");
			}
		}
	}

	private static void CheckKeyboard(bool inpAllowed, bool inpAllowedByGUI) {
		
		if (inpAllowedByGUI) {
			if (inpAllowed) {
				if (Input.inputString != string.Empty) {
					Msg.Call("OnKeyboardInput");
				}
				if (Input.GetKeyDown(KeyCode.Escape)) {
					Msg.Call("Escape");
				}
			}
		}
		
		// The remaining chords are handled only in the editor.
		if (!Application.isEditor)
			return;
		
		if (Input.GetKeyDown(KeyCode.Backspace)) {
			if(Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt)) {
				SwitchCheatMode();
			}
		}
		else if(Input.GetKeyDown(KeyCode.H)) {
			if(Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt)) {
				SwitchHintMode();
			}
		}
		else if (Input.GetKeyDown(KeyCode.BackQuote)) {
			SwitchEditMode();
		}
		
		// With cheat mode on, Space sends QuickSolve when input is allowed. Ctrl+R sends
		// WindowReset only while the GUI is blocking input.
		if (Reg.GetCheatMode()) {
			if (inpAllowedByGUI) {
				if (inpAllowed && Input.GetKeyDown(KeyCode.Space)) {
					Msg.Call("QuickSolve");
				}
			} else {			
				if (Input.GetKeyDown(KeyCode.R) && Input.GetKey(KeyCode.LeftControl)) {
					if (Stat.isDebug) {
						Debug.LogWarning("InputMgr got Ctrl+R");
					}
					Msg.Call("WindowReset");
				}
			}
		}
	}

	private static void SwitchCheatMode() {
		bool ch = Reg.GetCheatMode();
		bool em = Reg.GetEditMode();
		
		// While edit mode is on, this chord only leaves edit mode and leaves cheat mode unchanged,
		// so the log shows the current cheat state.
		if (em) {
			Reg.SetEditMode(false);
		} else {
			ch = !ch;
			Reg.SetCheatMode(ch);
			
			if (ch) {
				Msg.Call("CheatsEnable");
			} else {
				Msg.Call("CheatsDisable");
			}
		}

		if (Stat.isDebug) {
			Debug.LogWarning("Cheat mode set to [" + ch + "]");
		}
	}

	private static void SwitchEditMode() {
		bool em = !Reg.GetEditMode();
		Reg.SetEditMode(em);
		// Cheat mode follows edit mode, so entering edit mode also turns cheats on and leaving it
		// turns them off.
		Reg.SetCheatMode(em);
		
		if (Stat.isDebug) {
			Debug.LogWarning("Edit mode set to [" + em + "]");
		}
		
		if (em) {
			Msg.Call("CheatsEnable");
		} else {
			Msg.Call("CheatsDisable");
		}
	}

	private static void SwitchHintMode() {
		bool qc = !Reg.Get<bool>("COMMON", "QuickCharge");
		Reg.Set<bool>("COMMON", "QuickCharge", qc);
		
		if (Stat.isDebug) {
			Debug.LogWarning("Hint QuickCharge mode set to [" + qc + "]");
		}
		
		if (qc) {
			Msg.Call("QuickChargeEnable");
		} else {
			Msg.Call("QuickChargeDisable");
		}
	}
	
	private static void CheckMouse() {
		
		MouseListener.DoEvent();
	}
	
	private static void SetExcludeList(List<string> exList) {
		// The previous list is emptied before it is replaced, so any caller still holding that
		// list sees it empty.
		if (_instance._excludeList != null) {
			_instance._excludeList.Clear();
		}
		_instance._excludeList = exList;
		MouseListener.SetExcludeList(exList);
	}
}
