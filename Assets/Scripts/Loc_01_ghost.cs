/*
 * Shows a ghost that waits for a click inside a fixed hover area, then plays its idle animation,
 * fades a dark backdrop in and out with smoke, and finishes. Awake makes the backdrop transparent.
 * OnStart positions the object, loads and parents two smoke prefabs through Start2, starts the
 * looping wait sound and only then enables Update. Update2 scrolls the ghost's texture offsets and
 * drives levelBeh: -1000 hover, 0 start animation, 5/14/20 timed waits, 10 and 30 alpha fades, and
 * 40 waiting for the animation to stop.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

using System.Collections.Generic;
public class Loc_01_ghost : FXPrefab
{
	
bool startUpdate=false;
		bool cursorHand;	
	int levelBeh;
	public float animateTime = 999994;
 float levelBehTime;
 float time1;
float offsetY;
 float scale;
 float scaleD;
 float alpha;
	GameObject body;
	Vector2 offset ;
	GameObject particleTur;
	GameObject ghostKind;
	GameObject ghostBlackFon;
    GameObject ghostSmoke1;
    GameObject ghostSmoke2;
	Transform particleTurT;
	Transform ghostKindT;
	Transform pivotRot1T;
	Material ghostBSmat;
	float cX;
	float cY;
	ParticleEmitter ghostSmoke1pe;
	ParticleEmitter ghostSmoke2pe;	
	
	
	  void Awake()
	{
		    ghostBlackFon = gameObject.transform.Find("Loc01_Ghost/ghostBlackFon").gameObject;
ghostBSmat = ghostBlackFon.renderer.material;
   ghostBSmat.color=new Color(1f,1f,1f,0f);
	}

	void Update()
	{
   if(startUpdate)
   {Update2();
   }
   

   
	}
	void Update2()
	{
// The texture step is throttled to at least 0.03 s apart, so _Clouds advances at most 0.02 per
// step however high the frame rate. _MainTex gets a small random jitter at each step.
if (Time.time-time1 >0.03f) 
        {
          time1 =Time.time; 
          
          
          offsetY+=0.02f; 
          offset = new Vector2 (0f,offsetY) ; 
          ghostKind.renderer.material.SetTextureOffset("_Clouds",offset); 
  
 offset = new Vector2 (Random.Range(-0.0001f,0.001f), Random.Range(-0.01f,0.01f));
 ghostKind.renderer.material.SetTextureOffset("_MainTex",offset); 
         }   
		 // speedTmp scales the whole sequence. It gives idle speed 0.48, waits of 0.625 s and
		 // 1.875 s, and fades of 0.48 and 1.28 alpha per second.
		 float speedTmp=1.6f;
		switch (levelBeh) 
		{
		case -1000:
				{
				cX = Cur.worldPos.x;
				cY = Cur.worldPos.y;
				// Hover bounds are exclusive: x from 225 to 308, y from 273 to 548.
				if(cX>225&&cX<308&&cY>273&&cY<548)
				{if(cursorHand==false)
					{cursorHand=true;Cur.Set("Hand");}
				}
				else if(cursorHand==true)
				{cursorHand=false;Cur.Set("Default");
				}			
				} break;
		case 0:
				{
				body.animation["idle"].speed=0.3f*speedTmp;
				body.animation.Play();
				levelBehTime=Time.time;
				levelBeh=5;
				} break;
		case 5:
				{
				if(Time.time-levelBehTime>1f/speedTmp)
				{levelBeh=10;
				}
				} break;
		case 10:
				{
				// The exact equality check can succeed because CurveValue3 snaps to the target on
				// the last step. At 0.48 per second, fading from 0 to 0.9 takes about 1.9 s.
				alpha=CurveValue3(alpha,0.9f,0.3f*speedTmp);
				if(alpha==0.9f)
				{
				levelBeh=14;
				levelBehTime=Time.time;
				
				ghostSmoke1pe.emit=false;
                // The first smoke is detached from the backdrop as its emission stops, and the
                // second emitter takes over.
                ghostSmoke1.transform.parent =null;
				ghostSmoke2pe.emit=true;	
				}
				}break;
		case 14:
				{
				if(Time.time-levelBehTime>3f/speedTmp)
				{levelBehTime=Time.time;
				levelBeh=20;
				}
				} break;
		case 20:
				{
				if(Time.time-levelBehTime>3f/speedTmp)
				{
				levelBeh=30;
				}
				} break;
		case 30:
				{
				alpha=CurveValue3(alpha,0f,0.8f*speedTmp);
				if(alpha==0f)
				{
				levelBeh=40;
				}
				}break;
		case 40:
				{
				if(!(body.animation.isPlaying))
					{
				ghostSmoke2pe.emit=false;
                ghostSmoke2.transform.parent =null;
				// The second smoke is detached and destroyed 3 s later, separate from this
				// prefab's own end.
				Destroy(ghostSmoke2,3);
					End();				
					}
				} break;
		}
		ghostBSmat.color=new Color(1f,1f,1f,alpha);
	}
	
	
	void Start2()
	{
cursorHand = false;
	levelBeh = -1000; 
 alpha = 0f;
transform.localPosition =new Vector3(800f,384f,0f);
body = gameObject.transform.Find("Loc01_Ghost").gameObject;
            ghostKind = gameObject.transform.Find("Loc01_Ghost/ghostKind").gameObject;
            ghostBlackFon = gameObject.transform.Find("Loc01_Ghost/ghostBlackFon").gameObject;
ghostBSmat = ghostBlackFon.renderer.material;
	GameObject obk = Resources.Load("FX/Res/ghostSmoke") as GameObject;
        ghostSmoke1 = (GameObject)Instantiate(obk);
        ghostSmoke1.transform.parent=ghostBlackFon.transform;
        ghostSmoke1.transform.localPosition =new Vector3(30,0,400);
		ghostSmoke1pe =ghostSmoke1.GetComponent("ParticleEmitter") as ParticleEmitter;
	GameObject obk2 = Resources.Load("FX/Res/ghostSmoke2") as GameObject;
        ghostSmoke2 = (GameObject)Instantiate(obk2);
        ghostSmoke2.transform.parent=ghostBlackFon.transform;
        ghostSmoke2.transform.localPosition =new Vector3(30,0,400);
		ghostSmoke2pe =ghostSmoke2.GetComponent("ParticleEmitter") as ParticleEmitter;	
		ghostSmoke2pe.emit=false;
	
	}
	
		/// <summary>
		/// Moves current toward destination by curve units per second. For example, with 0.5 toward
		/// 0.9 at curve 0.48 and deltaTime 0.02, the step is 0.0096, giving 0.5096. When a step
		/// would overshoot, or the values are already equal, destination is returned exactly.
		/// </summary>
		float CurveValue3(float current, float destination, float curve) 
	{
		curve = curve * Time.deltaTime;
		
		float curve1 = curve * Mathf.Sign(destination - current);
		if (Mathf.Abs(curve1) > Mathf.Abs(destination - current))
			current = destination;
		else
			current += curve1;
		
		return current;
	}
	
			protected override void OnClick() 
	{
	// A click starts the sequence only in stage -1000 while the hand cursor is shown. The looping
	// wait sound on this object is stopped before TerribleSound plays.
	if(levelBeh==-1000 && cursorHand)
	{Cur.Set("Default");
	SoundMgr.StopSound(gameObject);
        	SoundMgr.PlaySound(null,"Loc_01/TerribleSound",false,false,999f,false);
		levelBeh=0;}			
	}

	protected override void OnInit()
  {
  workingControls = "Menu";
  }
  protected override void OnKill()
  {
  ObteRia.CommonExtensions.StopParticlesEmit (gameObject, false);		}
	protected override void OnStart()
	{
startUpdate=false;
Start2();
// The wait sound is started on this object, so the StopSound call in OnClick can end it.
SoundMgr.PlaySound(gameObject,"Loc_01/GhostWaitSound",true,true,999f,false);
startUpdate=true;
	}
	
	
 	private IEnumerator DoAnimate()
	{
		yield return new WaitForSeconds(animateTime);
		
		End();
	}

	
	void End()
	{
		ctrl.DisableIfInterface();
		CallbackAction();
	}
	
	
}
