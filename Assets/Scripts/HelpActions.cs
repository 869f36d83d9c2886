/*
 * Pages through help text using two text objects that crossfade. Each page change writes the text
 * of "Page<n>", looked up under the window's name, into the hidden object. It then fades the
 * visible object out and the other one in over _changeTime. Next and previous wrap around between
 * 1 and _pageNumber. SetFromConfig reads CurrentPage and PageNumber from the Saved config hash,
 * storing the defaults when they are absent, and shows that page.
 */
using UnityEngine;
using System.Collections;
using ObteRia;
// Available Actions: 
//      No direct actions

public class HelpActions : MonoBehaviour {

	private BaseWindowControl _windowControl;
    private GameObject[] _textPages;
    /// <summary>
    /// Index (0 or 1) of the text object that is currently visible.
    /// </summary>
    private int _currentObj;
    private int _currentPage = 1;
    private int _pageNumber = 8;
    private float _changeTime = 0.5f;
	
	#region Subscribes to Message events

	void OnEnable() {
        Msg.AddListener(gameObject, "NextPage", NextPage);
        Msg.AddListener(gameObject, "PrevPage", PrevPage);
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	void OnDisable() {
        Msg.RemoveListener(gameObject, "NextPage", NextPage);
        Msg.RemoveListener(gameObject, "PrevPage", PrevPage);
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	
	#endregion Subscribes to Message events

	public void Awake() {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();
        _textPages = new GameObject[2];
        _textPages[0] = BaseControl.FindChildGO(gameObject, "Helpers/textPage1", true);
        _textPages[1] = BaseControl.FindChildGO(gameObject, "Helpers/textPage2", true);
		// Both start hidden; since _currentObj starts at 0, the first ChangePage fills and fades
		// in textPage2.
		Sprt.FadeShow(_textPages[0], false, 1f, 0, false, true);
		Sprt.FadeShow(_textPages[1], false, 1f, 0, false, true);
	}

    private void ChangePage( ) {
        string currKeyName = "Page" + _currentPage.ToString();
        string newText = Reg.GetText(_windowControl.iName, currKeyName);
        int changeTo = 0;
        // The target is always the other object: visible 0 writes to 1, visible 1 writes to 0.
        if (_currentObj == 0) {
            changeTo = 1;
        }
        _textPages[changeTo].SpriteTextSet(newText);
        _textPages[changeTo].SpriteTextRebuildSize();
		Sprt.FadeShow(_textPages[_currentObj], false, 1f, _changeTime, false, true);
		Sprt.FadeShow(_textPages[changeTo], true, 1f, _changeTime, false, true);
        _currentObj = changeTo;
    }

    private void NextPage(object paramHash) {
        _currentPage++;
        // With 8 pages, Next from page 8 goes to 1, and Prev from page 1 goes back to 8.
        if (_currentPage > _pageNumber) {
            _currentPage = 1;
        }
        ChangePage();
    }

    private void PrevPage(object paramHash) {
        _currentPage--;
        if (_currentPage < 1) {
            _currentPage = _pageNumber;
        }
        ChangePage();
    }

	// загрузка состояния окна из конфига
	private void SetFromConfig(object paramHash) {
		// Если нет сохраненных настроек, создаем хэш в iConfig
		if ( !_windowControl.iConfig.Contains("Saved") ) {
			_windowControl.iConfig.Add("Saved", new Hashtable());
		}
		Hashtable hash = _windowControl.iConfig["Saved"] as Hashtable;
        // A Saved entry that is not a Hashtable is replaced with an empty one.
        if ( hash == null ) {
            hash = new Hashtable();
            _windowControl.iConfig["Saved"] = hash;
        }
        
		if ( !hash.Contains("CurrentPage") ) {
            hash.Add("CurrentPage", _currentPage);
		}
        // The saved values are cast to int, so they must be stored as integers. The first call
        // stores the defaults, page 1 and 8 pages.
        _currentPage = (int)hash["CurrentPage"];

        if ( !hash.Contains("PageNumber") ) {
            hash.Add("PageNumber", _pageNumber);
        }
        _pageNumber = (int)hash["PageNumber"];

        ChangePage();
	}
}
