/*
 * Window lifecycle stages; ProfilesActions unloads its window once it reaches Hide.
 */
namespace ObteRia
{
    // Состояние окна (BaseWindowControl.iState)
    public enum WindowState
    {
        Sleep,
        Hide,
        StartShowing,
        Show,
        StartHiding
    }
}
