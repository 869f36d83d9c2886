using UnityEngine;
using ObteRia;

// e = {Extras, { Active, ActiveSwitched, Disable } }

/// <summary>
/// Обслуживает интерфейс типа [Пункт меню Extras]: кнопка, которую можно запереть.
/// </summary>
/// <remarks>
/// Запертый пункт не откликается на мышь и показывает объект состояния Disable (замок).
/// </remarks>
public class ExtrasInterfaceControl : ButtonInterfaceControl
{
    /// <summary>
    /// Dynamic changeable field.
    /// </summary>
    public bool locked;


    /// <summary>
    /// Показ контрола заново включает все его объекты - замок приводим к состоянию.
    /// </summary>
    public override void CallAction(string actionName)
    {
        // Only Enable resyncs the lock object; other actions go straight to the base.
        if (actionName == "Enable")
        {
            ShowLock();
        }

        base.CallAction(actionName);
    }


    /// <summary>
    /// Запирает (true) или отпирает пункт.
    /// </summary>
    public void SetLocked(bool isLocked)
    {
        locked = isLocked;

        // Interactivity changes only while enabled and when it disagrees with the lock: locked
        // means not interactive.
        if (interfaceEnabled && interfaceInteractive == locked)
        {
            ChangeInteractive(!locked, false, false);
        }

        ShowLock();
    }


    private void ShowLock()
    {
        GameObject lockGO = GetStateGO(InterfaceState.Disable);
        if (lockGO != null)
        {
            // The lock is shown only when the item is both locked and enabled.
            lockGO.active = locked && interfaceEnabled;
        }
    }
}
