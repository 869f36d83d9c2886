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
			// Rescans when the active profile changed, or when the last scan found no free slot,
			// so a full list is rechecked on every read.
			if (_newPlayerFor != Plr.idx || _newPlayer < 0)
			{
				_newPlayerFor = Plr.idx;
				_newPlayer = -1;
				// Takes the first empty name; stays -1 when every slot is taken.
				for (int i = 0; i < Plr.names.Length && _newPlayer == -1; i++)
				{
					if (string.IsNullOrEmpty(Plr.names[i])) _newPlayer = i;
				}
			}
			return _newPlayer;
		}
	}
	/// <summary>
	/// Starts below zero, so the first read always scans.
	/// </summary>
	private static int _newPlayer = -2;
	private static int _newPlayerFor = -1;

	private BaseWindowControl _windowControl;
	private GameObject _selectedGO;
	private int _selected = -1;
	private bool _shown = false;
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
		_windowControl.AddJumpPrepare("MainMenu");
	}
	//-----------------------------------------------------------------
	// Конфиг окна сохраняется в папку профиля (стена достижений - своя у каждого игрока): скрытое окно выгружается
	// (конфиг - в папку текущего профиля) и при следующем показе загрузится для активного профиля.
	void Update()
	{
		// _shown is set only by LoadPlayerList, so a window that was never filled is not unloaded;
		// it is cleared first so the unload happens once.
		if (_shown && _windowControl.iState == WindowState.Hide)
		{
			_shown = false;
			WindowMgr.UnloadWindow(gameObject.name);
		}
	}
	//-----------------------------------------------------------------
	// Имена профилей в ячейках; пустые ячейки выключены; выбран активный профиль.
	void LoadPlayerList(System.Object paramHash)
	{
		for (int i = 0; i < Plr.names.Length; i++)
		{
			string name = Plr.names[i] ?? string.Empty;
			// Object names count cells from 1, while Plr.names counts from 0.
			GameObject text = BaseControl.FindChildGO(gameObject, "Helpers/textPlayer" + (i + 1));
			if (text != null) text.SpriteTextSet(name);
			BaseMasterInterfaceControl slot = _windowControl.GetInterfaceControl("Player" + (i + 1)) as BaseMasterInterfaceControl;
			// Empty cells are disabled so they cannot be selected.
			if (slot != null) slot.ChangeEnabled(name != string.Empty, name != string.Empty);
		}
		BaseMasterInterfaceControl newButton = _windowControl.GetInterfaceControl("New") as BaseMasterInterfaceControl;
		// New is disabled when newPlayer finds no free slot.
		if (newButton != null) newButton.ChangeEnabled(newPlayer != -1, newPlayer != -1);
		Select(Plr.idx);
		_shown = true;
	}
	//-----------------------------------------------------------------
	void SelectPlayer(System.Object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		string slot = prms != null ? prms["StringParameter1"] as string : null;
		int index;
		// The parameter is the 1-based cell number; non-numeric input is ignored, and Select turns
		// an out-of-range number into no selection.
		if (int.TryParse(slot, out index)) Select(index - 1);
	}
	//-----------------------------------------------------------------
	void Select(int index)
	{
		// Only an existing, non-empty profile can be selected; anything else clears the selection
		// to -1 and hides the frame.
		_selected = (index >= 0 && index < Plr.names.Length && !string.IsNullOrEmpty(Plr.names[index])) ? index : -1;
		if (_selectedGO == null) return;
		GameObject slotGO = _selected != -1 ? BaseControl.FindChildGO(gameObject, "Player" + (_selected + 1)) : null;
		_selectedGO.renderer.enabled = slotGO != null;
		if (slotGO != null)
		{
			Vector3 pos = slotGO.transform.localPosition;
			// The frame keeps its own depth; only x and y follow the cell.
			pos.z = _selectedGO.transform.localPosition.z;
			_selectedGO.transform.localPosition = pos;
		}
	}
	//-----------------------------------------------------------------
	// Выбранный профиль становится активным; затем главное меню.
	void LoadSelectedPlayer(System.Object paramHash)
	{
		// Choosing the active profile, or nothing, just returns to the main menu.
		if (_selected != -1 && _selected != Plr.idx)
		{
			// Started on WindowMgr because this window gets unloaded meanwhile, which would end
			// its own coroutines.
			WindowMgr.GetInstance().StartCoroutine(ChangeActiveCor(_selected, false));
		}
		else
		{
			WindowMgr.GetInstance().Show("MainMenu");
		}
	}
	//-----------------------------------------------------------------
	// Удаляет выбранный профиль; удаление активного - как его смена (без профилей главное меню само покажет создание профиля).
	void DeletePlayer(System.Object paramHash)
	{
		if (_selected == -1) return;
		if (_selected == Plr.idx)
		{
			// The active profile is deleted only after the window is gone, through the same
			// coroutine as a switch.
			WindowMgr.GetInstance().StartCoroutine(ChangeActiveCor(_selected, true));
		}
		else
		{
			Plr.Delete(_selected);
			LoadPlayerList(null);
		}
	}
	//-----------------------------------------------------------------
	// Профиль меняется (или удаляется) после выгрузки окна: главное меню, окно скрыто и выгружено, смена профиля,
	// и главное меню заново приветствует игрока (или показывает создание профиля).
	static IEnumerator ChangeActiveCor(int index, bool delete)
	{
		WindowMgr.GetInstance().Show("MainMenu");
		// Waits until PlayerRoom is unloaded, so its config is saved to the old profile's folder
		// before the profile changes.
		while (WindowMgr.GetWindowControl("PlayerRoom") != null)
		{
			yield return null;
		}
		WindowMgr.UnloadLocations();
		if (delete)
			Plr.Delete(index);
		else
			Plr.ChangeActive(index);
		BaseWindowControl mainMenu = WindowMgr.GetWindowControl("MainMenu");
		if (mainMenu != null) mainMenu.CallAction("BeginInteractive");
	}
	#endregion //[Methods]
}
