/*
 * Runs a small stage machine for a paper overlay, with the current stage held in levelBeh. The
 * "back" material fades in, and the cursor then becomes a hand while it is over a fixed rectangle.
 * A click there plays "run", fades the material out and ends. Update2 advances the stages each
 * frame (0 fade in, 10 hover, 100 start run, 110 fade out, 999 end), and OnClick is the only way
 * from 10 to 100. Start2 must run first to find "back" and reset alpha and stage.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

using System.Collections.Generic;
public class Loc_004z3_Paper : FXPrefab
{
  public int levelBeh;
	public float startTime;
	public float animSpeed;
	public float animKey;
	public float cX;
	public float cY;
 public float backMatAlpha;
	GameObject back;
		bool cursorHand;
	public Material backMat;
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
		float deltaTime=Time.deltaTime;
		switch (levelBeh) 
		{
        
			        case 0:{backMatAlpha +=1f*deltaTime;
				if(backMatAlpha>1)levelBeh=10;

				} break; 
				  
			        case 10:{
             cX = Cur.worldPos.x;
             cY = Cur.worldPos.y;
              
              // The hover rectangle uses exclusive bounds. For example, (500, 400) shows the hand,
              // while (260, 400) does not.
              if(cX>260&&cX<730&&cY>140&&cY<680)
              {
              if(!cursorHand)
              {cursorHand = true;
              Cur.Set("Hand");
              
              }
              }
              else
              {
if(cursorHand){
              cursorHand=false;
        Cur.Set("Default");
        }}
              }break;	
			  case 100:
				{levelBeh=110;
				animSpeed=0.4f;
				animation["run"].speed =animSpeed;
					
					animation.Play("run");
					
				}break; 
        case 110:{
          backMatAlpha -=1f*deltaTime;
          if(backMatAlpha<0)levelBeh=999;
        }break;
				case 999:
				{End();
					
				}break;
                
		}


        // Alpha is written every frame in every stage. It can pass 1 before stage 0 ends: 0.97
        // plus one step with deltaTime 0.05 gives 1.02.
        backMat.color =new Color(1f,1f,1f,backMatAlpha);	
	}
	
	
			protected override void OnClick() 
	{
	if(levelBeh==10 && cursorHand){					Cur.Set("Default");
levelBeh=100;}				
	}
	

	
	void Start2()
	{
    back = gameObject.transform.Find("back").gameObject;
    backMat = back.renderer.material;
    backMatAlpha = 0;
    backMat.color=new Color(1f,1f,1f,backMatAlpha);
		levelBeh = 0;
		startTime = Time.time;
				animSpeed=0.4f;
				animation["idle"].speed=animSpeed;
				animation.Play();
				HideBones(gameObject);
  
	}
		public static void HideBones(GameObject obj)
	{
foreach (Transform child in obj.transform)   
				{
GameObject go;
							 go = child.gameObject;
							// The Length check guards Substring against names shorter than four
							// characters. The method recurses, so every descendant is visited, not
							// just direct children.
							if(go.name.Length>=4 && go.name.Substring(0,4)=="bone")go.renderer .enabled =false;
							HideBones(go);
							}
	}
 	
	
 	
	
	protected override void OnInit()
  {
  workingControls = "Menu";
  }
  protected override void OnKill()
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
