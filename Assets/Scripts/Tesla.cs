/*
 * Draws short-lived lightning bolts from a fixed pool of LineRenderer objects, which Awake builds
 * from a prefab in Resources. InitBolt claims the first inactive pool entry and flags it for
 * rebuilding. The BoltsUpdate coroutine, started from Start at 0.05 s intervals, turns flagged
 * bolts into jagged polylines and fades each one's tint toward black. When the tint's blue channel
 * drops below half of a random threshold, the bolt is hidden and rebuilt again while its count
 * lasts. StopBolt stops these updates and hides every bolt until the next InitBolt.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Tesla : MonoBehaviour {
	
	public Transform boltPrefab;
	
	/// <summary>
	/// Distance covered by each polyline step; BuildBolt derives the point count from it.
	/// </summary>
	public float stepLength = 12f;
	
	public int boltMaxCount = 3;
	
	private Vector3[] vSegments;
	
	private int segment_count;
	
	/// <summary>
	/// Scale of the random sideways offset given to each interior point.
	/// </summary>
	public float maxNumBolt = 4;
	public float mynum2 = 1;
	/// <summary>
	/// Fade rate toward black, multiplied by Time.deltaTime on each update tick.
	/// </summary>
	public float mynum3 = 40;
	public float startBoltWidth = 10f;
	public float endBoltWidth = 10f;
	public Color myColor= new Color(0.5f, 0.75f, 1f);
    // Pool of bolts
    public cBolt[] bolts;
    private bool _boltStarted = true;
	
	
	/// <summary>
	/// count is the number of draws left, and rebuildCoeff is the random threshold that decides
	/// when a draw has faded out.
	/// </summary>
	public class cBolt {
		public Transform tBolt;
		public Vector3 vFrom;
		public Vector3 vTo;
		public int count;
		public LineRenderer lr;
		public Vector2 vWidth;
		public Color cTint;
		public float rebuildCoeff;
		public bool bRebuild;
		public bool bActive;
	}
	
    /// <summary>
    /// If every bolt is active, the request is dropped, but updating is still switched back on. A
    /// count of 3 gives three successive flashes.
    /// </summary>
    public virtual void InitBolt(Vector3 vFrom, Vector3 vTo, int count)
    {
        foreach (var bolt in bolts)
            if (!bolt.bActive)
            {
                bolt.vFrom = vFrom;
                bolt.vTo = vTo;
				bolt.count = count;
				
                bolt.bActive = true;
                bolt.bRebuild = true;

                break;
            }
        _boltStarted = true;
    }

    public virtual void StopBolt()
    {
        _boltStarted = false;
        foreach (var bolt in bolts) {
            bolt.bActive = false;
            bolt.lr.enabled = false;
        }
    }	
	
	/// <summary>
	/// Splits from..to into Length-1 equal steps and offsets each interior point sideways; quat
	/// turns the XY offset so it lies across the bolt's direction. The offset pulls toward the
	/// previous one by a ratio that peaks mid-bolt: with 5 points, i=1 gives 0.6 and i=2 gives 0.8.
	/// The end points get no offset.
	/// </summary>
	public virtual void GetBoltsPositions(Vector3[] segments, Vector3 from, Vector3 to, float zigzag) { 
     
		float hSegments = (segments.Length/2f);
		Vector3 vTemp = (to - from) / (segments.Length - 1); 
		Vector3 vTemp2 = new Vector3(); 
		segments[segments.Length - 1] = to; 
				
		Quaternion quat = Quaternion.FromToRotation(Vector3.forward, vTemp); 		
		
		for (int i = 0; i < segments.Length; i++) 
		{
        	Vector3 vLocalOrigin;
        	if (i == 0 || i == segments.Length - 1) {
				vLocalOrigin = Vector3.zero;
			} else {
            	float ratio = (hSegments - Mathf.Abs(hSegments - i)) / hSegments;
				Vector2 testVector2 = Random.insideUnitCircle * maxNumBolt * Mathf.Min ((to - from).magnitude, zigzag) + (Vector2)(vTemp2.normalized * ratio * mynum2);
				vTemp2 = (Vector3)testVector2; 
				vLocalOrigin = quat * vTemp2; 
			}
			segments[i] = from + vTemp * i + vLocalOrigin;
		}		
	}
	
	public virtual void BuildBolt(cBolt bolt) {
		bolt.bRebuild = false;
		bolt.count--;
		bolt.rebuildCoeff = Random.value;
		bolt.lr.material.mainTextureOffset = new Vector2(Random.value, 0);
		bolt.lr.material.mainTextureScale = new Vector2(segment_count*0.25f, 1);
		
		bolt.lr.SetWidth(startBoltWidth, endBoltWidth);
		bolt.lr.SetColors(myColor, myColor);
		
		// A distance of 50 with stepLength 12 gives 50/12+1 ≈ 5.2, which truncates to 5 points;
		// the result is clamped to 3..15.
		segment_count = (int)Mathf.Clamp((Vector3.Distance(bolt.vFrom, bolt.vTo)) / (stepLength) + 1, 3, 15);
		
		vSegments = new Vector3[segment_count];
		
		GetBoltsPositions (vSegments, bolt.vFrom, bolt.vTo, 3);
		
		bolt.lr.SetVertexCount(vSegments.Length);
		for (int i = 0; i < vSegments.Length; i++) {
			bolt.lr.SetPosition(i, vSegments[i]);
		}
		
		bolt.cTint = myColor;
		bolt.bActive = true;		
		bolt.lr.enabled = true;
	}
	
    /// <summary>
    /// The pool and its parent object are created only when the prefab loads.
    /// </summary>
    public virtual void Awake()
    {
		GameObject tempObj = Resources.Load("Particles/Package/prefab_bolt") as GameObject;
		if (tempObj != null) {
			boltPrefab = tempObj.transform;

            GameObject bolts_parent = new GameObject("bolts_pool");
            bolts_parent.transform.parent = this.gameObject.transform;
            bolts_parent.transform.localPosition = Vector3.zero;

			bolts = new cBolt[boltMaxCount]; 
			for (int i = 0; i < boltMaxCount; i++) {
				bolts[i] = new cBolt();
				bolts[i].tBolt = Object.Instantiate(boltPrefab, Vector3.zero, Quaternion.identity) as Transform;
				bolts[i].tBolt.name = "bolt_" + i;

                bolts[i].tBolt.parent = bolts_parent.transform;

                bolts[i].tBolt.transform.localPosition =
                    bolts[i].tBolt.transform.localPosition.ReplaceZ(0f);

				bolts[i].bRebuild = false;
				bolts[i].bActive = false;
				bolts[i].lr = bolts[i].tBolt.GetComponent(typeof(LineRenderer)) as LineRenderer;
	            bolts[i].lr.enabled = false;
				
				// dirty hack for line renderer cause all others assigned would be changed !!
				Material[] tempMaterial = new Material[3];
				tempMaterial[0] = bolts[i].lr.materials[0];
				tempMaterial[1] = bolts[i].lr.materials[0];
				tempMaterial[2] = bolts[i].lr.materials[0];
				bolts[i].lr.materials = tempMaterial;
			}				
		}
    }
	
	/// <summary>
	/// At 60 fps, Time.deltaTime is about 0.0167, so 40 × 0.0167 ≈ 0.67 moves the tint about two
	/// thirds of the way to black on each 0.05 s tick.
	/// </summary>
	public virtual IEnumerator BoltsUpdate (float waitTime) {
		while (true) {
			if (_boltStarted) {
           		 // Update all active bolts 
           		 foreach (var bolt in bolts)
           		 {
						
                	if (bolt.bRebuild) BuildBolt (bolt); 
                	if (bolt.bActive)
                	{
						bolt.cTint = Vector4.Lerp(bolt.cTint, Color.black, mynum3 * Time.deltaTime);
						
						bolt.lr.material.SetColor("_TintColor", bolt.cTint);
                    	// Blue starts at 1 from myColor, and the threshold lies between 0 and 0.5,
                    	// so how long a flash lasts varies with each build.
                    	if (bolt.cTint.b < bolt.rebuildCoeff / 2)
                    	{
							if (bolt.count > 0) bolt.bRebuild = true;
                        	bolt.bActive = false;
                        	bolt.lr.enabled = false;
                    	}
                	}
           		 }	
			}
			yield return new WaitForSeconds(waitTime);
		}
	}
	
    public virtual void Start()
    {
        StartCoroutine ("BoltsUpdate",0.05f);
    }


}
