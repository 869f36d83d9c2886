using ObteRia;
using UnityEngine;

/// <summary>
/// Window control.<br/>
/// Connects Unity2D application with external data configure.
/// </summary>
public class WindowControl : BaseWindowControl
{
}
