/*
 * Plays the prefab's idle animation at 0.45 speed and finishes once that animation stops. OnStart
 * resets the scale and starts playback through Start2. Update then polls the animation each frame
 * through Update2, and when it has stopped, End disables the control and runs the callback.
 */
using UnityEngine;
using System.Collections;
using ObteRia;
using System.Collections.Generic;
public class Knife : FXPrefab
{
	GameObject body;
// Update is called once per frame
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
if(!gameObject.animation.isPlaying)
{
 End();
}
}

void Start2()
{
      transform .localScale =new Vector3(1,1,1); 
  animation["idle"].speed=0.45f;  
    animation .Play();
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
// The flag is cleared around Start2 so Update2 does not poll the animation while playback is being
// set up.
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
