	/*
	 * Runs a clock-face puzzle with an hour hand and a minute hand that the player drags. DoAwake
	 * puts each hand under its own pivot object at _center. While this window is current, Update
	 * picks a pivot with a raycast on a left click and turns it toward the cursor while the button
	 * is held. On release it snaps the pivot to the nearest of twelve dial angles, then calls
	 * CheckSolve and SaveToConfig. The pivots' z rotations are the shared state: DoCheckSolve
	 * compares them with target angles, and the saved table stores and restores them under PosH
	 * and PosM.
	 */
	using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class Loc004zoom6Actions : MGActions {
	GameObject _arrow;
	BaseMasterInterfaceControl _mArrow; //минуты
	BaseMasterInterfaceControl _hArrow; //часы
	GameObject _lookObjH; //вращающийся пустой объект для стрелки часы
	GameObject _lookObjM; //вращающийся пустой объект для стрелки минуты
	Vector3 _global; //координаты объекта в глобальных координатах
	Vector3 _center = new Vector3(501f,429f,875f);
	float _angleH = 52f; //Угол между часами и прямой, проходящей через центр стрелки и курсор
	float _angleM = 20f; //Угол между минутами и прямой, проходящей через центр стрелки и курсор
	float[] _anglArr = new float[12]; //массив углов-значений циферблата
	/// <summary>
	/// Snap angles in degrees for the hour pivot's z rotation, one per dial mark; DoCheckSolve uses
	/// index 6 (282) as the hour target.
	/// </summary>
	float[] _angleArrH = new float[]{103f, 71.5f, 40.6f, 5f, 335.7f, 309.8f, 282f, 252f, 219.5f, 186.4f, 155f, 128f}; //массив углов-значений циферблата для часов
	/// <summary>
	/// Snap angles for the minute pivot; DoCheckSolve uses index 1 (107) as the minute target.
	/// </summary>
	float[] _angleArrM = new float[]{136.7f, 107f, 72.8f, 40f, 10.5f, 343.6f, 317f, 287.5f, 252.8f, 220.1f, 189.8f, 163f}; //массив углов-значений циферблата для минут
	float _anglek; //Угол между положением стрелки и прямой, проходящей через центр стрелки и курсор. Несет в себе поправку на стрелку
	/// <summary>
	/// True from a click on a hand until the button is released; it gates both the drag and the
	/// snap.
	/// </summary>
	bool _arrowMove;
	bool _hours; //признак какая стрелка нужна - часовая или минутная
	private Hashtable _saved;
	
	bool myDebug = true;
	
	public Loc004zoom6Actions() {}
	
	protected override void DoOnEnable() {
	}

	protected override void DoOnDisable() {
	}
		
	protected override void DoAwake() {
		int i = 0;
		// Fills _anglArr with twelve values from -150 to 180 in 30° steps.
		for (int j = -150; j <= 180; j+= 30)
		{
			_anglArr[i] = j;
			i++;
		}
		_mArrow = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Arrow1_1");
		_hArrow = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Arrow2_1");

		if (_hArrow && Stat.isDebug && myDebug){
			Debug.Log("Есть Arrow2_1");
		}

		Transform targetH = this.gameObject.transform.FindChild("LookAtAnchorH");
		if (targetH != null){
			_lookObjH = targetH.gameObject;
		}
		else {
			_lookObjH = new GameObject("LookAtAnchorH");
		}
		_lookObjH.transform.parent = this.gameObject.transform;
		_lookObjH.transform.localPosition = _center;
		// The hand is reparented before the pivot is turned to z 150, so it turns with the pivot;
		// from then on, rotating the pivot alone moves the hand.
		_hArrow.transform.parent = _lookObjH.transform;
		_lookObjH.transform.eulerAngles = new Vector3(0f,0f,150f);
		

		Transform targetM = this.gameObject.transform.FindChild("LookAtAnchorM");
		if (targetM != null){
			_lookObjM = targetM.gameObject;
		}
		else {
			_lookObjM = new GameObject("LookAtAnchorM");
		}
		_lookObjM.transform.parent = this.gameObject.transform;
		_lookObjM.transform.localPosition = _center;
		_mArrow.transform.parent = _lookObjM.transform;
		_lookObjM.transform.eulerAngles = new Vector3(0f,0f,150f);
		// World position taken once here; Update adds its z to _center.z to get the depth of the
		// look target.
		_global = this.gameObject.transform.position;
	}
	
	public float GetAngleH(float curAngle){
		float dMin = 180f;
		float ans = 0f;

		foreach ( float angle in _angleArrH ){
			// DeltaAngle gives the signed shortest difference within ±180, so wrap-around counts:
			// curAngle 300 is 9.8 from 309.8 and 18 from 282, so 309.8 is picked; with dMin
			// starting at 180, a value exactly 180 from every mark returns 0.
			float d = Mathf.Abs(Mathf.DeltaAngle(angle, curAngle));
			if (d < dMin){
				ans = angle;
				dMin = d;
			}
		}

		return ans;
	}
	public float GetAngleM(float curAngle){
		float dMin = 180f;
		float ans = 0f;

		foreach ( float angle in _angleArrM ){
			// Same nearest-mark search on the minute table, e.g. 0 snaps to 10.5 (d 10.5) rather
			// than 343.6 (d 16.4).
			float d = Mathf.Abs(Mathf.DeltaAngle(angle, curAngle));
			if (d < dMin){
				ans = angle;
				dMin = d;
			}
		}

		return ans;
	}
	
	public void Update() {
		
		// Input is handled only while this window is the current one in WindowMgr.
		if (this.gameObject != null && WindowMgr.GetCurrentWindowControl() != null && this.gameObject == WindowMgr.GetCurrentWindowControl().gameObject){
			
			Vector2 mPos = (Vector2)Cur.worldPos;
			// The cursor is converted into this object's local space, and only x and y are kept.
			mPos = (Vector2)this.gameObject.transform.InverseTransformPoint(mPos);
			
			if (_arrowMove && _arrow){
				
				_arrow.transform.LookAt(new Vector3(mPos.x, mPos.y, _global.z + _center.z), Vector3.forward);//Это единственная гениальная функция, которая все решала ))
				// LookAt yields a full rotation; only its z is kept, minus the grab offset
				// _anglek, so the pivot turns in the dial plane.
				_arrow.transform.eulerAngles = new Vector3(0f,0f, _arrow.transform.eulerAngles.z - _anglek);
			}
			
			// Release is tested before press, so a frame that has both handles the release and
			// ignores the press.
			if( Input.GetMouseButtonUp(0) && _arrowMove && _arrow ) {
				//Округляем до ближайшего момента пересечения часов или минут
				float anglz = GetAngleH(_arrow.transform.eulerAngles.z); 
					
				if (_hours == false){
					anglz = GetAngleM(_arrow.transform.eulerAngles.z);
				}
				
				_arrow.transform.eulerAngles = new Vector3(0f,0f, anglz);
	
				_arrowMove = false;
				
				// The hand is snapped before CheckSolve and SaveToConfig, so both see a dial-mark
				// angle.
				CheckSolve();
				SaveToConfig();
			
			} else if (Input.GetMouseButtonDown(0)) {
				//Определяем подо что мы кликнули. Если не по стрелкам - ничего не делаем
				
				
				Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
	
				RaycastHit[] hits = Physics.RaycastAll(ray);
  
				var hitsDistancesSorted = new List<RaycastHit>(hits.Length);
        		hitsDistancesSorted.AddRange(hits);

				if (hitsDistancesSorted.Count > 0){
					// The first hit in array order whose name matches a hand wins; later hits are
					// ignored.
					for (int i = 0; i < hitsDistancesSorted.Count; i++) {
						string tmpName = hitsDistancesSorted[i].transform.gameObject.name;
						if (Stat.isDebug && myDebug) {
							Debug.Log("Под курсором мыши =" + tmpName);
						}

						// Lowercase arrow2_1 selects the hour pivot and arrow1_1 the minute pivot,
						// each with its own offset and _hours flag.
						if (tmpName == "arrow2_1") {
							if (Stat.isDebug && myDebug) {
								Debug.Log("Есть такой Chip");				
							}
	
							_arrow = _lookObjH;
							_arrowMove = true;
							_anglek = _angleH;	
							_hours = true;
							break;		
						}
						else if (tmpName == "arrow1_1") {
							if (Stat.isDebug && myDebug) {
								Debug.Log("Есть такой Chip");				
							}
							
							_arrow = _lookObjM;
							_arrowMove = true;
							_anglek = _angleM;	
							_hours = false;
							break;
						}
					}
				}
			}
		}
	}	
	
	void ChipMouseDown(object paramHash) {
		Hashtable HashParams = paramHash as Hashtable;
		if (HashParams == null)
			return;
	
		BaseControl ctrl = (BaseControl)HashParams["Sender"];
		if (ctrl == null)
			return;
		
		string tmpName = ctrl.iName;
		// The name is read as a two-character prefix and a one-digit number. A name shorter than
		// three characters makes Substring throw, and a non-digit third character makes
		// Convert.ToInt32 throw. The values are only logged.
		string str1 = tmpName.Substring(0, 2);
		string sNum = tmpName.Substring(2, 1);
		int num = Convert.ToInt32(sNum);
		
		if (Stat.isDebug && myDebug) {
			Debug.Log("Двигаем " + str1 + ", " + num);				
		}
	}

    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
		// A null table keeps the DoAwake rotations and leaves _saved unchanged.
		if (miniGameSaved != null){
			_saved = miniGameSaved;
			GetSavedPos();
		}
    }
	
    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
		// SetSavedPos writes into _saved, which must already hold the table from DoSetFromConfig.
		SetSavedPos();
		miniGameSaved = _saved;
    }
	
	private bool GetSavedPos(){
		bool ret = false;
		
		// Each key is optional; if one is missing, that pivot keeps its current rotation.
		if (_saved.Contains("PosH")){
			float anglez = (float)_saved["PosH"];	
			_lookObjH.transform.eulerAngles = new Vector3(0f,0f,anglez);
		}
		if (_saved.Contains("PosM")){
			float anglez = (float)_saved["PosM"];	
			_lookObjM.transform.eulerAngles = new Vector3(0f,0f,anglez);
		}
		return ret;
	} 
	
	private void SetSavedPos(){
		// A missing key is first created with 150, the DoAwake start angle, before AddEx writes
		// the current z.
		if (!_saved.Contains("PosH")){
			_saved.Add("PosH", 150);
		}
		_saved.AddEx("PosH", _lookObjH.transform.eulerAngles.z);

		if (!_saved.Contains("PosM")){
			_saved.Add("PosM", 150);
		}	
		_saved.AddEx("PosM", _lookObjM.transform.eulerAngles.z);
	}
	
    protected override bool DoCheckSolve()
    {
		bool ret = false;
		float adx = Mathf.Abs(Mathf.DeltaAngle(_lookObjH.transform.eulerAngles.z ,_angleArrH[6]));	
		float ady = Mathf.Abs(Mathf.DeltaAngle(_lookObjM.transform.eulerAngles.z ,_angleArrM[1]));	
		// Solved only when both pivots are within 1° of their targets, hour 282 and minute 107;
		// through DeltaAngle, 359 against 1 counts as 2°.
		if (adx < 1f && ady < 1f ){
			ret = true;
		}
		if (ret){
			if (Stat.isDebug && myDebug) {
				Debug.Log("Решено!");
			}
		}
		else{		
			if (Stat.isDebug && myDebug) {
				Debug.Log("НЕ Решено!");
			}
		}
		return ret;
	}
}	
