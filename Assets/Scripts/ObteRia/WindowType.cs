namespace ObteRia
{
    // Тип окна; значение - уровень (глубина) окна: BaseWindowControl.iDeep = (int)iWindowType,
    // окно ставится на z = WindowMgr.showPos.z - deepOffset.z * iDeep, чем больше - тем ближе к камере
    public enum WindowType
    {
        /// <summary>
        /// Values are depth levels, not just tags: renumbering changes which window is drawn in
        /// front.
        /// </summary>
        None = 0,
        Scene = 1,
        MainMenu = 2,
        ZoomScene = 3,
        Zoom2Scene = 4,
        Console = 5,
        DiaryPage = 6,
        ModalMenu = 7,
        Tips = 8
    }
}
