/*
 * Hands the basic ray mouse messages for this object directly to the MapInterfaceControl on the
 * same object, calling its Fast methods instead of sending master messages. Only enter, exit, down
 * and up are subscribed. DoChangeAlive installs or removes the MouseListener as the base does,
 * then caches the MapInterfaceControl that the Ray handlers use.
 */
using UnityEngine;

using ObteRia;

public class MapMouseInteractiveControl : MouseInteractiveControl
{
	//
	//										PRIVATE	METHODS
	//

	private MapInterfaceControl	mic;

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
	//											METHODS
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

		// The handlers call mic without checking it, so they rely on this lookup having found a
		// MapInterfaceControl on the object.
		if (gameObject != null) mic = gameObject.GetComponent<MapInterfaceControl>();
	}



	private void	RayMouseEnter()
	{
		mic.DoMouseEnterFast();
	}

	private void	RayMouseExit()
	{
		mic.DoMouseExitFast();
	}

	private void	RayMouseDown()
	{
		mic.DoMouseDownFast();
	}

	private void	RayMouseUp()
	{
		mic.DoMouseUpFast();
	}
}
