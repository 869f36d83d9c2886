/*
 * Displays a found key item and then hands it to an inventory window. SetFoundedItem reads the
 * item name from a shared action slot, or keeps the previous name if the slot is empty. It then
 * sets the localized title and the plane texture, and fades the plane in. MoveAndClose clones the
 * plane as an inactive object named after the item and stores it in the interwindow hash under
 * "ItemToInventory". It then fades the plane out, calls AddFoudedItem on the Console window and
 * goes back one window. A SetBackTwoStep message received before MoveAndClose makes it go back two
 * windows instead, for that one close only.
 */
using UnityEngine;
using System.Collections;
using ObteRia;
// Available Actions: 
//      No direct actions

public class FoundedItemsActions : MonoBehaviour {

	private BaseWindowControl _windowControl;
    private GameObject _itemPlane;
    private string _itemName;
    /// <summary>
    /// How many windows MoveAndClose goes back: 1 by default, 2 after SetBackTwoStep. It resets to
    /// 1 once it has been used.
    /// </summary>
    private int _backSteps;
	
	#region Subscribes to Message events

	void OnEnable() {
        Msg.AddListener(gameObject, "SetFoundedItem", SetFoundedItem);
        Msg.AddListener(gameObject, "MoveAndClose", MoveAndClose);
        Msg.AddListener(gameObject, "SetBackTwoStep", SetBackTwoStep);
	}
	void OnDisable() {
        Msg.RemoveListener(gameObject, "SetFoundedItem", SetFoundedItem);
        Msg.RemoveListener(gameObject, "MoveAndClose", MoveAndClose);
        Msg.RemoveListener(gameObject, "SetBackTwoStep", SetBackTwoStep);
	}
	
	#endregion Subscribes to Message events
	public void Awake() {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();
        _itemPlane = BaseControl.FindChildGO(gameObject, "itemPlane", true);
        // заменяем материал
        Destroy(_itemPlane.renderer.material);
        _itemPlane.renderer.material = Resources.Load("KeyObjects/KeyObject_mat") as Material;
        _backSteps = 1;
        _itemName = null;
	}

    private void SetFoundedItem(object paramHash) {
        // An empty result keeps the name from an earlier call, so a repeated SetFoundedItem shows
        // the same item again. If there is neither a new nor a remembered name, nothing is shown.
        string titleName = BaseWindowControl.GetActionFromShared("FoundedItemsList", true);
        if ( !string.IsNullOrEmpty(titleName) ) {
            _itemName = titleName;
        }
        if (string.IsNullOrEmpty(_itemName)) {
            return;
        }
        // подбираем заголовок
        string newText = Reg.GetText("KeyObjects", _itemName);
        if (_windowControl.iTextObjects.ContainsKey("Helpers/textItem")) {
            GameObject textGO = _windowControl.iTextObjects["Helpers/textItem"];
            textGO.SpriteTextSet(newText);
        }
        // The texture path is built from the item name: an item "Lamp" loads "KeyObjects/Lamp".
        _itemPlane.renderer.material.mainTexture = Resources.Load("KeyObjects/" + _itemName) as Texture2D;
		Sprt.FadeShow(_itemPlane, true, 1f, 0, false, true);
    }

    // закрыть окно и перенести картинку "ключевого предмета" в окно-инвентарь
    private void MoveAndClose(object paramHash) {
        // The clone is taken before the fade-out below, so it copies the plane while it is still
        // shown. It is kept inactive until the inventory side takes it from the interwindow hash.
        GameObject go = (GameObject)Instantiate(_itemPlane, _itemPlane.transform.position, _itemPlane.transform.rotation);
        go.active = false;
        go.name = _itemName;
        // Clearing the name means a later SetFoundedItem needs a fresh name from the shared slot.
        _itemName = null;
        // MeshFilter 
        MeshFilter mf = go.GetComponent<MeshFilter>();
        // Reading MeshFilter.mesh makes a mesh instance, so the clone gets its own mesh instead of
        // sharing the plane's.
        mf.mesh = mf.mesh;
        // смещаем в позади плоскости текста Hint
        Vector3 pos = go.transform.position;
        // The clone's z is set 10 units below the window's own z, whatever the plane's z was.
        pos.z = gameObject.transform.position.z - 10f;
        go.transform.position = pos;
        // запись в interwindow
        if (_windowControl.iInterwindowHash.Contains("ItemToInventory")) {
            _windowControl.iInterwindowHash["ItemToInventory"] = go;
        } else {
            _windowControl.iInterwindowHash.Add("ItemToInventory", go);
        }
        // удаление текущей плоскости с картинкой hide-предмета
		Sprt.FadeShow(_itemPlane, false, 1f, 0, false, true);
        // запись очков и сохранение состояния игры
        Hashtable hash = BaseControl.GetEmptyParams(gameObject);
        BaseWindowControl.CallToWindow(_windowControl.iName, "Console", "AddFoudedItem", hash);
        WindowMgr wndMgr = WindowMgr.GetInstance();
        if (_backSteps == 1) {
            wndMgr.ShowPrevious();
        } else {
            _backSteps = 1;
            wndMgr.ShowPreviousTwo();
        }
    }

    private void SetBackTwoStep(object paramHash) {
        _backSteps = 2;
    }
}
