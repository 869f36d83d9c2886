/*
 * Drives the game's console bar: it swaps the inventory, hidden-object list, mini-game help and
 * dialogue sub-panels, slides them and the side borders with iTween, and runs the hint/skip charge
 * meter. Work arrives as Msg messages registered in OnEnable, whose handlers read Hashtable
 * payloads and usually start coroutines. The active console type is shared through Reg under
 * COMMON/ConsoleType: SwitchConsole writes it, and the inventory drawing, item return and
 * charge-time code read it. The unread-diary flag and the inventory lock are kept in the window
 * config's "Saved" table. Awake must collect every object before CollectBorders reparents them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

public class ConsoleActions : MonoBehaviour
{
	/// <summary>
	/// Fade durations in seconds for the inventory tooltip when it appears (InventoryTipsOn) and
	/// disappears (InventoryTipsOff).
	/// </summary>
	private const float invTipsOnTime = 0.05f;
	private const float invTipsOffTime = 0.05f;

	/// <summary>
	/// slideConsoleWaitTime is the delay before the inventory panel lowers and before the other
	/// panels rise. slideConsoleTime is the length of every slide tween. slideConsoleX is how far
	/// each side border moves in x when slid out.
	/// </summary>
	public const float slideConsoleWaitTime = 0.7f;
	private const float slideConsoleTime = 0.2f;
	private const float slideConsoleX = 370f;

	/// <summary>
	/// Size of the thought banner plane. Half its height places the banner either just inside the
	/// top edge at y 768 (shown) or just above it (hidden).
	/// </summary>
	private Vector2 _sizeThoughts = new Vector2(1366, 90);

    private BaseWindowControl _windowControl;
	private WindowMgr _windowMgr;
	/// <summary>
	/// Gates Reg.SetPause in PauseEnable and SwitchHintSkip. Nothing in this class assigns it, so
	/// it keeps its initial true.
	/// </summary>
	private bool _canPause = true;

	private GameObject _planeThoughts;
	private GameObject _textThoughts;

	// Console Diary
	private GameObject _diaryGlow;
	private GameObject _diaryAnimGroup;
	/// <summary>
	/// Six diary frames, Diary1..Diary6 at indexes 0..5, cross-faded in order to open or close the
	/// book. Only frame 0 is drawn after Awake.
	/// </summary>
	private GameObject[] _diaryAnim = new GameObject[6];
	/// <summary>
	/// Set while the diary has an unread entry. It drives the glow-and-rock animation and is
	/// persisted as DiaryMsgAnim.
	/// </summary>
	private bool _diaryMsg;
	/// <summary>
	/// Blocks a second DiaryBook request until DiaryBookCor has shown the diary window.
	/// </summary>
	private bool _diaryOpenInProcess;

	// Console Eye
	private GameObject _eyeAnimGroup;
	private GameObject[] _eyeAnim = new GameObject[4];

	// Console Map
	private GameObject _mapGroup;

	// Console Purse
	private GameObject _purseAnimGroup;
	private GameObject[] _purseAnim = new GameObject[4];
	private GameObject _purseCopy;

	// Console Menu
	private GameObject _btnMenu;

	// Console Inventory
	[SerializeField]
	private GameObject[] _inventorySlots = new GameObject[7];
	/// <summary>
	/// World y of slot 0 minus WindowMgr.hidePos.y, taken in Awake. Items flying into the inventory
	/// use it directly as their target y.
	/// </summary>
	private float _inventorySlotUpY;
	private BaseMasterInterfaceControl _inventoryLeft;
	private BaseMasterInterfaceControl _inventoryRight;
	/// <summary>
	/// 0-based slot index of the item last picked with InventoryPick. The value 999 means no pick
	/// is pending.
	/// </summary>
	[SerializeField]private int _inventoryPicks = 999;
    /// <summary>
    /// Index in _inventoryItems of the item drawn in slot 0. DrawInventoryFromList clamps it so the
    /// seven slots stay inside the list.
    /// </summary>
    [SerializeField]private int _inventoryListPos = 0;
    /// <summary>
    /// Current inventory names. A leading "!" marks the item that InventoryPick has handed to
    /// Cur.PlugObject. Reloading the list drops that mark.
    /// </summary>
    [SerializeField]private List<string> _inventoryItems = new List<string>();
	/// <summary>
	/// Tooltip template, parented under this object. InventoryTipsOn instantiates it once per slot.
	/// _inventoryTips is the live tip that Update moves.
	/// </summary>
	private GameObject _invTipsPrefab;
	private GameObject _inventoryTips;

	// Console HO
	[SerializeField]private GameObject[] _hoSlots = new GameObject[12];
	/// <summary>
	/// Keyed by item name: the count of instances still to find, the console text slot for the
	/// item, and whether any unfound instance is not interactive.
	/// </summary>
	private Dictionary<string, int> _hoNumsByName = new Dictionary<string, int>();
	private Dictionary<string, GameObject> _hoSlotByName = new Dictionary<string, GameObject>();
	private Color _hoSlotsColor;
	private Color _hoSlotsMultiColor;
	private Color _hoSlotsNotActive;
	private GameObject _foundTrail;
	private Material _strokeMat;
	private Dictionary<string, bool> _hoNotActiveByName = new Dictionary<string, bool>();
	/// <summary>
	/// Unfound hidden objects keyed by their truncated collider area, each key bumped up until it
	/// is unique. The last key in sorted order is therefore the largest object.
	/// </summary>
	private SortedDictionary<int, GameObject> _hoForHint = new SortedDictionary<int, GameObject>();
	/// <summary>
	/// Controls read from the sender window's interwindow hash "HOControlSet". _senderWindowControl
	/// is the window that last set a console; its name selects texts, and HONeedCount is written
	/// back to it.
	/// </summary>
	private Dictionary<string, HiddenObjectInterfaceControl> _ctrlSet;
	private BaseWindowControl _senderWindowControl;

	// Console MG
	private GameObject _miniGameText;

	// Console Hint
	private GameObject _hintOn;
	private GameObject _hintBtn;
	private GameObject _phone;
	private GameObject _phoneTube;
	/// <summary>
	/// Seconds a full charge from 0 to 1 takes; SelectChargeTime overwrites it before each charge.
	/// </summary>
	[SerializeField]private int _hintTime = 60;
	/// <summary>
	/// Meter fractions from 0 to 1, one for hint (non-mini-game consoles) and one for skip
	/// (mini-game), kept apart so switching consoles restores each value.
	/// </summary>
	[SerializeField]private float hintProgress = 0;
	[SerializeField]private float skipProgress = 0;
	/// <summary>
	/// Last difficulty handled by DifficultyChangeInternal. The start value 99 differs from 0 and
	/// 1, so the first change to either level resumes charging.
	/// </summary>
	[SerializeField]private int difficulty = 99;
	/// <summary>
	/// Largest unfound hidden object found by the last UpdateHOConsole, or null. ShowHint aims at
	/// it first.
	/// </summary>
	private GameObject _hoHintGO = null;
	/// <summary>
	/// Duration of the "Discharge" tween that moves the meter to the start value of a new charge.
	/// </summary>
	private float _hintAnim = 0.2f;
	private GameObject _hintTrail;
	/// <summary>
	/// Bar segments: index 0 holds hintProg10 and index 9 holds hintProg1. SetHint fills them
	/// upward from index 0.
	/// </summary>
	private GameObject[] _hintTimeBar = new GameObject[10];
	private GameObject _hintText;
	private BaseMasterInterfaceControl _hint;

	// Console StrategyGuide
	private GameObject _btnStrategyGuide;
	private GameObject _borderStrategyGuide;

	// Console Secrets
	private GameObject _btnSecrets;
	private GameObject _txtSecrets;

	// Dialogue
	private GameObject _textDlgMessage;
	private GameObject _textDlgNext;
	private GameObject _textDlgSkip;
	/// <summary>
	/// Parsed (String, Float) dialogue entries; null when no dialogue runs, which StartDialogue
	/// uses to tell a new dialogue from a replay.
	/// </summary>
	private Hashtable _dlgParams;
	/// <summary>
	/// Index of the next entry NextDialogueCor will play. It has already moved past the line on
	/// screen.
	/// </summary>
	private int _dlgNum;
	private BaseMasterInterfaceControl _nextDialogue;
	private BaseMasterInterfaceControl _skipDialogue;
	/// <summary>
	/// Action called on the current window when the dialogue ends. When it is empty, the previous
	/// window is shown instead.
	/// </summary>
	private string _dlgCallbackAction;

	// Console Borders
	private GameObject _borderLeft;
	private GameObject _borderRight;
	/// <summary>
	/// True while both borders sit slideConsoleX outward. The stored positions are the slid-in rest
	/// positions taken in CollectBorders.
	/// </summary>
	private bool _borderOut;
	private Vector3 _borderLeftPos;
	private Vector3 _borderRightPos;

	/// <summary>
	/// One sliding panel per console type: Inventory, HiddenObject, MiniGame and Dialogue. None has
	/// no panel and only moves the borders.
	/// </summary>
	private Dictionary<ConsoleType, SubConsole> _subConsoles;

	/// <summary>
	/// Set by SwitchHintSkip and read by the meter and hint code to choose between hint and skip
	/// behaviour.
	/// </summary>
	private ConsoleType _currentConsole;
	/// <summary>
	/// Console type in Reg before the last SwitchConsole. It decides whether a mini-game keeps its
	/// skip progress.
	/// </summary>
	private ConsoleType _oldConsoleType;

	// Reset Button
	private GameObject _btnResetWait;
	private GameObject _btnResetActive;
	private GameObject _btnResetPressed;
	private GameObject _btnResetText;
	private GameObject _btnResetRoot;
	private BaseMasterInterfaceControl _btnReset;

	// Slide Button
	private GameObject _btnLockWait;
	private GameObject _btnLockActive;
	private BaseMasterInterfaceControl _btnLock;
	private GameObject _btnLockRoot;

	private GameObject _btnUnlockWait;
	private GameObject _btnUnlockActive;
	private BaseMasterInterfaceControl _btnUnlock;
	private GameObject _btnUnlockRoot;

	/// <summary>
	/// When true the inventory panel stays raised instead of lowering. Persisted through
	/// SaveToConfig.
	/// </summary>
	[SerializeField]private bool isInvLocked = false;

	/// <summary>
	/// State of one sliding panel. upperPos is the raised local position; lowered is upperPos.y
	/// minus slideOffset. slideUp is the most recent requested direction, which SlideConsole
	/// re-checks to drop stale requests. The two waits are the per-direction delays.
	/// </summary>
	private class SubConsole
	{
		public GameObject plane;
		public GameObject title;
		public bool slideUp;
		public Vector3 upperPos;
		public float slideOffset;
		public float slideDownWait;
		public float slideUpWait;
	}

	/// <summary>
	/// Handlers registered with gameObject receive messages sent to this window. OnDisable must
	/// remove every pair with exactly the same arguments, or handlers stay attached after the
	/// component is disabled.
	/// </summary>
	void OnEnable()
	{
        Msg.AddListener(gameObject, "DiaryBook", DiaryBook);
        Msg.AddListener(gameObject, "CloseDiary", CloseDiary);
        Msg.AddListener(gameObject, "InventoryPick", InventoryPick);
        Msg.AddListener(gameObject, "DrawInventory", DrawInventory);
        Msg.AddListener(gameObject, "UpdateHOConsole", UpdateHOConsole);
		Msg.AddListener(gameObject, "SetInvConsole", SetInvConsole);
		Msg.AddListener(gameObject, "SetInvPrepareConsole", SetInvPrepareConsole);
		Msg.AddListener(gameObject, "SetHOConsole", SetHOConsole);
		Msg.AddListener(gameObject, "SetMGConsole", SetMGConsole);
		Msg.AddListener(gameObject, "SetDlgConsole", SetDlgConsole);
		Msg.AddListener(gameObject, "SetNoneConsole", SetNoneConsole);

        Msg.AddListener(gameObject, "ShowHint", ShowHint);
        Msg.AddListener(gameObject, "SetHint", SetHint);
		Msg.AddListener(gameObject, "ShowTask", ShowTask);

        Msg.AddListener(gameObject, "SlideUpInventory", SlideUpInventory);
		Msg.AddListener(gameObject, "SlideDownInventory", SlideDownInventory);
        Msg.AddListener(gameObject, "InventoryLeft", InventoryLeft);
        Msg.AddListener(gameObject, "InventoryRight", InventoryRight);
        Msg.AddListener(gameObject, "AddFoudedItem", AddFoudedItem);
        Msg.AddListener(gameObject, "ReturnItem", ReturnItem);
        Msg.AddListener(gameObject, "StartDialogue", StartDialogue);
        Msg.AddListener(gameObject, "NextDialogue", NextDialogue);
		Msg.AddListener(gameObject, "DiaryMessage", DiaryMessage);

		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);

		Msg.AddListener(gameObject, "ShowThought", ShowThought);
		Msg.AddListener(gameObject, "HideThought", HideThought);
		Msg.AddListener(gameObject, "InventoryTipsOn", InventoryTipsOn);
		Msg.AddListener(gameObject, "InventoryTipsOff", InventoryTipsOff);

		Msg.AddListener(gameObject, "SkipDialogue", SkipDialogue);
		Msg.AddListener(gameObject, "DiaryJumpSync", DiaryJumpSync);

		Msg.AddListener(gameObject, "DifficultyChange", DifficultyChange);
		Msg.AddListener(gameObject, "AddObjectToDiary", AddObjectToDiary);
		Msg.AddListener(gameObject, "ShowGamePause", ShowGamePause);
		Msg.AddListener(gameObject, "ResetMG", ResetMG);
		Msg.AddListener(gameObject, "ShowAchievements", ShowAchievements);

		// Registered without a target object and with parameterless handlers, so these react to
		// global broadcasts.
		Msg.AddListener("FarClick", FarClick);
		Msg.AddListener("Escape", Escape);

		Msg.AddListener("CheatsEnable", CheatsEnable);
		Msg.AddListener("CheatsDisable", CheatsDisable);
		Msg.AddListener("QuickChargeEnable", QuickChargeEnable);
		Msg.AddListener("QuickChargeDisable", QuickChargeDisable);
		Msg.AddListener("PauseEnable", PauseEnable);
		Msg.AddListener("HintTrailOff", HintTrailOff);
	}

	void OnDisable()
	{
        Msg.RemoveListener(gameObject, "DiaryBook", DiaryBook);
        Msg.RemoveListener(gameObject, "CloseDiary", CloseDiary);
        Msg.RemoveListener(gameObject, "InventoryPick", InventoryPick);
        Msg.RemoveListener(gameObject, "DrawInventory", DrawInventory);
        Msg.RemoveListener(gameObject, "UpdateHOConsole", UpdateHOConsole);
		Msg.RemoveListener(gameObject, "SetInvConsole", SetInvConsole);
		Msg.RemoveListener(gameObject, "SetInvPrepareConsole", SetInvPrepareConsole);
		Msg.RemoveListener(gameObject, "SetHOConsole", SetHOConsole);
		Msg.RemoveListener(gameObject, "SetMGConsole", SetMGConsole);
		Msg.RemoveListener(gameObject, "SetDlgConsole", SetDlgConsole);
		Msg.RemoveListener(gameObject, "SetNoneConsole", SetNoneConsole);

		Msg.RemoveListener(gameObject, "ShowHint", ShowHint);
		Msg.RemoveListener(gameObject, "SetHint", SetHint);
		Msg.RemoveListener(gameObject, "ShowTask", ShowTask);

        Msg.RemoveListener(gameObject, "SlideUpInventory", SlideUpInventory);
		Msg.RemoveListener(gameObject, "SlideDownInventory", SlideDownInventory);
        Msg.RemoveListener(gameObject, "InventoryLeft", InventoryLeft);
        Msg.RemoveListener(gameObject, "InventoryRight", InventoryRight);
        Msg.RemoveListener(gameObject, "AddFoudedItem", AddFoudedItem);
        Msg.RemoveListener(gameObject, "ReturnItem", ReturnItem);
        Msg.RemoveListener(gameObject, "StartDialogue", StartDialogue);
        Msg.RemoveListener(gameObject, "NextDialogue", NextDialogue);
		Msg.RemoveListener(gameObject, "DiaryMessage", DiaryMessage);

		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);

		Msg.RemoveListener(gameObject, "ShowThought", ShowThought);
		Msg.RemoveListener(gameObject, "HideThought", HideThought);
		Msg.RemoveListener(gameObject, "InventoryTipsOn", InventoryTipsOn);
		Msg.RemoveListener(gameObject, "InventoryTipsOff", InventoryTipsOff);

		Msg.RemoveListener(gameObject, "SkipDialogue", SkipDialogue);
		Msg.RemoveListener(gameObject, "DiaryJumpSync", DiaryJumpSync);

		Msg.RemoveListener(gameObject, "DifficultyChange", DifficultyChange);
		Msg.RemoveListener(gameObject, "AddObjectToDiary", AddObjectToDiary);
		Msg.RemoveListener(gameObject, "ShowGamePause", ShowGamePause);
		Msg.RemoveListener(gameObject, "ResetMG", ResetMG);
		Msg.RemoveListener(gameObject, "ShowAchievements", ShowAchievements);

		Msg.RemoveListener("FarClick", FarClick);
		Msg.RemoveListener("Escape", Escape);
		Msg.RemoveListener("CheatsEnable", CheatsEnable);
		Msg.RemoveListener("CheatsDisable", CheatsDisable);
		Msg.RemoveListener("QuickChargeEnable", QuickChargeEnable);
		Msg.RemoveListener("QuickChargeDisable", QuickChargeDisable);
		Msg.RemoveListener("PauseEnable", PauseEnable);
		Msg.RemoveListener("HintTrailOff", HintTrailOff);
	}

	/// <summary>
	/// Escape opens the pause window exactly as the pause button does.
	/// </summary>
	private void Escape()
	{
		PauseEnable();
	}

	/// <summary>
	/// Runs only during gameplay and when no window show is in progress. It freezes the current
	/// window's controls, stops the meter, pauses, hides tips and returns a held item. GamePause is
	/// shown last; SwitchHintSkip resumes charging when a console is set while GamePause is
	/// current.
	/// </summary>
	private void PauseEnable()
	{
		if (!WindowMgr.GetInstance().showInProgress && WindowMgr.IsGameplay())
		{
			BaseControlExtensions.ControlAlive(WindowMgr.GetCurrentWindowControl().gameObject, false);
			PauseCharge();

			if (_canPause)
			{
				Reg.SetPause(true);
			}

			WindowMgr.GetCurrentWindowControl().HideTips(null);

			if (Reg.Get<ConsoleType>("COMMON", "ConsoleType") == ConsoleType.Inventory)
			{
				// A held inventory item is put back before pausing so it is not carried into the
				// pause window.
				_windowControl.ObjectToInventory();
			}

			WindowMgr.GetInstance().Show("GamePause", false);
		}
	}

	/// <summary>
	/// A click on empty space closes an open thought banner and sends any object attached through
	/// Cur back to the inventory.
	/// </summary>
	private void FarClick()
	{
		if (Reg.Get<bool>("COMMON", "ShowThought"))
		{
			HideThought(null);
		}

        if (Cur.GetPlugObjectName() != String.Empty)
		{
			_windowControl.ObjectToInventory();
		}
	}

	/// <summary>
	/// Recharge(1f) tweens the meter to full over _hintAnim, then runs a zero-length charge because
	/// restTime is (1 - 1) * _hintTime = 0. Nothing happens if SelectChargeTime returns false.
	/// </summary>
	private void CheatsEnable()
	{
		Recharge(1f);
	}

	private void CheatsDisable()
	{
	}

	private void QuickChargeEnable()
	{
		Recharge(1f);
	}

	private void QuickChargeDisable()
	{
		// With quick charge off, SelectChargeTime returns false on difficulty 2 or higher, so the
		// meter is left as it is.
		Recharge(1f);
	}

	/// <summary>
	/// Stops the hint flight and deletes the "anchor0" and "anchor1" objects that AnimationHint
	/// parents under the ready glow; their trail particles go with them.
	/// </summary>
	private void HintTrailOff()
	{
		if (_hintOn != null)
		{
			// Stopping by name works because ShowHint starts AnimationHint with the string
			// overload. It stops every running instance, including the second trail pair.
			StopCoroutine("AnimationHint");

			for (int i = 0; i < 2; i++)
			{
				Transform child = _hintOn.transform.FindChild("anchor" + i);
				if (child != null)
				{
					Destroy(child.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// The order matters: CollectBorders reparents objects found by the diary, eye, map, purse,
	/// menu, hint, strategy-guide and secrets collectors, so it must run after all of them.
	/// </summary>
	public void Awake()
	{
		_windowMgr = WindowMgr.GetInstance();
		_windowControl = gameObject.GetComponent<BaseWindowControl>();

		_invTipsPrefab = BaseWindowControl.CreateTextFromPrefab("Texts/InventoryText");
		_invTipsPrefab.transform.parent = gameObject.transform;
		_invTipsPrefab.name = "invTipsPrefab";

		_subConsoles = new Dictionary<ConsoleType, SubConsole>();

		// DiaryBook is registered as a jump target here. DiaryJumpSync later removes and re-adds
		// it along with the diary's own jumps.
		_windowControl.AddJumpPrepare("DiaryBook");

		CollectConsoleDialogue();

		CollectDiaryBook();
		CollectEye();
		CollectMap();
		CollectPurse();
		CollectMenu();

		CollectStrategyGuide();
		CollectSecrets();

		CollectConsoleInventory();
		CollectConsoleHO();
		CollectConsoleMG();

		CollectHint();

		CollectBorders();
		CollectThoughts();

		_foundTrail = Resources.Load("Particles/FoundTrail1") as GameObject;
	}

	/// <summary>
	/// Left-border buttons and right-border buttons become children of their border, so one tween
	/// on each border moves all of them. The rest positions are recorded for SlideSideConsole.
	/// </summary>
	private void CollectBorders()
	{
		_borderLeft = BaseControl.FindChildGO(gameObject, "border_Left", true);
		_borderLeftPos = _borderLeft.transform.localPosition;

		_diaryAnimGroup.transform.parent = _borderLeft.transform;
		_btnMenu.transform.parent = _borderLeft.transform;
		_eyeAnimGroup.transform.parent = _borderLeft.transform;
		_mapGroup.transform.parent = _borderLeft.transform;
		_purseAnimGroup.transform.parent = _borderLeft.transform;

		_borderRight = BaseControl.FindChildGO(gameObject, "border_Right", true);

		_hintBtn.transform.parent = _borderRight.transform;
		_btnStrategyGuide.transform.parent = _borderRight.transform;
		_borderStrategyGuide.transform.parent = _borderRight.transform;
		_btnSecrets.transform.parent = _borderRight.transform;

		_borderOut = false;
		_borderRightPos = _borderRight.transform.localPosition;
	}

	/// <summary>
	/// Only the first frame stays visible, so the book starts closed. The glow stays hidden until
	/// an unread entry starts flashing.
	/// </summary>
	private void CollectDiaryBook()
	{
		_diaryAnimGroup = BaseControl.FindChildGO(gameObject, "btn_Diary", true);

		for (int i = 0; i < 6; i++)
		{
			_diaryAnim[i] = BaseControl.FindChildGO(gameObject, "Diary" + (i + 1), true);

			if (i != 0)
			{
				_diaryAnim[i].renderer.enabled = false;
			}

			_diaryAnim[i].transform.parent = _diaryAnimGroup.transform;
		}

		_diaryGlow = BaseControl.FindChildGO(gameObject, "Diary_Glow", true);
		_diaryGlow.renderer.enabled = false;
		_diaryGlow.transform.parent = _diaryAnimGroup.transform;
	}

	private void CollectEye()
	{
		_eyeAnimGroup = BaseControl.FindChildGO(gameObject, "btn_Eye", true);

		for (int i = 0; i < 4; i++)
		{
			_eyeAnim[i] = BaseControl.FindChildGO(gameObject, "EyeAnim" + (i + 1), true);
			_eyeAnim[i].transform.parent = _eyeAnimGroup.transform;
		}
	}

	private void CollectMap()
	{
		_mapGroup = BaseControl.FindChildGO(gameObject, "btn_Map", true);

		GameObject mapArrow = BaseControl.FindChildGO(gameObject, "mapArrow", true);
		mapArrow.transform.parent = _mapGroup.transform;

		GameObject mapBody = BaseControl.FindChildGO(gameObject, "mapBody", true);
		mapBody.transform.parent = _mapGroup.transform;
	}

	private void CollectPurse()
	{
		_purseAnimGroup = BaseControl.FindChildGO(gameObject, "btn_Purse", true);

		_purseCopy = BaseControl.FindChildGO(gameObject, "Purse1_copy", true);
		_purseCopy.transform.parent = _purseAnimGroup.transform;

		for (int i = 0; i < 4; i++)
		{
			_purseAnim[i] = BaseControl.FindChildGO(gameObject, "Purse" + (i + 1), true);
			_purseAnim[i].transform.parent = _purseAnimGroup.transform;
		}
	}

	private void CollectMenu()
	{
		_btnMenu = BaseControl.FindChildGO(gameObject, "btn_Menu", true);

		GameObject textMenu = BaseControl.FindChildGO(gameObject, "Helpers/textMENU", true);
		textMenu.transform.parent = _btnMenu.transform;
	}

	/// <summary>
	/// The inventory panel starts raised. It lowers after slideConsoleWaitTime and rises at once,
	/// which is the reverse of the other panels.
	/// </summary>
	private void CollectConsoleInventory()
	{
		SubConsole sub = new SubConsole();
		sub.plane = BaseControl.FindChildGO(gameObject, "border_Inv", true);
		sub.upperPos = sub.plane.transform.localPosition;
		sub.title = _windowControl.iTextObjects["Helpers/Helpers_x0020_Inventory/textInvTitle"];

		sub.title.transform.parent = sub.plane.transform;
		sub.slideOffset = 83f;
		sub.slideDownWait = slideConsoleWaitTime;
		sub.slideUpWait = 0;
		sub.slideUp = true;

		for (int i = 0; i < 7; i++)
		{
			_inventorySlots[i] = _windowControl.GetInterfaceControl("Inventory" + (i + 1)).gameObject;
			
			// The slot's current material is destroyed before the KeyObject_mat asset is assigned.
			// DrawInventoryFromList repeats this before it sets each texture, then FadeShow hides
			// the slot until it is drawn.
			Destroy(_inventorySlots[i].renderer.material);
			_inventorySlots[i].renderer.material = Resources.Load("KeyObjects/KeyObject_mat") as Material;

			_inventorySlots[i].transform.parent = sub.plane.transform;
            Sprt.FadeShow(_inventorySlots[i], false, 0f, 0f, false, true);
        }

		// Stored relative to hidePos. AddFoundedItemCor and ReturnItemCor use this value unchanged
		// as the world y target.
		_inventorySlotUpY = _inventorySlots[0].transform.position.y - WindowMgr.hidePos.y;

		_inventoryLeft = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("InventoryLeft");
		_inventoryLeft.gameObject.transform.parent = sub.plane.transform;        
		// Each arrow's per-state visuals are separate objects and must be reparented as well, or
		// they would stay in place when the panel slides.
		foreach (InterfaceState state in _inventoryLeft.iObjects.Keys)
		{
			_inventoryLeft.iObjects[state].transform.parent = sub.plane.transform;
		}

		_inventoryRight = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("InventoryRight");
		_inventoryRight.gameObject.transform.parent = sub.plane.transform;
		foreach (InterfaceState state in _inventoryRight.iObjects.Keys)
		{
			_inventoryRight.iObjects[state].transform.parent = sub.plane.transform;
		}

		_inventoryListPos = 0;

		// Empty roots are placed at the active sprite's position, so the active and wait sprites
		// keep their world placement while moving with the panel.
		_btnLockRoot = new GameObject("btn_Lock");
		_btnLockRoot.transform.parent = sub.plane.transform;

		_btnLockActive = BaseControl.FindChildGO(gameObject, "btn_Active_Lock", true);
		_btnLockRoot.transform.position = _btnLockActive.transform.position;
		_btnLockActive.transform.parent = _btnLockRoot.transform;

		_btnLockWait = BaseControl.FindChildGO(gameObject, "btn_Wait_Lock", true);
		_btnLockWait.transform.parent = _btnLockRoot.transform;

		_btnLock = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("LockOn");

		_btnUnlockRoot = new GameObject("btn_Unlock");
		_btnUnlockRoot.transform.parent = sub.plane.transform;

		_btnUnlockActive = BaseControl.FindChildGO(gameObject, "btn_Active_Unlock", true);
		_btnUnlockRoot.transform.position = _btnUnlockActive.transform.position;
		_btnUnlockActive.transform.parent = _btnUnlockRoot.transform;

		_btnUnlockWait = BaseControl.FindChildGO(gameObject, "btn_Wait_Unlock", true);
		_btnUnlockWait.transform.parent = _btnUnlockRoot.transform;

		_btnUnlock = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("LockOff");

		_subConsoles.Add(ConsoleType.Inventory, sub);
	}

	/// <summary>
	/// Finds up to twelve text slots, skipping missing ones. The base colour is taken from the
	/// first slot found, and all slots stay hidden until SlotCheck fills them.
	/// </summary>
	private void CollectConsoleHO()
	{
		SubConsole sub = new SubConsole();
		sub.plane = BaseControl.FindChildGO(gameObject, "border_HO", true);
		sub.upperPos = sub.plane.transform.localPosition;
		sub.title = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_HO/textCount", true);

		sub.title.transform.parent = sub.plane.transform;
		sub.slideOffset = 83f;
		sub.slideDownWait = 0;
		sub.slideUpWait = slideConsoleWaitTime;
		sub.slideUp = true;

		_strokeMat = Resources.Load("Particles/Materials/Stroke") as Material;

		bool first = true;
		for (int i = 0; i < 12; i++)
		{
			_hoSlots[i] = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_HO/textHO" + (i + 1), true);

			if (_hoSlots[i] != null)
			{
				if (first)
				{
					_hoSlotsColor = SpriteTextMeshExtentions.SpriteTextGetVertexColor(_hoSlots[i]);
					first = false;
				}

				_hoSlots[i].renderer.enabled = false;
				_hoSlots[i].transform.parent = sub.plane.transform;
			}
		}

		// Colour set on entries with more than one instance still to find.
		_hoSlotsMultiColor = new Color(0.72f, 1, 0);
		_hoSlotsNotActive = new Color(0.72f, 1, 0);

		_subConsoles.Add(ConsoleType.HiddenObject, sub);
	}

	/// <summary>
	/// Mini-game panel: help text, title and a reset button built with the same root pattern as the
	/// lock buttons.
	/// </summary>
	private void CollectConsoleMG()
	{
		SubConsole sub = new SubConsole();
		sub.plane = BaseControl.FindChildGO(gameObject, "border_MiniGame", true);
		sub.upperPos = sub.plane.transform.localPosition;
		sub.title = _windowControl.iTextObjects["Helpers/Helpers_x0020_MomiGame/textHELP"];

		sub.title.transform.parent = sub.plane.transform;
		sub.slideOffset = 83f;
		sub.slideDownWait = 0;
		sub.slideUpWait = slideConsoleWaitTime;
		sub.slideUp = true;

		_miniGameText = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_x0020_MomiGame/textMessage", true);
		_miniGameText.transform.parent = sub.plane.transform;

		_btnResetRoot = new GameObject("btn_Reset");
		_btnResetRoot.transform.parent = sub.plane.transform;

		_btnResetActive = BaseControl.FindChildGO(gameObject, "btn_Active_Reset", true);
		_btnResetRoot.transform.position = _btnResetActive.transform.position;
		_btnResetActive.transform.parent = _btnResetRoot.transform;

		_btnResetPressed = BaseControl.FindChildGO(gameObject, "btn_Pressed_Reset", true);
		_btnResetPressed.transform.parent = _btnResetRoot.transform;

		_btnResetWait = BaseControl.FindChildGO(gameObject, "btn_Wait_Reset", true);
		_btnResetWait.transform.parent = _btnResetRoot.transform;

		_btnResetText = BaseControl.FindChildGO(gameObject, "Helpers/textRESET", true);
		_btnResetText.transform.parent = _btnResetRoot.transform;

		_btnReset = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Reset");

		_subConsoles.Add(ConsoleType.MiniGame, sub);
	}

	/// <summary>
	/// The dialogue panel drops twice as far (166) as the others. The skip label gets a z five less
	/// than the next button's and is not parented to the plane, so it does not slide with it.
	/// </summary>
	private void CollectConsoleDialogue()
	{
		SubConsole sub = new SubConsole();
		sub.plane = BaseControl.FindChildGO(gameObject, "border_Dialogue", true);
		sub.upperPos = sub.plane.transform.localPosition;

		sub.slideOffset = 166f;
		sub.slideDownWait = 0;
		sub.slideUpWait = slideConsoleWaitTime;
		sub.slideUp = true;

		_nextDialogue = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("NextDialogue");

		_textDlgMessage = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_Dlg/textDlgMessage", true);
		_textDlgMessage.transform.parent = sub.plane.transform;

		_textDlgSkip = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_Dlg/textDlgSkip", true);
		_textDlgSkip.transform.position = Sprt.ReplaceZ(_textDlgSkip.transform.position, _nextDialogue.gameObject.transform.position.z - 5);

		_skipDialogue = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("SkipDialogue");

		_textDlgNext = BaseControl.FindChildGO(gameObject, "Helpers/Helpers_Dlg/textDlgNext", true);
		_textDlgNext.transform.parent = sub.plane.transform;

		_subConsoles.Add(ConsoleType.Dialogue, sub);
	}

	/// <summary>
	/// Phone, tube, label, ready glow (hintProg11) and the ten bar segments all go under the hint
	/// button. The glow and segments start hidden until SetHint fills them.
	/// </summary>
	private void CollectHint()
	{
		_hintBtn = BaseControl.FindChildGO(gameObject, "btn_Hint", true);

		_phone = BaseControl.FindChildGO(gameObject, "phone", true);
		_phone.transform.parent = _hintBtn.transform;

		_phoneTube = BaseControl.FindChildGO(gameObject, "phoneTube", true);
		_phoneTube.transform.parent = _hintBtn.transform;

		_hintText = BaseControl.FindChildGO(gameObject, "Helpers/textHINT", true);
		_hintText.transform.parent = _hintBtn.transform;

		_hintOn = BaseControl.FindChildGO(gameObject, "hintProg11", true);
		Sprt.FadeShow(_hintOn, false, 1, 0, false, false);
		_hintOn.transform.parent = _hintBtn.transform;

		for (int i = 0; i < 10; i++)
		{
			_hintTimeBar[i] = BaseControl.FindChildGO(gameObject, "hintProg" + (10 - i).ToString(), true);
			Sprt.FadeShow(_hintTimeBar[i], false, 1, 0, false, false);
			_hintTimeBar[i].transform.parent = _hintBtn.transform;
		}

		_hintTrail = Resources.Load("Particles/HintTrail") as GameObject;
		_hint = (_windowControl.iInterfaceControls["Hint"] as BaseMasterInterfaceControl);
	}

	private void CollectStrategyGuide()
	{
		_btnStrategyGuide = BaseControl.FindChildGO(gameObject, "btn_StrategyGuide", true);
		_borderStrategyGuide = BaseControl.FindChildGO(gameObject, "border_StrategyGuide", true);
	}

	private void CollectSecrets()
	{
		_btnSecrets = BaseControl.FindChildGO(gameObject, "secrets", true);
		_txtSecrets = BaseControl.FindChildGO(gameObject, "Helpers/textSecrets", true);
		_txtSecrets.transform.parent = _btnSecrets.transform;
	}

	/// <summary>
	/// The banner is centred at x 512 with y 768 - 45 = 723, just inside the top edge. It starts
	/// inactive with the ShowThought flag false.
	/// </summary>
	private void CollectThoughts()
	{
		Vector3 pos = new Vector3(512, 768 - _sizeThoughts.y * 0.5f, gameObject.transform.position.z);
		_planeThoughts = Sprt.Create(pos, _sizeThoughts);
		_planeThoughts.name = "PlaneFieldUp";
		_planeThoughts.transform.parent = gameObject.transform;
		_planeThoughts.transform.localPosition = new Vector3(512, 768 - _sizeThoughts.y * 0.5f, 900);

		Destroy(_planeThoughts.renderer.material);
		_planeThoughts.renderer.material = Sprt.backMat;

		_textThoughts = BaseWindowControl.CreateTextFromPrefab("Texts/BlockText");
		if (_textThoughts != null)
		{
			_textThoughts.name = "TextFieldUp";
			_textThoughts.transform.parent = _planeThoughts.transform;
			_textThoughts.transform.localPosition = new Vector3(0, 0, -10);

			SpriteTextMesh st = _textThoughts.GetComponent<SpriteTextMesh>();
			st.VertexColor = Color.white;
			st.CharacterSize = 32;
		}

		_planeThoughts.SetActiveRecursively(false);
		Reg.Set<bool>("COMMON", "ShowThought", false);
	}
	/// <summary>
	/// Restores DiaryMsgAnim and isInvLocked from the "Saved" table and restarts flashing when an
	/// unread entry was saved.
	/// </summary>
	private void SetFromConfig(object paramHash)
	{
		if (_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable saved = _windowControl.iConfig["Saved"] as Hashtable;

			if (saved.Contains("DiaryMsgAnim"))
			{
				_diaryMsg = (bool)saved["DiaryMsgAnim"];
			}

			if (_diaryMsg)
			{
				StartDiaryFlashing();
			}

			if (saved.Contains("isInvLocked"))
			{
				isInvLocked = (bool)saved["isInvLocked"];
			}
		}
	}

	/// <summary>
	/// Creates the "Saved" table on first use, writes both flags and persists them. Callers run it
	/// whenever _diaryMsg or isInvLocked changes.
	/// </summary>
	private void SaveToConfig()
	{
		Hashtable saved;
		if (_windowControl.iConfig.Contains("Saved"))
		{
			saved = _windowControl.iConfig["Saved"] as Hashtable;
		}
		else
		{
			saved = new Hashtable();
			_windowControl.iConfig.Add("Saved", saved);
		}

		saved.AddEx<bool>("DiaryMsgAnim", _diaryMsg);
		saved.AddEx<bool>("isInvLocked", isInvLocked);

		_windowControl.SaveConfig();
	}

	/// <summary>
	/// Removes every jump entry starting with "Diary", including DiaryBook, then re-adds DiaryBook
	/// and copies the diary window's own jumps when that window exists.
	/// </summary>
	private void DiaryJumpSync(object paramHash)
	{
		List<string> jmpList = _windowControl.GetJumpList();
		foreach (string jmp in jmpList)
		{
			if (jmp.StartsWith("Diary"))
			{
				_windowControl.RemoveJumpPrepare(jmp);
			}
		}

		_windowControl.AddJumpPrepare("DiaryBook");
		BaseWindowControl diaryBook = WindowMgr.GetWindowControl("DiaryBook");
		if (diaryBook != null)
		{
			List<string> jmpList1 = diaryBook.GetJumpList();
			foreach (string jmp in jmpList1)
			{
				_windowControl.AddJumpPrepare(jmp);
			}
		}
	}

	/// <summary>
	/// Opening the diary clears the unread flag and stops the flashing before the open animation.
	/// The window itself is shown 0.5 s later by DiaryBookCor.
	/// </summary>
	private void DiaryBook(object paramHash)
	{
		if (!_diaryOpenInProcess)
		{
			_diaryOpenInProcess = true;

			if (_diaryMsg)
			{
				_diaryMsg = false;
				SaveToConfig();
				StopDiaryFlashing();
			}

			StartCoroutine("DiaryBookCor");
		}
	}

	private IEnumerator DiaryBookCor()
	{
		StartCoroutine("DiaryBookOpenCor");

		yield return new WaitForSeconds(0.5f);

		_windowMgr.Show("DiaryBook", false);
		_diaryOpenInProcess = false;
	}

	/// <summary>
	/// Each step fades frame i in and, a half step later, frame i-1 out. With tm 0.05 a step lasts
	/// 0.075 s, so the five steps take about 0.375 s and finish inside DiaryBookCor's 0.5 s wait.
	/// </summary>
	private IEnumerator DiaryBookOpenCor()
	{
		float tm = 0.05f;

		for (int i = 1; i < 6; i++)
		{
			Sprt.FadeShow(_diaryAnim[i], true, 1, tm, false, false);
			yield return new WaitForSeconds(tm * 0.5f);
			Sprt.FadeShow(_diaryAnim[i - 1], false, 1, tm, false, false);
			yield return new WaitForSeconds(tm);
		}
	}

	/// <summary>
	/// Stops the flashing coroutine and both named rotations, snaps the group back to z 0 with a
	/// 0.005 s tween, then fades the glow out.
	/// </summary>
	private void StopDiaryFlashing()
	{
		StopCoroutine("DiaryFlashingCor");

		iTween.StopByName(_diaryAnimGroup, "BeginAnimDiaryMessage");
		iTween.StopByName(_diaryAnimGroup, "RotateAnimDiaryMessage");

		iTween.RotateTo(_diaryAnimGroup, iTween.Hash("name", "NullAnimDiaryMessage", "z", 0, "easetype", iTween.EaseType.easeOutGame, "time", 0.005f));

		Sprt.FadeShow(_diaryGlow, false, 1, 0.1f, false, false);
	}

	/// <summary>
	/// Stopping first keeps two flashing coroutines from running at once.
	/// </summary>
	private void StartDiaryFlashing()
	{
		StopCoroutine("DiaryFlashingCor");
		StartCoroutine("DiaryFlashingCor");
	}

	private void CloseDiary(object paramHash)
	{
		StartCoroutine("CloseDiaryCor");
	}

	/// <summary>
	/// Reverse of the open animation: steps 5 down to 1 show frame i-1 then hide frame i, ending
	/// with frame 0 visible.
	/// </summary>
	private IEnumerator CloseDiaryCor()
	{
		float tm = 0.05f;

		for (int i = 5; i > 0; i--)
		{
			Sprt.FadeShow(_diaryAnim[i - 1], true, 1f, tm, false, false);
			yield return new WaitForSeconds(tm * 0.5f);
			Sprt.FadeShow(_diaryAnim[i], false, 1f, tm, false, false);
			yield return new WaitForSeconds(tm);
		}
	}

	/// <summary>
	/// StringParameter1 holds a two-part string parsed into page and side. "flashing" comes from
	/// the parameter pairs and defaults to true. Sender must be a BaseControl or the cast throws.
	/// </summary>
	private void DiaryMessage(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		bool flashing = BaseControl.ParamFromPairs<bool>(prms, "flashing", true);
		string sndTp = prms["StringParameter1"] as string;
		string pg = string.Empty;
		string sd = string.Empty;
		if (!string.IsNullOrEmpty(sndTp))
		{
			Hashtable twosHs = BaseActionsParser.ParseTwoString(sndTp);
			pg = twosHs["StringParameter1"] as string;
			sd = twosHs["StringParameter2"] as string;
		}

		BaseControl sender = (BaseControl)prms["Sender"];

		DiaryMessageInternal(pg, sd, flashing, sender);
    }

    /// <summary>
    /// Records page and side in shared data and appends the page to DiaryPages/Order, but only when
    /// both are present. The pen sound, the unread flag and the jump sync happen either way.
    /// Flashing starts only when the flag was clear, so an existing flashing keeps running.
    /// </summary>
    private void DiaryMessageInternal(string page, string side, bool flashing = true, BaseControl sender = null)
	{
		if (!string.IsNullOrEmpty(page) && !string.IsNullOrEmpty(side))
		{
			BaseControl.PutToShared(page, side);

			Reg.SetSharedToArray<string>("DiaryPages", "Order", page);
			Plr.SaveShared();

			if (Stat.isDebug)
			{
				string sndnm = string.Empty;
				string wndnm = string.Empty;

				if (sender != null)
				{
					BaseWindowControl senderWC = BaseControl.GetWindowControl(sender);

					sndnm = sender.iName;
					wndnm = senderWC.iName;
				}

				string info = "DiaryMessage (" + page + ", " + side + ") from ctrl [" + sndnm + "] in window [" + wndnm + "]";

				if (!flashing)
				{
					info += " with NO flashing";
				}

				Debug.Log(info);
			}
		}

		SoundMgr.PlaySound(null, "WritingPen");

		if (!_diaryMsg)
		{
			_diaryMsg = true;
			SaveToConfig();

			if (flashing)
			{
				StartDiaryFlashing();
			}
		}

		Hashtable prms = BaseControl.GetEmptyParams(gameObject);

		// The sync is sent as a CallToWindow message to the "Console" window rather than called
		// directly.
		BaseWindowControl.CallToWindow(_windowControl.iName, "Console", "DiaryJumpSync", prms);
	}

	/// <summary>
	/// The glow fades in over 1 s, then the group tilts to -ang over 1 s, then it rocks by 2 * ang
	/// in a ping-pong loop. It swings around zero until StopDiaryFlashing stops the named tweens.
	/// </summary>
	private IEnumerator DiaryFlashingCor()
	{
		float tm = 1f;
		float ang = 0.005f;

		Sprt.FadeShow(_diaryGlow, true, 1f, tm, false, false);
		yield return new WaitForSeconds(tm);

		iTween.RotateTo(_diaryAnimGroup, iTween.Hash("name", "BeginAnimDiaryMessage", "z", -ang, "easetype", iTween.EaseType.easeOutGame, "time", tm));
		yield return new WaitForSeconds(tm); 

		iTween.RotateBy(_diaryAnimGroup, iTween.Hash("name", "RotateAnimDiaryMessage", "z", ang * 2, "easetype", iTween.EaseType.easeOutGame, "looptype", iTween.LoopType.pingPong, "time", tm * 2));
	}

	private void AddObjectToDiary(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		StartCoroutine("AddObjectToDiaryCor", prms);
	}

	/// <summary>
	/// Input is blocked while a clone flies 1 s to the diary and shrinks to 0.1. The book opens
	/// halfway, and at 1 s the clone is destroyed and the book closes. The sender's CallbackAction
	/// runs, then after 0.5 s flashing starts and input returns. Both early exits happen before
	/// input is blocked.
	/// </summary>
	private IEnumerator AddObjectToDiaryCor(Hashtable prms)
	{
		if (prms == null)
		{
			yield break;
		}

		GameObject go = prms["Object"] as GameObject;
		if (go == null)
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("paramHash[\"Object\"] in ObjectToDiary for Console is null!");
			}
			yield break;
		}

		string page = prms["StringParameter1"] as string;
		string side = prms["StringParameter2"] as string;
		BaseControl sender = (BaseControl)prms["Sender"];

		Msg.Call("StopInputAllow");

		DiaryMessageInternal(page, side, false, sender);
		yield return null;

		GameObject goClone = Instantiate(go, go.transform.position, go.transform.rotation) as GameObject;
		goClone.name = go.name;

		MeshFilter mf = goClone.GetComponent<MeshFilter>();
		// Reading MeshFilter.mesh gives the clone its own mesh instance, so later changes to it do
		// not reach the mesh shared with the original.
		mf.mesh = mf.mesh;

		Sprt.FadeShow(goClone, true, 1, 0, true);
		Sprt.FadeShow(go, false, 1, 0, true);

		// The clone is placed at the diary group's z minus 200, and the flight target keeps the
		// clone's z, so the move happens only in x and y.
		goClone.transform.position = Sprt.ReplaceZ(goClone.transform.position, _diaryAnimGroup.transform.position.z - 200);

		Vector3 pos = Sprt.ReplaceZ(_diaryAnimGroup.transform.position, goClone.transform.position);

		iTween.MoveTo(goClone, iTween.Hash("position", pos, "easetype", iTween.EaseType.easeInOutGame, "time", 1f));
		iTween.ScaleTo(goClone, iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f), "easetype", iTween.EaseType.easeInOutGame, "time", 1f));

		yield return new WaitForSeconds(0.5f);

		StartCoroutine("DiaryBookOpenCor");

		yield return new WaitForSeconds(0.5f);

		Destroy(goClone);

		StopCoroutine("DiaryBookOpenCor");
		StartCoroutine("CloseDiaryCor");

		string callbackAction = prms["CallbackAction"] as string;
		if (!string.IsNullOrEmpty(callbackAction) && sender != null)
		{
			BaseWindowControl senderWindow = BaseControl.GetWindowControl(sender);
			senderWindow.CallAction(callbackAction);
		}

		yield return new WaitForSeconds(0.5f);

		SoundMgr.PlaySound(null, "WritingPen");

		StartDiaryFlashing();

		Msg.Call("StartInputAllow");
	}

	/// <summary>
	/// Stops the flashing and both the open and close frame coroutines.
	/// </summary>
	private void StopAllDiaryAnim()
	{
		StopDiaryFlashing();

		if (Stat.isDebug)
		{
			Debug.LogWarning("Stop DiaryBookOpenCor");
		}
		StopCoroutine("DiaryBookOpenCor");

		if (Stat.isDebug)
		{
			Debug.LogWarning("Stop CloseDiaryCor");
		}
		StopCoroutine("CloseDiaryCor");
	}

	/// <summary>
	/// Keeps the live inventory tooltip 10 units above Cur.worldPos, with z raised by 2.
	/// </summary>
	void Update()
	{
		if (_inventoryTips != null)
		{
			_inventoryTips.transform.position = Cur.worldPos + new Vector3(0, 10, 2);
		}
	}

	/// <summary>
	/// The message carries a 1-based slot number. For example, slot 3 with list position 4 gives
	/// num 2 and idx 6. A valid pick attaches a named copy to Cur, marks the item with "!" and
	/// redraws. An invalid pick returns any held item and redraws.
	/// </summary>
	private void InventoryPick(object paramHash)
	{
		int num = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable) - 1;

		int idx = num + _inventoryListPos;
		if (idx < _inventoryItems.Count && idx >= 0)
		{	
			GameObject clone = _inventorySlots[num];

			if (clone != null)
			{
				GameObject cloneCopy = Sprt.SafeCopy(clone, true);
				cloneCopy.transform.parent = gameObject.transform;
				
				MeshFilter mf = cloneCopy.GetComponent<MeshFilter>() as MeshFilter;
				// Reading mesh and reassigning material give the copy its own instances, so
				// destroying the slot material on a later redraw leaves the copy intact.
				mf.mesh = mf.mesh;
				
				cloneCopy.renderer.material = cloneCopy.renderer.material;

				string name = _inventoryItems[idx];
				cloneCopy.name = name;

				// A previous pick is returned first and the list reloaded, which clears its "!"
				// mark before the new item is marked.
				if (_inventoryPicks != 999)
				{
					_windowControl.ObjectToInventory();

					List<string> l = GetObjectList();
					_inventoryItems.Clear();
					_inventoryItems = l;
				}

				cloneCopy.transform.localPosition = Sprt.ReplaceZ(cloneCopy.transform.localPosition, 5); 
				Cur.PlugObject(cloneCopy);

				Msg.Call("FarClickPlainEnable");

				_inventoryPicks = num;

				_inventoryItems[idx] = "!" + name;	

				DrawInventoryFromList(_inventoryItems, _inventoryListPos);
			}
		}
		else
		{
			_inventoryPicks = 999;
			_windowControl.ObjectToInventory();
			DrawInventory(null);
		}
	}

	/// <summary>
	/// Shifts the view one slot left, or six in cheat mode, clamped at 0. DrawInventory reloads the
	/// list before drawing.
	/// </summary>
	private void InventoryLeft(object paramHash)
	{
		if (_inventoryListPos > 0)
		{
			if (Reg.GetCheatMode())
			{
				_inventoryListPos -= 6;
				if (_inventoryListPos < 0)
				{
					_inventoryListPos = 0;
				}
			}
			else
			{
				_inventoryListPos--;
			}

			DrawInventory(null);
		}
	}

	private void InventoryRight(object paramHash)
	{
		List<string> l = GetObjectList();
		_inventoryItems.Clear();
		_inventoryItems = l;

		// needPos is the largest start index that still fills all seven slots. With 10 items it is
		// 3, so a cheat-mode step from 1 to 7 is clamped to 3.
		int needPos = _inventoryItems.Count - 7; // if items count == 7 then needPos == 0!

		if (_inventoryListPos < needPos)
		{
			if (Reg.GetCheatMode())
			{
				_inventoryListPos += 6;
				if (_inventoryListPos > needPos)
				{
					_inventoryListPos = needPos;
				}
			}
			else
			{
				_inventoryListPos++;
			}

			DrawInventoryFromList(_inventoryItems, _inventoryListPos);
		}
	}

	/// <summary>
	/// Cheat mode shows the current window's check list, otherwise the inventory manager's list.
	/// Callers replace _inventoryItems with the result, dropping any "!" mark.
	/// </summary>
	private List<string> GetObjectList()
	{
		List<string> res = new List<string>();

		if (Reg.GetCheatMode())
		{
			res = WindowMgr.GetCurrentWindowControl().GetCheckList();
		}
		else
		{
			res = InventoryMgr.GetObjectList();
		}

		return res;
	}

	private void DrawInventory(object paramHash)
	{
		List<string> l = GetObjectList();
		_inventoryItems.Clear();
		_inventoryItems = l;

		DrawInventoryFromList(_inventoryItems, _inventoryListPos);
	}

	/// <summary>
	/// Draws only while the Inventory console is active. It removes the name stored in shared
	/// "FoundedItemsList" from lst, which is _inventoryItems itself, then clamps leftPos. For
	/// example, 9 items at leftPos 5 leave 4 &lt; 7, so leftPos becomes 2 and items 2..8 are drawn.
	/// </summary>
	private void DrawInventoryFromList(List<string> lst, int leftPos)
	{	
		ConsoleType ctype = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
		if (ctype == ConsoleType.Inventory)
		{
            string fndName = BaseWindowControl.GetActionFromShared("FoundedItemsList", false);
            if (!string.IsNullOrEmpty(fndName) && lst.Contains(fndName))
            {
                lst.Remove(fndName);
            }       
            
            int all = lst.Count;
			if (all <= 7)
			{
				leftPos = 0;
			}
			if (all > 7 && (all - leftPos) < 7)
			{
				leftPos = all - 7;
			}
			
			if (leftPos < 0)
			{
				leftPos = 0;
			}
			
			_inventoryListPos = leftPos;
			
			// The right arrow is enabled only while more than seven items remain from leftPos, and
			// the left arrow only when leftPos is above 0.
			if ((all - leftPos) > 7)
			{
				_inventoryRight.ChangeEnabled(true, true, false, true, true);
			}
			else
			{
				_inventoryRight.ChangeEnabled(false, false, false, true, true);
			}
			
			if (leftPos > 0)
			{
				_inventoryLeft.ChangeEnabled(true, true, false, true, true);
			}
			else
			{
				_inventoryLeft.ChangeEnabled(false, false, false, true, true);
			}

			// At most seven slots are filled; slots past the end of a short list are cleared by
			// the loop below.
			int needDraws = all;
			if (needDraws > 7)
			{
				needDraws = 7;
			}

            for (int i = 0; i < needDraws; i++)
            {
				int idx = i + leftPos;			

				if (idx < all && idx >= 0)
				{	
					string name = lst[i + leftPos];

					// A picked item, marked with "!", is drawn at 0.5 alpha with different
					// ChangeEnabled flags. All other items are drawn at full alpha.
					if (name.StartsWith("!"))
					{
						// With empty entries removed, parts[0] is the item name without the mark,
						// used to load its KeyObjects texture.
						string[] parts = name.Split(new char[] { '!' }, StringSplitOptions.RemoveEmptyEntries);

						Destroy(_inventorySlots[i].renderer.material);
						_inventorySlots[i].renderer.material = Resources.Load("KeyObjects/KeyObject_mat") as Material;
						_inventorySlots[i].renderer.material.mainTexture = Resources.Load("KeyObjects/" + parts[0]) as Texture2D;

						_inventorySlots[i].GetControl<BaseMasterInterfaceControl>().ChangeEnabled(true, false, false, true, true);
						Sprt.FadeShow(_inventorySlots[i], true, 0.5f, 0.1f, false, true);
                    }
					else
					{
						Destroy(_inventorySlots[i].renderer.material);
						_inventorySlots[i].renderer.material = Resources.Load("KeyObjects/KeyObject_mat") as Material;
						_inventorySlots[i].renderer.material.mainTexture = Resources.Load("KeyObjects/" + name) as Texture2D;
						
						_inventorySlots[i].GetControl<BaseMasterInterfaceControl>().ChangeEnabled(true, true, false, false, true);						
						Sprt.FadeShow(_inventorySlots[i], true, 1f, 0, false, true);
					}
				}
				else 
				{
					if (Stat.isDebug)
					{
						Debug.LogWarning("DrawInventoryFromList trying draw item with index out of range");
					}
				}
			}

			// Unused slots are hidden and their material instance destroyed.
			for (int i = needDraws; i < 7; i++)
			{
                _inventorySlots[i].renderer.enabled = false;
				Destroy(_inventorySlots[i].renderer.material);
			}
        }
    }

	/// <summary>
	/// Maps the slot the same way as InventoryPick. It reuses the slot's "InvTips" child or
	/// instantiates the template, fills it from the KeyObjects texts, and hands it to Update to
	/// follow the pointer.
	/// </summary>
	private void InventoryTipsOn(object paramHash)
	{
		int num = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable) - 1;

		int idx = num + _inventoryListPos;

		if (idx < _inventoryItems.Count && idx >= 0)
		{
			GameObject clone = _inventorySlots[num];

			if (clone != null && _invTipsPrefab != null)
			{
				GameObject tips = BaseControl.FindChildGO(clone, "InvTips", false);
				if (tips == null)
				{
					tips = Instantiate(_invTipsPrefab) as GameObject;
					tips.name = "InvTips";
					tips.transform.parent = clone.transform;
				}
				
				string text = Reg.GetText("KeyObjects", _inventoryItems[idx]);
				
				SpriteTextMeshExtentions.SpriteTextSet(tips, text);
				Sprt.FadeShow(tips, true, 1f, invTipsOnTime, true, false);

				_inventoryTips = tips;				
			}
		}
	}

	/// <summary>
	/// The follow reference is cleared first, so Update stops moving the tip while it fades out.
	/// </summary>
	private void InventoryTipsOff(object paramHash)
	{
		_inventoryTips = null;
		int num = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable) - 1;
		GameObject clone = _inventorySlots[num];

		if (clone != null)
		{
			GameObject tips = BaseControl.FindChildGO(clone, "InvTips", false);
			
			Sprt.FadeShow(tips, false, 1f, invTipsOffTime, true, false);
		}
	}

	// iInterwindowHash["ItemToInventory"] - object
	private void AddFoudedItem(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		BaseWindowControl sender = prms["Sender"] as BaseWindowControl;
		if (sender == null)
		{
			return;
		}

		GameObject item = sender.iInterwindowHash["ItemToInventory"] as GameObject;
		if (item == null)
		{
			if (Stat.isDebug)
			{
				Debug.LogError("AddFoudedItem. Not found [ItemToInventory] in interwindow hash");
			}
			return;
		}

		StartCoroutine(AddFoundedItemCor(item));
    }

	/// <summary>
	/// Finds the item's list index, using 0 if it is missing, and scrolls so it lands in a visible
	/// slot. For example, at list position 0 an item at index 9 gives idx 9 &gt; 6, so idx becomes
	/// 6 and the list position 3.
	/// </summary>
	private IEnumerator AddFoundedItemCor(GameObject itemToInventory)
	{
		List<string> items = InventoryMgr.GetObjectList();

		int idxInList = items.IndexOf(itemToInventory.name);
		if (idxInList == -1)
		{
			idxInList = 0;

			if (Stat.isDebug)
			{
				Debug.LogError("Object [" + itemToInventory.name + "] not added to inventory");
			}
		}

		int idx = idxInList - _inventoryListPos;
		if (idx < 0)
		{
			idx = 0;
			_inventoryListPos = idxInList;
		}

		if (idx > _inventorySlots.Length - 1)
		{
			idx = _inventorySlots.Length - 1;
			_inventoryListPos = idxInList - 6;
		}

		itemToInventory.transform.position = Sprt.ReplaceZ(itemToInventory.transform.position, _inventorySlots[idx].transform.position.z - 10);

		// The target keeps the item's z, takes the stored slot y, and is shifted by the slot
		// mesh's bounds centre so the item lands on the slot's visual centre.
		Vector3 pos = Sprt.ReplaceZ(_inventorySlots[idx].transform.position, itemToInventory.transform.position);
		pos.y = _inventorySlotUpY;

		MeshFilter mf = _inventorySlots[idx].GetComponent("MeshFilter") as MeshFilter;
		pos = pos + mf.sharedMesh.bounds.center;

		StartCoroutine(SlideConsole(ConsoleType.Inventory, true));

		itemToInventory.active = true;

		// The move and scale take half of slideDownWait (0.35 s) while the inventory rises; the
		// coroutine waits the full 0.7 s before redrawing and destroying the flying object.
		iTween.MoveTo(itemToInventory, iTween.Hash ("position", pos, "easetype", iTween.EaseType.easeOutGame, "time", _subConsoles[ConsoleType.Inventory].slideDownWait * 0.5f));
        iTween.ScaleTo(itemToInventory, iTween.Hash("scale", itemToInventory.transform.localScale * 0.5f, "easetype", iTween.EaseType.easeOutGame, "time", _subConsoles[ConsoleType.Inventory].slideDownWait * 0.5f));

		yield return new WaitForSeconds(_subConsoles[ConsoleType.Inventory].slideDownWait);

		DrawInventory(null);
		Destroy(itemToInventory);
	}

	private void ReturnItem(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		// Far-click handling is turned off as the item is taken back.
		Msg.Call("FarClickPlainDisable");

		GameObject itemToInventory = prms["ItemToInventory"] as GameObject;
		if (itemToInventory == null)
		{
			if (Stat.isDebug)
			{
				Debug.LogError("ReturnItem. Not found [ItemToInventory] in parameters hash");
			}
			return;
		}

		StartCoroutine(ReturnItemCor(itemToInventory));
	}

	/// <summary>
	/// With the inventory console active, the item flies to its slot using the same scroll rule,
	/// then the inventory is redrawn and the object pushed to z 3000 and destroyed after 0.1 s.
	/// Otherwise it is destroyed at once. A name missing from the list gives idxInList -1, which
	/// DrawInventoryFromList later clamps back to position 0.
	/// </summary>
	private IEnumerator ReturnItemCor(GameObject itemToInventory)
	{
		ConsoleType ctype = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
		if (ctype == ConsoleType.Inventory) 
		{
			List<string> items = GetObjectList();

			int idxInList = items.IndexOf(itemToInventory.name);

			int idx = idxInList - _inventoryListPos;
			if (idx < 0)
			{
				idx = 0;
				_inventoryListPos = idxInList;
			}
			
			if (idx > _inventorySlots.Length - 1)
			{
				idx = _inventorySlots.Length - 1;
				_inventoryListPos = idxInList - 6;
			}
			
			Vector3 pos = Sprt.ReplaceZ(_inventorySlots[idx].transform.position, itemToInventory.transform.position);
			pos.y = _inventorySlotUpY;
			
			StartCoroutine(SlideConsole(ConsoleType.Inventory, true));
			
			itemToInventory.active = true;
			float tweenTime = _subConsoles[ConsoleType.Inventory].slideDownWait * 0.5f;
			iTween.MoveTo(itemToInventory, iTween.Hash("position", pos, "easetype", iTween.EaseType.easeOutGame, "time", tweenTime));
			yield return new WaitForSeconds(tweenTime + 0.05f);
			
			DrawInventory(null);
			
			itemToInventory.transform.localPosition = new Vector3(itemToInventory.transform.localPosition.x, itemToInventory.transform.localPosition.y, 3000);
			Destroy(itemToInventory.renderer.material);
			Destroy(itemToInventory, 0.1f);
		}
		else
		{
			Destroy(itemToInventory.renderer.material);
			Destroy(itemToInventory, 0.1f);
		}
	}
    
	private void ShowGamePause(object paramHash)
    {
		PauseEnable();
    }

	// CONSOLE SET

	private void SwitchConsole(ConsoleType consoleType)
	{
		bool invEnable = false;
		bool hoEnable = false;
		bool mgEnable = false;
		bool dlgEnable = false;
		bool noneEnable = false;

		switch (consoleType)
		{
			case ConsoleType.Inventory:
				invEnable = true;
				break;
			case ConsoleType.HiddenObject:
				hoEnable = true;
				break;		
			case ConsoleType.MiniGame:
				mgEnable = true;
				break;
			case ConsoleType.Dialogue:
				dlgEnable = true;
				break;
			case ConsoleType.None:
				noneEnable = true;
				break;
			default:
				break;
		}

		_oldConsoleType = Reg.Get<ConsoleType>("COMMON", "ConsoleType");
		Reg.Set<ConsoleType>("COMMON", "ConsoleType", consoleType);

		SwitchNoneConsole(noneEnable);
		SwitchInvConsole(invEnable);
		SwitchHOConsole(hoEnable);
		SwitchMGConsole(mgEnable);
		SwitchDlgConsole(dlgEnable);
		SwitchHintSkip(consoleType);
	}

	/// <summary>
	/// Borders slide out for None and back in for every other type. Set handlers often start a
	/// second SlideSideConsole in the same frame, and the re-check after its yield keeps a request
	/// that matches the current state from tweening twice.
	/// </summary>
	private void SwitchNoneConsole(bool noneEnable)
	{
		StartCoroutine(SlideSideConsole(noneEnable));
	}

	/// <summary>
	/// Fades the help text and title over 0.1 s, enables the panel and reset button, and asks the
	/// panel to lower. SetMGConsole then asks it to rise, and the later request wins in
	/// SlideConsole.
	/// </summary>
	private void SwitchMGConsole(bool mgEnable)
	{
		_subConsoles[ConsoleType.MiniGame].plane.GetControl<BaseMasterInterfaceControl>().ChangeEnabledStateGO(_miniGameText, mgEnable, 0.1f);
		_subConsoles[ConsoleType.MiniGame].plane.GetControl<BaseMasterInterfaceControl>().ChangeEnabledStateGO(_subConsoles[ConsoleType.MiniGame].title, mgEnable, 0.1f);

		_subConsoles[ConsoleType.MiniGame].plane.GetControl<BaseMasterInterfaceControl>().ChangeEnabled(mgEnable, mgEnable, false, true, true);

		_btnReset.ChangeEnabled(mgEnable, mgEnable, false, true, false);

		StartCoroutine(SlideConsole(ConsoleType.MiniGame, false));
	}

	/// <summary>
	/// Same pattern for dialogue: texts fade, the panel, skip and next buttons are enabled or
	/// disabled, and the panel is asked to lower.
	/// </summary>
	private void SwitchDlgConsole(bool dlgEnable)
	{
		_subConsoles[ConsoleType.Dialogue].plane.GetControl<BaseMasterInterfaceControl>().ChangeEnabledStateGO(_textDlgMessage, dlgEnable, 0.1f);
		_subConsoles[ConsoleType.Dialogue].plane.GetControl<BaseMasterInterfaceControl>().ChangeEnabledStateGO(_textDlgNext, dlgEnable, 0.1f);

		_subConsoles[ConsoleType.Dialogue].plane.GetControl<BaseMasterInterfaceControl>().ChangeEnabled(dlgEnable, dlgEnable, false, true, true);

		_skipDialogue.ChangeEnabled(dlgEnable, dlgEnable, false, true, true);
		_nextDialogue.ChangeEnabled(dlgEnable, dlgEnable, false, true, true);
		StartCoroutine(SlideConsole(ConsoleType.Dialogue, false));
	}

	/// <summary>
	/// All twelve HO slots and the count title fade together with the panel state.
	/// </summary>
	private void SwitchHOConsole(bool hoEnable)
	{
		BaseMasterInterfaceControl ctrl = _subConsoles[ConsoleType.HiddenObject].plane.GetControl<BaseMasterInterfaceControl>();
		for (int i = 0; i < 12; i++)
		{
			ctrl.ChangeEnabledStateGO(_hoSlots[i], hoEnable, 0.1f);
		}

		ctrl.ChangeEnabledStateGO(_subConsoles[ConsoleType.HiddenObject].title, hoEnable, 0.1f);

		ctrl.ChangeEnabled(hoEnable, hoEnable, false, true, true);

		StartCoroutine(SlideConsole(ConsoleType.HiddenObject, false));
	}

	/// <summary>
	/// Disabling turns off every slot and arrow; enabling leaves them to DrawInventoryFromList.
	/// When neither lock button is enabled they are restored from isInvLocked; otherwise the
	/// enabled lock button defines isInvLocked, which is saved. The panel then rises when locked
	/// and lowers otherwise.
	/// </summary>
	private void SwitchInvConsole(bool invEnable)
	{
		BaseMasterInterfaceControl ctrl = _subConsoles[ConsoleType.Inventory].plane.GetControl<BaseMasterInterfaceControl>();

		// if invEnable == false - interface disabled 
		if (!invEnable)
		{
			for (int i = 0; i < 7; i++)
			{
				_inventorySlots[i].GetControl<BaseMasterInterfaceControl>().ChangeEnabled(invEnable, invEnable, false, true, true);
            }

			_inventoryLeft.ChangeEnabled(invEnable, invEnable, false, true, true);
			_inventoryRight.ChangeEnabled(invEnable, invEnable, false, true, true);
		}

		ctrl.ChangeEnabledStateGO(_subConsoles[ConsoleType.Inventory].title, invEnable, 0.1f);

		ctrl.ChangeEnabled(invEnable, invEnable, false, true, true);

		if (invEnable)
		{
			if (!_btnLock.interfaceEnabled && !_btnUnlock.interfaceEnabled)
			{
					_btnLock.ChangeEnabled(isInvLocked, isInvLocked, false, true, true);
					_btnUnlock.ChangeEnabled(!isInvLocked, !isInvLocked, false, true, true);
			}
			else
			{
				isInvLocked = _btnLock.interfaceEnabled;
				SaveToConfig();
			}

			if (isInvLocked)
			{
				StartCoroutine(SlideConsole(ConsoleType.Inventory, true));
			}
			else
			{
				StartCoroutine(SlideConsole(ConsoleType.Inventory, false));
			}
		}		
		else
		{
			_btnLock.ChangeEnabled(false, false, false, true, false);
			_btnUnlock.ChangeEnabled(false, false, false, true, false);
		}
	}

	/// <summary>
	/// Requires a sender inside a window. It switches to the inventory, draws the items, brings the
	/// borders in and places the panel by lock state.
	/// </summary>
	private void SetInvConsole(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("SetInvConsole: param is null");
			}
			return;
		}

		BaseControl sender = prms["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null)
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("Sender: is null");
			}
			return;
		}

		SwitchConsole(ConsoleType.Inventory);

		DrawInventory(null);

		StartCoroutine(SlideSideConsole(false));
        StartCoroutine(SlideConsole(ConsoleType.Inventory, isInvLocked));
    }

	/// <summary>
	/// Switches to the empty console and slides both borders out.
	/// </summary>
	private void SetNoneConsole(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		BaseControl sender = prms["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null)
		{
			return;
		}

		SwitchConsole(ConsoleType.None);

		StartCoroutine(SlideSideConsole(true));
	}

	/// <summary>
	/// Same as SetInvConsole without drawing the items.
	/// </summary>
	private void SetInvPrepareConsole(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		BaseControl sender = prms["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null)
		{
			return;
		}

		SwitchConsole(ConsoleType.Inventory);

		StartCoroutine(SlideSideConsole(false));
		StartCoroutine(SlideConsole(ConsoleType.Inventory, isInvLocked));
	}

	private void SetMGConsole(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		BaseControl sender = prms["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null)
		{
			return;
		}

		SwitchConsole(ConsoleType.MiniGame);

		// Help text comes from the sender window's "Help" entry. The optional slideSide pair
		// decides whether the borders slide out, with false as the default.
		SpriteTextMeshExtentions.SpriteTextSet(_miniGameText, Reg.GetText(_senderWindowControl.iName, "Help"));

		bool slideSide = false;

		if (prms.Contains("ParametersPairs"))
		{
			Hashtable pars = prms["ParametersPairs"] as Hashtable;
			if (pars.Contains("slideSide"))
			{
				slideSide = (bool)pars["slideSide"];
			}
		}

		StartCoroutine(SlideSideConsole(slideSide));
		StartCoroutine(SlideConsole(ConsoleType.MiniGame, true));
	}

	/// <summary>
	/// Switching and reading the controls are deferred to WaitHOControlSet, because the sender's
	/// "HOControlSet" may not be published yet.
	/// </summary>
	private void SetHOConsole(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		BaseControl sender = prms["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null)
		{
			return;
		}

		StartCoroutine(WaitHOControlSet());

		StartCoroutine(SlideSideConsole(false));
		StartCoroutine(SlideConsole(ConsoleType.HiddenObject, true));
	}

	/// <summary>
	/// Polls at each frame's end until the control set appears. Each distinct item gets the next
	/// slot, and unfound instances are counted. needNum counts items whose first-seen instance is
	/// unfound. For example, A unfound, A unfound, B found gives A slot 0 with count 2, B slot 1
	/// with count 0, and needNum 1.
	/// </summary>
	private IEnumerator WaitHOControlSet()
	{
		SwitchConsole(ConsoleType.HiddenObject);

		do
		{
			yield return new WaitForEndOfFrame();

			_ctrlSet = _senderWindowControl.iInterwindowHash["HOControlSet"] as Dictionary<string, HiddenObjectInterfaceControl>;
		}
		while (_ctrlSet == null);

		int n = 0;
		int needNum = 0;

		_hoNumsByName.Clear();
		_hoSlotByName.Clear();
		_hoNotActiveByName.Clear();

		foreach (string k in _ctrlSet.Keys)
		{
			HiddenObjectInterfaceControl ctrl = _ctrlSet[k];

			if (!_hoNumsByName.ContainsKey(ctrl.item))
			{
				GameObject slot = _hoSlots[n];

				_hoNumsByName.Add(ctrl.item, 0);
				_hoSlotByName.Add(ctrl.item, slot);
				_hoNotActiveByName.Add(ctrl.item, false);

				ctrl.consoleItem = slot;

				if (!ctrl.finded)
				{
					_hoNumsByName[ctrl.item]++;
					needNum++;
				}

				n++;

			}
			else
			{
				if (!ctrl.finded)
				{
					_hoNumsByName[ctrl.item]++;
				}

				ctrl.consoleItem = _hoSlotByName[ctrl.item];
			}
			// An item is drawn as not active when any unfound instance of it is not interactive.
			if (!ctrl.finded && !ctrl.interfaceInteractive)
			{
				_hoNotActiveByName[ctrl.item] = true;
			}
			ctrl.foundTrail = _foundTrail;
		}

		foreach (string item in _hoNumsByName.Keys)
		{
			SlotCheck(item);
		}

		SpriteTextMeshExtentions.SpriteTextSet(_subConsoles[ConsoleType.HiddenObject].title, needNum.ToString());
	}

	/// <summary>
	/// Dialogue slides both borders out and raises the dialogue panel.
	/// </summary>
	private void SetDlgConsole(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		BaseControl sender = prms["Sender"] as BaseControl;
		_senderWindowControl = BaseControl.GetWindowControl(sender);
		if (_senderWindowControl == null)
		{
			return;
		}

		SwitchConsole(ConsoleType.Dialogue);

		StartCoroutine(SlideSideConsole(true));
		StartCoroutine(SlideConsole(ConsoleType.Dialogue, true));
	}

	/// <summary>
	/// Records the direction at once so later requests override it, waits that direction's delay,
	/// and drops itself if the direction changed meanwhile. When the MiniGame panel is lowered and
	/// then raised in one frame, the lowering coroutine sees slideUp flipped after its yield and
	/// does nothing, while the raise moves after 0.7 s.
	/// </summary>
	private IEnumerator SlideConsole(ConsoleType consoleType, bool slideUp)
	{
		SubConsole sub = _subConsoles[consoleType];

		if (sub.slideUp == slideUp)
		{
			yield break;
		}

		sub.slideUp = slideUp;

		float wait = slideUp ? sub.slideUpWait : sub.slideDownWait;
		if (wait > 0)
		{
			yield return new WaitForSeconds(wait);
		}

		if (slideUp != sub.slideUp)
		{
			yield break;
		}

		iTween.StopByName(sub.plane, "SlideConsole");

		yield return null;

		if (slideUp == sub.slideUp)
		{
			Vector3 pos = sub.upperPos;

			if (!slideUp)
			{
				pos.y -= sub.slideOffset;
			}
			else if (sub.plane.transform.position.y == pos.y - sub.slideOffset)
			{
				SoundMgr.PlaySound(null, "ConsoleSlideUp");
			}

			iTween.MoveTo(sub.plane, iTween.Hash(gameObject.name, "SlideConsole", "time", slideConsoleTime, "islocal", true, "position", pos, "easetype", "linear"));
		}
	}

	/// <summary>
	/// Does nothing when the borders are already in the requested state. It stops their tweens,
	/// waits a frame and re-checks, because another call in the same frame may already have moved
	/// them.
	/// </summary>
	private IEnumerator SlideSideConsole(bool slideOut)
	{
		if (slideOut == _borderOut)
		{
			yield break;
		}

		iTween.StopByName(_borderLeft, "SlideConsole");
		iTween.StopByName(_borderRight, "SlideConsole");

		yield return null;

		if (slideOut != _borderOut)
		{
			Vector3 leftPos = _borderLeftPos;
			Vector3 rightPos = _borderRightPos;

			if (slideOut)
			{
				leftPos.x -= slideConsoleX;
				rightPos.x += slideConsoleX;
			}

			iTween.MoveTo(_borderLeft, iTween.Hash(gameObject.name, "SlideConsole", "time", slideConsoleTime, "islocal", true, "position", leftPos, "easetype", "linear"));
			iTween.MoveTo(_borderRight, iTween.Hash(gameObject.name, "SlideConsole", "time", slideConsoleTime, "islocal", true, "position", rightPos, "easetype", "linear"));

			_borderOut = slideOut;
		}
	}

	/// <summary>
	/// Instant form of SlideConsole with no tweens. For the dialogue panel it also snaps the
	/// borders outward when raising and inward when lowering.
	/// </summary>
	private void QuickSlideConsole(ConsoleType consoleType, bool slideUp)
	{
		SubConsole sub = _subConsoles[consoleType];

		if (sub.slideUp == slideUp)
		{
			return;
		}

		sub.slideUp = slideUp;

		if (consoleType == ConsoleType.Dialogue && slideUp != _borderOut)
		{
			Vector3 leftPos = _borderLeftPos;
			Vector3 rightPos = _borderRightPos;

			if (slideUp)
			{
				leftPos.x -= slideConsoleX;
				rightPos.x += slideConsoleX;
			}

			_borderLeft.transform.localPosition = leftPos;
			_borderRight.transform.localPosition = rightPos;
			_borderOut = slideUp;
		}

		Vector3 pos = sub.upperPos;
		if (!slideUp)
		{
			pos.y -= sub.slideOffset;
		}

		sub.plane.transform.localPosition = pos;
	}

	private void SlideUpInventory(object paramHash)
	{
		StartCoroutine(SlideConsole(ConsoleType.Inventory, true));
	}

	/// <summary>
	/// Lowering honours the lock: a locked inventory is asked to rise instead.
	/// </summary>
	private void SlideDownInventory(object paramHash)
	{
		StartCoroutine(SlideConsole(ConsoleType.Inventory, isInvLocked));
	}

	/// <summary>
	/// Rebuilds the counts from _ctrlSet. An instance counts as unfound unless both finded and
	/// findedComplete are set, so one still in its found animation keeps counting. needNum is the
	/// number of items with a nonzero count, written back as HONeedCount.
	/// </summary>
	private void UpdateHOConsole(object paramHash)
	{
		if (_ctrlSet == null)
		{
			if (Stat.isDebug)
			{
				Debug.LogError("UpdateHOConsole. Not readed HOControlSet from interwindow hash");
			}
			return;
		}

		_hoNumsByName.Clear();
		_hoNotActiveByName.Clear();
		_hoForHint.Clear();

		foreach (string k in _ctrlSet.Keys)
		{
			HiddenObjectInterfaceControl ctrl = _ctrlSet[k];
			bool notFound = !ctrl.finded || !ctrl.findedComplete;

			if (!_hoNumsByName.ContainsKey(ctrl.item))
			{
				_hoNumsByName.Add(ctrl.item, 0);
			}

			if (notFound)
			{
				_hoNumsByName[ctrl.item]++;
			}

			if (!_hoNotActiveByName.ContainsKey(ctrl.item))
			{
				_hoNotActiveByName.Add(ctrl.item, false);
			}

			if (!ctrl.finded && !ctrl.interfaceInteractive)
			{
				_hoNotActiveByName[ctrl.item] = true;
			}

			if (notFound)
			{
				Collider col = ctrl.gameObject.collider;
				if (col != null)
				{
					// Example: collider areas 1200, 1200 and 800 get keys 1200, 1201 and 800. The
					// hint then goes to the object keyed 1201.
					int area = (int)(col.bounds.size.x * col.bounds.size.y);
					while (_hoForHint.ContainsKey(area))
					{
						area++;
					}

					_hoForHint.Add(area, ctrl.gameObject);
				}
			}
		}

		int needNum = 0;

		foreach (string item in _hoNumsByName.Keys)
		{
			if (_hoNumsByName[item] != 0)
			{
				needNum++;
			}

			SlotCheck(item);
		}

		_hoHintGO = null;
		// The loop leaves the value of the last, largest key in _hoHintGO.
		foreach (int area in _hoForHint.Keys)
		{
			_hoHintGO = _hoForHint[area];
		}

		_senderWindowControl.iInterwindowHash["HONeedCount"] = needNum;

		SpriteTextMeshExtentions.SpriteTextSet(_subConsoles[ConsoleType.HiddenObject].title, needNum.ToString());
	}

	/// <summary>
	/// Count 0 shows the singular text struck through. Count 1 uses the base colour. Above 1, the
	/// plural key item + "S" gets "-" and the count in multi colour; "Key" with 3 left shows the
	/// "KeyS" text plus "-3". Multi colour overrides the not-active colour.
	/// </summary>
	private void SlotCheck(string item)
	{
		if (_hoNumsByName[item] == 0)
		{
			SpriteTextMeshExtentions.SpriteTextSet(_hoSlotByName[item], Reg.GetText(_senderWindowControl.iName, item));
			SetFounded(_hoSlotByName[item], true);
			return;
		}
		else if (_hoNumsByName[item] == 1)
		{
			SpriteTextMeshExtentions.SpriteTextSet(_hoSlotByName[item], Reg.GetText(_senderWindowControl.iName, item));
			SpriteTextMeshExtentions.SpriteTextVertexColor(_hoSlotByName[item], _hoSlotsColor);
		}
		if (_hoNotActiveByName[item])
		{
			SpriteTextMeshExtentions.SpriteTextVertexColor(_hoSlotByName[item], _hoSlotsNotActive);
		}
		if (_hoNumsByName[item] > 1)
		{
			SpriteTextMeshExtentions.SpriteTextSet(_hoSlotByName[item], Reg.GetText(_senderWindowControl.iName, item + "S") + '-' + _hoNumsByName[item]);
			SpriteTextMeshExtentions.SpriteTextVertexColor(_hoSlotByName[item], _hoSlotsMultiColor);
		}

		SetFounded(_hoSlotByName[item], false);
	}

	/// <summary>
	/// A found slot turns grey and gets one "Stroke" child the width of the text and half the
	/// character height. ScaleXFrom grows it in x from 0.01 over 0.5 s. An unfound slot loses its
	/// stroke.
	/// </summary>
	private void SetFounded(GameObject slot, bool founded)
	{
		GameObject stroke = null;
		Transform strokeTform = slot.transform.FindChild("Stroke");
		if (strokeTform != null)
		{
			stroke = strokeTform.gameObject;
		}

		if (founded)
		{
			SpriteTextMeshExtentions.SpriteTextVertexColor(slot, Color.grey);

			if (stroke == null)
			{
				float charHeight = SpriteTextMeshExtentions.SpriteTextGetComponent(slot).CharacterSize;
				float textLength = Mathf.Round(SpriteTextMeshExtentions.SpriteTextGetComponent(slot).TextWidth);

				// Example: character size 32 and text width 120.4 give a 120 by 16 bar anchored at
				// (0, -8), placed at x -60 times its scale.
				Vector2 szStr = new Vector2(textLength, charHeight * 0.5f);
				Vector2 anchor = new Vector2(0, -szStr.y * 0.5f);

				stroke = Sprt.Create(Vector3.zero, szStr, anchor);
				stroke.name = "Stroke";
				stroke.transform.parent = slot.transform;
				stroke.transform.localPosition = new Vector3(-szStr.x * 0.5f * stroke.transform.localScale.x, 0, -5);

				stroke.renderer.sharedMaterial = _strokeMat;

				ScaleXFrom sxf = stroke.AddComponent<ScaleXFrom>();
				sxf.startScale = 0.01f;
				sxf.scaleTime = 0.5f;
			}
		}
		else
		{
			if (stroke != null)
			{
				Destroy(stroke);
			}
		}

		SpriteTextMeshExtentions.SpriteTextRebuild(slot);
	}

	/// <summary>
	/// Cheat mode unpauses if GamePause is current and fills the meter. Leaving pause resumes only
	/// if the difficulty matches the last one handled. Otherwise a mini-game after a mini-game
	/// resumes skip progress, a new mini-game starts skip at 0, and other consoles resume hint
	/// progress.
	/// </summary>
	private void SwitchHintSkip(ConsoleType consoleType)
	{
		_currentConsole = consoleType;

		SetHintText();

		if (Reg.GetCheatMode())
		{
			if (WindowMgr.GetInstance().currWindowName == "GamePause" && _canPause)
			{
				Reg.SetPause(false);			
			}

			Recharge(1);
			return;
		}

		if (WindowMgr.GetInstance().currWindowName == "GamePause")
		{
			if (_canPause)
			{
				Reg.SetPause(false);		
			}

			if (Reg.Get<int>("PLAYER", "Difficulty") == difficulty)
			{
				ContinueCharge();
			}
			
			return;
		}

		if (_currentConsole == ConsoleType.MiniGame)
		{
			if (_oldConsoleType == ConsoleType.MiniGame)
			{
				Recharge(skipProgress);
			}
			else
			{
				Recharge(0);
			}
		}
		else
		{
			Recharge(hintProgress);
		}
	}

	/// <summary>
	/// The button reads SKIP in a mini-game and HINT elsewhere, with the label forced fully opaque.
	/// </summary>
	private void SetHintText()
	{
		if (_currentConsole == ConsoleType.MiniGame)
		{
			SpriteTextMeshExtentions.SpriteTextSet(_hintText, Reg.GetText("Console", "SKIP"));
		}
		else
		{
			SpriteTextMeshExtentions.SpriteTextSet(_hintText, Reg.GetText("Console", "HINT"));
		}

		SpriteTextMeshExtentions.SpriteTextVertexAlpha(_hintText, 1);	
	}

	/// <summary>
	/// Difficulty 2 and up disables the button unless cheats are on. HO hints aim at _hoHintGO,
	/// else at the window's positions, and mark the scene hinted. Mini-games broadcast QuickSolve
	/// and empty the meter. Other consoles use the window's positions, or show a text hint when the
	/// first position is failpos.
	/// </summary>
	private void ShowHint(object paramHash)
	{
		int diff = Reg.Get<int>("PLAYER", "Difficulty");
		bool canHint = Reg.GetCheatMode();

		if (diff >= 2 && !canHint)
		{
			_hint.ChangeInteractive(false, false, true);
			return;
		}

		Vector2[] points = new Vector2[2];

		switch (_currentConsole)
		{
		case ConsoleType.HiddenObject:

			if (_hoHintGO != null)
			{				
				Vector3 pos = _hoHintGO.transform.position;
				points[0] = new Vector2(pos.x, pos.y);

				// The string overload is used so HintTrailOff can stop the flight by name.
				StartCoroutine("AnimationHint", points[0]);

				SetHOHinted();
			}
			else
			{ 
				points = WindowMgr.GetCurrentWindowControl().GetPositionForHint();
				
				if (points[0] != WindowMgr.GetCurrentWindowControl().failpos)
				{
					StartCoroutine("AnimationHint", points[0]);
					
					SetHOHinted();
				}
				
				if (points[1] != WindowMgr.GetCurrentWindowControl().failpos)
				{
					StartCoroutine("AnimationHint", points[1]);
				}
			}

			break;

		case ConsoleType.MiniGame:

			Msg.Call("QuickSolve");
			// A float literal selects the SetHint(float) overload, which redraws an empty bar
			// without starting a new charge.
			SetHint(0f);
			return;

		default:

			points = WindowMgr.GetCurrentWindowControl().GetPositionForHint();

			if (points[0] != WindowMgr.GetCurrentWindowControl().failpos)
			{
				StartCoroutine("AnimationHint", points[0]);

				if (points[1] != WindowMgr.GetCurrentWindowControl().failpos)
				{
					StartCoroutine("AnimationHint", points[1]);
				}
			}
			else
			{
				StartCoroutine("ShowHintDefaultCor");
			}

			break;
		}
	}

	/// <summary>
	/// Tells the current window's HOActions component that a hint was used.
	/// </summary>
	private void SetHOHinted()
	{
		GameObject window = WindowMgr.GetCurrentWindowControl().gameObject;
		HOActions act = window.GetComponent<HOActions>();

		if (Stat.isDebug)
		{
			if (!act)
			{
				Debug.LogWarning("HO hinted, but HOActions not found on current window " + window.name, window);
				return;
			}
		}

		act.SetHinted();
	}

	/// <summary>
	/// Reads the Order or OrderCE hint table, chosen by Plr.inCE. Hashtable keys have no order, so
	/// they are sorted with AlphanumComparer and the first key's text is used. The text is shown in
	/// HintTable, polled each frame until that window exists, and the meter is emptied.
	/// </summary>
	private IEnumerator ShowHintDefaultCor()
	{
		string secName = "Order";
		if (Plr.inCE)
		{
			secName = "OrderCE";
		}

		Hashtable order = Reg.Get<Hashtable>("HINTS", secName);
		string hint = string.Empty;
	
		yield return null;
		
		if (order != null && order.Count > 0)
		{
			string[] actHintsArr = new string[order.Count];
			order.Keys.CopyTo(actHintsArr, 0);
			List<string> actHints = new List<string>(actHintsArr);
			
			AlphanumComparer ac = new AlphanumComparer();
			
			actHints.Sort(ac);								
			
			hint = Reg.GetText("Hints", actHints[0]);

			if (string.IsNullOrEmpty(hint))
			{
				if (Stat.isDebug)
				{
					Debug.LogWarning("Not found text for hint: " + order[0]);
				}
			}
			else
			{
				WindowMgr.GetInstance().ShowSimple("HintTable", 0, Vector3.zero);
				
				BaseWindowControl hintWindow;
				
				do
				{
					yield return null;
					
					hintWindow = WindowMgr.GetWindowControl("HintTable");
				}
				while (hintWindow == null);
				
				GameObject msg = hintWindow.transform.Find("Helpers/textMessage").gameObject;
				SpriteTextMeshExtentions.SpriteTextSet(msg, hint);
				SpriteTextMeshExtentions.SpriteTextRebuild(msg);
				
				Recharge(0);
			}
		}
		else
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("Order Hashtable in Hints.xml not exist or empty");
			}
		}
	}

	private void ShowTask(object paramHash)
	{
		StartCoroutine("ShowTaskDefaultCor");
	}

	/// <summary>
	/// Same flow for tasks, except the first ArrayList entry gives the text and the meter is left
	/// untouched.
	/// </summary>
	private IEnumerator ShowTaskDefaultCor()
	{
		string secName = "Order";
		if (Plr.inCE)
		{
			secName = "OrderCE";
		}
		
		ArrayList order = Reg.Get<ArrayList>("TASKS", secName);
		string task = string.Empty;
		
		yield return null;
				
		if (order != null && order.Count > 0)
		{
			task = Reg.GetText("Tasks", order[0] as string);
			
			if (string.IsNullOrEmpty(task))
			{
				if (Stat.isDebug)
				{
					Debug.LogWarning("Not found text for task: " + order[0]);
				}
			}
			else
			{
				WindowMgr.GetInstance().ShowSimple("HintTable", 0, Vector3.zero);
				
				BaseWindowControl hintWindow;
				
				do
				{
					yield return null;
					
					hintWindow = WindowMgr.GetWindowControl("HintTable");
				}
				while (hintWindow == null);
				
				GameObject msg = hintWindow.transform.Find("Helpers/textMessage").gameObject;
				
				SpriteTextMeshExtentions.SpriteTextSet(msg, task);
				SpriteTextMeshExtentions.SpriteTextRebuild(msg);
			}
		}
		else
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("Order array in Tasks.xml not exist or empty");
			}
		}
	}

	/// <summary>
	/// Empties the meter and flies two trails from the ready glow to pos, bowing to opposite sides
	/// 75 units off the line. They then spin 990 degrees in opposite directions for 4 s and are
	/// destroyed once their particles expire.
	/// </summary>
	private IEnumerator AnimationHint(Vector2 pos)
	{
		Recharge(0);

		SoundMgr.PlaySound(null, "HintFly");

		GameObject[] trails = new GameObject[2];
		Vector3[] dst = new Vector3[2];
		float tmFly = 0f;

		GameObject[] anch = new GameObject[2];

		for (int i = 0; i < trails.Length; i++)
		{
			anch[i] = new GameObject("anchor" + i);
			trails[i] = Instantiate(_hintTrail) as GameObject;

			anch[i].transform.parent = _hintOn.transform;
			anch[i].transform.localPosition = Vector3.zero;

			trails[i].transform.parent = anch[i].transform;
			trails[i].transform.localPosition = Vector3.zero;

			dst[i] = pos;
			dst[i] = Sprt.ReplaceZ(dst[i], anch[i].transform.position);

			Vector3 dir = anch[i].transform.position - dst[i];
			Vector3 per = Vector3.zero;

			// OrthoNormalize normalizes dir and makes per a unit vector perpendicular to it. tm
			// below is therefore 1 second for any non-zero distance.
			Vector3.OrthoNormalize(ref dir, ref per);

			Vector3 ctrl = i == 0 ? dst[i] + (per * 75f) : dst[i] - (per * 75f);

            trails[i].transform.localPosition += dir.normalized * 20;

			float tm = dir.magnitude;
			tmFly = tm > tmFly ? tm : tmFly;

			iTween.MoveTo(anch[i], iTween.Hash("position", ctrl, "easetype", iTween.EaseType.easeOutGame, "time", tm));
        }

		yield return new WaitForSeconds(tmFly);

		// Waits until both anchors have lost their iTween components, so the spin never starts on
		// top of a running move.
		while (anch[0].GetComponent<iTween>() != null || anch[1].GetComponent<iTween>() != null)
		{
			yield return null;
		}

		float tmRot = 4f;

		for (int i = 0; i < trails.Length; i++)
		{
			// The trail is detached, the anchor moved exactly onto the target, and the trail
			// reattached. The trail keeps its world position, so rotating the anchor spins it
			// around the target.
			trails[i].transform.parent = _hintOn.transform;
			anch[i].transform.position = dst[i];
			anch[i].transform.parent = _hintOn.transform;
			trails[i].transform.parent = anch[i].transform;

			float a = i == 0 ? 990f : -990f;
			iTween.RotateAdd(anch[i], iTween.Hash("z", a, "easetype", iTween.EaseType.easeOutGame, "time", tmRot));
		}

		// Emission stops, and destruction waits maxEnergy seconds so particles already emitted can
		// finish.
		float tmEnd = trails[0].GetComponent<ParticleEmitter>().maxEnergy;

		yield return new WaitForSeconds(tmRot);

		for (int i = 0; i < trails.Length; i++)
		{
			trails[i].GetComponent<ParticleEmitter>().emit = false;
			
			Destroy(trails[i], tmEnd);
			Destroy(anch[i], tmEnd);
		}
	}

	/// <summary>
	/// Tweens the stored progress to begin over _hintAnim, then charges from begin to 1 over (1 -
	/// begin) * _hintTime. For example, begin 0.4 with _hintTime 120 charges over 72 s. Both tweens
	/// report through SetHint.
	/// </summary>
	private IEnumerator ChargeHintCor(float begin)
	{
		if (!SelectChargeTime())
		{
			yield break;
		}

		if (_currentConsole == ConsoleType.MiniGame)
		{
			iTween.ValueTo(gameObject, iTween.Hash("name", "Discharge", "from", skipProgress, "to", begin, "time", _hintAnim, "easetype", iTween.EaseType.easeOutGame, "onupdate", "SetHint"));
		}
		else
		{
			iTween.ValueTo(gameObject, iTween.Hash("name", "Discharge", "from", hintProgress, "to", begin, "time", _hintAnim, "easetype", iTween.EaseType.easeOutGame, "onupdate", "SetHint"));
		}

		yield return new WaitForSeconds(_hintAnim);

		float restTime = (1f - begin) * _hintTime;
		iTween.ValueTo(gameObject, iTween.Hash("name", "Charge", "from", begin, "to", 1f, "time", restTime, "easetype", iTween.EaseType.easeOutGame, "onupdate", "SetHint"));
	}

	/// <summary>
	/// Each segment covers 0.1. For example, val 0.37 fills segments 0-2, shows segment 3 at alpha
	/// 0.7 and hides the rest, while exactly 0.3 fills 0-2 only. From 0.999 the glow shows and the
	/// button becomes interactive. The value is stored as skip or hint progress by console.
	/// </summary>
	private void SetHint(float val)
	{
		for (int i = 0; i < 10; i++)
		{
			if (val > i * 0.1f)
			{
				if (val < (i + 1) * 0.1f)
				{
					float p = (val - i * 0.1f) * 10;
					Sprt.FadeShow(_hintTimeBar[i], true, p, 0, false);
				}
				else
				{
					Sprt.FadeShow(_hintTimeBar[i], true, 1, 0, false);
				}
			}
			else
			{
				Sprt.FadeShow(_hintTimeBar[i], false, 1, 0, false);
			}
		}

		if (val >= 0.999f)
		{
			Sprt.FadeShow(_hintOn, true, 1, 0, false);		
			_hint.ChangeInteractive(true, false, true);
		}
		else
        {
			Sprt.FadeShow(_hintOn, false, 1, 0, false);
			_hint.ChangeInteractive(false, false, true);
		}

		if (_currentConsole == ConsoleType.MiniGame)
		{
			skipProgress = val;
		}
		else
		{
			hintProgress = val;
		}
	}

	/// <summary>
	/// Cheats or QuickCharge make a full charge take 2 s. Difficulty 0 uses 45 s for hints and 90 s
	/// for skips, and difficulty 1 uses 120 s and 180 s. Any other difficulty returns false so no
	/// charge runs.
	/// </summary>
	private bool SelectChargeTime()
	{
		if (Reg.GetCheatMode() || Reg.Get<bool>("COMMON", "QuickCharge"))
		{
			_hintTime = 2;
			return true;
		}

		bool mg = Reg.Get<ConsoleType>("COMMON", "ConsoleType") == ConsoleType.MiniGame;

		int diff = Reg.Get<int>("PLAYER", "Difficulty");
		switch (diff)
		{
			case 0:
				_hintTime = mg ? 90 : 45;
				return true;
			case 1:
				_hintTime = mg ? 180 : 120;
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Difficulty changes are ignored in cheat mode.
	/// </summary>
	private void DifficultyChange(object paramHash)
	{
		if (Reg.GetCheatMode())
		{
			return;
		}

		DifficultyChangeInternal();
	}

	/// <summary>
	/// Levels 0 and 1 resume charging only when the level actually changed. Levels 2 and 3 stop
	/// charging, disable the button and empty the bar.
	/// </summary>
	private void DifficultyChangeInternal()
	{
		int diff = Reg.Get<int>("PLAYER", "Difficulty");

		switch (diff)
		{
			case 0:
			case 1:
				if (difficulty != diff)
				{
					difficulty = diff;
					ContinueCharge();
				}
				break;
			case 2:
			case 3:
				PauseCharge();
				_hint.ChangeInteractive(false, false, true);
				SetHint(0f);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Stops both named meter tweens and the charge coroutine, which Recharge starts by name so it
	/// can be stopped here.
	/// </summary>
	private void PauseCharge()
	{
		iTween.StopByName(gameObject, "Discharge");
		iTween.StopByName(gameObject, "Charge");
		StopCoroutine("ChargeHintCor");
	}

	/// <summary>
	/// Inventory and HO resume hint progress, the mini-game resumes skip progress, and other
	/// consoles leave the meter stopped.
	/// </summary>
	private void ContinueCharge()
	{
		ConsoleType ct = _currentConsole;

		switch (ct)
		{
			case ConsoleType.Inventory:
			case ConsoleType.HiddenObject:
				Recharge(hintProgress);
				break;
			case ConsoleType.MiniGame:
				Recharge(skipProgress);
				break;
			default:
				break;
		}
	}

	private void Recharge(float progress)
	{
		PauseCharge();
		StartCoroutine("ChargeHintCor", progress);
	}

	/// <summary>
	/// Message form of SetHint. It expects a float "progress" in ParametersPairs and restarts
	/// charging from it.
	/// </summary>
	private void SetHint(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		Hashtable pars = prms["ParametersPairs"] as Hashtable;

		if (pars == null || !pars.Contains("progress"))
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("SetHint without ParametersPairs float progress");
			}
			return;
		}

		Recharge((float)pars["progress"]);
	}

	private void ResetMG(object paramHash)
	{
		Msg.Call("Reset");
    }

	private void SkipDialogue(object paramHash)
	{
		EndDialogue();
	}

	/// <summary>
	/// Clears the entries and stops playback. It then calls the stored callback on the current
	/// window and forgets it, or, with no callback, returns to the previous window.
	/// </summary>
	private void EndDialogue()
	{
		_dlgParams.Clear();
		_dlgParams = null;
     
		StopCoroutine("NextDialogueCor");

		if (!string.IsNullOrEmpty(_dlgCallbackAction))
		{
			BaseWindowControl window = WindowMgr.GetCurrentWindowControl();
			window.CallAction(_dlgCallbackAction);
			_dlgCallbackAction = null;
		}
		else
		{
			_windowMgr.ShowPrevious();
		}
	}

	private void StartDialogue(object paramHash)
	{
		if (_dlgParams == null)
		{
			Hashtable prms = paramHash as Hashtable;
			if (prms == null)
			{
				return;
			}

			string dsp = prms["StringParameter1"] as string;
			_dlgParams = BaseActionsParser.ParseStringFloatList(dsp);

			if (prms.Contains("CallbackAction"))
			{
				_dlgCallbackAction = prms["CallbackAction"] as string;
			}

			_dlgNum = 0;
		}
		else
		{
			StopCoroutine("NextDialogueCor");
			if (_dlgNum > 0)
			{
				_dlgNum--;
			}
		}

		StartCoroutine("NextDialogueCor");
	}

	private void NextDialogue(object paramHash)
	{
		StartCoroutine("NextDialogueCor");
	}

	/// <summary>
	/// Ends the dialogue once the index passes the last entry. It loads the
	/// "&lt;window&gt;/&lt;name&gt;" sound, sends the entry's float as DialogTime with StopTalk,
	/// sets the text, plays it and sends TalkMessage. It then advances and preloads the next
	/// entry's sound.
	/// </summary>
	private IEnumerator NextDialogueCor()
	{
		if (_dlgParams == null)
		{
			yield break;
		}

		if (_dlgNum > _dlgParams.Count - 1)
		{
			EndDialogue();
			yield break;
		}

		Hashtable twoHash = _dlgParams[_dlgNum] as Hashtable;
		if (twoHash == null)
		{
			yield break;
		}

		string dlgName = twoHash["String"] as string;

		BaseWindowControl sceneWindowControl = WindowMgr.GetCurrentWindowControl();
		string wndName = sceneWindowControl.iName;
		string sndName = sceneWindowControl.iName + "/" + dlgName;
		yield return StartCoroutine(SoundMgr.GetInstance().WaitLoad(sndName));

		float dlgTime = (float)twoHash["Float"];

		Hashtable prms = BaseControl.GetEmptyParams(gameObject);
		prms.Add("DialogTime", dlgTime);

		BaseWindowControl.CallToWindow(_windowControl.iName, wndName, "StopTalk", prms);
		yield return null;

		string txt = Reg.GetText(wndName, dlgName);
		SpriteTextMeshExtentions.SpriteTextSet(_textDlgMessage, txt);

		if (_dlgParams != null && _dlgNum < _dlgParams.Count)
		{
			SoundMgr.PlayDialogue(sndName);
		}

		BaseWindowControl.CallToWindow(_windowControl.iName, wndName, "TalkMessage", prms);

		_dlgNum++;

        twoHash = null;

		if (_dlgParams != null)
		{
			twoHash = _dlgParams[_dlgNum] as Hashtable;
		}

		if (twoHash == null)
		{
			yield break;
		}

		dlgName = twoHash["String"] as string;

		Hashtable sndParams = new Hashtable();
		sndParams.Add("Name", dlgName);
		sndParams.Add("Volume", 1f);
		sndParams.Add("Internal", false);
		sceneWindowControl.SoundPrepare(sndParams, string.Empty);
	}

	/// <summary>
	/// StringParameter1 lists thought ids under StringParameter1, StringParameter2 and so on. With
	/// several ids, a random one other than the sender's stored NumberThought is chosen, saved to
	/// the sender's config, or its owner's when it has one, and shown. For example, ids A, B and C
	/// with last B pick A or C.
	/// </summary>
	private void ShowThought(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;
		if (prms == null)
		{
			return;
		}

		string form = prms["StringParameter1"] as string;
		if (string.IsNullOrEmpty(form))
		{
			return;
		}

		Hashtable formats = BaseActionsParser.ParseStringList(form);
		if (formats == null)
		{
			return;
		}

		// The banner is placed at the hidden y 813 and activated before it slides down.
		_planeThoughts.transform.localPosition = new Vector3(512, 768 + _sizeThoughts.y * 0.5f, 900);
		_planeThoughts.SetActiveRecursively(true);

		// prepare thought from formats
		string numStr = string.Empty;
		if (formats.Count > 1)
		{
			BaseControl lastSender = prms["Sender"] as BaseControl;

			if (lastSender != null)
			{
				string lastNumStr = lastSender.iConfig["NumberThought"] as string;
				if (string.IsNullOrEmpty(lastNumStr))
				{
					numStr = formats["StringParameter1"] as string;
				}
				else
				{
					List<string> noLast = new List<string>();

					foreach (string s in formats.Values)
					{
						if (s != lastNumStr)
						{
							noLast.Add(s);
						}
					}

					int rnd = UnityEngine.Random.Range(0, noLast.Count);
					numStr = noLast[rnd];
				}

				if (lastSender.iConfig.Contains("NumberThought"))
				{
					lastSender.iConfig["NumberThought"] = numStr;
				}
				else
				{
					lastSender.iConfig.Add("NumberThought", numStr);
				}

				if (lastSender.iOwner == null)
				{
					lastSender.SaveConfig();
				}
				else
				{
					lastSender.iOwner.GetControl<BaseControl>().SaveConfig();
				}
			}		
		}
		else
		{
			numStr = formats["StringParameter1"] as string;
		}

		string txt = string.Empty;

		if (!string.IsNullOrEmpty(numStr))
		{
			txt = Reg.GetText("Thoughts", numStr);
		}

		SpriteTextMeshExtentions.SpriteTextSet(_textThoughts, txt);

		Msg.Call("FarClickPlainEnable");

		// Both slide coroutines are stopped first, so a hide still running cannot deactivate the
		// banner after it is shown.
		StopCoroutine("SlideUpThought");
		StopCoroutine("SlideDownThought");

		StartCoroutine("SlideDownThought");
	}

	/// <summary>
	/// Slides to y 723 over 0.2 s and only then sets ShowThought, so a far click during the slide
	/// does not hide it.
	/// </summary>
	private IEnumerator SlideDownThought()
	{
		iTween.StopByName(_planeThoughts, "Slide");

		yield return null;

		Vector3 pos = new Vector3(512, 768 - _sizeThoughts.y * 0.5f, 900);

		iTween.MoveTo(_planeThoughts, iTween.Hash(gameObject.name, "Slide", "time", slideConsoleTime, "islocal", true, "position", pos, "easetype", "linear"));

		yield return new WaitForSeconds(slideConsoleTime);

		Reg.Set<bool>("COMMON", "ShowThought", true);
	}

	private void HideThought(object paramHash)
	{
		Msg.Call("FarClickPlainDisable");

		StopCoroutine("SlideDownThought");
		StopCoroutine("SlideUpThought");

		StartCoroutine("SlideUpThought");
	}

	/// <summary>
	/// ShowThought is cleared before the slide to y 813, and the banner is deactivated once the
	/// slide ends.
	/// </summary>
	private IEnumerator SlideUpThought()
	{
		iTween.StopByName(_planeThoughts, "Slide");

		yield return null;

		Reg.Set<bool>("COMMON", "ShowThought", false);

		Vector3 pos = new Vector3(512, 768 + _sizeThoughts.y * 0.5f, 900);

		iTween.MoveTo(_planeThoughts, iTween.Hash(gameObject.name, "Slide", "time", slideConsoleTime, "islocal", true, "position", pos, "easetype", "linear"));

		yield return new WaitForSeconds(slideConsoleTime);

		_planeThoughts.SetActiveRecursively(false);
	}

	/// <summary>
	/// StringParameter1 names the achievement. The optional "shift" pair is stored in a field that
	/// ShowAchievementsCor reads later, so a second call before that overwrites it.
	/// </summary>
	private void ShowAchievements(object paramHash)
	{
		Hashtable prms = paramHash as Hashtable;

		string arg = prms["StringParameter1"] as string;

		shift = Vector3.zero;

		if (prms.Contains("ParametersPairs"))
		{
			Hashtable pars = prms["ParametersPairs"] as Hashtable;
			if (pars.Contains("shift"))
			{
				shift = (Vector3)pars["shift"];
			}
		}

		StartCoroutine("ShowAchievementsCor", arg);
	}

	/// <summary>
	/// The x offset grows as the screen gets narrower. For example, 1280x800 (1.6) gives 69 and
	/// 1024x768 (about 1.33) gives 171, while 1.7 and wider gives 0.
	/// </summary>
	private Vector3 GetAchievementsPos()
	{
		Vector3 res = Vector3.zero;

		float aspect = (float)Screen.width / (float)Screen.height;

		if (aspect < 1.7f)
		{
			res.x = 69f;
		}

		if (aspect < 1.6f)
		{
			res.x = 106f;
		}

		if (aspect < 1.5f)
		{
			res.x = 171f;
		}

		return res;
	}

	Vector3 shift;

	/// <summary>
	/// Waits 1 s, then re-checks every 0.5 s until the FoundedItems window is gone and the console
	/// is Inventory or None. It then waits until no loaded window is StartShowing, shows
	/// Achievements and polls until its AchievementsActions component exists.
	/// </summary>
	private IEnumerator ShowAchievementsCor(string achiv)
	{
		yield return new WaitForSeconds(1f);

		// && binds tighter than ||, so this waits while FoundedItems is visible or the console is
		// neither Inventory nor None.
		while (_windowMgr.visibleWindows.Contains("FoundedItems") || _currentConsole != ConsoleType.Inventory && _currentConsole != ConsoleType.None)
		{
			yield return new WaitForSeconds(0.5f);
		}

		bool needWait = false;

		do
		{
			yield return new WaitForSeconds(0.1f);

			Hashtable loadedWindows = Hashtable.Synchronized(WindowMgr.GetInstance().loadedWindows);
			needWait = false;
			foreach (string wndName in loadedWindows.Keys)
			{
				if ((WindowMgr.GetWindowControl(wndName)).iState == WindowState.StartShowing)
				{
					needWait = true;
					break;
				}
			}
		}
		while (needWait);

		_windowMgr.ShowSimple("Achievements", 0f, GetAchievementsPos() + shift);

		BaseWindowControl achWindow;

		do
		{
			yield return new WaitForSeconds(0.1f);
			achWindow = WindowMgr.GetWindowControl("Achievements");
		}
		while (achWindow == null);

		AchievementsActions actions;

		do
		{
			yield return new WaitForSeconds(0.1f);
			actions = achWindow.gameObject.GetComponent<AchievementsActions>();
		}
		while (actions == null);
		 
		actions.Show(achiv);
	}
}
