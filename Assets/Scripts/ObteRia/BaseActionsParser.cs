/*
 * Turns one action parameter string into values that other code looks up by key. Most methods
 * split the string with SplitParamsString, put the leading tokens into fixed slots of a new
 * Hashtable under names such as "Object", "StringParameter1" or "AnchorX", and pass the remaining
 * tokens through ParseParamsTween and iTween.Hash to build a nested key/value table. Methods that
 * take a BaseControl resolve object names against the control's iOwner, or against the control's
 * own gameObject when iOwner is null. Smaller helpers return a Color, TextAnchor, TextAlignment,
 * Vector3 or Rect directly, an extension class reaches BaseControl components, and AnimParams
 * bundles animation settings and derives a coroutine name from them.
 */
namespace ObteRia
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Static parsers, one per layout of the parameter string. The key names each parser writes are
    /// the contract with whoever reads the table, so a key renamed here must be renamed wherever
    /// that table is read.
    /// </summary>
    public class BaseActionsParser
    {
        /// <summary>
        /// Устанавливает параметры для одного вызова анимации или события для телат
        /// метод     параметры
        /// </summary>
        public static Hashtable ParseCalliTween(BaseControl control, string paramString)
        {
            // Null or empty input returns null instead of an empty table, so callers must check
            // for null before reading keys.
            if (string.IsNullOrEmpty(paramString)) return null;
            
            Hashtable prms = new Hashtable();

            // Child names are resolved relative to iOwner when it is set; otherwise the control's
            // own object is the root of the search.
            GameObject owner = control.iOwner;
            if (owner == null) 
                owner = control.gameObject;

            prms.Add("Owner", owner);
            
            // Expected token layout is method, child name, then iTween key/value pairs. At least
            // two tokens are required, or prm[1] throws IndexOutOfRangeException.
            string[] prm = paramString.SplitParamsString();

            prms.Add("ObjName", prm[1]);
            
            // Transform.Find returns null when no child matches, and null is then stored under
            // "Object". "ObjName" keeps the raw name so a reader still has it when the lookup
            // failed.
            Transform obj = owner.transform.Find(prm[1]);
            GameObject go = obj != null ? obj.gameObject : null;
            
            prms.Add("Object", go);
            
            string metod = prm[0];
            prms.Add("iTweenMetod", metod); 
            
            // Everything after the two fixed tokens is copied out. For tokens [MoveTo, Arrow, x,
            // 5, time, 1], tweenPrms holds [x, 5, time, 1].
            string[] tweenPrms = new string[prm.Length - 2];
            System.Array.Copy(prm, 2, tweenPrms, 0, tweenPrms.Length);

            // для некоторых вызовов метод только с именем, прачим хэш
            switch (metod)
            {
                // For the stop methods, the first remaining token is taken as the tween name and
                // stored unparsed in a one-entry table under "name". Any later tokens are ignored,
                // and a missing name token throws IndexOutOfRangeException.
                case "StopByNameAnchor":
                case "StopByName":
                    string name = tweenPrms[0];
                    Hashtable sprm = new Hashtable();
                    sprm.Add("name", name);
                    prms.Add("iTweenParams", sprm);
                    break;
                default:
                    // iTween.Hash pairs the parsed items as key, value, key, value, so the
                    // remaining tokens should come in an even count.
                    Hashtable hprms = iTween.Hash(tweenPrms.ParseParamsTween());
                    prms.Add("iTweenParams", hprms);
                    break;
            }
            return prms;
        }

        /// <summary>
        /// Treats the whole string as key/value pairs with no fixed leading slots, and wraps the
        /// result under "Pairs".
        /// </summary>
        public static Hashtable ParsePairs(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();
            object[] hprm = prm.ParseParamsTween();
            Hashtable hprms = iTween.Hash(hprm);
            prms.Add("Pairs", hprms);

            return prms;
        }

        /// <summary>
        /// Same parsing as ParsePairs, but returns the pair table itself instead of wrapping it
        /// under "Pairs".
        /// </summary>
        public static Hashtable ParsePairsNew(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            string[] prm = paramString.SplitParamsString();
            object[] hprm = prm.ParseParamsTween();
            Hashtable hprms = iTween.Hash(hprm);
            return hprms;
        }

        /// <summary>
        /// Устанавливает параметры для одного вызова анимации или события для телат не зависимо от типа анкера, с указанием анкера
        /// метод     параметры
        /// </summary>
        public static Hashtable ParseCalliTweenAnchor(BaseControl control, string paramString)
        {
            // Expected token layout is anchor X, anchor Y, method, child name, then iTween pairs,
            // so at least four tokens are required. Unlike ParseCalliTween, this method stores no
            // "Owner" or "ObjName", and it finds the child with FindChildGO instead of
            // Transform.Find.
            if (string.IsNullOrEmpty(paramString)) return null;
            
            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;
            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();
            
            // x anchor
            int ax;
            // A non-integer anchor aborts the whole parse with null, not a partly filled table.
            // For example "2" gives 2, while "x" returns null.
            if (!int.TryParse(prm[0], out ax))
            {
                return null;
            }
            prms.Add("AnchorX", ax);

            // y anchor
            int ay;
            if (!int.TryParse(prm[1], out ay))
            {
                return null;
            }
            prms.Add("AnchorY", ay);

            // iTween metod
            string metod = prm[2];
            prms.Add("iTweenMetod", metod);

            // object which will be forced by tween action
            GameObject go = BaseControl.FindChildGO(owner, prm[3], true);
            prms.Add("Object", go);

            // Pairs start after the four fixed tokens. For [0, 1, MoveTo, Arrow, time, 1],
            // tweenPrms holds [time, 1].
            string[] tweenPrms = new string[prm.Length - 4];
            System.Array.Copy(prm, 4, tweenPrms, 0, tweenPrms.Length);

            // для некоторых вызовов метод только с именем, прачим хэш
            switch (metod)
            {
                // Same stop handling as ParseCalliTween: only the tween name is kept, under
                // "name".
                case "StopByNameAnchor":
                case "StopByName":
                    string name = tweenPrms[0];
                    Hashtable sprm = new Hashtable();
                    sprm.Add("name", name);
                    prms.Add("iTweenParams", sprm);
                    break;
                default:
                    Hashtable hprms = iTween.Hash(tweenPrms.ParseParamsTween());
                    prms.Add("iTweenParams", hprms);
                    break;
            }
            return prms;
        }

        /// <summary>
        /// Устанавливает строчный параметр для вызова метода
        /// и параметры для вызова анимации или события для телат
        /// строка     метод     параметры
        /// </summary>
        public static Hashtable ParseStringAndiTween(string paramString)
        {
            // Token 0 is kept verbatim as "StringParameter1", and every following token is parsed
            // into key/value pairs under "iTweenParams".
            if (string.IsNullOrEmpty(paramString)) return null;
            
            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();
            
            string str = prm[0];
            prms.Add("StringParameter1", str); 
            
            // For [Open, time, 0.5], stringPrm holds [time, 0.5].
            string[] stringPrm = new string[prm.Length - 1];
            System.Array.Copy(prm, 1, stringPrm, 0, stringPrm.Length);
            Hashtable hprms = iTween.Hash(stringPrm.ParseParamsTween());
            prms.Add("iTweenParams", hprms);
            return prms;
        }

        /// <summary>
        /// Устанавливает параметры для вставки партикла в объект
        /// плагинЯксX   плагинЯксY    метод     параметры
        /// </summary>
        public static Hashtable ParsePlugParticlesChild(string paramString)
        {
            // Tokens 0 and 1 must be integers, or the method returns null. Every token from index
            // 2 onward is parsed into pairs under "iTweenParams", with no method or object slot
            // read.
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();
            
            // x anchor
            int ax;
            if (!int.TryParse(prm[0], out ax))
            {
                return null;
            }
            prms.Add("AnchorX", ax);

            // y anchor
            int ay;
            if (!int.TryParse(prm[1], out ay))
            {
                return null;
            }
            prms.Add("AnchorY", ay);
            
            string[] tweenPrms = new string[prm.Length - 2];
            System.Array.Copy(prm, 2, tweenPrms, 0, tweenPrms.Length);
            Hashtable hprms = iTween.Hash(tweenPrms.ParseParamsTween());
            prms.Add("iTweenParams", hprms);

            return prms;
        }

        /// <summary>
        /// The whole string is parsed as pairs. It matches ParsePairs except that the result is
        /// stored under "iTweenParams".
        /// </summary>
        public static Hashtable ParseUnplugParticlesChild(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            object[] hprm = prm.ParseParamsTween();
            Hashtable hprms = iTween.Hash(hprm);
            prms.Add("iTweenParams", hprms);

            return prms;
        }

        /// <summary>
        /// Записывает список строк через запятую
        /// </summary>
        public static Hashtable ParseStringList(string paramString)
        {
            // Each token becomes a numbered key starting at 1. Tokens [a, b, c] produce
            // StringParameter1 = a, StringParameter2 = b and StringParameter3 = c.
            if (string.IsNullOrEmpty(paramString)) return null;

            string[] stringList = paramString.SplitParamsString();

            Hashtable prms = new Hashtable();

            for (int i = 0; i < stringList.Length; i++)
            {
                prms.Add("StringParameter" + (i + 1), stringList[i]);
            }

            return prms;
        }

        /// <summary>
        /// Stores all tokens as one List&lt;string&gt; under "StringList" instead of as numbered
        /// keys.
        /// </summary>
        public static Hashtable ParseStringListEx(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            List<string> strList = ParseStringToList(paramString);
            prms.Add("StringList", strList);

            return prms;
        }

        /// <summary>
        /// Performs no empty check of its own; ParseStringListEx does that before calling it.
        /// </summary>
        public static List<string> ParseStringToList(string paramString)
        {
            string[] stringList = paramString.SplitParamsString();
            List<string> strList = new List<string>(stringList);

            return strList;
        }

        /// <summary>
        /// Token 0 names the child to scroll, and the remaining tokens become pairs stored under
        /// "ScrollParams".
        /// </summary>
        public static Hashtable ParseBackScroll(BaseControl control, string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            GameObject go = BaseControl.FindChildGO(owner, prm[0], true);

            prms.Add("Object", go);

            string[] hrpm = new string[prm.Length - 1];
            System.Array.Copy(prm, 1, hrpm, 0, hrpm.Length);
            Hashtable hprms = iTween.Hash(hrpm.ParseParamsTween());
            prms.Add("ScrollParams", hprms);

            return prms;
        }

        /// <summary>
        /// стрОдна StringParameter1
        /// </summary>
        public static Hashtable ParseOneString(string paramString)
        {
            // The string is stored whole, without splitting, so separators stay inside the value.
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            prms.Add("StringParameter1", paramString);

            return prms;
        }

        /// <summary>
        /// Строка1 ; Строка2
        /// </summary>
        public static Hashtable ParseTwoString(string paramString)
        {
            // Needs at least two tokens; any tokens after the second are ignored.
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();
            
            prms.Add("StringParameter1", prm[0]);
            prms.Add("StringParameter2", prm[1]);

            return prms;
        }

        /// <summary>
        /// string, float
        /// </summary>
        public static Hashtable ParseStringFloat(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            prms.Add("StringParameter1", prm[0]);
            // The float is optional, and when it is missing the key "FloatParameter1" is absent
            // rather than zero.
            if (prm.Length > 1)
            {
                prms.Add("FloatParameter1", prm[1].ParseFloat());
            }

            return prms;
        }

        /// <summary>
        /// string, int
        /// </summary>
        public static Hashtable ParseStringInt(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            prms.Add("StringParameter1", prm[0]);
            if (prm.Length > 1)
            {
                // Convert.ToInt32 throws FormatException on non-numeric text such as "1.5", so a
                // bad second token fails the whole parse.
                prms.Add("IntParameter1", System.Convert.ToInt32(prm[1]));
            }

            return prms;
        }

        /// <summary>
        /// Expected layout is name, optional volume, optional flag. Volume defaults to 1.
        /// "Internal" is true only when the third token is exactly "internal" or "Internal"; any
        /// other text, including "INTERNAL", gives false.
        /// </summary>
        public static Hashtable ParsePlaySound(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            prms.Add("Name", prm[0]);

            if (prm.Length > 1)
            {
                prms.Add("Volume", prm[1].ParseFloat());
            }
            else
            {
                prms.Add("Volume", 1f);
            }

            if (prm.Length > 2)
            {
                if (prm[2] == "internal" || prm[2] == "Internal")
                {
                    prms.Add("Internal", true);
                }
                else
                {
                    prms.Add("Internal", false);
                }
            }
            else
            {
                prms.Add("Internal", false);
            }

            return prms;
        }

        /// <summary>
        /// Mirror of ParsePlaySound with the opposite default: "Internal" is true unless the third
        /// token is exactly "external" or "External". For example, [click, 0.5] gives Volume 0.5
        /// and Internal true.
        /// </summary>
        public static Hashtable ParsePlaySoundInt(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            prms.Add("Name", prm[0]);

            if (prm.Length > 1)
            {
                prms.Add("Volume", prm[1].ParseFloat());
            }
            else
            {
                prms.Add("Volume", 1f);
            }

            if (prm.Length > 2)
            {
                if (prm[2] == "external" || prm[2] == "External")
                {
                    prms.Add("Internal", false);
                }
                else
                {
                    prms.Add("Internal", true);
                }
            }
            else
            {
                prms.Add("Internal", true);
            }

            return prms;
        }

        /// <summary>
        /// intОдна IntParameter1
        /// </summary>
        public static Hashtable ParseOneInt(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;
            Hashtable prms = new Hashtable();
            // The whole unsplit string must be an integer. "12" gives 12, while "1.5" or "a, b"
            // throws FormatException.
            prms.Add("IntParameter1", System.Convert.ToInt32(paramString));
            return prms;
        }

        /// <summary>
        /// floatОдна FloatParameter1
        /// </summary>
        public static Hashtable ParseOneFloat(string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) 
                return null;
            
            Hashtable prms = new Hashtable();
            // The whole unsplit string is converted, so input with several tokens is not split
            // first.
            prms.Add("FloatParameter1", paramString.ParseFloat());
            return prms;
        }

        /// <summary>
        /// ИмяОбъекта StringParameter1
        /// </summary>
        public static Hashtable ParseGOAndOneString(BaseControl control, string paramString)
        {
            // Token 0 is resolved to a child object and token 1 is kept as text, so at least two
            // tokens are required.
            if (string.IsNullOrEmpty(paramString)) return null;

            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;

            Hashtable prms = new Hashtable();
            
            string[] prm = paramString.SplitParamsString();

            GameObject result = BaseControl.FindChildGO(owner, prm[0], true);
            
            prms.Add("Object", result);
            prms.Add("StringParameter1", prm[1]);

            return prms;
        }

        /// <summary>
        /// ИмяОбъекта StringParameter1 StringParameter2
        /// </summary>
        public static Hashtable ParseGOAndTwoString(BaseControl control, string paramString)
        {
            // Same as ParseGOAndOneString with a third token, so at least three tokens are
            // required.
            if (string.IsNullOrEmpty(paramString)) return null;

            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            GameObject result = BaseControl.FindChildGO(owner, prm[0], true);

            prms.Add("Object", result);
            prms.Add("StringParameter1", prm[1]);
            prms.Add("StringParameter2", prm[2]);

            return prms;
        }

        /// <summary>
        /// ИмяОбъекта Скрипт iTween
        /// </summary>
        public static Hashtable ParsePlug(BaseControl control, string paramString)
        {
            // Expected layout is child name, script name, then iTween pairs under "Params". The
            // object name comes first here, unlike ParseCalliTween, and Transform.Find may store
            // null under "Object".
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;
            prms.Add("Owner", owner);
            
            string[] prm = paramString.SplitParamsString();
            prms.Add("ObjName", prm[0]);
            Transform obj = owner.transform.Find(prm[0]);
            GameObject go = obj != null ? obj.gameObject : null;
            prms.Add("Object", go);
            
            prms.Add("Script", prm[1]);

            string[] tweenPrms = new string[prm.Length - 2];
            System.Array.Copy(prm, 2, tweenPrms, 0, tweenPrms.Length);
            Hashtable hprms = iTween.Hash(tweenPrms.ParseParamsTween());
            prms.Add("Params", hprms);
            return prms;
        }

        /// <summary>
        /// Token 0 is resolved to a child object and token 1 is parsed as a float, so at least two
        /// tokens are required.
        /// </summary>
        public static Hashtable ParseGOAndOneFloat(BaseControl control, string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            GameObject result = BaseControl.FindChildGO(owner, prm[0], true);

            prms.Add("Object", result);
            prms.Add("FloatParameter1", prm[1].ParseFloat());

            return prms;
        }

        /// <summary>
        /// Expects exactly the order object, state, alpha, time, so at least four tokens.
        /// </summary>
        public static Hashtable ParseFadeShow(BaseControl control, string paramString)
        {
            if (string.IsNullOrEmpty(paramString)) return null;

            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;
            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            GameObject result = BaseControl.FindChildGO(owner, prm[0], true);
            prms.Add("Object", result);

            // Convert.ToBoolean accepts "true" or "false" in any letter case, but "1" or "yes"
            // throws FormatException.
            bool state = System.Convert.ToBoolean(prm[1]);
            prms.Add("State", state);

            float alpha = prm[2].ParseFloat();
            prms.Add("Alpha", alpha);

            float time = prm[3].ParseFloat();
            prms.Add("Time", time);

            return prms;
        }

        /// <summary>
        /// Reads back the text stored under "StringParameter1", so it pairs with string parsers
        /// such as ParseOneString rather than with ParseOneInt, which stores an int under
        /// "IntParameter1". A null table or empty value gives 0.
        /// </summary>
        public static int ParseIntFromHash(Hashtable prms)
        {
            if (prms == null) return 0;

            string param = BaseControl.CfgRequiredVal<string>("BaseActionsParser", prms, "StringParameter1");
            if (string.IsNullOrEmpty(param)) return 0;

            // Non-numeric text throws FormatException here, unlike ParseFloatFromHash, which falls
            // back to 0.
            int res = System.Convert.ToInt32(param);
            return res;
        }

        public static float ParseFloatFromHash(Hashtable prms)
        {
            if (prms == null) return 0;

            string param = BaseControl.CfgRequiredVal<string>("BaseActionsParser", prms, "StringParameter1");
            if (string.IsNullOrEmpty(param)) return 0;

            float res;
            // The TryParse result is ignored, so text that fails to parse leaves res at 0 instead
            // of throwing.
            float.TryParse(param, out res);
            return res;
        }

        public static string ParseStringFromHash(Hashtable prms)
        {
            // A null table gives an empty string instead of null.
            if (prms == null) return string.Empty;

            string param = BaseControl.CfgRequiredVal<string>("BaseActionsParser", prms, "StringParameter1");
            return param;
        }

        /// <summary>
        /// Записывает список анимаций через запятую
        /// </summary>
        public static Hashtable ParseAnimateList(BaseControl control, string paramString)
        {
            // Resolves every listed frame in token order and hides its renderer while parsing, so
            // the frames start hidden before any animation uses them.
            if (string.IsNullOrEmpty(paramString)) 
                return null;

            GameObject owner = control.iOwner;
            if (owner == null) 
                owner = control.gameObject;

            string[] stringList = paramString.SplitParamsString();

            Hashtable prms = new Hashtable();

            GameObject visibleFrame;
            GameObject[] go = new GameObject[stringList.Length];
            for (int i = 0; i < stringList.Length; i++)
            {
                visibleFrame = BaseControl.FindChildGO(owner, stringList[i], true);
                go[i] = visibleFrame;
                // Disabling the renderer here is a side effect on the scene, applied each time
                // this parser runs.
                visibleFrame.renderer.enabled = false;
            }
            prms.Add("ObjectList", go);
            
            return prms;
        }

        /// <summary>
        /// Записывает список объектов через запятую
        /// </summary>
        public static Hashtable ParseGOList(BaseControl control, string paramString)
        {
            // Same lookup as ParseAnimateList but leaves the renderers untouched. The array order
            // matches the token order.
            if (string.IsNullOrEmpty(paramString)) return null;

            GameObject owner = control.iOwner;
            if (owner == null) owner = control.gameObject;

            string[] stringList = paramString.SplitParamsString();

            Hashtable prms = new Hashtable();

            GameObject visibleFrame;
            GameObject[] go = new GameObject[stringList.Length];
            for (int i = 0; i < stringList.Length; i++)
            {
                visibleFrame = BaseControl.FindChildGO(owner, stringList[i], true);
                go[i] = visibleFrame;
            }
            prms.Add("ObjectList", go);

            return prms;
        }

        /// <summary>
        /// Only the first token is used; any later tokens are ignored.
        /// </summary>
        public static Hashtable ParseGO(BaseControl control, string paramString)
        {
            if (string.IsNullOrEmpty(paramString))
                return null;

            GameObject owner = control.iOwner;
            if (owner == null)
                owner = control.gameObject;

            string[] goName = paramString.SplitParamsString();

            Hashtable prms = new Hashtable();

            GameObject visibleFrame = BaseControl.FindChildGO(owner, goName[0], true);
            prms.Add("Object", visibleFrame);

            return prms;
        }

        /// <summary>
        /// left bottom width height
        /// 0 0  1024 768
        /// </summary>
        public static Hashtable ParseRect(string paramString)
        {
            if (string.IsNullOrEmpty(paramString))
                return null;

            string[] rectValStrings = paramString.SplitParamsString();

            Hashtable prms = new Hashtable();

            // Order is left, bottom, width, height, and tokens that are not given stay 0. "0 0
            // 1024 768" gives Rect(0, 0, 1024, 768); more than four tokens throws
            // IndexOutOfRangeException.
            float[] rectVal = new float[4];
            for (int i = 0; i < rectValStrings.Length; i++)
            {
                rectVal[i] = rectValStrings[i].ParseFloat();
            }
            Rect rect = new Rect(rectVal[0], rectVal[1], rectVal[2], rectVal[3]);
            prms.Add("Rect", rect);

            return prms;

        }

        /// <summary>
        /// Создает вектор из двух или трех чисел XYZ
        /// </summary>
        public static Vector3 ParseVector3(string paramString)
        {
            if (string.IsNullOrEmpty(paramString))
                return Vector3.zero;

            string[] strings = paramString.SplitParamsString();

            // Missing components stay 0, so [1, 2] gives (1, 2, 0). More than three tokens throws
            // IndexOutOfRangeException.
            float[] vals = new float[3];
            for (int i = 0; i < strings.Length; i++)
            {
                vals[i] = strings[i].ParseFloat();
            }
            return new Vector3(vals[0], vals[1], vals[2]);
        }

        /// <summary>
        /// Groups the parsed items in consecutive pairs, with each pair becoming a table holding
        /// "String" and "Float" under integer keys 0, 1, 2 and so on. Four items give keys 0 and 1;
        /// with an odd count, the last entry has only "String".
        /// </summary>
        public static Hashtable ParseStringFloatList(string paramString)
        {
            if(string.IsNullOrEmpty(paramString)) return null;
            
            string[] prm = paramString.SplitParamsString();
            object[] parsedPrm = prm.ParseParamsTween();
            Hashtable res = new Hashtable();
            Hashtable received;

            int id = 0;
            // The step of 2 walks pair starts, and id counts pairs rather than items.
            for(int i = 0; i < parsedPrm.Length; i +=2)
            {
                received = new Hashtable();
                received.Add("String", parsedPrm[i]);
                if(i + 1 < parsedPrm.Length)
                {
                    received.Add("Float", parsedPrm[i + 1]);
                }

                res.Add(id, received);
                id++;
            }
            return res;
        }

        public static Color ParseColor(string str)
        {
            if(string.IsNullOrEmpty(str)) return Color.clear;
            
            // Color names are matched after ToLower, so "Red" and "RED" both give red. Empty input
            // gives transparent Color.clear.
            switch(str.ToLower())
            {
                case "black":   return Color.black;
                case "red":     return Color.red;
                case "green":   return Color.green;
                case "blue":    return Color.blue;
                case "white":   return Color.white;
                case "yellow":  return Color.yellow;
                case "cyan":    return Color.cyan;
                case "magenta": return Color.magenta;
                case "gray":    return Color.gray;
                case "grey":    return Color.grey;
                default:
                    //255,255,255,255
                    string[] colors = str.SplitParamsString();
                    // Missing components keep these defaults, so "255, 0, 0" gives opaque red with
                    // alpha 255.
                    byte[] setColor = new byte[]{0, 0, 0, 255};
                    for(int i = 0; i < colors.Length; i++)
                    {
                        // Each value must be in 0..255, or Convert.ToByte throws
                        // OverflowException. More than four tokens throws
                        // IndexOutOfRangeException.
                        setColor[i] = System.Convert.ToByte(colors[i]);
                    }
                    // The Color32 result is converted to Color by scaling each byte by 1/255.
                    return new Color32(setColor[0], setColor[1], setColor[2], setColor[3]);
            }
        }

        public static TextAnchor ParseAnchor(string str)
        {
            // Short codes and full names are matched without regard to case. Empty or unknown text
            // falls back to MiddleCenter.
            if(string.IsNullOrEmpty(str)) return TextAnchor.MiddleCenter;
            
            switch(str.ToLower())
            {
                case "lc": case "lowercenter":  return TextAnchor.LowerCenter;
                case "ll": case "lowerleft":    return TextAnchor.LowerLeft;
                case "lr": case "lowerright":   return TextAnchor.LowerRight;
                
                case "mc": case "middlecenter": return TextAnchor.MiddleCenter;
                case "ml": case "middleleft":   return TextAnchor.MiddleLeft;
                case "mr": case "middleright":  return TextAnchor.MiddleRight;
                
                case "uc": case "uppercenter":  return TextAnchor.UpperCenter;
                case "ul": case "upperleft":    return TextAnchor.UpperLeft;
                case "ur": case "upperright":   return TextAnchor.UpperRight;
                
                default: return TextAnchor.MiddleCenter;
            }
        }
        
        public static TextAlignment ParseAlignment(string str)
        {
            // Empty or unknown text falls back to Left.
            if(string.IsNullOrEmpty(str)) return TextAlignment.Left;
            
            switch(str.ToLower())
            {
                case "l": case "left":      return TextAlignment.Left;
                case "c": case "center":    return TextAlignment.Center;
                case "r": case "right":     return TextAlignment.Right;
                default: return TextAlignment.Left;
            }
        }

        /// <summary>
        /// Set sound params
        /// </summary>
        public static Hashtable ParsePauseSound(string paramString)
        {
            // Parses the whole string as pairs under "Params", the same as
            // ParseUnplugParticlesChild except for the key name.
            if (string.IsNullOrEmpty(paramString)) return null;

            Hashtable prms = new Hashtable();

            string[] prm = paramString.SplitParamsString();

            Hashtable hprms = iTween.Hash(prm.ParseParamsTween());
            prms.Add("Params", hprms);

            return prms;

        }
    }

    /// <summary>
    /// Расширение для работы с контролами на объектах.
    /// </summary>
    public static class BaseControlExtensions
    {
        /// <summary>
        /// A null object or one without a BaseControl is silently skipped.
        /// </summary>
        public static void ControlAlive(this GameObject go, bool enable)
        {
            if (go == null)
                return;

            BaseControl ctrl = go.GetComponent<BaseControl>();
            if (ctrl != null)
            {
                ctrl.ChangeAlive(enable);
            }
        }

        /// <summary>
        /// Returns null for a null object instead of throwing, so callers can chain it on possibly
        /// missing objects.
        /// </summary>
        public static T GetControl<T>(this GameObject go) where T: Component
        {
            T res = null;
            if(go != null)
            {
                res = go.GetComponent<T>();
            }
            return res;
        }
    }

    /// <summary>
    /// Settings for one frame animation. Create fills every field and derives corName, so it should
    /// be used instead of setting fields one by one.
    /// </summary>
    public class AnimParams
    {
        /// <summary>
        /// Время на показ одного кадра.
        /// </summary>
        public float frametime;

        /// <summary>
        /// Сдвиг по времени между сменами одного слоя.
        /// </summary>
        public float changetime;

        /// <summary>
        /// Имя анимации.
        /// </summary>
        public string animationName;

        /// <summary>
        /// Create lowercases this value, so it must be non-null when passed to Create.
        /// </summary>
        public string looptype;

        /// <summary>
        /// Список слоев - кадров анимации.
        /// </summary>
        public GameObject[] frames;

        /// <summary>
        /// Derived by Create from vertex and looptype; it is not a free input.
        /// </summary>
        public string corName;

        /// <summary>
        /// Если выставлен то после отработки текущего цикла - слоев, останавливает анимацию.
        /// </summary>
        public bool stop;

        /// <summary>
        /// Стоит ли использовать вершинную анимацию для перехода из одного слоя к другому.
        /// </summary>
        public bool vertex;

        public Vector2 randomPart;
        
        public Vector2 randomRange;

        /// <summary>
        /// Имя команды обратного вызова на сообщение об окончании анимации.
        /// </summary>
        public string callbackAction;

        /// <summary>
        /// Создает параметры для проигрывания анимации.
        /// </summary>
        /// <param name="animName">Имя анимации.</param>
        /// <param name="frametimeIn">Время показа одного кадра анимации.</param>
        /// <param name="changetimeIn">Время показа кадра, смещенного по времени от другого кадра.</param>
        /// <param name="framesIn">Список кадров анимации.</param>
        public static AnimParams Create(string animName, float frametimeIn, float changetimeIn, 
            string looptypeIn,
            bool vertexIn, Vector2 randomPartIn, Vector2 randomRangeIn, 
            GameObject[] framesIn, string callbackActionIn = "")
        {
            AnimParams p = new AnimParams();
            p.animationName = animName;
            p.frametime = frametimeIn;
            p.changetime = changetimeIn;
            p.frames = framesIn;
            // A new set of parameters always starts with stop cleared.
            p.stop = false;
            p.callbackAction = callbackActionIn;
            p.looptype = looptypeIn;
            p.vertex = vertexIn;
            p.randomPart = randomPartIn;
            p.randomRange = randomRangeIn;

            // The name is assembled from three parts: "AnimateFrames", then "Vertex" or
            // "Crossfade", then "PingPong", "Loop" or "Forward". This gives six possible names;
            // for example, vertex false with looptype "Loop" gives "AnimateFramesCrossfadeLoop".
            string coName = "AnimateFrames";
            if (p.vertex)
            {
                coName += "Vertex";
            }
            else
            {
                coName += "Crossfade";
            }

            // Loop type matching ignores case, and any unrecognised value, including empty,
            // selects Forward. A null looptype throws NullReferenceException here.
            string typeName = p.looptype.ToLower();

            switch (typeName)
            {
                case "pingpong":
                    coName += "PingPong";
                    break;
                case "loop":
                    coName += "Loop";
                    break;
                default:
                    coName += "Forward";
                    break;
            }

            p.corName = coName;

            return p;
        }

        /// <summary>
        /// Only drops the frame array reference; all other fields keep their values.
        /// </summary>
        public void Kill()
        {
            frames = null;
        }
    }

}
