/*
 * Plays soundName on this object through SoundMgr, either looping until the effect is killed or
 * once. In the once case, WaitPlaySound fires the callback and kills the effect when playback
 * ends.
 */
using UnityEngine;
using System.Collections;

public class DoLoopSound : Do
{
    public string soundName = string.Empty;
    public bool loop = true;
    public float volume = 999f;

    protected override void OnParse(Hashtable hash)
    {
        if (hash.Contains("soundName"))
        {
            soundName = (string)hash["soundName"];
        }
        if (hash.Contains("loop"))
        {
            loop = (bool)hash["loop"];
        }
        if (hash.Contains("volume"))
        {
            volume = (float)hash["volume"];
        }
    }

    /// <summary>
    /// Each instance that finds more than one DoLoopSound on the object during its OnInit destroys
    /// itself. If both are already attached when they initialise, neither plays.
    /// </summary>
    private bool CheckDoubleLocal()
    {
        var doScripts = GetComponents<DoLoopSound>();

        if (doScripts.Length > 1)
        {
            Destroy(this);
            return true;
        }

        return false;
    }

    protected override void OnInit()
    {
        if (CheckDoubleLocal())
        {
            return;
        }
        if (!string.IsNullOrEmpty(soundName))
        {
            SoundMgr.PlaySound(gameObject, soundName, loop, true, volume, false);

            if (!loop) StartCoroutine("WaitPlaySound");
        }
    }

    private IEnumerator WaitPlaySound()
    {
        var snd = gameObject.audio;

        while (snd != null) yield return null;
        CallbackAction();
        Kill();
    }

    protected override void OnKill()
    {
        // Only the one-shot case has a coroutine to stop. The sound is stopped either way, and no
        // callback fires here.
        if (!loop) StopCoroutine("WaitPlaySound");
        SoundMgr.StopSound(gameObject);
    }

}
