using UnityEngine;

using ObteRia;

// Клавиатура (поле ввода текста): пока контрол жив, каждый ввод с клавиатуры (глобальное "OnKeyboardInput" от InputMgr)
// передаётся мастеру как "DoKeyboardInput"; сам текст мастер берёт из Input.inputString.
public class KeyboardInteractiveControl : InteractiveControl
{
	//
	//										PRIVATE METHODS
	//

	private void	OnDisable()
	{
		Msg.RemoveListener("OnKeyboardInput", OnKeyboardInput);
	}

	//
	//										METHODS
	//

	protected override void	DoChangeAlive(bool state)
	{
		base.DoChangeAlive(state);

		// The global listener exists only while the control is alive. OnDisable removes it too, so
		// a disabled control never keeps one.
		if (state)
			Msg.AddListener("OnKeyboardInput", OnKeyboardInput);
		else
			Msg.RemoveListener("OnKeyboardInput", OnKeyboardInput);
	}

	private void	OnKeyboardInput()
	{
		if (iAlive) CallMasterMessage("DoKeyboardInput");
	}
}
