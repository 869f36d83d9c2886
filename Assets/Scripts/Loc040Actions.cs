/*
 * Runs a stacking puzzle in which a claw moves five numbered chips between red, green and blue
 * columns; it is solved when every chip has the green type. Clicks arrive through the
 * "ChipMouseDown" message and start GetChip, which either lifts the highest-level chip off the
 * chosen column or drops the carried chip there if the stacking rule allows, then calls
 * CheckSolve. The shared _chipMoved flag locks input while a move runs. A chip's type both picks
 * its visible sprite and places it in a column; it is glass while carried, and at startup until
 * the "AllBlock" control runs EnableChips. Positions persist as "x, y, z" strings in the table
 * passed to DoSetFromConfig, and the base-class overrides drive quick solve, reset and the final
 * laser effect.
 */
using ObteRia; using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Loc040Actions : MGActions
{
		/// <summary>
		/// Values double as indexes: each chip's stat and z arrays use the value directly (glass 0
		/// to blue 3), while _basePos, _movePos and the first three _color lights use the value
		/// minus one.
		/// </summary>
		private enum PosType {glass, red, green, blue}
		List<Chip> _listChip = new List<Chip>();
		private Base _base;
		private ObteRia.BaseMasterInterfaceControl[] _arrBtn = new ObteRia.BaseMasterInterfaceControl[3];
		/// <summary>
		/// Maps a restored chip's x coordinate back to its column in GetSavedPos; the lookup is
		/// exact, so the saved x must equal one of these keys.
		/// </summary>
		Dictionary <float, PosType> _dicType = new Dictionary<float, PosType>();

		/// <summary>
		/// Bottom point of each coloured column, taken from the light sprites in DoAwake.
		/// </summary>
		private Vector3[] _basePos = new Vector3[3];
		/// <summary>
		/// Resting y for each chip level, indexed by level minus one and read from the red sprites
		/// at startup.
		/// </summary>
		private float[] _yl = new float[5];
		/// <summary>
		/// Alternative level heights, used only when FadeSolve places the chips on the green
		/// column.
		/// </summary>
		private float[] _ylSkip = new float[5];
		/// <summary>
		/// Claw travel point above each column at a fixed height; GetChip replaces z with the
		/// claw's own z before use.
		/// </summary>
		private Vector3[] _movePos = new Vector3[3];
		/// <summary>
		/// Input lock: ChipMouseDown ignores clicks while it is true, and the animating coroutines
		/// set and clear it.
		/// </summary>
		private bool _chipMoved;
		private GameObject[] _color = new GameObject[4];
		private GameObject _laser;
		private GameObject _laserSound;
		/// <summary>
		/// The same table instance received in DoSetFromConfig; SetSavedPos writes into it, so it
		/// must be set before any save.
		/// </summary>
		private Hashtable _saved;
		private static Dictionary<string, int> mg;
		private bool myDebug = true; 

		protected override void DoOnEnable()
		{
			ObteRia.Msg.AddListener (this.gameObject, "ChipMouseDown", ChipMouseDown);
		}

		protected override void DoOnDisable()
		{
			SoundMgr.StopSound(gameObject);
			SoundMgr.StopSound (_laserSound);
			ObteRia.Msg.RemoveListener (this.gameObject, "ChipMouseDown", ChipMouseDown);
		}
		protected override void DoAwake()
		{
			timeBeforeLocationSolved = 2.5f;
			_color[0] = windowControl.transform.FindChild("redLight").gameObject;
			_color[1] = windowControl.transform.FindChild("greenLight").gameObject;
			_color[2] = windowControl.transform.FindChild("blueLight").gameObject;
			_color[3] = windowControl.transform.FindChild("eyesLight").gameObject;
			_laser = windowControl.transform.FindChild ("eyesLaser").gameObject;
			// A separate child object, so the laser sound can be stopped independently of the
			// handle sound played on this object.
			_laserSound = new GameObject(); 
			_laserSound.transform.parent = gameObject.transform;
			Sprt.FadeShow (_laser, false, 1f, 0f);

			GameObject mainBase = windowControl.transform.FindChild ("moveBase").gameObject;
			GameObject moveLeft = windowControl.transform.FindChild ("moveLeft").gameObject;
			GameObject moveRight = windowControl.transform.FindChild ("moveRight").gameObject;
			// The grips become children of the claw body so they travel with it; Base is built
			// after this step so its stored start positions are local to the body.
			moveLeft.transform.parent = mainBase.transform;
			moveRight.transform.parent = mainBase.transform;
			moveRight.transform.localPosition = new Vector3 (49, moveRight.transform.localPosition.y, moveRight.transform.localPosition.z);
			_base = new Base(mainBase, moveLeft, moveRight);

			// Each column's base point is its light's position lowered by half the light's
			// rendered height.
			Vector3 v3 = _color [0].transform.localPosition;
			_basePos [0] = new Vector3(v3.x, v3.y - _color [0].renderer.bounds.size.y/2, v3.z);
			v3 = _color [1].transform.localPosition;
			_basePos [1] = new Vector3(v3.x, v3.y - _color [1].renderer.bounds.size.y/2, v3.z);
			v3 = _color [2].transform.localPosition;
			_basePos [2] = new Vector3(v3.x, v3.y - _color [2].renderer.bounds.size.y/2, v3.z);
			// Grip closing distance per chip level, used in GetChip: for a level 3 chip the left
			// grip moves +13 and the right one −16.
			_base.xm [4] = 26;
			_base.xm [3] = 21;
			_base.xm [2] = 13;
			_base.xm [1] = 5;
			_base.xm [0] = -5;

			_movePos [0] = new Vector3 (_basePos[0].x, 481.5f, 610);
			_movePos [1] = new Vector3 (_basePos[1].x, 481.5f, 610);
			_movePos [2] = new Vector3 (_basePos[2].x, 481.5f, 610);


			_ylSkip [0] = 211.5f;
			_ylSkip [1] = 232.5f;
			_ylSkip [2] = 252.5f;
			_ylSkip [3] = 271.5f;
			_ylSkip [4] = 289.5f;

			// Levels run 1 to 5, each with a glass sprite l{i} and red, green and blue variants;
			// level 5 also carries the seed object and is flagged as the seed chip.
			for (int i = 1; i <= 5; i++) 
			{
				GameObject chip = windowControl.transform.FindChild ("l" + i).gameObject;
				GameObject chipRed = windowControl.transform.FindChild ("l" + i + "r").gameObject;
				GameObject chipGreen = windowControl.transform.FindChild ("l" + i + "g").gameObject;
				GameObject chipBlue = windowControl.transform.FindChild ("l" + i + "b").gameObject;
				_yl [i - 1] = chipRed.transform.localPosition.y;
				if(i == 5) 
				{
					_listChip.Add(new Chip(new GameObject[]{chip, chipRed, chipGreen, chipBlue}, i, true));
					windowControl.transform.FindChild("seed").gameObject.transform.parent = chip.transform;


				}
				else {
					_listChip.Add(new Chip(new GameObject[]{chip, chipRed, chipGreen, chipBlue}, i));
				}
				// Chips start stacked on red but are switched to glass with type glass, so no
				// column lists them and the buttons find nothing to pick until EnableChips turns
				// them red.
				PutChip(_listChip[i - 1], PosType.red);
				_listChip[i - 1].SetColor(PosType.glass, 0f); 
			}
			_arrBtn[0] = (ObteRia.BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Button1");
			_arrBtn[1] = (ObteRia.BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Button2");
			_arrBtn[2] = (ObteRia.BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Button3");

			// Re-applies each chip's current type instantly when the first button is already
			// enabled.
			if (_arrBtn [0].interfaceEnabled == true) 
			{
				for (int j = 0; j < 5; j++) 
				{
					_listChip[j].SetColor(_listChip[j].type, 0f);
				}
			}

			_dicType.Add(281, PosType.red);
			_dicType.Add(512, PosType.green);
			_dicType.Add(747.5f, PosType.blue);



		}


		/// <summary>
		/// Turns every chip red over two seconds and saves, with input locked until the fade ends;
		/// does nothing once solved.
		/// </summary>
		public IEnumerator EnableChips()
		{
			if (solved == true) 
			{
				yield break;
			} 
			else
			{
				float tmFade = 2f;
				_chipMoved = true;
				for (int i = 0; i < 5; i++) 
				{
					_listChip[i].SetColor(PosType.red, tmFade);
					SaveToConfig();
				}
				yield return new WaitForSeconds(tmFade);
				_chipMoved = false;
			}

		}

		/// <summary>
		/// Returns 0 for an empty list; the chip with the highest level is the top chip that
		/// GetChip lifts or compares against.
		/// </summary>
		private int GetMaxLvl(List<Chip> list)
		{
			int max = 0;
			foreach (Chip el in list) 
			{
				

				if(el.level > max)
				{
					max = el.level;
				}
			}
			return max;

		}


		/// <summary>
		/// Expects a Hashtable with the clicked control under "Sender" and ignores anything else.
		/// </summary>
		private void ChipMouseDown(object paramHash)
		{
			Hashtable hash = paramHash as Hashtable;
			if (hash == null)
				return;
			ObteRia.BaseControl sender = (ObteRia.BaseControl)hash["Sender"];
			if (sender == null)
				return;
			string nm = sender.iName;
			ObteRia.BaseMasterInterfaceControl ctrl = (ObteRia.BaseMasterInterfaceControl)windowControl.GetInterfaceControl(nm);
			if(ObteRia.Stat.isDebug && myDebug)
				Debug.Log("name =" + nm);
			if(ctrl && !_chipMoved)
			{
				// Button1 to Button3 map by value to PosType red, green and blue; es stays -1 for
				// AllBlock and for unknown names.
				int es = -1;
				switch (nm) {
				case "Button1":
					es = 1;
					break;
				
				case "Button2":
					es = 2;
					break;

				case "Button3":
					es = 3;
					break;

				case "AllBlock":
					StartCoroutine(EnableChips());
					break;

				}
				if(es > 0)
				{
					StartCoroutine(GetChip((PosType)es));
				}
			}
			
	
		}

		/// <summary>
		/// Places a chip on a column at its level height, from _yl or, when skip is set, from
		/// _ylSkip, then fades in that column's sprite. Example: a level 3 chip sent to green gets
		/// the x of _basePos[1] and the y of _yl[2]. The final z is the red sprite's current z,
		/// which replaces the z computed just above.
		/// </summary>
		private void PutChip(Chip chip, PosType type, bool skip = false, float tmFade = 0)
		{
			Vector3 v3 = _basePos [(int)type - 1];
			if(skip == false) {
				v3 = new Vector3 (v3.x, _yl[chip.level - 1], chip.stat[(int)type - 1].transform.localPosition.z );
			} 
			else {
				v3 = new Vector3 (v3.x, _ylSkip [chip.level - 1], chip.stat[(int)type - 1].transform.localPosition.z);
			}
			chip.SetPos(new Vector3(v3.x, v3.y, chip.stat[1].transform.localPosition.z));
			chip.SetColor(type, tmFade);
		}

		/// <summary>
		/// Landing point on a column: with no chips or one chip it is the level 1 height, and with
		/// n chips up to five it is _yl[n-1]; z stays 0, and more than five chips returns the
		/// origin.
		/// </summary>
		private Vector3 GetEndPos(PosType type)
		{
			List<Chip> looklist = _listChip.FindAll(delegate (Chip el){return el.type == type;});
			Vector3 v3 = _basePos[(int)type - 1];
			if (looklist.Count == 0)
			{
				return (new Vector3 (v3.x, _yl[0]));
			}
			if (looklist.Count <= 5) 
			{
				return new Vector3(v3.x, _yl[looklist.Count - 1]);
			}
			return new Vector3 (0,0,0);
		}

		private Vector3 GetLevelPos(PosType type, int level, int curLevel)
		{
			float delta = 0f;
			if (curLevel != level) 
			{
				delta = 0.0299f;
			}
			Chip chip = _listChip.Find(delegate (Chip el){return el.level == curLevel;});
			float z = 0f;
			if(chip != null) 
			{
				z = chip.z[(int)type];
			}

			if (level > 0 && level < 6) 
			{
				Vector3 v3 = _basePos[(int)type - 1];
				return new Vector3(v3.x, _yl[level - 1] - _yl[level - 1] * delta, z);
			}
			return new Vector3 (0,0,0);

		}

		/// <summary>
		/// Endless pulse of the three column lights while the claw moves. GetChip starts it by name
		/// so that StopCoroutine(string) can stop it.
		/// </summary>
		private IEnumerator LampOverload()
		{
			float tmLamp = 0.5f;
			while (true) 
			{
				for (int i = 0; i < 3; i++) 
				{
					Sprt.FadeShow (_color [i], true, 0.7f, tmLamp);
				}
				yield return new WaitForSeconds(tmLamp);
				for (int i = 0; i < 3; i++) 
				{
					Sprt.FadeShow (_color [i], true, 1f, tmLamp);
				}
			}

		}

		/// <summary>
		/// Endless pulse of the eyes light between 0.5 and 0.9, also started and stopped by name.
		/// </summary>
		private IEnumerator LightOverload()
		{
			float tmMove = 0.5f;
			Sprt.FadeShow (_color[3], true, 0.5f, tmMove);
			while (true) 
			{
				Sprt.FadeShow (_color[3], true, 0.9f, tmMove);
				yield return new WaitForSeconds(tmMove);
				Sprt.FadeShow(_color[3], true, 0.5f, tmMove);
			}
			
		}

		/// <summary>
		/// Flickers the laser over a looping sound for about 4 s in all: six 0.4 s steps, a 1.2 s
		/// hold, then a final 0.4 s fade before the sound stops.
		/// </summary>
		private IEnumerator LaserShot()
		{
			SoundMgr.PlaySound(_laserSound, windowControl.iName + "/LaserShot", true, false, 999f);
			float tmMove = 0.4f;
			Sprt.FadeShow (_laser, true, 0.6f, tmMove);
			yield return new WaitForSeconds(tmMove);
			Sprt.FadeShow (_laser, false, 1f, tmMove);
			yield return new WaitForSeconds(tmMove);
			Sprt.FadeShow (_laser, true, 0.8f, tmMove);
			yield return new WaitForSeconds(tmMove);
			Sprt.FadeShow (_laser, false, 1f, tmMove);
			yield return new WaitForSeconds(tmMove);
			Sprt.FadeShow (_laser, true, 1f, tmMove);
			yield return new WaitForSeconds(tmMove);
			Sprt.FadeShow (_laser, false, 1f, tmMove);
			yield return new WaitForSeconds(tmMove);
			Sprt.FadeShow (_laser, true, 1f, tmMove);
			yield return new WaitForSeconds(tmMove * 3);
			Sprt.FadeShow (_laser, false, 1f, tmMove);
			yield return new WaitForSeconds(tmMove);
			SoundMgr.StopSound (_laserSound);



		}

		/// <summary>
		/// Shows all four lights, the eyes light included, at full level.
		/// </summary>
		private void SetLightToNormal()
		{
			foreach (GameObject lamp in _color) 
			{
				Sprt.FadeShow (lamp, true, 1);
			}
		}

		/// <summary>
		/// Silences the handle sound whenever the window is not in the Show state.
		/// </summary>
		public void Update()
		{
			if (windowControl.iState != ObteRia.WindowState.Show)
				SoundMgr.StopSound (gameObject);
		}

		/// <summary>
		/// Moves the claw to a column and either picks up a chip or drops one, depending on whether
		/// Base already holds a chip. Input is locked only when a move actually happens. The
		/// closing lines stop the sound and the pulses and restore the lights on every path,
		/// including those where nothing moves.
		/// </summary>
		private IEnumerator GetChip(PosType type)
		{
			float tmMove = 0.8f;
			float tmToCol = 0.3f;
			float tmCatch = 0.2f;
			if (_base.chip == null) 
			{
				// The carried chip has the glass type, so it never appears in any column list
				// here.
				List<Chip> list = _listChip.FindAll(delegate (Chip el){return el.type == type;});
				if (list.Count() > 0) 
				{
					int maxLvl = GetMaxLvl(list);
					list = list.FindAll(delegate (Chip el) {return el.level == maxLvl;});
				}
				if (list.Count () > 0) 
				{
					_chipMoved = true;
					StartCoroutine("LightOverload");
					StartCoroutine("LampOverload");
					SoundMgr.PlaySound (gameObject, windowControl.iName + "/GoHandle", true, false, 999f);
					List<Vector3> path = new List<Vector3>();
					Vector3 col = _movePos[(int)type - 1];
					col = new Vector3(col.x, col.y, _base.moveBase.transform.localPosition.z);
					path.Add(col);
					// Path: first over the column at travel height, then down to the top chip plus
					// takeY. When the claw is already above this column, only the descent is
					// played.
					path.Add(new Vector3(col.x, list[0].stat[0].transform.localPosition.y + _base.takeY, _base.moveBase.transform.localPosition.z));
					if (_base.type != type)
					{
						for (int i = 0; i < path.Count(); i++) 
						{
							iTween.MoveTo(	_base.moveBase, iTween.Hash(
								"isLocal", true,
								"position", path[i],
								"easetype", iTween.EaseType.easeOutCirc,
								"time", tmMove));
		
							yield return new WaitForSeconds(tmMove);
						}
					}
					else
					{
						iTween.MoveTo(	_base.moveBase, iTween.Hash(
							"isLocal", true,
							"position", path[path.Count() - 1],
							"easetype", iTween.EaseType.easeOutCirc,
							"time", tmMove));
		                
						yield return new WaitForSeconds(tmMove);
					}


					// The grips close by the level's xm offset, the right grip 3 units further.
					Vector3 v3 = _base.moveLeft.transform.localPosition;
					iTween.MoveTo(	_base.moveLeft, iTween.Hash(
						"isLocal", true,
						"position", new Vector3(v3.x + _base.xm[list[0].level - 1], v3.y, v3.z),
						"easetype", iTween.EaseType.easeOutCirc,
						"time", tmCatch));
					v3 = _base.moveRight.transform.localPosition;
					iTween.MoveTo(	_base.moveRight, iTween.Hash(
						"isLocal", true,
						"position", new Vector3(v3.x - _base.xm[list[0].level - 1] - 3, v3.y, v3.z),
						"easetype", iTween.EaseType.easeOutCirc,
						"time", tmCatch));

					yield return new WaitForSeconds(tmCatch);
					_base.chip = list[0];
					// Reparenting keeps the chip with the claw; x becomes 0 so the chip is centred
					// under the body.
					list[0].SetParent (_base.moveBase);
					list[0].SetPos(new Vector3(0, list[0].stat[0].transform.localPosition.y, list[0].stat[0].transform.localPosition.z));
					iTween.MoveTo(	_base.moveBase, iTween.Hash(
						"isLocal", true,
						"position", col,
						"easetype", iTween.EaseType.easeOutCirc,
						"time", tmToCol));

					// Turning the chip glass takes it out of its column's list, which exposes the
					// next top chip and keeps DoCheckSolve false while it is held.
					list[0].SetColor(PosType.glass, tmToCol);

					yield return new WaitForSeconds(tmToCol);
					_base.type = type;
					_chipMoved = false;
					CheckSolve();

				}
			} 
			else 
			{
				List<Vector3> path = new List<Vector3>();
				Vector3 col = _movePos[(int)type - 1];
				col = new Vector3(col.x, col.y, _base.moveBase.transform.localPosition.z);
				path.Add (col);

				List<Chip> list = _listChip.FindAll(delegate (Chip el){return el.type == type;});
				int maxLvl = 0;
				bool canMove = false;
				if (list.Count() > 0) 
				{
					maxLvl = GetMaxLvl(list);
					

					list = list.FindAll(delegate (Chip el) {return el.level == maxLvl;});

				}

				// A drop is allowed only onto a lower top level. Example: carrying level 4 onto a
				// column topped by level 2 aims 16 + (6 − 2) = 20 above that chip, plus takeY. A
				// column whose top level is equal or higher leaves canMove false, and nothing
				// moves.
				if (list.Count() > 0 && maxLvl < _base.chip.level)
				{

					Vector3 posF = list[0].stat[(int)type ].transform.localPosition;
					Vector3 pos = new Vector3(posF.x, posF.y + 16 + (6 - maxLvl), posF.z);
					path.Add(new Vector3(pos.x, pos.y + _base.takeY, _base.moveBase.transform.localPosition.z));
					canMove = true;
				}
				// Empty column: the chip lands at the bottom height with an offset of takeY − 10 +
				// (5 − level), so a level 3 chip aims 86 above it.
				if (list.Count () == 0) 
				{

					Vector3 pos = GetEndPos (type);
					path.Add (new Vector3 (pos.x, pos.y + _base.takeY - 10 + (5 - _base.chip.level), _base.moveBase.transform.localPosition.z));
					canMove = true;
				}
				if (canMove) 
				{
					_chipMoved = true;
					SoundMgr.PlaySound (gameObject, windowControl.iName + "/GoHandle", true, false, 999f);
					StartCoroutine("LightOverload");
					StartCoroutine("LampOverload");
					if (_base.type != type)
					{
						for (int i = 0; i < path.Count(); i++) 
						{
							iTween.MoveTo(	_base.moveBase, iTween.Hash(
								"isLocal", true,
								"position", path[i],
								"easetype", iTween.EaseType.easeOutCirc,
								"time", tmMove));
							if(i == path.Count() - 1)
							{
								// The chip regains the column's sprite and type during the last
								// leg, so it is counted in that column once released.
								_base.chip.SetColor(type, tmMove);
							}
							yield return new WaitForSeconds(tmMove);
						}
					}
					else
					{
						iTween.MoveTo(	_base.moveBase, iTween.Hash(
							"isLocal", true,
							"position", path[path.Count() -1],
							"easetype", iTween.EaseType.easeOutCirc,
							"time", tmMove));
						_base.chip.SetColor(type, tmMove);
						yield return new WaitForSeconds(tmMove);
					}
					iTween.MoveTo(	_base.moveLeft, iTween.Hash(
						"isLocal", true,
						"position", _base.initPosLeft,
						"easetype", iTween.EaseType.easeOutCirc,
						"time", tmCatch));
					iTween.MoveTo(	_base.moveRight, iTween.Hash(
						"isLocal", true,
						"position", _base.initPosRight,
						"easetype", iTween.EaseType.easeOutCirc,
						"time", tmCatch));

					yield return new WaitForSeconds(tmCatch);
					// Releasing hands the chip back to the claw's parent, restores each sprite's
					// original z and records curPos for saving before the claw is cleared.
					_base.chip.SetParent (_base.moveBase.transform.parent.gameObject);
					_base.chip.SetOldZ ();
					_base.chip.curPos = _base.chip.stat[(int)_base.chip.type - 1].transform.localPosition;
					_base.chip = null;
					SaveToConfig();
					iTween.MoveTo(	_base.moveBase, iTween.Hash(
						"isLocal", true,
						"position", col,
						"easetype", iTween.EaseType.easeOutCirc,
						"time", tmToCol));

					yield return new WaitForSeconds(tmToCol);
					_base.type = type;
					_chipMoved = false;
					CheckSolve();
				}

			}
			SoundMgr.StopSound(gameObject);
			StopCoroutine ("LightOverload");
			StopCoroutine ("LampOverload");
			SetLightToNormal ();

		}

		/// <summary>
		/// Keeps a reference to the saved table for later saves and restores chip positions from
		/// it.
		/// </summary>
		protected override void DoSetFromConfig(Hashtable miniGameSaved)
		{
			if(miniGameSaved != null)
			{
				_saved = miniGameSaved;
				GetSavedPos();
			}
		}

		/// <summary>
		/// Writes chip positions into the table kept from DoSetFromConfig.
		/// </summary>
		protected override void DoSaveToConfig(Hashtable miniGameSaved)
		{
			SetSavedPos();
			miniGameSaved = _saved;
		}

		/// <summary>
		/// True only when every chip has the green type; false once already solved or while the
		/// claw holds a chip, since that chip is glass.
		/// </summary>
		protected override bool DoCheckSolve()
		{
			bool check = true;
			if (solved == true) 
			{
				return false;
			}
			foreach (Chip el in _listChip) 
			{
				if (el.type != PosType.green) 
				{
					check = false;
					break;
				}
			}
			if(check == true)
			{
				if(ObteRia.Stat.isDebug && myDebug)
					Debug.Log("Решено!");
			}
			else if ( ObteRia.Stat.isDebug && myDebug)
			{
				Debug.Log("НЕ Решено!");
			}
			return check;
		}

		/// <summary>
		/// Reads "ChipsCurrPos" as "x, y, z" strings in chip order, moves every sprite of each chip
		/// there and chooses its visible sprite from the x through _dicType. Returns whether the
		/// key existed.
		/// </summary>
		private bool GetSavedPos()
		{
			bool check = false;
			if (_saved.Contains ("ChipsCurrPos")) 
			{
				check = true;
				ArrayList chipsPos = _saved["ChipsCurrPos"] as ArrayList;
				for (int i = 0; i < chipsPos.Count; i++) 
				{
					Vector3 v3 = ObteRia.BaseActionsParser.ParseVector3(chipsPos[i] as string);
					_listChip[i].curPos = v3;
					foreach(GameObject el in _listChip[i].stat) 
					{
						el.transform.localPosition = v3;
					}
					_listChip[i].SetColor(_dicType[v3.x], 0f);
				}
			}
			return check;
		}
		
		/// <summary>
		/// Stores a new list under "ChipsCurrPos", then fills it with one "x, y, z" string per chip
		/// in _listChip order, the format GetSavedPos parses.
		/// </summary>
		private void SetSavedPos()
		{
			ArrayList chipsPos = new ArrayList();
			_saved.AddEx("ChipsCurrPos", chipsPos );
			for (int i = 0; i < _listChip.Count; i++) 
			{
				chipsPos.Add(_listChip[i] .curPos.x.ToFloatString() + ", " +
				             _listChip[i] .curPos.y.ToFloatString() + ", " +
				             _listChip[i] .curPos.z.ToFloatString()) ;
			}
		}

		/// <summary>
		/// Hides each chip's current sprite over 0.8 s, then moves all chips to green at the
		/// _ylSkip heights while fading green in, and finally runs the base quick solve.
		/// </summary>
		private IEnumerator FadeSolve()
		{
			float tmFade = 0.8f;
			foreach (Chip el in _listChip) 
			{
				Sprt.FadeShow(el.stat[(int)el.type], false, 1, tmFade);
			}
			yield return new WaitForSeconds(tmFade);
			for (int i = 0; i < _listChip.Count(); i++) 
			{
				PutChip(_listChip[i], PosType.green, true, tmFade);
			}
			yield return new WaitForSeconds(tmFade);
			base.DoQuickSolve ();
		}

		/// <summary>
		/// Stops every coroutine and tween first, so no running GetChip can move anything
		/// afterwards. A held chip goes back to the claw's parent before PutChip, so every chip is
		/// positioned in the same space. All chips return to red at once, and the claw state is
		/// cleared and saved; with Base.type green, the next green click only descends.
		/// </summary>
		protected override void DoReset()
		{
			StopAllCoroutines ();

			iTween.Stop (_base.moveBase);
			iTween.Stop (_base.moveLeft);
			iTween.Stop (_base.moveRight);
			_base.moveLeft.transform.localPosition = _base.initPosLeft;
			_base.moveRight.transform.localPosition = _base.initPosRight;
			_base.moveBase.transform.localPosition = _base.initPosBase;
			_base.type = PosType.green;

			if(_base.chip != null) 
			{
				_base.chip.SetParent (_base.moveBase.transform.parent.gameObject);
			}
			for(int i = 0; i < _listChip.Count(); i++)
			{
				PutChip (_listChip[i], PosType.red);
				
			}

			SoundMgr.StopSound(gameObject);
			SetLightToNormal ();

			_base.chip = null;
			_chipMoved = false;

			SaveToConfig();


			

		}
		protected override void DoQuickSolve()
		{
			StartCoroutine (FadeSolve());

		}
		/// <summary>
		/// Plays the laser effect, started by name like the pulse coroutines.
		/// </summary>
		protected override void DoFinalMove()
		{
			StartCoroutine ("LaserShot");
		}




		

		/// <summary>
		/// One chip as four overlapping sprites indexed by PosType; only the sprite that matches
		/// type is shown, and type also places the chip in a column.
		/// </summary>
		private class Chip
		{
			public GameObject[] stat = new GameObject[4];
			/// <summary>
			/// Each sprite's original local z, captured in the constructor and restored by SetOldZ
			/// after a drop.
			/// </summary>
			public float[]  z = new float[4];
			public PosType type = PosType.red;
			public Vector3 curPos;
			public bool seed; 
			/// <summary>
			/// Ranges from 1 to 5 and indexes _yl, _ylSkip and xm as level minus one.
			/// </summary>
			public int level; 
			public Chip(GameObject[] newState, int newLevel, bool isSeed = false)
			{
				stat = newState;
				for(int i = 0; i < newState.Length; i++) 
				{
					z[i] = newState[i].transform.localPosition.z;
				}
				level = newLevel;
				seed = isSeed;
			}  
			/// <summary>
			/// Fades in only the sprite at index newType and fades out the rest over time seconds,
			/// then records newType.
			/// </summary>
			public void SetColor(PosType newType, float time)
			{
				for (int i = 0; i < stat.Length; i++) 
				{
					if(i == (int)newType) 
					{
						Sprt.FadeShow(stat[i], true, 1, time);
						
					}
					else 
					{
						Sprt.FadeShow(stat[i], false, 1, time);
					}
				}
				type = newType; 
			}
			public void SetOldZ()
			{
				Vector3 v3;
				for (int i = 0; i < stat.Length; i++) 
				{
					v3 = stat[i].transform.localPosition;
					stat[i].transform.localPosition = new Vector3(v3.x, v3.y, z[i]);
				}
			}

			/// <summary>
			/// Every sprite gets the same position, so curPos stands for the whole chip.
			/// </summary>
			public void SetPos(Vector3 newPos)
			{
				foreach (GameObject el in stat) 
				{
					el.transform.localPosition = newPos ;
					
				}
				curPos = newPos;

			}

			public void SetParent(GameObject move)
			{
				foreach(GameObject el in stat) 
				{
					el.transform.parent = move.transform;
				}
			}
		}

		/// <summary>
		/// The claw: a body with two grips, their start positions for reset and reopening, and the
		/// chip it holds, null when empty.
		/// </summary>
		private class Base
		{
			public GameObject moveBase;
			public GameObject moveLeft;
			public GameObject moveRight;
			public Vector3 initPosBase;
			public Vector3 initPosLeft;
			public Vector3 initPosRight;

			public Chip chip;
			/// <summary>
			/// The column the claw is currently above; GetChip skips the travel leg when it
			/// matches.
			/// </summary>
			public PosType type = PosType.green;
			public float[] xm = new float[5];
			/// <summary>
			/// Vertical offset between a chip's y and the claw body's y while gripping.
			/// </summary>
			public float takeY = 94;
			public Base (GameObject mB, GameObject mL, GameObject mR) 
			{
				moveBase = mB;
				moveLeft = mL;
				moveRight = mR;  
				initPosBase = mB.transform.localPosition;
				initPosLeft = mL.transform.localPosition;
				initPosRight = mR.transform.localPosition;
			}
		}
}
