/*
 * Runs a six-button order puzzle: each pressed button is appended to arrCur and disabled, and
 * after six presses the list is compared position by position with arrCheck. A wrong sequence of
 * six enables every pressed button again and empties arrCur, so the player starts over. A right
 * sequence calls the window action EnableLoc103, but only the first time. The pressed names and
 * the first-time flag go into the saved hashtable, so progress survives a reload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class Loc102zoom1Actions: MGActions
{
	private bool check;
	private Hashtable _saved;
	private bool fistTime = true;

	// Верный ключ
	private BaseMasterInterfaceControl[] arrCheck = new BaseMasterInterfaceControl[6];
	
	// Текущий ключ
	private List<BaseMasterInterfaceControl> arrCur = new List<BaseMasterInterfaceControl>();
	
	bool myDebug = true;
	
	protected override void DoOnEnable()
	{
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}
	
	protected override void DoOnDisable()
	{
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}
	
	protected override void DoAwake()
	{
		BaseMasterInterfaceControl control;
		
		control = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("K1");
		// Each arrCheck index is a required press position, so the order set here is K2, K5, K3,
		// K6, K4, K1.
		arrCheck[5] = control;
		control = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("K2");
		arrCheck[0] = control;
		control = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("K3");
		arrCheck[2] = control;
		control = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("K4");
		arrCheck[4] = control;
		control = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("K5");
		arrCheck[1] = control;
		control = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("K6");
		arrCheck[3] = control;
	}
		
	/// <summary>
	/// Finds the pressed control by the sender's iName and appends it. It then reads check right
	/// after the inherited CheckSolve call; check is written only by DoCheckSolve.
	/// </summary>
	private void ChipMouseDown(object paramHash)
	{
		Hashtable h = paramHash as Hashtable;
		if (h == null)
		{
			return;
		}
		
		BaseControl sender = (BaseControl)h["Sender"];
		if (sender == null)
		{
			return;
		}

		string contPref = sender.iName;
		BaseMasterInterfaceControl curControl = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(contPref);

		arrCur.Add(curControl);

		//в случае отсутствия верного ключа - просто визуально деактивируем контрол
		//та же ф-я занимается проверкой решения
		CheckSolve();
		//Если ключ не подощел, необходимо задизаблить нажатые контроллы
		//и вычистить arrCur
		if (arrCur.Count > 5 && !check)
		{
			// On the sixth press in a wrong order, every pressed control is enabled again and the
			// list is emptied.
			foreach (BaseMasterInterfaceControl element in arrCur)
			{
				element.ChangeEnabled(true,true,false,true,true);
			}
			arrCur.Clear();
		}
		//иначе - деактивируем курок
		else
		{
			// Reached for every press below six and for a correct sixth press, so a solved puzzle
			// leaves all six buttons disabled.
			curControl.ChangeEnabled(false,false,false,true,true);
		}
		
		SaveToConfig();
	}
	
	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		if (miniGameSaved != null)
		{
			_saved = miniGameSaved;
			GetSavedPos();
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		// Relies on _saved having been set by DoSetFromConfig with a non-null hashtable, since
		// SetSavedPos writes into it.
		SetSavedPos();
		miniGameSaved = _saved;
	}
	
	private bool GetSavedPos()
	{
		bool ret = false;
		
		if (_saved.Contains("Btns"))
		{
			ret = true;
			ArrayList arr = _saved["Btns"] as ArrayList;
			foreach (string elem in arr)
			{
				BaseMasterInterfaceControl control;
				// Names are looked up again in the window so that arrCur holds the control objects
				// DoCheckSolve compares by reference.
				control = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(elem);
				arrCur.Add(control);
			}			
		}
		
		if (_saved.Contains("FistTime"))
		{
			fistTime = (bool)_saved["FistTime"];
		}
		
		return ret;
	}
	
	private void SetSavedPos()
	{
		ArrayList arrSave = new ArrayList();
		// Btns keeps the names in press order, which is the order DoCheckSolve checks against
		// arrCheck.
		_saved.AddEx("Btns", arrSave);
		foreach (BaseMasterInterfaceControl element in arrCur)
		{
			arrSave.Add(element.iName);
		}
		if (!_saved.Contains("FistTime"))
		{
			_saved.Add("FistTime", false);
		}
		_saved.AddEx("FistTime", fistTime);
	}
	
	protected override bool DoCheckSolve()
	{
		int i = 0;
		check = true;
		// Fewer than six entries always fails, so the loop below runs only once six presses are
		// recorded.
		if (arrCur.Count == 0 || arrCur.Count < 6)
		{
			check = false;
		}
		else
		{
			// Циклом сверяем каждый бар с соответствующим ему из ключа
			foreach (BaseMasterInterfaceControl element in arrCur)
			{
				if (element != arrCheck[i])
				{
					check = false;
					break;
				}
				
				i++;
			
			}
		}
	
		// fistTime makes EnableLoc103 a one-time action; it is stored under FistTime so a reload
		// after solving does not call it again.
		if (check && fistTime)
		{
			windowControl.CallAction("EnableLoc103");
			fistTime = false;
		}
	
		if (check)
		{
			if (Stat.isDebug && myDebug) Debug.Log("Решено!");
		}
		else
		{
			if (Stat.isDebug && myDebug) Debug.Log("НЕ Решено!");	
		}
		
		return check;
	}
	
	protected override void DoReset()
	{
	}
	
	protected override void DoQuickSolve()
	{
		base.DoQuickSolve();
	}
}
