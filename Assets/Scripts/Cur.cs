using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using ObteRia;

// Курсор игры: позиция мыши в мире, аппаратный курсор по имени (картинки Load/Cursors/<имя>.png через HardwareCursors),
// опция "свой курсор" (CONFIG/CustomCursor: выключена - всегда Default), объект на курсоре (предмет инвентаря, подсказка).
// Статический интерфейс; объект "Cur" в сцене (создается сам) водит прицепленный объект за мышью.
public class Cur : MonoBehaviour
{
	public enum Types
	{
		Default,
		Hand
	}

	private const string cursorsDir = "/Load/Cursors/";
	private const float penaltyTime = 3f; // сколько длится штраф за промах (ввод закрыт)

	private static List<string> _names;
	private static string _current = string.Empty;
	private static bool _custom = true;
	private static GameObject _plugged;
	private static Cur _instance;

	// известные формы курсора (имена файлов Load/Cursors/*.png); id формы в HardwareCursors = индекс + 1
	public static List<string> names
	{
		get
		{
			// The folder is scanned once, on first access, and the CustomCursor option is read at
			// the same moment.
			if (_names == null)
			{
				_names = new List<string>();
				string dir = PathUtils.GetAppPath() + cursorsDir;
				if (Directory.Exists(dir))
				{
					string[] files = Directory.GetFiles(dir, "*.png");
					// Ordinal sorting gives a fixed file order, so each name keeps the same
					// HardwareCursors id on every run.
					System.Array.Sort(files, System.StringComparer.Ordinal);
					foreach (string file in files)
					{
						_names.Add(Path.GetFileNameWithoutExtension(file));
						// Count after Add is the one-based id: the first file gets 1, matching
						// index + 1 in Apply.
						HardwareCursors.InitializeCursor(_names.Count, file.Replace('\\', '/'));
					}
				}
				// A missing CustomCursor key means custom cursors are on; a present key decides.
				_custom = !Reg.Cont("CONFIG", "CustomCursor") || Reg.Get<bool>("CONFIG", "CustomCursor");
			}
			return _names;
		}
	}

	// позиция мыши в мировых координатах
	public static Vector3 worldPos
	{
		get
		{
			return Scr.cam.ScreenToWorldPoint(Input.mousePosition);
		}
	}

	public static void Set(Types type)
	{
		Set(type.ToString());
	}

	// сменить форму курсора на названную (неизвестные имена не меняют курсор)
	public static void Set(string cursorName)
	{
		// Unknown names, such as "Penalty" when that file is absent, leave both the shown cursor
		// and _current unchanged.
		if (string.IsNullOrEmpty(cursorName) || !names.Contains(cursorName)) return;
		_current = cursorName;
		Apply();
	}

	// включить / выключить свои формы курсора
	public static void Custom(bool state)
	{
		_custom = state;
		Apply();
	}

	private static void Apply()
	{
		// With custom cursors off, Default is shown but _current still holds the chosen name, so
		// switching them back on restores it.
		string shown = _custom ? _current : Types.Default.ToString();
		int idx = names.IndexOf(shown);
		// If Default.png is absent, idx is -1 and the hardware cursor is left as it was.
		if (idx >= 0) HardwareCursors.SetCurrentCursor(idx + 1);
	}

	// штраф за промах в поиске предметов: ввод закрыт на penaltyTime, курсор "Penalty" (если есть)
	public static void Penalty()
	{
		GetInstance().StartCoroutine(GetInstance().PenaltyCor());
	}

	private IEnumerator PenaltyCor()
	{
		string before = _current;
		// Input closes before the wait and reopens after it, even if the Penalty cursor does not
		// exist.
		Msg.Call("StopInputAllow");
		Set("Penalty");
		yield return new WaitForSeconds(penaltyTime);
		// Restore only if nothing else changed the cursor during the penalty; a cursor set
		// meanwhile is kept.
		if (_current == "Penalty") Set(before);
		Msg.Call("StartInputAllow");
	}

	// прицепить объект к курсору (он ходит за мышью, сохраняя свой z)
	public static void PlugObject(GameObject go)
	{
		_plugged = go;
		// Move the object now, so it does not sit at its old place until the next Update.
		GetInstance().Follow();
	}

	// отцепить объект; destroy - уничтожить его
	public static void UnplugObject(bool destroy)
	{
		if (destroy && _plugged != null) Destroy(_plugged);
		_plugged = null;
	}

	// отдать прицепленный объект и отцепить (не уничтожая)
	public static GameObject GetObjectAndUnplug()
	{
		GameObject go = _plugged != null ? _plugged : null;
		_plugged = null;
		return go;
	}

	public static string GetPlugObjectName()
	{
		return _plugged != null ? _plugged.name : string.Empty;
	}

	public static void HidePluggedObject()
	{
		if (_plugged != null) _plugged.active = false;
	}

	public static void ShowPluggedObject()
	{
		if (_plugged != null) _plugged.active = true;
	}

	private static Cur GetInstance()
	{
		if (_instance == null)
		{
			_instance = new GameObject("Cur").AddComponent<Cur>();
		}
		return _instance;
	}

	private void Follow()
	{
		if (_plugged == null) return;
		Vector3 pos = worldPos;
		// The object keeps its own z, so its depth against the scene does not change while it
		// follows the mouse.
		_plugged.transform.position = new Vector3(pos.x, pos.y, _plugged.transform.position.z);
	}

	void Update()
	{
		Follow();
	}
}
