/*
 * Shows an achievement popup. Awake finds one child object for each known achievement key and a
 * shared text object, hides them all, and registers the achievement sound with the window control.
 * Show cancels any display still running and fades out what was shown. It then starts a coroutine
 * that fades in the matching child and its localized text, plays the sound, waits _delay seconds
 * and fades everything out again. _active holds the shown child so Hide can target it. A key whose
 * child is not found is left out of the dictionary.
 */
using UnityEngine;
using System.Collections;
using ObteRia;
using System.Collections.Generic;

public class AchievementsActions : MonoBehaviour
{
    private Dictionary<string, GameObject> _go;
    private GameObject _txt;
    private GameObject _active;
    /// <summary>
    /// Child object names looked up by CollectAll; each one found becomes a key that Show accepts.
    /// </summary>
    private string[] _names = {"MG1", "MG10", "MG_All", 
                                "HO1", "HO10", "HO_All", 
                                "Upgrade1", "Upgrade10", "UpgradeAll",
                                "SecretsAll", "TrophyAll",
                                "gameplay12", "gameplay13", "gameplay14", "gameplay15", "gameplay16", "gameplay17",
                                "gameplay18", "gameplay19", "gameplay20", "gameplay21", "gameplay22", "gameplay23", "gameplay24"};
    /// <summary>
    /// Seconds the popup stays visible before ShowCor hides it.
    /// </summary>
    private float _delay = 3f;

    protected BaseWindowControl wndCtrl;

    #region Required components
    private void Awake()
    {
        wndCtrl = gameObject.GetComponent<BaseWindowControl>();
        CollectAll();
        Hashtable snd = new Hashtable();
        snd.Add("Name", "AchievementFound");
        snd.Add("Volume", 1f);
        snd.Add("Internal", false);
        wndCtrl.SoundPrepare(snd, wndCtrl.iName);
    }
    #endregion

    public void Show(string achiv)
    {
        // Stopping the earlier coroutine first keeps its pending timer from hiding the achievement
        // that is about to be shown.
        StopCoroutine("ShowCor");
        Hide();
        
        StartCoroutine("ShowCor", achiv);
    }
    IEnumerator ShowCor(string achiv)
    {
        // The dictionary indexer throws KeyNotFoundException if achiv was not among the children
        // found in CollectAll.
        _active = _go[achiv];
        Sprt.FadeShow(_active, true, 1, 0.5f, false, true);
        string txt = Reg.GetText("Achievements", achiv);
        // The text object is filled and shown only when the lookup returns text; in debug builds a
        // missing entry is logged instead.
        if (!string.IsNullOrEmpty(txt))
        {
            SpriteTextMeshExtentions.SpriteTextSet(_txt, txt);
            SpriteTextMeshExtentions.SpriteTextRebuild(_txt);
            Sprt.FadeShow(_txt, true, 1, 0.5f, false, true);
        }
        else if (Stat.isDebug)
        {
            Debug.LogWarning("Not found text for Achievements: " + achiv);
        }
        SoundMgr.PlaySound(null, "Achievements/AchievementFound", false, false, 999.0f, false);

        yield return new WaitForSeconds(_delay);
        Hide();
        //подстраховка, которая должна сработать только в текщей отладке
        //, но не должна остаться в причиной
        if (WindowMgr.CheckVizibility("Achievements"))
        {
            WindowMgr windowMgr = WindowMgr.GetInstance();
            windowMgr.HideSimple("Achievements");
        }
    }

    private void Hide()
    {
        Sprt.FadeShow(_active, false, 1, 0.3f, false, true);
        Sprt.FadeShow(_txt, false, 1, 0.3f, false, true);
    }

    private void CollectAll()
    {
        _go = new Dictionary<string, GameObject>();
        GameObject go;
        for (int i = 0; i < _names.Length; i++)
        {
            go = BaseControl.FindChildGO(gameObject, _names[i], true);
            if (go != null)
            {
                _go.Add(_names[i], go);
                // Each found child starts hidden, so only the one Show picks becomes visible.
                Sprt.FadeShow(go, false, 1, 0, false, true);
            }
        }
        _txt = BaseControl.FindChildGO(gameObject, "Helpers/textMessage", true);
        Sprt.FadeShow(_txt, false, 1, 0, false, true);
    }
}
