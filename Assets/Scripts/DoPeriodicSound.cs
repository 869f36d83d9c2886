/*
 * Plays soundName on this object every cycleTime seconds plus a random extra of up to randomTime.
 * The schedule is checked in OnUpdate.
 */
using UnityEngine;
using System.Collections;

public class DoPeriodicSound : Do
{
    public float cycleTime = 2;
    public string soundName = string.Empty;

    public float randomTime = 0;

    private float _nextTime;

    protected override void OnParse(Hashtable hash)
    {
        if (hash.Contains("cycleTime"))
        {
            cycleTime = (float)hash["cycleTime"];
        }

        if (hash.Contains("soundName"))
        {
            soundName = (string)hash["soundName"];
        }

        if (hash.Contains("randomTime"))
        {
            randomTime = (float)hash["randomTime"];
        }
    }

    protected override void OnInit()
    {
        // Starting at now makes the first sound play on the first update.
        _nextTime = Time.time;
    }

    protected override void OnUpdate()
    {
        var time = Time.time;

        if (time >= _nextTime)
        {
			if (!string.IsNullOrEmpty (soundName))
			{
				SoundMgr.PlaySound (gameObject, soundName, false, false, 999f, false);
			}
            // The next time is counted from this update even when soundName is empty. With
            // cycleTime 2 and randomTime 1, plays come 2 to 3 s apart.
            _nextTime = time + cycleTime + randomTime * UnityEngine.Random.value;
        }

    }

    protected override void OnKill()
    {
        CallbackAction();
    }
}
