using System.Collections;

namespace ObteRia
{
    // Глобальные флаги
    public static class Stat
    {
        // режим отладки и вывода системных сообщений: Reg SETTINGS/Debug
        // (читается из секции напрямую: Reg.Get при ошибке сам спрашивает isDebug)
        public static bool isDebug
        {
            get
            {
                // Off until Reg is initialized; a missing section or a non-bool Debug value also
                // counts as off.
                if (!Reg.isInitialized) return false;
                Hashtable settings = Reg.GetSection("SETTINGS");
                return settings != null && settings["Debug"] is bool && (bool)settings["Debug"];
            }
        }
    }
}
