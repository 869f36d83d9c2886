using System;
using System.IO;
using UnityEngine;

namespace ObteRia
{
    // Пути файловой системы (без завершающего слеша)
    public static class PathUtils
    {
        // каталог игры, в котором лежит Load/ (родитель Application.dataPath)
        public static string GetAppPath()
        {
            // Trimming first makes GetDirectoryName return the parent rather than the folder
            // itself: "/Game/Game_Data/" gives "/Game".
            return Path.GetDirectoryName(Application.dataPath.TrimEnd('/', '\\')).Replace('\\', '/');
        }

        // каталог данных приложения
        public static string GetDataPath()
        {
            return Application.dataPath;
        }

        // пользовательский каталог для профилей и сохраненных конфигов - вне данных игры
        public static string GetUserPath()
        {
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Backslashes from Path.Combine become "/" because callers append further parts with
            // "/".
            return Path.Combine(local, "ObteRia").Replace('\\', '/');
        }

        // суффикс каталога бандлов платформы: /Load/Bundles<suf>/; у этой сборки одна платформа - бандлы прямо в Load/Bundles/
        public static string GetPlanformSuf()
        {
            // An empty suffix makes the bundle folder exactly Load/Bundles/.
            return string.Empty;
        }
    }
}
