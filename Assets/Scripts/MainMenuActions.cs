/*
 * Main menu window logic. It picks the window that Play leads to from the PLAYER registry values
 * FirstRun, Finish and LastWindow, and it prepares windows ahead of the jump. It also shows the
 * welcome name and opens ProfileNew when no profile is active. Two endless coroutines flash the
 * ESO sprites and the lightning sprites at random intervals. They are started by name in OnEnable,
 * and OnDisable stops them by name and hides every sprite.
 */
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class MainMenuActions : MonoBehaviour
{
	#region [Fields]
	private BaseWindowControl _windowControl;

	private GameObject _objTextName;
	
	private WindowMgr _windowMgr;
	
	/// <summary>
	/// Picks one of two groups of three lightning sprites; it starts at 0, so the first strike uses
	/// lightning1 to lightning3.
	/// </summary>
	private int rndLightning;
	private int beginLightning;
	
	/// <summary>
	/// The first ESO cycle waits 2 s; after each cycle it is re-rolled.
	/// </summary>
	private float tmESOCicleDelay = 2.0f;
	private float tmESOFlashDelay = 0.1f;
	/// <summary>
	/// Number of on/off flashes per ESO cycle.
	/// </summary>
	private int countESO = 2;
	private GameObject[] goESO = new GameObject[3];

	private float tmLightningCicleDelay = 4.0f;
	private float tmLightningFlashDelay = 0.1f;
	private GameObject[] goLightning = new GameObject[6];
	#endregion //[Fields]
	
	#region [Methods]
	#region [Engine]
	void OnEnable()
	{
		Msg.AddListener(gameObject,	"StartGameplay",				StartGameplay);
		Msg.AddListener(gameObject,	"SetWelcomePlayer",				SetWelcomePlayer);
		Msg.AddListener(gameObject,	"PreparePlayTransition",		PreparePlayTransition);
		Msg.AddListener(gameObject,	"CheckProfileNew",				CheckProfileNew);
		
		ESOEnable();
		LightningEnable();
	}
	//-----------------------------------------------------------------
	void OnDisable()
	{
		Msg.RemoveListener(gameObject,	"StartGameplay",			StartGameplay);
		Msg.RemoveListener(gameObject,	"SetWelcomePlayer",			SetWelcomePlayer);
		Msg.RemoveListener(gameObject,	"PreparePlayTransition",	PreparePlayTransition);
		Msg.RemoveListener(gameObject,	"CheckProfileNew",			CheckProfileNew);

		ESODisable();
		LightningDisable();
	}
	//-----------------------------------------------------------------
	public void Awake()
	{
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		
		// Label that SetWelcomePlayer fills with the player name.
		_objTextName = _windowControl.iTextObjects["Helpers/textPlayer"];
		
		_windowMgr = WindowMgr.GetInstance();
		
		bool isFirstRun = Reg.Get<bool>("PLAYER", "FirstRun");
		// On a first run ProfileNew is registered as a jump target, matching CheckProfileNew.
		if (isFirstRun)
		{
			_windowControl.AddJumpPrepare("ProfileNew");
		}
		
		// ESO
		for (int i = 0; i < goESO.Length; i++)
		{
			// Children are found as ESO1 to ESO3 and lightning1 to lightning6, and each starts
			// hidden.
			goESO[i] = BaseControl.FindChildGO(gameObject, "ESO" + (i + 1) );
			Sprt.FadeShow(goESO[i], false, 0.0f);
		}
		
		// Lightning
		for (int i = 0; i < goLightning.Length; i++)
		{
			goLightning[i] = BaseControl.FindChildGO(gameObject, "lightning" + (i + 1) );
			Sprt.FadeShow(goLightning[i], false, 0.0f);
		}
	}
	#endregion //[Engine]
	
	//-----------------------------------------------------------------
	#region [Functions]
	#region [Static]
	static string GetGameplayEnter()
	{
		string enterWindowName;
		
		bool isFirstRun = Reg.Get<bool>("PLAYER", "FirstRun");
		int finish = Reg.Get<int>("PLAYER", "Finish");
		
		if (Stat.isDebug) Debug.Log("Fin: " + finish + " FR:" + isFirstRun);

		// Example: FirstRun false and Finish 1 gives ConfirmReplay; FirstRun false and any other
		// Finish gives the stored LastWindow; FirstRun true always gives Difficulty.
		if (isFirstRun)
		{
			enterWindowName = "Difficulty";
		}
		else
		{
			switch (finish)
			{
				case 1:
					enterWindowName = "ConfirmReplay";
					break;
				default:
					enterWindowName = Reg.Get<string>("PLAYER", "LastWindow");
					break;
			}
		}
		
		return enterWindowName;
	}
	#endregion //[Static]
	
	//-----------------------------------------------------------------
	#region [ESO]
	void ESOEnable()
	{
		// Started by name so that StopCoroutine("ESOAnimCor") in ESODisable can stop it.
		StartCoroutine("ESOAnimCor");
	}
	//-----------------------------------------------------------------
	IEnumerator ESOAnimCor()
	{
		while(true)
		{
			yield return new WaitForSeconds(tmESOCicleDelay);
			for (int i = 0; i < countESO; i++)
			{
				// All three sprites flash together, each on and off step taking tmESOFlashDelay;
				// with countESO 3 that is 0.6 s of flashing.
				for (int j = 0; j < goESO.Length; j++)
					Sprt.FadeShow(goESO[j], true, 1.0f, 0.0f);
				yield return new WaitForSeconds(tmESOFlashDelay);
				for (int j = 0; j < goESO.Length; j++)
					Sprt.FadeShow(goESO[j], false, 1.0f, 0.0f);
				yield return new WaitForSeconds(tmESOFlashDelay);
			}

			// The float Range gives 2 to 12 s; the int Range excludes its maximum, so countESO
			// becomes 2, 3 or 4.
			tmESOCicleDelay = Random.Range(2.0f, 12.0f);
			countESO = Random.Range(2, 5);
		}
	}
	//-----------------------------------------------------------------
	void ESODisable()
	{
		StopCoroutine("ESOAnimCor");
		
		for (int i = 0; i < goESO.Length; i++)
			Sprt.FadeShow(goESO[i], false, 0.0f);
	}
	#endregion //[ESO]
	
	//-----------------------------------------------------------------
	#region [Lightning]
	void LightningEnable()
	{
		StartCoroutine("LightningAnimCor");
	}
	//-----------------------------------------------------------------
	IEnumerator LightningAnimCor()
	{
		while(true)
		{
			yield return new WaitForSeconds(tmLightningCicleDelay);
			// The thunder sound plays only while the window is alive, but the flash runs
			// regardless.
			if (_windowControl.iAlive)
				SoundMgr.PlaySound(null, "MainMenu/Lightning", false, false);
			
			// rndLightning 0 gives indexes 0 to 2 and 1 gives 3 to 5; Range(0, 2) yields only 0 or
			// 1, so the index stays inside the six-element array.
			beginLightning = rndLightning * 3;
			for (int i = beginLightning; i < (beginLightning + 3); i++)
			{
				// The three sprites of the group light in turn, each for tmLightningFlashDelay.
				Sprt.FadeShow(goLightning[i], true, 1.0f, 0.0f);
				yield return new WaitForSeconds(tmLightningFlashDelay);
				Sprt.FadeShow(goLightning[i], false, 1.0f, 0.0f);
			}

			tmLightningCicleDelay = Random.Range(4.0f, 14.0f);
			rndLightning = Random.Range(0, 2);
		}
	}
	//-----------------------------------------------------------------
	void LightningDisable()
	{
		StopCoroutine("LightningAnimCor");
		
		for (int i = 0; i < goLightning.Length; i++)
			Sprt.FadeShow(goLightning[i], false, 0.0f);
	}
	#endregion [Lightning]
	
	//-----------------------------------------------------------------
	#region [Show windows]
	void StartGameplay(System.Object paramHash)
	{
		string enterWindow = GetGameplayEnter();
		_windowMgr.Show(enterWindow);
	}
	//-----------------------------------------------------------------
	void PreparePlayTransition(System.Object paramHash)
	{
		string enterWindow = GetGameplayEnter();
		bool isFirstRun = Reg.Get<bool>("PLAYER", "FirstRun");
		if (isFirstRun)
		{
			// A first run prepares only Difficulty; otherwise Console is prepared as well as the
			// entry window.
			_windowControl.AddJumpPrepare(enterWindow);
			WindowMgr.GetInstance().Prepare(enterWindow);
		}
		else
		{
			_windowControl.AddJumpPrepare(enterWindow);
			_windowControl.AddJumpPrepare("Console");
			WindowMgr.GetInstance().Prepare(enterWindow);
			WindowMgr.GetInstance().Prepare("Console");
		}
	}
	//-----------------------------------------------------------------
	void SetWelcomePlayer(System.Object paramHash)
	{
		string name = Plr.GetActive();
		// An empty active name falls back to the localized default; if that is empty too, the
		// label is left unchanged.
		if (name == string.Empty)
		{
			name = Reg.GetText("CommonTexts", "DefaultPlayerName");
		}
		
		string welcomeName = name;
		
		if (welcomeName != string.Empty)
		{
			_objTextName.SpriteTextSet(welcomeName);
			_objTextName.SpriteTextRebuildSize();
			_objTextName.SpriteTextVertexAlpha(1);
		}
		else
			if (Stat.isDebug)
				Debug.LogError("Text not initialized for GO " + _objTextName.name, _objTextName);
	}
	//-----------------------------------------------------------------
	void CheckProfileNew(System.Object paramHash)
	{
		string name = Plr.GetActive();
		
		// Null or empty both count as having no active profile.
		if (string.IsNullOrEmpty(name))
		{
			if (Stat.isDebug) Debug.Log("Not found player profiles. Create new.");
			_windowMgr.Show("ProfileNew");
		}
	}
	#endregion [Show windows]
	#endregion //[Functions]
	#endregion //[Methods]
}
