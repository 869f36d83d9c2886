using UnityEngine;
using ObteRia;

// c = {Checkbox, { Active, ActiveSwitched, Marker } }

/// <summary>
/// Обслуживает интерфейс типа [Флажок]: кнопка с двумя положениями.
/// </summary>
/// <remarks>
/// Нажатие переключает флажок до вызова действия MouseDown (обработчик уже видит новое значение через Get).
/// Галочка - объект состояния Marker: виден, когда флажок установлен.
/// </remarks>
public class CheckboxInterfaceControl : ButtonInterfaceControl
{
    /// <summary>
    /// Init value.
    /// Dynamic changeable field.
    /// </summary>
    public bool iValue;


    /// <summary>
    /// Toggle before the base handler, so the MouseDown config action already reads the new value
    /// through Get.
    /// </summary>
    protected override void DoMouseDown()
    {
        Set(!iValue);

        base.DoMouseDown();
    }


    /// <summary>
    /// Показ контрола заново включает все его объекты - галочку приводим к значению.
    /// </summary>
    public override void CallAction(string actionName)
    {
        // Only Enable resyncs the marker; every other action goes straight to the base.
        if (actionName == "Enable")
        {
            ShowMarker();
        }

        base.CallAction(actionName);
    }


    /// <summary>
    /// Устанавливает флажок.
    /// </summary>
    /// <param name="val">Новое значение.</param>
    public void Set(bool val)
    {
        iValue = val;

        ShowMarker();
    }


    /// <summary>
    /// Возвращает значение флажка.
    /// </summary>
    public bool Get()
    {
        return iValue;
    }


    private void ShowMarker()
    {
        // Without a Marker state object the checkbox still keeps its value but shows nothing.
        GameObject markerGO = GetStateGO(InterfaceState.Marker);
        if (markerGO == null)
        {
            return;
        }

        // The marker is visible only while the flag is set and the control is enabled; otherwise
        // it is hidden over changeStateTime.
        if (iValue && interfaceEnabled)
        {
            ChangeEnabledStateGO(markerGO, true, changeStateTime);
        }
        else
        {
            DisableStateGO(markerGO, changeStateTime);
        }
    }
}
