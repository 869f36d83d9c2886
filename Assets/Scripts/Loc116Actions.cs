/*
 * Runs a step-by-step puzzle where each press of the chip named "Button" moves the green object
 * one point further along 34 child points, while 16 blue objects, each given a Square component, a
 * four-corner path and a move time, are started moving. Every Square gets the same one-element
 * collis array; when Update sees collis[0] set, the green sparks, fades out, jumps back to point 0
 * and fades back in. _curPoint holds the green's index into _listPoint and is stored under
 * "CurPoint" after tweened steps and after fades. Reaching index 33 solves the location, and
 * _canMove blocks new presses while a move or fade is running.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class Loc116Actions : MGActions
{
	public GameObject _green;
	public float _colSize;
	/// <summary>
	/// Index of the green's current point in _listPoint, from 0 (start) to 33 (solved).
	/// </summary>
	public int _curPoint;
	/// <summary>
	/// Set once a collision is being handled so Update starts only one FadeToStart; FadeToStart
	/// clears it at its end.
	/// </summary>
	public bool _fadeStarted;

	private GameObject _objSoundMove;
	private GameObject _foam;

	private List<GameObject> _listPoint = new List<GameObject>();
	private Hashtable _saved;

	/// <summary>
	/// Shared collision flag, one element. Arrays are passed by reference, so every Square holds
	/// this same array and a write to collis[0] through any of them is seen by Update.
	/// </summary>
	public bool[]collis = new bool[1];

	public bool _canMove = true;

	protected override void DoOnEnable()
	{
		Msg.AddListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
	}

	protected override void DoOnDisable()
	{
		Msg.RemoveListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
	}

	protected override void DoAwake()
	{
		timeBeforeLocationSolved = 2.0f;

		collis[0] = false;
		GameObject blue = windowControl.transform.FindChild("blue").gameObject;
		_green = windowControl.transform.FindChild("green").gameObject;

		_foam = (GameObject)Instantiate(Resources.Load("Particles/ElectricSparksSimpleNoAuto"));
		_foam.transform.parent = _green.transform;
		_foam.transform.localPosition = new Vector3(0,0,-10);
		// A third of the green's rendered width, handed to every Square as colSize.
		_colSize = _green.gameObject.renderer.bounds.size.x/3;

		// Collects children p1..p34 in order, so list index 0 is p1 and index 33 is p34.
		for(int i=1;i<=34;i++){
			GameObject point = windowControl.transform.FindChild("p"+i).gameObject;
			if(point!=null){
				_listPoint.Add(point);
			}
		}

		// One array is reused for every blue: DoBlue copies its contents into the Square, so
		// overwriting it for the next blue leaves earlier ones unchanged.
		Vector3[] path = new Vector3[4];
		float zp = 490;

		//1-ый
		path[0] = new Vector3(526.5f,264,zp);
		path[1] = new Vector3(585.5f,264,zp);
		path[2] = new Vector3(585.5f,306.5f,zp);
		path[3] = new Vector3(526.5f,306.5f,zp);
		GameObject blue1 = Sprt.SafeCopy(blue,true);
		DoBlue(blue1,path,20);

		//2-ой
		path[0] = new Vector3(422,308.5f,zp);
		path[1] = new Vector3(422,334.5f,zp);
		path[2] = new Vector3(585,334.5f,zp);
		path[3] = new Vector3(585,308.5f,zp);
		DoBlue(blue,path,20);

		//3-ий
		path[0] = new Vector3(392,356,zp);
		path[1] = new Vector3(323,357,zp);
		path[2] = new Vector3(323,385.5f,zp);
		path[3] = new Vector3(392,385.5f,zp);
		GameObject blue2 = Sprt.SafeCopy(blue,true);
		DoBlue(blue2,path,60);

		//4-ый
		path[0] = new Vector3(499.5f,360,zp);
		path[1] = new Vector3(418.5f,360,zp);
		path[2] = new Vector3(418.5f,386.5f,zp);
		path[3] = new Vector3(499.5f,386.5f,zp);
		GameObject blue4 = Sprt.SafeCopy(blue,true);
		DoBlue(blue4,path,15);

		//5-ый
		path[0] = new Vector3(583.5f,360,zp);
		path[1] = new Vector3(499.5f,360,zp);
		path[2] = new Vector3(499.5f,408.5f,zp);
		path[3] = new Vector3(583.5f,408.5f,zp);
		GameObject blue5 = Sprt.SafeCopy(blue,true);
		DoBlue(blue5,path,45);

		//6-ой
		path[0] = new Vector3(702.5f,314,zp);
		path[1] = new Vector3(622.5f,314,zp);
		path[2] = new Vector3(622.5f,389.5f,zp);
		path[3] = new Vector3(702.5f,389.5f,zp);
		GameObject blue6 = Sprt.SafeCopy(blue,true);
		DoBlue(blue6,path,50);

		//7-ой
		path[0] = new Vector3(699.5f,430,zp);
		path[1] = new Vector3(622.5f,430,zp);
		path[2] = new Vector3(622.5f,458,zp);
		path[3] = new Vector3(699.5f,458,zp);
		GameObject blue7 = Sprt.SafeCopy(blue,true);
		DoBlue(blue7,path,20);

		//8-ой
		path[0] = new Vector3(583,458,zp);
		path[1] = new Vector3(502,458,zp);
		path[2] = new Vector3(502,497,zp);
		path[3] = new Vector3(583,497,zp);
		GameObject blue8 = Sprt.SafeCopy(blue,true);
		DoBlue(blue8,path,10);

		//9-ый
		path[0] = new Vector3(482,425,zp);
		path[1] = new Vector3(392,425,zp);
		path[2] = new Vector3(392,460,zp);
		path[3] = new Vector3(482,460,zp);
		GameObject blue9 = Sprt.SafeCopy(blue,true);
		DoBlue(blue9,path,15);

		//10-ый
		path[0] = new Vector3(367,401.5f,zp);
		path[1] = new Vector3(324,401.5f,zp);
		path[2] = new Vector3(324,429,zp);
		path[3] = new Vector3(367,429,zp);
		GameObject blue10 = Sprt.SafeCopy(blue,true);
		DoBlue(blue10,path,6);

		//11-ый
		path[0] = new Vector3(394.5f,490,zp);
		path[1] = new Vector3(324.5f,490,zp);
		path[2] = new Vector3(324.5f,531.5f,zp);
		path[3] = new Vector3(394.5f,531.5f,zp);
		GameObject blue11 = Sprt.SafeCopy(blue,true);
		DoBlue(blue11,path,10);

		//12-ый
		path[0] = new Vector3(470,490,zp);
		path[1] = new Vector3(394,490,zp);
		path[2] = new Vector3(394,531.5f,zp);
		path[3] = new Vector3(470,531.5f,zp);
		GameObject blue12 = Sprt.SafeCopy(blue,true);
		DoBlue(blue12,path,20);

		//13-ый
		path[3] = new Vector3(694,474,zp);
		path[2] = new Vector3(598,476.5f,zp);
		path[1] = new Vector3(598,503,zp);
		path[0] = new Vector3(694,503,zp);
		GameObject blue13 = Sprt.SafeCopy(blue,true);
		DoBlue(blue13,path,20);

		//14-ый
		path[0] = new Vector3(572,553,zp);
		path[1] = new Vector3(470,553,zp);
		path[2] = new Vector3(470,587.5f,zp);
		path[3] = new Vector3(572,587.5f,zp);
		GameObject blue14 = Sprt.SafeCopy(blue,true);
		DoBlue(blue14,path,15);

		//15-ый
		path[0] = new Vector3(393,553,zp);
		path[1] = new Vector3(326.5f,553,zp);
		path[2] = new Vector3(326.5f,618.5f,zp);
		path[3] = new Vector3(393,618.5f,zp);
		GameObject blue15 = Sprt.SafeCopy(blue,true);
		DoBlue(blue15,path,15);

		//16-ый
		path[3] = new Vector3(470.5f,618.5f,zp);
		path[2] = new Vector3(416.5f,618.5f,zp);
		path[1] = new Vector3(416.5f,665,zp);
		path[0] = new Vector3(470.5f,665,zp);
		GameObject blue16 = Sprt.SafeCopy(blue,true);
		DoBlue(blue16,path,15);

		_objSoundMove = new GameObject("SoundMoveObj");
		_objSoundMove.transform.parent = gameObject.transform;
	}

	public void Update()
	{
		// Keeps the looping move sound from playing while the window isn't shown.
		if(windowControl.iState!=WindowState.Show){
			SoundMgr.StopSound(_objSoundMove);
		}

		if(collis[0]==true && _fadeStarted==false){
			SoundMgr.StopSound(_objSoundMove);
			_fadeStarted = true;

			if(Stat.isDebug) Debug.Log("Столкновение!!!");
			// _curPoint is zeroed right away so a save or solve check during the fade already sees
			// the start position.
			_curPoint = 0;
			StartCoroutine(FadeToStart(0, true));
		}
	}

	/// <summary>
	/// Attaches a spark effect and a Square to the given blue, copies the four corners into it,
	/// shares _green, _colSize and collis with it, puts the blue at path[3] and starts its motion;
	/// tmMove defaults to 20.
	/// </summary>
	public void DoBlue(GameObject blue, Vector3[] path, float tmMove = 20f)
	{
		GameObject lightning = (GameObject)Instantiate(Resources.Load("Particles/L116ElectroSparks_1"));
		lightning.transform.parent = blue.transform;
		lightning.transform.localPosition = new Vector3(0,0,-10);

		blue.AddComponent<Square>();
		Square squ = blue.GetComponent<Square>();

		if(squ!=null){
			path.CopyTo(squ.path,0);
			squ.blueObj = blue;
			squ.tmMove = tmMove;
			squ.greenObj = _green;
			squ.colSize = _colSize;
			squ.collis = collis;

			blue.transform.localPosition = path[3];
			squ.StartMove();
		}
	}

	private void ChipMouseDown(object paramHash)
	{
		Hashtable ht = paramHash as Hashtable;
		if (ht == null) return;
		BaseControl Sender = (BaseControl)ht["Sender"];
		if (Sender == null) return;
		string sName = Sender.iName;

		// Presses are ignored while a move or fade is running.
		if(sName == "Button" && _canMove == true){
			MoveGreen();
		}
	}

	/// <summary>
	/// Starts the move to the next point, or to point 0 when toStart is set. For example, with
	/// _curPoint 5 it tweens to _listPoint[6] at speed 50 and AfterStopGreen later raises _curPoint
	/// to 6. The step from 32 to 33 goes through MoveGreen33 instead. When _curPoint is already 33
	/// nothing moves and _canMove stays false, so no more presses are taken.
	/// </summary>
	public void MoveGreen(bool toStart=false)
	{
		float tmMove = 50;
		_canMove = false;
		int point = _curPoint+1;
		if(toStart==true){
			point = 0;
			_curPoint = 0;
		}

		if(_curPoint<33){
			if(_curPoint == 32){
				StartCoroutine("MoveGreen33");
			}else{
				SoundMgr.PlaySound(_objSoundMove, windowControl.iName+"/ElectroMove", true, false, 999, false);
				Vector3 pointPos = _listPoint[point].transform.localPosition;
				Vector3 toPos = new Vector3(pointPos.x, pointPos.y, _green.transform.localPosition.z);
				// The tween is named "tweenGreen" so FadeToStart can stop it by name; toStart is
				// passed through to AfterStopGreen.
				iTween.MoveTo(_green,iTween.Hash("name","tweenGreen", "isLocal",true, "position",toPos, "easetype",iTween.EaseType.linear, "oncomplete","AfterStopGreen","oncompletetarget",gameObject,"oncompleteparams",toStart,"speed",tmMove));
			}
		}
	}

	/// <summary>
	/// Places the green on a point at once, keeping its own z; indexes outside 0..33 are ignored
	/// without change.
	/// </summary>
	public void MoveGreenNow(int point){
		if(point>33 || point<0) return;
		Vector3 movePos = _listPoint[point].transform.localPosition;
		_green.transform.localPosition = new Vector3(movePos.x, movePos.y, _green.transform.localPosition.z);
		_curPoint = point;
	}

	public void AfterStopGreen(object toStart)
	{
		SoundMgr.StopSound(_objSoundMove);

		// A return-to-start move has already set _curPoint to 0, so only forward moves count a
		// step here.
		if((bool)toStart==false){
			_curPoint++;
		}
		_canMove = true;
		CheckSolve();
		SaveToConfig();
	}

	/// <summary>
	/// Sends the green to the given point: stops any running step tween, optionally sparks with one
	/// of three random sounds (Range(0,3) gives 0, 1 or 2), fades out over one second, jumps, fades
	/// in over one second, saves, then clears the collision flags and allows presses again.
	/// </summary>
	public IEnumerator FadeToStart(int point, bool showPart)
	{
		float tmFade = 1;

		_canMove = false;
		iTween.StopByName(_green,"tweenGreen");
		if(showPart){
			_foam.GetComponentInChildren<ParticleEmitter>().emit = true;
			switch( UnityEngine.Random.Range(0,3)){
			    case 0:
				    SoundMgr.PlaySound(null, "ElectroSparks1", false, false, 999, false);
				    break;
			    case 1:
				    SoundMgr.PlaySound(null, "ElectroSparks2", false, false, 999, false);
				    break;
			    default:
					SoundMgr.PlaySound(null, "ElectroSparks3", false, false, 999, false);
					break;
				}
		}

		// The jump happens only after the fade-out wait, so the green is hidden when it changes
		// position.
		Sprt.FadeShow(_green,false, 1, tmFade,false,true);
		yield return new WaitForSeconds(tmFade);
		_foam.GetComponentInChildren<ParticleEmitter>().emit = false;
		MoveGreenNow(point);

		Sprt.FadeShow(_green,true, 1, tmFade,false,true);
		yield return new WaitForSeconds(tmFade);
		SaveToConfig();

		_curPoint = point;
		_fadeStarted = false;
		collis[0] = false;
		_canMove = true;
	}

	/// <summary>
	/// Moves the green from point 32 to 33 in two 0.5-second legs, first to the fixed position
	/// (499, 666.5) and then onto the last point, before raising _curPoint to 33 and checking the
	/// solve.
	/// </summary>
	public IEnumerator MoveGreen33()
	{
		_canMove = false;
		float tmMove = 0.5f;

		SoundMgr.PlaySound(_objSoundMove, windowControl.iName+"/ElectroMove", true, false, 999, false);
		Vector3 movePos = new Vector3(499,666.5f,_green.transform.localPosition.z);
		iTween.MoveTo(_green,iTween.Hash("isLocal", true, "position",movePos, "easetype",iTween.EaseType.linear, "time",tmMove));
		yield return new WaitForSeconds(tmMove);

		Vector3 posPoint = _listPoint[_curPoint+1].transform.localPosition;
		movePos = new Vector3(posPoint.x,posPoint.y,_green.transform.localPosition.z);
		iTween.MoveTo(_green,iTween.Hash("isLocal", true, "position",movePos, "easetype",iTween.EaseType.linear, "time",tmMove));
		yield return new WaitForSeconds(tmMove);
		SoundMgr.StopSound(_objSoundMove);
		_curPoint++;

		CheckSolve();
		_canMove = true;
	}

	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		// With no saved table nothing is restored and _saved stays as it was.
		if (miniGameSaved != null)
		{
			_saved = miniGameSaved;
			GetSavedPos();
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		// Writes the current point into _saved, the table received in DoSetFromConfig.
		SetSavedPos();
		miniGameSaved = _saved;
	}

	protected override bool DoCheckSolve()
	{
		bool res = false;
		// Solved only on index 33, the last of the 34 points.
		if(_curPoint == 33){
			res = true;
		}

		if(res==true){
			if(Stat.isDebug) Debug.Log("Решено!");
		}else{
			if(Stat.isDebug) Debug.Log("НЕ Решено!");
		}
		return res;
	}

	// ------------------------------------------------------------------------
	// Работа с сохраненными автоматом вещами
	// ------------------------------------------------------------------------
	private bool GetSavedPos()
	{
		bool exist = false;
		// The stored value is unboxed as int and applied through MoveGreenNow, which ignores
		// values outside 0..33; the result tells whether the key was present.
		if (_saved.Contains("CurPoint")) {
			exist = true;
			int curPoint = (int)_saved["CurPoint"];
			MoveGreenNow(curPoint);
		}
		return exist;
	}

	private void SetSavedPos()
	{
		// Makes sure the key exists before AddEx stores _curPoint under it.
		if (!_saved.Contains("CurPoint")) _saved.Add("CurPoint", (int)0);
		_saved.AddEx("CurPoint",_curPoint);
	}

	// ------------------------------------------------------------------------
	// Работа с сбросом мини-игры
	// ------------------------------------------------------------------------
	protected override void DoReset()
	{
		// Resets by fading to point 0 without sparks or sound.
		StartCoroutine(FadeToStart(0, false));
	}

	protected override void DoQuickSolve()
	{
		// Quick solve fades the green onto point 33, which DoCheckSolve counts as solved.
		StartCoroutine(FadeToStart(33, false));
		base.DoQuickSolve();
	}
}
