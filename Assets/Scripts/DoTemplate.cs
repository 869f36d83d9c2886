/*
 * Empty skeleton of a Do action whose only behaviour is reporting completion from OnKill.
 */
using System.Collections;
using UnityEngine;

using ObteRia;


public class DoTemplate:Do
{	
	
	#region Constructor
	public DoTemplate() {}
	#endregion
	
	protected override void OnParse(Hashtable hash)
	{
		
	}
	
	protected override void OnInit()
	{

	}
	
	
	protected override void OnUpdate()
	{

	}
	
	
	protected override void OnKill()
	{
		CallbackAction();
	}
}	
