/*
 * Drives an extras window that pages through concept art, wallpaper and screensaver previews, lets
 * the player pick a music track, and copies or applies the chosen item. Window messages registered
 * in OnEnable arrive as Hashtables. Prev, Next and Save read a section name from them and start
 * the matching coroutine by name, while ChipMouseUp routes button clicks. Each image section keeps
 * a 1-based current index plus two dictionaries keyed by that index: one for loaded textures and
 * one for load state. After every page turn only the current item and its wrap-around neighbours
 * stay in memory. CheckExtrasFlags reads unlock values from Reg, and CheckButtonByFlags later uses
 * them to open either the target window or a locked notice.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

public class ExtrasActions : MonoBehaviour
{
  /// <summary>
  /// Prepended to the absolute on-disk path to build the URL the loader fetches; File.Exists is
  /// always checked on the path without it.
  /// </summary>
  private const string prefix = "file:///";
  /// <summary>
  /// Subfolder under PathUtils.GetAppPath() that holds every extras source file; all source paths
  /// below start with it.
  /// </summary>
  private const string relative = "/Load/Extras/";
  /// <summary>
  /// File name stems that get a two-digit index and an extension appended, so concept art item 3 is
  /// ConceptArt-03.jpg at full size and ConceptArt-PW-03.jpg as the preview shown in the window.
  /// </summary>
  private const string nameConceptArt = "ConceptArt-";
  private const string nameConceptArtPreview = "ConceptArt-PW-";
  private const string nameWallpapersPreview = "Wallpaper-PW-";
  /// <summary>
  /// SaveWallpapers picks one of these two stems from the desktop aspect ratio.
  /// </summary>
  private const string nameWallpapers16x9 = "Wallpaper-1920x1080-";
  private const string nameWallpapers4x3 = "Wallpaper-1280x960-";
  
  /// <summary>
  /// Both are built from Reg.GetGame() when the component is constructed and make up the
  /// destination: a game name G gives myDocs + "/G/G - " followed by the file name.
  /// </summary>
  private string game = "/" + ObteRia.Reg.GetGame() + "/";
  private string gamePrefix = ObteRia.Reg.GetGame() + " - ";
  /// <summary>
  /// Set in Awake; this is the base folder for every copy made by the Save coroutines.
  /// </summary>
  private string myDocs ;
  /// <summary>
  /// Filled by CheckExtrasFlags from the same Reg keys; the SE pair is read before Plr.SetCE(true)
  /// and the CE pair after it.
  /// </summary>
  public bool openExtrasSE = false;
  public bool openExtrasCE = false;
  public int finishSE = 0;
  public int finishCE = 0;
  /// <summary>
  /// When true, CheckButtonByFlags shows the LockedCE window for every button it handles, whatever
  /// the other flags say.
  /// </summary>
  public bool limit  = false;
  public static bool loadedSEFlags = false;
  
  private WindowMgr _windowMgr;
  private BaseWindowControl _windowControl;
  private BaseMasterInterfaceControl _textCE;
  private BaseMasterInterfaceControl _playCE;
  
  /// <summary>
  /// Concept art state: curConceptArt runs from 1 to _maxConceptArt and wraps. texConceptArt holds
  /// loaded preview textures. In loadConceptArt, having a key means a load was requested, and a
  /// true value means the texture is ready.
  /// </summary>
  private BaseMasterInterfaceControl _planeConceptArt;
  /// <summary>
  /// Serialized so a starting index can be set in the inspector; SetFromConfig may overwrite it.
  /// </summary>
  [SerializeField]
  private int curConceptArt = 1;
  private int _maxConceptArt = 10;
  private BaseMasterInterfaceControl _textConceptArt;
  private string dirConceptArt = "ConceptArt/";
  private Dictionary<int, Texture2D> texConceptArt = new Dictionary<int, Texture2D>();
  private Dictionary<int, bool> loadConceptArt = new Dictionary<int, bool>();
  
  /// <summary>
  /// Wallpapers follow the same index and dictionary pattern as concept art, with 8 items.
  /// </summary>
  private BaseMasterInterfaceControl _planeWallpapers;
  [SerializeField]
  private int curWallpapers = 1;
  private int _maxWallpapers = 8;
  private BaseMasterInterfaceControl _textWallpapers;
  private string dirWallpapers = "Wallpapers/";
  private Dictionary<int, Texture2D> texWallpapers = new Dictionary<int, Texture2D>();
  private Dictionary<int, bool> loadWallpapers = new Dictionary<int, bool>();
  
  /// <summary>
  /// Screensavers are found by name rather than by number: index n maps to nameScreensavers[n-1].
  /// For that reason _maxScreensavers has to equal the array's length of 3.
  /// </summary>
  private BaseMasterInterfaceControl _planeScreensavers;
  [SerializeField]
  private int curScreensavers = 1;
  private int _maxScreensavers = 3;
  private string[] nameScreensavers =
  {"Collector", "Crossway", "Street"};
  private BaseMasterInterfaceControl _textScreensavers;
  private string dirScreensavers = "Screensavers/";
  private Dictionary<int, Texture2D> texScreensavers = new Dictionary<int, Texture2D>();
  private Dictionary<int, bool> loadScreensavers = new Dictionary<int, bool>();
  
  /// <summary>
  /// A 1-based index into nameMusic, set by clicking an MBord chip; Prev and Next leave it
  /// unchanged.
  /// </summary>
  [SerializeField]
  private int curMusic = 1;
  private string[] nameMusic =
  {"Abduction", "Creepy Sleepy", "Fallen City", "Fear and Chaos", "Nest of Death"};
  private string dirMusic = "Music/";
  
  /// <summary>
  /// Paired by position with _ctrlMG: control MGn is unlocked when _locMG[n-1] appears in the
  /// player's Minigames list. Both hold 20 entries.
  /// </summary>
  readonly string[] _locMG = {"Loc_002", "Loc_007", "Loc_012", "Loc_015", "Loc_019",
                              "Loc_025", "Loc_028", "Loc_030", "Loc_035", "Loc_040",
                              "Loc_042", "Loc_043", "Loc_049", "Loc_053", "Loc_056",
                              "Loc_057", "Loc_103", "Loc_111", "Loc_112", "Loc_116"};
  private ExtrasInterfaceControl[] _ctrlMG;
  private ArrayList _enabledMG;
  
  /// <summary>
  /// Listeners are keyed to this gameObject and removed in the same set in OnDisable, so messages
  /// are handled only while the component is enabled.
  /// </summary>
  private void OnEnable()
  {
    Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
    Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
    Msg.AddListener(gameObject, "Next", Next);
    Msg.AddListener(gameObject, "Prev", Prev);
    Msg.AddListener(gameObject, "Save", Save);
    
    Msg.AddListener(gameObject, "CheckExtrasFlags", CheckExtrasFlags);
  }

  private void OnDisable()
  {
    Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
    Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
    Msg.RemoveListener(gameObject, "Next", Next);
    Msg.RemoveListener(gameObject, "Prev", Prev);
    Msg.RemoveListener(gameObject, "Save", Save);
    
    Msg.RemoveListener(gameObject, "CheckExtrasFlags", CheckExtrasFlags);
  }

  /// <summary>
  /// Looks up every control by name once; later methods use these fields directly.
  /// </summary>
  public void Awake()
  {
    _windowMgr = WindowMgr.GetInstance();
    _windowControl = gameObject.GetComponent<BaseWindowControl>();
    
    myDocs = System.Environment.
              GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
    // On macOS a Documents subfolder is appended to the path that GetFolderPath returns, and all
    // saved extras go under the result.
    if (Application.platform == RuntimePlatform.OSXPlayer ||
        Application.platform == RuntimePlatform.OSXEditor)
    {
      myDocs += "/Documents";
    }
    
    _planeConceptArt = (BaseMasterInterfaceControl)_windowControl.
                                      GetInterfaceControl("ConceptArtPlane");
    // Each preview plane gets the transparent material from Resources, so the Set coroutines only
    // swap its mainTexture later.
    _planeConceptArt.renderer.material = Resources.Load("Materials/SimpleTransparent")
                                                          as Material;
    _textConceptArt = (BaseMasterInterfaceControl)_windowControl.
                                      GetInterfaceControl("ConceptArtSetText");
    _planeWallpapers = (BaseMasterInterfaceControl)_windowControl.
                                        GetInterfaceControl("WallpapersPlane");
    _planeWallpapers.renderer.material= Resources.Load("Materials/SimpleTransparent")
                                                          as Material;
    _textWallpapers = (BaseMasterInterfaceControl)_windowControl.
                                      GetInterfaceControl("WallpapersSetText");
    _planeScreensavers = (BaseMasterInterfaceControl)_windowControl.
                                          GetInterfaceControl("ScreensaversPlane");
    _planeScreensavers.renderer.material = Resources.Load("Materials/SimpleTransparent")
                                                          as Material;
    _textScreensavers = (BaseMasterInterfaceControl)_windowControl.
                                        GetInterfaceControl("ScreensaversSetText");
    _textCE = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("CEText");
    _playCE = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Play");
    
     // Controls named MG1 to MG20 fill indexes 0 to 19, the same positions as _locMG.
     _ctrlMG = new ExtrasInterfaceControl[20];
    for (int i = 0; i < _ctrlMG.Length; i++)
    {
      _ctrlMG[i] = (ExtrasInterfaceControl)_windowControl.
                        GetInterfaceControl("MG" + (i + 1).ToString());
    }
    
    loadedSEFlags = false;
  }
  
  /// <summary>
  /// Restores each section's selected index from the window config's Saved table; missing keys keep
  /// their current values. Values are unboxed with (int), so they must be stored as ints. No
  /// texture is loaded here.
  /// </summary>
  private void SetFromConfig(object paramHash)
  {
    if (_windowControl.iConfig.Contains("Saved"))
    {
      Hashtable saved = _windowControl.iConfig["Saved"] as Hashtable;
      if (saved.Contains("ConceptArt"))
      {
        curConceptArt = (int)saved["ConceptArt"];
      }
      if (saved.Contains("Wallpapers"))
      {
        curWallpapers = (int)saved["Wallpapers"];
      }
      if (saved.Contains("Screensavers"))
      {
        curScreensavers = (int)saved["Screensavers"];
      }
      if (saved.Contains("Music"))
      {
        curMusic = (int)saved["Music"];
      }
    }
  }
  
  private void CheckExtrasFlags(object paramHash)
  {
    // CE mode is switched off before the SE values are read and switched on before the CE values
    // are read. It stays on until the Close button turns it off.
    if (Plr.inCE)
    {
      Plr.SetCE(false);
    }
    
    finishSE = Reg.Get<int>("PLAYER", "Finish");
    openExtrasSE = false;
    if (Reg.Cont("PLAYER", "OpenExtras"))
    {
      openExtrasSE = Reg.Get<bool>("PLAYER", "OpenExtras");
    }
    
    // A missing Minigames entry becomes an empty list, which locks all 20 minigame controls below.
    _enabledMG = Reg.Get<ArrayList>("PLAYER", "Minigames");
    if (_enabledMG == null)
    {
      _enabledMG = new ArrayList();
    }
    
    Plr.SetCE(true);
    
    openExtrasCE = false;
    if (Reg.Cont("PLAYER", "OpenExtras"))
    {
      openExtrasCE = Reg.Get<bool>("PLAYER", "OpenExtras");
    }
    finishCE = Reg.Get<int>("PLAYER", "Finish");
    
    if (Stat.isDebug)
    {
      Debug.Log("Show Extras. OpenExtrasSE: " + openExtrasSE +
                           ", OpenExtrasCE: " + openExtrasCE +
                           ", FinishSE: "     + finishSE     +
                           ", FinishCE: "     + finishCE);
    }
    
    // Read from SETTINGS rather than PLAYER; CheckButtonByFlags checks it before any other flag.
    limit = Reg.Get<bool>("SETTINGS", "Limit");
    
    // Runs after SetCE(true), so GetGameplayEnter reads Reg in that state.
    PreparePlayTransition();
    // The CE text changes only when the Play control is enabled, and openExtrasSE picks which
    // argument set is used.
    if (_playCE.interfaceEnabled)
    {
      if (openExtrasSE)
      {
        _textCE.ChangeEnabled(false, false, false, true, false);
      }
      else
      {
        _textCE.ChangeEnabled(true, true, false, true, false);
      }
    }
    
    // Rebuilds the lock state of every minigame control each time the flags are checked, so
    // removing an entry from Minigames locks its control again.
    for (int i = 0; i < _locMG.Length; i++)
    {
      if (_enabledMG.Contains(_locMG[i]))
      {
        _ctrlMG[i].SetLocked(false);
      }
      else
      {
        _ctrlMG[i].SetLocked(true);
      }
    }
  }
  
  /// <summary>
  /// Expects a Hashtable holding a Pairs Hashtable whose name entry picks the section. If any level
  /// is missing, debug builds log it and the call returns. Music has no paging, so it is accepted
  /// and does nothing.
  /// </summary>
  private void Prev(object paramHash)
  {
    Hashtable bag = paramHash as Hashtable;
    if (bag == null)
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash in Prev in window Extras is null!");
      }
      
      return;
    }
    
    Hashtable pairs = bag["Pairs"] as Hashtable;
    if (pairs == null)
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash[Pairs] in Prev in window Extras is null!");
      }
      
      return;
    }
    
    string toImg = pairs["name"] as string;
    if (String.IsNullOrEmpty(toImg))
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash[Pairs][name] in Prev in window Extras is null!");
      }
      
      return;
    }
    
    switch (toImg)
    {
      case "ConceptArt":
        StartCoroutine("PrevConceptArt");
        break;
      case "Wallpapers":
        StartCoroutine("PrevWallpapers");
        break;
      case "Screensavers":
        StartCoroutine("PrevScreensavers");
        break;
      case "Music":
        break;
    }
  }

  /// <summary>
  /// Uses the same message shape and checks as Prev but steps the section forward.
  /// </summary>
  private void Next(object paramHash)
  {
    Hashtable bag = paramHash as Hashtable;
    if (bag == null)
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash in Next in window Extras is null!");
      }
      
      return;
    }
    
    Hashtable pairs = bag["Pairs"] as Hashtable;
    if (pairs == null)
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash[Pairs] in Next in window Extras is null!");
      }
      
      return;
    }
    
    string toImg = pairs["name"] as string;
    if (String.IsNullOrEmpty(toImg))
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash[Pairs][name] in Next in window Extras is null!");
      }
      
      return;
    }
    
    switch (toImg)
    {
      case "ConceptArt":
        StartCoroutine("NextConceptArt");
        break;
      case "Wallpapers":
        StartCoroutine("NextWallpapers");
        break;
      case "Screensavers":
        StartCoroutine("NextScreensavers");
        break;
      case "Music":
        break;
    }
  }
  
  /// <summary>
  /// Uses the same checks as Prev. Every section, Music included, starts its Save coroutine, which
  /// uses the current index at the moment it runs.
  /// </summary>
  private void Save(object paramHash)
  {
    Hashtable bag = paramHash as Hashtable;
    if (bag == null)
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash in Save in window Extras is null!");
      }
      
      return;
    }
    
    Hashtable pairs = bag["Pairs"] as Hashtable;
    if (pairs == null)
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash[Pairs] in Save in window Extras is null!");
      }
      
      return;
    }
    
    string toImg = pairs["name"] as string;
    if (String.IsNullOrEmpty(toImg))
    {
      if (Stat.isDebug)
      {
        Debug.LogWarning("paramHash[Pairs][name] in Save in window Extras is null!");
      }
      
      return;
    }
    
    switch (toImg)
    {
      case "ConceptArt":
        StartCoroutine("SaveConceptArt");
        break;
      case "Wallpapers":
        StartCoroutine("SaveWallpapers");
        break;
      case "Screensavers":
        StartCoroutine("SaveScreensavers");
        break;
      case "Music":
        StartCoroutine("SaveMusic");
        break;
    }
  }

  private void ChipMouseUp(object paramHash)
  {
    Hashtable hash = paramHash as Hashtable;
    if (hash == null)
    {
       return;
    }
    
    // An absent Sender entry gives null, and casting null succeeds, so the click is simply
    // ignored.
    BaseControl sender = (BaseControl)hash["Sender"];
    if (sender == null)
    {
      return;
    }
    
    // Chips named MBord plus a number pick the track: MBord3 sets curMusic to 3, which SaveMusic
    // reads as nameMusic[2], "Fallen City". If the suffix is not a number, Convert.ToInt32 throws.
    if (sender.iName.StartsWith("MBord"))
    {
      string curStr = sender.iName.Replace("MBord", string.Empty);
      curMusic = Convert.ToInt32(curStr);
    }
    else
    {
      switch (sender.iName)
      {
        case "Close":
          Plr.SetCE(false);
          break;
        case "ConceptArt":
          // Passing false skips the fade on the counter text, so the current item shows without
          // animation.
          StartCoroutine("SetConceptArt", false);
          break;
        case "Screensavers":
          StartCoroutine("SetScreensavers", false);
          break;
        case "Wallpapers":
          StartCoroutine("SetWallpapers", false);
          break;
        case "Minigames":
          break;
        // Repeats the CE text update from CheckExtrasFlags, without the check on the Play control.
        case "Gameplay":
          if (openExtrasSE)
          {
            _textCE.ChangeEnabled(false, false, false, true, false);
          }
          else
          {
            _textCE.ChangeEnabled(true, true, false, true, false);
          }
          break;
        default:
          // Every other name, including Play and the ...Set buttons, goes through the unlock
          // checks.
          CheckButtonByFlags(sender.iName);
          break;
      }
    }
  }

  /// <summary>
  /// Decision order: if limit is set or openExtrasSE is false, LockedCE opens. Otherwise Play opens
  /// the gameplay entry window. Any other button opens its confirm window if openExtrasCE is true
  /// and LockedCESave if it is not. Names that match no confirm window do nothing.
  /// </summary>
  private void CheckButtonByFlags(string senderName)
  {
    if (Stat.isDebug)
    {
      Debug.LogWarning("CheckButtonByFlags. Sender = " + senderName);
    }

    if (!limit)
    {
      if (openExtrasSE)
      {
        if (senderName == "Play")
        {
          string Goto = GetGameplayEnter();
          _windowMgr.Show(Goto, false);
        }
        else if (openExtrasCE)
        {
          if (senderName == "ConceptArtSet" )
          {
            _windowMgr.Show("ConfirmConceptArt", false);
          }
          if (senderName == "MusicSet" )
          {
            _windowMgr.Show("ConfirmMusic", false);
          }
          if (senderName == "ScreensaversSet" )
          {
            _windowMgr.Show("ConfirmScreensavers", false);
          }
          if (senderName == "WallpapersSet")
          {
            _windowMgr.Show("ConfirmWallpapers", false);
          }
        }
        else
        {
          _windowMgr.Show("LockedCESave", false);
        }
      }
      else
      {
        _windowMgr.Show("LockedCE", false);
      }
    }
    else
    {
      _windowMgr.Show("LockedCE", false);
    }
  }
  
  /// <summary>
  /// FirstRun true leads to Difficulty. Otherwise a Finish value of 1 leads to ConfirmReplayCE, and
  /// any other value returns the LastWindow string stored in Reg.
  /// </summary>
  private static string GetGameplayEnter()
  {
    string Goto;
    bool firstRun = Reg.Get<bool>("PLAYER", "FirstRun");
    int curFin = Reg.Get<int>("PLAYER", "Finish");
    
    if( Stat.isDebug ) {
      Debug.Log("CE Fin: " + curFin + " FR:" + firstRun);
    }
    
    if (firstRun)
    {
      Goto = "Difficulty";
    }
    else
    {
      switch (curFin)
      {
        case 1:
          Goto = "ConfirmReplayCE"; 
          break;
        default:
          Goto = Reg.Get<string>("PLAYER","LastWindow");
          break;
      }
    }
    return Goto;
  }
  
  /// <summary>
  /// Prepares the window that Play will open ahead of time. After the first run, Console is
  /// prepared as well, through both the window's jump list and WindowMgr.
  /// </summary>
  private void PreparePlayTransition()
  {
    string goto_ = GetGameplayEnter();
    bool firstRun = Reg.Get<bool>("PLAYER", "FirstRun");
    
    if (firstRun)
    {
      _windowControl.AddJumpPrepare(goto_);
      WindowMgr.GetInstance().Prepare(goto_, false);
    }
    else
    {
      _windowControl.AddJumpPrepare(goto_);
      _windowControl.AddJumpPrepare("Console");
      WindowMgr.GetInstance().Prepare(goto_, false);
      WindowMgr.GetInstance().Prepare("Console", false);
    }
  }
  
////////////////////////////{ConceptArt}///////////////////////////
  private IEnumerator PrevConceptArt()
  {
    // Stepping back from 1 wraps to _maxConceptArt, which is 10.
    curConceptArt--;
    if (curConceptArt < 1)
    {
      curConceptArt = _maxConceptArt;
    }
    // Waits until the new item is shown before preloading neighbours, so the neighbour pass sees
    // the updated index.
    yield return StartCoroutine("SetConceptArt", true);
    
    StartCoroutine("LoadNeighborsConceptArt");
  }
  
  private IEnumerator NextConceptArt()
  {
    curConceptArt++;
    if (curConceptArt > _maxConceptArt)
    {
      curConceptArt = 1;
    }
    yield return StartCoroutine("SetConceptArt", true);
    StartCoroutine("LoadNeighborsConceptArt");
  }
  
  /// <summary>
  /// Shows "cur/max", for example "3/10", then checks once per frame until the current index is
  /// marked ready and puts its texture on the plane. A load that is already in flight is not
  /// started again, because key presence marks a request.
  /// </summary>
  private IEnumerator SetConceptArt(bool updText)
  {
    string _txt = curConceptArt.ToString() + "/" + _maxConceptArt.ToString();
    _textConceptArt.gameObject.SpriteTextSet(_txt);
    _textConceptArt.gameObject.SpriteTextRebuildSize();
    if (updText)
    {
      _textConceptArt.gameObject.FadeShow(true, 1f, 0.3f, false, true);
    }
    
    if (!loadConceptArt.ContainsKey(curConceptArt))
    {
      StartCoroutine("LoadConceptArt", curConceptArt);
    }
    while (!loadConceptArt[curConceptArt])
    {
      yield return null;
    }
    
    _planeConceptArt.gameObject.renderer.material.mainTexture = 
                                              texConceptArt[curConceptArt];
  }
  
  /// <summary>
  /// Keeps a window of three textures. With curConceptArt 1 and max 10, next is 2 and prev is 10;
  /// items 3 to 9 lose their flags and have their textures destroyed.
  /// </summary>
  private IEnumerator LoadNeighborsConceptArt()
  {
    int nextConceptArt = curConceptArt + 1;
    if (nextConceptArt > _maxConceptArt)
    {
      nextConceptArt = 1;
    }
    if (!loadConceptArt.ContainsKey(nextConceptArt))
    {
      // Each yield return waits for the previous load, so neighbours load one after another.
      yield return StartCoroutine("LoadConceptArt", nextConceptArt);
    }
    
    int prevConceptArt = curConceptArt - 1;
    if (prevConceptArt < 1)
    {
      prevConceptArt = _maxConceptArt;
    }
    if (!loadConceptArt.ContainsKey(prevConceptArt))
    {
      yield return StartCoroutine("LoadConceptArt", prevConceptArt);
    }
    
    // Eviction runs only after both neighbour loads finish, so it uses the index as it was when
    // this coroutine began.
    for (int i=1; i<=_maxConceptArt; i++)
    {
      if (i != curConceptArt && i != nextConceptArt && i != prevConceptArt)
      {
        if (loadConceptArt.ContainsKey(i))
        {
          loadConceptArt.Remove(i);
        }
        if (texConceptArt.ContainsKey(i))
        {
          Destroy(texConceptArt[i]);
          texConceptArt.Remove(i);
        }
      }
    }
  }
  
  /// <summary>
  /// Adds the key with false before loading, so other callers treat the item as requested. The flag
  /// becomes true only after a successful load; a missing file or a load error leaves it false.
  /// </summary>
  private IEnumerator LoadConceptArt(int num)
  {
    if (!loadConceptArt.ContainsKey(num))
    {
      loadConceptArt.Add(num, false);
      // D2 pads the index to two digits: 3 becomes "03.jpg" and 10 stays "10.jpg".
      string ext = num.ToString("D2")+".jpg";
      
      string realPath = PathUtils.GetAppPath() + relative + dirConceptArt
                    + Reg.GetLang() + @"/" + nameConceptArtPreview + ext;
      string wwwPath = prefix + realPath;
      
      if (File.Exists(realPath))
      {
        // LoadWWW is started as a nested coroutine and awaited; lp.err and lp.www are read only
        // after it completes.
        LoadParams lp = LoadParams.Create(wwwPath);
        yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
        if (lp.err == null)
        {          
          Texture2D tex = new Texture2D(1024, 512, TextureFormat.DXT1, false);
          lp.www.LoadImageIntoTexture(tex);
          
          texConceptArt.Add(num, tex);
          loadConceptArt[num] = true;
        }
        else if (Stat.isDebug)
        {
          Debug.Log("Error: " + lp.err + " loading from path: " + wwwPath);
        }
      }
    }
  }

  /// <summary>
  /// Copies the full-size image, not the preview, into the game's Documents folder, creating the
  /// folder if needed and overwriting any earlier copy.
  /// </summary>
  private IEnumerator SaveConceptArt()
  {
    string ext = curConceptArt.ToString("D2")+ ".jpg";
    string src = PathUtils.GetAppPath() + relative + dirConceptArt 
                    + Reg.GetLang() + @"/" + nameConceptArt + ext;
    string dst = myDocs + game + gamePrefix + nameConceptArt + ext;
    
    // The copy runs one frame after the Save message is handled.
    yield return null;
    if (File.Exists(src))
    {
      string dir = Path.GetDirectoryName(dst);
      if (!Directory.Exists(dir) )
      {
        Directory.CreateDirectory(dir);
      }
      
      File.Copy(src, dst, true);
    }
  }
  
/////////////////////////{Wallpapers}//////////////////////////
  private IEnumerator PrevWallpapers()
  {
    curWallpapers--;
    if (curWallpapers < 1)
    {
      curWallpapers = _maxWallpapers;
    }
    yield return StartCoroutine("SetWallpapers", true);
    
    StartCoroutine("LoadNeighborsWallpapers");
  }
  
  private IEnumerator NextWallpapers()
  {
    curWallpapers++;
    if (curWallpapers > _maxWallpapers)
    {
      curWallpapers = 1;
    }
    yield return StartCoroutine("SetWallpapers", true);
    StartCoroutine("LoadNeighborsWallpapers");
  }
  
  private IEnumerator SetWallpapers(bool updText)
  {
    string _txt = curWallpapers.ToString() + "/" + _maxWallpapers.ToString();
    _textWallpapers.gameObject.SpriteTextSet(_txt);
    _textWallpapers.gameObject.SpriteTextRebuildSize();
    if (updText)
    {
      _textWallpapers.gameObject.FadeShow(true, 1f, 0.3f, false, true);
    }
    
    if (!loadWallpapers.ContainsKey(curWallpapers))
    {
      StartCoroutine("LoadWallpapers", curWallpapers);
    }
    while (!loadWallpapers[curWallpapers])
    {
      yield return null;
    }
    
    _planeWallpapers.gameObject.renderer.material.mainTexture = 
                                              texWallpapers[curWallpapers];
  }
  
  private IEnumerator LoadNeighborsWallpapers()
  {
    int nextWallpapers = curWallpapers + 1;
    if (nextWallpapers > _maxWallpapers)
    {
      nextWallpapers = 1;
    }
    if (!loadWallpapers.ContainsKey(nextWallpapers))
    {
      yield return StartCoroutine("LoadWallpapers", nextWallpapers);
    }
    
    int prevWallpapers = curWallpapers - 1;
    if (prevWallpapers < 1)
    {
      prevWallpapers = _maxWallpapers;
    }
    if (!loadWallpapers.ContainsKey(prevWallpapers))
    {
      yield return StartCoroutine("LoadWallpapers", prevWallpapers);
    }
    
    for (int i=1; i<=_maxWallpapers; i++)
    {
      if (i != curWallpapers && i != nextWallpapers && i != prevWallpapers)
      {
        if (loadWallpapers.ContainsKey(i))
        {
          loadWallpapers.Remove(i);
        }
        if (texWallpapers.ContainsKey(i))
        {
          Destroy(texWallpapers[i]);
          texWallpapers.Remove(i);
        }
      }
    }
  }
  
  private IEnumerator LoadWallpapers(int num)
  {
    if (!loadWallpapers.ContainsKey(num))
    {
      loadWallpapers.Add(num, false);
      string ext = num.ToString("D2")+".jpg";
      
      string realPath = PathUtils.GetAppPath() + relative + dirWallpapers
                   + Reg.GetLang() + @"/" + nameWallpapersPreview + ext;
      string wwwPath = prefix + realPath;
      
      if (File.Exists(realPath))
      {
        LoadParams lp = LoadParams.Create(wwwPath);
        yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
        if (lp.err == null)
        {         
          Texture2D tex = new Texture2D(1024, 512, TextureFormat.DXT1, false);
          lp.www.LoadImageIntoTexture(tex);
          
          texWallpapers.Add(num, tex);
          loadWallpapers[num] = true;
        }
        else if (Stat.isDebug)
        {
          Debug.Log("Error: " + lp.err + " loading from path: " + wwwPath);
        }
      }
    }
  }
  
  private IEnumerator SaveWallpapers()
  {
    // Wallpaper sources are .bmp files, unlike the .jpg previews.
    string ext = curWallpapers.ToString("D2")+ ".bmp";
    
    Vector2 desk =  Scr.GetDesktopSize();
    // Width over height picks the source: a 1920x1080 desktop gives 1.78, above 1.5, so the
    // 1920x1080 file is used; 1280x1024 gives 1.25, so the 1280x960 file is used.
    float k = desk.x / desk.y;
    string res = nameWallpapers4x3;
    if ( k > 1.5f )
    {
      res = nameWallpapers16x9;
    }
    
    string src = PathUtils.GetAppPath() + relative + dirWallpapers 
                    + Reg.GetLang() + @"/" + res + ext;
    string dst = myDocs + game + gamePrefix + res + ext;
    
    if (Application.platform == RuntimePlatform.WindowsEditor ||
        Application.platform == RuntimePlatform.WindowsPlayer)
    {
      // On Windows, forward slashes in the destination are turned into backslashes before the path
      // is logged, copied to and passed to SetWallpaper.
      dst = dst.Replace('/', '\\');
    }
    
    if ( Stat.isDebug )
    {
      Debug.Log("dst: " + dst);
    }
    
    yield return null;
    if (File.Exists(src))
    {
      string dir = Path.GetDirectoryName(dst);
      if (!Directory.Exists(dir) )
      {
        Directory.CreateDirectory(dir);
      }
      
      File.Copy(src, dst, true);
      
      // Waits a frame after copying, then applies the copy in stretched style, but only if the
      // destination file exists.
      yield return null;
      if ( File.Exists(dst) )
      {
        WinAPI.SetWallpaper(dst, WinAPI.Style.Stretched);
      }
    }
  }
  
  private IEnumerator PrevScreensavers()
  {
    // Stepping back from 1 wraps to 3; with only three screensavers, the neighbour pass keeps all
    // of them loaded.
    curScreensavers--;
    if (curScreensavers < 1)
    {
      curScreensavers = _maxScreensavers;
    }
    yield return StartCoroutine("SetScreensavers", true);
    
    StartCoroutine("LoadNeighborsScreensavers");
  }
  
  private IEnumerator NextScreensavers()
  {
    curScreensavers++;
    if (curScreensavers > _maxScreensavers)
    {
      curScreensavers = 1;
    }
    yield return StartCoroutine("SetScreensavers", true);
    
    StartCoroutine("LoadNeighborsScreensavers");
  }
  
  private IEnumerator SetScreensavers(bool updText)
  {
    string _txt = curScreensavers.ToString() + "/" + _maxScreensavers.ToString();
    _textScreensavers.gameObject.SpriteTextSet(_txt);
    _textScreensavers.gameObject.SpriteTextRebuildSize();
    if (updText)
    {
      _textScreensavers.gameObject.FadeShow(true, 1f, 0.3f, false, true);
    }
    
    if (!loadScreensavers.ContainsKey(curScreensavers))
    {
      StartCoroutine("LoadScreensavers", curScreensavers);
    }
    while (!loadScreensavers[curScreensavers])
    {
      yield return null;
    }
    
    _planeScreensavers.gameObject.renderer.material.mainTexture = 
                                              texScreensavers[curScreensavers];
  }
  
  private IEnumerator LoadNeighborsScreensavers()
  {
    int nextScreensavers = curScreensavers + 1;
    if (nextScreensavers > _maxScreensavers)
    {
      nextScreensavers = 1;
    }
    if (!loadScreensavers.ContainsKey(nextScreensavers))
    {
      yield return StartCoroutine("LoadScreensavers", nextScreensavers);
    }
    
    int prevScreensavers = curScreensavers - 1;
    if (prevScreensavers < 1)
    {
      prevScreensavers = _maxScreensavers;
    }
    if (!loadScreensavers.ContainsKey(prevScreensavers))
    {
      yield return StartCoroutine("LoadScreensavers", prevScreensavers);
    }
    
    for (int i=1; i<=_maxScreensavers; i++)
    {
      if (i != curScreensavers && i != nextScreensavers && i != prevScreensavers)
      {
        if (loadScreensavers.ContainsKey(i))
        {
          loadScreensavers.Remove(i);
        }
        if (texScreensavers.ContainsKey(i))
        {
          Destroy(texScreensavers[i]);
          texScreensavers.Remove(i);
        }
      }
    }
  }
  
  /// <summary>
  /// Unlike the other sections, the path has no language folder and is built from the name array:
  /// index 2 reads Crossway.jpg.
  /// </summary>
  private IEnumerator LoadScreensavers(int num)
  {
    if (!loadScreensavers.ContainsKey(num))
    {
      loadScreensavers.Add(num, false);
      
      string realPath = PathUtils.GetAppPath() + relative + 
                       dirScreensavers + nameScreensavers[num-1] + ".jpg";
      string wwwPath = prefix + realPath;
      
      if (File.Exists(realPath))
      {
        LoadParams lp = LoadParams.Create(wwwPath);
        yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
        if (lp.err == null)
        {          
          Texture2D tex = new Texture2D(1024, 512, TextureFormat.DXT1, false);
          lp.www.LoadImageIntoTexture(tex);
          
          texScreensavers.Add(num, tex);
          loadScreensavers[num] = true;
        }
        else if (Stat.isDebug)
        {
          Debug.Log("Error: " + lp.err + " loading from path: " + wwwPath);
        }
      }
    }
  }
  
  /// <summary>
  /// Nothing is copied here. The matching .exe in the extras folder is passed to
  /// Application.OpenURL, so index 1 opens Collector.exe.
  /// </summary>
  private IEnumerator SaveScreensavers()
  {
    string ext = nameScreensavers[curScreensavers-1] + ".exe";
    string src = PathUtils.GetAppPath() + relative + dirScreensavers + ext;
    
    yield return null;
    if (File.Exists(src))
    {
      Application.OpenURL(src);
    }
  }
  
  /// <summary>
  /// Uses .wma on Windows and .mp3 on macOS; curMusic 2 on Windows copies "Creepy Sleepy.wma" to
  /// myDocs/G/G - Creepy Sleepy.wma. On any other platform ext stays empty, src names the Music
  /// folder itself, and File.Exists returns false for a folder, so nothing is copied.
  /// </summary>
  private IEnumerator SaveMusic()
  {
    string ext = string.Empty;
    if (Application.platform == RuntimePlatform.WindowsPlayer ||
        Application.platform == RuntimePlatform.WindowsEditor)
    {
      ext = nameMusic[curMusic-1] + ".wma";
    }
    if (Application.platform == RuntimePlatform.OSXEditor ||
        Application.platform == RuntimePlatform.OSXPlayer)
    {
      ext = nameMusic[curMusic-1] + ".mp3";
    }
    
    string src = PathUtils.GetAppPath() + relative + dirMusic + ext;
    string dst = myDocs + game + gamePrefix + ext;
    
    yield return null;
    if (File.Exists(src))
    {
      string dir = Path.GetDirectoryName(dst);
      if (!Directory.Exists(dir) )
      {
        Directory.CreateDirectory(dir);
      }
      
      File.Copy(src, dst, true);
    }
  }
}
