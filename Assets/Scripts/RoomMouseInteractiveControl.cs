/*
 * Sends the four basic ray messages for this object straight to the RoomInterfaceControl on the
 * same object through its Fast methods, instead of as master messages. DoChangeAlive installs or
 * removes the MouseListener and sends the exit as the base does, then caches that
 * RoomInterfaceControl.
 */
using UnityEngine;

using ObteRia;

public class RoomMouseInteractiveControl : MouseInteractiveControl
{
	//
	//										MONO METHODS
	//

	private RoomInterfaceControl	ric;

	private void	OnEnable()
	{
		Msg.AddListener(gameObject, "RayMouseEnter", RayMouseEnter);
		Msg.AddListener(gameObject, "RayMouseExit", RayMouseExit);
		Msg.AddListener(gameObject, "RayMouseDown", RayMouseDown);
		Msg.AddListener(gameObject, "RayMouseUp", RayMouseUp);
	}

	private void	OnDisable()
	{
		Msg.RemoveListener(gameObject, "RayMouseEnter", RayMouseEnter);
		Msg.RemoveListener(gameObject, "RayMouseExit", RayMouseExit);
		Msg.RemoveListener(gameObject, "RayMouseDown", RayMouseDown);
		Msg.RemoveListener(gameObject, "RayMouseUp", RayMouseUp);
	}

	//
	//										PROPERTIES METHODS
	//

	protected override void	DoChangeAlive(bool state)
	{
		base.DoChangeAlive(state);

		#region MouseListener

		if (gameObject != null)
		{
			if (state)
				gameObject.MouseListenerInit(alphaClick);
			else
				gameObject.MouseListenerKill();
		}
		
		if (!state) CallMouseExit();
		
		#endregion MouseListener

		// The Ray handlers call ric without checking it, so they rely on this lookup finding a
		// RoomInterfaceControl on the object.
		if (gameObject != null) ric = gameObject.GetComponent<RoomInterfaceControl>();
	}

	//
	//							PRIVATE METHODS
	//

	private bool	CheckInterfaceCtrl()
	{
		if (ric == null)
		{
			if (Stat.isDebug)
			Debug.LogWarning("RoomInterfaceControl not found", gameObject);

			return false;
		}

		return true;
	}

	private void	RayMouseEnter()
	{
		ric.DoMouseEnterFast();
	}

	private void	RayMouseExit()
	{
		ric.DoMouseExitFast();
	}

	private void	RayMouseDown()
	{
		ric.DoMouseDownFast();
	}

	private void	RayMouseUp()
	{
		ric.DoMouseUpFast();
	}
}
