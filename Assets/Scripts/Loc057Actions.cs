/*
 * Runs a drag-and-drop puzzle: the player clicks a chip, carries it under the cursor and drops it
 * on the red or blue plane, and each placed chip draws bolts to nearby "g" objects, which are
 * grouped into places. Update does the work each frame: it moves the held chip, shows range waves
 * while the spot is valid, rebuilds every chip's bolts through CheckBolt and redraws them with
 * Tesla components. Energy chips raise how many bolts red chips in range may send into one place.
 * The puzzle counts as solved once every g object is held by some chip. Chip positions are written
 * to and read from the mini-game hashtable by list index.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using ObteRia;

public class Loc057Actions : MGActions
{
	/// <summary>
	/// Placement rules from CheckPlace: blue chips may not rest on the red plane, red and energy
	/// chips may not rest on the blue plane, and both may rest on either. Energy chips draw no
	/// bolts of their own but boost red chips.
	/// </summary>
	public enum ChipType
	{
		blue, red, both, energy
	}

	/// <summary>
	/// A group of g objects that a chip's per-place bolt cap applies to as a whole.
	/// </summary>
	public class Place
	{
		public List<GameObject> listBolt = new List<GameObject>();
		public List<GameObject> listBusy = new List<GameObject>();
		public Place(GameObject[] ArrBolt)
		{
			listBolt.AddRange(ArrBolt);
		}

		/// <summary>
		/// Bolts that are not part of this place are ignored, so listBusy stays a subset of
		/// listBolt.
		/// </summary>
		public void AddBusyBolt(GameObject bolt)
		{
			if (listBolt.Contains(bolt))
				listBusy.Add(bolt);
		}

		public void RemoveBusyBolt(GameObject bolt)
		{
			listBusy.Remove(bolt);
		}

		public void ClearBusyBolt()
		{
			listBusy.Clear();
		}
	}

	/// <summary>
	/// Per-chip record of which bolts from one place that chip currently holds.
	/// </summary>
	public class BusyPlace
	{
		public Place place;
		public List<GameObject> listBolt = new List<GameObject>();
	}

	/// <summary>
	/// pos is the committed resting position, and it equals initPos while the chip is off the
	/// board. While the chip is held, its transform follows the cursor and can differ from pos.
	/// </summary>
	public class Chip
	{
		public ChipType type;
		public BaseMasterInterfaceControl obj;
		public Vector3 pos;
		public Vector3 initPos;
		/// <summary>
		/// listBusy has one entry per place the chip draws bolts to, and listEnergo lists the
		/// energy chips currently boosting this chip.
		/// </summary>
		public List<BusyPlace> listBusy = new List<BusyPlace>();
		public List<Chip> listEnergo = new List<Chip>();
		/// <summary>
		/// Maximum number of bolts into a single place. It is 1 by default, 2 for the Double chip,
		/// and 2 for a red chip while any energy chip is in range.
		/// </summary>
		public int boltCount = 1;
		/// <summary>
		/// While false, CheckBolt drops the chip's bolts instead of gathering new ones. It is false
		/// while the chip is held or moving.
		/// </summary>
		public bool showBolt = true;

		public Chip(BaseMasterInterfaceControl newObj, GameObject bolt, ChipType newType)
		{
			obj = newObj;
			type = newType;
			initPos = newObj.transform.localPosition;
			pos = initPos;
		}

		public Chip(BaseMasterInterfaceControl newObj, ChipType newType)
		{
			obj = newObj;
			type = newType;
			initPos = newObj.transform.localPosition;
			pos = initPos;
		}

		/// <summary>
		/// The first bolt into a new place is always accepted; later bolts into that place are
		/// deduplicated and capped by boltCount. Example for place {g14,g15,g16}: with boltCount 1,
		/// g14 is kept and g15 is refused; with boltCount 2, g14 and g15 are kept and g16 is
		/// refused.
		/// </summary>
		public void AddBolt(Place pl, GameObject bolt)
		{
			BusyPlace busyB = listBusy.Find((BusyPlace el) => {
				return (el.place == pl);
			});
			if (busyB != null)
			{
				if (!busyB.listBolt.Contains(bolt) && busyB.listBolt.Count < boltCount)
					busyB.listBolt.Add(bolt);
			}
			else
			{
				busyB = new BusyPlace();
				busyB.place = pl;
				busyB.listBolt.Add(bolt);
				listBusy.Add(busyB);
			}
		}

		/// <summary>
		/// Removes the bolt from every place, then prunes places left empty, so listBusy never
		/// keeps empty entries.
		/// </summary>
		public void RemoveBolt(GameObject bolt)
		{
			foreach (BusyPlace busyB in listBusy)
			{
				busyB.listBolt.Remove(bolt);
			}
			listBusy.RemoveAll((BusyPlace el) => el.listBolt.Count == 0);
		}

		/// <summary>
		/// When lowering the cap, each place loses its last-added bolt, and that bolt's Tesla is
		/// stopped. With the 2-to-1 drop that CheckBolt makes, one removal per place brings every
		/// place down to the new cap.
		/// </summary>
		public void SetBoltCount(int newBoltCount)
		{
			if (newBoltCount < boltCount)
			{
				foreach (BusyPlace busyB in listBusy)
				{
					if (busyB.listBolt.Count > newBoltCount)
					{
						int index = busyB.listBolt.Count - 1;
						Tesla bolt = busyB.listBolt[index].GetComponent<Tesla>();
						if (bolt)
							bolt.StopBolt();
						busyB.listBolt.RemoveAt(index);
					}
				}
			}
			boltCount = newBoltCount;
		}

		/// <summary>
		/// Returns a new flattened list, so callers can change it without touching listBusy.
		/// </summary>
		public List<GameObject> GetListBolt()
		{
			List<GameObject> listRet = new List<GameObject>();
			foreach (BusyPlace busyB in listBusy)
				listRet.AddRange(busyB.listBolt.ToArray());
			return listRet;
		}

		public bool isInListBolt(GameObject bolt)
		{
			return GetListBolt().Contains(bolt);
		}
	}

	/// <summary>
	/// DoAwake fills this list in a fixed order: Blue1-4, Red1-5, Double, Energy1-2, which makes 12
	/// chips. Saved positions and _listSolved are matched to chips by this index.
	/// </summary>
	private List<Chip> _listChip = new List<Chip>();
	private List<Place> _listPlace = new List<Place>();
	private List<GameObject> _listWave = new List<GameObject>();
	private GameObject objBoltSound;
	private GameObject win1;
	private GameObject win2;
	private GameObject win3;
	private BaseMasterInterfaceControl _redPlane;
	private BaseMasterInterfaceControl _bluePlane;
	private Chip _curChipObj;
	/// <summary>
	/// Width of the first chip's renderer; half of it is the minimum spacing CheckPlace enforces.
	/// </summary>
	private float _chipSize;
	/// <summary>
	/// Width of wave7; half of it is the bolt and energy range used by CheckBolt.
	/// </summary>
	private float _waveSize;
	/// <summary>
	/// Keeps the ShowDist loop running. OffWave clears it.
	/// </summary>
	private bool _showWave;
	private Hashtable _saved;
	/// <summary>
	/// One target local position per chip, in _listChip order, used by MoveToSolved.
	/// </summary>
	private List<Vector3> _listSolved = new List<Vector3>{
		new Vector3(361.4949f, 451.334f, 0.0f),
		new Vector3(644.6198f, 590.54f, 0.0f),
		new Vector3(472.3892f, 543.354f, 0.0f),
		new Vector3(322.5638f, 194.154f, 0.0f),
		new Vector3(508.9602f, 447.794f, 0.0f),
		new Vector3(218.7476f, 411.223f, 0.0f),
		new Vector3(672.9415f, 423.02f, 0.0f),
		new Vector3(792.094f, 332.182f, 0.0f),
		new Vector3(241.1628f, 595.26f, 0.0f),
		new Vector3(530.1953f, 165.841f, 0.0f),
		new Vector3(208.0f, 544.0f, 0.0f),
		new Vector3(730.7484f, 371.112f, 0.0f)
	};

	public Loc057Actions():base() { }

	protected override void DoOnEnable() { }
	protected override void DoOnDisable() { }

	protected override void DoAwake()
	{
		this.timeBeforeLocationSolved = 2f;

		this._redPlane = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("RedPlane");
		this._bluePlane = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("BluePlane");

		_listChip.Add(new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Blue1"), ChipType.blue));
		_listChip.Add(new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Blue2"), ChipType.blue));
		_listChip.Add(new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Blue3"), ChipType.blue));
		_listChip.Add(new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Blue4"), ChipType.blue));
		
		for (int i = 1; i < 6; i++)
		{
			_listChip.Add(new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Red" + i), ChipType.red));
		}
		
		// The single both-type chip, allowed two bolts per place from the start.
		Chip _curChip = new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Double"), ChipType.both);
		_curChip.boltCount = 2;
		_listChip.Add(_curChip);
		
		_listChip.Add(new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Energy1"), ChipType.energy));
		_listChip.Add(new Chip((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Energy2"), ChipType.energy));

		_chipSize = _listChip[0].obj.gameObject.renderer.bounds.size.x;

		// Gives each of g1..g23 a Tesla, so bolt drawing and stopping can find one later.
		for (int i = 1; i < 24; i++)
		{
			GameObject bolt = windowControl.transform.FindChild("g" + i).gameObject;
			if (bolt)
			{
				Tesla bolt1 = bolt.GetComponent<Tesla>();
				if (bolt1 == null)
					bolt.AddComponent("Tesla");
			}
		}

		// Groups g1..g23 into 14 places. Bolts in one place share a chip's per-place cap.
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g1").gameObject, windowControl.transform.FindChild("g2").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g3").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g4").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g5").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g6").gameObject, windowControl.transform.FindChild("g7").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g8").gameObject, windowControl.transform.FindChild("g9").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g10").gameObject, windowControl.transform.FindChild("g11").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g12").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g13").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g14").gameObject, windowControl.transform.FindChild("g15").gameObject, windowControl.transform.FindChild("g16").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g17").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g18").gameObject, windowControl.transform.FindChild("g19").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g20").gameObject, windowControl.transform.FindChild("g21").gameObject }));
		_listPlace.Add(new Place(new GameObject[] { windowControl.transform.FindChild("g22").gameObject, windowControl.transform.FindChild("g23").gameObject }));

		// Waves 1-6 are cycled by ShowDist, and wave7, the last one, stays on as a steady marker
		// and sets _waveSize. All waves start hidden.
		for (int i = 1; i < 8; i++)
		{
			GameObject wave = windowControl.transform.FindChild("wave" + i).gameObject;
			if (i == 7)
				_waveSize = wave.renderer.bounds.size.x;
			if (wave)
			{
				wave.FadeShow(false, 1f, 0f, false, true);
				_listWave.Add(wave);
			}
		}

		// Three extra Tesla holders used only by ShowMainBolt for the final animation.
		win1 = new GameObject();
		win2 = new GameObject();
		win3 = new GameObject();
		win1.transform.parent = windowControl.transform;
		win2.transform.parent = windowControl.transform;
		win3.transform.parent = windowControl.transform;
		win1.AddComponent("Tesla");
		win2.AddComponent("Tesla");
		win3.AddComponent("Tesla");

		// Source object for the PutChip and ShowBolt sounds.
		objBoltSound = new GameObject();
		objBoltSound.transform.parent = windowControl.gameObject.transform;
	}

	/// <summary>
	/// Scales the hit's UV into texel coordinates. Example: a UV of (0.5, 0.25) on a 256x128
	/// texture reads pixel (128, 32). It returns false for a missing Texture2D or a fully
	/// transparent pixel, so clear parts of a plane sprite don't count as being on it.
	/// </summary>
	private static bool CheckAlpha(RaycastHit hit)
	{
		Vector2 hitPixelUV = hit.textureCoord;
		Renderer rend = hit.transform.gameObject.renderer;
		Texture2D tex = rend.sharedMaterial.mainTexture as Texture2D;
		if (tex == null)
			return false;
		hitPixelUV.x *= tex.width;
		hitPixelUV.y *= tex.height;
		if (tex.GetPixel((int)hitPixelUV.x, (int)hitPixelUV.y).a == 0.0f)
			return false;
		return true;
	}


	/// <summary>
	/// The spot is rejected when it lies within half a chip width of any other chip or any g
	/// object; with a chip width of 60 that means closer than 30. A ray is then cast along +Z from
	/// the chip, and the first opaque hit that resolves to a plane decides which plane the chip is
	/// on. Being off both planes also resets pos to initPos, so a following PutChip sends the chip
	/// home.
	/// </summary>
	public bool CheckPlace(Chip rchip)
	{
		bool ret = true;
		Vector2 distFrom = new Vector2(rchip.obj.transform.localPosition.x, rchip.obj.transform.localPosition.y);
		Vector2 distTo;
		float dist;

		foreach (Chip chip in _listChip)
		{
			if (chip != rchip)
			{
				distTo = new Vector2(chip.obj.gameObject.transform.localPosition.x, chip.obj.gameObject.transform.localPosition.y);
				dist = Vector2.Distance(distFrom, distTo);
				if (dist < _chipSize / 2f)
					return false;
			}
		}

		foreach (GameObject obj in GetGList())
		{
			distTo = new Vector2(obj.transform.localPosition.x, obj.transform.localPosition.y);
			dist = Vector2.Distance(distFrom, distTo);
			if (dist < _chipSize / 2f)
				return false;
		}

		bool onRedPlane = false;
		bool onBluePlane = false;
		Ray ray = new Ray(rchip.obj.transform.localPosition, Vector3.forward);
		RaycastHit[] ch = Physics.RaycastAll(ray);
		List<RaycastHit> lstHit = new List<RaycastHit>(ch.Length);
		lstHit.AddRange(ch);
		if (lstHit.Count > 0)
		{
			foreach (RaycastHit cht in lstHit)
			{
				// The flags are reset for every hit, and the loop breaks on the first plane found,
				// so only that hit decides the result.
				onRedPlane = false;
				onBluePlane = false;
				if (CheckAlpha(cht))
				{
					string baseCtrl = cht.transform.gameObject.name;
					// Capitalizes the object's name to look up its control; for example
					// "bluePlane" becomes "BluePlane".
					baseCtrl = baseCtrl.Substring(0, 1).ToUpper() + (baseCtrl.Length > 1 ? baseCtrl.Substring(1) : string.Empty);
					BaseMasterInterfaceControl newControl = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(baseCtrl);
					if (newControl == _bluePlane)
					{
						onBluePlane = true;
						break;
					}
					else
					if (newControl == _redPlane)
					{
						onRedPlane = true;
						break;
					}
				}
			}
		}

		if ((!onBluePlane) && (!onRedPlane))
		{
			ret = false;
			rchip.pos = rchip.initPos;
		}

		if ((onRedPlane) && (rchip.type == ChipType.blue) && (rchip.type != ChipType.both))
		{
			ret = false;
		}

		if ((onBluePlane) && (rchip.type != ChipType.blue) && (rchip.type != ChipType.both))
		{
			ret = false;
		}

		return ret;
	}

	/// <summary>
	/// Stopping by name works because Update starts ShowDist through the string overload. All waves
	/// are then hidden.
	/// </summary>
	private void OffWave()
	{
		StopCoroutine("ShowDist");
		foreach (GameObject wave in _listWave)
		{
			wave.FadeShow(false, 1f, 0f, false, true);
		}
		_showWave = false;
	}

	/// <summary>
	/// Keeps the last wave shown steadily and flashes waves 0-5 in turn, about 0.11 s each, so one
	/// cycle takes about 0.66 s. It needs seven waves and a held chip.
	/// </summary>
	private IEnumerator ShowDist()
	{
		float tmMove = 0.1f;

		_listWave[_listWave.Count - 1].transform.localPosition = _curChipObj.obj.transform.localPosition;
		_listWave[_listWave.Count - 1].FadeShow(true, 1f, 0f, false, true);
		_showWave = true;
		while (_showWave)
		{
			for (int i = 0; i < 6; i++)
			{
				_listWave[i].transform.localPosition = _curChipObj.obj.transform.localPosition;
				_listWave[i].FadeShow(true, 1f, 0f, false, true);

				yield return new WaitForSeconds(tmMove + 0.01f);

				_listWave[i].FadeShow(false, 1f, 0f, false, true);
			}
		}
	}

	/// <summary>
	/// Stops the chip's bolts and hides them while the chip tweens to pos over 0.3 s, with z forced
	/// to 400. Afterwards showBolt becomes startBolt, so CheckBolt gathers bolts only once the chip
	/// has arrived.
	/// </summary>
	private IEnumerator PutChip(Chip chip, bool startBolt = true)
	{
		float tmMove = 0.3f;
		StopBolt(chip);
		chip.showBolt = false;
		Vector3 pos = chip.pos;
		pos.z = 400.0f;
		iTween.MoveTo(chip.obj.gameObject,
			iTween.Hash("isLocal", true, "position", pos, "easetype", iTween.EaseType.linear, "time", tmMove)
		);
		yield return new WaitForSeconds(tmMove + 0.01f);
		chip.showBolt = startBolt;
	}

	/// <summary>
	/// Returns the first place whose set contains the bolt, or null.
	/// </summary>
	private Place GetPlace(GameObject bolt)
	{
		return _listPlace.Find((Place el) => {
			return (el.listBolt.Contains(bolt));
		});
	}

	private List<GameObject> GetGList()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (Place place in _listPlace)
		{
			list.AddRange(place.listBolt.ToArray());
		}
		return list;
	}

	/// <summary>
	/// Bolts held by all chips together; DoCheckSolve compares its length with GetGList.
	/// </summary>
	private List<GameObject> GetBusyList()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (Chip chip in _listChip)
		{
			list.AddRange(chip.GetListBolt().ToArray());
		}
		return list;
	}
    bool myDebug;
	/// <summary>
	/// For an energy chip, each red chip that has left initPos and lies within _waveSize/2 gets cap
	/// 2 and records this energy chip. A recorded red chip that moves out of range loses the link,
	/// and when its last link goes, its cap drops to 1. Example: with _waveSize 200, a red chip 80
	/// away is boosted and one 120 away is not. Other chips either drop everything or gather free
	/// bolts in range.
	/// </summary>
	private void CheckBolt(Chip chip)
	{
		Vector2 distFrom = new Vector2(chip.obj.gameObject.transform.localPosition.x, chip.obj.gameObject.transform.localPosition.y);
		Vector2 distTo;

		if (chip.type == ChipType.energy)
		{
			foreach (Chip newChip in _listChip)
			{
				distTo = new Vector2(newChip.obj.transform.localPosition.x, newChip.obj.transform.localPosition.y);
				if (newChip.type == ChipType.red)
				{
					if (Vector2.Distance(distFrom, distTo) <= _waveSize / 2f)
					{
						if ((newChip.pos != newChip.initPos) && (!newChip.listEnergo.Contains(chip)))
						{
							newChip.boltCount = 2;
							newChip.listEnergo.Add(chip);
						}
					}
					else
					{
						if (newChip.listEnergo.Contains(chip))
						{
							newChip.listEnergo.Remove(chip);
							if (newChip.listEnergo.Count == 0)
								newChip.SetBoltCount(1);
						}
					}
				}
			}
		}
		else
		{
			// A held or hidden chip stops and forgets all its bolts. Because moving always passes
			// through this branch, bolts are never dropped for distance elsewhere.
			if ((chip.showBolt == false) || (chip == _curChipObj))
			{
				List<GameObject> listBolt = chip.GetListBolt();
				foreach (GameObject el in listBolt)
				{
					Tesla tsla = el.GetComponent<Tesla>();
					if (tsla)
					{
						tsla.StopBolt();
					}
				}
				chip.listBusy.Clear();
			}
			else
			{
				List<GameObject> listG = GetGList();
				List<GameObject> listBusyG = GetBusyList();
				foreach (GameObject gobj in listG)
				{
					distTo = new Vector2(gobj.transform.localPosition.x, gobj.transform.localPosition.y);
					// The busy snapshot is taken before the loop, so a chip never takes a g object
					// held by another chip and never re-adds its own bolts.
					if (Vector2.Distance(distFrom, distTo) <= _waveSize / 2f && !listBusyG.Contains(gobj))
					{
						Place place = GetPlace(gobj);
						if (place != null)
							chip.AddBolt(place, gobj);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs only while the window is shown and alive. The held chip is checked before it is moved
	/// to the cursor, so validity uses the previous frame's position. Each frame then rebuilds and
	/// redraws all bolts.
	/// </summary>
	public void Update()
	{
		if ((windowControl.iState == WindowState.Show) && (windowControl.iAlive))
		{
			Vector2 objPos = Cur.worldPos;
			// objPos keeps only x and y, so a dropped chip's pos has z 0.
			objPos = gameObject.transform.InverseTransformPoint(objPos);

			if (_curChipObj != null)
			{
				if (_showWave)
				{
					foreach (GameObject wave in _listWave)
					{
						if (wave.renderer.enabled)
							wave.transform.localPosition = _curChipObj.obj.transform.localPosition;
					}
				}

				if (CheckPlace(_curChipObj))
				{
					if (!_showWave)
					{
						StartCoroutine("ShowDist");
					}
				}
				else
				{
					OffWave();
				}

				_curChipObj.obj.gameObject.transform.localPosition = objPos;
			}

			if ((Input.GetMouseButtonDown(0)) && (_curChipObj != null))
			{
				if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/PutChip"))
					SoundMgr.PlaySound(objBoltSound, windowControl.iName + "/PutChip");

				Chip chip = _curChipObj;

				// On a valid spot the cursor position becomes pos, and bolts are gathered there on
				// the next CheckBolt. On an invalid spot PutChip returns the chip to its last pos,
				// or to initPos if CheckPlace reset it. After either outcome the game saves and
				// checks whether the puzzle is solved.
				if (CheckPlace(chip))
				{
					chip.pos = objPos;
					_curChipObj.showBolt = true;
				}
				else
				{
					StartCoroutine(PutChip(chip));
					_curChipObj.showBolt = false;
				}
				OffWave();
				_curChipObj = null;
				SaveToConfig();
				CheckSolve();
			}
			else
			if ((Input.GetMouseButtonDown(0)) && (_curChipObj == null))
			{
				// With nothing held, a click picks the first ray hit whose name resolves to a
				// control that belongs to a chip in _listChip.
				Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit[] ch = Physics.RaycastAll(ray);
				List<RaycastHit> lstHit = new List<RaycastHit>(ch.Length);
				lstHit.AddRange(ch);
				if (lstHit.Count > 0)
				{
					foreach (RaycastHit cht in lstHit)
					{
						string baseCtrl = cht.transform.gameObject.name;
						baseCtrl = baseCtrl.Substring(0, 1).ToUpper() + (baseCtrl.Length > 1 ? baseCtrl.Substring(1) : string.Empty);
						BaseMasterInterfaceControl chip = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(baseCtrl);
						if (chip)
						{
							_curChipObj = _listChip.Find((Chip el) => {
								return (el.obj.gameObject == chip.gameObject);
							});

							if (_curChipObj != null)
							{
								_curChipObj.showBolt = false;
								break;
							}
						}
					}
				}
			}

			// Counts the bolts drawn this frame, each from a g object to its chip and 1 unit in
			// front of the g object, so the ShowBolt sound stops when none are drawn.
			int ind = 0;
			foreach (Chip chip in _listChip)
			{
				CheckBolt(chip);

				if (chip.showBolt)
				{
					Vector2 distTo = new Vector2(chip.obj.gameObject.transform.localPosition.x, chip.obj.gameObject.transform.localPosition.y);
					Vector2 distFrom;
					foreach (GameObject gobj in chip.GetListBolt())
					{
						distFrom = new Vector2(gobj.transform.localPosition.x, gobj.transform.localPosition.y);
						Tesla tsla = gobj.GetComponent<Tesla>();
						if (tsla)
						{
							if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/ShowBolt"))
								SoundMgr.PlaySound(objBoltSound, windowControl.iName + "/ShowBolt");
							tsla.InitBolt(new Vector3(distFrom.x, distFrom.y, gobj.transform.localPosition.z - 1f), new Vector3(distTo.x, distTo.y, gobj.transform.localPosition.z - 1f), 10);
							ind++;
						}
					}
				}
			}
			if ((ind == 0) && (SoundMgr.IsSoundPlayed(windowControl.iName + "/ShowBolt")))
				SoundMgr.StopSound(objBoltSound);

		}
		else
		{
			// While the window is hidden or not alive, the sound and the visuals of visible chips
			// are stopped, but the bolt lists are kept, so the bolts are redrawn once the window
			// is active again.
			if (SoundMgr.IsSoundPlayed(windowControl.iName + "/ShowBolt"))
				SoundMgr.StopSound(objBoltSound);

			foreach (Chip chip in _listChip)
			{
				if (chip.showBolt)
				{
					List<GameObject> listBolt = chip.GetListBolt();
					foreach (GameObject el in listBolt)
					{
						Tesla tsla = el.GetComponent<Tesla>();
						if (tsla)
						{
							tsla.StopBolt();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only stops the visuals; the chip's bolt lists are cleared later by CheckBolt while showBolt
	/// is false.
	/// </summary>
	private void StopBolt(Chip chip)
	{
		if (chip.showBolt)
		{
			List<GameObject> listBolt = chip.GetListBolt();
			foreach (GameObject el in listBolt)
			{
				Tesla tsla = el.GetComponent<Tesla>();
				if (tsla)
				{
					tsla.StopBolt();
				}
			}
		}
	}

	/// <summary>
	/// Redraws three bolts at fixed coordinates every 0.05 s. Because count is tested after the
	/// wait and before it is increased, the bolts are drawn 42 times, for about 2.1 s.
	/// </summary>
	private IEnumerator ShowMainBolt()
	{
		Tesla bolt1 = win1.GetComponent<Tesla>();
		Tesla bolt2 = win2.GetComponent<Tesla>();
		Tesla bolt3 = win3.GetComponent<Tesla>();

		bolt1.maxNumBolt = 5;
		bolt1.startBoltWidth = 10;
		bolt1.endBoltWidth = 10;

		bolt2.maxNumBolt = 3;
		bolt2.startBoltWidth = 10;
		bolt2.endBoltWidth = 10;

		bolt3.maxNumBolt = 5;
		bolt3.startBoltWidth = 10;
		bolt3.endBoltWidth = 10;

		int count = 0;

		while (true)
		{
			if ((bolt1) && (bolt2))
			{
				if (!SoundMgr.IsSoundPlayed(windowControl.iName + "/ShowBolt"))
					SoundMgr.PlaySound(objBoltSound, windowControl.iName + "/ShowBolt");
				bolt1.InitBolt(new Vector3(910.0f, 478.0f, 250.0f), new Vector3(910.0f, 275.0f, 250.0f), 2);
				bolt2.InitBolt(new Vector3(994.0f, 478.0f, 250.0f), new Vector3(994.0f, 275.0f, 250.0f), 2);
				bolt3.InitBolt(new Vector3(270.0f, 705.0f, 891.0f), new Vector3(700.0f, 705.0f, 891.0f), 2);
			}
			yield return new WaitForSeconds(0.05f);
			if (count > 40)
				break;
			count++;
		}
	}

	/// <summary>
	/// Keeps the table in _saved, which SetSavedPos later writes into, and restores chip positions
	/// from it.
	/// </summary>
	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		if (miniGameSaved != null)
		{
			_saved = miniGameSaved;
			GetSavedPos();
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		// Writes chip positions into _saved, so _saved must already have been set by
		// DoSetFromConfig.
		SetSavedPos();
		miniGameSaved = _saved;
	}

	/// <summary>
	/// All chip bolts are refreshed first. The puzzle is solved when the number of held bolts
	/// equals the number of g objects, which is 23.
	/// </summary>
	protected override bool DoCheckSolve()
	{
		bool ret = true;

		foreach (Chip chip in _listChip)
		{
			CheckBolt(chip);
		}

		List<GameObject> listBolt = GetBusyList();
		
		if (GetGList().Count == listBolt.Count)
		{
			ret = true;
		}
		else
		{
			ret = false;
		}

		if (ret)
		{
            if (Stat.isDebug && myDebug)
				Debug.Log("Решено!");
		}
		else
		{
            if (Stat.isDebug && myDebug)
                Debug.Log("НЕ Решено! GetGList().Count == GetBusyList().Count " + GetGList().Count + ", " + listBolt.Count);
		}

		return ret;
	}

	/// <summary>
	/// Entry i is parsed onto chip i, and both pos and the transform are set at once, without a
	/// tween.
	/// </summary>
	private bool GetSavedPos()
	{
		bool ret = false;
		if (_saved.Contains("ChipsCurrPos"))
		{
			ret = true;

			ArrayList data = _saved["ChipsCurrPos"] as ArrayList;
			for(int i = 0; i < data.Count; i++)
			{
				Vector3 rpos = BaseActionsParser.ParseVector3(data[i] as string);
				_listChip[i].pos = rpos;
				_listChip[i].obj.gameObject.transform.localPosition = rpos;
			}
		}
		return ret;
	}

	/// <summary>
	/// Builds one "x, y, z" string per chip in _listChip order, which GetSavedPos parses back.
	/// </summary>
	private void SetSavedPos()
	{
		ArrayList sp = new ArrayList();
		_saved.AddEx("ChipsCurrPos", sp);

		for(int i = 0; i < _listChip.Count; i++)
		{
			sp.Add(_listChip[i].pos.x.ToFloatString() + ", " + _listChip[i].pos.y.ToFloatString() + ", " + _listChip[i].pos.z.ToFloatString());
		}
	}

	/// <summary>
	/// Sends every chip home with startBolt false, so none draws bolts until it is placed again. It
	/// also clears bolts and energy links and resets red chips to cap 1, while the Double chip
	/// keeps 2.
	/// </summary>
	protected override void DoReset()
	{
		foreach (Chip chip in _listChip)
		{
			chip.pos = chip.initPos;
			StartCoroutine(PutChip(chip, false));
			chip.listBusy.Clear();
			chip.listEnergo.Clear();
			if (chip.type == ChipType.red)
				chip.boltCount = 1;
		}
		SaveToConfig();
	}

	/// <summary>
	/// Moves chip i to _listSolved[i] with bolts enabled after the tween, covering all 12 chips.
	/// </summary>
	private void MoveToSolved()
	{
		int ind = 0;
		Chip chip;
		foreach (Vector3 vCmp in _listSolved)
		{
			chip = _listChip[ind];
			chip.pos = vCmp;
			StartCoroutine(PutChip(chip));
			ind++;
		}
	}

	protected override void DoQuickSolve()
	{
		MoveToSolved();
		base.DoQuickSolve();
	}

	protected override void DoFinalMove()
	{
		// Started by name, and ShowMainBolt ends by itself after its 42 draws.
		StartCoroutine("ShowMainBolt");
	}

}
