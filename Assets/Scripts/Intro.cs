using UnityEngine;
using System;
using System.Collections;

using AssemblyCSharp;
using System.IO;
using ObteRia;


/// <summary>
/// Plays the intro video with timed subtitles and speech from the window config, then clears
/// FirstRun and switches to nextLocName.
/// </summary>
public class IntroActions : MonoBehaviour
{
	// префикс пути для WWW
	const string prefix = @"file:///";

	// относительный путь к папке с языками, нужно для WWW
	const string relative = @"/Load/Video/";

	// логический указатель языка
	string local = string.Empty;

	// ссылки на важное
	WindowMgr _windowMgr;
	BaseWindowControl _windowControl;
	// видео текстура
	MovieTexture _movieTexture;

	// наш основной сабфрагмент
	GameObject _mainPlane;

	// тексты
	GameObject _textSkip;
	// название файлов суфлера
	public string nextLocName = "Loc_001";
	// список файлов с текстом
	ArrayList _strNames;
	// список времен начала фраз 
	ArrayList _tmBegin;
	// список времен текста фраз
	ArrayList _tmSay;
	// имя обьекта, который будет говорить
	GameObject _textSpeak;
	SpriteTextMesh _stmSpeak;
	// задний фон для суфлера
	GameObject _speakPlane;
	
	LoadParams _loadParams;

	// имя музыкального файла для проигрывания
	string _musicClipName = "Intro";
	
	public float timeSkip = 5f; // через сколько показывать выход
	

	void OnEnable()
	{
		Msg.AddListener(gameObject, "ShowIntro", ShowIntro);
		Msg.AddListener(gameObject, "CloseIntro", CloseIntro);
		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	
	void OnDisable()
	{
		Msg.RemoveListener(gameObject, "ShowIntro", ShowIntro);
		Msg.RemoveListener(gameObject, "CloseIntro", CloseIntro);
		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	
	void Awake()
	{
		_windowMgr = WindowMgr.GetInstance();
		
		_windowControl =
			gameObject.GetComponent<BaseWindowControl>();
		// Both targets are prepared up front so the later switch to nextLocName or Console is
		// available.
		_windowControl.AddJumpPrepare(nextLocName);
		// .
		_windowControl.AddJumpPrepare("Console");
		
		// Must run before the sound registration below, which reads _strNames.
		SetFromConfig();
		
		_mainPlane = BaseControl.FindChildGO(gameObject, "1", true);
		// скрыть
		Sprt.SetColor(_mainPlane, Color.black);
		
		_speakPlane = BaseControl.FindChildGO(gameObject, "2", true);
		// скрыть
		Sprt.SetColor(_speakPlane, Color.clear); _speakPlane.renderer.enabled = false;
		
		
		_textSkip = _windowControl.iTextObjects["1/textSkip"];
		
		_textSpeak = BaseControl.FindChildGO(gameObject, "2/textSpeak", true);
		// скрыть
		Sprt.FadeShow(_textSpeak, false, 1f, 0f, false, true);
		_stmSpeak = _textSpeak.GetComponent<SpriteTextMesh>();
		
		LoadVideo("Intro.ogv");
		
		// принудительно регистрируем все используемые звуки как внешние
		// проверяем что звуковой файл => тогда регистрируем в SoundMgr как внешний
		// он всегда должен быть всегда нестандартный ибо ozvuchka/_ID/
		for (int i = 0; i < _strNames.Count; i++)
		{
			// Same "Intro/<language>/<name>" path that StoryCor plays, so every phrase is
			// registered before it is spoken.
			string tmpStr = "Intro/"
				+ Reg.Get<string>("SETTINGS","Language") + "/"
				+ _strNames[i];
			SoundMgr.RegExternalSoundElement(tmpStr, 1f);
		}
	}
	
	// активация интро
	void ShowIntro(object paramHash)
	{
		// рассчитано на перезапуск, поэтому такой вариант
		StartCoroutine("ShowIntroCor");
	}
	
	/// <summary>
	/// Started and stopped by name so CloseIntroCor can end it during a skip.
	/// </summary>
	IEnumerator ShowIntroCor()
	{
		// будем ждать пока загрузится видео
		float tmShow = 1f;
		// контролируем загрузку видео
		yield return StartCoroutine(LoadMgr.GetInstance().WaitWWW(_loadParams));
		if (_loadParams.www != null && _loadParams.err == null)
		{
			_movieTexture = _loadParams.www.movie;
		}
		
		// Without a movie the intro is not shown at all and the code goes straight to closing.
		if (_movieTexture != null)
		{
			// проверяем пока ссылка на фаил установится и фильм будет готов
			// дальнейшие действия постигнет в случае готовности фильма к проигрыванию
			while (!_movieTexture.isReadyToPlay)
			{
				yield return new WaitForSeconds(.1f);
			}
			
			// открываем окно и ставим видео
			// отобразить
			Sprt.SetColor(_mainPlane, Color.white);
			Sprt.FadeShow(_mainPlane, true, 1f, tmShow, false, true);
			
			// запуск видео
			_movieTexture.Play();
			_mainPlane.renderer.material.mainTexture = _movieTexture;
			
			// регистрируем аудио клип внутри видеофайл для проигрывания
			(_movieTexture.audioClip).name = _musicClipName;
			
			// имя, буфер, начальная громкость
			SoundMgr.RegSoundElement(_musicClipName, _movieTexture.audioClip, 1f);
			// звуковое сопровождение, с целью стандартизации сыграет только один раз
			// без удержания звука примере, при пропуске интро не останавливается
			// что правильно по сути
			SoundMgr.PlaySound(gameObject, _musicClipName, false, false, 999f);
			// рассказ о событиях будет вестись параллельно
			StartCoroutine("StoryCor");
			
			// In the editor the skip button appears almost at once. In a build it waits timeSkip
			// seconds.
			if (!Application.isEditor)
			{
				// ждем который скипаем интро
				yield return new WaitForSeconds(timeSkip);
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			// разрешаем скипать
			ShowSkip();
			
			// ждем окончания видео пока пропустят
			while (_movieTexture.isPlaying)
			{
				// Waits frame by frame until the movie ends. A skip ends this wait earlier by
				// stopping the coroutine.
				yield return null;
			}
		}
		else
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("Movie is null!");
			}
			// а если не понравилась ошибка просто открываем заставку
		}

		// закрываем интро и переходим на следующую локацию
		StartCoroutine(CloseIntroCor());
	}
	
	
	
	// показываем текстовки
	IEnumerator StoryCor()
	{
		// _tmBegin holds seconds from this moment. _tmBegin and _tmSay need at least as many float
		// entries as _strNames, since they are unboxed by index. Example: _tmBegin[i] = 3.5 shows
		// the phrase about 3.5 s in, up to 0.1 s late.
		float tmZero = Time.time;
		float tm = 1f;
		// генерируем видео
		for (int i = 0; i < _strNames.Count; i++)
		{
			// ждем начала показа фразы
			while (Time.time < tmZero + (float)_tmBegin[i])
			{
				yield return new WaitForSeconds(0.1f);
			}
			// показываем фразу
			Sprt.Alpha(_speakPlane, 0f, 0.85f, tm);
			_speakPlane.renderer.enabled = true;
			// указали текст
			_stmSpeak.Text = Reg.GetText("Intro", (string)_strNames[i]);
			Sprt.FadeShow(_textSpeak, true, 1f, tm, false, true);
			// тупо баг перерисовки правильно скрываем надписи
			yield return new WaitForSeconds(0.01f);
			// Each phrase takes _tmSay[i] + tm + 0.21 s. If the next start time has already
			// passed, that phrase shows right after.
			_textSpeak.renderer.enabled = true;
			// произносим фразу, для русского он легко читается
			// за основу возьмем название файла для звука и речи
			// для мультиязычности проигрывание речи по указанному
			// пути ozvuchk/ID/ укажет голос
			// проигрываем речь
			string tmpName = "Intro/"
				+ Reg.Get<string>("SETTINGS","Language") + "/"
				+ _strNames[i];
			SoundMgr.PlayDialogue(tmpName, false, false, 999f);
			// ждем
			yield return new WaitForSeconds((float)_tmSay[i]);
			// скрываем фразу
			Sprt.FadeShow(_textSpeak, false, 1f, tm, false, true);
			Sprt.Alpha(_speakPlane, 0.85f, 0f, tm);
			yield return new WaitForSeconds(tm + 0.2f);
			_textSpeak.renderer.enabled = false;
			_speakPlane.renderer.enabled = false;
		}
	}
	
	
	// показать кнопку пропуска только интро
	void ShowSkip()
	{
		// исчезновение
		_textSkip.SpriteTextVertexAlpha(0f);
		_textSkip.active = true;
		// активация свечения паттерны
		VertexSwiming vs = _textSkip.Plug<VertexSwiming>();
		vs.stepTime = 0.2f;
		vs.swimRadius = 3f;
		// включаем возможность пропуска
		// включение свечения
		Msg.Call(gameObject, "EnableInterface", BaseActionsParser.ParseOneString("Skip"));
	}
	
	// скрипт скрытия окна
	void CloseIntro(object paramHash)
	{
		StartCoroutine(CloseIntroCor());
	}
	
	// скрипт скрытия окна
	IEnumerator CloseIntroCor()
	{
		// Reached both from the skip message and from the end of ShowIntroCor. It runs as its own
		// coroutine, so stopping ShowIntroCor below does not stop it.
		Msg.Call(gameObject, "DisableInterface", BaseActionsParser.ParseOneString("Skip"));
		// выходим из патерны звезд	
		
		// Реинстанцировать таблицу рекордов FirstRun
		bool tmpB = Reg.Get<bool>("PLAYER", "FirstRun");
		if (Stat.isDebug)
		{
			Debug.Log("FirstRun false from CloseIntro. old = " + tmpB);
		}
		// FirstRun is cleared and saved before the switch, so the intro is skipped on later runs.
		Reg.Set<bool>("PLAYER", "FirstRun", false);
		Plr.SaveActive();
		StopCoroutine("ShowIntroCor");
		StopCoroutine("StoryCor");
		SoundMgr.StopDialogue();
		// освобождается ресурсы и происходит переход на нечто другое
		_windowMgr.Show(nextLocName, false);
		// в момент показа идет автоматическая загрузка не более 0.2 секунд
		yield return new WaitForSeconds(WindowMgr.GetInstance().windowShowTime + 0.1f);

		if (_movieTexture != null)
		{
			_movieTexture.Stop();
		}
		
		if (_movieTexture != null)
		{
			// Unregisters only when a movie exists, matching the registration in ShowIntroCor.
			SoundMgr.UnregSoundElement(_musicClipName);
		}

	}

	
	// заставка для загрузки
	void LoadVideo(string nm)
	{
		string appPath = PathUtils.GetAppPath() + relative + local + nm;
		string path = prefix + appPath;
		
		// если не существует то такой и есть
		if (File.Exists(appPath))
		{
			_loadParams = LoadParams.Create(path);
			StartCoroutine(LoadMgr.GetInstance().StartWWW(_loadParams));
		}
		else
		{
			if (Stat.isDebug)
			{
				Debug.LogWarning("WWW movie: file not found " + appPath);
			}
		}
	}
	
	// установить состояние перед открытием = входящий контроль
	void SetFromConfig()
	{
		// Missing keys leave the earlier lists in place. Runs in Awake and again on the
		// "SetFromConfig" message.
		if (_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable savedTable = _windowControl.iConfig["Saved"] as Hashtable;
			// таблицы с настройками
			if (savedTable.Contains("strNames"))
			{
				// работаем с нашим конфигом
				_strNames = savedTable["strNames"] as ArrayList;
			}
			
			// список времен начала фраз 
			if (savedTable.Contains("tmBegin"))
			{
				// работаем с нашим конфигом
				_tmBegin = savedTable["tmBegin"] as ArrayList;
			}
			
			// список времен текста фраз
			if (savedTable.Contains("tmSay"))
			{
				// работаем с нашим конфигом
				_tmSay = savedTable["tmSay"] as ArrayList;
			}
		}
	}
}
