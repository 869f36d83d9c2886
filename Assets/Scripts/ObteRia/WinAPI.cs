/*
 * Desktop helpers: a work-area rectangle taken from the current screen resolution, and a wallpaper
 * setter that runs only on Windows, writes the style to the registry and then calls user32.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace ObteRia
{
    // Функции рабочего стола
    public static class WinAPI
    {
        // значения - WallpaperStyle реестра Windows
        public enum Style
        {
            Stretched = 2
        }

        // рабочая область рабочего стола: здесь - из того, что знает Screen о мониторе
        public static Rect GetDeskWorkRect()
        {
            Resolution r = Screen.currentResolution;
            // Origin is always 0,0 and the size is the full resolution; nothing is subtracted for
            // taskbars.
            return new Rect(0, 0, r.width, r.height);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, string pvParam, int fWinIni);

        private const int SPI_SETDESKWALLPAPER = 20;
        private const int SPIF_UPDATEINIFILE = 0x01;
        private const int SPIF_SENDWININICHANGE = 0x02;

        // обои рабочего стола (есть только у Windows)
        public static void SetWallpaper(string path, Style style)
        {
            // On any other platform, returns without touching the registry or the wallpaper.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true))
            {
                // The style is stored as its number in text, so Stretched writes "2";
                // TileWallpaper "0" turns tiling off.
                key.SetValue("WallpaperStyle", ((int)style).ToString());
                key.SetValue("TileWallpaper", "0");
            }
            // The flags save the change to the user profile and broadcast the setting change.
            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }
    }
}
