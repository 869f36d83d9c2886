using UnityEngine;
using ObteRia;

// ch = {Chip, { Active, ActiveSwitched } }

/// <summary>
/// Обслуживает интерфейс типа [Фишка мини-игры].
/// </summary>
/// <remarks>
/// Сама фишка ничего не решает: события мыши (с перетаскиванием) вызывают действия её конфига
/// (обычно MouseDown -> "ChipMouseDown", MouseDrag -> "ChipMouseDrag", MouseUp -> "ChipMouseUp"), которые приходят
/// в окно мини-игры с фишкой в параметре "Sender".
/// </remarks>
public class ChipInterfaceControl : MasterInterfaceControl
{
    /// <summary>
    /// Добавляет скрипт необходимый для выполнения действий мыши (с перетаскиванием).
    /// </summary>
    protected override BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        // Reuse a drag-capable component if one is present, so DoMouseDrag arrives once per event.
        DragMouseInteractiveControl mouseCtrl = receiver.GetComponent<DragMouseInteractiveControl>();
        if (mouseCtrl == null)
        {
            mouseCtrl = receiver.AddComponent<DragMouseInteractiveControl>();
        }

        return mouseCtrl;
    }


    protected override void DoMouseEnter()
    {
        TuneCursor(iName);
        ChangeState(InterfaceState.ActiveSwitched);
        CallAction("MouseEnter");
    }


    protected override void DoMouseExit()
    {
        Cur.Set(Cur.Types.Default);
        ChangeState(InterfaceState.Waiting);
        CallAction("MouseExit");
    }


    /// <summary>
    /// Unlike a button, a chip press, drag or release changes no state and plays no sound; the
    /// window decides through the config actions.
    /// </summary>
    protected override void DoMouseDown()
    {
        CallAction("MouseDown");
    }


    /// <summary>
    /// Arrives repeatedly while the button is held over the chip, not once per drag.
    /// </summary>
    protected override void DoMouseDrag()
    {
        CallAction("MouseDrag");
    }


    protected override void DoMouseUp()
    {
        CallAction("MouseUp");
    }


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
        CallAction("MouseUpWrong");
    }


    protected override void DoMouseUpStar()
    {
        CallAction("MouseUpStar");
    }
}
