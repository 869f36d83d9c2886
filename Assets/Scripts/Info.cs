using UnityEngine;
using System;
using System.Collections;

using AssemblyCSharp;
using System.IO;
using ObteRia;


/// <summary>
/// Loads a language-specific credits image from disk into the material's second texture, then
/// scrolls it by rewriting the mesh's uv2 on a timer.
/// </summary>
public class InfoActions : MonoBehaviour
{
	// префикс пути для WWW
	const string prefix = @"file:///";

	// относительный путь к папке с языками, нужно для WWW
	const string relative = @"/Load/Language/";

	// логический указатель языка
	string lang = Reg.Get<string>("SETTINGS","Language") + "/";

	// сам обьект скроллинга
	GameObject _scroll;
	// скроллинг по модели
	public int i = 20;
	/// <summary>
	/// Lower limit of the scroll counter. ShowCredits replaces it only when the received height is
	/// above wndHeight; otherwise the inspector value stays.
	/// </summary>
	public int hideI = -1278;
	public int wndHeight = 400;
	// вычисленный смещения для анимации скроллинга
	float _offset;
	// вычисленный text2Pixel для анимации скроллинга
	float _texel;
	// кэш меша для скроллинга
	Mesh _m;

	void OnEnable()
	{
		Msg.AddListener(gameObject, "ShowCredits", ShowCredits);
		Msg.AddListener(gameObject, "HideCredits", HideCredits);
		Msg.AddListener(gameObject, "OpenForum", OpenForum);
	}
	
	
	void OnDisable()
	{
		Msg.RemoveListener(gameObject, "ShowCredits", ShowCredits);
		Msg.RemoveListener(gameObject, "HideCredits", HideCredits);
		Msg.RemoveListener(gameObject, "OpenForum", OpenForum);
	}
	
	void Awake()
	{
		// инит
		_scroll = BaseControl.FindChildGO(gameObject, "creditsBack", true);
		Sprt.FadeShow(_scroll, false, 1f);
		StartCoroutine(InitScroll());
	}
	
	IEnumerator InitScroll()
	{
		// The main texture is saved first so the material loaded from Resources keeps the object's
		// original image.
		Texture _tex = _scroll.renderer.material.mainTexture;
		_scroll.renderer.material = Resources.Load("Materials/Credits_mat")
			as Material;
		_scroll.renderer.material.mainTexture = _tex;
		// пример полного пути — file:///F:\UnitySDK\Тестовые_проекты\WWW\Рекорды\Ссылки.xml
		string path = prefix + PathUtils.GetAppPath() + relative + lang
			+ "Credits.png";
		LoadParams lp = LoadParams.Create(path);
		yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
		// Only on a successful load are the second texture, the mesh cache and both factors set.
		if (lp.err == null)
		{
			// установили титры в шейдер
			_scroll.renderer.material.SetTexture("_SecondTex", lp.www.texture);
			// кэшируем меш
			_m = _scroll.GetComponent<MeshFilter>().mesh;
			// вычисляем смещения
			_offset = _m.bounds.size.y / lp.www.texture.height;
			// Example: a 400-unit-high mesh and a 2000 px image give _offset 0.2 (window height in
			// V) and _texel 0.0005 (one pixel in V).
			_texel = 1f / lp.www.texture.height;
		}
	}
	
	// титры
	void ShowCredits(object paramHash)
	{
		int tmpI = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
		if (tmpI > wndHeight)
		{
			// Example: a received height of 1678 with wndHeight 400 gives hideI -1278, so the
			// counter runs until the whole image has passed.
			hideI = wndHeight - tmpI;
		}
		// Started by name so HideCredits can stop it with StopCoroutine(string).
		StartCoroutine("ShowCreditsCor");
	}
	
	IEnumerator ShowCreditsCor()
	{
		float tm = 0.5f;
		// следим чтобы окно задержалось
		i = 20;
		Scroll(i);
		Sprt.FadeShow(_scroll, true, 1f, tm * 2f);
		yield return new WaitForSeconds(tm * 3f);
		// начало скроллинга
		float tStep = 0.02f;
		// Never exits by itself. After each full pass it fades out, resets the counter to 20 and
		// fades back in. Only HideCredits ends it.
		while (true)
		{
			Scroll(i);
			i--;
			yield return new WaitForSeconds(tStep);
			// конец
			if (i < hideI)
			{
				Sprt.FadeShow(_scroll, false, 1f, tm * 2f);
				yield return new WaitForSeconds(tm * 3f);
				// начало скроллинга
				i = 20;
				Scroll(i);
				Sprt.FadeShow(_scroll, true, 1f, tm * 2f);
				yield return new WaitForSeconds(tm * 3f);
			}
		}
	}
	
	/// <summary>
	/// The mesh needs at least four UVs. Vertices 0 and 1 take the lower V edge and 2 and 3 the
	/// upper. Example: num 20 with _texel 0.0005 shows V from -0.19 to 0.01.
	/// </summary>
	void Scroll(int num)
	{
		// двигаем вверх, смещая координаты
		Vector2[] uvs = _m.uv;
		// смещаем обе точки + еще смещаем на размер куба
		// вычисляем размер куба по x и по y в UV координатах
		// размер сместится для новых вершин по координатам U & V
		float dif = (num * _texel);
		// устанавливаем новые UV вершин
		// от 0 до 1 по U (x) без изменений
		// из UV вырезаем точно размер кипариса
		uvs[0] = new Vector2(0, dif - _offset);
		uvs[1] = new Vector2(1, dif - _offset);
		uvs[2] = new Vector2(0, dif);
		uvs[3] = new Vector2(1, dif);
		// новые координаты у меша, нужно делать принудительно иначе uv2 не видит
		_m.uv2 = uvs;
		// в итога мы сдвигаем координату UV даже за границу 1 (она просто цикл)
		// UV идет от 0 до 1, но мы берем часть кипариса размерами всего куба
		// заменив размер куба по Y с единиц в линейном пространстве
		// на размеры кадра титров в UV пространстве, то есть делаем 1 куба = 1 высота изображения
		// для пересчета единиц Z в UV пространство мы делим размер куба в единицах Z на общую высоту кипариса
		// в результате этого манипуляция в UV пространстве, по умолчанию смещающее координаты на единици
		// ... на единицы размера кипариса (регион кадра) 
	}
	
	void HideCredits(object paramHash)
	{
		float tm = 0.1f;
		StopCoroutine("ShowCreditsCor");
		Sprt.FadeShow(_scroll, false, 1f, tm);
	}
	

	
	// посетить форум
	void OpenForum(object paramHash)
	{
		string url = LoadURL("Forum");
		if (!string.IsNullOrEmpty(url))
		{
			Application.OpenURL(url);
		}
	}
	
	// загрузка файла со ссылкой
	string LoadURL(string name)
	{
		// Outside the editor the file is looked up one directory above the data path.
		string appPath = Application.isEditor ? string.Empty : "/../";
		appPath = appPath + "/Load/" + name + ".url";
		string url = string.Empty;
		appPath = PathUtils.GetDataPath() + appPath;
		
		// если не существует то такой и есть
		if (File.Exists(appPath))
		{
			// Read the file line by line.
			System.IO.StreamReader file =
				new System.IO.StreamReader(appPath);
			// Returns the text after the first '=' on the first "URL=" line. The result is empty
			// when the file is missing or has no such line, and OpenForum then does nothing.
			while (file.Peek() >= 0)
			{
				string tmpS = file.ReadLine();
				if (!string.IsNullOrEmpty(tmpS))
				{
					if (tmpS.StartsWith("URL="))
					{
						url = CommonExtensions.SubstrAfterFirst(tmpS, "=");
						break;
					}
				}
			}
			// закрываем файл
			file.Close();
		}

		return url;
	}
}
