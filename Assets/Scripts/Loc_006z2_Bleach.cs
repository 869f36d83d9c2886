/*
 * Plays the idle animation at 0.36 speed and finishes when it stops. While it plays, it switches
 * three particle emitters on together during one window of the animation, measured in frames.
 * Start2 finds the emitters under Plane01/L006z2Poison, turns them off and records startTime.
 * Update2 turns the time elapsed since startTime into animKey.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

using System.Collections.Generic;
public class Loc_006z2_Bleach : FXPrefab
{
    public int levelBeh;
	public float startTime;
	public float animSpeed;
	public float animKey;
	public GameObject sparks1;
	public GameObject sparks2;
	public GameObject sparks3;
	ParticleEmitter sparks1Em;
	ParticleEmitter sparks2Em;
	ParticleEmitter sparks3Em;
  bool sparks1EmEnable;
        public float animateTime=999994;
	bool startUpdate=true;
	void Update()
	{
	if(startUpdate)
   {Update2();
   }
   
	}
		void Update2()
	{
		// animKey counts animation frames at 30 per second scaled by animSpeed, about 10.8 per
		// second. The 42 to 58 window is therefore roughly 3.9 s to 5.4 s after start; at 5 s,
		// animKey is 54 and all three emit.
		animKey=30*(Time.time-startTime)*animSpeed;	 	

// The flag is reset every frame, so the emitters go off as soon as animKey leaves the window.
sparks1EmEnable=false;
if(animKey>42 && animKey<58)
{            
sparks1EmEnable=true;
} 
sparks1Em.particleEmitter.emit=sparks1EmEnable;
sparks2Em.particleEmitter.emit=sparks1EmEnable;		
sparks3Em.particleEmitter.emit=sparks1EmEnable;		
if(!(gameObject.animation.isPlaying))
{End();
}
	}
	
	
	void Start2()
	{
    sparks1 = gameObject.transform.Find("Plane01/L006z2Poison/Foam").gameObject; 
    sparks1Em = sparks1.GetComponent<ParticleEmitter>();
    sparks1Em.particleEmitter.emit=false;
    sparks2 = gameObject.transform.Find("Plane01/L006z2Poison/Sparks1").gameObject; 
    sparks2Em = sparks2.GetComponent<ParticleEmitter>();   
    sparks2Em.particleEmitter.emit=false;
    sparks3 = gameObject.transform.Find("Plane01/L006z2Poison/Sparks2").gameObject; 
    sparks3Em = sparks3.GetComponent<ParticleEmitter>();
    sparks3Em.particleEmitter.emit=false;
    levelBeh = 0;
    startTime = Time.time;
    animSpeed = 0.36f;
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
