using UnityEngine;
using ObteRia;

/// <summary>
/// Плоскость "FarClickPlane" позади окон (WindowMgr): щелчок, не попавший ни в один объект, - глобальное "FarClick"
/// (подсказки закрываются, предмет с курсора возвращается в инвентарь).
/// </summary>
public class FarClickControl : MonoBehaviour
{
    // имя для списка разрешённого ввода (MouseListener.SetExcludeList)
    public string iName = "FarClick";

    private void OnEnable()
    {
        // Listener setup is tied to enable, so a disabled plane sends no FarClick.
        gameObject.MouseListenerInit(false);
        Msg.AddListener(gameObject, "RayMouseDown", RayMouseDown);
    }

    private void OnDisable()
    {
        Msg.RemoveListener(gameObject, "RayMouseDown", RayMouseDown);
    }

    private void RayMouseDown()
    {
        // A global message with no sender: every FarClick listener receives it, not only this
        // window.
        Msg.Call("FarClick");
    }
}
