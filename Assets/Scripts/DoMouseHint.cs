/*
 * Shows a text hint at the cursor while the mouse is over this object. OnParse reads the text
 * prefab name, an optional offset and a lifetime. OnInit loads the prefab and looks up the text by
 * window and object name. ShowTextCor waits for the font texture, spawns the text and plugs it to
 * the cursor. OnUpdate kills the hint once the mouse leaves or another window becomes current.
 */
using System;
using System.Collections;
using ObteRia;
using UnityEngine;

public class DoCursorText : Do
{
    private string _relative = "Texts/";
    private string _postfix = "_copy";

    [SerializeField]
    private string _prefabName;
    [SerializeField]
    private GameObject _prefabLoad;
    private GameObject _textGO;
    private string _text;

    [SerializeField]
    private Vector3 _pos;
    [SerializeField]
    private float _time;
    [SerializeField]
    private Texture _fontTex;
    [SerializeField]
    private string _fontTexName;
    private MouseListener _listener;

    protected override void OnParse(Hashtable hash)
    {
        if (hash.Contains("prefab"))
            _prefabName = hash["prefab"] as string;

        if (Stat.isDebug)
            if (string.IsNullOrEmpty(_prefabName))
                Debug.LogError("Parameters must contains (string) prefab");

        _pos = Vector3.zero;

        if (hash.Contains("pos"))
            _pos = (Vector3)hash["pos"];

        _time = 0;

        if (hash.Contains("time"))
            _time = (float)hash["time"];
    }

    protected override void OnInit()
    {
        if (CheckDouble()) Kill();

        _prefabLoad = Resources.Load(_relative + _prefabName) as GameObject;

        // A trailing _copy is removed from the object name before the text lookup, so Door_copy
        // reads the text stored for Door.
        string textName = name.EndsWith(_postfix) ? name.Remove(name.Length - _postfix.Length) : name;

        _text = Reg.GetText(_wndCtrl.iName, textName);

        _listener = GetComponent<MouseListener>();

        StartCoroutine("ShowTextCor");
    }

    private IEnumerator ShowTextCor()
    {
        // Shows nothing when this object's window is not the current one, or when the prefab
        // failed to load.
        if (_wndCtrl != WindowMgr.GetCurrentWindowControl()) yield break;
        if (!_prefabLoad) yield break;

        // The font texture name comes from the prefab's material name with Material replaced by
        // Texture; for example, FontMaterial becomes FontTexture.
        _fontTexName = _prefabLoad.renderer.sharedMaterial.name.Replace("Material", "Texture");

        // Polls every 0.1 s until the COMMON registry yields the texture, waiting as long as that
        // takes.
        do
        {
            yield return new WaitForSeconds(0.1f);
            _fontTex = Reg.Get<Texture2D>("COMMON", _fontTexName);
        }
        while (!_fontTex);

        // A zero _pos means no offset was given, so the text goes 1000 units forward and 35 up
        // from the cursor. Any other value is added to the cursor position.
        Vector3 worldPos = _pos == Vector3.zero ?
            Cur.worldPos + Vector3.forward * 1000.0f + Vector3.up * 35 :
            Cur.worldPos + _pos;

        _textGO = Instantiate(_prefabLoad, worldPos, Quaternion.identity) as GameObject;

        if (!_textGO) yield break;

        _textGO.renderer.material.mainTexture = _fontTex;
        _textGO.transform.parent = gameObject.transform;

        Cur.PlugObject(_textGO);
        _textGO.SpriteTextSet(_text);
        _textGO.SpriteTextRebuild();

        // With _time of 0 the hint stays until OnUpdate kills it.
        if (_time > 0)
        {
            yield return new WaitForSeconds(_time);
            Kill();
        }
    }

    protected override void  OnUpdate()
    {
        if (_listener != null && !_listener.mouseEnter) { Kill(); }
        if (_wndCtrl != WindowMgr.GetCurrentWindowControl()) { Kill(); }
    }

    protected override void OnKill()
    {
        StopCoroutine("ShowTextCor");
        Cur.UnplugObject(true);
        CallbackAction();
    }

}
