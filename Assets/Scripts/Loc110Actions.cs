/*
 * Runs a six-button switch puzzle. Pressing a "BtNCopy" control toggles the enabled state of the
 * matching "BtN" indicator and then runs the base CheckSolve. DoCheckSolve counts as solved only
 * the exact set of indicators 0, 1, 4 and 5 being on. Any other set with four or more on switches
 * all six off, so the player starts again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using ObteRia;




public class Loc110zoom2Actions : MGActions
{
	Hashtable _saved;
	/// <summary>
	/// Parallel arrays: _btnArr[i] is the clickable control and _onArr[i] the indicator it toggles.
	/// </summary>
	BaseMasterInterfaceControl[] _btnArr = new BaseMasterInterfaceControl[6];
	BaseMasterInterfaceControl[] _onArr = new BaseMasterInterfaceControl[6];
	
	/// <summary>
	/// Indices of the indicators that must be on, in ascending order to match how DoCheckSolve
	/// gathers them.
	/// </summary>
	List<int> _doneList = new List<int> { 0, 1, 4, 5 };


	bool myDebug = true;


	protected override void DoOnEnable()
	{
		ObteRia.Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}

	protected override void DoOnDisable()
	{
		ObteRia.Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}

	protected override void DoAwake() 
	{
		timeBeforeLocationSolved = 1f;

		_btnArr[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt1Copy");
		_btnArr[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt2Copy");
		_btnArr[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt3Copy");
		_btnArr[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt4Copy");
		_btnArr[4] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt5Copy");
		_btnArr[5] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt6Copy");

		_onArr[0] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt1");
		_onArr[1] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt2");
		_onArr[2] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt3");
		_onArr[3] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt4");
		_onArr[4] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt5");
		_onArr[5] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Bt6");
	}

	void ChipMouseDown(object paramHash)
	{
		Hashtable saved = paramHash as Hashtable;
		if (saved == null)
			return;

		BaseControl ctrl = saved["Sender"] as BaseControl;
		if (ctrl == null) 
			return;
		
		string signName = ctrl.iName;
		// The sender is looked up again by its iName, and PushBtn matches the result against
		// _btnArr by reference; a control not in that array changes nothing.
		ObteRia.BaseMasterInterfaceControl btn = (ObteRia.BaseMasterInterfaceControl)windowControl.GetInterfaceControl(signName as string);


		PushBtn(btn);
	}

	void PushBtn(ObteRia.BaseMasterInterfaceControl btn)
	{
		for (int i = 0; i < _btnArr.Length; i++)
		{
			if (_btnArr[i] == btn)
			{
				_onArr[i].ChangeEnabled(!_onArr[i].interfaceEnabled, false, false, true, true);
				CheckSolve();
			}
		}
	}

	#region Overrides of MGActions

	/// <summary>
	/// <para>вызывается при изменении параметров конфига</para>
	/// <para>проверить на вшивость</para>
	/// <para>и установить в сохранение</para>
	/// </summary>
	/// <param name="miniGameSaved">config</param>
	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		// A null config leaves the previously stored table in place.
		if (miniGameSaved != null) _saved = miniGameSaved;
	}

	/// <summary>
	/// <para>вызывается при необходимости сохранить</para>
	/// <para>позиции в конфиге для стороннего доступа</para>
	/// </summary>
	/// <param name="miniGameSaved">config</param>
	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		miniGameSaved = _saved;
	}


	protected override bool DoCheckSolve()
	{
		bool result = true;

		// Indicators are gathered in index order, so the element-by-element comparison with
		// _doneList checks the exact set. For example, on = {0, 1, 4, 5} solves, while {0, 1, 2,
		// 5} fails.
		List<int> on = new List<int>();
		for (int i = 0; i < _onArr.Length; i++)
		{
			if (_onArr[i].interfaceEnabled)
			{
				on.Add(i);
			}
		}
		if (on.Count != _doneList.Count) 
		{
			result = false;
		}
		else 
		{
			for (int i = 0; i < on.Count; i++)
			{
				if (on[i] != _doneList[i])
				{
					result = false;
				}
			}
		}

		// A wrong pattern with at least four indicators on clears them all. With three or fewer
		// on, the player can keep toggling, e.g. {0, 1, 2} stays as it is.
		if (on.Count >= 4 && !result) 
		{
			foreach (ObteRia.BaseMasterInterfaceControl btn in _onArr) 
			{
				btn.ChangeEnabled(false, false, false, true, true);
			}
		}

		if (result)
		{
			if (ObteRia.Stat.isDebug && myDebug) Debug.Log("Решено!");
		}
		else 
		{
			if (ObteRia.Stat.isDebug && myDebug) Debug.Log("НЕ Решено!");
		}

		return result;
	}

	#endregion

}
