/*
 * New-profile window. The player types a name, which is trimmed and must be non-empty and unused.
 * A valid name unloads locations, creates and activates the profile, and returns to MainMenu; an
 * invalid one shows an error line and plays a sound. ShowCurrent fills the field with the first
 * free variant of the default name. The next keyboard input after an error restores the hint text.
 */
using ObteRia;
using UnityEngine;

public class ProfileCreateActions : MonoBehaviour
{
	#region [Fields]
	private BaseWindowControl _windowControl;
	
	private TextInputInterfaceControl _nameControl;
	
	private WindowMgr _windowMgr;
	
	private GameObject _textDownMessage;
	/// <summary>
	/// True while an error is shown, so only the first key press after an error resets the message.
	/// </summary>
	private bool _textIsChanged = false;
	#endregion //[Fields]
	
	#region [Methods]
	void OnEnable()
	{
		Msg.AddListener(gameObject,	"CreatePlayer",					CreatePlayer);
		Msg.AddListener(gameObject,	"ShowCurrent",					ShowCurrent);
		Msg.AddListener(			"OnKeyboardInput",				OnKeyboardInput);
	}
	//-----------------------------------------------------------------
	void OnDisable()
	{
		Msg.RemoveListener(gameObject,	"CreatePlayer",			CreatePlayer);
		Msg.RemoveListener(gameObject,	"ShowCurrent",			ShowCurrent);
		Msg.RemoveListener(				"OnKeyboardInput",		OnKeyboardInput);
	}
	//-----------------------------------------------------------------
	public void Awake()
	{
		// Taken from the MANAGERS registry section rather than WindowMgr.GetInstance.
		_windowMgr = Reg.Get<WindowMgr>("MANAGERS", "WindowMgr");
		
		_windowControl = gameObject.GetComponent<BaseWindowControl>();

		_nameControl = (TextInputInterfaceControl)_windowControl.GetInterfaceControl("Name");
		_textDownMessage = BaseControl.FindChildGO(gameObject, "Helpers/textDownMessage");

		// MainMenu is registered as a jump target, because a successful CreatePlayer shows it.
		_windowControl.AddJumpPrepare("MainMenu");
	}
	//-----------------------------------------------------------------
	void CreatePlayer(System.Object paramHash)
	{
		string playerName = _nameControl.inputText.Trim();
		if ((!string.IsNullOrEmpty(playerName)) && (!Plr.IsDouble(playerName)))
		{
			// Locations are unloaded before the new profile is created and made active under
			// ProfilesActions.newPlayer.
			WindowMgr.UnloadLocations();
			Plr.Create(playerName, ProfilesActions.newPlayer);
			Plr.ChangeActive(ProfilesActions.newPlayer);
			_windowMgr.Show("MainMenu");
		}
		else
		{
			string mainMessage;
			// An empty name takes precedence; any other rejection is reported as a duplicate.
			if (string.IsNullOrEmpty(playerName))
				mainMessage	= Reg.GetText("ProfileCreate", "NullOrEmptyMessage");
			else
				mainMessage	= Reg.GetText("ProfileCreate", "IsDoubleMessage");
				
			_textDownMessage.SpriteTextSet(mainMessage);
			Sprt.FadeShow(_textDownMessage, true, 1.0f, 0.1f);
			SoundMgr.PlaySound(null, "No", false, false);
			_textIsChanged = true;
		}
	}
	//-----------------------------------------------------------------
	void ShowCurrent(System.Object paramHash)
	{
		string currentInput	= Reg.GetText("CommonTexts", "DefaultPlayerName");
		string currentInput2 = currentInput;
		int i = 0;
		// If the default name and the name with 1 appended are both taken, the field gets the
		// default with 2 appended.
		while (Plr.IsDouble(currentInput2))
		{
			i++;
			currentInput2 = currentInput + i;
		}
		
		_nameControl.inputText = currentInput2;
		_nameControl.resetIfPress = true;
		_nameControl.UpdateText();
		
		string mainMessage	= Reg.GetText("ProfileCreate", "DownMessage");
		_textDownMessage.SpriteTextSet(mainMessage);
		
		_textIsChanged = false;
	}
	//-----------------------------------------------------------------
	void OnKeyboardInput()
	{
		// OnKeyboardInput is global, so it acts only while this window is alive and an error is
		// showing.
		if (_windowControl.iAlive && _textIsChanged)
		{
			string mainMessage	= Reg.GetText("ProfileCreate", "DownMessage");
			_textDownMessage.SpriteTextSet(mainMessage);
			
			Sprt.FadeShow(_textDownMessage, true, 1.0f, 0.1f);
			_textIsChanged = false;
		}
	}
	#endregion [Methods]
}
