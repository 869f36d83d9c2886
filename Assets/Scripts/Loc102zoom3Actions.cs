/*
 * Runs a five-stone order puzzle in which pressing stone N raises its lever and records N as the
 * next step. The recorded steps must follow keyId, which is {5, 2, 4, 1, 3}. ChipMouseDown
 * advances curStep and starts DownStone, which animates the lever, saves, waits 0.7 s and calls
 * CheckSolve. A wrong prefix wipes the steps and calls the window's DoReset action; a full match
 * starts FinalMove, which reports LocationSolved. Progress lives in the window config under Saved
 * as places, solved and DoAnimate, and SetFromConfig rebuilds curStep and curId from it.
 * QuickSolve sets DoAnimate, and SetInPlaces raises the remaining levers in key order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ObteRia;
using URSELib;
using Rotorz.Tile.Examples.ExVert02;

public class Loc102zoom3Actions: MonoBehaviour
{
	/// <summary>
	/// Pairs a lever object with its on and off sprites. posOff is taken from the lever's starting
	/// local position, and posOn reuses its z, so only x and y change.
	/// </summary>
	private class Peg
	{
		public GameObject go_on;     // включенное состояние
		public GameObject go_off;    // выключенное состояние
		public GameObject go;        // связаное състояние
		public Vector3    posOn;     // позиция для включенного состояния
		public Vector3    posOff;    // позиция для выключенного состояния
		public state      curState;  // Текущее состояние рычага

		public static Peg Create(GameObject gon, GameObject goff, GameObject gp, state st)
		{
			return new Peg()
				{
					go_on    = gon,
					go_off   = goff,
					go       = gp,					
					posOff   = gp.transform.localPosition,
					curState = state.off
				};
		}

		public void SetPosOn(float x, float y)
		{
			this.posOn = new Vector3(x, y, this.posOff.z);
		}					
	}

	private enum state
	{
		on,
		off
	}

	private bool _solved;
	private bool _doAnimate;
	private BaseWindowControl _windowControl;
	private BaseMasterInterfaceControl[] _controls;
	private BaseMasterInterfaceControl[] _lock;
	private Hashtable _saved;

	private GameObject[] _off;
	private GameObject[] _on;
	/// <summary>
	/// Indexed by stone number minus one, like _controls, _lock, _on and _off.
	/// </summary>
	private Peg[] _pegs = new Peg[5];

	private int _countControls = 5;

	/// <summary>
	/// Ключ верной последовательности стрелок
	/// </summary>
	private int[] keyId = new int[] {5, 2, 4, 1, 3};
	/// <summary>
	/// Index of the last recorded step in curId: -1 means nothing is pressed and 4 means all five
	/// steps are recorded.
	/// </summary>
	private int curStep = -1;
	private int[] curId = new int[5];
	
	private void OnEnable()
	{
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.AddListener("QuickSolve", this.QuickSolve);
	}
	
	private void OnDisable()
	{
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.RemoveListener("QuickSolve", this.QuickSolve);
	}

	public void Awake()
	{
		this._windowControl = gameObject.GetComponent<BaseWindowControl>();
		this._controls      = new BaseMasterInterfaceControl[this._countControls];
		this._off           = new GameObject[this._countControls];
		this._on            = new GameObject[this._countControls];
		this._lock          = new BaseMasterInterfaceControl[this._countControls];

		for (int i = 0; i < this._countControls; i++)
		{
			// Names are built 1-based, so i = 0 finds Stone1Control, Lock1, ST_on/st_on1 and
			// ST_off/st_off1.
			this._controls[i] = (BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("Stone" + (i + 1).ToString() + "Control");
			this._lock[i]     = (BaseMasterInterfaceControl)this._windowControl.GetInterfaceControl("Lock"  + (i + 1).ToString());
			this._on[i]       =        BaseControl.FindChildGO(this.gameObject, "ST_on/st_on"  + (i + 1), true).gameObject;
			this._off[i]      =        BaseControl.FindChildGO(this.gameObject, "ST_off/st_off" + (i + 1), true).gameObject;
		}

		for (int i = 0; i < this._countControls; i++)
		{
			// Each peg moves the Lock object with the same number, not the stone control itself.
			this._pegs[i] = Peg.Create(this._on[i], this._off[i], this._lock[i].gameObject, state.off);
		}

		// These are the raised local positions for each lever; posOff stays where the lever sits
		// in the scene.
		this._pegs[0].SetPosOn(381f, 481f);
		this._pegs[1].SetPosOn(537f, 541f);
		this._pegs[2].SetPosOn(664f, 457f);
		this._pegs[3].SetPosOn(624f, 305f);
		this._pegs[4].SetPosOn(391f, 331f);
	}

	/// <summary>
	/// Input stays blocked during the half-second pause, so no press lands between the last lever
	/// and LocationSolved.
	/// </summary>
	private IEnumerator FinalMove()
	{
		Msg.Call("StopInputAllow");
		yield return new WaitForSeconds(0.5f);
		this._windowControl.CallAction("LocationSolved");
		this._solved = true;
		this.SaveToConfig();
		Msg.Call("StartInputAllow");
	}

	private IEnumerator DownStone(int stNum)
	{
		Msg.Call("StopInputAllow");

		// Сохраняем текущее значение
		this.curId[this.curStep] = stNum;
		// Saving before the check means a wrong step is written briefly; CheckSolve then clears it
		// and saves again.
		this.SaveToConfig();
		// Деактивируем контрол
		(this._controls[stNum - 1]).ChangeEnabled(false, false, false, true, true);

		// Поднимаем рычаг
		iTween.MoveTo(this._pegs[stNum - 1].go, iTween.Hash(
			"name",       "moveChip" + stNum,
    		"position",   this._pegs[stNum - 1].posOn,
    		"easetype",   iTween.EaseType.easeOutQuad,
    		"islocal",    true,
    		"time", 0.5f));

		// Прячем состояние рычага "Положение ВЫКЛ"
		Sprt.FadeShow(this._pegs[stNum - 1].go_off, false, 1.0f, 0.2f, false, true);

		// Отображаем состояние рычага "Положение ВКЛ"
		this._pegs[stNum - 1].go_on.renderer.enabled = true;
		Sprt.FadeShow(this._pegs[stNum - 1].go_on, true, 1.0f, 0.1f, false, true);

		// Проигрываем звук
		SoundMgr.PlaySound(null, "Loc_102_zoom3/StonePress", false, false, 999f, false);
		// The wait lets the 0.5 s lever move and the fades finish before CheckSolve can reset the
		// puzzle.
		yield return new WaitForSeconds(0.7f);

		if (this.CheckSolve())
		{
			this.StartCoroutine(this.FinalMove());
		}
		yield return 0.5f;
		Msg.Call("StartInputAllow");
	}

	/// <summary>
	/// Проверка правильности решения
	/// </summary>
	/// <returns></returns>
	private bool CheckSolve()
	{
		//Проверяем правильное ли решение
		//на текущем этапе и восстанавливаем
		//состояние расстановок при неверном ответе
		bool correct = true;
		// Only the recorded prefix is compared. For example, presses 5 and 2 give curStep 1, match
		// keyId so far and return false without a reset. A third press of 1 then mismatches
		// keyId[2] = 4 and clears everything.
		for (int i = 0; i <= this.curStep; i++)
		{
			if (this.curId[i] != this.keyId[i])
			{
				correct = false;
			}
		}

		if (!correct)
		{
			this.curStep = -1;
			Array.Clear(this.curId, 0, this.curId.Length);
			this._windowControl.CallAction("DoReset");
			this.SaveToConfig();
		}
		else if (this.curStep == 4)
		{
			// True only when all five steps are recorded and match.
			return true;
		}

		return false;
	}

	private void ChipMouseDown(object paramHash)
	{
		// curStep moves before the sender is checked, so DownStone writes the stone number at the
		// new index.
		this.curStep++;
		
		Hashtable h = paramHash as Hashtable;
		if (h == null)
		{
			return;
		}
		
		BaseControl sender = (BaseControl)h["Sender"];
		if (sender == null)
		{
			return;
		}
				
		// For example, Stone3Control becomes 3, which DownStone uses as a 1-based stone number.
		int clickCtrlNum = this.StrToCtrlNum(sender.iName);

		this.StartCoroutine(this.DownStone(clickCtrlNum));
	}
		
	/// <summary>
	/// Преобразование из строки StoneNControl в N
	/// </summary>
	/// <param name="strNum">String number.</param>
	private int StrToCtrlNum(string strNum)
	{
		string str = strNum.Replace("Stone", string.Empty);
		str = str.Replace("Control", string.Empty);
		return Convert.ToInt32(str);
	}
	
	/// <summary>
	/// Устанавливает рычаги в правильные положения
	/// </summary>
	private void GetSavedPos()
	{
		// Only steps already equal to the key are snapped up, with time 0. For example, places {5,
		// 2} raise levers 5 and 2. Zeros left by Array.Clear never match, because keyId holds only
		// 1 to 5.
		for (int i = 0; i < 5; i++)
		{
			if (this.curId[i] == this.keyId[i])
			{
				this.curId[i] = keyId[i];
				iTween.MoveTo(this._pegs[this.keyId[i] - 1].go, iTween.Hash(
					"name",       "moveChip" + i,
					"position",   this._pegs[this.keyId[i] - 1].posOn,
					"easetype",   iTween.EaseType.easeOutQuad,
					"islocal",    true,
					"time", 0f));
			}
		}
	}

	private IEnumerator SetInPlaces()
	{
		for (int i = 0; i < 5; i++)
		{
			// Steps that are already correct are skipped, so curStep grows once per missing step
			// and ends at 4 when the earlier steps were a matching prefix.
			if (this.curId[i] != this.keyId[i])
			{
				this.curStep++;
				this.curId[i] = this.keyId[i];
				iTween.MoveTo(this._pegs[this.keyId[i] - 1].go, iTween.Hash(
					"name",       "moveChip" + i,
					"position",   this._pegs[this.keyId[i] - 1].posOn,
					"easetype",   iTween.EaseType.easeOutQuad,
					"islocal",    true,
					"time", 0.5f));
				
				// Прячем состояние рычага "Положение ВЫКЛ"
				Sprt.FadeShow(this._pegs[this.keyId[i] - 1].go_off, false, 1.0f, 0.2f, false, true);
				
				// Отображаем состояние рычага "Положение ВКЛ"
				this._pegs[this.keyId[i] - 1].go_on.renderer.enabled = true;
				Sprt.FadeShow(this._pegs[this.keyId[i] - 1].go_on, true, 1.0f, 0.1f, false, true);
				
				// Проигрываем звук
				SoundMgr.PlaySound(null, "Loc_102_zoom3/StonePress", false, false, 999f, false);
				yield return new WaitForSeconds(0.5f);
			}
			// Saving after each index keeps places in step with the raised levers if the window
			// closes mid-animation.
			this.SaveToConfig();
		}
		Msg.Call("StopInputAllow");
		this.StartCoroutine(this.FinalMove());
	}
	
	/// <summary>
	/// Сохраняет конфиг
	/// </summary>
	private void SaveToConfig(bool quick = false)
	{
		this._saved = this._windowControl.iConfig["Saved"] as Hashtable;
		
		if (this._saved == null)
		{
			this._saved = new Hashtable();
			this._windowControl.iConfig.AddEx("Saved", this._saved);
		}
		

		{
			// places holds curId[0..curStep], so with curStep at -1 the list is empty.
			ArrayList arrSave = new ArrayList(this.curStep + 1);

			for (int i = 0; i <= this.curStep; i++)
			{
				arrSave.Add(this.curId[i]);
			}
			this._saved.AddEx("places", arrSave);
			this._saved.AddEx("solved", this._solved);
			this._saved.AddEx("DoAnimate", this._doAnimate);
			
			this._windowControl.SaveConfig();
		}
	}
	
	private void SetFromConfig(object paramHash)
	{
		// curStep is rebuilt by counting the entries in places, so it ends at places.Count - 1.
		curStep = -1;
		
		//получаем сохранённое состояние
		if (_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable ht = _windowControl.iConfig["Saved"] as Hashtable;
			if (ht.Contains("places"))
			{
				ArrayList places = ht["places"] as ArrayList;

				// Проверяем, что количество этапов не равно 0 и мы не делаем анимацию
				if (places.Count > 0 && !this._doAnimate)
				{
					for (int i = 0; i < 5; i++)
					{
						// Если контрол не активен, то рычаг нельзя нажимать два раза подря
						// Проверка необходима для оживления стейта при перезапуске
						if (!this._controls[i].interfaceEnabled)
						{
							// Shows the on sprite for stones whose controls are already disabled,
							// restoring the raised look without replaying the fade.
							this._pegs[i].go_on.renderer.enabled = true;
						}
					}
				}

				for (int i = 0; i < places.Count; i++)
				{
					this.curId[i] = (int)places[i];
					this.curStep++;
				}
			}
			this._solved = ht.Contains("solved") && (bool)ht["solved"];
			this._doAnimate = ht.Contains("DoAnimate") && (bool)ht["DoAnimate"];
		}
		
		this.GetSavedPos();

		if (this._doAnimate)
		{
			this.StartCoroutine(this.SetInPlaces());
		}

		// With nothing restored, CheckSolve compares no steps and returns false; with five
		// matching steps, the finish runs again on load.
		if (this.CheckSolve())
		{
			this.StartCoroutine(this.FinalMove());
		}
	}

	private void QuickSolve()
	{
		this._doAnimate = true;
		this.SaveToConfig(true);
		
		// Animates only when this window is current; otherwise the saved DoAnimate flag makes
		// SetFromConfig start SetInPlaces later.
		if (this.gameObject == (WindowMgr.GetCurrentWindowControl() as Component).gameObject)
		{
			this.StartCoroutine(this.SetInPlaces());
		}
	}
}
