/*
 * Entering with the button held sends enter and down; UpThis sends up.
 */
using UnityEngine;

using ObteRia;

public class MenuMouseInteractiveControl : MouseInteractiveControl
{
	//
	//											METHODS
	//

	protected override void	MyMouseDownEnter()
	{
		CallMouseEnter();
		CallMouseDown();
	}

	protected override void	MyMouseUpThis()
	{
		CallMouseUp();
	}
}
