/*
 * Handles one hidden object in a hidden-object scene. ParseConfig reads the item name, set number,
 * key-object stage and found flag from the config. On mouse down, an object already found does
 * nothing, and a passive one raises the global "HOClickPenalty". Otherwise Found marks it found
 * and calls the MouseDown action, then either swaps to the FindedObject marker in place or flies a
 * copy to the console. Both paths end in FoundComplete, which lowers the window's HONeedCount,
 * saves the config and sends "FindHiddenObject" to the window.
 */
using System.Collections;
using UnityEngine;
using ObteRia;

// ho = {HiddenObject, { ActiveVisible, FindedObject } }

/// <summary>
/// Обслуживает интерфейс типа [Скрытый объект] сцены поиска предметов.
/// </summary>
/// <remarks>
/// Конфиг: Item (имя предмета; несколько объектов могут быть одним предметом), SetNum (номер набора),
/// KeyObjectNum (0 - обычный объект, иначе номер этапа ключевого объекта), Finded (уже найден).
/// Щелчок по искомому объекту: он найден - либо отмечается на месте (есть отдельный объект состояния FindedObject),
/// либо улетает в свою ячейку консоли (consoleItem) со шлейфом (foundTrail); после этого окно получает "FindHiddenObject".
/// Щелчок по объекту чужого набора (passive) - промах: "HOClickPenalty".
/// </remarks>
public class HiddenObjectInterfaceControl : MasterInterfaceControl
{
    /// <summary>
    /// Время полёта найденного объекта в консоль.
    /// </summary>
    public float flyTime = 0.8f;

    public string item;
    public int setNum;
    public int keyObjectNum;
    /// <summary>
    /// finded is set at the moment of the click, so further clicks during the flight return early;
    /// findedComplete turns true only in FoundComplete.
    /// </summary>
    public bool finded;
    public bool findedComplete;
    /// <summary>
    /// When true, a click on this object counts as a miss rather than a find.
    /// </summary>
    public bool passive;

    /// <summary>
    /// Flight target. If it is null, no copy is made and the object simply disappears.
    /// </summary>
    public GameObject consoleItem;
    public GameObject foundTrail;


    protected override void ParseConfig()
    {
        // Without an Item key, the object is its own item.
        item = iName;
        if (iConfig.Contains("Item"))
        {
            item = (string)iConfig["Item"];
        }

        setNum = 0;
        if (iConfig.Contains("SetNum"))
        {
            setNum = (int)iConfig["SetNum"];
        }

        keyObjectNum = 0;
        if (iConfig.Contains("KeyObjectNum"))
        {
            keyObjectNum = (int)iConfig["KeyObjectNum"];
        }

        finded = false;
        if (iConfig.Contains("Finded"))
        {
            finded = (bool)iConfig["Finded"];
        }
        else
        {
            // The key is added when missing, so the config always carries Finded for Found to
            // overwrite and SaveConfig to store.
            iConfig.Add("Finded", finded);
        }
        // An object loaded as already found counts as fully completed, with no animation.
        findedComplete = finded;

        base.ParseConfig();
    }


    /// <summary>
    /// Добавляет скрипт необходимый для выполнения действий мыши.
    /// </summary>
    protected override BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        MouseInteractiveControl mouseCtrl = receiver.GetComponent<MouseInteractiveControl>();
        if (mouseCtrl == null)
        {
            mouseCtrl = receiver.AddComponent<MouseInteractiveControl>();
        }

        return mouseCtrl;
    }


    protected override void DoMouseDown()
    {
        if (finded)
        {
            return;
        }

        if (passive)
        {
            Msg.Call("HOClickPenalty");
            return;
        }

        Found();
    }


    private void Found()
    {
        finded = true;
        iConfig["Finded"] = finded;

        CallAction("MouseDown");

        GameObject activeGO = GetStateGO(InterfaceState.ActiveVisible);
        GameObject markGO = GetStateGO(InterfaceState.FindedObject);

        // If the marker is the same object as the active state, there is no separate mark to show,
        // so the flight path is used.
        if (markGO != null && markGO != activeGO)
        {
            // остаётся на месте, отмеченный
            ChangeInteractive(false, false, true);
            if (activeGO != null)
            {
                DisableStateGO(activeGO, changeStateTime);
            }
            ChangeEnabledStateGO(markGO, true, changeStateTime);

            FoundComplete();
        }
        else
        {
            // If there is no active state object, the whole control object is flown instead.
            StartCoroutine(FlyToConsole(activeGO != null ? activeGO : gameObject));
        }
    }


    private IEnumerator FlyToConsole(GameObject srcGO)
    {
        GameObject fly = null;
        Material flyMat = null;

        MeshFilter srcFilter = srcGO.GetComponent<MeshFilter>();
        // A copy is built only when there is a target, a mesh and a renderer. Otherwise the
        // coroutine reaches FoundComplete without yielding, within the same call.
        if (consoleItem != null && srcFilter != null && srcGO.renderer != null)
        {
            fly = new GameObject(srcGO.name + "_found");
            fly.transform.position = srcGO.transform.position;
            fly.transform.rotation = srcGO.transform.rotation;
            // The copy has no parent, so the source's world scale is used as its local scale.
            fly.transform.localScale = srcGO.transform.lossyScale;
            fly.AddComponent<MeshFilter>().sharedMesh = srcFilter.sharedMesh;
            // The material is cloned so the copy can be destroyed later without touching the
            // shared material.
            flyMat = Instantiate(srcGO.renderer.sharedMaterial) as Material;
            fly.AddComponent<MeshRenderer>().sharedMaterial = flyMat;
        }

        // сам объект со сцены убираем
        ChangeEnabled(false, false, false, true, true);

        if (fly != null)
        {
            GameObject trail = null;
            if (foundTrail != null)
            {
                trail = Instantiate(foundTrail) as GameObject;
                trail.transform.parent = fly.transform;
                trail.transform.localPosition = Vector3.zero;
            }

            Vector3 startPos = fly.transform.position;
            Vector3 endPos = consoleItem.transform.position;
            // The path is moved 10 units in front of both ends. For example, start z 5 and end z
            // -20 give z = -30, nearer the camera than both.
            float z = Mathf.Min(startPos.z, endPos.z) - 10f;
            startPos.z = z;
            endPos.z = z;

            float tm = 0f;
            while (tm < flyTime)
            {
                fly.transform.position = Vector3.Lerp(startPos, endPos, tm / flyTime);
                yield return null;
                tm += Time.deltaTime;
            }
            // The position is snapped to the end because tm can overshoot flyTime. If flyTime is
            // 0, the loop is skipped entirely.
            fly.transform.position = endPos;

            if (trail != null)
            {
                // шлейф догорает сам
                trail.transform.parent = null;
                trail.StopParticlesEmit();
                WaitAndDestroy wad = trail.AddComponent<WaitAndDestroy>();
                // The wait equals the longest particle lifetime, so the trail is removed only
                // after its last particle fades.
                wad.waitTime = trail.GetParticlesMaxEnergy();
            }

            Destroy(fly);
            Destroy(flyMat);
        }

        FoundComplete();
    }


    private void FoundComplete()
    {
        findedComplete = true;

        BaseWindowControl wndCtrl = GetWindowControl();
        if (wndCtrl.iInterwindowHash.Contains("HONeedCount"))
        {
            // The count is decremented only if the window keeps one.
            wndCtrl.iInterwindowHash["HONeedCount"] = (int)wndCtrl.iInterwindowHash["HONeedCount"] - 1;
        }

        SaveConfig();

        Hashtable prms = new Hashtable();
        prms.Add("Sender", this);
        Msg.Call(wndCtrl.gameObject, "FindHiddenObject", prms);
    }
}
