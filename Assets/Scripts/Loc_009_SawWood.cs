/*
 * Plays the idle animation at speed 0.4 and alternates two spark emitters in step with it,
 * finishing when the animation stops. Update2 turns elapsed time into animKey and walks levelBeh
 * through paired states. The even state waits for a key to switch one emitter on; the odd state
 * waits for a later key to switch it off and moves to the pair for the other emitter. The flags
 * are copied to the emitters after the switch, so a change applies in the same frame.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

using System.Collections.Generic;
public class Loc_009_SawWood : FXPrefab
{
	 public int levelBeh;
	public float startTime;
	public float animSpeed;
	public float animKey;
	GameObject sparks1;
	GameObject sparks2;
	
	
	ParticleEmitter sparks1Em;
	ParticleEmitter sparks2Em;
	
	bool sparks1EmEnable;
	bool sparks2EmEnable;	
  public float animateTime = 999994;
	bool startUpdate=true;
	void Update()
	{
	if(startUpdate)
   {Update2();
   }
   
	}
	void Update2()
	{
		// animKey grows 12 per second (30 × 0.4). The first sparks2 burst at key 27 therefore
		// starts about 2.25 s after Start2.
		animKey=30*(Time.time-startTime)*animSpeed;	 	
		switch (levelBeh) 
			{

			case 0:
				{
					if(animKey>27)
					{levelBeh=11;
						sparks2EmEnable=true;
					}
					
				}break;
			case 11:
				{
					if(animKey>30)
					{levelBeh=20;
						sparks2EmEnable=false;
					}
					
				}break;
				
			// This pair's entry threshold equals the previous exit threshold, so it is entered on
			// the next frame. sparks2 goes off and sparks1 comes on with no gap.
			case 20:
				{
					if(animKey>30)
					{levelBeh=21;
						sparks1EmEnable=true;
					}
					
				}break;
			case 21:
				{
					if(animKey>35)
					{levelBeh=30;
						sparks1EmEnable=false;
					}
					
				}break;				

			case 30:
				{
					if(animKey>35)
					{levelBeh=31;
						sparks2EmEnable=true;
					}
					
				}break;
			case 31:
				{
					if(animKey>39)
					{levelBeh=40;
						sparks2EmEnable=false;
					}
					
				}break;
				
			case 40:
				{
					if(animKey>39)
					{levelBeh=41;
						sparks1EmEnable=true;
					}
					
				}break;
			case 41:
				{
					if(animKey>43)
					{levelBeh=50;
						sparks1EmEnable=false;
					}
					
				}break;	

			case 50:
				{
					if(animKey>43)
					{levelBeh=51;
						sparks2EmEnable=true;
					}
					
				}break;
			case 51:
				{
					if(animKey>48)
					{levelBeh=60;
						sparks2EmEnable=false;
					}
					
				}break;			

			case 60:
				{
					if(animKey>48)
					{levelBeh=61;
						sparks1EmEnable=true;
					}
					
				}break;
			case 61:
				{
					if(animKey>51)
					{levelBeh=70;
						sparks1EmEnable=false;
					}
					
				}break;	

			// Entry at 52 is above the previous exit at 51, leaving roughly 1/12 s with neither
			// emitter on.
			case 70:
				{
					if(animKey>52)
					{levelBeh=71;
						sparks2EmEnable=true;
					}
					
				}break;
			case 71:
				{
					if(animKey>57)
					{levelBeh=80;
						sparks2EmEnable=false;
					}
					
				}break;			

			case 80:
				{
					if(animKey>57)
					{levelBeh=81;
						sparks1EmEnable=true;
					}
					
				}break;
			case 81:
				{
					if(animKey>62)
					{levelBeh=90;
						sparks1EmEnable=false;
					}
					
				}break;	

			case 90:
				{
					if(animKey>62)
					{levelBeh=91;
						sparks2EmEnable=true;
					}
					
				}break;
			case 91:
				{
					if(animKey>68)
					{levelBeh=100;
						sparks2EmEnable=false;
					}
					
				}break;			

			// Entry at 67 is below the previous exit at 68, so this state is passed on the first
			// frame it is reached.
			case 100:
				{
					if(animKey>67)
					{levelBeh=101;
						sparks1EmEnable=true;
					}
					
				}break;
			case 101:
				{
					if(animKey>71)
					{levelBeh=110;
						sparks1EmEnable=false;
					}
					
				}break;	

			case 110:
				{
					if(animKey>71)
					{levelBeh=111;
						sparks2EmEnable=true;
					}
					
				}break;
			case 111:
				{
					if(animKey>75)
					{levelBeh=120;
						sparks2EmEnable=false;
					}
					
				}break;	
			
			case 120:
				{
					if(animKey>75)
					{levelBeh=121;
						sparks1EmEnable=true;
					}
					
				}break;
			// No case handles 130, so from here both flags stay false and only the animation-end
			// check still acts.
			case 121:
				{
					if(animKey>80)
					{levelBeh=130;
						sparks1EmEnable=false;
					}
					
				}break;	
				
			} 

sparks1Em.particleEmitter.emit=sparks1EmEnable;
sparks2Em.particleEmitter.emit=sparks2EmEnable;		
if(!(gameObject.animation.isPlaying))
{End();
}
	}
	
	
	void Start2()
	{
    sparks1 = gameObject.transform.Find("sparks1").gameObject; 
    sparks1Em = sparks1.GetComponent<ParticleEmitter>();
    sparks1Em.particleEmitter.emit=false;
    sparks2 = gameObject.transform.Find("sparks2").gameObject; 
    sparks2Em = sparks2.GetComponent<ParticleEmitter>();   
    sparks2Em.particleEmitter.emit=false;
    levelBeh = 0;
    startTime = Time.time;
    animSpeed = 0.4f;
    animation["idle"].speed=animSpeed;
    animation.Play();
	}
	
	protected override void OnInit()
  {
  workingControls = "Menu";
  }
  protected override void OnKill()
  {
  }
  protected override void OnClick()
	{
	}
	
	protected override void OnStart()
	{
startUpdate=false;
Start2();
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
