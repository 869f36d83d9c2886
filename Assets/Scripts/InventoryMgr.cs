/*
 * Keeps an inventory of named objects in registry sections, each holding an Enable table of owned
 * objects, a Disable table of removed ones and a running OrderNumber counter. GetInstance creates
 * the single component on its own GameObject and must run before the methods that read _instance,
 * since those take the current or all-objects section name from it. PutObject and DisableObject
 * move entries between the two tables, while the list methods return Enable keys sorted by each
 * entry's OrderNumber. Cheat messages switch the current section to the all-objects one and load
 * or drop it. Most changes end with ObteRia.Plr.SaveObjects.
 */
using ObteRia; using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InventoryMgr : MonoBehaviour
{
  private static GameObject _containerGO;
  private static InventoryMgr _instance;
  /// <summary>
  /// Section name read by the list and Contains methods; it is upper-cased when used as a registry
  /// key and holds either "Objects" or the value of objectsAllFile.
  /// </summary>
  public string currObjectsFile;
  /// <summary>
  /// Set in GetInstance to "ObjectsAll", with "Survey" appended when the SETTINGS/Survey flag is
  /// true, giving "ObjectsAllSurvey".
  /// </summary>
  public string objectsAllFile;

#region cheats

  /// <summary>
  /// Subscribing here and unsubscribing in OnDisable means a disabled manager stops reacting to
  /// cheat messages.
  /// </summary>
  private void OnEnable ()
  {
    ObteRia.Msg.AddListener("CheatsEnable", CheatsEnable);
    ObteRia.Msg.AddListener("CheatsDisable", CheatsDisable);
  }

  private void OnDisable ()
  {
    ObteRia.Msg.RemoveListener("CheatsEnable", CheatsEnable);
    ObteRia.Msg.RemoveListener("CheatsDisable", CheatsDisable);
  }

  /// <summary>
  /// The current section is pointed at the all-objects file before loading, so LoadCheatsObjects
  /// reads that file into the section named by its upper-cased name; a drawing console then redraws
  /// its inventory.
  /// </summary>
  private void CheatsEnable ()
  {
    _instance.currObjectsFile = _instance.objectsAllFile;
    LoadCheatsObjects();

    ConsoleType consoleType = ObteRia.Reg.Get<ConsoleType>("COMMON", "ConsoleType");
    if (consoleType == ConsoleType.cDrawing)
    {
      ObteRia.BaseWindowControl.CallToWindow("InventoryMgr", "Console", "DrawInventory", null);
    }
  }

  /// <summary>
  /// Order matters: the all-objects section is deleted while currObjectsFile still names it, and
  /// only afterwards does the current name return to "Objects".
  /// </summary>
  private void CheatsDisable ()
  {
    UnloadCheatsObjects();
    _instance.currObjectsFile = "Objects";

    ConsoleType consoleType = ObteRia.Reg.Get<ConsoleType>("COMMON", "ConsoleType");
    if (consoleType == ConsoleType.cDrawing)
    {
      ObteRia.BaseWindowControl.CallToWindow("InventoryMgr", "Console", "DrawInventory", null);
    }
  }

  private static bool LoadCheatsObjects ()
  {
    // The section key is the upper-cased name, matching GetEnableHash and the other lookups, while
    // the URL is built from the name as written; a non-empty returned string counts as failure.
    string err = ObteRia.Reg.Load(_instance.currObjectsFile.ToUpper(), ObteRia.PList.Url(_instance.currObjectsFile));
    if (!string.IsNullOrEmpty(err))
    {
      if (ObteRia.Stat.isDebug)
      {
        Debug.LogError("Error load standart " + _instance.currObjectsFile + " table: " + err);
      }
      return false;
    }
    return true;
  }

  private static bool UnloadCheatsObjects ()
  {
    ObteRia.Reg.DelSection(_instance.currObjectsFile.ToUpper());
    return true;
  }
#endregion

  /// <summary>
  /// Lazy singleton: the first call builds a GameObject, attaches the component and sets both
  /// section names, and later calls return the stored component.
  /// </summary>
  public static InventoryMgr GetInstance ()
  {
    if (_instance == null)
    {
      _containerGO = new GameObject("InventoryMgr");
      _instance = _containerGO.Plug<InventoryMgr>();

      _instance.currObjectsFile = "Objects";
      _instance.objectsAllFile = "ObjectsAll";
      if (ObteRia.Reg.Get<bool>("SETTINGS", "Survey"))
      {
        _instance.objectsAllFile += "Survey";
      }
      if (ObteRia.Stat.isDebug) Debug.Log("Set file for all objects in cheats: " + _instance.objectsAllFile);

      ObteRia.BaseWindowControl.GetActionFromShared("FoundedItemsList", true);
    }

    return _instance;
  }

  /// <summary>
  /// A disabled entry is revived with its stored data: a missing OneShot becomes true, a missing or
  /// non-positive UseCount becomes 1 (for example 0 comes back as 1), and it gets a fresh
  /// OrderNumber so it sorts after earlier entries before moving back to Enable. Any other name
  /// gets a new standard entry.
  /// </summary>
  public static void PutObject (string objectName)
  {
    Hashtable inventoryEnable = GetEnableHash("Objects");
    Hashtable inventoryDisable = GetDisableHash("Objects");

    if (inventoryDisable.Contains(objectName))
    {
      // An entry that is not a Hashtable is left in Disable unchanged.
      Hashtable objH = inventoryDisable[objectName] as Hashtable;
      if (objH != null)
      {
        if (!objH.Contains("OneShot"))
        {
          objH.Add("OneShot", true);
        }
        if (!objH.Contains("UseCount"))
        {
          objH.Add("UseCount", 1);
        }
        else if ((int)objH["UseCount"] <= 0)
        {
          objH["UseCount"] = 1;
        }

        objH.AddEx("OrderNumber", GetOrderNumber("Objects"));
        inventoryEnable.AddEx(objectName, objH);
        inventoryDisable.Remove(objectName);
      }
    }
    else
    {
      inventoryEnable.AddEx(objectName, CreateStandartObject());
    }

    ObteRia.Plr.SaveObjects();
  }

  /// <summary>
  /// Entries without an OrderNumber take the next number from the section counter and are saved
  /// once after the loop; only the inner entry tables are written while the Enable keys are
  /// enumerated. Keys are then sorted ascending, so numbers 3, 1, 2 yield the keys in the order 1,
  /// 2, 3.
  /// </summary>
  public static List<string> GetObjectList ()
  {
    List<string> lst = new List<string>();
    Hashtable inventory = GetEnableHash(_instance.currObjectsFile);

    List<KeyValuePair<string, int>> slst = new List<KeyValuePair<string, int>>();
    int orderNumber;
    Hashtable objH;

    bool isChanges = false;
    foreach (string key in inventory.Keys)
    {
      objH = (Hashtable)inventory[key];
      if (!objH.Contains("OrderNumber"))
      {
        objH["OrderNumber"] = GetOrderNumber(_instance.currObjectsFile);
        isChanges = true;
      }
      orderNumber = (int)objH["OrderNumber"];

      slst.Add(new KeyValuePair<string, int>(key, orderNumber));
    }

    if (isChanges)
    {
      ObteRia.Plr.SaveObjects();
    }

    slst.Sort((firstPair, nextPair) =>
            {
              return firstPair.Value.CompareTo(nextPair.Value);
            }
    );
    foreach (KeyValuePair<string, int> item in slst)
    {
      lst.Add(item.Key);
    }

    return lst;
  }

  /// <summary>
  /// Works the same way as GetObjectList but over the all-objects section, numbering with that
  /// section's own counter.
  /// </summary>
  public static List<string> GetAllObjectList ()
  {
    List<string> lst = new List<string>();
    Hashtable inventory = GetEnableHash(_instance.objectsAllFile);

    List<KeyValuePair<string, int>> slst = new List<KeyValuePair<string, int>>();
    int orderNumber;
    Hashtable objH;

    bool isChanges = false;
    foreach (string key in inventory.Keys)
    {
      objH = (Hashtable)inventory[key];
      if (!objH.Contains("OrderNumber"))
      {
        objH["OrderNumber"] = GetOrderNumber(_instance.objectsAllFile);
        isChanges = true;
      }
      orderNumber = (int)objH["OrderNumber"];

      slst.Add(new KeyValuePair<string, int>(key, orderNumber));
    }

    if (isChanges)
    {
      ObteRia.Plr.SaveObjects();
    }

    slst.Sort((firstPair, nextPair) =>
            {
              return firstPair.Value.CompareTo(nextPair.Value);
            }
    );
    foreach (KeyValuePair<string, int> item in slst)
    {
      lst.Add(item.Key);
    }

    return lst;
  }

  /// <summary>
  /// Looks in the Enable table first. A missing entry counts as one-shot (true), except in cheat
  /// mode, where the Disable table is checked next and its OneShot flag is used if the entry is
  /// found there.
  /// </summary>
  public static bool GetObjectOneShot (string objectName)
  {
    Hashtable inventory = GetEnableHash("Objects");
    Hashtable objH = (Hashtable)inventory[objectName];
    if (objH == null)
    {
      var isCheatMode = ObteRia.Reg.GetCheatMode();
      if (isCheatMode)
      {
        inventory = GetDisableHash("Objects");
        objH = (Hashtable)inventory[objectName];
        if (objH == null)
        {
          return true;
        }

        return (bool)objH["OneShot"];
      }

      return true;
    }
    return (bool)objH["OneShot"];
  }

  /// <summary>
  /// Each call consumes one use: it decrements UseCount, saves and returns the new value, so 2
  /// becomes 1. An absent entry returns 0 with no change. The count can fall below zero, and
  /// PutObject resets such counts to 1.
  /// </summary>
  public static int GetObjectUseCount (string objectName)
  {
    Hashtable inventory = GetEnableHash("Objects");
    Hashtable objH = (Hashtable)inventory[objectName];
    if (objH == null)
    {
      return 0;
    }

    int useCount = (int)objH["UseCount"] - 1;
    objH["UseCount"] = useCount;

    ObteRia.Plr.SaveObjects();

    return useCount;
  }

  /// <summary>
  /// Moves the entry table itself to Disable, keeping UseCount, OneShot and OrderNumber so that
  /// PutObject can restore them; unknown names change nothing and trigger no save.
  /// </summary>
  public static void DisableObject (string objectName)
  {
    Hashtable inventoryEnable = GetEnableHash("Objects");
    if (inventoryEnable.Contains(objectName))
    {
      Hashtable objH = (Hashtable)inventoryEnable[objectName];
      inventoryEnable.Remove(objectName);
      Hashtable inventoryDisable = GetDisableHash("Objects");
      inventoryDisable.AddEx(objectName, objH);

      ObteRia.Plr.SaveObjects();
    }
  }

  /// <summary>
  /// True only when every listed name is an Enable key; an empty list gives true.
  /// </summary>
  public static bool Contains (List<string> checkObjects)
  {
    Hashtable inventory = GetEnableHash(_instance.currObjectsFile);
    var keys = new string[inventory.Count];
    inventory.Keys.CopyTo(keys, 0);
    var invArray = new List<string>(keys);

    foreach (var item in checkObjects)
    {
      if (!invArray.Contains(item))
      {
        return false;
      }
    }

    return true;
  }

  public static bool Contains (string checkObject)
  {
    Hashtable inventory = GetEnableHash(_instance.currObjectsFile);
    if (inventory != null && inventory.Contains(checkObject))
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// True only when none of the listed names is an Enable key; an empty list gives true.
  /// </summary>
  public static bool NoContains (List<string> checkObjects)
  {
    Hashtable inventory = GetEnableHash(_instance.currObjectsFile);
    var keys = new string[inventory.Count];
    inventory.Keys.CopyTo(keys, 0);
    var invArray = new List<string> (keys);

    foreach (string item in checkObjects)
    {
      if (invArray.Contains(item))
      {
        return false;
      }
    }

    return true;
  }

  private static Hashtable CreateStandartObject ()
  {
    return CreateObject(1, true);
  }

  /// <summary>
  /// A use count of exactly 1 forces OneShot to true whatever was passed; the order number comes
  /// from the "Objects" counter.
  /// </summary>
  private static Hashtable CreateObject (int useCount, bool oneShot)
  {
    Hashtable objH = new Hashtable();

    objH.Add("UseCount", useCount);

    if (useCount == 1)
    {
      oneShot = true;
    }
    objH.Add("OneShot", oneShot);

    objH.Add("OrderNumber", GetOrderNumber("Objects"));

    return objH;
  }

  /// <summary>
  /// Creates the Enable table on first access, so callers get back a table they can write into.
  /// </summary>
  private static Hashtable GetEnableHash (string objectsFile)
  {
    Hashtable instorySection = ObteRia.Reg.GetSection(objectsFile.ToUpper());
    if (!instorySection.Contains("Enable"))
    {
      instorySection.Add("Enable", new Hashtable());
    }

    return (Hashtable)instorySection["Enable"];
  }

  /// <summary>
  /// Pre-increments the per-section counter stored beside Enable and Disable, so the first number
  /// issued is 1, then 2, and so on; each call uses up one number.
  /// </summary>
  private static int GetOrderNumber(string objectsFile)
  {
    Hashtable instorySection = ObteRia.Reg.GetSection(objectsFile.ToUpper());
    if (!instorySection.Contains("OrderNumber"))
    {
      instorySection.Add("OrderNumber", 0);
    }

    int num = (int)instorySection["OrderNumber"] + 1;
    instorySection["OrderNumber"] = num;

    return num;
  }

  /// <summary>
  /// Overwrites the section counter, so the next GetOrderNumber returns num + 1.
  /// </summary>
  private static void SetOrderNumber(string objectsFile, int num)
  {
    Hashtable instorySection = ObteRia.Reg.GetSection(objectsFile.ToUpper());
    if (!instorySection.Contains("OrderNumber"))
    {
      instorySection.Add("OrderNumber", num);
    }
    else
    {
      instorySection["OrderNumber"] = num;
    }
  }

  /// <summary>
  /// Counterpart of GetEnableHash for the Disable table, which is also created on first access.
  /// </summary>
  private static Hashtable GetDisableHash (string objectsFile)
  {
    Hashtable instorySection = ObteRia.Reg.GetSection(objectsFile.ToUpper());
    if (!instorySection.Contains("Disable"))
    {
      instorySection.Add("Disable", new Hashtable());
    }

    return (Hashtable)instorySection["Disable"];
  }
}
