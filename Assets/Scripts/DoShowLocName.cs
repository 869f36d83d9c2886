/*
 * Shows a localized name label for the button this component sits on, after a short delay. OnParse
 * sets the label position and delay, falling back to defaults. OnInit takes the button name's part
 * after the first underscore, looks it up in the "LocNames" text table, checks that both prefabs
 * load, then starts ShowCor. ShowCor builds the panel and its text and grows it into view. OnKill
 * stops the coroutine, destroys the panel and reports completion through CallbackAction.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class DoShowLocName:Do
{
	private GameObject _prefabPanel;
	/// <summary>
	/// Static, so every instance shares it: ShowCor destroys whatever panel is stored here before
	/// making a new one, and OnKill destroys the stored panel even if another instance created it.
	/// </summary>
	private static GameObject _instancePanel;
	private GameObject _prefabText;
	private GameObject _instanceText;
	private ButtonInterfaceControl _btnCtrl;
	private Transform _border;
	private Transform _helpers;
	
	[SerializeField]
	private string _text;
	[SerializeField]
	private string[] _name;
	[SerializeField]
	private Vector2 _pos;
	[SerializeField]
	private float _delay;
	
	#region Constructor
	public DoShowLocName() {}
	#endregion
	
	protected override void OnParse(Hashtable hash)
	{
		// Used when the hash has no "pos"; a stored value must be a boxed Vector2, since unboxing
		// any other type throws.
		_pos = new Vector2(512f, 384f);
		if (hash.Contains("pos")) _pos = (Vector2)hash["pos"];
		
		_delay = 0.9f;
		if (hash.Contains("delay")) _delay = (float)hash["delay"];
	}
	
	protected override void OnInit()
	{
		_btnCtrl = gameObject.GetComponent<ButtonInterfaceControl>();
		// "_"[0] is the char '_'; for example "btn_Harbor" gives ["btn", "Harbor"] and
		// "btn_Harbor_2" still gives key "Harbor".
		_name = _btnCtrl.iName.Split("_"[0]);
		
		// A name with no underscore, or one ending right after it such as "btn_", yields no key,
		// so the component removes itself.
		if (_name.Length < 2 || string.IsNullOrEmpty(_name[1]))
		{
			if (Stat.isDebug) Debug.LogWarning("DoShowLocName, but name " + _btnCtrl.iName + " not contain _XXX");
			Kill();
			return;
		}
		
		_text = Reg.GetText("LocNames", _name[1]);
		if (string.IsNullOrEmpty(_text))
		{
			if (Stat.isDebug) Debug.LogWarning("LocNames text for " + _name[1] + " not found");
			Kill();
			return;
		}
		
		// A missing prefab returns without Kill, so the component stays alive but never shows a
		// label.
		_prefabPanel = Resources.Load("Menu/Prefabs/LocLabel") as GameObject;
		if (_prefabPanel == null)
		{
			if (Stat.isDebug) Debug.Log("Menu/Prefabs/LocLabel not found!");
			return;
		}
		
		_prefabText = Resources.Load("Texts/BlockText") as GameObject;
		if (_prefabText == null)
		{
			if (Stat.isDebug) Debug.Log("Texts/BlockText not found!");
			return;
		}
		
		StartCoroutine("ShowCor");
	}
	
	IEnumerator ShowCor()
	{
		yield return new WaitForSeconds(_delay);
		
		if (_instancePanel != null) Destroy(_instancePanel);
		_instancePanel = Instantiate(_prefabPanel) as GameObject;
		_instancePanel.name = "LocLabel";
		// The label is placed 50 units below the window's z, at the parsed screen position.
		_instancePanel.transform.position = Sprt.ReplaceZ(_pos, _wndGO.transform.position.z - 50);
		_instancePanel.transform.parent = gameObject.transform;
		
		_border = _instancePanel.transform.Find("border");
		_border.localPosition = Vector3.zero;
		_helpers = _instancePanel.transform.Find("Helpers");
		_helpers.localPosition = Vector3.zero;
		
		_instanceText = BaseWindowControl.CreateTextFromPrefab("Texts/BlockText");
		_instanceText.name = "LabelText";
		_instanceText.transform.parent = _helpers.transform;
		_instanceText.transform.localPosition = Sprt.ReplaceZ(_border.localPosition, -10);
		_instanceText.SpriteTextSet(_text);
		
		// Starts at one tenth size; the iTween, named after the button, scales it to full size
		// over 0.5 s.
		_instancePanel.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		iTween.ScaleTo(_instancePanel, iTween.Hash("name", "Text_" + _btnCtrl.iName, "x", 1.0f, "y", 1.0f, "time", 0.5f));
	}
	
	protected override void OnKill()
	{
		StopCoroutine("ShowCor");
		Destroy(_instancePanel);
		CallbackAction();
	}
}
