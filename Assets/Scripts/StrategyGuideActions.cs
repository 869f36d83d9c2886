/*
 * Drives a paged picture guide inside a mini-game window. Page 0 is a home screen of chapter
 * buttons, and pages 1..pageColsMax each show their pictures on four planes, along with a
 * localized title and text. Chip clicks and the Next and Prev messages change curPage and start
 * the SetPage coroutine, which fades out the old content, fills the planes and then preloads the
 * neighbouring pages. Pictures are numbered globally by summing the per-page counts in pageCols.
 * They are loaded from Resources on demand and cached in texPict, with loadPict marking loads that
 * have started or finished. DoSetFromConfig supplies pageCols and chapterNumRef, so it has to run
 * before any page is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class StrategyGuideActions : MGActions
{
	private const string prefix = "file:///";
	
	private const string relative = "/Load/Extras/";
	
	/// <summary>
	/// Resources folder for pictures; each file is named by its global picture number padded to
	/// three digits, so picture 7 loads "Guide/007".
	/// </summary>
	[SerializeField]
	private string dirGuide = "Guide";
		
	/// <summary>
	/// The ten home buttons are named HomeChapter1..HomeChapter10, and ChipMouseUp parses the
	/// number after this prefix; ShowPageTitle also uses it to build localized title keys.
	/// </summary>
	[SerializeField]
	private const string prefChapter = "HomeChapter";
	
	/// <summary>
	/// The planes are named Plane1..Plane4, and ChipMouseUp turns "Plane3" into plane index 2.
	/// </summary>
	[SerializeField]
	private const string prefPlane = "Plane";	
		
	[SerializeField]
	private const string prefHomeBack = "HomeBack";
	
	[SerializeField]
	private const string prefHome = "Home";
	
	[SerializeField]
	private const string nameSect = "StrategyGuide";
		
	/// <summary>
	/// Index into chapterNumRef that caps the guide when the "Limit" setting is on: if
	/// chapterNumRef[4] is 20, the last reachable page is 19.
	/// </summary>
	[SerializeField]
	private int chapterDemoMax = 4; 
	
	/// <summary>
	/// 0 means the home screen; 1..pageColsMax are content pages.
	/// </summary>
	[SerializeField]
	private int curPage = 0;
	
	/// <summary>
	/// Page that HomeBack returns to; 0 means there is none, and ShowChapters then disables
	/// HomeBack.
	/// </summary>
	[SerializeField]
	private int prevPage = 0;
	
	[SerializeField]
	private int pageColsMax = 0;
	
	[SerializeField]
	private int curChapter = 0;
	
	/// <summary>
	/// Number of pictures on the current page, taken from pageCols[curPage]; both HideContent and
	/// ShowPagePicts loop over it.
	/// </summary>
	[SerializeField]
	private int curPageCols = 0;
	
	[SerializeField]
	private string pageNumText;
	
	[SerializeField]
	private int pictHi = 0;
	
	[SerializeField]
	private int pictLow = 0;
	
	/// <summary>
	/// Set while SetPage fills a content page, so a second SetPage for a content page started in
	/// that time returns at once.
	/// </summary>
	[SerializeField]
	private bool inSet = false;
	
	/// <summary>
	/// Makes ZoomPage coroutines take turns, since each one waits while this is set.
	/// </summary>
	[SerializeField]
	private bool inZoom = false;
	
	/// <summary>
	/// Index of the zoomed plane, or -1 when none is zoomed.
	/// </summary>
	[SerializeField]
	private int curPlane = -1;
	
	[SerializeField]
	private string curText = string.Empty;
	
	[SerializeField]
	private Hashtable hashMove;
	
	[SerializeField]
	private Hashtable hashZoom;
	
	[SerializeField]
	private Hashtable hashZoomOne;
	
	[SerializeField]
	private float timeAnim;
	
	/// <summary>
	/// Picture count per page, indexed by page number; entry 0 belongs to the home page and still
	/// counts in PageToPict's numbering.
	/// </summary>
	[SerializeField]
	private ArrayList pageCols;
	
	/// <summary>
	/// First page of each chapter, indexed by chapter number; PageToChapter expects the values in
	/// ascending order.
	/// </summary>
	[SerializeField]
	private ArrayList chapterNumRef;
	
	/// <summary>
	/// iTween argument tables, one per plane, that move each plane back to the local position
	/// captured in DoAwake.
	/// </summary>
	[SerializeField]
	private Hashtable[] _planesOrigPos;
	
	private BaseMasterInterfaceControl[] _planes;
	private BaseMasterInterfaceControl _textPage;
	private BaseMasterInterfaceControl _textPageTitle;
	private BaseMasterInterfaceControl _textPageNum;
	private BaseMasterInterfaceControl _homeBack;
	private BaseMasterInterfaceControl _homeTitle;
	private BaseMasterInterfaceControl[] _homeChapters;
	private BaseMasterInterfaceControl _home;
	private BaseMasterInterfaceControl _left;
	private BaseMasterInterfaceControl _right;
	private BaseMasterInterfaceControl _place;

	/// <summary>
	/// Key present once a load has started and value true when it has finished; ShowPagePicts polls
	/// the value.
	/// </summary>
	[SerializeField]
	private Dictionary<int, Texture2D> texPict = new Dictionary<int, Texture2D>();
	
	[SerializeField]
	private Dictionary<int, bool> loadPict = new Dictionary<int, bool>();
	
	protected override void DoOnEnable()
	{
		Msg.AddListener (this.gameObject, "ChipMouseUp", this.ChipMouseUp);
		Msg.AddListener (this.gameObject, "Next", this.Next);
		Msg.AddListener (this.gameObject, "Prev", this.Prev);			
    }
	
	protected override void DoOnDisable()
	{
		Msg.RemoveListener (this.gameObject, "ChipMouseUp", this.ChipMouseUp);
		Msg.RemoveListener (this.gameObject, "Next", this.Next);
		Msg.RemoveListener (this.gameObject, "Prev", this.Prev);
    }
	
	/// <summary>
	/// Argument strings such as "time, 0.1, position, Vector3(...), islocal, true, easetype,
	/// linear" are parsed once here into iTween tables, which are read from the "Pairs" entry.
	/// </summary>
	protected override void DoAwake()
	{
		timeBeforeLocationSolved = 0f;
		
		_textPage = windowControl.GetInterfaceControl("PageText") as BaseMasterInterfaceControl;
		_textPageTitle = windowControl.GetInterfaceControl("PageTitle") as BaseMasterInterfaceControl;
		_textPageNum = windowControl.GetInterfaceControl("PageNumText") as BaseMasterInterfaceControl;
		_homeBack = windowControl.GetInterfaceControl(prefHomeBack) as BaseMasterInterfaceControl;
		_homeTitle = windowControl.GetInterfaceControl("HomeTitle") as BaseMasterInterfaceControl;
		_home = windowControl.GetInterfaceControl(prefHome) as BaseMasterInterfaceControl;
		_left = windowControl.GetInterfaceControl("Left") as BaseMasterInterfaceControl;
		_right = windowControl.GetInterfaceControl("Right") as BaseMasterInterfaceControl;
		_place = windowControl.GetInterfaceControl("PageNumPlace") as BaseMasterInterfaceControl;
		
		// Buttons HomeChapter1..HomeChapter10 go to indices 0..9.
		_homeChapters = new BaseMasterInterfaceControl[10];
		for (int i = 1; i < 11; i++) {
			_homeChapters[i-1] = windowControl.GetInterfaceControl(prefChapter + i.ToString()) as BaseMasterInterfaceControl;
		}
		
		_planes = new BaseMasterInterfaceControl[4];
		_planesOrigPos = new Hashtable[4];
			
		string strAni = "time, 0.1, ";
		string strTail = ", islocal, true, easetype, linear";
		
		Material maskPlaneMat = Resources.Load("Materials/SimpleTransparent") as Material;
		for (int i = 0; i < _planes.Length; i++) {
			_planes[i] = windowControl.GetInterfaceControl(prefPlane + (i+1).ToString()) as BaseMasterInterfaceControl;
			_planes[i].renderer.material  = maskPlaneMat;
			// The start position is captured here so ZoomPage can send a zoomed plane back to it.
			_planesOrigPos[i] = 
				BaseActionsParser.ParsePairs(strAni + "position, " + _planes[i].transform.localPosition.ToVector3String() + strTail)
				[(object)"Pairs"] as Hashtable;
		}
		
		// Zooming moves a plane to a fixed local point and scales it to 4; hashZoomOne restores
		// scale 1.
		hashMove = 
			BaseActionsParser.ParsePairs(strAni + "position, " + "Vector3(512.0,419.0,100.0)" + strTail) 
				[(object)"Pairs"] as Hashtable;	
		
		hashZoom = 
			BaseActionsParser.ParsePairs(strAni + "scale, " + "Vector3(4.0,4.0,4.0)" + strTail) 
				[(object)"Pairs"] as Hashtable;
		
		hashZoomOne = 
			BaseActionsParser.ParsePairs(strAni + "scale, " + "Vector3(1.0,1.0,1.0)" + strTail) 
				[(object)"Pairs"] as Hashtable;
	}
	
	/// <summary>
	/// "Picts" and "Chapters" must both be present; "LastPage" restores the page that
	/// DoSaveToConfig last stored.
	/// </summary>
	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		pageCols = 
			miniGameSaved[(object)"Picts"] as ArrayList;

		chapterNumRef = 
			miniGameSaved[(object)"Chapters"] as ArrayList;
			
		if (miniGameSaved.Contains((object)"LastPage")) {
			curPage = (int)miniGameSaved[(object)"LastPage"];
		}
		
		prevPage = 0;
		
		if (Reg.Get<bool>("SETTINGS", "Limit")){
			pageColsMax = (int)chapterNumRef[chapterDemoMax] - 1;
		} else
		{
			pageColsMax = pageCols.Count - 1;
		}
			
		// The first page of each chapter is preloaded in the background, one chapter every 0.2 s,
		// while SetPage runs.
		StartCoroutine("SetPage");
		StartCoroutine("LoadChapterPics");
	}
	
	/// <summary>
	/// Only the page is saved; SetPage calls SaveToConfig on every change, so the guide reopens
	/// where it was left.
	/// </summary>
	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		miniGameSaved.AddEx ((object)"LastPage", curPage);
	}
	
	private void ChipMouseUp(object paramHash) {
		Hashtable hash = paramHash as Hashtable;
		if (hash == null) return;
		
		BaseControl baseControl = (BaseControl)hash[(object)"Sender"];
		
		if (baseControl == null) 
			return;
		
		if (baseControl.iName.StartsWith(prefChapter)) {
			string name = baseControl.iName.Replace(prefChapter, string.Empty);
			// "HomeChapter3" becomes 3, so curPage = chapterNumRef[3]; Convert.ToInt32 throws if
			// the rest of the name isn't a number.
			curChapter = Convert.ToInt32(name);
			curPage = (int)chapterNumRef[curChapter];
			StartCoroutine("SetPage");
		}

		if (baseControl.iName == prefHome) {
			// Remembered so that HomeBack can return to this page.
			prevPage = curPage;
			curPage = 0;
			StartCoroutine("SetPage");
		}

		if (baseControl.iName == "Close") {
		}
		
		if (baseControl.iName == prefHomeBack) {
			curPage = prevPage;
			StartCoroutine("SetPage");
		}
		
		// "Plane2" becomes index 1; ZoomPage zooms it in, or zooms it out if it is already zoomed.
		if (baseControl.iName.StartsWith(prefPlane)) {
			string name = baseControl.iName.Replace(prefPlane, string.Empty);
			int num = (Convert.ToInt32(name) - 1);
			StartCoroutine("ZoomPage", num);
		}
	}
	
	/// <summary>
	/// Wraps from page 1 to pageColsMax, so stepping never lands on the home page 0.
	/// </summary>
	private void Prev(object paramHash) {
		curPage--;
		
		if (curPage < 1) {
			curPage = pageColsMax;
		}
		
		StartCoroutine("SetPage");
	}

	/// <summary>
	/// Wraps from pageColsMax back to 1.
	/// </summary>
	private void Next(object paramHash) {
		curPage++;
		
		if (curPage > pageColsMax) {
			curPage = 1;
		}
		
		StartCoroutine("SetPage");
	}

	//page = 0 value - HOME PAGE
	//page = 1..N value - CONTENT
	private IEnumerator SetPage() {
		SaveToConfig();
		
		// The home page is handled before the inSet check, so it can be shown even while a content
		// page is still being set.
		if (curPage == 0) {
			ShowChapters();//HOME
			yield break;
		}

		//Page set
		if (inSet) {
			yield break;
		}

		inSet = true;
		yield return null;

		HideChapters();

		curPageCols = (int)pageCols[curPage];
		
		// StartCoroutine runs HideContent synchronously up to its only yield, so the fading copies
		// take the old textures before ShowPagePicts replaces them.
		StartCoroutine("HideContent");
		StartCoroutine("LoadPagePicts", curPage);
		
		ShowPageNum();
		ShowPageTitle();
		ShowPageText();
		
		// Neighbours are preloaded only after all of this page's pictures are in place.
		yield return StartCoroutine("ShowPagePicts");
		
		LoadNeighbors();
		
		// ShowPagePicts restored every plane's position and scale, so no plane is zoomed anymore.
		curPlane = -1;
		inSet = false;
	}

	/// <summary>
	/// Fades out the home screen controls and fades in the navigation buttons and page number area.
	/// </summary>
	private void HideChapters() {
		windowControl.CallAction("HideChapters");
		//Chapters
		for (int i = 0; i < 10; i++) {
			_homeChapters[i].gameObject.FadeShow(false, 1f, timeAnim, false, false);	
		}
		
		_homeBack.gameObject.FadeShow(false, 1f, timeAnim, false, false);
		_homeTitle.gameObject.FadeShow(false, 1f, timeAnim, false, false);
		
		//Right menu
		_home.iObjects[InterfaceState.Waiting].FadeShow(true, 1f, timeAnim, false, false);
		_left.iObjects[InterfaceState.Waiting].FadeShow(true, 1f, timeAnim, false, false);
		_right.iObjects[InterfaceState.Waiting].FadeShow(true, 1f, timeAnim, false, false);
		
		_place.gameObject.FadeShow(true, 1f, timeAnim, true, false);
	}

	//Animate close of the current page content
	private IEnumerator HideContent() {
		// Each visible plane is copied with its current texture, moved 20 units along local -z and
		// faded out over the originals; the text gets the same treatment over twice timeAnim.
		int i = 0;
		GameObject go;
		Transform t;
		
		while (i < curPageCols) {
			go = _planes[i].gameObject.SafeCopy(true);
			t = go.transform;
			t.localPosition += new Vector3(0f, 0f, -20f);
			go.renderer.material.mainTexture = _planes[i].renderer.material.mainTexture;
			go.FadeShow(false, 1f, timeAnim, false, false);
			i++;
		}
		
		go = _textPage.gameObject.SafeCopy(true);
		t = go.transform;
		t.localPosition += new Vector3(0f, 0f, -20f);
		_textPage.renderer.enabled = false;
		go.FadeShow(false, 1f, timeAnim * 2, false, false);
		
		yield return null;
	}
	
	private IEnumerator ShowPagePicts() {
		//Loop on planes 
		for (int i = 0; i < _planes.Length; i++) {
			// All planes are hidden at once, and those beyond this page's picture count are
			// disabled.
			_planes[i].gameObject.FadeShow(false, 1f, 0f, false, false);
			
			if (i >= curPageCols) { 
				_planes[i].ChangeEnabled(false, false, false, true, false);
				continue;
			}
		}
		
		for (int i = 0; i < curPageCols; i++) {
			int pict = PageToPict(i);
			
			// If no load has started, this one is run to completion; if another coroutine started
			// it, the loop below waits a frame at a time for its flag.
			if (!loadPict.ContainsKey(pict)) {
				yield return StartCoroutine(LoadPict(pict));
			}

			if (loadPict.ContainsKey(pict)) {
				while (loadPict[pict] != true) {
					yield return null;
				}

				_planes[i].renderer.material.mainTexture = texPict[pict]; 
			}

			// Resets position and scale, undoing any zoom left from the previous page.
			_planes[i].transform.localPosition = (Vector3)_planesOrigPos[i]["position"];
			_planes[i].transform.localScale = Vector3.one;

			_planes[i].ChangeEnabled(true, true, false, true, false);
			_planes[i].gameObject.FadeShow(true, 1f, timeAnim, false, false);
		}

		yield return null;
	}
	
	/// <summary>
	/// HomeBack is enabled only when there is a page to go back to. With the limit off and
	/// chapterDemoMax at 4, ten chapters enable buttons at indices 3..8.
	/// </summary>
	private void ShowChapters() {
		windowControl.CallAction("ShowChapters");
		//Chapter
		if (prevPage != 0) {
			_homeBack.ChangeEnabled(true, true, false, true, false);
		} else {
			_homeBack.ChangeEnabled(false, false, false, true, false);
		}
		
		if (!Reg.Get<bool>("SETTINGS", "Limit")) {
			for (int i = chapterDemoMax; i < chapterNumRef.Count; i++) {
				_homeChapters[i-1].ChangeEnabled(true, true, false, true, false);
			}
		}
	}

	private void ShowPageNum() {
		// Page 5 of 19 gives "5/19".
		pageNumText = curPage.ToString()  + @"/" + pageColsMax.ToString();
				
		_textPageNum.gameObject.SpriteTextSet(pageNumText);
		_textPageNum.gameObject.SpriteTextRebuildSize();
		
		if (_textPageNum.iAlive) {
			_textPageNum.gameObject.FadeShow(true, 1f, timeAnim, false, false);
		}
	}

	private void ShowPageText() {
		curText = 
			Reg.GetText(nameSect, curPage.ToString());
		// Tab characters are replaced with '*' before the text goes to the sprite text.
		curText = curText.Replace ("\t", "*");
			
		_textPage.gameObject.FadeShow(false, 1f, 0f, false, false);
		
		_textPage.gameObject.SpriteTextSet(curText);
		_textPage.gameObject.SpriteTextRebuildSize();

		_textPage.gameObject.FadeShow(true, 1f, timeAnim, false, false);
	}

	private void ShowPageTitle() {
		// A page in chapter 2 looks up the key "HomeChapter2" in the StrategyGuide text section.
		curChapter = PageToChapter();
		
		string chapter = prefChapter + curChapter.ToString();
		chapter = Reg.GetText(nameSect, chapter);
		
		_textPageTitle.gameObject.SpriteTextSet(chapter);
		_textPageTitle.gameObject.SpriteTextRebuildSize();
		
		_textPageTitle.gameObject.FadeShow(true, 1f, timeAnim, false, false);
	}

	/// <summary>
	/// A currently zoomed plane is sent back first. Clicking a different plane zooms that plane,
	/// while clicking the zoomed plane only unzooms it. The 0.1 s waits match the tween time.
	/// </summary>
	private IEnumerator ZoomPage(int num) {
		while (inZoom) {
			yield return null;
		}
		
		inZoom = true;
		
		if (curPlane != -1) {
			iTween.MoveTo(_planes[curPlane].gameObject, _planesOrigPos[curPlane]);
			iTween.ScaleTo(_planes[curPlane].gameObject, hashZoomOne);
		}
		
		if (num != curPlane) {
			iTween.MoveTo(_planes[num].gameObject, hashMove);
			iTween.ScaleTo(_planes[num].gameObject, hashZoom);
			
			yield return new WaitForSeconds(0.1f);
			
			curPlane = num;
		} else {
			yield return new WaitForSeconds(0.1f);
			curPlane = -1;
		}
		
		inZoom = false;
	}
	
	/// <summary>
	/// Runs SetPage again after s seconds.
	/// </summary>
	private IEnumerator WaitAndSet(float s) {
		yield return new WaitForSeconds(s);
		StartCoroutine("SetPage");
	}
	
	/// <summary>
	/// The flag is added before loading, so callers that arrive later wait instead of loading
	/// twice. Resources.Load is synchronous, and a missing file stores a null texture.
	/// </summary>
	private IEnumerator LoadPict(int num) {
		if (!loadPict.ContainsKey(num)) {
			loadPict.Add(num, false);

			if (texPict.ContainsKey(num) && texPict[num] != null) {
				loadPict[num] = true;
				yield break;
			}

			// Picture 42 becomes "Guide/042".
			string ext = dirGuide + @"/" + num.ToString("D3");

			Texture2D tex = Resources.Load(ext) as Texture2D;
			texPict.Add(num, tex);

			loadPict[num] = true;
		}
	}
	
	/// <summary>
	/// Wraps the same way as Next and Prev: on page 1 with pageColsMax 19, pages 19 and 2 are
	/// preloaded.
	/// </summary>
	private void LoadNeighbors() {
		int max = pageColsMax;
		int next = curPage + 1;
		int prev = curPage - 1;
		
		if (next > max) {
			next = 1;
		}
		
		if (prev < 1) {
			prev = max;
		}
		
		StartCoroutine("LoadPagePicts", next);
		StartCoroutine("LoadPagePicts", prev);
	}
	
	/// <summary>
	/// Starts one LoadPict per frame without waiting for them.
	/// </summary>
	private IEnumerator LoadPagePicts(int num) {
		for (int i = 0; i < (int)pageCols[num]; i++) {
			StartCoroutine("LoadPict", PageToPict(i, num));
			yield return null;
		}
	}
	
	private IEnumerator LoadChapterPics() {
		for (int i = 0; i < chapterNumRef.Count; i++) {
			StartCoroutine("LoadPagePicts", chapterNumRef[i]); 
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	/// <summary>
	/// Frees the pictures of every page below pageColsMax except the current page, its two
	/// neighbours and the first page of each chapter.
	/// </summary>
	private void ClearMem() {
		for (int i = 0; i < pageColsMax; i++) {
			if (i != curPage && i != curPage + 1 && i != curPage - 1) {
				if (chapterNumRef.Contains((object)i)){
					continue;
				}
				
				ClearMemPage(i);
			}
		}
	}

	/// <summary>
	/// Removes both cache entries, so a later LoadPict reloads the picture from Resources.
	/// </summary>
	private void ClearMemPage(int num) {
		for (int i = 0; i < (int)pageCols[num]; i++) {
			int pict = PageToPict(i, num);
			
			if (loadPict.ContainsKey(pict)) {
				if (texPict.ContainsKey(pict)) {
					if (texPict[pict] != null) {
						UnityEngine.Object.Destroy(texPict[pict]);
					}

					texPict.Remove(pict);
				}
			
				loadPict.Remove(pict);
			}
		}
	}
	
	/// <summary>
	/// Global picture number: the picture counts of all earlier pages, page 0 included, plus ind +
	/// 1. With pageCols {0,2,3}, page 2 and ind 1 give 2+1+1 = 4. This overload uses curPage.
	/// </summary>
	private int PageToPict(int ind) {
		int intRet = 0;
		
		for (int i = 0; i < curPage; i++) {
			intRet += (int)pageCols[i];
		}
		
		return intRet + ind + 1;
	}
	
	private int PageToPict(int ind, int page) {
		int intRet = 0;
		
		for (int i = 0; i < page; i++) {
			intRet += (int)pageCols[i];
		}
		
		return intRet + ind + 1;
	}

	/// <summary>
	/// Finds the i with chapterNumRef[i] &lt;= curPage &lt; chapterNumRef[i+1], and falls back to
	/// the last chapter. With {0,1,5,9}, page 6 gives 2 and page 12 gives 3.
	/// </summary>
	private int PageToChapter() {
		int intRet = -1;

		for (int i = 0; i < chapterNumRef.Count-1; i++) {
			if (curPage >= (int)chapterNumRef[i] && curPage < (int)chapterNumRef[i+1]) {
				intRet = i;
				break;
			}
		}

		if (intRet == -1) {
			intRet = chapterNumRef.Count - 1;
		}

		return intRet;
	}
}
