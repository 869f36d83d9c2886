using UnityEngine;
using ObteRia;

// b = {Button, { Active, ActiveSwitched, Pressed } }

/// <summary>
/// Обслуживает интерфейс типа [Кнопка].
/// </summary>
/// <remarks>
/// Наведение подсвечивает (ActiveSwitched), нажатие - Pressed; каждое событие мыши вызывает действие конфига
/// (MouseEnter, MouseExit, MouseDown, MouseUp, MouseDownWrong, MouseUpWrong, MouseDownStar, MouseUpStar).
/// </remarks>
public class ButtonInterfaceControl : MasterInterfaceControl
{
    //------------------------------------------
    // Обязательные методы
    //

    /// <summary>
    /// Добавляет скрипт необходимый для выполнения действий мыши.
    /// </summary>
    /// <param name="receiver">GO Object.</param>
    protected override BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        // Check existing component
        MouseInteractiveControl mouseCtrl = receiver.GetComponent<MouseInteractiveControl>();
        // Reuse a MouseInteractiveControl already on the receiver, so it never carries two and
        // each mouse event reaches this control once.
        if (mouseCtrl == null)
        {
            // Add mouse interactive component to object
            mouseCtrl = receiver.AddComponent<MouseInteractiveControl>();
        }

        return mouseCtrl;
    }


    /// <summary>
    /// Обработчик простых событий мыши.
    /// </summary>
    //------------------------------------------

    protected override void DoMouseEnter()
    {
        TuneCursor(iName);
        SoundMgr.PlaySound(null, "ButtonCursorUp");
        ChangeState(InterfaceState.ActiveSwitched);
        CallAction("MouseEnter");
    }


    /// <summary>
    /// The cursor always goes back to Default on exit, whatever TuneCursor chose on enter.
    /// </summary>
    protected override void DoMouseExit()
    {
        Cur.Set(Cur.Types.Default);
        ChangeState(InterfaceState.Waiting);
        CallAction("MouseExit");
    }


    /// <summary>
    /// A normal press plays the press sound and enters Pressed; the Wrong and Star presses below do
    /// the same, and only the config action name differs.
    /// </summary>
    protected override void DoMouseDown()
    {
        SoundMgr.PlaySound(null, "ButtonPressed");
        ChangeState(InterfaceState.Pressed);
        CallAction("MouseDown");
    }


    /// <summary>
    /// Release keeps the hover highlight (ActiveSwitched); only MouseExit drops the button back to
    /// Waiting.
    /// </summary>
    protected override void DoMouseUp()
    {
        ChangeState(InterfaceState.ActiveSwitched);
        CallAction("MouseUp");
    }



    protected override void DoMouseDownWrong()
    {
        SoundMgr.PlaySound(null, "ButtonPressed");
        ChangeState(InterfaceState.Pressed);
        CallAction("MouseDownWrong");
    }


    protected override void DoMouseDownStar()
    {
        SoundMgr.PlaySound(null, "ButtonPressed");
        ChangeState(InterfaceState.Pressed);
        CallAction("MouseDownStar");
    }


    protected override void DoMouseUpWrong()
    {
        ChangeState(InterfaceState.ActiveSwitched);
        CallAction("MouseUpWrong");
    }


    protected override void DoMouseUpStar()
    {
        ChangeState(InterfaceState.ActiveSwitched);
        CallAction("MouseUpStar");
    }
}
