/*
 * Runs a switch puzzle of six selectors, each pairing two interface controls looked up by name on
 * wake. A ChipMouseDown message names its sender, and that sender's name picks the clicked
 * control. Each selector holding that control flips both of its controls, then CheckSolve runs.
 * DoCheckSolve reports solved only when every selector's first control has the enabled state its
 * flag asks for.
 */
using ObteRia;
using System.Collections;

public class Loc047zoom4Actions: MGActions {

	private	Hashtable _saved;

	/// <summary>
	/// One entry per pair, filled in DoAwake; PushArrItem and DoCheckSolve walk all six, so every
	/// slot must be set before a click arrives.
	/// </summary>
	private Selectors[] _sel = new Selectors[6];
	private bool myDebug = true;

	public Loc047zoom4Actions() {
	}

	//здесь функции работы loсation event manager
	protected override void DoOnEnable() {
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}

	protected override void DoOnDisable() {
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}

	protected override void DoAwake() {
		timeBeforeLocationSolved = 0.5f;

		//сбор всех хайлайтов-целей и создание массива для дальнейшей работы с ними
		_sel[0] = new Selectors((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R1"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R2"), true);
		// Passing false means this pair counts as right only while R3 is disabled; pairs built
		// with true, like R1/R2, need their first control enabled.
		_sel[1] = new Selectors((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R3"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R4"), false);
		_sel[2] = new Selectors((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R5"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R6"), false);
		_sel[3] = new Selectors((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R7"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R8"), true);
		_sel[4] = new Selectors((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R9"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R10"), false);
		_sel[5] = new Selectors((BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R11"), (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("R12"), true);
	}

	//получение команды
	private void ChipMouseDown(object paramHash) {

		//отсеиваем все лишние команды. прослушиватель указывает только на данный объект
		Hashtable paramHashTable = paramHash as Hashtable;
		// Payloads that are not a hashtable are dropped instead of failing on the cast.
		if (paramHashTable == null) return;

		//получаем отправителя. Проверяем
		BaseControl sender = (BaseControl)paramHashTable["Sender"];
		if (sender == null) return;

		//получаем ИМЯ отправителя. 
		string senderName = sender.iName;

		if (Stat.isDebug&&myDebug)
			UnityEngine.Debug.Log("Двигаем "+senderName);

		//выбираем определенный контроллер мастер-интерфейса из массива Контроллеров. и нужный параметр контроллера
		BaseMasterInterfaceControl tex = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl(senderName);

		PushArrItem(tex);

	}

	//определяем схема 1 или схема 2 и меняем в массиве
	private void PushArrItem(BaseMasterInterfaceControl obj){
		// There is no break, so a control found in several pairs toggles each of them.
		foreach (Selectors s in _sel){
			if(s.On==obj || s.Off==obj){
				s.Push();
			}
		}

		CheckSolve();
	}
		
	protected override void DoSetFromConfig(Hashtable miniGameSaved) {
		//загрузка данных
		if (miniGameSaved != null)
			_saved = miniGameSaved;
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved) {
		miniGameSaved = _saved;
	}

	protected override bool DoCheckSolve() {
		bool rez = true;

		// Stops at the first wrong pair, since one mismatch already leaves the puzzle unsolved.
		foreach (Selectors s in _sel){
			if(!s.IsRight()){
				rez = false;
				break;
			}
		}

		if(rez){
			if (Stat.isDebug&&myDebug)
				UnityEngine.Debug.Log("Решено!");
		}else{
			if (Stat.isDebug&&myDebug)
				UnityEngine.Debug.Log("НЕ Решено!");
		}
		return rez;
	}

	private class Selectors{
		public BaseMasterInterfaceControl On;
		public BaseMasterInterfaceControl Off;

		private bool rightPos;//если true, в правильном положении включен On, если false - то Of

		public Selectors(BaseMasterInterfaceControl _On, BaseMasterInterfaceControl _Off, bool right){
			On = _On;
			Off = _Off;
			rightPos = right;
		}

		public void Push(){
			// Both controls are inverted, so a pair that starts opposite stays opposite: On true
			// and Off false become On false and Off true.
			On.ChangeEnabled(!On.interfaceEnabled, !On.interfaceEnabled, false, true, true);
			Off.ChangeEnabled(!Off.interfaceEnabled, !Off.interfaceEnabled, false, true, true);
		}

		public bool IsRight(){
			// Only On is compared; Off's state never affects the result.
			bool rez = On.interfaceEnabled.Equals(rightPos);
			return rez;
		}

	}

}
