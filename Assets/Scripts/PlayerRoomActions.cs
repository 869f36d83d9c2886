/*
 * Player room window that reveals achievements. Every achievement name can have two interface
 * controls: one with the plain name for the locked look, and one with the _Enabled suffix for the
 * earned look. A ShowAchievements message marks the achievement in the PLAYER registry and starts
 * a coroutine. Once this window is current, that coroutine swaps the locked control for the earned
 * one with a fade. While the window is starting to show, the ambient sound is stopped every frame.
 */
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class PlayerRoomActions : MonoBehaviour
{
	#region [Fields]
	[SerializeField]
	private BaseWindowControl _wndCtrl;
	
	[SerializeField]
	private GameObject _wndGO;
	
	[SerializeField]
	private Dictionary<string, BaseMasterInterfaceControl> _off;
	[SerializeField]
	private Dictionary<string, BaseMasterInterfaceControl> _on;
	
	/// <summary>
	/// Each name is looked up as a control with that name and again with _postfixOn appended.
	/// </summary>
	private string[] _names = new string[]{ "MG1", "MG10", "MG_All", "HO1", 
											"HO10", "HO_All", "Upgrade1", "Upgrade10", 
											"UpgradeAll", "SecretsAll", "TrophyAll",
											"gameplay12", "gameplay13", "gameplay14",
											"gameplay15", "gameplay16", "gameplay17",
											"gameplay18", "gameplay19", "gameplay20",
											"gameplay21", "gameplay22", "gameplay23",
											"gameplay24" };

	[SerializeField]
	private string _postfixOn = "_Enabled";
	
	/// <summary>
	/// Fade delay for the swap; a "time" entry in the original message's ParametersPairs table
	/// replaces it.
	/// </summary>
	[SerializeField]
	private float _time = 3.0f;
	#endregion //[Fields]
	
	#region [Methods]
	#region [Engine]
	void OnEnable()
	{
		Msg.AddListener(gameObject,	"ShowAchievements",				ShowAchievements);
	}
	//-----------------------------------------------------------------
	void OnDisable()
	{
		Msg.RemoveListener(gameObject,	"ShowAchievements",			ShowAchievements);
	}
	//-----------------------------------------------------------------
	void Awake()
	{
		_wndGO = BaseControl.GetWindowGO(gameObject);
		_wndCtrl = _wndGO != null ? _wndGO.GetControl<BaseWindowControl>() : null;
		
		_off = new Dictionary<string, BaseMasterInterfaceControl>();
		_on = new Dictionary<string, BaseMasterInterfaceControl>();
		
		BaseMasterInterfaceControl call;
		for (int i = 0; i < _names.Length; i++)
		{
			// Names without a control are skipped, so the dictionaries can lack keys.
			call = (BaseMasterInterfaceControl)_wndCtrl.GetInterfaceControl(_names[i]);
			if (call)
				_off.Add(_names[i], call);
			
			call = (BaseMasterInterfaceControl)_wndCtrl.GetInterfaceControl(_names[i] + _postfixOn);
			if (call)
				_on.Add(_names[i], call);
		}
	}
	//-----------------------------------------------------------------
	void Update()
	{
		if (_wndCtrl.iState == WindowState.StartShowing)
			SoundMgr.StopAmbient();
	}
	#endregion //[Engine]
	//-----------------------------------------------------------------
	#region [Container functions]
	void ShowAchievements(System.Object paramHash)
	{
		Hashtable receivedHash = paramHash as Hashtable;

		// The achievement name comes from StringParameter1; a missing or empty name ends the
		// handler.
		string strAchiv = receivedHash["StringParameter1"] as string;
		if (string.IsNullOrEmpty(strAchiv)) return;
		
		Hashtable oMH = receivedHash["OriginalMessageHash"] as Hashtable;
		if (oMH != null)
		{
			Hashtable pP = oMH["ParametersPairs"] as Hashtable;
			if (pP != null)
			{
				_time = (float)pP["time"];
			}
		}
		// The animation starts before the registry is checked, so it runs even if the Achievements
		// table is missing.
		StartCoroutine("ShowAchievementsCor", strAchiv);
		
		Hashtable achievements = Reg.Get<Hashtable>("PLAYER", "Achievements");
		if (achievements == null)
		{
			if (Stat.isDebug)
				Debug.LogError("Achievements table not found in Reg PLAYER section", gameObject);
			return;
		}
				
		// The profile is saved only when the achievement changes from false to true.
		if (!(bool)achievements[strAchiv])
		{
			achievements[strAchiv] = true;
			// Save player profile
			Plr.SaveActive();
		}
	}
	//-----------------------------------------------------------------
	IEnumerator ShowAchievementsCor(System.Object strAchiv)
	{
		string str = (string)strAchiv;
		
		// wait until on and off are created
		do
		{
			yield return new WaitForSeconds(0.1f);
		}
		while ((!_on.ContainsKey(str)) && _off.ContainsKey(str));
		
		// wait until window controller is current
		do
		{
			// Polls every 0.1 s until this window is the current one, so the swap happens while it
			// can be seen.
			yield return new WaitForSeconds(0.1f);
		}
		while (WindowMgr.GetCurrentWindowControl().gameObject != gameObject); 
		
		// change control enabled states
		if ((_off != null) && _off.ContainsKey(str))
			_off[str].ChangeEnabled(false, false);
		else
			if (Stat.isDebug)
				Debug.LogWarning("_off[" + str + "] not found", gameObject);
			
		if ((_on != null) && _on.ContainsKey(str))
			_on[str].ChangeEnabled(true, true);
		else
			if (Stat.isDebug)
				Debug.LogWarning("_on[" + str + "] not found", gameObject);
		
		//change control objects states
		Sprt.FadeShow(_on[str].gameObject, false, 1.0f, 0.0f);
		
		Sprt.FadeShow(_on[str].gameObject,  true, 1.0f, _time);
		Sprt.FadeShow(_off[str].gameObject, false, 1.0f, _time);
		
		// Fires the earned control's MouseDownFirst action once the swap has started.
		_on[str].CallAction("MouseDownFirst");
	}
	#endregion //[Container functions]
	#endregion //[Methods]
}
