// Stand-in for the screen of Unity's player: what the player would see, as text. An object is seen when its renderer
// draws a mesh or a line inside the camera's view and is not faded out; it can be clicked when a ray from the camera
// through its point hits its collider. The cursor is the one the native cursor plug-in shows. The game's log since the
// last line is printed under it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public static class View
{
	static readonly List<string> _log = new List<string>();

	[DllImport("CursorPlugin")]
	static extern IntPtr CurrentCursor();

	public static void Listen()
	{
		EngineHost.Logged += (kind, message) => _log.Add(kind + ": " + message);
	}

	public static void Print(string line)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("> ").Append(line).Append('\n');
		Camera cam = Camera.main;
		List<string> seen = new List<string>();
		foreach (GameObject go in EngineHost.SceneObjects())
		{
			Vector3 p;
			if (cam == null || !Seen(cam, go, out p)) continue;
			string s = "  see " + Path(go) + " at " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
			SpriteTextMesh text = go.GetComponent<SpriteTextMesh>();
			if (text != null) s += " \"" + text.Text + "\"";
			if (Clickable(cam, go, p)) s += " [click]";
			seen.Add(s);
		}
		seen.Sort(StringComparer.Ordinal);
		foreach (string s in seen) sb.Append(s).Append('\n');
		IntPtr cursor = CurrentCursor();   // the hardware cursor the plug-in shows
		if (cursor != IntPtr.Zero) sb.Append("  cursor ").Append(System.IO.Path.GetFileNameWithoutExtension(Marshal.PtrToStringAnsi(cursor))).Append('\n');
		foreach (string c in EngineHost.GUIControls) sb.Append("  gui ").Append(c).Append('\n');
		foreach (string l in _log) sb.Append("  log ").Append(l.Replace("\n", "\n      ")).Append('\n');
		_log.Clear();
		Console.Write(sb.ToString());
		Console.Out.Flush();
	}

	// The screen point of an object given by its path ("MainMenu/Play"), if it is seen.
	public static bool PointOf(string path, out Vector3 point)
	{
		point = Vector3.zero;
		Camera cam = Camera.main;
		foreach (GameObject go in EngineHost.SceneObjects())
		{
			if (Path(go) == path && cam != null && Seen(cam, go, out point)) return true;
		}
		return false;
	}

	static bool Seen(Camera cam, GameObject go, out Vector3 point)
	{
		point = Vector3.zero;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			if (!t.gameObject.active) return false;
		}
		Renderer r = go.renderer;
		MeshFilter mf = go.GetComponent<MeshFilter>();
		if (r == null || !r.enabled || !(r is LineRenderer) && (mf == null || mf.sharedMesh == null || mf.sharedMesh.vertexCount == 0)) return false;
		Material m = r.sharedMaterial;
		if (m != null && m.color.a <= 0.01f) return false;
		Color[] colors = mf != null ? mf.sharedMesh.colors : null;
		if (colors != null && colors.Length > 0)
		{
			bool any = false;
			foreach (Color c in colors) any |= c.a > 0.01f;
			if (!any) return false;
		}
		Bounds b = r.bounds;
		Vector3 lo = cam.WorldToScreenPoint(b.min), hi = cam.WorldToScreenPoint(b.max);
		point = cam.WorldToScreenPoint(b.center);
		float z = b.center.z - cam.transform.position.z;
		return Math.Min(lo.x, hi.x) < Screen.width && Math.Max(lo.x, hi.x) > 0f
			&& Math.Min(lo.y, hi.y) < Screen.height && Math.Max(lo.y, hi.y) > 0f
			&& z >= cam.nearClipPlane && z <= cam.farClipPlane;
	}

	static bool Clickable(Camera cam, GameObject go, Vector3 point)
	{
		if (go.collider == null) return false;
		foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(point)))
		{
			if (hit.transform == go.transform) return true;
		}
		return false;
	}

	static string Path(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
		return path;
	}
}
