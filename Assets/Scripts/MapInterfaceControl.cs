using UnityEngine;
using System;

using ObteRia;

// Метка локации на игровой карте (InterfaceType.Map), как RoomInterfaceControl.
// Нумерованные виды метки - дочерние объекты "State1", "State2", ... (SetState показывает один из них);
// указатель "вы здесь" - объект состояния Marker (SetActive); дочерний "Hint" - знак локации текущей подсказки (RefreshState).
// Номер вида и указатель хранятся в конфиге ("State", "Active").
public class MapInterfaceControl : BaseMasterInterfaceControl
{
	public const string	stateChildPrefix	= "State";
	public const string	hintChildName		= "Hint";

	public int			mapState;
	public bool			mapActive;

	//
	//										I-FACE METHODS
	//

	protected override	BaseInteractiveControl	AddInteractiveControl(GameObject receiver)
	{
		MapMouseInteractiveControl mic = receiver.GetComponent<MapMouseInteractiveControl>();
		if (mic == null) mic = receiver.AddComponent<MapMouseInteractiveControl>();

		return mic;
	}

	protected override	void	ParseConfig()
	{
		// Defaults are reset first, so a config without "State" or "Active" shows no view and no
		// marker.
		mapState = 0;
		// The stored values must be a boxed int and a boxed bool; unboxing any other type throws.
		if (iConfig.Contains("State")) mapState = (int)iConfig["State"];

		mapActive = false;
		if (iConfig.Contains("Active")) mapActive = (bool)iConfig["Active"];

		base.ParseConfig();

		ShowState();
		ShowActive();
	}

	#region Fast I' methods

	public void	DoMouseEnterFast()
	{
		// The custom cursor is set only when "Cursor" is configured; exit, press and release all
		// return to the default cursor.
		if (iConfig.Contains("Cursor")) Cur.Set(iConfig["Cursor"] as string);

		ChangeState(InterfaceState.ActiveSwitched);
		CallAction("MouseEnter");
	}

	public void	DoMouseExitFast()
	{
		Cur.Set(Cur.Types.Default);

		ChangeState(InterfaceState.Waiting);
		CallAction("MouseExit");
	}

	public void	DoMouseDownFast()
	{
		Cur.Set(Cur.Types.Default);

		CallAction("MouseDown");
	}

	public void	DoMouseUpFast()
	{
		Cur.Set(Cur.Types.Default);

		CallAction("MouseUp");
	}

	#endregion Fast I' methods

	#region Map state

	/// <summary>
	/// Показывает нумерованный вид метки (дочерний "State" + номер), остальные виды скрывает; 0 - ни одного.
	/// </summary>
	public void	SetState(int state)
	{
		mapState = state;
		// Written back to the config so that RefreshState and a later save see the same number.
		iConfig["State"] = mapState;

		ShowState();
	}

	/// <summary>
	/// Указатель текущей локации (объект состояния Marker).
	/// </summary>
	public void	SetActive(bool active)
	{
		mapActive = active;
		iConfig["Active"] = mapActive;

		ShowActive();
	}

	/// <summary>
	/// Перечитывает состояние метки из конфига и показывает его; знак "Hint" виден, если текущая подсказка
	/// (firstKey - окно первой подсказки из HINTS) относится к этой локации.
	/// </summary>
	public void	RefreshState(string firstKey)
	{
		if (iConfig.Contains("State")) mapState = (int)iConfig["State"];
		if (iConfig.Contains("Active")) mapActive = (bool)iConfig["Active"];

		ShowState();
		ShowActive();

		GameObject hintGO = BaseControl.FindChildGO(gameObject, hintChildName, false);
		if (hintGO != null)
		{
			// The hint sign stays hidden while the interface is disabled or no hint is current.
			GOSetVisibility(hintGO, interfaceEnabled && !string.IsNullOrEmpty(firstKey) && IsLocation(firstKey));
		}
	}

	/// <summary>
	/// Matches the marker's own name and any name that extends it with a non-digit. For iName
	/// "Loc_012", "Loc_012zoom1" matches but "Loc_0123" does not. windowName must not be null;
	/// RefreshState checks it before calling.
	/// </summary>
	private bool	IsLocation(string windowName)
	{
		// Loc_012, Loc_012zoom1 ... относятся к метке Loc_012
		return windowName == iName || (windowName.StartsWith(iName) && windowName.Length > iName.Length && !Char.IsDigit(windowName[iName.Length]));
	}

	private void	ShowState()
	{
		// Walks State1, State2, ... and stops at the first missing child, so the numbering must
		// have no gaps. mapState 0, or a number above the last child, leaves every view hidden,
		// and so does a disabled interface.
		for (int i = 1; ; i++)
		{
			GameObject stateGO = BaseControl.FindChildGO(gameObject, stateChildPrefix + i, false);
			if (stateGO == null) break;

			if (i == mapState && interfaceEnabled)
				GOSetVisibility(stateGO, true);
			else
				GOSetVisibility(stateGO, false);
		}
	}

	private void	ShowActive()
	{
		GameObject markerGO = GetStateGO(InterfaceState.Marker);
		if (markerGO == null) return;

		if (mapActive && interfaceEnabled)
			GOSetVisibility(markerGO, true);
		else
			DisableStateGO(markerGO, 0f);
	}

	#endregion Map state
}
