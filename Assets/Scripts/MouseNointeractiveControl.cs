/*
 * Silences the mouse path for its object: every hook is empty except the press. A press hides the
 * thought in the window's Console when the registry flag COMMON/ShowThought is set. It also calls
 * ObjectToInventory on the window when Cur reports a non-empty plug object name.
 */
using UnityEngine;
using System;
using System.Collections;

using ObteRia;

public class MouseNointeractiveControl : MouseInteractiveControl
{
	//
	//											METHODS
	//

	protected override	void	MyMouseEnter()
	{
	}

	protected override	void	MyMouseDownEnter()
	{
	}

	protected override	void	MyMouseExit()
	{
	}

	protected override	void	MyMouseDown()
	{
		if (Reg.Get<bool>("COMMON", "ShowThought"))
		{
			Hashtable pack = new Hashtable();

			BaseMasterInterfaceControl mic = iOwner.GetControl<BaseMasterInterfaceControl>();
			pack.Add("Sender", mic);

			BaseWindowControl wic = GetWindowControl();
			string wName = "UnknownWindow";
			if (wic != null) wName = wic.iName;

			BaseWindowControl.CallToWindow(wName, "Console", "HideThought", pack);
		}

		BaseWindowControl plugWic = GetWindowControl();
		if (plugWic != null && Cur.GetPlugObjectName() != string.Empty)
		plugWic.ObjectToInventory();
	}

	protected override	void	MyMouseUp()
	{
	}

	protected override void	MyMouseUpExit()
	{
	}

	protected override void	MyMouseUpThis()
	{
	}

	protected override void	MyMouseDrag()
	{
	}
}
