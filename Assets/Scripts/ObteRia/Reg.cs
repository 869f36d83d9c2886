/*
 * Keeps one static registry of named sections, each a Hashtable of items, stored in a single
 * top-level Hashtable. Init must run first to create the storage and fill the default SETTINGS,
 * CONFIG, PLAYER, COMMON and SHARED sections. Before that, most lookups fall into their catch and
 * return defaults, while GetSection throws. Sections are loaded from and saved to .plist files
 * through PList, and loading merges into the existing section. Typed reads unbox with a direct
 * cast, so the requested type must match the stored one. A separate SHARED area holds nested
 * per-section values and append-only lists, and SetPause passes the pause state on to the video
 * and sound managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ObteRia
{
    /// <summary>
    /// All members are static, so every caller reads and writes the same data whether or not any
    /// instance exists. Del's Destroy call resolves to UnityEngine.Object.Destroy through this base
    /// class.
    /// </summary>
    public class Reg : MonoBehaviour
    {
        /// <summary>
        /// Maps a section name to its Hashtable of items. It stays null until Init runs.
        /// </summary>
        static Hashtable _storage = null;
    
        /// <summary>
        /// Guards Init, so repeated calls keep the current data instead of rebuilding the defaults.
        /// </summary>
        public static bool isInitialized = false;
        /// <summary>
        /// Holds the last value passed to SetPause.
        /// </summary>
        public static bool isPause = false;
        public static void Init()
        {
            if(!isInitialized)
            {
                _storage = new Hashtable();
                Hashtable setting = new Hashtable();
                setting.Add("Debug", true);//режим отладки и вывода системных сообщений 
                setting.Add("Build", "0.00");//build version
                setting.Add("Language", "English");//язык
                setting.Add("Company", "ELVINEX Games");
                setting.Add("Game", "HOPA");
                setting.Add("MaxPlayers", 4);//максимум игроков для рекордов
                setting.Add("CursorSize", 64);
                setting.Add("Survey", true);//отображение окна опроса
                setting.Add("Extend", false);//код разработчика: функции тестовой недоделанной версии игры
                setting.Add("Limit", true);//код разработчика: принудительное ограничение для демо-версии

                _storage.Add("SETTINGS", setting);

                Hashtable config = new Hashtable();
                config.Add("CustomCursor", true);//my cursor
                config.Add("FullScreen", true);//полный экран
                // 0.7 is a double literal, so this is stored as a boxed double.
                // Get<double>("CONFIG", "SndEffect") returns 0.7, while Get<float> fails the
                // unboxing cast and yields 0.
                config.Add("SndEffect", 0.7);//громкость эффектов 0-1
                config.Add("SndMusic", 0.7);//громкость музыки 0-1

                _storage.Add("CONFIG", config);

                Hashtable playerInfo = new Hashtable();
                playerInfo.Add("ShowTips", true);//показывать подсказки изначально или нет
                playerInfo.Add("FirstRun", true);//первый запуск
                playerInfo.Add("Difficulty", 0);//сложность игры
                // Both money items are boxed floats (0.0f), so they must be read with Get<float>.
                // Get<double> or Get<int> would return 0.
                playerInfo.Add("Money", 0.0f);//деньги - заработанные в данный момент, использованные в магазине могут отниматься
                playerInfo.Add("MoneyCount", 0.0f);//количество заработанных за все время денег (для ачивментов)

                _storage.Add("PLAYER", playerInfo);//информационная переменная о игроке (настройки игры)

                Hashtable common = new Hashtable();
                common.Add("CheatMode", false);//код разработчика: режим разработчика

                _storage.Add("COMMON", common);

                Hashtable shared = new Hashtable();//шаред переменные - в ключе может суммироваться массив переменных с одним именем

                _storage.Add("SHARED", shared);

                isInitialized = true;
            }
        }

        // Загрузка конфигурации .plist
        public static string LoadConfig(string plist)
        {
            // Parses the file into a fresh table, then merges it into CONFIG through SetSection.
            // Keys present in the file override the defaults from Init, and keys missing from it
            // keep their current values. The merge runs whatever string PList.Load returns, and
            // that string is passed back unchanged.
            Hashtable ht = new Hashtable();
            string res = PList.Load(plist, ht);
            SetSection("CONFIG", ht);
            return res;
        }

        // Сохранение конфигурации .plist
        public static string SaveConfig(string plist)
        {
            string res;
            Hashtable ht = GetSection("CONFIG");

            // GetSection yields null both when CONFIG is absent and when its value is not a
            // Hashtable. In either case nothing is written and a message string is returned
            // instead.
            if (ht == null)
            {
                res = "Reg section [CONFIG] not found";
            }
            else
            {
                res = PList.Save(plist, ht, false);
            }
            
            return res;
        }

        // Загрузка секции .plist
        public static string Load(string section, string plist)
        {
            // Works like LoadConfig for any section name. If the section does not exist yet, the
            // filled table itself becomes that section.
            Hashtable ht = new Hashtable();
            string res = PList.Load(plist, ht);
            SetSection(section, ht);

            return res;
        }

        public static string Save(string section, string plist)
        {
            // The result is either PList.Save's own string or the not-found message built below.
            string res = "";
            Hashtable ht = GetSection(section);
            
            if (ht == null)
            {
                res = "Reg section [" + section + "] not found";
            }
            else
            {
                res = PList.Save(plist, ht, false);
            }

            return res;
        }

        //запрос конкретной переменной
        public static bool Cont(string section, string item)//возвращает значение, содержится ли предмет в хранилище с требуемым именем или нет
        {
            bool cont = false;

            // Any exception is caught and reported as false, including the null reference raised
            // when _storage is used before Init.
            try
            {
                if (_storage.Contains(section)) //имя определено в хранилище
                {
                    Hashtable hash = _storage[section] as Hashtable;

                    if ((hash != null) && (hash.Contains(item)))
                    {
                        cont = true;
                    }
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.Cont(" + section + ", " + item + ") error: " + e.Message);
                }
            }
            return cont;
        }

        /// <summary>
        /// Returns default(T) when the section or item is missing, when the section value is not a
        /// Hashtable, or when the cast fails. After Init, Get&lt;int&gt;("SETTINGS", "MaxPlayers")
        /// returns 4, but Get&lt;long&gt; on the same item returns 0, because a boxed int unboxes
        /// only to int.
        /// </summary>
        public static T Get<T>(string section, string item)//запросить значение параметра
        {
            T val = default(T);

            try
            {
                if (_storage.Contains(section)) //имя определено 
                {
                    Hashtable hash = _storage[section] as Hashtable;

                    if ((hash != null) && (hash.Contains(item)))
                    {
                        val = (T)hash[item];
                    }
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.Get(" + section + ", " + item + ") error: " + e.Message);
                }
            }

            return val;
        }

        // Получить секцию целиком - если нет, то null
        public static Hashtable GetSection(string section)
        {
            // There is no try/catch here, so a call before Init throws to the caller. A stored
            // value that is not a Hashtable also gives null. The returned table is the live
            // section, so changing it changes the registry.
            Hashtable val = null;

            if (_storage.Contains(section)) //имя определено 
            {
                val = _storage[section] as Hashtable;
            }

            return val;
        }

        public static bool GetCheatMode()
        {
            return Get<bool>("COMMON", "CheatMode");
        }

        /// <summary>
        /// EditMode is not among Init's COMMON defaults, so this returns false until SetEditMode
        /// stores a value.
        /// </summary>
        public static bool GetEditMode()
        {
            return Get<bool>("COMMON", "EditMode");
        }

        /// <summary>
        /// Reads a two-level path TEXTS → section → item. Init does not create TEXTS, so the result
        /// stays string.Empty until a TEXTS section holding nested tables is stored, for example
        /// through SetSection.
        /// </summary>
        public static string GetText(string section, string item)//запросить значение параметра
        {
            string val = string.Empty;

            try
            {
                if (_storage.Contains("TEXTS")) //имя определено 
                {
                    Hashtable hash = _storage["TEXTS"] as Hashtable;

                    if (hash != null)
                    {
                        if (hash.Contains(section)) //имя определено 
                        {
                            Hashtable sec = hash[section] as Hashtable;

                            if ((sec != null) && (sec.Contains(item)))
                            {
                                // The as-cast turns a non-string value into null, so callers can
                                // get null here rather than string.Empty.
                                val = sec[item] as string;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.GetText(" + section + ", " + item + ") error: " + e.Message);
                }
            }

            return val;
        }

        //расшаренные переменные
        public static void SetShared<T>(string section, string item, T val)
        {
            // Creates SHARED and then the named section on demand. If either currently holds
            // something other than a Hashtable, it is replaced with a new empty table and the old
            // value is discarded.
            try
            {
                if (!_storage.Contains("SHARED")) //имя не определено 
                {
                    _storage.Add("SHARED", new Hashtable());
                }

                Hashtable shared = _storage["SHARED"] as Hashtable;

                if (shared == null)
                {
                    shared = new Hashtable();
                    _storage["SHARED"] = shared;
                }

                if (!shared.Contains(section)) //имя не определено 
                {
                    shared.Add(section, new Hashtable());
                }

                Hashtable sec = shared[section] as Hashtable;

                if (sec == null)
                {
                    sec = new Hashtable();
                    shared[section] = sec;
                }

                // Overwrites an existing item or adds a new one, so repeated calls with the same
                // item never hit Hashtable.Add's duplicate-key error.
                if (sec.Contains(item))
                {
                    sec[item] = val;
                }
                else
                {
                    sec.Add(item, val);
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.SetShared(" + section + ", " + item + ", " + val.ToString() + ") error: " + e.Message);
                }
            }

        } // установка или изменение значения параметра
        
        /// <summary>
        /// Appends val to an ArrayList under arrayName and creates the list on the first call.
        /// Values accumulate in call order, duplicates included: three calls with 1, 2, 2 leave [1,
        /// 2, 2]. A non-ArrayList value already under that name is replaced by a new empty list
        /// before the append.
        /// </summary>
        public static void SetSharedToArray<T>(string section, string arrayName, T val)
        {
            try
            {
                if (!_storage.Contains("SHARED")) //имя не определено 
                {
                    _storage.Add("SHARED", new Hashtable());
                }

                Hashtable shared = _storage["SHARED"] as Hashtable;

                if (shared == null)
                {
                    shared = new Hashtable();
                    _storage["SHARED"] = shared;
                }

                if (!shared.Contains(section)) //имя не определено 
                {
                    shared.Add(section, new Hashtable());
                }

                Hashtable sec = shared[section] as Hashtable;

                if (sec == null)
                {
                    sec = new Hashtable();
                    shared[section] = sec;
                }

                if (!sec.Contains(arrayName)) //имя не определено 
                {
                    sec.Add(arrayName, new ArrayList());
                }

                ArrayList array = sec[arrayName] as ArrayList;

                if (array == null)
                {
                    array = new ArrayList();
                    sec[arrayName] = array;
                }

                array.Add(val);
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.SetSharedToArray(" + section + ", " + arrayName + ", " + val.ToString() + ") error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Reading has side effects: a missing SHARED table or section is created empty, so merely
        /// querying a section makes GetSharedSection return an empty table for it afterwards. The
        /// unboxing rules are the same as in Get.
        /// </summary>
        public static T GetShared<T>(string section, string item)//запросить значение параметра с глобальным шаред доступом
        {
            T val = default(T); // если не задавать значение параметра, значит false, 0 или null

            try
            {
                if (!_storage.Contains("SHARED")) //имя не определено 
                {
                    _storage.Add("SHARED", new Hashtable());
                }

                Hashtable shared = _storage["SHARED"] as Hashtable;

                if (shared == null)
                {
                    shared = new Hashtable();
                    _storage["SHARED"] = shared;
                }

                if (!shared.Contains(section)) //имя не определено 
                {
                    shared.Add(section, new Hashtable());
                }

                Hashtable sec = shared[section] as Hashtable;

                if (sec == null)
                {
                    sec = new Hashtable();
                    shared[section] = sec;
                }

                if (sec.Contains(item)) //имя определено 
                {
                    val = (T)sec[item];
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.GetShared(" + section + ", " + item + ") error: " + e.Message);
                }
            }

            return val;
        }

        // Получить секцию целиком - если нет, то null
        public static Hashtable GetSharedSection(string section)
        {
            // Creates SHARED if needed but never the section. It returns null for an absent
            // section or for a section value that is not a Hashtable.
            Hashtable val = null;

            try
            {
                if (!_storage.Contains("SHARED")) //имя не определено 
                {
                    _storage.Add("SHARED", new Hashtable());
                }

                Hashtable shared = _storage["SHARED"] as Hashtable;

                if (shared == null)
                {
                    shared = new Hashtable();
                    _storage["SHARED"] = shared;
                }

                if (shared.Contains(section)) //имя определено 
                {
                    val = shared[section] as Hashtable;
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.GetSharedSection(" + section + ") error: " + e.Message);
                }
            }

            return val;
        }

        /// <summary>
        /// Unlike the other shared methods it creates nothing: it returns at the first level that
        /// is missing or not a Hashtable. A missing item is silently ignored.
        /// </summary>
        public static void DelShared<T>(string section, string item)//удалить единичный параметр
        {
            try
            {
                if (!_storage.Contains("SHARED")) //имя не определено 
                {
                    return;
                }

                Hashtable shared = _storage["SHARED"] as Hashtable;

                if (shared == null)
                {
                    return;
                }

                if (!shared.Contains(section)) //имя не определено 
                {
                    return;
                }

                Hashtable sec = shared[section] as Hashtable;

                if (sec == null)
                {
                    return;
                }

                if (sec.Contains(item)) //имя определено 
                {
                    sec.Remove(item);
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.DelShared(" + section + ", " + item + ") error: " + e.Message);
                }
            }
        }

        //установка или изменение значения параметра - Set(Section, Key, Value)
        public static void Set<T>(string section, string item, T val)
        {
            // Creates the section if it is missing, and swaps a non-Hashtable section value for an
            // empty table before writing. Unlike SetShared, this writes into the top-level
            // sections such as CONFIG or COMMON.
            try
            {
                if (!_storage.Contains(section)) //имя не определено 
                {
                    _storage.Add(section, new Hashtable());
                }

                Hashtable hash = _storage[section] as Hashtable;

                if (hash == null)
                {
                    hash = new Hashtable();
                    _storage[section] = hash;
                }

                if (hash.Contains(item))
                {
                    hash[item] = val;
                }
                else
                {
                    hash.Add(item, val);
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.Set(" + section + ", " + item + ", " + val.ToString() + ") error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Merges rather than replaces. When the section already holds a Hashtable, each key in val
        /// overwrites or is added to it, and keys not in val stay. When the section is absent or
        /// not a Hashtable, val itself is stored, so later edits through that same reference show
        /// up in the registry.
        /// </summary>
        public static void SetSection(string section, Hashtable val)
        {
            try
            {
                if (_storage.Contains(section))
                {
                    Hashtable hash = _storage[section] as Hashtable;

                    if (hash != null)
                    {
                        foreach (var v in val.Keys)
                        {
                            if (hash.Contains(v))
                            {
                                hash[v] = val[v];
                            }
                            else
                            {
                                hash.Add(v, val[v]);
                            }
                        }
                    }
                    else
                    {
                        _storage[section] = val;
                    }
                }
                else
                {
                    _storage.Add(section, val);
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.SetSection(" + section + ", " + val.ToString() + ") error: " + e.Message);
                }
            }
        }

        // Установка напрямую без проверок
        public static void SetSectionUnsafe(string section, Hashtable val)
        {
            // Replaces rather than merges. The old section is cleared with ClearRecursive and
            // removed, then val is added, so keys absent from val are gone afterwards.
            try
            {
                if (_storage.Contains(section))
                {
                    Hashtable sec = _storage[section] as Hashtable;
                    sec.ClearRecursive();
                    _storage.Remove(section);
                }

                _storage.Add(section, val);
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.SetSectionUnsafe(" + section + ", " + val.ToString() + ") error: " + e.Message);
                }
            }
        }

        public static void SetCheatMode(bool mode)
        {
            Set("COMMON", "CheatMode", mode);
        }

        public static void SetEditMode(bool mode)
        {
            Set("COMMON", "EditMode", mode);
        }

        public static void Del(string section, string item)//удалить единичный параметр
        {
            try
            {
                // Indexing a Hashtable with a missing key returns null, so an unknown section
                // makes this call do nothing.
                Hashtable hash = _storage[section] as Hashtable;

                if ((hash != null) && (hash.Contains(item))) //имя определено 
                {
                    // A value that is a UnityEngine.Object is destroyed before its key is removed,
                    // so deleting an item that holds a Unity object also destroys that object.
                    Destroy(hash[item] as UnityEngine.Object);
                    hash.Remove(item);
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.Del(" + section + ", " + item + ") error: " + e.Message);
                }
            }
        }

        //удалить все параметры из секции
        public static void DelSection(string section)
        {
            try
            {
                // Removes every item through Del, so any Unity objects among the values are
                // destroyed, and then removes the section itself from _storage.
                Hashtable hash = _storage[section] as Hashtable;

                if (hash != null)
                {
                    // Keys are copied to an array first because Del removes entries, and removing
                    // from a Hashtable while enumerating its Keys throws.
                    string[] keys = new string[hash.Count];
                    // CopyTo into a string array needs every key to be a string. Any other key
                    // type makes it throw, the catch logs the error, and the section stays in
                    // place.
                    hash.Keys.CopyTo(keys, 0);

                    foreach(string key in keys)
                    {
                        Del(section, key);
                    }

                    hash.Clear();
                    keys = null;
                    _storage.Remove(section);
                }
            }
            catch (Exception e)
            {
                if (Stat.isDebug)
                {
                    Debug.LogError("Reg.DelSection(" + section + ") error: " + e.Message);
                }
            }
        }

        // Пауза системы
        public static void SetPause(bool pause = true)
        {
            // Pauses or resumes video first, then sound, and only then records the state. Passing
            // false resumes both.
            VideoMgr.PauseVideo(pause);
            SoundMgr.PauseSound(pause);

            isPause = pause;
        }
        
        /// <summary>
        /// Returns "English" after Init unless the Language item is changed, for example by
        /// Load("SETTINGS", ...) merging a file in.
        /// </summary>
        public static string GetLang() { return Get<string>("SETTINGS", "Language"); }

        public static string GetGame() { return Get<string>("SETTINGS", "Game"); }

        public static float lastTimeUnload = 0;
    }
}
