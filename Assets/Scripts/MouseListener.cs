/*
 * Turns the left mouse button and a raycast from the cursor into per-object enter, exit, down, up
 * and drag messages sent through Msg. DoEvent is static and has to be called each frame from
 * elsewhere. It repeats the drag message, classifies the button, sorts the ray hits by object z,
 * and offers the event to each allowed hit with a MouseListener until one takes it. If none does,
 * it ends the stored hover or press. The static enterObject, downObject and dragObject carry the
 * current targets between frames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ObteRia;



public static class MouseListenerExtensions
{
	//
	//									PUBLIC METHODS
	//

	public static	MouseListener	MouseListenerInit(this GameObject go, bool alphaClickEnable)
	{
		if (go == null) return null;

		MouseListener mouseListener = go.GetComponent<MouseListener>();
		
		// Setup runs only when the component is first added; a later call with a different
		// alphaClickEnable keeps the first setting.
		if (mouseListener == null)
		{
		mouseListener = go.AddComponent<MouseListener>();
		mouseListener.Init(alphaClickEnable);
		}

		return mouseListener;
	}

	public static	void	MouseListenerKill(this GameObject go)
	{
		if (go == null) return;

		MouseListener mouseListener = go.GetComponent<MouseListener>();
		if (mouseListener != null) mouseListener.Kill();
	}
}



public class MouseListener : MonoBehaviour
{
	//
	//											INTERNAL STRUCT
	//

	private enum MouseButton
	{
		None,
		Left,
		LeftDown,
		LeftUp
	}

	//
	//											PROPERTIES
	//

	private bool		isDebug		= false;
	private bool		isDebugDrag	= false;

	/// <summary>
	/// When true, a hit counts only where the main texture's pixel has non-zero alpha.
	/// </summary>
	public bool			alphaClick	= false;
	
	public bool			mouseEnter	= false;
	public bool			mouseDown	= false;
	public bool			mouseDrag	= false;

	/// <summary>
	/// Shared by all listeners, so at most one object is hovered, pressed and dragged at a time; a
	/// reference whose listener is gone is dropped when next used.
	/// </summary>
	public static GameObject	enterObject	= null;
	public static GameObject	downObject	= null;
	public static GameObject	dragObject	= null;

	/// <summary>
	/// Only objects whose iName is in this list pass InputAllowed; while it is null every non-null
	/// object passes.
	/// </summary>
	private static List<string>	_excludeList	= null;

	//
	//											CONSTRUCTORS
	//

	private void	OnDisable()
	{
		Kill();
	}

	//
	//											PUBLIC METHODS
	//

	public void	Init(bool alphaClickEnable)
	{
		alphaClick = alphaClickEnable;

		//

		Collider collider = gameObject.collider;
		// Alpha clicks get a MeshCollider because RaycastHit.textureCoord is filled only for mesh
		// collider hits.
		if (collider == null)
		{
			//По умолчанию добавится дешевый коллайдер, а не точный.

			if (alphaClick)
				gameObject.AddComponent<MeshCollider>();
			else
				gameObject.AddComponent<BoxCollider>();
		}
	}

	public void	Kill()
	{
		Collider collider = gameObject.collider;
		//В любом случае уничтожаем свой коллайдер.

		if (collider != null) Destroy(collider);

		//

		Destroy(this);
	}

	//

	public static void	SetExcludeList(List<string> exList)
	{
		// The old list object is emptied, so passing that same list again leaves an empty list,
		// which lets no object through.
		if (_excludeList != null) _excludeList.Clear();

		_excludeList = exList;
	}

	//

	public static void	DoEvent()
	{
		// Runs before the raycast so the dragged object gets its message each frame even when the
		// cursor has left it.
		DragStored();

		//

		MouseButton mouseButton = MouseButton.None;

		// The enum values are plain 0 to 3, so OR with None just gives Left. An edge then replaces
		// it: on the press frame the result is LeftDown, and on the release frame it is LeftUp.
		if (Input.GetMouseButton				(0)) mouseButton = mouseButton	| MouseButton.Left;
		if (Input.GetMouseButtonDown			(0)) mouseButton = MouseButton.LeftDown;
		else if (Input.GetMouseButtonUp			(0)) mouseButton = MouseButton.LeftUp;

		//
		List<RaycastHit> hitList = GetSortedHitList();
		//

		GameObject go;
		bool mouseEvent = false;

		// Hits come lowest z first; the first one that accepts stops the loop, so objects behind
		// it get nothing this frame.
		for (int i = 0; i < hitList.Count; i ++)
		{
			go = hitList[i].transform.gameObject;

			if (!InputAllowed(go)) continue;
			
			mouseEvent = CheckMouseEvent(go, hitList[i], mouseButton);

			if (mouseEvent) break;
		}

		//

		if (! mouseEvent)
		{
			// No hit took the event. Hovering or holding ends the stored hover, a release off
			// every listener sends UpExit to the pressed object, and a press frame changes
			// nothing.
			switch (mouseButton)
			{
			case MouseButton.None:
				ExitStored();
				break;
			
			case MouseButton.Left:
				ExitStored();
				break;
			
			case MouseButton.LeftDown:
				break;
			
			case MouseButton.LeftUp:
				UpExitStored();
				break;
			}
		}
	}

	//

	public static GameObject	CheckEventFromGO(GameObject go, Vector3 localPosition)
	{
		//Необходимо смещение по z - чтобы бить "вглубь".
		Vector3 position = go.transform.position + localPosition + new Vector3(0.0f, 0.0f, 1.0f);
		
		// Casts along +z from a world point and returns the first allowed hit whose listener
		// passes the alpha test, or null; no state changes and no message is sent.
		List<RaycastHit> hitList = GetSortedHitListFromPoint(position);
		
		GameObject target;
		GameObject recipient = null;
		bool mouseEvent = false;
		
		for (int i = 0; i < hitList.Count; i ++)
		{
			target = hitList[i].transform.gameObject;
			
			if (!InputAllowed(target)) continue;
			
			mouseEvent = CheckMouseEventSafe(target, hitList[i]);

			if (mouseEvent)
			{
				recipient = target;
				break;
			}
		}

		return recipient;
	}

    #region Стандартный луч мыши
	
	private static List<RaycastHit>	GetSortedHitList()
	{
		Ray ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
		
		RaycastHit[] hitArray = Physics.RaycastAll(ray);
		
		List<RaycastHit> hitList = new List<RaycastHit>(hitArray.Length);
		
		hitList.AddRange(hitArray);
		
		// Sorted by each hit object's transform z, not by hit distance, so hits on objects at z 2
		// and z 5 are offered in that order.
		hitList.Sort(CompareHitPositionZ);
		
		return hitList;
	}
	
	private static List<RaycastHit>	GetSortedHitListFromPoint(Vector3 position)
	{
		RaycastHit[] hitArray = Physics.RaycastAll(position, Vector3.forward);
		
		List<RaycastHit> hitList = new List<RaycastHit>(hitArray.Length);
		
		hitList.AddRange(hitArray);
		
		hitList.Sort(CompareHitPositionZ);
		
		return hitList;
	}

    #endregion Стандартный луч мыши
	
	private static int	CompareHitPositionZ(RaycastHit x, RaycastHit y)
	{
		//"левому" элементу - выгодней быть спереди (ближе к камере)
		float fx = x.transform.position.z;
		float fy = y.transform.position.z;
		return fx.CompareTo(fy); //Включает в себя return 0;
	}

	private static bool	CheckMouseEvent(GameObject go, RaycastHit hit, MouseButton mouseButton)
	{
		if (go == null) return false;

		MouseListener mouseListener = go.GetComponent<MouseListener>();
		if (mouseListener == null) return false;

		//

		bool alphaComply = true;
		if (mouseListener.alphaClick) alphaComply = CheckAlpha(hit);
		
		//

		bool useful = false;
		if (alphaComply) useful = mouseListener.Event(mouseButton);
		
		//

		return useful;
	}

	private static bool	CheckMouseEventSafe(GameObject go, RaycastHit hit)
	{
		if (go == null) return false;
		
		MouseListener mouseListener = go.GetComponent<MouseListener>();
		if (mouseListener == null) return false;

		//

		bool alphaComply = true;
		if (mouseListener.alphaClick) alphaComply = CheckAlpha(hit);

		//

		return alphaComply;
	}

	//

	private static bool	CheckAlpha(RaycastHit hit)
	{
		// textureCoord runs from 0 to 1 and is scaled to pixels: (0.5, 0.25) on a 256x128 texture
		// reads pixel (128, 32). GetPixel needs a readable texture.
		Vector2 pos = hit.textureCoord;
		
		GameObject go = hit.transform.gameObject;
		Renderer rr = go.renderer;
		Texture2D tex = rr.sharedMaterial.mainTexture as Texture2D;
		if (tex == null) return false;
		
		pos.x *= tex.width;
		pos.y *= tex.height;

		Color col = tex.GetPixel((int)pos.x, (int)pos.y);

		// Only fully transparent pixels are rejected; any alpha above zero accepts the hit.
		if (col.a == 0f) return false;

		//

		return true;
	}

	//

	private static bool	InputAllowed(GameObject go)
	{
		// Null objects are never allowed. FarClickControl is checked only when the object has no
		// BaseControl.
		if (go != null)
		{
			if (_excludeList == null) return true;

			//

			//У разных объектов может быть одинаковое имя
			BaseControl baseControl = go.GetComponent<BaseControl>();
			if (baseControl != null)
			{
				if (_excludeList.Contains(baseControl.iName)) return true;
			}
			else
			{
				FarClickControl farClickControl = go.GetComponent<FarClickControl>();
				if ((farClickControl != null) && (_excludeList.Contains(farClickControl.iName))) return true;
			}
		}

		return false;
	}

	//
	//										PRIVATE METHODS
	//

	private static void	ExitStored()
	{
		// If the stored object has lost its listener, the reference is just dropped and no exit
		// message is sent.
		if (enterObject != null)
		{
			MouseListener mouseListener = enterObject.GetComponent<MouseListener>();
			if (mouseListener != null) mouseListener.Exit();
			else enterObject = null;
		}
	}

	private static void	UpExitStored()
	{
		if (downObject != null)
		{
			MouseListener mouseListener = downObject.GetComponent<MouseListener>();
			if (mouseListener != null) mouseListener.UpExit();
			else downObject = null;
		}
	}

	private static void	UpStored()
	{
		if (downObject != null)
		{
			if (InputAllowed(downObject))
			{
				MouseListener mouseListener = downObject.GetComponent<MouseListener>();
				if (mouseListener != null) mouseListener.Up();
				else downObject = null;
			}
			else
			{
				downObject = null;
			}
		}
	}

	private static void	DragStored()
	{
		if (dragObject != null)
		{
			if (InputAllowed(dragObject))
			{
				MouseListener mouseListener = dragObject.GetComponent<MouseListener>();
				if (mouseListener != null) mouseListener.Drag();
				else dragObject = null;
			}
			else
			{
				dragObject = null;
			}
		}
	}

	private void	Exit()
	{
		if (mouseEnter)
		{
			mouseEnter = false;
			enterObject = null;

			if (isDebug && Stat.isDebug)
			Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseExit", gameObject);

			Msg.Call(gameObject, "RayMouseExit");
		}
	}

	private void	Enter()
	{
		// A repeat enter on the already hovered object does nothing; otherwise the previous hover
		// is ended first.
		if (! mouseEnter)
		{
			ExitStored();

			mouseEnter = true;
			enterObject = gameObject;

			if (isDebug && Stat.isDebug)
			Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseEnter", gameObject);

			Msg.Call(gameObject, "RayMouseEnter");
		}
	}

	private void	DownEnter()
	{
		// Reached when the button is held over an object not yet hovered. The object takes hover
		// and press but not drag, and only RayMouseDownEnter is sent.
		if (! mouseEnter)
		{
			ExitStored();

			mouseEnter = true;
			enterObject = gameObject;

			mouseDown = true;
			downObject = gameObject;

			if (isDebug && Stat.isDebug)
			Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseDownEnter", gameObject);
			
			Msg.Call(gameObject, "RayMouseDownEnter");
		}
	}

	private void	Down()
	{
		if (! mouseDown)
		{
			// Releases any previous press before this object takes press and drag.
			UpStored();

			mouseDown = true;
			downObject = gameObject;
			
			mouseDrag = true;
			dragObject = gameObject;

			if (isDebug && Stat.isDebug)
			Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseDown", gameObject);
			
			Msg.Call(gameObject, "RayMouseDown");
		}
	}
	
	private void	Drag()
	{
		if (mouseDrag)
		{
			if (isDebug && isDebugDrag && Stat.isDebug)
			Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseDrag " + Time.time, gameObject);
			
			Msg.Call(gameObject, "RayMouseDrag");
		}
	}

	private void	Up()
	{
		if (mouseDown)
		{
			mouseDown = false;
			downObject = null;
			
			mouseDrag = false;
			dragObject = null;

			if (isDebug && Stat.isDebug)
			Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseUp", gameObject);
			
			Msg.Call(gameObject, "RayMouseUp");
		}
	}

	private void	UpExit()
	{
		mouseDown = false;
		downObject = null;

		mouseDrag = false;
		dragObject = null;
		
		if (isDebug && Stat.isDebug)
		Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseUpExit", gameObject);
		
		Msg.Call(gameObject, "RayMouseUpExit");
	}

	private void	UpThis()
	{
		mouseDown = false;
		downObject = null;
		
		mouseDrag = false;
		
		if (isDebug && Stat.isDebug)
		Debug.Log("GO [" + gameObject.name + "] MouseListener.RayMouseUpThis", gameObject);
		
		Msg.Call(gameObject, "RayMouseUpThis");
	}

	/// <summary>
	/// Returns whether this object took the event, which stops DoEvent's hit loop. Hover and press
	/// are always taken. A held button or a release is taken only when nothing is dragged or this
	/// object is the drag target, so while A is dragged over B, B passes the event on.
	/// </summary>
	private bool	Event(MouseButton mouseButton)
	{
		bool useful = false;
		
		switch (mouseButton)
		{
		case MouseButton.None:
			Enter();
			useful = true;
			break;
		
		case MouseButton.Left:
			if	(dragObject == null)
			{
				DownEnter();
				useful = true;
			}
			else if (dragObject == gameObject)
			{
				DownEnter();
				useful = true;
			}
			break;
		
		case MouseButton.LeftDown:
			Down();
			useful = true;
			break;
		
		case MouseButton.LeftUp:
			if	(
				(dragObject == null)
				||
				(dragObject == gameObject)
				)
			{
				Up();

				useful = true;
			}
			break;
		}

		return useful;
	}
}
