// Как WindowMgr показывает / прячет окно: прозрачностью или через черный план
public enum WindowShowAnimation
{
    /// <summary>
    /// Unity saves enum fields as numbers, so reordering changes saved choices.
    /// </summary>
    Fade,
    BlackPlane
}
