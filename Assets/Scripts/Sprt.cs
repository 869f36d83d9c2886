using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

// Спрайты игры: GameObject с MeshFilter (четырехугольник) + MeshRenderer + материал с прозрачностью (color.a).
// Видимость спрайта - renderer.enabled, плавность - альфа материала.
// У каждого рендерера своя ("собственная") альфа; Show / Hide / AlphaRecursively (показ окна целиком) ставят
// альфу = собственная * коэффициент, поэтому скрытые альфой кадры остаются скрытыми после показа окна.
public static class Sprt
{
	// размер экрана игры в мировых единицах (1 единица = 1 пиксель при высоте 768)
	private static readonly Vector2 screenSize = new Vector2(1366f, 768f);
	/// <summary>
	/// Shader.Find finds only shaders included in the build. When the lookup fails, the material
	/// gets no shader.
	/// </summary>
	private const string spriteShader = "Simple/Back";

	/// <summary>
	/// Entries disappear with their renderer. The value is a one-element array so it can be changed
	/// in place, since Add throws on a key already present.
	/// </summary>
	private static readonly ConditionalWeakTable<Renderer, float[]> _ownAlpha = new ConditionalWeakTable<Renderer, float[]>();
	private static Material _backMat;

	// общий материал простых задников (плашка мыслей)
	public static Material backMat
	{
		get
		{
			if (_backMat == null)
			{
				_backMat = new Material(Shader.Find(spriteShader));
				// This is one instance for every user, so changing its colour changes all of them.
				_backMat.color = new Color(0f, 0f, 0f, 0.5f);
			}
			return _backMat;
		}
	}

	#region Create

	public static GameObject Create(Vector3 pos, Vector2 size)
	{
		// The default anchor is the centre: half right and half down (negative y).
		return Create(pos, size, new Vector2(size.x * 0.5f, -size.y * 0.5f));
	}

	// anchor - точка опоры (pivot) спрайта от его левого верхнего угла (x вправо, y вверх - т.е. вниз отрицательный)
	public static GameObject Create(Vector3 pos, Vector2 size, Vector2 anchor)
	{
		GameObject go = new GameObject("Sprite");
		go.transform.position = pos;

		// Example: size (100,50) with anchor (50,-25) gives l=-50, r=50, t=25, b=-25.
		float l = -anchor.x, r = size.x - anchor.x, t = -anchor.y, b = -anchor.y - size.y;
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { new Vector3(l, b, 0f), new Vector3(r, b, 0f), new Vector3(l, t, 0f), new Vector3(r, t, 0f) };
		mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		// Vertices are 0 BL, 1 BR, 2 TL, 3 TR. Both triangles are clockwise seen from -z.
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		go.AddComponent<MeshFilter>().mesh = mesh;
		go.AddComponent<MeshRenderer>().material = new Material(Shader.Find(spriteShader));
		return go;
	}

	private static GameObject CreateScreenPlane(string name, GameObject parent, Vector3 localPos, Color color)
	{
		GameObject go = Create(Vector3.zero, screenSize);
		go.name = name;
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPos;
		// Accessing .material gives each plane its own material instance.
		go.renderer.material.color = color;
		return go;
	}

	// черный план на весь экран (переходы между окнами); parent - объект камеры, z - от него
	public static GameObject CreateBlackPlane(GameObject parent, float z)
	{
		return CreateScreenPlane("BlackPlane", parent, new Vector3(0f, 0f, z), Color.black);
	}

	// полупрозрачный темный план на весь экран позади модальных окон
	public static GameObject CreateGrayBackPlane(GameObject parent, float z)
	{
		return CreateScreenPlane("GrayBackPlane", parent, new Vector3(0f, 0f, z), new Color(0f, 0f, 0f, 0.5f));
	}

	// невидимый план на весь экран позади окна-зума (parent - окно): ловит клики мимо окна
	public static GameObject CreateInvisibleBackPlane(GameObject parent, float z)
	{
		GameObject go = CreateScreenPlane("InvisibleBackPlane", parent, WindowMgr.centerScreenPos + new Vector3(0f, 0f, z), Color.white);
		go.renderer.enabled = false;
		go.AddComponent<MouseListener>().Init(false);
		return go;
	}

	// невидимый дубль спрайта, сдвинутый на z назад (плоскость-коллайдер окна)
	public static GameObject CreateInvisibleBackDoubler(GameObject go, float z)
	{
		GameObject copy = SafeCopy(go, false);
		copy.name = go.name + "Doubler";
		copy.transform.localPosition = go.transform.localPosition + new Vector3(0f, 0f, z);
		copy.renderer.enabled = false;
		return copy;
	}

	// точка опоры: новый объект в точке anchor (x, y в координатах родителя спрайта, т.е. точка окна), спрайт становится
	// его дочерним на прежнем месте; вращать / масштабировать надо возвращенный объект
	public static GameObject CreateAnchor(GameObject go, Vector2 anchor)
	{
		Transform tr = go.transform;
		// Example: sprite at local (10,20) with anchor (30,40) gives offset (20,20). The anchor
		// goes to (30,40) and the sprite to (-20,-20) inside it, so its place in the parent is
		// unchanged.
		Vector3 offset = new Vector3(anchor.x - tr.localPosition.x, anchor.y - tr.localPosition.y, 0f);

		GameObject anchorGO = new GameObject(go.name + "Anchor");
		anchorGO.transform.parent = tr.parent;
		anchorGO.transform.localPosition = tr.localPosition + offset;
		anchorGO.transform.localRotation = Quaternion.identity;
		anchorGO.transform.localScale = Vector3.one;

		tr.parent = anchorGO.transform;
		tr.localPosition = -offset;
		return anchorGO;
	}

	// копия спрайта без поведения: тот же меш и материал (свой экземпляр материала появится при первой его правке),
	// те же родитель и локальные координаты; только Transform / MeshFilter / MeshRenderer; childs - с дочерними
	public static GameObject SafeCopy(this GameObject go, bool childs = false)
	{
		return Copy(go, go.transform.parent, childs);
	}

	private static GameObject Copy(GameObject src, Transform parent, bool childs)
	{
		GameObject copy = new GameObject(src.name);
		copy.transform.parent = parent;
		copy.transform.localPosition = src.transform.localPosition;
		copy.transform.localRotation = src.transform.localRotation;
		copy.transform.localScale = src.transform.localScale;

		MeshFilter mf = src.GetComponent<MeshFilter>();
		if (mf != null) copy.AddComponent<MeshFilter>().sharedMesh = mf.sharedMesh;
		Renderer r = src.renderer;
		if (r != null)
		{
			MeshRenderer mr = copy.AddComponent<MeshRenderer>();
			mr.sharedMaterial = r.sharedMaterial;
			mr.enabled = r.enabled;
		}
		if (childs)
		{
			foreach (Transform child in src.transform)
			{
				Copy(child.gameObject, copy.transform, true);
			}
		}
		copy.active = src.active;
		return copy;
	}

	public static void Mat(GameObject go, Material m)
	{
		go.renderer.sharedMaterial = m;
	}

	#endregion

	#region Vectors

	public static Vector3 ReplaceZ(this Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	public static Vector3 ReplaceZ(this Vector3 v, Vector3 zSource)
	{
		return new Vector3(v.x, v.y, zSource.z);
	}

	#endregion

	#region Visibility and alpha

	// плавно показать (до alpha) или скрыть (до 0) за time; childs - и дочерние;
	// показ включает рендерер; last - выключить рендерер после скрытия (AnimateFrames "turn next frame on" показывает кадр с last = false)
	public static void FadeShow(this GameObject go, bool show, float alpha = 1f, float time = 0f, bool childs = false, bool last = true)
	{
		ForRenderers(go, childs, delegate(Renderer r)
		{
			if (show) r.enabled = true;
			// The own alpha is stored before the fade, so a later Show or AlphaRecursively returns
			// to this value.
			SetOwnAlpha(r, show ? alpha : 0f);
			// A fade is started even with the renderer off; disabling happens only when hiding
			// with last set.
			StartTween(r, WithAlpha(DisplayedColor(r), show ? alpha : 0f), time, !show && last);
		});
	}

	// то же, что FadeShow, к альфе alpha (last: рендерер включается, если alpha > 0, выключается в конце, если 0)
	public static void AnimateAlpha(GameObject go, float alpha, float time, bool childs, bool last)
	{
		ForRenderers(go, childs, delegate(Renderer r)
		{
			if (last && alpha > 0f) r.enabled = true;
			SetOwnAlpha(r, alpha);
			StartTween(r, WithAlpha(DisplayedColor(r), alpha), time, last && alpha <= 0f);
		});
	}

	// альфа от from до to за time (рендерер не трогается)
	public static void Alpha(GameObject go, float from, float to, float time)
	{
		ForRenderers(go, false, delegate(Renderer r)
		{
			SetOwnAlpha(r, to);
			// The running tween is stopped before the start alpha is set, because StartTween reads
			// the displayed colour as its starting point.
			StopTween(r);
			SetDisplayed(r, WithAlpha(DisplayedColor(r), from));
			StartTween(r, WithAlpha(DisplayedColor(r), to), time, false);
		});
	}

	public static float GetAlpha(GameObject go)
	{
		Renderer r = go.renderer;
		return r != null ? DisplayedColor(r).a : 1f;
	}

	// показать объект и всех дочерних (альфа = собственная) за time
	public static void Show(GameObject go, float time)
	{
		ForRenderers(go, true, delegate(Renderer r) { StartTween(r, WithAlpha(DisplayedColor(r), OwnAlpha(r)), time, false); });
	}

	// скрыть объект и всех дочерних (альфа 0, собственная альфа помнится) за time
	public static void Hide(GameObject go, float time)
	{
		// OwnAlpha is read first so the alpha shown before the fade is remembered. If it were
		// first read after fading to 0, a later Show would restore 0.
		ForRenderers(go, true, delegate(Renderer r) { OwnAlpha(r); StartTween(r, WithAlpha(DisplayedColor(r), 0f), time, false); });
	}

	// сразу: альфа объекта и всех дочерних = собственная * alpha
	public static void AlphaRecursively(GameObject go, float alpha)
	{
		ForRenderers(go, true, delegate(Renderer r)
		{
			float own = OwnAlpha(r);
			// Stopping the tween keeps a running fade from overwriting the value set here.
			StopTween(r);
			SetDisplayed(r, WithAlpha(DisplayedColor(r), own * alpha));
		});
	}

	// сделать видимым сразу (рендерер включен, альфа 1)
	public static void Enable(GameObject go, bool childs)
	{
		ForRenderers(go, childs, delegate(Renderer r)
		{
			r.enabled = true;
			SetOwnAlpha(r, 1f);
			StopTween(r);
			SetDisplayed(r, WithAlpha(DisplayedColor(r), 1f));
		});
	}

	// включить, но пока с альфой 0 (окно не видно - проявится при показе окна)
	public static void EnableZero(GameObject go, bool childs)
	{
		ForRenderers(go, childs, delegate(Renderer r)
		{
			r.enabled = true;
			// Own alpha is 1, so a later Show or AlphaRecursively fades this in fully.
			SetOwnAlpha(r, 1f);
			StopTween(r);
			SetDisplayed(r, WithAlpha(DisplayedColor(r), 0f));
		});
	}

	// скрыть сразу (рендерер выключен)
	public static void Disable(GameObject go, bool childs)
	{
		ForRenderers(go, childs, delegate(Renderer r)
		{
			// Own alpha is kept, so re-enabling the renderer and calling Show restores it.
			StopTween(r);
			r.enabled = false;
		});
	}

	#endregion

	#region Color

	public static void SetColor(this GameObject go, Color c, bool childs = false)
	{
		ForRenderers(go, childs, delegate(Renderer r)
		{
			SetOwnAlpha(r, c.a);
			StopTween(r);
			SetDisplayed(r, c);
		});
	}

	public static Color GetColor(GameObject go)
	{
		Renderer r = go.renderer;
		return r != null ? DisplayedColor(r) : Color.white;
	}

	public static void AnimateColor(GameObject go, Color target, float time)
	{
		ForRenderers(go, false, delegate(Renderer r)
		{
			SetOwnAlpha(r, target.a);
			StartTween(r, target, time, false);
		});
	}

	#endregion

	#region Mesh

	// плавно перевести вершины меша from в положение вершин меша to (в мире) за time
	public static void VertexTo(GameObject from, GameObject to, float time)
	{
		MeshFilter mfFrom = from.GetComponent<MeshFilter>();
		MeshFilter mfTo = to.GetComponent<MeshFilter>();
		if (mfFrom == null || mfTo == null) return;
		// MeshFilter.mesh gives this object its own copy, so other users of the shared mesh do not
		// move.
		Mesh mesh = mfFrom.mesh;
		Vector3[] start = mesh.vertices;
		Vector3[] target = mfTo.sharedMesh.vertices;
		if (start.Length != target.Length) return;
		Transform tt = to.transform;
		for (int i = 0; i < target.Length; i++)
		{
			// Target vertices are turned from to's local space, through world space, into from's
			// local space.
			target[i] = from.transform.InverseTransformPoint(tt.TransformPoint(target[i]));
		}
		VertexTween tw = from.GetComponent<VertexTween>();
		if (tw == null) tw = from.AddComponent<VertexTween>();
		tw.Begin(mesh, start, target, time);
	}

	// тайлинг текстуры: tileSize - доля текстуры на спрайт, offset - сдвиг;
	// toMaterial - в материал (общий для всех его спрайтов), иначе в UV меша этого спрайта
	public static void Tile(GameObject go, Vector2 tileSize, Vector2 offset, bool toMaterial)
	{
		if (toMaterial)
		{
			// This changes the shared material, so every sprite using it is tiled.
			go.renderer.sharedMaterial.mainTextureScale = tileSize;
			go.renderer.sharedMaterial.mainTextureOffset = offset;
			return;
		}
		Mesh mesh = go.GetComponent<MeshFilter>().mesh;
		Vector3[] v = mesh.vertices;
		Bounds b = mesh.bounds;
		Vector2[] uv = new Vector2[v.Length];
		for (int i = 0; i < v.Length; i++)
		{
			// UV runs linearly from the bounds minimum. A vertex at min.x gets offset.x and one at
			// max.x gets offset.x + tileSize.x. A zero-size axis gives 0.
			float u = b.size.x > 0f ? (v[i].x - b.min.x) / b.size.x : 0f;
			float w = b.size.y > 0f ? (v[i].y - b.min.y) / b.size.y : 0f;
			uv[i] = new Vector2(offset.x + u * tileSize.x, offset.y + w * tileSize.y);
		}
		mesh.uv = uv;
	}

	// обрезать прозрачные края: меш и UV сжимаются до непрозрачной части текстуры
	public static void Cut(GameObject go)
	{
		MeshFilter mf = go.GetComponent<MeshFilter>();
		Renderer r = go.renderer;
		if (mf == null || r == null || r.sharedMaterial == null) return;
		// GetPixel below needs a texture marked readable; Unity throws otherwise.
		Texture2D tex = r.sharedMaterial.mainTexture as Texture2D;
		if (tex == null) return;
		Mesh mesh = mf.mesh;
		Vector3[] v = mesh.vertices;
		Vector2[] uv = mesh.uv;
		if (v.Length == 0 || uv.Length != v.Length) return;

		// прямоугольник меша в UV и в координатах
		float u0 = uv[0].x, u1 = uv[0].x, w0 = uv[0].y, w1 = uv[0].y;
		float x0 = v[0].x, x1 = v[0].x, y0 = v[0].y, y1 = v[0].y;
		for (int i = 1; i < v.Length; i++)
		{
			u0 = System.Math.Min(u0, uv[i].x); u1 = System.Math.Max(u1, uv[i].x); w0 = System.Math.Min(w0, uv[i].y); w1 = System.Math.Max(w1, uv[i].y);
			x0 = System.Math.Min(x0, v[i].x); x1 = System.Math.Max(x1, v[i].x); y0 = System.Math.Min(y0, v[i].y); y1 = System.Math.Max(y1, v[i].y);
		}
		if (u1 <= u0 || w1 <= w0) return;

		// непрозрачные пиксели внутри
		int px0 = Mathf.Clamp((int)(u0 * tex.width), 0, tex.width - 1), px1 = Mathf.Clamp((int)(u1 * tex.width) - 1, 0, tex.width - 1);
		int py0 = Mathf.Clamp((int)(w0 * tex.height), 0, tex.height - 1), py1 = Mathf.Clamp((int)(w1 * tex.height) - 1, 0, tex.height - 1);
		int minX = int.MaxValue, maxX = -1, minY = int.MaxValue, maxY = -1;
		for (int y = py0; y <= py1; y++)
		{
			for (int x = px0; x <= px1; x++)
			{
				if (tex.GetPixel(x, y).a > 0f)
				{
					if (x < minX) minX = x;
					if (x > maxX) maxX = x;
					if (y < minY) minY = y;
					if (y > maxY) maxY = y;
				}
			}
		}
		// A fully transparent area leaves the mesh unchanged.
		if (maxX < 0) return;

		// Example: opaque pixels 16..239 of 256 give UV 0.0625..0.9375.
		float nu0 = (float)minX / tex.width, nu1 = (float)(maxX + 1) / tex.width;
		float nw0 = (float)minY / tex.height, nw1 = (float)(maxY + 1) / tex.height;
		for (int i = 0; i < v.Length; i++)
		{
			float fu = (uv[i].x - u0) / (u1 - u0), fw = (uv[i].y - w0) / (w1 - w0);
			float nu = nu0 + fu * (nu1 - nu0), nw = nw0 + fw * (nw1 - nw0);
			uv[i] = new Vector2(nu, nw);
			// Each vertex is placed where its new UV falls inside the old rectangle. This assumes
			// UV maps linearly onto position, as it does on quads from Create.
			v[i] = new Vector3(x0 + (nu - u0) / (u1 - u0) * (x1 - x0), y0 + (nw - w0) / (w1 - w0) * (y1 - y0), v[i].z);
		}
		mesh.vertices = v;
		mesh.uv = uv;
		mesh.RecalculateBounds();
	}

	#endregion

	#region Helpers

	private delegate void RendererAction(Renderer r);

	private static void ForRenderers(GameObject go, bool childs, RendererAction action)
	{
		if (go == null) return;
		Renderer r = go.renderer;
		if (r != null) action(r);
		if (childs)
		{
			foreach (Transform child in go.transform)
			{
				ForRenderers(child.gameObject, true, action);
			}
		}
	}

	private static Color WithAlpha(Color c, float a)
	{
		return new Color(c.r, c.g, c.b, a);
	}

	private static Color DisplayedColor(Renderer r)
	{
		Material m = r.sharedMaterial;
		return m != null ? m.color : Color.white;
	}

	private static void SetDisplayed(Renderer r, Color c)
	{
		r.gameObject.SpriteTextVertexAlpha(c.a);   // текст (SpriteTextMesh) виден по альфе вершин
		// Writing through .material gives the renderer its own material instance the first time.
		if (r.sharedMaterial != null) r.material.color = c;
	}

	// собственная альфа рендерера (запоминается при первом обращении из текущей)
	private static float OwnAlpha(Renderer r)
	{
		float[] own;
		if (!_ownAlpha.TryGetValue(r, out own))
		{
			// The first access records the alpha shown at that moment as the own alpha.
			own = new float[] { DisplayedColor(r).a };
			_ownAlpha.Add(r, own);
		}
		return own[0];
	}

	private static void SetOwnAlpha(Renderer r, float alpha)
	{
		// This makes sure the entry exists, so the lookup below never returns null.
		OwnAlpha(r);
		float[] own;
		_ownAlpha.TryGetValue(r, out own);
		own[0] = alpha;
	}

	private static void StopTween(Renderer r)
	{
		ColorTween tw = r.gameObject.GetComponent<ColorTween>();
		if (tw != null) tw.Stop();
	}

	private static void StartTween(Renderer r, Color target, float time, bool disableAtEnd)
	{
		StopTween(r);
		// Zero or negative time applies the colour at once, which also keeps ColorTween from
		// dividing by 0.
		if (time <= 0f)
		{
			SetDisplayed(r, target);
			if (disableAtEnd) r.enabled = false;
			return;
		}
		ColorTween tw = r.gameObject.GetComponent<ColorTween>();
		if (tw == null) tw = r.gameObject.AddComponent<ColorTween>();
		// The tween starts from the colour shown now, so a restarted fade carries on from where
		// the last one stopped.
		tw.Begin(r, DisplayedColor(r), target, time, disableAtEnd);
	}

	// плавная смена цвета материала рендерера своего объекта
	public class ColorTween : MonoBehaviour
	{
		private Renderer _renderer;
		private Color _from, _to;
		private float _time, _elapsed;
		private bool _disableAtEnd;

		public void Begin(Renderer r, Color from, Color to, float time, bool disableAtEnd)
		{
			_renderer = r;
			_from = from;
			_to = to;
			_time = time;
			_elapsed = 0f;
			_disableAtEnd = disableAtEnd;
			enabled = true;
		}

		public void Stop()
		{
			enabled = false;
		}

		void Update()
		{
			if (_renderer == null)
			{
				enabled = false;
				return;
			}
			_elapsed += Time.deltaTime;
			// k is clamped to 1. _time is above 0 because StartTween handles shorter times itself.
			float k = System.Math.Min(1f, _elapsed / _time);
			SetDisplayed(_renderer, new Color(_from.r + (_to.r - _from.r) * k, _from.g + (_to.g - _from.g) * k,
				_from.b + (_to.b - _from.b) * k, _from.a + (_to.a - _from.a) * k));
			if (k >= 1f)
			{
				if (_disableAtEnd) _renderer.enabled = false;
				enabled = false;
			}
		}
	}

	// плавное движение вершин меша
	public class VertexTween : MonoBehaviour
	{
		private Mesh _mesh;
		private Vector3[] _from, _to;
		private float _time, _elapsed;

		public void Begin(Mesh mesh, Vector3[] from, Vector3[] to, float time)
		{
			_mesh = mesh;
			_from = from;
			_to = to;
			_time = time;
			_elapsed = 0f;
			enabled = true;
			// A zero or negative time applies the end state at once and disables the component, so
			// Update never divides by 0.
			if (time <= 0f) Apply(1f);
		}

		private void Apply(float k)
		{
			Vector3[] v = new Vector3[_from.Length];
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = _from[i] + (_to[i] - _from[i]) * k;
			}
			_mesh.vertices = v;
			_mesh.RecalculateBounds();
			if (k >= 1f) enabled = false;
		}

		void Update()
		{
			if (_mesh == null)
			{
				enabled = false;
				return;
			}
			_elapsed += Time.deltaTime;
			Apply(System.Math.Min(1f, _elapsed / _time));
		}
	}

	#endregion
}
