namespace ObteRia
{
    // Тип мастер-контрола интерфейса (ключ "InterfaceType" конфига контрола)
    public enum InterfaceType
    {
        /// <summary>
        /// Append new members; inserting one shifts the numeric value of every later member.
        /// </summary>
        Button,
        MenuButton,
        Checkbox,
        Slider,
        Chip,
        Room,
        Map,
        Extras,
        TextInput,
        HiddenObject,
        HiddenButton,
        Trigger
    }
}
