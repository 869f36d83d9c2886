/*
 * Room master whose Fast methods are called directly by RoomMouseInteractiveControl. Enter applies
 * the config's Cursor entry if present and switches to ActiveSwitched. Exit, down and up reset the
 * default cursor, and exit also returns to Waiting; each calls its matching action.
 */
using UnityEngine;
using System;

using ObteRia;

public class RoomInterfaceControl : BaseMasterInterfaceControl
{
	//
	//										I-FACE METHODS
	//

	protected override	BaseInteractiveControl	AddInteractiveControl(GameObject receiver)
	{
		RoomMouseInteractiveControl mic = receiver.GetComponent<RoomMouseInteractiveControl>();
		if (mic == null) mic = receiver.AddComponent<RoomMouseInteractiveControl>();

		return mic;
	}

	#region Fast I' methods

	public void	DoMouseEnterFast()
	{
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
}
