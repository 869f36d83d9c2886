/*
 * Concrete master control that adds nothing to BaseMasterInterfaceControl.
 */
using UnityEngine;

using ObteRia;

public class MasterInterfaceControl : BaseMasterInterfaceControl
{
}
