using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
    /// <summary>
    /// All state is static and set once, when Scr is first touched.
    /// </summary>
    public class Scr : MonoBehaviour // управление экраном
    {
        /// <summary>
        /// This initializer calls the cam getter while _cam is still null, so the camera is
        /// resolved from COMMON or Camera.main at first use. If Reg.Init has not run yet, it is not
        /// stored in COMMON.
        /// </summary>
        private static Camera _cam = cam;
        /// <summary>
        /// Captured once at first use of Scr. Later resolution changes do not update it or _origK;
        /// for example, 1920x1080 gives _origK 1.777.
        /// </summary>
        private static Resolution _origResolution = Screen.currentResolution;
        private static Resolution _selectedResolution;
        private static float _origK = (float)_origResolution.width / (float)_origResolution.height;
        public static bool settingInProgress = false;
        private static float k;
        public static Camera cam
        {
            get
            {
                // A destroyed camera also compares equal to null in Unity, so it is looked up
                // again.
                if (_cam == null) // not assigned
                {
                    _cam = Reg.Get<Camera>("COMMON", "Camera");

                    if (_cam == null) // not stored in COMMON
                    {
                        _cam = Camera.main;
                        Reg.Set("COMMON", "Camera", _cam);
                    }
                }
                return _cam;
            }
            set
            {
                _cam = value;
                Reg.Set("COMMON", "Camera", _cam);
            }
        }

        public static string ResToStr(Resolution r)
        {
            return r.width + "x" + r.height + "x" + r.refreshRate;
        }

        public static string ScreenToStr()
        {
            return Screen.width + "x" + Screen.height + " Full: " + Screen.fullScreen;
        }

        public static IEnumerator ChangeRes(bool full) // переключение разрешения и режима
        {
            // Starting this again while a change is still running ends at once and does nothing.
            if (!settingInProgress)
            {
                settingInProgress = true;
                if (Stat.isDebug)
                {
                    Debug.Log("Orig: " + ResToStr(_origResolution));
                    Debug.Log("Old: " + ResToStr(Screen.currentResolution));
                    Debug.Log("Window: " + ScreenToStr());
                }

                if (!full)
                {
                    //автоматический выбор по размерам  desktop с запасом
                    int desth = _origResolution.height;//если не определимся на ходу, стандарт это текущий сет монитора

                    Rect r = WinAPI.GetDeskWorkRect();
                    // The work-area height replaces the monitor height set just above.
                    desth = Mathf.RoundToInt(r.height);
                    // The checks rise in order, so the last true one wins: above 768 gives 768,
                    // 601–768 gives 600, 481–600 gives 480. At 480 or less the height from the
                    // previous call is kept, or 0 on the first call.
                    if (desth > 480) _selectedResolution.height = 480; //если можем, то сделаем 640x480x32x60. Это автомат, с 800, 720, 768, 900 и 960, и тд
                    if (desth > 600) _selectedResolution.height = 600;
                    if (desth > 768) _selectedResolution.height = 768;
                    // The width keeps the desktop aspect ratio: 768 × 1.777 = 1365.3, rounded to
                    // 1365. The refresh rate is not set here.
                    _selectedResolution.width = Mathf.RoundToInt(_selectedResolution.height * _origK);
                }
                else
                {
                    _selectedResolution = _origResolution;
                }

                if (Stat.isDebug)
                {
                    Debug.Log("Calc: " + ResToStr(_selectedResolution));
                }

                // Wait a frame so the right screen options are changed
                yield return new WaitForEndOfFrame();

                Screen.SetResolution(_selectedResolution.width, _selectedResolution.height, full);

                // Screen.width and Screen.height report the new size only after this wait, and the
                // log and k below depend on them.
                yield return new WaitForEndOfFrame();

                if (Stat.isDebug)
                {
                    Debug.Log("New Window: " + ScreenToStr());
                }

                if (_cam != null)
                {
                    //если у нас мобильный формат экрана, для него ширину экрана меняем на изображение
                    k = (float)Screen.width / (float)Screen.height; // кэф как 16:9 где 16 длина, 9 высота
                    if (k < 4f / 3f)// строго один 4/3, меньше это 3/4 2/3 1/2 9/16 - все подряд
                    {
                        Matrix4x4 sclmat = _cam.projectionMatrix;
                        // The horizontal scale becomes 3/4 of the vertical one, as if the screen
                        // were 4:3. For example, [1,1] = 1.732 gives [0,0] = 1.299. After this
                        // assignment, Unity stops recalculating the projection when the aspect
                        // changes.
                        sclmat[0, 0] = sclmat[1, 1] * (3f / 4f);//подогнать под партретный формат - его чаще всего и нужно растягивать
                        _cam.projectionMatrix = sclmat;
                    }
                }
                
                // Save Graphics Settings to Player Prefs
                if (UnityEngine.Application.platform == RuntimePlatform.OSXPlayer ||
                    UnityEngine.Application.platform == RuntimePlatform.OSXEditor)
                {
                    // Fixed values are written whatever full and _selectedResolution were.
                    UnityEngine.PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
                    UnityEngine.PlayerPrefs.SetInt("Screenmanager Resolution Height", 480);
                    UnityEngine.PlayerPrefs.SetInt("Screenmanager Resolution Width", 640);
                }

                settingInProgress = false;
            }
        }

        public static Vector2 GetDesktopSize()
        {
            // This is the desktop resolution captured at first use, not the current window size.
            return new Vector2(_origResolution.width, _origResolution.height);
        }
    }
}
