/*
 * Runs a light-reflection puzzle built from five rotatable mirrors. Each mirror steps through
 * three angles, and for each angle a lookup table gives, per incoming source, the outgoing ray's
 * angle and length and the next mirror it hits. The ray chain is rebuilt from those tables by
 * cloning a hidden line template. Mirrors are placed one at a time through TurnThis, and once all
 * five are placed, StartMiniGame draws the first chain. After that, clicks rotate mirrors, and the
 * puzzle is solved when the mirrors along the chain show the angle indices in keypos. Progress is
 * saved to the window config, and QuickSolve animates every mirror to its solved angle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class Loc115Actions : MonoBehaviour {
	/// <summary>
	/// One mirror. go is the anchor made by CrAnch, and it is what gets rotated. pos is that
	/// anchor's local position, where its outgoing ray starts. curAngle indexes both rays and rs.
	/// </summary>
	private class Mirror {
		public GameObject go;
		public GameObject lamp;
		public float iAngle;
		public bool isReflect;
		public Vector3 pos;
		public float initAngle;
		public int curAngle;
		/// <summary>
		/// One 6x4 table per angle index. The row is the incoming source: a mirror index, or 5 for
		/// the initial beam. Column 1 is the ray angle, column 2 is the next mirror or -1 to end,
		/// and column 3 is the ray's length scale. Column 0 is not read.
		/// </summary>
		public float[][,] rs;
		public Ray[] rays;

		public static Loc115Actions.Mirror Create(GameObject _go, Ray[] _rays, float _iAngle) {
			Loc115Actions.Mirror m = new Loc115Actions.Mirror();
			m.go = _go;
			m.pos = m.go.transform.localPosition;
			m.curAngle = 0;
			m.initAngle = _rays[0].rotate;
			m.rays = _rays;
			m.iAngle = _iAngle;
			// Starts at angle index 0, so the rotation is rays[0].rotate plus the offset; for the
			// first mirror that is 20 + -40 = -20 degrees.
			_go.transform.localRotation = Quaternion.AngleAxis(_rays[0].rotate + _iAngle, Vector3.forward);
			return m;
		}

		/// <summary>
		/// Parents the lamp to the anchor's parent rather than to the anchor, so it does not turn
		/// with the mirror.
		/// </summary>
		public void CreateLamp(GameObject _lamp) {
			Debug.Log("parent: " + go.transform.parent.gameObject.name);
			lamp = _lamp;
			lamp.transform.parent = go.transform.parent.gameObject.transform;
		}

		/// <summary>
		/// Advances curAngle cyclically and returns the absolute z rotation for the new index. With
		/// three rays the index goes 0, 1, 2, 0, so from 2 it returns rays[0].rotate + iAngle.
		/// </summary>
		public float NextAngle() {
			int maxLength = this.rays.Length - 1;
			if (this.curAngle == maxLength) curAngle = 0;
			else this.curAngle++;
			return rays[curAngle].rotate + iAngle;
		}

		public void Update(Vector3 _pos, int _num) {
		}
	}

	/// <summary>
	/// One selectable angle of a mirror; rotate is the value that NextAngle and SetFromConfig add
	/// to the mirror's offset.
	/// </summary>
	class Ray {
		public float rotate;
		public float scale;
		public int numMir;

		public static Loc115Actions.Ray Create(float _angle, int num, float _scale) {
			Loc115Actions.Ray r = new Loc115Actions.Ray();
			r.rotate = _angle;
			r.scale = _scale;
			r.numMir = num;
			return r;
		}
	}
	enum color {none, yellow, red};
	private BaseWindowControl _windowControl;
	/// <summary>
	/// Mirror indices along the current ray, in order from the initial beam; rayCast holds the ray
	/// object for each position at the same index.
	/// </summary>
	List<int> ReflectMirrors = new List<int>();
	bool _solved;
	bool _doAnimate;
	GameObject _ray;
	Mirror[] _mirrors;
	GameObject _rayAnch;
	Hashtable _saved;
	GameObject[] rayCast = new GameObject[5];
	Vector2 _moveOffset;
	GameObject _Ray;
	GameObject _Ray1;
	GameObject _Ray2;
	float[][,] _rs;
	int countSet;
	GameObject _dark;
	/// <summary>
	/// Delay in seconds before LocationSolved is sent.
	/// </summary>
	float tmMove = 0.2f;
	/// <summary>
	/// Only element 0 is used, as the incoming-source row for the first rebuilt segment.
	/// </summary>
	int[] _rc = new int[5];
	bool Ray2Created;
	/// <summary>
	/// One required angle index per position. CheckSolve compares it against chain order, while
	/// SetInPlaces compares it against mirror index order.
	/// </summary>
	string keypos = "11212";

	/// <summary>
	/// Listeners are added while enabled and removed in OnDisable with matching delegates;
	/// QuickSolve is a global message, and the others are tied to this object.
	/// </summary>
	void OnEnable() {
		Msg.AddListener(gameObject, "TurnThis", new MsgDelegate1(TurnThis));
		Msg.AddListener(gameObject, "SetFromConfig", new MsgDelegate1(SetFromConfig));
		Msg.AddListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
		Msg.AddListener("QuickSolve", new MsgDelegate0(QuickSolve));
	}
	void OnDisable() {
		Msg.RemoveListener(gameObject, "TurnThis", new MsgDelegate1(TurnThis));
		Msg.RemoveListener(gameObject, "SetFromConfig", new MsgDelegate1(SetFromConfig));
		Msg.RemoveListener(gameObject, "ChipMouseDown", new MsgDelegate1(ChipMouseDown));
		Msg.RemoveListener("QuickSolve", new MsgDelegate0(QuickSolve));
	}

	public void Awake() {
		this._windowControl = gameObject.GetComponent<BaseWindowControl>();

		this._dark = BaseControl.FindChildGO(gameObject, "dark", true);
		// Hides the dark overlay at once; FinalMove fades it in later.
		Sprt.FadeShow(this._dark, false, 0, 0f, false, true);
		this._mirrors = new Mirror[5];

		// Each mirror gets three Ray angles and three tables, and table k goes with rays[k], as
		// the angle comments show, whatever order the slots are filled in.
		Ray[] r = new Ray[3];
		r[0] = Ray.Create(20, -1, 0.9f);
		r[1] = Ray.Create(30, 4, 1.6f);
		r[2] = Ray.Create(40, 1, 2.4f);
		this._rs = new float[3][,] {	// первоначальные зеркала
			//	                   Rnum   Angle  refMir  scale
			new float[,] { 	// angle: 20
						{0,  0,    0,     0},
						{1,  42,   4,     1.6f},
						{2,  46.5f,1,     2.4f},
						{3,  61,   2,     2.4f},
						{4,  90,   -1,    1},
						{-1, 52,   3,    0.9f}
						},		
			new float[,] { 	// angle: 30
						{0,  0,    0,     0},
						{1,  42,   4,     1.6f},
						{2,  46.5f,1,     2.4f},
						{3,  61,   2,     2.4f},
						{4,  90,   -1,    1},
						{-1, 76,   1,     2.4f}
						}, 		
			new float[,] { 	// angle: 40
						{0,  0,    0,     0},
						{1,  42,   4,     1.6f},
						{2,  46.5f,1,     2.4f},
						{3,  61,   2,     2.4f},
						{4,  90,   -1,    1},
						{-1, 105,   2,    2.5f}
						}
					};
		var gm = ((Component)this._windowControl.iInterfaceControls["Mr1"]).gameObject;
		// The first mirror has no lamp, so an empty GameObject fills CrAnch's lamp slot and its
		// lamp field stays unset; CheckLamps skips index 0.
		this._mirrors[0] = Mirror.Create(this.CrAnch(gm, new GameObject(), 815, 451), r, -40);	// Mirror1
		this._mirrors[0].rs = this._rs;

		
		r = new Ray[3];
		r[1] = Ray.Create(37, 2, 1.3f);
		r[2] = Ray.Create(75, -1, 1.0f);
		r[0] = Ray.Create(55, -1, 1.0f);
		this._rs = new float[3][,] {	// первоначальные зеркала
			//	                   Rnum   Angle  refMir  scale
			new float[,] { 	// angle: 55
						{-1, -120, -1,    1.5f},
						{0,  0,    0,     0},
						{2,  -20.5f,-1,   2.4f},
						{3,  61,   2,     2.4f},
						{4,  90,   -1,    1},
						{-1, 52,   3,    0.9f}
						},		
			new float[,] { 	// angle: 37
						{-1, 178,  2,     1.3f},
						{0,  0,    0,     0},
						{2,  -70f, -1,   2.4f},
						{3,  61,   2,     2.4f},
						{4,  90,   -1,    1},
						{-1, 52,   3,    0.9f}
						},
			new float[,] { 	// angle: 75
						{-1, -86,  4,     0.9f},
						{0,  0,    0,     0},
						{2,  -5f,  -1,   2.4f},
						{3,  61,   2,     2.4f},
						{4,  90,   -1,    1},
						{-1, 52,   3,    0.9f}
						}
					};
		gm = ((Component)this._windowControl.iInterfaceControls["Mr2"]).gameObject;
		this._mirrors[1] = Mirror.Create(this.CrAnch(gm, ((Component)this._windowControl.iInterfaceControls["Sm2"]).gameObject, 167, 624), r, -37);	// Mirror2
		this._mirrors[1].rs = this._rs;
		this._mirrors[1].lamp = ((Component)this._windowControl.iInterfaceControls["Sm2"]).gameObject;

		r = new Ray[3];
		r[2] = Ray.Create(0, 3, 2.1f);
		r[1] = Ray.Create(-10, -1, 1.0f);
		r[0] = Ray.Create(-28, -1, 1.0f);
		this._rs = new float[3][,] {	// первоначальные зеркала
			//	                   Rnum   Angle  refMir  scale
			new float[,] { 	// angle: -28
						{-1, -48,  -1,    2.1f},
						{1,  -130, -1,    1.6f},
						{0,  0,    0,     0},
						{3,  -90f, -1,     2.6f},
						{4,  90,   -1,    1},
						{-1, 52,   3,    0.9f}
						},		
			new float[,] { 	// angle: -10
						{-1, -35,  4,     1.6f},
						{1,  -80,  -1,    1.8f},
						{0,  0,    0,     0},
						{3,  -35f, 4,      1.7f},
						{4,  90,   -1,    1},
						{-1, 52,   3,    0.9f}
						},
			new float[,] { 	// angle: 0
						{-1, -2,   1,     1.3f},
						{1,  -54.5f,3,    2.1f},
						{0,  0,    0,     0},
						{3,  -20f, -1,    2.4f},
						{4,  90,   -1,    1},
						{-1, 52,   3,    0.9f}
						}
					};
		gm = ((Component)this._windowControl.iInterfaceControls["Mr3"]).gameObject;
		this._mirrors[2] = Mirror.Create(this.CrAnch(gm, ((Component)this._windowControl.iInterfaceControls["Sm3"]).gameObject, 142, 278), r, 0);	// Mirror3
		this._mirrors[2].rs = this._rs;
		this._mirrors[2].lamp = ((Component)this._windowControl.iInterfaceControls["Sm3"]).gameObject;

		r = new Ray[3];
		r[1] = Ray.Create(0, 4, 2.1f);
		r[0] = Ray.Create(-20, -1, 1.0f);
		r[2] = Ray.Create(-30, -1, 1.0f);
		this._rs = new float[3][,] {	// первоначальные зеркала
			//	                   Rnum   Angle  refMir  scale
			new float[,] { 	// angle: -20
						{-1, 160,  -1,     1.2f},
						{1,  42,   4,    1.6f},
						{2,  46.5f,-1,     2.4f},
						{0,  0,    0,     0},
						{4,  120,  -1,     1.9f},
						{-1, 52,   3,    0.9f}
						},		
			new float[,] { 	// angle: 0
						{-1, 35,    -1,    0.9f},
						{1,  42,   4,     1.6f},
						{2,  87,   4,      0.8f},
						{0,  0,    0,     0},
						{4,  150,  -1,     1.6f},
						{-1, 52,   3,    0.9f}
						},
			new float[,] { 	// angle: -30
						{-1, 125,  2,     2.1f},
						{1,  42,   4,     1.6f},
						{2,  16,   -1,    2.4f},
						{0,  0,    0,     0},
						{4,  100,  -1,     1.9f},
						{-1, 52,   3,    0.9f}
						}
					};
		gm = ((Component)this._windowControl.iInterfaceControls["Mr4"]).gameObject;
		this._mirrors[3] = Mirror.Create(this.CrAnch(gm, ((Component)this._windowControl.iInterfaceControls["Sm4"]).gameObject, 627, 610), r, 0);	// Mirror4
		this._mirrors[3].rs = this._rs;
		this._mirrors[3].lamp = ((Component)this._windowControl.iInterfaceControls["Sm4"]).gameObject;

		r = new Ray[3];
		r[2] = Ray.Create(0, -1, 2.1f);
		r[1] = Ray.Create(20, -1, 1.0f);
		r[0] = Ray.Create(40, -1, 1.0f);
		this._rs = new float[3][,] {	// первоначальные зеркала
			//	                   Rnum   Angle  refMir  scale
			new float[,] { 	// angle: 40
						{-1, 35,   -1,     0.9f},
						{1,  42,   -1,     1.6f},
						{2,  -50,  -1,    1.4f},
						{3,  -130,  -1,    1.7f},
						{0,  0,    0,     0},
						{-1, 52,   3,    0.9f}
						},		
			new float[,] { 	// angle: 20
						{-1, 35,   -1,     0.9f},
						{1,  -10,  -1,    1.6f},
						{2,  -80,  -1,    1.4f},
						{3,  -160,  -1,    1.8f},
						{0,  0,    0,     0},
						{-1, 52,   3,    0.9f}
						},
			new float[,] { 	// angle: 0
						{-1, 35,   -1,    0.9f},
						{1,  -93,  3,     0.8f},
						{2,  -130, -1,    1.8f},
						{3,  181,  -1,     0.9f},
						{0,  0,    0,     0},
						{-1, 52,   3,    0.9f}
						}
					};
		gm = ((Component)this._windowControl.iInterfaceControls["Mr5"]).gameObject;
		this._mirrors[4] = Mirror.Create(this.CrAnch(gm, ((Component)this._windowControl.iInterfaceControls["Sm5"]).gameObject, 409, 634), r, 0);	// Mirror5
		this._mirrors[4].rs = this._rs;
		this._mirrors[4].lamp = ((Component)this._windowControl.iInterfaceControls["Sm5"]).gameObject;

		// line5 becomes the ray template. All five line renderers are hidden, and line5 is wrapped
		// in an anchor pushed 2000 units aside and 800 further in z. It is then made visible
		// again, so each Instantiate clone of that anchor shows a line.
		this._ray = BaseControl.FindChildGO(gameObject, "line5", true);
		for(int i = 1; i <= 5; i++) {
			GameObject _l = BaseControl.FindChildGO(gameObject, "line"+i, true).gameObject;
			_l.renderer.enabled = false;
		}
		this._rayAnch = CrAnch(this._ray, new GameObject(), 402, 362);
		this._rayAnch.transform.localPosition -= new Vector3(2000, 0, -800);
		this._ray.renderer.enabled = true;
	}

	// check lamps
	void CheckLamps(int chipNum) {
		// A lamp is lit exactly when its mirror is somewhere in the current ray chain.
		for(int i = 1; i < this._mirrors.Length; i++) {
			if(ReflectMirrors.LastIndexOf(i) != -1) this._mirrors[i].lamp.renderer.enabled = true;
			else this._mirrors[i].lamp.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Wraps go and lamp in a new anchor under this object at (x, y), so rotating the anchor turns
	/// both about that point. The anchor is placed before reparenting because setting
	/// transform.parent keeps world placement. Its z is then reset from go's local z, which by then
	/// is relative to the anchor.
	/// </summary>
	GameObject CrAnch(GameObject go, GameObject lamp, float x, float y) {
		GameObject anchor = new GameObject("anchor" + go.name);
		anchor.transform.parent = base.transform;
		anchor.transform.localPosition = new Vector3(x, y, (go.transform.localPosition.z - 400));
		go.transform.parent = anchor.transform;
		lamp.transform.parent = anchor.transform;
		anchor.transform.localPosition = new Vector3(x, y, go.transform.localPosition.z);
		return anchor;
	}

	void SaveToConfig() {
		// Creates the Saved table on first use. It then stores each mirror's angle index in mirror
		// order plus the solved and QuickSolve flags, and persists the config.
		Hashtable h = this._windowControl.iConfig["Saved"] as Hashtable;
		if(h == null) {
			h = new Hashtable();
			this._windowControl.iConfig.AddEx("Saved", h);
		}
		ArrayList _chips = new ArrayList(this._mirrors.Length);
		for(int i = 0; i < this._mirrors.Length; i++) {
			_chips.Add(this._mirrors[i].curAngle);
		}
		h.AddEx("solved", this._solved);
		h.AddEx("chips", _chips);
		h.AddEx("DoAnimate", _doAnimate);

		this._windowControl.SaveConfig();
	}

	// fade out and mark the location solved
	IEnumerator FinalMove() {
		// Input is blocked during the fade, and the 1.6 s wait lets the 1.5 s fade of the dark
		// overlay finish before the location is reported solved and saved.
		Msg.Call("StopInputAllow");
		Sprt.FadeShow(this._dark, true, 1f, 1.5f, false, true);
		yield return new WaitForSeconds(1.6f);

		StartCoroutine(CallLocationSolved());
		this._solved = true;
		SaveToConfig();

		Msg.Call("StartInputAllow");
	}

	// проверка на решенность паззла
	bool CheckSolve() {
		bool res = true;
		string curpos = String.Empty;
		// Adds one digit per chain mirror in chain order, so only a chain through all five mirrors
		// can match. For example, chain 0,3,1,4,2 with angle indices 1,1,2,1,2 gives "11212". A
		// match starts FinalMove once, guarded by _solved.
		for(int i = 0; i < this.ReflectMirrors.Count; i++) {
			curpos += this._mirrors[ReflectMirrors[i]].curAngle;
		}
		if(curpos == keypos) {
			//solved
			res = true;
		} else {
			res = false;
		}
		if(res && !this._solved) StartCoroutine(FinalMove());
		return res;
	}

	IEnumerator CallLocationSolved() {
		if(this.tmMove > 0) {
			yield return new WaitForSeconds(this.tmMove);
		}
		this._windowControl.CallAction("LocationSolved");
	}

	// create reflection
	void CreateReflect(int rfrom, int rto) {
		// Draws the segment leaving mirror rto for light arriving from rfrom, then follows column
		// 2 recursively until it reaches -1. Example: the beam from the first mirror at index 0
		// uses row 5, giving angle 52, scale 0.9 and next mirror 3. If mirror 3 is also at index
		// 0, its row 0 gives angle 160 and ends the chain.
		if(rto == -1) return;
		Mirror m = this._mirrors[rto];
		GameObject currRay = Instantiate(this._rayAnch, m.pos, Quaternion.AngleAxis(m.rs[m.curAngle][rfrom, 1], Vector3.forward)) as GameObject;
		currRay.transform.parent = base.transform;
		currRay.transform.localScale = new Vector3(1, m.rs[m.curAngle][rfrom, 3], 1);
		currRay.transform.localPosition = m.pos;
		ReflectMirrors.Add(rto);
		// The new object's slot is the position rto has just taken in the chain.
		rayCast[ReflectMirrors.Count - 1] = currRay;
		int nextMir = Convert.ToInt32(m.rs[m.curAngle][rfrom, 2]);
		if(nextMir == -1) {
			return;
		} else CreateReflect(rto, nextMir);
	}

	// rotate mirror
	IEnumerator RotateMirror(int chipNum, bool quick) {
		// Turns a mirror to its next angle, unless quick is set, and rebuilds the ray from that
		// mirror onward; quick keeps curAngle and is used to draw the first chain.
		SoundMgr.PlaySound(null, "Loc_115/Rotate", false, false, 999f, false);
		Mirror m = this._mirrors[chipNum];

		if(!quick) {
			iTween.RotateTo(m.go, iTween.Hash("name", "rotateMirror" + chipNum, 
				"z", m.NextAngle(), "easetype", iTween.EaseType.easeInOutQuad, 
				"islocal", true, "time", 0.2f));	// mirror rotation
			yield return new WaitForSeconds(0.1f);
		}

		if(ReflectMirrors.Count > 0) {
			// If the mirror is in the chain, every segment from it to the end is destroyed.
			// RemoveAt at the same index on each pass shrinks the list while j walks the old
			// count. A mirror that is not in the chain leaves the rays unchanged.
			int itemIndex = ReflectMirrors.LastIndexOf(chipNum);
			if(itemIndex != -1) {
				int num = ReflectMirrors.Count;
				for(int j = itemIndex; j < num; j++) {
					Destroy(rayCast[j]);
					ReflectMirrors.RemoveAt(itemIndex);
				}
				// The incoming row is 5 when the mirror starts the chain, otherwise the index of
				// the mirror before it.
				if(itemIndex == 0) _rc[0] = 5;
				else _rc[0] = ReflectMirrors[itemIndex - 1];
				this._Ray = Instantiate(this._rayAnch, m.pos, Quaternion.AngleAxis(m.rs[m.curAngle][_rc[0], 1], Vector3.forward)) as GameObject;
				this._Ray.transform.parent = base.transform;
				this._Ray.transform.localScale = new Vector3(1, m.rs[m.curAngle][_rc[0], 3], 1);
				this._Ray.transform.localPosition = m.pos;
				ReflectMirrors.Add(chipNum);
				rayCast[ReflectMirrors.Count - 1] = this._Ray;
				
				// ReflectMirrors[itemIndex] is chipNum again, so the next segment is looked up
				// with this mirror as its source.
				CreateReflect(ReflectMirrors[itemIndex], Convert.ToInt32(m.rs[m.curAngle][_rc[0], 2]));
			}
		} else {
			// An empty chain is started from row 5, with this mirror as the beam's first mirror.
			_rc[0] = 5;
			this._Ray = Instantiate(this._rayAnch, m.pos, Quaternion.AngleAxis(m.rs[m.curAngle][_rc[0], 1], Vector3.forward)) as GameObject;
			this._Ray.transform.parent = base.transform;
			this._Ray.transform.localScale = new Vector3(1, m.rs[m.curAngle][_rc[0], 3], 1);
			this._Ray.transform.localPosition = m.pos;
			ReflectMirrors.Add(chipNum);
			rayCast[ReflectMirrors.Count - 1] = this._Ray;
			CreateReflect(0, Convert.ToInt32(m.rs[m.curAngle][_rc[0], 2]));
		}
		CheckLamps(chipNum);
		CheckSolve();
	}

	void StartMiniGame() {
		// Removes the preview rays drawn during placement, then draws the real chain from the
		// first mirror without turning it.
		Destroy(this._Ray1);
		Destroy(this._Ray2);
		StartCoroutine(RotateMirror(0, true));
	}

	void CreateRay1() {
		// Preview before mirror 3 is placed: the first mirror's beam from row 5 at double length.
		Mirror m = this._mirrors[0];
		this._Ray1 = Instantiate(this._rayAnch, m.pos, Quaternion.AngleAxis(m.rs[m.curAngle][5, 1], Vector3.forward)) as GameObject;
		this._Ray1.transform.parent = base.transform;
		this._Ray1.transform.localScale = new Vector3(1, m.rs[m.curAngle][5, 3] * 2f, 1);
		this._Ray1.transform.localPosition = m.pos;
	}

	void CreateRay2() {
		// Preview once mirrors 0 and 3 are both placed. It redraws the first mirror's beam at
		// normal length, lights mirror 3's lamp and draws its segment from row 0, the source row
		// for light from mirror 0. Ray2Created makes it run once.
		if(this.Ray2Created) return;
		Destroy(this._Ray1);
		Mirror m = this._mirrors[0];
		this._Ray1 = Instantiate(this._rayAnch, m.pos, Quaternion.AngleAxis(m.rs[m.curAngle][5, 1], Vector3.forward)) as GameObject;
		this._Ray1.transform.parent = base.transform;
		this._Ray1.transform.localScale = new Vector3(1, m.rs[m.curAngle][5, 3], 1);
		this._Ray1.transform.localPosition = m.pos;

		m = this._mirrors[3];
		m.lamp.renderer.enabled = true;	// show mirror4 lamp

		this._Ray2 = Instantiate(this._rayAnch, m.pos, Quaternion.AngleAxis(m.rs[m.curAngle][0, 1], Vector3.forward)) as GameObject;
		this._Ray2.transform.parent = base.transform;
		this._Ray2.transform.localScale = new Vector3(1, m.rs[m.curAngle][0, 3], 1);
		this._Ray2.transform.localPosition = m.pos;
		this.Ray2Created = true;
	}

	IEnumerator SetInPlaces() {
		// Steps each mirror, in index order, until its angle index equals the keypos digit at that
		// index; for example, from index 2 toward '1' it turns twice, 2 to 0 to 1. Each step
		// rebuilds the chain as RotateMirror does and saves, and FinalMove is then started
		// directly.
		for(int i = 0; i < this.keypos.Length; i++) {
			if(this._mirrors[i].curAngle.ToString() != this.keypos[i].ToString()) {
				Mirror m = this._mirrors[i];
				while(m.curAngle.ToString() != this.keypos[i].ToString()) {
					iTween.RotateTo(m.go, iTween.Hash("name", "rotateMirror" + i, 
						"z", m.NextAngle(), "easetype", iTween.EaseType.easeInOutQuad, 
						"islocal", true, "time", 0.2f));	// mirror rotation

					yield return new WaitForSeconds(0.1f);

					int itemIndex = ReflectMirrors.LastIndexOf(i);
					if(itemIndex != -1) {
						int num = ReflectMirrors.Count;
						for(int j = itemIndex; j < num; j++) {
							Destroy(rayCast[j]);
							ReflectMirrors.RemoveAt(itemIndex);
						}
						if(itemIndex == 0) _rc[0] = 5;
						else _rc[0] = ReflectMirrors[itemIndex - 1];
						this._Ray = Instantiate(this._rayAnch, m.pos, Quaternion.AngleAxis(m.rs[m.curAngle][_rc[0], 1], Vector3.forward)) as GameObject;
						this._Ray.transform.parent = base.transform;
						this._Ray.transform.localScale = new Vector3(1, m.rs[m.curAngle][_rc[0], 3], 1);
						this._Ray.transform.localPosition = m.pos;
						ReflectMirrors.Add(i);
						rayCast[ReflectMirrors.Count - 1] = this._Ray;
						CreateReflect(ReflectMirrors[itemIndex], Convert.ToInt32(m.rs[m.curAngle][_rc[0], 2]));
					}


					SaveToConfig();
					SoundMgr.PlaySound(null, "Loc_115/Rotate", false, false, 999f, false);

					CheckLamps(i);

					// Pause between steps so each turn can be seen.
					yield return new WaitForSeconds(0.5f);
				}
			}
		}
		StartCoroutine(FinalMove());
	}

	// чип создал канал отражения и крутит
	void TurnThis(object paramHash) {
		// Called as mirrors are placed. The sender name "MrN" gives index N-1. countSet counts
		// every call, and the call that brings it to the mirror count starts the mini-game.
		Hashtable _result = paramHash as Hashtable;
		if(_result == null) return;
		BaseControl _sender = (BaseControl)_result["Sender"];
		if(_sender == null) return;

		var s = _sender.iName.Replace("Mr", String.Empty);
		int _num = Convert.ToInt32(s) - 1;

		var _m1 = (BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("Mr1");
		var _m4 = (BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("Mr4");
		var _m = (BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl(_sender.iName);

		// First mirror placed: draw the long preview, or the two-segment one if Mr4 is already
		// enabled.
		if(_num == 0 && _m.interfaceInteractive == false) {
			if(_m4.interfaceEnabled) { CreateRay2(); } else { CreateRay1(); }
		}
		// Mr4 placed while Mr1 is enabled gives the two-segment preview.
		if(_num == 3 && _m1.interfaceEnabled && _m.interfaceInteractive == false) {
			CreateRay2();
		}

		countSet++;
		if(countSet == _mirrors.Length) {
			StartMiniGame();
		}
	}

	void SetFromConfig(object paramHash) {
		// Restores each saved angle index and sets the rotation with the same formula as
		// NextAngle; the ray chain is not redrawn here. A pending QuickSolve on an unsolved puzzle
		// resumes SetInPlaces.
		if(this._windowControl.iConfig.Contains("Saved")) {
			Hashtable _saved = this._windowControl.iConfig["Saved"] as Hashtable;
			if(_saved.Contains("chips")) {
				ArrayList _chips = _saved["chips"] as ArrayList;
				for(int i = 0; i < _chips.Count; i++) {
					this._mirrors[i].curAngle = (int)_chips[i];
					this._mirrors[i].go.transform.localRotation = Quaternion.AngleAxis(this._mirrors[i].rays[this._mirrors[i].curAngle].rotate + this._mirrors[i].iAngle, Vector3.forward);
				}
			}
			this._solved = _saved.Contains("solved") && (bool)_saved["solved"];
			this._doAnimate = _saved.Contains("DoAnimate") && (bool)_saved["DoAnimate"];
		}
		if(_doAnimate && !_solved) StartCoroutine(SetInPlaces());
	}
	void ChipMouseDown(object paramHash) {
		Hashtable _result = paramHash as Hashtable;
		if(_result == null) return;
		var _sender = (BaseControl)_result["Sender"];
		if(_sender == null) return;

		string s = _sender.iName.Replace("Mr", String.Empty);
		int _num = Convert.ToInt32(s) - 1;
		// StartCoroutine runs RotateMirror up to its first yield, so NextAngle has already
		// advanced curAngle when SaveToConfig runs.
		StartCoroutine(RotateMirror(_num, false));	// rotate mirror
		SaveToConfig();
	}
	void QuickSolve() {
		// The flag is saved first so SetFromConfig can resume the animation later; the animation
		// starts now only if this window is the current one.
		this._doAnimate = true;
		SaveToConfig();
		if(this.gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
			StartCoroutine("SetInPlaces");
	}
}
