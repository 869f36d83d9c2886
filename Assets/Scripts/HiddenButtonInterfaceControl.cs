using UnityEngine;
using ObteRia;

// h = {HiddenButton, { ActiveInvisible } }

/// <summary>
/// Обслуживает интерфейс типа [Скрытая кнопка]: невидимая зона щелчка.
/// </summary>
/// <remarks>
/// Видов состояний нет: курсор подсказывает зону, события мыши вызывают действия конфига.
/// </remarks>
public class HiddenButtonInterfaceControl : MasterInterfaceControl
{
    /// <summary>
    /// Добавляет скрипт необходимый для выполнения действий мыши.
    /// </summary>
    protected override BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        // Reuses a MouseInteractiveControl already on the receiver, so setting the interface up
        // again never adds a second one.
        MouseInteractiveControl mouseCtrl = receiver.GetComponent<MouseInteractiveControl>();
        if (mouseCtrl == null)
        {
            mouseCtrl = receiver.AddComponent<MouseInteractiveControl>();
        }

        return mouseCtrl;
    }


    protected override void DoMouseEnter()
    {
        TuneCursor(iName);
        CallAction("MouseEnter");
    }


    protected override void DoMouseExit()
    {
        // Leaving the zone or releasing the button restores the default cursor. The hint cursor
        // from TuneCursor lasts only while the pointer is over the zone.
        Cur.Set(Cur.Types.Default);
        CallAction("MouseExit");
    }


    protected override void DoMouseDown()
    {
        CallAction("MouseDown");
    }


    protected override void DoMouseUp()
    {
        Cur.Set(Cur.Types.Default);
        CallAction("MouseUp");
    }


    /// <summary>
    /// The Wrong and Star variants only forward to config actions of the same name.
    /// </summary>
    protected override void DoMouseDownWrong()
    {
        CallAction("MouseDownWrong");
    }


    protected override void DoMouseDownStar()
    {
        CallAction("MouseDownStar");
    }


    protected override void DoMouseUpWrong()
    {
        Cur.Set(Cur.Types.Default);
        CallAction("MouseUpWrong");
    }


    protected override void DoMouseUpStar()
    {
        Cur.Set(Cur.Types.Default);
        CallAction("MouseUpStar");
    }
}
