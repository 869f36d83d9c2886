/*
 * Drives a game map window that has three child maps ("map1".."map3") and one MapInterfaceControl
 * per location. Each location control comes from an interface control named "Loc_<short name>" and
 * is keyed by that short name. SetFromConfig refreshes every location control against the first
 * hint, updates the secrets counter, shows the map holding the current gameplay location, and
 * makes that location the only active one. SetMap applies a parameter hash that can switch the
 * shown map and change one location's state and active flag, then saves the window config. Maps
 * are switched by position: the shown map sits at the local origin, the others at hidePos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
// Available Actions: 
//  __ - SetMap;

public class GameMapActions : MonoBehaviour {
	
	private BaseWindowControl windowControl;
    /// <summary>
    /// Fixed at three; Awake fills index i with the child "map" + (i+1), and SetActiveMap loops
    /// over exactly these three.
    /// </summary>
    private GameObject[] maps = new GameObject[3];
    private GameObject textSecretCounter;
    /// <summary>
    /// Keys are location names with the "Loc_" prefix removed, for example "Loc_Tower" becomes
    /// "Tower". Both SetActiveMap and SetPointer look up the current gameplay window this way.
    /// </summary>
    private Dictionary<string, MapInterfaceControl> ctrls = new Dictionary<string, MapInterfaceControl>();
    /// <summary>
    /// Off-screen local position used to hide every map except the active one.
    /// </summary>
    private Vector3 hidePos = new Vector3(0f, 1000f, 0f);
    /// <summary>
    /// Total shown as the right side of the secrets counter.
    /// </summary>
    private int maxSecrets = 20;
    private WindowMgr _wndMgr;
	
	#region Subscribes to Message events

	void OnEnable() {
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener(gameObject, "SetMap", SetMap);
	}
	void OnDisable() {
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener(gameObject, "SetMap", SetMap);
	}
	
	#endregion Subscribes to Message events

	private void Awake() {
        windowControl = gameObject.GetComponent<BaseWindowControl>();
        _wndMgr = WindowMgr.GetInstance();
        for (int i = 0; i < 3; i++ ) {
            maps[i] = BaseControl.FindChildGO(gameObject, "map"+(i+1).ToString(), true );
        }
        textSecretCounter = BaseControl.FindChildGO(gameObject, "Helpers/textSecretValue", true);
        string locShortName;
        MapInterfaceControl mapCtrl;
        foreach(string s in windowControl.iInterfaceControls.Keys) {
            // Only interface controls whose key starts with "Loc_" become location controls; other
            // controls are ignored.
            if ( s.StartsWith("Loc_") ) {
                locShortName = s.Replace("Loc_", string.Empty);
                mapCtrl = windowControl.GetInterfaceControl(s) as MapInterfaceControl;
                ctrls.Add(locShortName, mapCtrl);
            }
        }
	}

    private void SetFromConfig(object paramHash) {
        RefreshControls();
        SetActiveMap();
        SetPointer();
    }

    private void RefreshControls() {
        // The hint order table is read from "OrderCE" instead of "Order" when Plr.inCE is set.
        string rekName = "Order";
        if (Plr.inCE) {
            rekName = "OrderCE";
        }

        Hashtable hash = Reg.Get<Hashtable>("HINTS", rekName);
        string firstKey = string.Empty;
        // Keys are sorted with AlphanumComparer, and firstKey is the value stored under the first
        // sorted key, not the key itself. With a null or empty table, firstKey stays the empty
        // string and every control is refreshed with that.
        if (hash != null && hash.Count > 0) {
            string[] keys = new string[hash.Count];
            hash.Keys.CopyTo(keys, 0);
            List<string> resList = new List<string>(keys);
            AlphanumComparer comparer = new AlphanumComparer();
            resList.Sort(comparer);
            firstKey = hash[resList[0]] as string;
        }

        foreach (string s in ctrls.Keys) {
            ctrls[s].RefreshState(firstKey);
        }

        // ставим счетчик секретов
        int secretsCurrent = Reg.Get<Hashtable>("SECRETS", "Order").Count;
        // The counter shows secrets still left: with 5 entries in the SECRETS "Order" table it
        // reads "15/20".
        int secretsAvail = maxSecrets - secretsCurrent;
        textSecretCounter.SpriteTextSet(secretsAvail + "/" + maxSecrets);
    }

    // устанавливаем активную карту в пределах одного окна (map1, map2, map3); только для первых, вторых и третьих сцен;
    // в цепочках сцен с GameMap "Loca" даст null
    private void SetActiveMap() {
        string currWindowName = _wndMgr.windowGameplay;
        // Window names are split on '_' and the second piece is the location: "Loc_Tower" gives
        // "Tower". The map number is then taken from the control's parent name, so parent "map2"
        // gives "2".
        if (currWindowName.Contains("Loc_")) {
            string[] arr1 = currWindowName.Split('_');
            string locShortName = arr1[1];
            if (ctrls.ContainsKey(locShortName)){
                MapInterfaceControl mapCtrl = ctrls[locShortName];
                string numMap = mapCtrl.gameObject.transform.parent.name.Replace("map", string.Empty);
                SetActiveMap(numMap);
            }
        }
    }

    // метод проставляет карты для того чтобы активная была на позиции (0f, 0f, 0f), остальные на позиции (0f, 1000f, 0f); 
    // нумерация начинается с единицы
    private void SetActiveMap(int num) {
        // The map number is 1-based, so 2 selects index 1. A number outside 1..3 matches no index
        // and hides all three maps.
        int n = num - 1;
        for (int i = 0; i < 3; i++) {
            if ( i == n ) {
                maps[i].transform.localPosition = Vector3.zero;
            } else {
                maps[i].transform.localPosition = hidePos;
            }
        }
    }

    private void SetActiveMap(string num) {
        int a;
        // A string that is not an integer leaves every map where it is; a warning is logged only
        // in debug.
        if (int.TryParse(num, out a)) {
            SetActiveMap(a);
        } else {
            if (Stat.isDebug) {
                Debug.LogWarning("String num for SetActiveMap not Int32");
            }
        }
    }

    private void SetMap(object paramHash) {
        Hashtable hash = paramHash as Hashtable;
        // Parameters come from the "ParametersPairs" entry of the message hash. Without it nothing
        // changes and the config is not saved.
        Hashtable hashParams = hash["ParametersPairs"] as Hashtable;
        if (hashParams == null) {
            if (Stat.isDebug) {
                Debug.LogWarning("SetMap must contains ParametersPairs");
            }
            return;
        }
        // "Map" is independent of "Loc": a hash may switch the shown map, update a location, or
        // both.
        if (hashParams.Contains("Map")) {
            SetActiveMap(hashParams["Map"] as string);
        }
        if (hashParams.Contains("Loc")) {
            string locShortName = hashParams["Loc"] as string;
            if (string.IsNullOrEmpty(locShortName)) {
                if (Stat.isDebug) {
                    Debug.LogWarning("SetMap contains empty Loc param");
                }
                return;
            }
            if (ctrls.ContainsKey(locShortName)) {
                MapInterfaceControl mapCtrl = ctrls[locShortName];
                if (hashParams.Contains("State")) {
                    int stateNum;
                    // "State" must be an integer in string form. On success the control is enabled
                    // before SetState gets the number; otherwise the state is left unchanged.
                    if (int.TryParse(hashParams["State"] as string, out stateNum)) {
                        mapCtrl.ChangeEnabled(true, true, false, true, true);
                        mapCtrl.SetState(stateNum);
                    } else {
                        if (Stat.isDebug) {
                            Debug.LogWarning("SetMap State param not INT");
                        }
                    }
                }
                if (hashParams.Contains("Active")) {
                    // "Active" must hold a boxed bool. True first deactivates every location so
                    // the named one ends up the only active one; false deactivates just that
                    // location.
                    bool isActive = (bool)hashParams["Active"];
                    if (isActive) {
                        foreach (string s in ctrls.Keys) {
                            ctrls[s].SetActive(false);
                        }
                        mapCtrl.SetActive(true);
                    } else {
                        mapCtrl.SetActive(false);
                    }
                }
            }
        }
        // The config is saved after any Map or Loc handling, including an unknown location name,
        // but not after the early returns above.
        windowControl.SaveConfig();
    }

    private void SetPointer() {
        string currWindowName = _wndMgr.windowGameplay;
        // Same window-name parsing as SetActiveMap. Only a location found in ctrls becomes active;
        // otherwise all active flags are left as they were.
        if (currWindowName.Contains("Loc_")) {
            string[] arr1 = currWindowName.Split('_');
            string locShortName = arr1[1];
            if (ctrls.ContainsKey(locShortName)) {
                MapInterfaceControl mapCtrl = ctrls[locShortName];
                foreach (string s in ctrls.Keys) {
                    ctrls[s].SetActive(false);
                }
                mapCtrl.SetActive(true);
            }
        }
    }
}
