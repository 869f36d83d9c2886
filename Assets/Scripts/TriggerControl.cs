/*
 * Runs a configurable trigger. It reads a logic method name, a table of inputs, an output count
 * and a save flag from the control's config, and it re-evaluates each time an input is set. Set
 * stores a value for a known input and calls Check. Check finds a public method of TriggerControl
 * by the logic name and invokes it. And, SumInt and Switch each combine the inputs and report the
 * result through CallActionFor under the control's own name. With Save on, their state is written
 * back into the config and persisted through SaveConfig.
 */
using ObteRia;
using UnityEngine;
using System;
using System.Collections;
using System.Reflection;

/// <summary>
/// Trigger interface control.
/// </summary>
public class TriggerControl : MasterInterfaceControl
{
    // logic text
    private string _logic;

    // Входящий запрос
    private Hashtable _inHash;

    // save count, may be reset
    private bool _save;

    // Выходные позиции switch
    private int _outCount;




    protected override void ParseConfig()
    {
        base.ParseConfig();

        // Get logic
        _logic = iConfig.Get<string>("Logic", null);
        if (string.IsNullOrEmpty(_logic) && Stat.isDebug)
        {
            Debug.LogWarning("Trigger " + iName + " error: not defined logic");
        }

        string inTween = iConfig.Get<string>("In", null);
        // The keys of this parsed table are the only input names that Set accepts.
        _inHash = inTween.ParseTween();

        _outCount = 0;
        if (iConfig.Contains("OutCount"))
        {
            _outCount = (int)iConfig["OutCount"];
        }

        // Первоначально сбрасываем, если сброса нет
        _save = false;
        if (iConfig.Contains("Save"))
        {
            _save = (bool)iConfig["Save"];
        }
        else
        {
            // When the key is absent, the default false is written back so the config always holds
            // an explicit Save entry.
            iConfig.Add("Save", _save);
        }
    }





    /// <summary>
    /// An unknown input name only logs a warning and triggers nothing. A known name replaces its
    /// value and runs Check at once, so every accepted Set leads to one evaluation.
    /// </summary>
    public void Set(string inName, object val)
    {
        // Set new val
        if (!_inHash.Contains(inName))
        {
            if (Stat.isDebug)
            {
                Debug.LogWarning("Trigger " + iName + " error: not defined input " + inName);
            }
            return;
        }

        _inHash[inName] = val;

        Check();
    }


    /// <summary>
    /// Check logic.
    /// </summary>
    public void Check()
    {
        if (!string.IsNullOrEmpty(_logic))
        {
            Type mType = typeof(TriggerControl);
            // The lookup matches a public method by its exact name, so Logic must be spelled like
            // And, SumInt or Switch. A null result falls through to the warning below.
            MethodInfo mi = mType.GetMethod(_logic);
            if (mi != null)
            {
                // Здесь вызывается метод And, SumInt или Switch
                try
                {
                    // The call passes no arguments, so the target must take no parameters.
                    // Anything the logic method throws is caught here and logged only in debug
                    // mode.
                    mi.Invoke(this, null);
                }
                catch (Exception e)
                {
                    if (Stat.isDebug)
                    {
                        Debug.LogError("Not invoked trigger logic: " + _logic + ", CTRL: " + iName + ", WND: " + GetWindowControl().iName + ", ERR: " + e.Message);
                    }
                }
            }
            else if (Stat.isDebug)
            {
                Debug.LogWarning("Trigger " + iName + " error: not found logic [" + _logic + "]");
            }

        }
    }


    /// <summary>
    /// Вычисляет выходной параметр в зависимости от И (и:и, и:л, л:л).
    /// </summary>
    public void And()
    {
        if (_inHash != null && _inHash.Count > 0)
        {
            // Check interface enabled and control interavite
            if (interfaceEnabled && interfaceInteractive)
            {
                bool val = false;

                bool first = true;

                // Each value is cast to bool, so a non-bool input throws, and Check catches that.
                // The first value seeds the result. For example, inputs true, true, false give
                // false, and the action "False" is raised.
                foreach (bool test in _inHash.Values)
                {
                    if (first)
                    {
                        val = test;
                        first = false;
                    }
                    else
                    {
                        val = val && test;
                    }
                }

                if (val)
                {
                    CallActionFor(iName, "True");
                }
                else
                {
                    CallActionFor(iName, "False");
                }

            }


            // Inputs are saved even while the interface is disabled or not interactive, so the
            // stored "In" always reflects the latest values.
            if (_save)
            {
                // Сохраняем последние значения
                string parTween = _inHash.ToTweenString();
                iConfig.AddEx("In", parTween);
                SaveConfig();
            }
        }

    }


    /// <summary>
    /// Вычисляет сумму входных параметров.
    /// </summary>
    public void SumInt()
    {
        if (_inHash != null && _inHash.Count > 0)
        {
            // Check interface enabled and control interavite
            if (interfaceEnabled && interfaceInteractive)
            {
                int val = 0;

                bool first = true;

                int cnt;
                string type;
                object fromObj;
                foreach (string iNames in _inHash.Keys)
                {
                    fromObj = _inHash[iNames];
                    type = fromObj.GetType().ToString();

                    // Values are dispatched by runtime type name. Floats are truncated toward
                    // zero, and any other type counts as 0 with an unconditional warning. For
                    // example, "3", 2.9f and 4 sum to 3 + 2 + 4 = 9, which raises the action "9".
                    switch (type)
                    {
                        case "System.String": { cnt = ((string)fromObj).ParseInt(); break; }
                        case "System.Single": { cnt = (int)(float)fromObj; break; }
                        case "System.Int32": { cnt = (int)fromObj; break; }
                        default: { Debug.LogWarning("SumInt. Not supported value type [" + type + "] for input " + iNames); cnt = 0; break; }
                    }

                    if (first)
                    {
                        val = cnt;
                        first = false;
                    }
                    else
                    {
                        val += cnt;
                    }
                }

                string cur = val.ToIntString();

                CallActionFor(iName, cur);
            }


            if (_save)
            {
                // Сохраняем последние значения
                string parTween = _inHash.ToTweenString();
                iConfig.AddEx("In", parTween);
                SaveConfig();
            }

        }
    }


    /// <summary>
    /// Переключает выходной параметр.
    /// </summary>
    public void Switch()
    {
        if (_inHash != null && _inHash.Count > 0)
        {
            // This is null when "Saved" is missing or is not a Hashtable.
            Hashtable savedHash = iConfig["Saved"] as Hashtable;

            int curCount = 0;

            // Check interface enabled and control interavite
            if (interfaceEnabled && interfaceInteractive)
            {
                if (savedHash == null)
                {
                    savedHash = new Hashtable();
                    iConfig.AddEx("Saved", savedHash);
                }

                // Получаем "последний" активный для накладывания "новых"
                if (_save)
                {
                    if (savedHash.Contains("Count"))
                    {
                        curCount = (int)savedHash["Count"];
                    }
                }

                // Накладываем изменение
                int cur = 0;
                int cnt;
                // Every input value is cast to string, so a non-string input throws.
                foreach (string value in _inHash.Values)
                {
                    cnt = value.ParseInt();
                    cur = cur + cnt;
                }
                // With Save on, the step is added to the stored count; otherwise counting starts
                // from 0.
                curCount = curCount + cur;

                // Если ноль, то первоначальное значение
                if (curCount == 0) curCount = 1;

                // Корректируем значение (пересчитываем значения переполнения)
                if (curCount > _outCount)
                {
                    // The wrap is applied once. For example, with OutCount 3, a saved 3 plus a
                    // step "1" gives 4, which becomes 1; a saved 1 plus "-2" gives -1, which
                    // becomes 2.
                    curCount = curCount - _outCount;
                }
                else if (curCount < 1)
                {
                    curCount = _outCount + curCount;
                }


                string tcur = curCount.ToIntString();
                CallActionFor(iName, tcur);
            }


            // The enabled and interactive check is repeated because savedHash is only guaranteed
            // to exist, and curCount only computed, inside that earlier block.
            if (_save && interfaceEnabled && interfaceInteractive)
            {
                // Сохраняем последние значения
                savedHash.AddEx("Count", curCount);
                SaveConfig();
            }
        }
    }


}
