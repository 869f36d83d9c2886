/*
 * Connects MouseListener's ray messages to the owning master control. OnEnable subscribes to eight
 * Ray messages through Msg on this object, and each Ray handler calls a virtual My method. By
 * default enter, down-enter, exit, down and up become DoMouse master messages, while up-exit,
 * up-this and drag do nothing. Subclasses override the My or Call methods to reroute or silence
 * events.
 */
using UnityEngine;

using ObteRia;

public class MouseInteractiveControl : InteractiveControl
{
	//
	//										PRIVATE METHODS
	//

	private void	OnEnable()
	{
		Msg.AddListener(gameObject, "RayMouseEnter", RayMouseEnter);
		Msg.AddListener(gameObject, "RayMouseExit", RayMouseExit);
		Msg.AddListener(gameObject, "RayMouseDownEnter", RayMouseDownEnter);
		Msg.AddListener(gameObject, "RayMouseDown", RayMouseDown);
		Msg.AddListener(gameObject, "RayMouseUp", RayMouseUp);
		Msg.AddListener(gameObject, "RayMouseUpExit", RayMouseUpExit);
		Msg.AddListener(gameObject, "RayMouseUpThis", RayMouseUpThis);
		Msg.AddListener(gameObject, "RayMouseDrag", RayMouseDrag);
	}

	private void	OnDisable ()
	{
		Msg.RemoveListener(gameObject, "RayMouseEnter", RayMouseEnter);
		Msg.RemoveListener(gameObject, "RayMouseExit", RayMouseExit);
		Msg.RemoveListener(gameObject, "RayMouseDownEnter", RayMouseDownEnter);
		Msg.RemoveListener(gameObject, "RayMouseDown", RayMouseDown);
		Msg.RemoveListener(gameObject, "RayMouseUp", RayMouseUp);
		Msg.RemoveListener(gameObject, "RayMouseUpExit", RayMouseUpExit);
		Msg.RemoveListener(gameObject, "RayMouseUpThis", RayMouseUpThis);
		Msg.RemoveListener(gameObject, "RayMouseDrag", RayMouseDrag);
	}

	//
	//										METHODS
	//

	protected override void	DoChangeAlive(bool state)
	{
		base.DoChangeAlive(state);

		#region MouseListener

		if (gameObject != null)
		{
			// Becoming alive adds the MouseListener and a collider if they are absent; dying
			// destroys the listener and the object's collider.
			if (state)
				gameObject.MouseListenerInit(alphaClick);
			else
				gameObject.MouseListenerKill();
		}
		
		// Deactivation always sends an exit to the master, whether or not the cursor was over the
		// object, so a hover state set earlier does not linger.
		if (!state) CallMouseExit();
		
		#endregion MouseListener
	}
	
	private void	RayMouseEnter()
	{
		MyMouseEnter();
	}

	private void	RayMouseExit()
	{
		MyMouseExit();
	}

	private void	RayMouseDownEnter()
	{
		MyMouseDownEnter();
	}

	private void	RayMouseDown()
	{
		MyMouseDown();
	}

	private void	RayMouseUp()
	{
		MyMouseUp();
	}


	private void	RayMouseUpExit()
	{
		MyMouseUpExit();
	}
	
	private void	RayMouseUpThis()
	{
		MyMouseUpThis();
	}

	private void	RayMouseDrag()
	{
		MyMouseDrag();
	}

	//
	//						REDEFINABLE METHODS
	//

	protected virtual void	MyMouseEnter()
	{
		CallMouseEnter();
	}

	/// <summary>
	/// Entering with the button already held counts as a plain enter here; menu buttons override it
	/// to press as well.
	/// </summary>
	protected virtual void	MyMouseDownEnter()
	{
		CallMouseEnter();
	}

	protected virtual void	MyMouseExit()
	{
		CallMouseExit();
	}
	
	protected virtual void	MyMouseDown()
	{
		CallMouseDown();
	}

	protected virtual void	MyMouseUp()
	{
		CallMouseUp();
	}

	protected virtual void	MyMouseUpExit() {}
	protected virtual void	MyMouseUpThis() {}
	protected virtual void	MyMouseDrag() {}

	//

	protected void	CallMouseEnter()
	{
		CallMasterMessage("DoMouseEnter");
	}

	protected virtual void	CallMouseExit()
	{
		CallMasterMessage("DoMouseExit");
	}
	
	protected void	CallMouseDown()
	{
		CallMasterMessage("DoMouseDown");
	}
	
	protected virtual void	CallMouseUp()
	{
		CallMasterMessage("DoMouseUp");
	}
}
