using UnityEngine;

using ObteRia;

// Мышь с перетаскиванием (слайдер, фишки мини-игр): кроме обычных событий передаёт мастеру "DoMouseDrag",
// пока кнопка держится нажатой над объектом.
public class DragMouseInteractiveControl : MouseInteractiveControl
{
	//
	//											METHODS
	//

	protected override void	MyMouseDrag()
	{
		// Forwarded to the master control's DoMouseDrag, which for a chip calls its "MouseDrag"
		// action.
		CallMasterMessage("DoMouseDrag");
	}
}
