/*
 * Decides whether and how a mouse message from an interactive control is passed to its owner
 * through Msg.Call, based on the name of the object plugged into the cursor and the checkObject
 * list. A refused press sets a flag so that the next release is dropped. An accepted press made
 * while holding an object hands that object to ObjectToWork, which stores it as the master
 * control's work object and uses it up when its use count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ObteRia
{
	/// <summary>
	/// Represents a behaviour of interface control
	/// </summary>
	public class BaseInteractiveControl : BaseInterfaceControl
	{
		/// <summary>
		/// Exact names accept the cursor object, a "*" prefix sends presses and releases on as
		/// "Star" messages, and "NoCheck" passes messages through; a null or empty list accepts
		/// only an empty cursor.
		/// </summary>
		public List<string> checkObject;
		/// <summary>
		/// Set by a refused DoMouseDown and cleared on the next CallMasterMessage call, which is
		/// ignored if it is a DoMouseUp.
		/// </summary>
		private bool _wrongObject = false;

		/// <summary>
		/// Writes log message about interface impact
		/// </summary>
		/// <param name="msg">Send message</param>
		private void CallMasterMessageLog(string msg)
		{
			// The lookups below run only for this log output, and fall back to "Unknown" when no
			// window is found.
			if(Stat.isDebug)
			{
				string windowName = "Unknown";
				BaseMasterInterfaceControl masterIntControl = iOwner.GetComponent<BaseMasterInterfaceControl>();
				if(masterIntControl != null && masterIntControl.iOwner != null)
				{
					BaseWindowControl windowControl = masterIntControl.iOwner.GetComponent<BaseWindowControl>();
					if(windowControl != null)
					{
						windowName = windowControl.iName;
					}
				}
				Debug.LogWarning ("In window [" + windowName + "] call local message [" + msg + "] to master interface control [" + this.iName + "] from interactive control on GO [" + gameObject.name + "], checkObject = " + checkObject.ToDebugString() + ", Cursor Plug Object = " + Cur.GetPlugObjectName(), this.gameObject);
			}
		}

		/// <summary>
		/// Call message for master interface control
		/// </summary>
		/// <param name="msg">String message</param>
		protected void CallMasterMessage(string msg)
		{
			BaseMasterInterfaceControl master_interface_control = iOwner.GetControl<BaseMasterInterfaceControl>();
			// The thought is hidden on any press before filtering, so it also happens for presses
			// that are later refused.
			if(msg == "DoMouseDown" && Reg.Get<bool>("COMMON", "ShowThought"))
			{
				Hashtable prms = new Hashtable();
				prms.Add("Sender", master_interface_control);
				BaseWindowControl.CallToWindow(master_interface_control.iOwner.GetControl<BaseWindowControl>().iName, "Console", "HideThought", prms);
			}
			if(_wrongObject)
			{
				_wrongObject = false;
				if(msg == "DoMouseUp")
				{
					return;
				}
			}
			string plug_name = Cur.GetPlugObjectName();
			bool found_check_object = false;
			bool found_star_object = false;
			bool found_no_object = false;
			int count_check_object = 0;
			if(checkObject != null)
			{
				found_check_object = checkObject.Contains(plug_name);
				found_star_object = checkObject.Contains("*" + plug_name);
				found_no_object = checkObject.Contains("NoCheck");
				count_check_object = checkObject.Count;
			}
			// For example, holding "key" against the list {"door"} sends "WrongObject" to the
			// console and returns the object to the inventory; every other message is discarded.
			if(plug_name != string.Empty && !found_check_object && !found_star_object && !found_no_object)
			{
				if(msg == "DoMouseDown")
				{
					_wrongObject = true;
					BaseWindowControl console_window = WindowMgr.GetWindowControl("Console");
					if(console_window != null)
					{
						console_window.CallAction("WrongObject");
						this.GetWindowControl().ObjectToInventory();
					}
				}
				return;
			}
			if(plug_name != string.Empty && found_star_object && !found_no_object)
			{
				if(msg == "DoMouseUp" || msg == "DoMouseDown")
				{
					Msg.Call(iOwner, msg + "Star");
					return;
				}
			}
			// When the master control fails CheckGrantCount, presses and releases become "Wrong"
			// messages, even under "NoCheck".
			if(master_interface_control != null && !master_interface_control.CheckGrantCount())
			{
				if(msg == "DoMouseUp" || msg == "DoMouseDown")
				{
					Msg.Call(iOwner, msg + "Wrong");
					return;
				}
			}
			if(found_no_object)
			{
				Msg.Call(iOwner, msg);
				return;
			}
			// An empty cursor over a non-empty list without "NoCheck" reaches the checks below, so
			// a press becomes "DoMouseDownWrong" there.
			if(found_check_object || (plug_name == string.Empty && count_check_object == 0))
			{
				if(plug_name != string.Empty && msg == "DoMouseDown")
				{
					ObjectToWork(plug_name);
				}
				Msg.Call(iOwner, msg);
				return;
			}
			// Other messages pass here only as enter or exit events; anything else is dropped.
			if(msg == "DoMouseUp" || msg == "DoMouseDown")
			{
				Msg.Call(iOwner, msg + "Wrong");
				return;
			}
			if(msg == "DoMouseEnter" || msg == "DoMouseExit")
			{
				Msg.Call(iOwner, msg);
				return;
			}
		}

		/// <summary>
		/// Sets a selected object as the work object of the master interface control
		/// </summary>
		/// <param name="objName">Object name</param>
		private void ObjectToWork(string objName)
		{
			BaseMasterInterfaceControl master_interface_control = iOwner.GetControl<BaseMasterInterfaceControl>();
			master_interface_control.workObject = objName;
			bool one_shot = InventoryMgr.GetObjectOneShot(objName);
			int use_count = InventoryMgr.GetObjectUseCount(objName);
			bool to_console = false;
			// Outside cheat mode a use count of zero unplugs and disables the object and redraws
			// the console inventory; otherwise a one-shot object goes back to the inventory.
			if(!Reg.GetCheatMode() && use_count == 0)
			{
				Cur.UnplugObject(true);
				Msg.Call ("FarClickPlainDisable");
				InventoryMgr.DisableObject(objName);
				to_console = true;
			}
			else if(one_shot)
			{
				this.GetWindowControl().ObjectToInventory();
			}
			if(to_console)
			{
				Hashtable prms = new Hashtable();
				prms.Add("Sender", master_interface_control);
				BaseWindowControl.CallToWindow(master_interface_control.iOwner.GetControl<BaseWindowControl>().iName, "Console", "DrawInventory", prms);
			}
		}
	}
}
