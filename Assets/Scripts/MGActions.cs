/*
 * Base component for mini-game windows, driven by messages from Msg and extended through the empty
 * virtual Do* hooks that subclasses override. The solved and skiped flags are stored in the window
 * config under Saved and then MiniGame, and are read back when SetFromConfig arrives. Completion
 * always goes through CheckSolve or QuickSolve into FinalMove. FinalMove blocks input, unlocks
 * extras and starts a delayed coroutine. That coroutine saves the state, raises LocationSolved on
 * the window and then updates the player's mini-game achievements.
 */
using System.Collections;
using ObteRia;
using UnityEngine;

public class MGActions : MonoBehaviour
{
	#region [Fields]
	/// <summary>
	/// Set in Awake from the same GameObject; every config read, config save and the LocationSolved
	/// action go through it.
	/// </summary>
	protected BaseWindowControl windowControl;
	
	[SerializeField]
	protected bool solved;
	/// <summary>
	/// Latches FinalMove so the completion sequence runs once per instance; SaveToConfig does not
	/// write it, and Reset refuses to run once it is set.
	/// </summary>
	[SerializeField]
	protected bool finalMoveStarted;
	/// <summary>
	/// Set by QuickSolve; when it is true, CheckAchievements clears MGCounter instead of advancing
	/// it.
	/// </summary>
	protected bool skiped;
	
	/// <summary>
	/// Seconds CallLocationSolved waits after saving before it raises LocationSolved and checks
	/// achievements.
	/// </summary>
	[SerializeField]
	protected float timeBeforeLocationSolved = 2.0f;
	#endregion //[Fields]
	
	#region [Methods]
	#region [Engine]
	void OnEnable()
	{
		// SetFromConfig is bound to this GameObject only, while QuickSolve and Reset are global,
		// so those two handlers check for the current window themselves.
		Msg.AddListener(gameObject,	"SetFromConfig",				SetFromConfig);
		Msg.AddListener(			"QuickSolve",					QuickSolve);
		Msg.AddListener(			"Reset",						Reset);
		
		DoOnEnable();
	}
	//-----------------------------------------------------------------
	void OnDisable()
	{
		Msg.RemoveListener(gameObject,	"SetFromConfig",			SetFromConfig);
		Msg.RemoveListener(				"QuickSolve",				QuickSolve);
		Msg.RemoveListener(				"Reset",					Reset);
		
		DoOnDisable();
	}
	//-----------------------------------------------------------------
	protected virtual void DoOnEnable()
	{
	}
	//-----------------------------------------------------------------
	protected virtual void DoOnDisable()
	{
	}
	//-----------------------------------------------------------------
	public void Awake()
	{
		// Resolved before DoAwake, so subclass hooks can already use windowControl.
		windowControl = gameObject.GetComponent<BaseWindowControl>();
		
		DoAwake();
	}
	//-----------------------------------------------------------------
	protected virtual void DoAwake()
	{
	}
	#endregion //[Engine]
	
	//-----------------------------------------------------------------
	#region [Functions]
	protected void SaveToConfig()
	{
		// Creates the Saved and MiniGame tables on first use, so later saves and loads always find
		// them.
		Hashtable saved = windowControl.iConfig["Saved"] as Hashtable;
		if (saved == null)
			saved = windowControl.iConfig.AddEx("Saved", new Hashtable());
		
		Hashtable miniGameSaved = saved["MiniGame"] as Hashtable;
		if (miniGameSaved == null)
			miniGameSaved = saved.AddEx("MiniGame", new Hashtable());
		
		miniGameSaved.AddEx("Solved", solved);
		miniGameSaved.AddEx("Skiped", skiped);
		
		// Subclass state goes into the same MiniGame table before SaveConfig writes the config.
		DoSaveToConfig(miniGameSaved);
		
		windowControl.SaveConfig();
	}
	//-----------------------------------------------------------------
	protected virtual void DoSaveToConfig(Hashtable miniGameSaved)
	{
	}
	//-----------------------------------------------------------------
	protected void CheckSolve()
	{
		// DoCheckSolve is only consulted while unsolved; a game already marked solved goes
		// straight to FinalMove.
		if (!solved)
			solved = DoCheckSolve();
		
		if (solved)
			FinalMove();
	}
	//-----------------------------------------------------------------
	protected virtual bool DoCheckSolve()
	{
		// The base implementation never reports a solve; subclasses decide.
		return false;
	}
	//-----------------------------------------------------------------
	IEnumerator CallLocationSolved()
	{
		// Set before saving so Solved=true is stored even when completion came from QuickSolve.
		solved = true;
		SaveToConfig();
		
		yield return new WaitForSeconds(timeBeforeLocationSolved);
		
		windowControl.CallAction("LocationSolved");
		CheckAchievements();
	}
	//-----------------------------------------------------------------
	protected void FinalMove()
	{
		// Repeated CheckSolve calls after a solve hit this guard and do nothing.
		if (finalMoveStarted) return;
		
		finalMoveStarted = true;
		// Order matters: extras are recorded, input is stopped, subclass visuals run, and only
		// then does the delayed save and LocationSolved start.
		UnlockMGExtras();
		Msg.Call("StopInputAllow");
		DoFinalMove();
		StartCoroutine(CallLocationSolved());
	}
	//-----------------------------------------------------------------
	protected virtual void DoFinalMove()
	{
	}
	//-----------------------------------------------------------------
	void SetFromConfig(System.Object paramHash)
	{
		Hashtable saved = windowControl.iConfig["Saved"] as Hashtable;
		if (saved == null)
			saved = windowControl.iConfig.AddEx("Saved", new Hashtable());
		
		Hashtable miniGameSaved = saved["MiniGame"] as Hashtable;
		if (miniGameSaved == null)
			miniGameSaved = saved.AddEx("MiniGame", new Hashtable());
		
		// Missing keys mean false, so an empty config loads as unsolved and not skipped.
		solved = false;
		if (miniGameSaved.Contains("Solved"))
			solved = (bool)miniGameSaved["Solved"];
		
		skiped = false;
		if (miniGameSaved.Contains("Skiped"))
			skiped = (bool)miniGameSaved["Skiped"];
		
		DoSetFromConfig(miniGameSaved);
		
		// A game loaded as solved re-enters FinalMove here.
		CheckSolve();
	}
	//-----------------------------------------------------------------
	protected virtual void DoSetFromConfig(Hashtable miniGameSaved)
	{
	}
	//-----------------------------------------------------------------
	protected void QuickSolve()
	{
		// QuickSolve reaches every mini-game; only the one whose GameObject is the current window
		// reacts.
		if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
		{
			skiped = true;
			DoQuickSolve();
		}
	}
	//-----------------------------------------------------------------
	protected virtual void DoQuickSolve()
	{
		// The default skips straight to completion; an override that never calls FinalMove leaves
		// the game unsolved.
		FinalMove();
	}
	//-----------------------------------------------------------------
	void Reset()
	{
		// Reset applies only to the current window, and only before any solve or final move; the
		// reset state is saved at once.
		if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject && !solved && !finalMoveStarted)
		{
			DoReset();
			SaveToConfig();
		}
	}
	//-----------------------------------------------------------------
	protected virtual void DoReset()
	{
	}
	//-----------------------------------------------------------------
	void CheckAchievements()
	{
		// Windows whose iName contains "zoom" neither count toward achievements nor unlock extras.
		if (windowControl.iName.Contains("zoom")) return;
		
		Hashtable achievements = Reg.Get<Hashtable>("PLAYER", "Achievements");
		if (achievements == null)
		{
			if (Stat.isDebug)
				Debug.LogError("Achievements table not found in Reg PLAYER section", gameObject);
			return;
		}
		
		string achievement = string.Empty;
		if (!skiped)
		{
			// Each unskipped solve adds one; the thresholds 1, 10 and 16 differ, so at most one
			// achievement is chosen per call. Example: the counter goes 9 to 10 and MG10 is still
			// false, so MG10 is awarded.
			achievements["MGCounter"] = (int)achievements["MGCounter"] + 1;
			
			if (!(bool)achievements["MG1"] && (int)achievements["MGCounter"] == 1)
				achievement = "MG1";
			if (!(bool)achievements["MG10"] && (int)achievements["MGCounter"] == 10)
				achievement = "MG10";
			if (!(bool)achievements["MG_All"] && (int)achievements["MGCounter"] == 16)
				achievement = "MG_All";
			
			if (!string.IsNullOrEmpty(achievement))
			{
				achievements[achievement] = true;
				
				Hashtable msgHash = new Hashtable();
				// The same hash goes to both Console and PlayerRoom; only MG1 adds a shift pair.
				msgHash.Add("Message", "ShowAchievements");
				msgHash.Add("Parameters", achievement);
				if (achievement == "MG1")
					msgHash.Add("ParametersPairs", "shift, Vector3(0.0, -295.0, 0.0)");
				
				BaseControl.PutMsgToShared("Console", msgHash);
				BaseControl.PutMsgToShared("PlayerRoom", msgHash);
			}
		}
		else
		{
			// A skipped game sets the counter back to 0, so MG10 and MG_All need unbroken runs of
			// unskipped solves.
			achievements["MGCounter"] = 0;
		}
		
		// Save player profile
		Plr.SaveActive();
	}
	//-----------------------------------------------------------------
	void UnlockMGExtras()
	{
		if (windowControl.iName.Contains("zoom")) return;
		
		// A missing list starts empty; the window name is added and the list is written back to
		// the registry.
		ArrayList minigames = Reg.Get<ArrayList>("PLAYER", "Minigames");
		if (minigames == null)
			minigames = new ArrayList();
		
		minigames.AddEx(windowControl.iName);
		Reg.Set("PLAYER", "Minigames", minigames);
		
		// Save player profile
		Plr.SaveActive();
	}
	#endregion //[Functions]
	#endregion //[Methods]
}
