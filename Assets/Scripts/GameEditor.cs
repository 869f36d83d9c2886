/*
 * Provides an in-game editor overlay, drawn with immediate-mode GUI in OnGUI, for the window
 * (location) currently on screen. A menu opens sub-windows for: the scene-object tree under the
 * current window, window-type and control templates, a table of template parameters, an editor for
 * the TEXTS registry section, and a grid for jumping between locations. Choosing a template loads
 * its parameter file into _params, and the user edits the values. Ok then substitutes those values
 * into the template text, writes a temp file, and runs a callback. The callback either creates the
 * window's config or merges controls into it, and then sends WindowReset. _params, _templateFile,
 * _tempFile, _templateCallback and _locName carry state between those steps, so a template must be
 * chosen before Ok is pressed.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

/// <summary>
/// Игровой редактор
/// </summary>
public class GameEditor : MonoBehaviour
{
	// ----------------------------------------------------------------------
	#region == Переменные ==
	
	// Объект-окна. Вся иерархия контролов привязанная к этому объекту
	public GameObject wndGO;
	// Показать/скрыть меню редактора
	public bool showMenu = false;
	// Показать/скрыть меню шаблонов окон
	public bool showWindowTemplates = false;
	// Показать/скрыть кнопку выбора типа окна
	public bool showWndTypeButton = false;
	// Показать/скрыть список контролов
	public bool showGOList = false;
	// Показать/скрыть параметры шаблона
	public bool showTemplateParams = false;
	// Показать/скрыть шаблоны контролов
	public bool showControlTemplates = false;
	// Показать/скрыть контролы
	public bool showControls = false;
	// Показать/скрыть сообщения
	public bool showTexts = false;
	// Меню навигации
	public bool showWndList = false;
	
	// Ширина окна свойств
	public int ctrlPropWidth = 150;
	// Высота окна свойств	
	public int ctrlPropHeight = 200;
	// Ширина окна списка ГО
	public int goListWidth = 320;
	// Ширина окна параметров
	public int paramsWidth = 300;
	// Ширина окна типов окон
	public int wndTypesWidth = 150;
	// Ширина окна меню
	public int menuWidth = 100;
	// Ширина окна имени окна в меню
	public int windowNameWidth = 500;
	// Ширина окна шаблонов контролов
	public int controlTemplatesWidth = 200;
	// Высота окна шаблонов контролов
	public int controlTemplatesHeight = 600;

	// размер шрифтов лейблов контролов
	public int ctrLabelSize = 14;
	// размер шрифтов кнопок контролов
	public int ctrButtonSize = 18;
	
	/// <summary>
	/// Upper bound of the numbered location buttons in ListWindow; Start lowers it to 27 when the
	/// SETTINGS/Survey flag is set.
	/// </summary>
	public int maxLocNum = 120;
	/// <summary>
	/// quickCharge and finish mirror the toggles in ListWindow and are overwritten each time that
	/// window is drawn; the registry remains the stored value.
	/// </summary>
	public bool quickCharge = false;
	public bool finish = false;
	private GUIStyle _guiGOLabelsStyle;
	private GUIStyle _errLabelsStyle;
	/// <summary>
	/// Control picked with a "&gt;" button in ShowControls; while it is non-null, OnGUI draws a
	/// property window next to it, and a second click on the same control clears it.
	/// </summary>
	private BaseControl _selectedCtrl;
	/// <summary>
	/// Read from the window control when MenuWindow sees the current window change; while false,
	/// ControlTemplatesWindow shows only a warning label.
	/// </summary>
	private bool _editPermit; 
	/// <summary>
	/// Tree of the current window's hierarchy: each Transform key maps to a Hashtable of its
	/// children, or to null when it has none (see GetGOList).
	/// </summary>
	private Hashtable _goList;
	private Vector2 _scrollGOList = Vector2.zero;
	private Vector2 _scrollWindowTypes = Vector2.zero;
	private Vector2 _scrollTextsSections = Vector2.zero;
	private Vector2 _scrollTextsRecords = Vector2.zero;
	private Vector2 _scrollTemplateParams = Vector2.zero;
	private Vector2 _scrollControlTemplates = Vector2.zero;
	/// <summary>
	/// Template parameters: placeholder key → Hashtable with "label", "value" and "type"; rebuilt
	/// on every template choice, edited in TemplateParams and read by ReplaceParams.
	/// </summary>
	private Hashtable _params;
	private string _paramsFile;
	private string _templateFile;
	private string _locName;
	/// <summary>
	/// Path written by ApplyParams and read by CallbackWnd/CallbackCtrl, so it is only meaningful
	/// after ApplyParams has run for the current template.
	/// </summary>
	private string _tempFile;
	private string _goName;
	private string _paramsName;
	/// <summary>
	/// Placeholder keys that ReplaceParams swaps literally for parameter values in template text;
	/// the same keys are also used as entries in _params.
	/// </summary>
	private string _locNamekey = "%LOCNAME%";
	private string _ctrlNamekey = "%CTRLNAME%";
	private string _ownerGOkey = "%OWNERGO%";
	private string _locNameWoutZerokey = "%LOCNAME0%";
	private string _locNumkey = "%LOCNUM%";
	/// <summary>
	/// Set in Start so that the static SetLocationInfo can reach the running editor.
	/// </summary>
	private static GameEditor _instance;
	private string _selectedGOPath;
	private GameObject _selectedGO;
	private Texture _frameTex;
	private GUISkin _guiFocusedButtonSkin;
	private List<string> _objectsList;  
	/// <summary>
	/// Static so it can be set before any editor instance exists; it is shown on the "WND:" button.
	/// </summary>
	private static string _locationInfo = string.Empty;
	// массив текстов
	private Hashtable _texts;
	// имя текущей секции массива текстов
	private string _textsSection;
	// имя добавляемого поля текста
	private string _addTextsRecord;
	// имя добавляемой секции текста
	private string _addTextsSection;
	// признак изменения хештаблицы текста
	private bool _textsModif;
	// Обработчик вызова из игрового редактора в редакторе механики
	private TeplateCallback _templateCallback;    
	// Тестовый объект для отладки в рантайме
	private GameObject _testCube;

	/// <summary>
	/// Signature of CallbackWnd and CallbackCtrl, one of which is stored in _templateCallback when
	/// a template is chosen.
	/// </summary>
	private delegate void TeplateCallback();

	/// <summary>
	/// locInfo is always stored, but locName only reaches the editor once Start has set _instance,
	/// so a call made before that loses the name.
	/// </summary>
	public static void SetLocationInfo(string locInfo, string locName)
	{
		_locationInfo = locInfo;
		if (_instance != null) _instance._locName = locName;
	}
	
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Инициализация ==
	
	///
	/// Срабатывает при активации редактора		
	///
	void OnEnable()
	{	
		// найдем на старте тестовый объект
		GameObject mainObj = GameObject.Find("Main Object");
		// Looks up a child named "TestCube" under the object named "Main Object"; if the child is
		// absent, _testCube stays as it was.
		Transform trans = mainObj.transform.FindChild("TestCube");
		if(trans != null)
		{
			_testCube = trans.gameObject;
		}
		// активируем тестовый объект
		if(_testCube != null)
		{
			// The test cube is visible only while the editor component is enabled; OnDisable hides
			// it again.
			_testCube.active = true;
		}
	}
	
	///
	/// Срабатывает при деактивации редактора		
	///
	void OnDisable()
	{
		if(_testCube != null)
		{
			_testCube.active = false;
		}	
	}
	
	///
	/// Метод инициализирующий игру (один единственный раз)
	///
	void Start()
	{
		// Styles, frame texture and button skin are built once here; OnGUI and the list writers
		// use them on every frame.
		_instance = this;
		_guiGOLabelsStyle = new GUIStyle();
		_guiGOLabelsStyle.fontSize = ctrLabelSize;
		_guiGOLabelsStyle.normal.textColor = Color.yellow;
		_guiGOLabelsStyle.fontStyle = FontStyle.Bold;
		_errLabelsStyle = new GUIStyle();
		_errLabelsStyle.normal.textColor = Color.red;
		_frameTex = Resources.Load("Editor/Frame") as Texture;		
		_guiFocusedButtonSkin = Resources.Load("Editor/FocusedButtonGUISkin") as GUISkin;
		// Object names used by the "objectsList" parameter search in TemplateParams.
		_objectsList = InventoryMgr.GetAllObjectList();
		
		// In Survey mode the navigation grid is cut down to 27 locations.
		if(Reg.Get<bool>("SETTINGS", "Survey") == true)
		{
			if(Stat.isDebug)
			{
				Debug.LogWarning("Set limits 27 for navigation in Survey");
			}
			maxLocNum = 27;
		}
	}
	
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Окно и иерархия GO ==

	void OnGUI()
	{
		// The FPS/menu button exists only in edit mode; outside it, showMenu is forced off, so
		// every menu sub-window is hidden as well.
		if (Reg.GetEditMode())
		{			
			Rect wndRect = new Rect(2,2,menuWidth,22);
			// The button caption is the current FPS with two decimals, e.g. "59.87"; clicking it
			// toggles the menu and closes the navigation list.
			if(GUI.Button(wndRect, FPS.GetFPS().ToString("f2")))
			{
				showMenu = !showMenu;				
				showWndList = false;
			}
		}
		else
		{
			showMenu = false;
		}
		// The "WND:" navigation button is drawn in every mode, to the right of the menu button,
		// and it toggles the location list.
		Rect listRect = new Rect(menuWidth+4,2,windowNameWidth,22);
		if(GUI.Button(listRect, "WND: " + _locationInfo))
		{
			showWndList = !showWndList;	
			showMenu = false;
		}
		
		if(showMenu)
		{
			// точка входа в меню редактора
            Rect menuRect = new Rect(2, 26, menuWidth, 100);
            // Each GUILayout.Window call uses its own id (198, 197, 177, 190, 187, 160, 199, 196),
            // because IMGUI tells windows apart by id.
            GUILayout.Window(198, menuRect, MenuWindow, "Menu");
			
			// список ГО
			if(showGOList)
			{
				// point: Wnd: GO list
                Rect listWndRect = new Rect(Screen.width - goListWidth - 2, 2, goListWidth, Screen.height - 4);
                GUILayout.Window(197, listWndRect, GOListWindow, "GO list");
				
				if(showControlTemplates)
				{
					// point: Wnd: GO templates
	                Rect tempWndRect = new Rect(
						Screen.width - goListWidth - controlTemplatesWidth - 4, 24, 
						controlTemplatesWidth, controlTemplatesHeight);					              
					GUILayout.Window(177, tempWndRect, ControlTemplatesWindow, "GO: " + _goName);
				}
			}
			
			// шаблоны окон
			if(showWindowTemplates)
			{
				// point: Wnd: WindowTemplates
                Rect tempWndRect = new Rect(menuWidth + 4, 26, wndTypesWidth, 200);
                GUILayout.Window(190, tempWndRect, WindowTypesWindow, "Wnd types");
			}

			// таблица параметров
			if(showTemplateParams)
			{
				// With neither template list shown, the parameter window is placed far off-screen.
				// If both are shown, the control-templates position wins because it is assigned
				// second.
				int wndX = -10000;
				// point: Wnd: WindowTemplates
				if(showWindowTemplates)
				{
					wndX = menuWidth + wndTypesWidth + 6;
				}
				// point: Wnd: ControlTemplates
				if(showControlTemplates)
				{
					// Places the parameter window to the left of the control templates. For
					// example, with Screen.width 1280 and the default widths: 1280 - 320 - 200 -
					// 300 - 6 = 454.
					wndX = Screen.width - goListWidth - controlTemplatesWidth - paramsWidth - 6;
				}
                Rect paramRect = new Rect(wndX, 24, paramsWidth, Screen.height-26);
                GUILayout.Window(187, paramRect, TemplateParams, _paramsName);
			}
			
			// редактор текстов
			if(showTexts)
			{	
				// point: Wnd: Texts
                Rect textWndRect = new Rect(menuWidth + 4, 26, Screen.width - menuWidth - 6, Screen.height-28);
                GUILayout.Window(160, textWndRect, TextsWindow, "Texts");
			}
		}
		
		// меню навигации
		if(showWndList)
		{
			Rect locListRect = new Rect(menuWidth + 4, 24, 500, 200);
			GUILayout.Window(199, locListRect, ListWindow, "Locations list");
		}
		
		// кнопки контролов
		if(showControls)
		{
			ShowControls(_goList);
		}

		// кнопка свойств контрола
		if(_selectedCtrl != null)
		{
			// WorldToScreenPoint measures y from the bottom, but GUI measures it from the top, so
			// y is flipped on the next line.
			Vector3 pos = Camera.mainCamera.WorldToScreenPoint(_selectedCtrl.transform.position);
			pos = new Vector3(pos.x, Screen.height - pos.y, pos.z);
			Rect propRect = new Rect(pos.x+ctrButtonSize, pos.y+ctrButtonSize, ctrlPropWidth, ctrlPropHeight);
			// Keeps the property window on screen. With Screen.height 768, the window at y 700
			// with height 200 is pulled up to 568; past the right edge, it moves to the left of
			// the control instead.
			if(propRect.y + ctrlPropHeight > Screen.height)
			{
				propRect.y = Screen.height - ctrlPropHeight;
			}
			if(propRect.x + ctrlPropWidth > Screen.width)
			{
				propRect.x = pos.x - ctrlPropWidth;
			}			
            GUILayout.Window(196, propRect, ControlWindow, _selectedCtrl.iName);
		}
		
		// остановка ввода при показах меню и навигации
		if (showMenu || showWndList)
		{
			// Sent on every GUI event, so game input stays blocked for exactly as long as the menu
			// or the location list is open.
			Msg.Call("StopInputAllowByGUI");
		}
		else
		{
			Msg.Call("StartInputAllowByGUI");
		}
	}
	
	///
	/// Меню
	///
	void MenuWindow(int id)
	{
		// точка входа в редактор
		BaseWindowControl wndCtrl = WindowMgr.GetCurrentWindowControl();
		// The object list and edit permit are rebuilt only when the current window object differs
		// from the one cached in wndGO, not on every frame.
		if(wndCtrl != null)
		{
			GameObject curWndGO = wndCtrl.gameObject;
			// создание списка объектов при смене окна
			if(curWndGO != wndGO)
			{
				wndGO = curWndGO;
				_goList.ClearRecursive();
				_goList =  GetGOList(wndGO.transform);
				
				string wndTypeName = wndCtrl.iName;
				// A window with no Controls/<iName> config file gets the "Wnd type" button for
				// creating one. The control and text buttons below appear only once that config
				// exists.
				string wndFile = PList.Url("Controls/" + wndTypeName);
				if(!File.Exists(wndFile))
				{
					showWndTypeButton = true;
				}
				else
				{
					showWndTypeButton = false;
				}
				_editPermit = wndCtrl.GetEditPermit();
			}	
		}
		else
		{
			// With no current window control, only window-type creation is offered.
			showWndTypeButton = true;
		}
		
		// список кнопок меню
		GUILayout.BeginVertical();
		if(showWndTypeButton)
		{
			if(GUILayout.Button("Wnd type"))
			{
				showWindowTemplates = !showWindowTemplates;
			}
		}
		else
		{
			// Hiding the button also closes its list, so the template list cannot stay open for a
			// window that already has a config.
			showWindowTemplates = false;
		}
		if(GUILayout.Button("GO list"))
		{
			showGOList = !showGOList;
			showTexts = false;
			if(!showGOList)
			{
				showControlTemplates = false;
			}
		}
		if(!showWndTypeButton)
		{
			if(GUILayout.Button("Contrls"))
			{
				showControls = !showControls;
			}
			if(GUILayout.Button("Texts"))
			{
				showTexts = !showTexts;
				showGOList = false;
				showTemplateParams = false;
				showWindowTemplates = false;
				if(showTexts)
				{
					// Texts are edited on a deep copy, so the registry changes only when Save is
					// pressed; Cancel re-clones from here.
					Hashtable t = Reg.GetSection("TEXTS");
					_texts = t.CloneRecursive();
				}
				_addTextsRecord = string.Empty;
				_addTextsSection = string.Empty;
			}		
		}
		GUILayout.EndVertical();
	}
	
	///
	/// точка доступа к списку ГО
	///
	private Hashtable GetGOList(Transform trans)
	{
		// Recursively maps each child Transform to its own subtree and returns null for a leaf, so
		// callers test the value for null to see whether there are children.
		Hashtable res = null;
		if(trans.childCount > 0)
		{
			res = new Hashtable();
			foreach(Transform tr in trans)
			{
				res.Add(tr, GetGOList(tr));
			}
		}
		return res;
	}
	
	///
	/// Окно списка ГО
	///
	void GOListWindow(int id)
	{
		_scrollGOList = GUILayout.BeginScrollView(_scrollGOList);
		string name = WriteGOList(_goList);
		GUILayout.EndScrollView();
		// A click anywhere in the tree returns that object's name, which opens the control
		// templates for it and closes any open parameter table.
		if(!string.IsNullOrEmpty(name))
		{
			showControlTemplates = true;
			showTemplateParams = false;
			_goName = name;
		}
	}
	
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Типы окон ==
	
	///
	/// Окно типов окон
	///
	void WindowTypesWindow (int id)
	{
		_scrollWindowTypes = GUILayout.BeginScrollView(_scrollWindowTypes);
		string templateName = WriteTemplatesList("WindowTypes");
		GUILayout.EndScrollView();
		
		if(!string.IsNullOrEmpty(templateName))
		{
			// загрузка файла параметров шаблона
			Hashtable paramsGen = new Hashtable();
			// The parameter definitions for template X are read from
			// Templates/WindowTypesParams/X.xml; the template text itself comes from
			// Templates/WindowTypes/X.xml.
			_paramsFile = GetTemplateFile("WindowTypesParams", templateName);
			string error = PList.Load(_paramsFile, paramsGen);
			if(error != string.Empty)
			{
				if(Stat.isDebug)
				{
					Debug.LogWarning("Template not loaded: " + templateName + " : " + error);
				}
			}
			else
			{
				showTemplateParams = false;
				if(Stat.isDebug)
				{
					Debug.Log("Load template params: " + _paramsFile);
				}
				
				// формирование параметров шаблона
				_params = new Hashtable();
				// Global parameters go in first, so the ReplaceParams call below can already
				// substitute %LOCNAME% and the related keys inside each parameter definition
				// string.
				AddGlobalParams(_params);
				Hashtable paramsCur;
				string strParams;
				
				
				foreach(string key in paramsGen.Keys)
				{
					strParams = paramsGen[key] as System.String;
					Debug.Log(strParams);
					strParams = ReplaceParams(strParams);
					
					// Each definition string, after substitution, is parsed into the
					// label/value/type table for its key.
					paramsCur = BaseActionsParser.ParsePairsNew(strParams);
					_params.AddEx(key, paramsCur);	
				}
				

				
				_templateFile = GetTemplateFile("WindowTypes", templateName);
				// Ok in TemplateParams will run CallbackWnd, which creates the window config from
				// the temp file.
				_templateCallback = CallbackWnd;
				_paramsName = "Window Params";
				showTemplateParams = true;
				showControlTemplates = false;
			}
		}
	}
		
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Глобальные параметры ==
	
	///
	/// Добавление глобальных параметров (не редактируемые пользователем)
	///
	void AddGlobalParams(Hashtable prms)
	{		
		// Nothing is added without a location name, so templates then keep these placeholders
		// unreplaced.
		if(!string.IsNullOrEmpty(_locName))
		{
			// имя текущего окна для загрузки и сохранения
			Hashtable locParam = new Hashtable();
			locParam.Add("label", "LocName:");
			locParam.Add("value", _locName);
			locParam.Add("type", "label");		
			prms.Add(_locNamekey, locParam);
			
			// имя текущего окна для загрузки и сохранения
			locParam = new Hashtable();
			locParam.Add("label", "LocNameWoutZero:");
			// Removes every '0', not just the leading ones: "Loc_010" becomes "Loc_1".
			string val = _locName.Replace("0", string.Empty);
			locParam.Add("value", val);
			locParam.Add("type", "label");		
			prms.Add(_locNameWoutZerokey, locParam);		

			// выдранный номер окна
			string sNum = string.Empty;
			// Takes the part after the first '_' as the number: "Loc_010" splits to ["Loc","010"],
			// which parses to 10 and is stored as "10". A missing or non-numeric part leaves the
			// value empty.
			string[] locSubs = _locName.Split(new char[]{'_'},System.StringSplitOptions.RemoveEmptyEntries);
			int num;
			if(locSubs.Length > 1 && int.TryParse(locSubs[1],out num))
			{
				sNum = num.ToString();
			}
			locParam = new Hashtable();
			locParam.Add("label", "LocNumber:");
			locParam.Add("value", sNum);
			locParam.Add("type", "label");		
			prms.Add(_locNumkey, locParam);
		}
	}
	
	#endregion	
	
	// ----------------------------------------------------------------------
	#region == Редактор сообщений ==
	
	///
	/// Окно редактора текстов
	///
	void TextsWindow(int id)
	{
		// окно
		GUILayout.BeginHorizontal();
		
		// область создания и удаления секций
		GUILayout.BeginVertical(GUILayout.Width(200));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("== Sections ==");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		_scrollTextsSections = GUILayout.BeginScrollView(_scrollTextsSections);
		GUILayout.BeginVertical();
		bool btn;
		// Loops over a key list built from the table rather than over the table itself.
		List<string> keyList = _texts.Keys.GetSortStrings();
		foreach(string key in keyList)
		{
			if(key == _textsSection)
			{
				btn = GUILayout.Button(key, _guiFocusedButtonSkin.button);
			}
			else
			{
				btn = GUILayout.Button(key);
			}
			if(btn)
			{
				// Clicking the selected section again deselects it, which hides the records pane.
				if(_textsSection != key)
				{
					_textsSection = key;
				}
				else
				{
					_textsSection = string.Empty;
				}
			}
		}
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Add:");
		_addTextsSection = GUILayout.TextField(_addTextsSection, GUILayout.Width(110));
		GUILayout.FlexibleSpace();
		// The Add button is drawn only while the field has text; a name that already exists is
		// silently ignored and the field keeps its text.
		if(!string.IsNullOrEmpty(_addTextsSection) && 
			GUILayout.Button("Add", GUILayout.Width(40)) &&  
			!_texts.Contains(_addTextsSection))
		{
			_texts.Add(_addTextsSection, new Hashtable());
			_addTextsSection = string.Empty;
			_textsModif = true;
		}
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Export"))
		{
			// Rows are counted first so the line array can be sized. Entries whose value is not a
			// string still take a slot, as an empty line.
			int rows = 0;
			foreach(Hashtable table in _texts.Values)
			{
				if(table != null)
				{
					rows += table.Count;
				}
			}
			if(Stat.isDebug)
			{
				Debug.Log("Prepare to export " + rows + " lines from Texts");
			}
			string[] lines = new string[rows];
			int num = 0;
			List<string> keys = _texts.Keys.GetSortStrings();
			foreach(string key in keys)
			{
				Hashtable tbl = _texts[key] as Hashtable;
				if(tbl != null)
				{
					List<string> keys2 = tbl.Keys.GetSortStrings();
					foreach(string key2 in keys2)
					{
						string tStr = tbl[key2] as string;
						if(tStr != null)
						{
							// Each line has the form "section";"key";"text", for example
							// "MENU";"Play";"Start". Quotes inside the text are written without
							// escaping.
							lines[num] = "\"" + key + "\"" + ";" + "\"" + key2 + "\"" + ";" + "\"" + tStr + "\"";
						}
						else
						{
							lines[num] = string.Empty;
						}
						num++;
					}
				}
			}
			string language = Reg.Get<string>("SETTINGS", "Language");
			string file = PathUtils.GetAppPath() + "/Load/Language/" + language + "/" + "Texts.csv";
			try
			{
				// The file is overwritten (append is false), encoded as Windows-1251, with CRLF
				// after every line; any exception is only logged in debug builds.
				StreamWriter sw = new StreamWriter(file, false, System.Text.Encoding.GetEncoding("Windows-1251"));
				foreach(string line in lines)
				{
					sw.Write(line + "\r\n");
				}
				sw.Close();
				if(Stat.isDebug)
				{
					Debug.Log("Texts exported to: " + file);
				}
			}
			catch(System.Exception e)
			{
				if(Stat.isDebug)
				{
					Debug.LogError("Texts export error: " + e);
				}
			}
		}
		GUILayout.FlexibleSpace();
		// Save and Cancel appear only after an edit. _textsModif is cleared only when the plist
		// save reports no error.
		if(_textsModif)
		{
			if(GUILayout.Button("Save"))
			{
				// The registry section is replaced before the file is written, so the in-game
				// texts change even if the save then fails.
				Reg.SetSection("TEXTS", _texts);
				string lang = Reg.Get<string>("SETTINGS", "Language");
				string postUrl = PList.Url("Language/" + lang + "/Texts");
				string error = PList.Save(postUrl, _texts, true);
				if(error != string.Empty)
				{
					if(Stat.isDebug)
					{
						Debug.LogError("Error saving texts: " + error);
					}
				}
				else
				{
					if(Stat.isDebug)
					{
						Debug.Log("Saved texts file: " + postUrl);
					}
					_textsModif = false;
				}
			}
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Cancel"))
			{
				Hashtable t = Reg.GetSection("TEXTS");
				_texts = t.CloneRecursive();
				_textsModif = false;
			}
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		// область создания и удаления записей текущей секции
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("== Records ==");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		// Records are shown only when the selected section exists and holds a Hashtable.
		if(!string.IsNullOrEmpty(_textsSection) && 
			(_texts[_textsSection] as Hashtable) != null)
		{
			Hashtable texTbl = _texts[_textsSection] as Hashtable;
			
			_scrollTextsRecords = GUILayout.BeginScrollView(_scrollTextsRecords);
			GUILayout.BeginVertical();
			string val, newVal;
			bool deleteBtn;
			// Because this is a list built from the table, texTbl.Remove inside the loop does not
			// break the iteration.
			List<string> keyList2 = texTbl.Keys.GetSortStrings();
			foreach(string key in keyList2)
			{
				GUILayout.BeginHorizontal();
				GUILayout.BeginHorizontal(GUILayout.Width(150));
				GUILayout.FlexibleSpace();
				GUILayout.Label(key);
				GUILayout.EndHorizontal();
				val = texTbl[key] as string;
				newVal = GUILayout.TextArea(val);
				if(newVal != val)
				{
					// Normalises line endings: every CR is removed and every LF becomes CRLF, so
					// "a\r\nb" and "a\nb" are both stored as "a\r\nb".
					newVal = newVal.Replace(System.Convert.ToChar(13)+string.Empty, string.Empty);
					newVal = newVal.Replace(System.Convert.ToChar(10)+string.Empty, 
						System.Convert.ToChar(13) + string.Empty + System.Convert.ToChar(10));
					texTbl[key] = newVal;
					_textsModif = true;
				}	
				deleteBtn = GUILayout.Button("Х", GUILayout.Width(20));
				if(deleteBtn)
				{
					texTbl.Remove(key);
					_textsModif = true;
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndVertical();
			GUILayout.EndScrollView();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Add record:");
			_addTextsRecord = GUILayout.TextField(_addTextsRecord, GUILayout.Width(150));
			if(!string.IsNullOrEmpty(_addTextsRecord) && 
				GUILayout.Button("Add", GUILayout.Width(40)) && 
				!texTbl.Contains(_addTextsRecord))
			{
				texTbl.Add(_addTextsRecord, string.Empty);
				_addTextsRecord = string.Empty;
				_textsModif = true;
			}
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			// Adds one record for each key in the current window's InterfaceControls, using the
			// key itself as the text; records that already exist are left unchanged.
			if(GUILayout.Button("Add controls from current window"))
			{
				BaseWindowControl wndCtrl = WindowMgr.GetCurrentWindowControl();
				if(wndCtrl != null && wndCtrl.iConfig != null)
				{
					Hashtable controls = wndCtrl.iConfig["InterfaceControls"] as Hashtable;
					if(controls != null)
					{
						foreach(string key in controls.Keys)
						{
							if(!texTbl.Contains(key))
							{
								texTbl.Add(key, key);
								_textsModif = true;
							}
							
						}
					}
				}
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}
	
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Шаблоны контролов ==
	
	///
	/// Окно шаблонов контролов
	///
	void ControlTemplatesWindow(int id)
	{
		// запрет редактирования
		if(!_editPermit)
		{
			GUILayout.BeginVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("Editing is disabled", _errLabelsStyle);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();				
			return;
		}
		
		// список шаблонов
		_scrollControlTemplates = GUILayout.BeginScrollView(_scrollControlTemplates);
		// Returns the name of the template button clicked on this event, or an empty string.
		string templateName = WriteTemplatesList("Controls");
		GUILayout.EndScrollView();
		
		// выбрали имя шаблона
		if(!string.IsNullOrEmpty(templateName))
		{
			// загрузка файла параметров шаблона
			Hashtable paramsGen = new Hashtable();
			_paramsFile = GetTemplateFile("ControlsParams", templateName);
			string error = PList.Load(_paramsFile, paramsGen);			
			if(error != string.Empty)
			{
				if(Stat.isDebug)
				{
					Debug.LogWarning("Template not loaded: " + templateName + " : " + error);
				}
			}
			else
			{
				// формирование параметров шаблона
				showTemplateParams = false;
				if(Stat.isDebug)
				{
					Debug.Log("Load template params: " + _paramsFile);
				}
				_params = new Hashtable();
				AddGlobalParams(_params);

				// OwnerGO is the slash path of the object picked in the tree, and it is shown
				// read-only.
				Hashtable locParam = new Hashtable();
				locParam.Add("label", "OwnerGO:");
				locParam.Add("value", _selectedGOPath);
				locParam.Add("type", "label");		
				_params.Add(_ownerGOkey, locParam);				
				
				locParam = new Hashtable();
				locParam.Add("label", "CtrlName:");
				// Suggested control name with an upper-case first letter, e.g. object "play" gives
				// "PlayControl"; type "string" makes it editable in TemplateParams.
				locParam.Add("value", FirstUpper(_goName) + "Control");
				locParam.Add("type", "string");		
				_params.Add(_ctrlNamekey, locParam);

				Hashtable paramsCur;
				string strParams;
				foreach(string key in paramsGen.Keys)
				{
					strParams = paramsGen[key] as System.String;
					strParams = ReplaceParams(strParams);
					paramsCur = BaseActionsParser.ParsePairsNew(strParams);
					_params.AddEx(key, paramsCur);	
				}
				_templateFile = GetTemplateFile("Controls", templateName);
				// Ok will run CallbackCtrl, which merges the generated controls into the existing
				// window config.
				_templateCallback = CallbackCtrl;
				_paramsName = "Control Params";
				showTemplateParams = true;
				showWindowTemplates = false;
			}
		}
	}
	
	///
	/// Окно параметров вставляемого шаблона
	///
	void TemplateParams(int id)
	{
		_scrollTemplateParams = GUILayout.BeginScrollView(_scrollTemplateParams);
		// запись параметров шаблона
		if(_params != null)
		{
			string searchStr;
			// Keys are sorted with AlphanumComparer, and read-only "label" rows are drawn before
			// the editable rows, so the order is stable from frame to frame.
			string[] keys = new string[_params.Count];
			_params.Keys.CopyTo(keys,0);
			List<string> keyList = new List<string>(keys);
			AlphanumComparer comp = new AlphanumComparer();
			keyList.Sort(comp);
		
			string key;
			Hashtable locParam;
			string locType;
			for(int i=0; i<keyList.Count; i++)
			{
				key = keyList[i];
				locParam = _params[key] as Hashtable;
				if(locParam != null)
				{
					locType = locParam["type"] as string;
					// локальные лейблы
					if(locType == "label")
					{
						GUILayout.BeginHorizontal();
						GUILayout.Label(locParam["label"] as string);
						GUILayout.FlexibleSpace();
						GUILayout.Label(locParam["value"] as string, GUILayout.Width(150));
						GUILayout.EndHorizontal();
					}
				}
			}
			// остальные контролы
			for(int i=0; i<keyList.Count; i++)
			{
				key = keyList[i];
				locParam = _params[key] as Hashtable;
				if(locParam != null)
				{
					locType = locParam["type"] as string;
					if(locType != "label")
					{
						GUILayout.BeginHorizontal();						
						GUILayout.Label(locParam["label"] as string);
						GUILayout.FlexibleSpace();	
						// создадим нужные контролы
						switch(locType)
						{	
							case "bool":
								// тумблер
								bool val1 = (bool)locParam["value"];
								bool newVal1 = GUILayout.Toggle(val1, string.Empty, GUILayout.Width(150));
								if(val1 != newVal1)
								{
									locParam["value"] = newVal1;
								}
								break;
							case "objectsList":
								// выбор имени префаба
								string val2 = locParam["value"] as string;
								string newVal2 = GUILayout.TextField(val2, GUILayout.Width(126));
								if(GUILayout.Button(">", GUILayout.Width(20)) && 
									newVal2 != string.Empty) 
								{
									searchStr = newVal2.ToLower();
									// The ">" button replaces the typed text with the first entry
									// of _objectsList that contains it, ignoring case; with no
									// match, the typed text is kept.
									string res = _objectsList.Find((string s) => 
										{
											return s.ToLower().IndexOf(searchStr) != -1;
										}
									);
									if(!string.IsNullOrEmpty(res))
									{
										newVal2 = res;
									}
								}	
								if(val2 != newVal2)
								{
									locParam["value"] = newVal2;
								}
								break;
							default:
								// строковый параметр
								string val3 = locParam["value"] as string;
								string newVal3 = GUILayout.TextField(val3, GUILayout.Width(150));
								if(val3 != newVal3)
								{
									locParam["value"] = newVal3;
								}
								break;
						}
						GUILayout.EndHorizontal();
					}
				}
			}
		}
		// кнопки режиме окна параметров
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Ok"))
		{
			showTemplateParams = false;
			// Order matters: ApplyParams writes _tempFile, which the callback then reads. The temp
			// file is named after the current location.
			ApplyParams(_templateFile, _locName);
			if(_templateCallback != null)
			{
				_templateCallback();
			}
		}
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Cancel"))
		{
			showTemplateParams = false;
		}	
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
	}
	
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Отображение списков ==
	
	///
	/// Запись кнопок списка ГО
	///
	private string WriteGOList(Hashtable lst, string path = "")
	{
		// Recursively draws one button per object, sorted by name, and returns the name clicked at
		// any depth. A click at this level takes precedence over a name returned from a child
		// level.
		string name = string.Empty;
		GUILayout.BeginVertical();
		if(lst != null)
		{			
			Transform[] keys = new Transform[lst.Count];
			lst.Keys.CopyTo(keys,0);
			List<Transform> keyList = new List<Transform>(keys);
			TransformAlphanumComparer comp = new TransformAlphanumComparer();
			keyList.Sort(comp);
			bool btn;
			foreach(Transform tr in keyList)
			{
				if(tr != null)
				{
					// поиск компонента контрола
					BaseControl ctrl = tr.gameObject.GetControl<BaseControl>();
					string pref;
					if(ctrl != null)
					{
						// A leading "*" marks objects that carry a BaseControl.
						pref = "*";
					}
					else
					{
						pref = string.Empty;
					}
					// кнопка объекта (выбранный выделяется)
					if(tr.gameObject == _selectedGO)
					{
						btn = GUILayout.Button(pref + tr.name, _guiFocusedButtonSkin.button);
					}
					else
					{
						btn = GUILayout.Button(pref + tr.name);
					}
					// использование выбранного имени
					if(btn)
					{
						name = tr.name;
						// The path builds up through the recursion, e.g. "Panel/Buttons/Play"; it
						// becomes the OwnerGO parameter.
						_selectedGOPath = path + tr.name;
						_selectedGO = tr.gameObject;
						if(_selectedGO != null)
						{
							// для подсветки ГО в окне
							GOBounds split = gameObject.Plug<GOBounds>();
							split.target = _selectedGO;
							split.cam = Scr.cam;
							split.tex = _frameTex;
						}
					}
					// есть дети
					if(lst[tr] != null)
					{
						GUILayout.BeginHorizontal();
						// The result of this button is ignored; it fills the left column of the
						// row so the children appear indented beside it.
						GUILayout.Button(">", GUILayout.ExpandHeight(true), GUILayout.Width(20));
						string resName = WriteGOList(lst[tr] as Hashtable, path + tr.name + "/");
						if(string.IsNullOrEmpty(name))
						{
							name = resName;
						}
						GUILayout.EndHorizontal();
						GUILayout.FlexibleSpace();
					}	
				}
			}
		}		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		return name;
	}
	
	///
	/// Запись списка имен шаблонов
	///
	private string WriteTemplatesList(string dir)
	{
		string res = string.Empty;
		GUILayout.BeginVertical();
		// One button per file in Templates/<dir>, captioned without the extension; the clicked
		// name is returned, or an empty string.
		string[] files = Directory.GetFiles(GetTemplatesPath(dir));
		string file;
		foreach(string str in files)
		{
			file = Path.GetFileNameWithoutExtension(str);
			if(GUILayout.Button(file))
			{
				res = file;
			}
		}
		GUILayout.EndVertical();	
		return res;
	}
	
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Отображение и работа с контролами ==
	
	///
	/// Запись кнопок контролов
	///
	private void ShowControls(Hashtable lst)
	{
		// Walks the whole tree. Only objects with a BaseControl get a name label and a ">" button
		// at their screen position, but the children of every object are visited.
		if(lst != null)
		{			
			foreach(Transform tr in lst.Keys)
			{
				if(tr != null)
				{
					// поиск компонента контрола
					BaseControl ctrl = tr.gameObject.GetControl<BaseControl>();
					if(ctrl != null)
					{
						// положение объекта в экранных координатах
						Vector3 pos = Camera.mainCamera.WorldToScreenPoint(tr.position);
						pos = new Vector3(pos.x, Screen.height - pos.y, pos.z);
						// место лейбла
						Rect labelRect = new Rect(pos.x+ctrButtonSize, pos.y-ctrButtonSize, 500, ctrLabelSize+4);
						GUI.Label(labelRect, ctrl.iName, _guiGOLabelsStyle);
						// место кнопки
						Rect buttRect = new Rect(pos.x, pos.y, ctrButtonSize, ctrButtonSize);
						// Toggles the selection: a new control is selected, and clicking the
						// selected one clears it, which closes the property window.
						if(GUI.Button(buttRect, ">"))
						{
							// смена выбранного контрола
							if(_selectedCtrl != ctrl)
							{
								_selectedCtrl = ctrl;
							}
							else
							{
								_selectedCtrl = null;
							}
						}
					}
					ShowControls(lst[tr] as Hashtable);
				}
			}
		}
	}
	
	///
	/// Окно параметров
	///
	void ControlWindow(int id)
	{
		_scrollGOList = GUILayout.BeginScrollView(_scrollGOList);
		GUILayout.EndScrollView();
	}		
	
	#endregion
	
	// ----------------------------------------------------------------------
	#region == Меню навигации ==
	
	///
	/// точка входа в список локаций и квик-меню
	///
	void ListWindow(int id)
	{
		// Grid of at most 20 rows of 10 buttons numbered "001" to maxLocNum. With 27 it draws rows
		// 1–10, 11–20 and 21–27, stopping once num passes the limit. A click stops drawing for
		// that event.
		int num = 1;
		int resNum = 0;
		GUILayout.BeginVertical();
		for(int j=0; j<20; j++)
		{
			GUILayout.BeginHorizontal();
			for(int i=0; i<10; i++)
			{
				if(GUILayout.Button(num.ToString("D3")))
				{
					resNum = num;
					break;
				}
				num++;
				if(num > maxLocNum)
				{
					break;
				}
			}
			GUILayout.EndHorizontal();
			if(resNum != 0)
			{
				break;
			}
			if(num > maxLocNum)
			{
				break;
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		// 998 and 999 are offered as fixed extra locations outside the numbered range.
		if(GUILayout.Button("998"))
		{
			resNum = 998;
		}
		if(GUILayout.Button("999"))
		{
			resNum = 999;
		}
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		// Each toggle starts from the registry value read this frame and writes back only when the
		// user changed it. Finish is stored as an int, 1 when finished and 0 otherwise.
		bool pressBake = Reg.Get<bool>("COMMON", "QuickCharge");
		quickCharge = GUILayout.Toggle(pressBake, "Hint quick charge when disabled cheats");
		int pressBak = Reg.Get<int>("PLAYER", "Finish");
		bool  press = pressBak > 0;
		finish = GUILayout.Toggle(press, "Current stage (SE/CE) finished");
		bool pressBakc = Reg.Get<bool>("PLAYER", "OpenExtras");
		bool  presss;
		presss = GUILayout.Toggle(pressBakc, "Current stage (SE/CE) opened");
		GUILayout.EndVertical();
		if(quickCharge != pressBake)
		{
			Reg.Set<bool>("COMMON", "QuickCharge", quickCharge);
		}
		if(finish != press)
		{
			pressBak = !finish ? 0 : 1;
			Reg.Set<int>("PLAYER", "Finish", pressBak);
		}
		if(pressBakc != presss)
		{
			Reg.Set<bool>("PLAYER", "OpenExtras", presss);
		}
		if(resNum != 0)
		{
			showWndList = false;
			showTemplateParams = false;
			showControlTemplates = false;
			// Jumps by location name, e.g. 7 gives "Loc_007", after closing the list and any open
			// template panels.
			Msg.Call("ShowWindow", LocName(resNum));
		}
	}
	#endregion		
	
	// ----------------------------------------------------------------------
	#region == Вспомогательные ==
	
	private string LocName(int num)
	{
		return "Loc_" + num.ToString("D3");
	}
	
	private static string GetTemplatesPath(string subDir)
	{
		// Template folders sit under Load/Templates in the application path.
		return PathUtils.GetAppPath() + "/Load/Templates/" + subDir;
	}
	
	private string GetTemplateFile(string subDir, string fileName)
	{
		return GetTemplatesPath(subDir) + "/" + fileName +".xml";
	}

	///
	/// Путь временного файла шаблона
	///
	/// <param name='fileName'>
	/// File name.
	/// </param>
	private string GetTempFile(string fileName)
	{
		// Temp files go to an Edit folder under the player path, which is created on first use.
		string path = Plr.path + "/Edit";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		return path + "/" + fileName +".xml";
	}
	
	static string FirstUpper(string cap)
	{
		// Expects a non-empty string, since Substring(0, 1) fails on an empty one; "a" gives "A"
		// and "play" gives "Play".
		return cap.Substring(0, 1).ToUpper() + ((cap.Length > 1 ? cap.Substring(1) : string.Empty));
	}

	void ApplyParams(string templateFile, string tempName)
	{
		// A missing template only logs a warning, and _tempFile keeps its previous path.
		if(!File.Exists(templateFile))
		{
			if(Stat.isDebug)
			{
				Debug.LogWarning("File not found: " + templateFile);
			}
			return;
		}
		string[] lines = File.ReadAllLines(templateFile);
		for(int i=0; i<lines.Length; i++)
		{
			// Placeholders are substituted line by line, so a placeholder split across two lines
			// is not replaced.
			lines[i] = ReplaceParams(lines[i]);
		}
		_tempFile = GetTempFile(tempName);
		File.WriteAllLines(_tempFile, lines);	
	}
	
	///
	/// Применение параметров
	///
	private string ReplaceParams(string line)
	{
		string res = line;
		string iLine;
		bool vBool;
		Hashtable locParam;
		string locType;
		// Replaces every occurrence of each placeholder key with its value. The keys are visited
		// in Hashtable order, so whether a substituted value that contains another key also gets
		// expanded depends on that order.
		foreach(string key in _params.Keys)
		{
			locParam = _params[key] as Hashtable;
			if(locParam != null)
			{
				locType = locParam["type"] as string;
				switch(locType)
				{
				// переменная типа Bool
				case "bool":
					vBool = (bool)locParam["value"];
					if(vBool)
					{
						// bool values are written as lower-case "true" or "false".
						iLine = "true";
					}
					else
					{
						iLine = "false";
					}
					break;
				// все остальное
				default:
					iLine = locParam["value"] as string;
					if(iLine == null)
					{
						// A null value (non-bool types) removes the placeholder instead of leaving
						// it in the text.
						iLine = string.Empty;
					}
					break;
				}
				res = res.Replace(key, iLine);
			}
		}
		return res;
	}
	
	#endregion	
	
	// ----------------------------------------------------------------------
	#region == Обработчики действий из механики ==
	
	///
	/// Обработчик для типа окон
	///
	void CallbackWnd()
	{
		string configPath = PList.Url("Controls/" + _locName);
		// Refuses to overwrite an existing window config; the new config is just the filled-in
		// template copied to Controls/<location>.
		if(File.Exists(configPath))
		{
			if(Stat.isDebug)
			{
				Debug.LogWarning("Window config exists: " + configPath);
			}
			return;
		}
		showWndTypeButton = false;
		showWindowTemplates = false;
		File.Copy(_tempFile, configPath);
		if(Stat.isDebug)
		{
			Debug.Log("Created config file: " + configPath);
		}
		// Tells the window to reload now that its config file has been created.
		Msg.Call("WindowReset");
	}
	
	///
	/// Обработчик для типа контролов
	///
	void CallbackCtrl()
	{
		string configPath = PList.Url("Controls/" + _locName);
		// Controls can only be merged into a window that already has a config file.
		if(!File.Exists(configPath))
		{
			if(Stat.isDebug)
			{
				Debug.LogWarning("Window config not exists: " + configPath);
			}
			return;
		}
		showControlTemplates = false;
		showMenu = false;
		Hashtable winConfig = new Hashtable();
		string error = PList.Load(configPath, winConfig);
		if(error != string.Empty)
		{
			if(Stat.isDebug)
			{
				Debug.LogWarning("Window config not loaded: " + error);
			}
			return;
		}
		
		Hashtable tempConfig = new Hashtable();
		error = PList.Load(_tempFile, tempConfig);
		if(error != string.Empty)
		{
			if(Stat.isDebug)
			{
				Debug.LogWarning("Template not loaded: " + error);
			}
			return;
		}

		// Creates the InterfaceControls table if the config lacks one, so the merge below always
		// has a target.
		Hashtable controls = winConfig["InterfaceControls"] as Hashtable;
		if(controls == null)
		{
			controls = new Hashtable();
			winConfig.AddEx("InterfaceControls", controls);
		}
		// слияние шаблонов контролов с шаблоном
		foreach(string key in tempConfig.Keys)
		{
			if(controls.Contains(key))
			{
				if(Stat.isDebug)
				{
					Debug.LogWarning("Control " + key + " already exists. Replaced!");
				}
			}
			// Every top-level entry of the generated file becomes a control entry; an entry with
			// an existing name is replaced, which is logged as a warning.
			controls.AddEx(key, tempConfig[key]);
		}	
		error = PList.Save(configPath, winConfig, false);
		if(error != string.Empty)
		{
			if(Stat.isDebug)
			{
				Debug.LogError("Error saving window " + _locName + ": " + error);
			}
			return;
		}
		else
		{
			if(Stat.isDebug)
			{
				Debug.Log("Saved config file: " + configPath);
			}			
		}
		
		// The window reloads only after a successful save; on a save error the method returns
		// before this.
		Msg.Call("WindowReset");
	}
	
	#endregion
}
