using UnityEngine;

namespace ObteRia
{
	/// <summary>
	/// Represents a behaviour of interface control
	/// </summary>
	public class BaseInterfaceControl : BaseControl
	{
		public InterfaceType iInterfaceType;
		public bool alphaClick = false;
	}
}
