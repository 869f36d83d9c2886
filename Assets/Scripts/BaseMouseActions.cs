using ObteRia;
using UnityEngine;

// Основа мини-игр, где фишки двигают мышью.
public class BaseMouseActions : MGActions
{
	#region [Fields]
	// z фишки, поднятой над полем мини-игры (ближе к камере, чем поле)
	public const float miniGameOutZ = -50.0f;
	#endregion //[Fields]
}
