/*
 * Slides two border bars into place. OnStart stretches the object three times wider, finds the top
 * and bottom children and puts them at +434 and -434. Update then moves them toward +344 and -344
 * at 180 units per second. OnKill does not remove the object at once. It starts DoAnimate, which
 * waits animateTime seconds before End disables the control, invokes the callback and kills the
 * effect.
 */
using UnityEngine;
using System.Collections;

public class VideoBorders : FXPrefab 
{
    public GameObject top;
    public GameObject bottom;
    float yTop;
	float yBottom;
    float yDiss;
    float yReady;
	
	public float animateTime = 113;
	bool startUpdate = true;

    void Update()
    {
        if (startUpdate)
            Update2();
    }

    void Update2()
    {
        // The bars travel 90 units from 434 to 344; at 180 per second that takes about 0.5 s.
        yTop = CurveValue3(yTop, yReady, 180f);
        yBottom = CurveValue3(yBottom, -yReady, 180f);

        top.transform.localPosition = new Vector3(0, yTop, 0);
        bottom.transform.localPosition = new Vector3(0, yBottom, 0);
    }

    void Start2()
    {
        this.transform.localScale = new Vector3(3, 1, 1);
        top = gameObject.transform.Find("top").gameObject;
        bottom = gameObject.transform.Find("bottom").gameObject;
        yReady = 344.0f;
        yDiss = 434.0f;
        yTop = yDiss;
        yBottom = -yDiss;
        top.transform.localPosition = new Vector3(0, yTop, 0);
        bottom.transform.localPosition = new Vector3(0, yBottom, 0);
    }

    /// <summary>
    /// Example: current 434, destination 344, curve 180, deltaTime 0.02 gives a step of 3.6 and a
    /// result of 430.4. It snaps to 344 once the gap is under 3.6.
    /// </summary>
    public static float CurveValue3(float current, float destination, float curve)
    {
        curve *= Time.deltaTime;
        float k = curve * Mathf.Sign(destination - current);

        if (Mathf.Abs(k) > Mathf.Abs(destination - current))
        { current = destination; }
        else
        {
            current += curve * Mathf.Sign(destination - current);
        }

        return current;
    }


    protected override void OnInit()
    {
        workingControls = "Menu";
    }
    
    protected override void OnKill()
    {
        StartCoroutine("DoAnimate");
    }

    protected override void OnClick()
    {
    }

    protected override void OnStart()
    {
        // Update is paused while Start2 resets the positions.
        startUpdate = false;
        Start2();
        startUpdate = true;
    }


    IEnumerator DoAnimate()
    {
        yield return new WaitForSeconds(animateTime);
        End();
    }

    void End()
    {
        ctrl.DisableIfInterface();
        CallbackAction();
        Kill();
    }
}
