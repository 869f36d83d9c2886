using UnityEngine;
using ObteRia;

/// <summary>
/// Плоскость "HOClickPlane" сцены поиска предметов (WindowMgr), позади предметов: щелчок, не попавший ни в один предмет, -
/// промах, глобальное "HOClickPenalty" (штраф назначает HOActions).
/// </summary>
public class HOClickControl : MonoBehaviour
{
    private void OnEnable()
    {
        gameObject.MouseListenerInit(false);
        // Listeners exist only while the plane is enabled, so a disabled plane never reports
        // misses.
        Msg.AddListener(gameObject, "RayMouseDown", RayMouseDown);
    }

    private void OnDisable()
    {
        Msg.RemoveListener(gameObject, "RayMouseDown", RayMouseDown);
    }

    private void RayMouseDown()
    {
        Msg.Call("HOClickPenalty");
    }
}
