/*
 * Scrolls two sky texture layers to the left every 0.03 s. _MainTex moves 2.4 times as far as
 * _SecondTex, so the layers drift at different speeds.
 */
using UnityEngine;

public class sky1 : MonoBehaviour 
{
    float time1 = 0;
    float offsetX = 0;
    Material mat;

    Vector2 offset;
	Vector2 offset2;
		
	// Update is called once per frame
	void Update () 
    {
        if (Time.time - time1 > 0.03f)
        {
            time1 = Time.time;
            // offsetX falls by 0.0002 per step, so _MainTex moves 0.00048 per step and _SecondTex
            // 0.0002.
            offsetX -= 0.0002f;
            offset = new Vector2(offsetX * 2.4f, 0);
            mat.SetTextureOffset("_MainTex", offset);

            offset2 = new Vector2(offsetX, 0);
            mat.SetTextureOffset("_SecondTex", offset2);
        }
	}
	
	
	// Use this for initialization
	void Start () {
	    // sharedMaterial is changed, so the scrolling shows on every renderer that uses this
	    // material.
	    mat = gameObject.renderer.sharedMaterial;
	}
}
