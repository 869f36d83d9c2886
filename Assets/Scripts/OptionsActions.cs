/*
 * Options window logic. Awake loads each control from the CONFIG registry section and shows the
 * build number. Change messages then write values back as the controls move. Music volume, effect
 * volume and the cursor take effect at once. Full screen is only stored, saved and applied when
 * ApplyOptions arrives.
 */
using ObteRia;
using UnityEngine;

public class OptionsActions : MonoBehaviour
{
	#region [Fields]
	private BaseWindowControl _windowControl;
	
	private CheckboxInterfaceControl _cbFullScreen;
	private CheckboxInterfaceControl _cbCustomCursor;
	private SliderInterfaceControl _slMusic;
	private SliderInterfaceControl _slSound;
	/// <summary>
	/// Sound source for the test sound; it is created in each OnEnable and destroyed in OnDisable,
	/// so StopTestSound has the same object to stop.
	/// </summary>
	private GameObject _goSoundTest;
	
	private GameObject _textVersion;
	#endregion //[Fields]
	
	#region [Methods]
	#region [Engine]
	void OnEnable()
	{
		_goSoundTest = new GameObject("SoundTest");
		
		Msg.AddListener(gameObject,	"ApplyOptions",					ApplyOptions);
		Msg.AddListener(gameObject,	"ChangeFullScreen",				ChangeFullScreen);
		Msg.AddListener(gameObject,	"ChangeCustomCursor",			ChangeCustomCursor);
		Msg.AddListener(gameObject,	"ChangeMusic",					ChangeMusic);
		Msg.AddListener(gameObject,	"ChangeSound",					ChangeSound);
		Msg.AddListener(gameObject,	"PlayTestSound",				PlayTestSound);
		Msg.AddListener(gameObject,	"StopTestSound",				StopTestSound);

		// AltEnter is global rather than bound to this window; its handler re-reads FullScreen
		// into the checkbox.
		Msg.AddListener(			"AltEnter",						AltEnter);
	}
	//-----------------------------------------------------------------
	void OnDisable()
	{
		Msg.RemoveListener(gameObject,	"ApplyOptions",				ApplyOptions);
		Msg.RemoveListener(gameObject,	"ChangeFullScreen",			ChangeFullScreen);
		Msg.RemoveListener(gameObject,	"ChangeCustomCursor",		ChangeCustomCursor);
		Msg.RemoveListener(gameObject,	"ChangeMusic",				ChangeMusic);
		Msg.RemoveListener(gameObject,	"ChangeSound",				ChangeSound);
		Msg.RemoveListener(gameObject,	"PlayTestSound",			PlayTestSound);
		Msg.RemoveListener(gameObject,	"StopTestSound",			StopTestSound);

		Msg.RemoveListener(				"AltEnter",					AltEnter);
		
		Destroy(_goSoundTest);
	}
	//-----------------------------------------------------------------
	public void Awake()
	{
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		
		// Each lookup uses an as-cast, so a missing or differently typed control stays null and is
		// skipped here.
		_cbFullScreen = _windowControl.GetInterfaceControl("FullScreen") as CheckboxInterfaceControl;
		if (_cbFullScreen != null)
		{
			_cbFullScreen.Set(Reg.Get<bool>("CONFIG", "FullScreen"));
		}
		
		_cbCustomCursor = _windowControl.GetInterfaceControl("CustomCursor") as CheckboxInterfaceControl;
		if (_cbCustomCursor != null)
		{
			_cbCustomCursor.Set(Reg.Get<bool>("CONFIG", "CustomCursor"));
		}
		
		_slMusic = _windowControl.GetInterfaceControl("Music") as SliderInterfaceControl;
		if (_slMusic != null)
		{
			_slMusic.Set(Reg.Get<float>("CONFIG", "SndMusic"));
		}
		
		_slSound = _windowControl.GetInterfaceControl("Sound") as SliderInterfaceControl;
		if (_slSound != null)
		{
			_slSound.Set(Reg.Get<float>("CONFIG", "SndEffect"));
		}
		
		// version
		_textVersion = BaseControl.FindChildGO(gameObject, "Helpers/textVersion");
		// Shows "v " followed by the SETTINGS Build value.
		_textVersion.GetComponent<SpriteTextMesh>().Text = "v " + Reg.Get<string>("SETTINGS", "Build");
	}
	#endregion [Engine]
	
	//-----------------------------------------------------------------
	#region [Option functions]
	void AltEnter()
	{
		if (Stat.isDebug)
			Debug.Log("Alt+Enter hooked in Options");
		
		_cbFullScreen.Set(Reg.Get<bool>("CONFIG", "FullScreen"));
	}
	//-----------------------------------------------------------------
	void ApplyOptions(System.Object paramHash)
	{
		bool isFullScreen = _cbFullScreen.Get();
		// change is true only when the checkbox differs from the stored value. The config is saved
		// in every case, but the resolution coroutine starts only on a real change.
		bool change = !(isFullScreen == Reg.Get<bool>("CONFIG", "FullScreen"));
		Reg.Set("CONFIG", "FullScreen", isFullScreen);
		Plr.SaveConfig();
		if (change) StartCoroutine(Scr.ChangeRes(isFullScreen));
	}
	//-----------------------------------------------------------------
	void ChangeFullScreen(System.Object paramHash)
	{
		if (_cbFullScreen != null)
		{
			// Only reads and logs the state; FullScreen is not stored until ApplyOptions.
			bool state = _cbFullScreen.Get();
			if (Stat.isDebug) Debug.Log("Do change full screen to state: " + state, gameObject);
		}
	}
	//-----------------------------------------------------------------
	void ChangeCustomCursor(System.Object paramHash)
	{ 
		if (_cbCustomCursor != null)
		{
			bool state = _cbCustomCursor.Get();
			
			// Cursor, music and effect volume are applied and stored in the registry immediately;
			// in this class Plr.SaveConfig is called only from ApplyOptions.
			Reg.Set("CONFIG", "CustomCursor", state);
			Cur.Custom(state);
			
			if (Stat.isDebug) Debug.Log("Do change custom cursor to state: " + state, gameObject);
		}
	}
	//-----------------------------------------------------------------
	void ChangeMusic(System.Object paramHash)
	{
		float value = _slMusic.Get();
		
		SoundMgr.MusicVolume(value);
		Reg.Set("CONFIG", "SndMusic", value);
	}
	//-----------------------------------------------------------------
	void PlayTestSound(System.Object paramHash)
	{
		// Played on _goSoundTest so that StopSound on the same object stops it.
		SoundMgr.PlaySound(_goSoundTest, "SoundTest", true, true);
	}
	//-----------------------------------------------------------------
	void StopTestSound(System.Object paramHash)
	{
		SoundMgr.StopSound(_goSoundTest);
	}
	//-----------------------------------------------------------------
	void ChangeSound(System.Object paramHash)
	{
		float value = _slSound.Get();
		
		SoundMgr.SoundVolume(value);
		Reg.Set("CONFIG", "SndEffect", value);
	}
	#endregion [Option functions]
	#endregion //[Methods]
}
