/*
 * Shakes and briefly zooms the window that owns this object. OnInit finds the object's control and
 * that control's window control. DoAnimate then waits delay seconds, shakes the window's
 * GameObject for time seconds while scaling it up, scales it back, and finishes through OnKill.
 */
using System.Collections;
using ObteRia;
using UnityEngine;

public class DoEarthQuake : Do
{
    public float delay = 0;
    public float scale = 1.5f;
    public float time = 1.5f;
    public float x = 20;
    public float y = 20;
    public bool center = true;

    protected BaseControl ctrl;
    protected BaseWindowControl wnd;

    protected override void OnParse(Hashtable hash)
    {
        if (hash.Contains("center"))
        {
            center = (bool)hash["center"];
        }
        if (hash.Contains("scale"))
        {
            scale = (float)hash["scale"];
        }
        if (hash.Contains("time"))
        {
            time = (float)hash["time"];
        }
        if (hash.Contains("x"))
        {
            x = (float)hash["x"];
        }
        if (hash.Contains("y"))
        {
            y = (float)hash["y"];
        }
        if (hash.Contains("delay"))
        {
            delay = (float)hash["delay"];
        }
    }

	protected override void OnInit()
	{
		ctrl = gameObject.GetControl<BaseControl>();
		wnd = BaseControl.GetWindowControl(ctrl);
		StartCoroutine("DoAnimate");
	}

	protected override void OnUpdate()
	{
	}

	/// <summary>
	/// Timeline for time = 1.5 and delay = 0: the shake runs from 0 to 1.5 s and the scale-up lasts
	/// 0.3 s. The scale-back to 1 also takes 0.3 s, starting at 1.5 s. A further 1.5 s wait
	/// follows, so the callback fires at 3.0 s.
	/// </summary>
	IEnumerator DoAnimate()
	{
		float timeD = 0;
		
		yield return new WaitForSeconds(delay);

		// x and y are the shake amplitudes; z is 0, so depth never shakes.
		iTween.ShakePosition(wnd.gameObject, new Vector3(x, y, 0), time);

		timeD = time * 0.2f;
		iTween.ScaleTo(wnd.gameObject, iTween.Hash("scale", new Vector3(scale, scale, 1), "time", timeD, "easetype", iTween.EaseType.easeOutQuad));
		yield return new WaitForSeconds(time*1);

		timeD = time * 0.2f;
		iTween.ScaleTo(wnd.gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", timeD, "easetype", iTween.EaseType.easeOutQuad));
		yield return new WaitForSeconds(time);

		OnKill();
	}

	protected override void OnKill()
	{
		StopCoroutine("DoAnimate");
		CallbackAction();
	}
}
