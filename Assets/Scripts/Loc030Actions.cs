/*
 * Runs a minigame of eight vertical banks: each shows its fill level by the height of a "Power"
 * object and lights its "Light" object when the level equals the bank's target. Banks are built in
 * DoAwake and keyed by name, and each is linked to a partner bank. Clicking a bank pours as much
 * as fits from its partner into it, while "Red"/"Green" chips empty or fill a bank. Each move is
 * animated by PutLevel, which then refreshes the light, saves every level to the config table and
 * checks whether all banks are solved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObteRia;
using UnityEngine;

public class Loc030Actions : MGActions
{
	/// <summary>
	/// One bank's state: curLevel indexes into listLevel, the local Y height used for each level,
	/// so valid levels run from 0 to listLevel.Count - 1.
	/// </summary>
	public class Bank
	{
		public BaseMasterInterfaceControl objPower;
		public BaseMasterInterfaceControl objLight;
		public int curLevel;
		public int needLevel;
		/// <summary>
		/// Dictionary key of the partner bank that clicks on this bank pour from.
		/// </summary>
		public string second;
		public List<float> listLevel = new List<float>();
		public Bank(BaseMasterInterfaceControl power, BaseMasterInterfaceControl light, float[] levels, string link, int win)
		{
			objPower = power;
			objLight = light;
			listLevel.AddRange(levels);
			second = link;
			needLevel = win;
		}

		/// <summary>
		/// Keeps the power object's X and Z and replaces only Y with the height of the current
		/// level.
		/// </summary>
		public Vector3 GetPos()
		{
			Vector3 pos = objPower.gameObject.transform.localPosition;
			return new Vector3(pos.x, listLevel[curLevel], pos.z);
		}

		/// <summary>
		/// Sets the light on only when the target level is reached and off otherwise, so a bank
		/// that leaves its target goes dark again.
		/// </summary>
		public bool Check()
		{
			bool isSolved = false;
			if (curLevel == needLevel)
				isSolved = true;
			objLight.ChangeEnabled(isSolved, false, false, true, true);
			return isSolved;
		}
	}


	private Hashtable _saved;
	/// <summary>
	/// Values are read by position (chips "RedN"/"GreenN" and the save array), so the order banks
	/// are added in DoAwake ties chip numbers and saved slots to banks.
	/// </summary>
	private Dictionary<string, Bank> _listBank = new Dictionary<string, Bank>();
	private bool myDebug = true;

	protected override void DoOnEnable()
	{
		Msg.AddListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
	}

	protected override void DoOnDisable()
	{
		Msg.RemoveListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
	}

	protected override void DoAwake()
	{
		BaseMasterInterfaceControl objPower;
		BaseMasterInterfaceControl objLight;
		float[] levels;
		Bank bank;

		windowControl = gameObject.GetComponent<BaseWindowControl>();

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power1");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light1");
		levels = new float[] { 437f, 447f, 465f, 480f };
		// Pairs are mutual: OneUp pours from OneDo and OneDo from OneUp, and the same holds for
		// the other three pairs; every bank starts empty.
		bank = new Bank(objPower, objLight, levels, "OneDo", 3); PutLevelNow(bank, 0); _listBank.Add("OneUp", bank);

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power2");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light2");
		levels = new float[] { 435f, 453.5f, 472f, 489f, 506.5f, 522.5f, 540f };
		bank = new Bank(objPower, objLight, levels, "TwoDo", 4); PutLevelNow(bank, 0); _listBank.Add("TwoUp", bank);

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power3");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light3");
		levels = new float[] { 419f, 431.5f, 454f, 472f, 489.5f, 507f, 523f, 540f, 555f, 564f };
		bank = new Bank(objPower, objLight, levels, "ThreeDo", 9); PutLevelNow(bank, 0); _listBank.Add("ThreeUp", bank);

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power4");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light4");
		levels = new float[] { 432.5f, 450f, 468f, 486.5f, 504f, 521f, 537f, 552f };
		bank = new Bank(objPower, objLight, levels, "FourDo", 1); PutLevelNow(bank, 0); _listBank.Add("FourUp", bank);

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power5");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light5");
		levels = new float[] { 241f, 256f, 273f, 290.5f, 308f, 325f };
		bank = new Bank(objPower, objLight, levels, "OneUp", 4); PutLevelNow(bank, 0); _listBank.Add("OneDo", bank);

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power6");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light6");
		levels = new float[] { 240f, 254f, 271f, 288f, 307f };
		bank = new Bank(objPower, objLight, levels, "TwoUp", 4); PutLevelNow(bank, 0); _listBank.Add("TwoDo", bank);

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power7");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light7");
		levels = new float[] { 239, 249.5f, 267f, 284f, 301f, 316f, 334.5f, 349f };
		bank = new Bank(objPower, objLight, levels, "ThreeUp", 4); PutLevelNow(bank, 0); _listBank.Add("ThreeDo", bank);

		objPower = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Power8");
		objLight = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Light8");
		levels = new float[] { 241, 251, 268, 285.5f, 302f, 320f };
		bank = new Bank(objPower, objLight, levels, "FourUp", 5); PutLevelNow(bank, 0); _listBank.Add("FourDo", bank);
	}

	private void ChipMouseDown(object paramHash)
	{
		Hashtable table = paramHash as Hashtable;
		if (table == null)
			return;

		BaseControl sender = (BaseControl)table["Sender"];
		if (sender == null)
			return;

		string name = sender.iName;

		BaseMasterInterfaceControl mgSender = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(name);

		if (Stat.isDebug && myDebug)
		{
			Debug.Log("клик по=" + name);
		}

		if (mgSender)
		{
			if (name.Contains("Red"))
			{
				// "Red3" parses to 3 and selects the third bank added in DoAwake.
				int num = name.Replace("Red", string.Empty).ParseInt();
				if (Stat.isDebug && myDebug)
				{
					Debug.Log("num=" + num);
				}
				Bank bank = _listBank.Values.ToList()[num - 1];

				StartCoroutine(PutLevel(bank, 0));
			}
			else if (name.Contains("Green"))
			{
				int num = name.Replace("Green", string.Empty).ParseInt();
				if (Stat.isDebug && myDebug)
				{
					Debug.Log("num=" + num);
				}
				Bank bank = _listBank.Values.ToList()[num - 1];

				StartCoroutine(PutLevel(bank, bank.listLevel.Count - 1));
			}
			else
			{
				// Any other clicked name must be a bank key; its partner is the source it pours
				// from.
				Bank bank = _listBank[name];
				Bank bank2 = _listBank[bank.second];

				// Pours only when the clicked bank is not full and its partner is not empty.
				if (bank.curLevel < bank.listLevel.Count - 1 && bank2.curLevel > 0)
				{
					// Worked example with four levels (max index 3): bank at 1 and partner at 3
					// give newl_b = 4, clamped to 3, and newl_s = 3 - (3 - 1) = 1, so two units
					// move. Bank at 0 and partner at 2 give newl_b = 2 and newl_s = -1, clamped to
					// 0.
					int newl_b = bank.curLevel + bank2.curLevel;
					int newl_s = bank2.curLevel - ((bank.listLevel.Count - 1) - bank.curLevel);

					if (Stat.isDebug && myDebug)
					{
						Debug.Log("newl_b=" + newl_b + ", newl_s=" + newl_s);
					}

					if (newl_b < 0)
						newl_b = 0;
					if (newl_b > bank.listLevel.Count - 1)
						newl_b = bank.listLevel.Count - 1;

					if (newl_s < 0)
						newl_s = 0;
					if (newl_s > bank2.listLevel.Count - 1)
						newl_s = bank2.listLevel.Count - 1;

					StartCoroutine(PutLevel(bank, newl_b));
					StartCoroutine(PutLevel(bank2, newl_s));
				}
			}
		}
	}

	/// <summary>
	/// Jumps to a level with no animation, for setup and restoring a save.
	/// </summary>
	private void PutLevelNow(Bank bank, int newl)
	{
		bank.curLevel = newl;
		bank.objPower.gameObject.transform.localPosition = bank.GetPos();
	}

	/// <summary>
	/// Animates at 0.25 s per level step, so moving from 0 to 3 takes 0.75 s. curLevel changes
	/// before the tween, so a click during the move already sees the new level.
	/// </summary>
	private IEnumerator PutLevel(Bank bank, int newl)
	{
		float tmOne = .25f;
		float tmMove = tmOne * System.Math.Abs(newl - bank.curLevel);
		bank.curLevel = newl;

		iTween.MoveTo(bank.objPower.gameObject, iTween.Hash(new object[]
			{
				"name", bank.objPower.name,
				"isLocal", true,
				"position", bank.GetPos(),
				"easetype", iTween.EaseType.linear,
				"time", tmMove
			}));

		// Waits slightly past the tween so the check and save run after the object has arrived.
		yield return new WaitForSeconds(tmMove + .01f);
		bank.Check();
		SaveToConfig();
		CheckSolve();
	}

	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		if (miniGameSaved != null)
		{
			// Запомнить для сохраниения
			_saved = miniGameSaved;
			// Восстановить сохраненное
			GetSavedPos();
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		SetSavedPos();
		miniGameSaved = _saved;
	}

	protected override bool DoCheckSolve()
	{
		if (Stat.isDebug && myDebug)
		{
			Debug.Log("DoCheckSolve");
		}

		bool isOk = true;
		// Calls Check on every bank, without stopping at the first failure, so all lights are
		// refreshed.
		foreach (Bank bank in _listBank.Values.ToList())
		{
			if (bank.Check() == false)
			{
				isOk = false;
			}
		}

		// Plays the finish sound only once, while it is not already playing.
		if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/Finish") && isOk)
			SoundMgr.PlaySound(null, windowControl.iName + "/Finish", false, false, 999, false);

		if (isOk)
		{
			if (Stat.isDebug && myDebug)
			{
				Debug.Log("Решено!");
			}
		}
		else
		{
			if (Stat.isDebug && myDebug)
			{
				Debug.Log("НЕ Решено!");
			}
		}

		return isOk;
	}

	private bool GetSavedPos()
	{
		if (_saved.Contains("ChipsCurrPos"))
		{
			// Entry i is the level of the i-th bank in the dictionary's value order, the same
			// order SetSavedPos writes.
			ArrayList arr = _saved["ChipsCurrPos"] as ArrayList;

			for (int i = 0; i < arr.Count; i++)
			{
				Bank bank = _listBank.Values.ToList()[i];

				PutLevelNow(bank, (int)arr[i]);
			}
		}

		return false;
	}

	private void SetSavedPos()
	{
		ArrayList arr = new ArrayList();
		// The array is registered before it is filled; the bank levels are appended into that same
		// list afterwards.
		_saved.AddEx("ChipsCurrPos", arr);

		foreach (Bank bank in _listBank.Values.ToList())
		{
			arr.Add(bank.curLevel);
		}
	}

	protected override void DoReset()
	{
		foreach (Bank bank in _listBank.Values.ToList())
		{
			// Zeroing curLevel before PutLevel makes the move distance 0, so the tween time is 0
			// and the bank jumps at once. The light check and save still run after the short wait.
			bank.curLevel = 0;
			this.StartCoroutine(PutLevel(bank, bank.curLevel));
		}
	}

	protected override void DoQuickSolve()
	{
		foreach (Bank bank in _listBank.Values.ToList())
		{
			// As in DoReset, setting curLevel first makes each move instant.
			bank.curLevel = bank.needLevel;
			StartCoroutine(PutLevel(bank, bank.needLevel));
		}

		if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/Finish"))
			SoundMgr.PlaySound(null, windowControl.iName + "/Finish", false, false, 999, false);
	}
}
