/*
 * GameObject helpers that read or write a BaseWindowControl's fields. A missing object or
 * component gives a default value, or no change.
 */
using UnityEngine;

namespace ObteRia
{
    public static class BaseWindowControlExtensions
    {
        /// <summary>
        /// Returns WindowType.None when there is no window component.
        /// </summary>
        public static WindowType GetWindowType(this GameObject go)
        {
            var res = WindowType.None;
            if (go != null)
            {
                var control = go.GetComponent<BaseWindowControl>();
                if (control != null)
                {
                    res = control.iWindowType;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns 0 when there is no window component.
        /// </summary>
        public static int GetWindowDeep(this GameObject go)
        {
            var result = 0;
            if (go != null)
            {
                var control = go.GetComponent<BaseWindowControl>();
                if (control != null)
                {
                    result = control.iDeep;
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing when there is no window component.
        /// </summary>
        public static void SetWindowState(this GameObject go, WindowState val)
        {
            if (go != null)
            {
                var control = go.GetComponent<BaseWindowControl>();
                if (control != null)
                {
                    control.iState = val;
                }
            }
        }

        /// <summary>
        /// Returns Sleep when there is no window component, so a missing window reads as sleeping.
        /// </summary>
        public static WindowState GetWindowState(this GameObject go)
        {
            var res = WindowState.Sleep;
            if (go != null)
            {
                var control = go.GetComponent<BaseWindowControl>();
                if (control != null)
                {
                    res = control.iState;
                }
            }
            return res;
        }
    }
}
