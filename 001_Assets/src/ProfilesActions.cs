using System.Collections;
using ObteRia;
using UnityEngine;

// Окно профилей игроков (список профилей в окне PlayerRoom): выбор, смена активного, удаление.
// Сообщения конфига: LoadPlayerList, SelectPlayer (номер ячейки 1..max), LoadSelectedPlayer, DeletePlayer.
// Объекты окна: кнопки "Player<n>", тексты "Helpers/textPlayer<n>", рамка выбора "Selected", кнопка "New".
public class ProfilesActions : MonoBehaviour
{
	#region [Fields]
	// Номер ячейки профиля, который сейчас создаётся (ProfileCreate, ConfirmReplay передают его в Plr.Create, затем в Plr.ChangeActive):
	// первая свободная ячейка, выбранная заново после каждой смены активного профиля (Create её занимает, ChangeActive меняет активный).
	public static int newPlayer
	{
		get
		{
			if (_newPlayerFor != Plr.idx || _newPlayer < 0)
			{
				_newPlayerFor = Plr.idx;
				_newPlayer = -1;
				for (int i = 0; i < Plr.names.Length && _newPlayer == -1; i++)
				{
					if (string.IsNullOrEmpty(Plr.names[i])) _newPlayer = i;
				}
			}
			return _newPlayer;
		}
	}
	private static int _newPlayer = -2;
	private static int _newPlayerFor = -1;

	private BaseWindowControl _windowControl;
	private GameObject _selectedGO;
	private int _selected = -1;
	#endregion //[Fields]

	#region [Methods]
	void OnEnable()
	{
		Msg.AddListener(gameObject, "LoadPlayerList", LoadPlayerList);
		Msg.AddListener(gameObject, "SelectPlayer", SelectPlayer);
		Msg.AddListener(gameObject, "LoadSelectedPlayer", LoadSelectedPlayer);
		Msg.AddListener(gameObject, "DeletePlayer", DeletePlayer);
	}
	//-----------------------------------------------------------------
	void OnDisable()
	{
		Msg.RemoveListener(gameObject, "LoadPlayerList", LoadPlayerList);
		Msg.RemoveListener(gameObject, "SelectPlayer", SelectPlayer);
		Msg.RemoveListener(gameObject, "LoadSelectedPlayer", LoadSelectedPlayer);
		Msg.RemoveListener(gameObject, "DeletePlayer", DeletePlayer);
	}
	//-----------------------------------------------------------------
	public void Awake()
	{
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		_selectedGO = BaseControl.FindChildGO(gameObject, "Selected");
		_windowControl.AddJumpPrepare("ProfileNew");
	}
	//-----------------------------------------------------------------
	// Имена профилей в ячейках; пустые ячейки выключены; выбран активный профиль.
	void LoadPlayerList(System.Object paramHash)
	{
		for (int i = 0; i < Plr.names.Length; i++)
		{
			string name = Plr.names[i] ?? string.Empty;
			GameObject text = BaseControl.FindChildGO(gameObject, "Helpers/textPlayer" + (i + 1));
			if (text != null) text.SpriteTextSet(name);
			BaseMasterInterfaceControl slot = _windowControl.GetInterfaceControl("Player" + (i + 1)) as BaseMasterInterfaceControl;
			if (slot != null) slot.ChangeEnabled(name != string.Empty, name != string.Empty);
		}
		BaseMasterInterfaceControl newButton = _windowControl.GetInterfaceControl("New") as BaseMasterInterfaceControl;
		if (newButton != null) newButton.ChangeEnabled(newPlayer != -1, newPlayer != -1);
		Select(Plr.idx);
	}
	//-----------------------------------------------------------------
	void SelectPlayer(System.Object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		string slot = prms != null ? prms["StringParameter1"] as string : null;
		int index;
		if (int.TryParse(slot, out index)) Select(index - 1);
	}
	//-----------------------------------------------------------------
	void Select(int index)
	{
		_selected = (index >= 0 && index < Plr.names.Length && !string.IsNullOrEmpty(Plr.names[index])) ? index : -1;
		if (_selectedGO == null) return;
		GameObject slotGO = _selected != -1 ? BaseControl.FindChildGO(gameObject, "Player" + (_selected + 1)) : null;
		_selectedGO.renderer.enabled = slotGO != null;
		if (slotGO != null)
		{
			Vector3 pos = slotGO.transform.localPosition;
			pos.z = _selectedGO.transform.localPosition.z;
			_selectedGO.transform.localPosition = pos;
		}
	}
	//-----------------------------------------------------------------
	// Выбранный профиль становится активным.
	void LoadSelectedPlayer(System.Object paramHash)
	{
		if (_selected != -1 && _selected != Plr.idx)
		{
			Plr.ChangeActive(_selected);
		}
	}
	//-----------------------------------------------------------------
	// Удаляет выбранный профиль; без профилей - создание нового.
	void DeletePlayer(System.Object paramHash)
	{
		if (_selected == -1) return;
		Plr.Delete(_selected);
		if (Plr.NamesIsEmpty())
		{
			WindowMgr.GetInstance().Show("ProfileNew");
		}
		else
		{
			LoadPlayerList(null);
		}
	}
	#endregion //[Methods]
}
