/*
 * Menu button master that answers mouse events with a sound, a visual state change and a named
 * action, in that order. Hover and release go to ActiveSwitched, press to Pressed and exit to
 * Waiting. The Wrong and Star variants copy the press and release steps but call their own
 * actions. Only enter and the three kinds of press play a sound.
 */
using UnityEngine;

using ObteRia;

public class MenuButtonInterfaceControl : ButtonInterfaceControl
{
	//
	//										I-FACE METHODS
	//

	protected override	BaseInteractiveControl	AddInteractiveControl(GameObject receiver)
	{
		// An existing component is reused, so calling this again does not add a second one.
		MenuMouseInteractiveControl mic = receiver.GetComponent<MenuMouseInteractiveControl>();
		if (mic == null) mic = receiver.AddComponent<MenuMouseInteractiveControl>();

		return mic;
	}

	protected override	void	DoMouseEnter()
	{
		SoundMgr.PlaySound((GameObject)null, "ButtonCursorUp", false, false, 999f, false);
		ChangeState(InterfaceState.ActiveSwitched);
		CallAction("MouseEnter");
	}

	protected override	void	DoMouseExit()
	{
		ChangeState(InterfaceState.Waiting);
		CallAction("MouseExit");
	}

	protected override	void	DoMouseDown()
	{
		SoundMgr.PlaySound((GameObject)null, "ButtonPressed", false, false, 999f, false);
		ChangeState(InterfaceState.Pressed);
		CallAction("MouseDown");
	}

	protected override	void	DoMouseUp()
	{
		ChangeState(InterfaceState.ActiveSwitched);
		CallAction("MouseUp");
	}

	//

	protected override	void	DoMouseDownWrong()
    {
        SoundMgr.PlaySound((GameObject)null, "ButtonPressed", false, false, 999f, false);
        ChangeState(InterfaceState.Pressed);
        CallAction("MouseDownWrong");
    }

	protected override	void	DoMouseDownStar()
    {
        SoundMgr.PlaySound((GameObject)null, "ButtonPressed", false, false, 999f, false);
        ChangeState(InterfaceState.Pressed);
        CallAction("MouseDownStar");
    }

	protected override	void	DoMouseUpWrong()
    {
        ChangeState(InterfaceState.ActiveSwitched);
        CallAction("MouseUpWrong");
    }

	protected override	void	DoMouseUpStar()
    {
        ChangeState(InterfaceState.ActiveSwitched);
        CallAction("MouseUpStar");
    }
}
