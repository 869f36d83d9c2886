namespace ObteRia
{
    // Состояние мастер-контрола интерфейса; имена - также ключи конфига (имя объекта для состояния)
    public enum InterfaceState
    {
        /// <summary>
        /// Renaming a member changes the config key that names its object.
        /// </summary>
        Null,
        Waiting,
        ActiveVisible,
        ActiveInvisible,
        ActiveInvisibleCopy,
        ActiveSwitched,
        ActiveText1,
        ActiveText2,
        Pressed,
        FindedObject,
        Marker,
        Text,
        Disable
    }
}
