/*
 * Swings the object back and forth around a pivot. It reparents the object under a new empty
 * GameObject at that pivot, then rotates the empty with iTween. The pivot comes from "pos", or
 * else sits half the renderer's height above the object. After init, OnUpdate starts RotateEmpty
 * once, and that coroutine keeps restarting itself, flipping direction each time. OnKill restores
 * the original parent, position and rotation, then destroys the pivot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ObteRia;

public class DoSwing:Do
{	
	private GameObject _target;
	public float _speed 				= 1f;
	public float _angle 				= 1f;
	/// <summary>
	/// Starting angle on the chosen axis, applied instantly in OnInit; a negative value also makes
	/// the first swing go negative.
	/// </summary>
	public float _faza;
	
	private Vector2 _pos;
	
	private bool _hasPos 				= false;
	private int _dir					= 1;
	/// <summary>
	/// Cleared by the first RotateEmpty and never set again, so OnUpdate starts the self-restarting
	/// chain only once.
	/// </summary>
	private bool _canRotate				= true;
	private Vector3 _startPos;
	private Vector3 _startAngle;
	private string _easetype			= "easeInOutQuad";
	private string _axis				= "z";
	
	private GameObject _emptyGo;
	
	#region Constructor
	public DoSwing() {}
	#endregion
	
	protected override void OnParse(Hashtable hash)
	{
		if (hash.Contains("pos")) {
			_pos = (Vector2)hash["pos"];
			_hasPos = true;
		}
		if (hash.Contains("angle")) _angle = (float)hash["angle"];
		if (hash.Contains("speed")) _speed = (float)hash["speed"];
		if (hash.Contains("faza")) _faza = (float)hash["faza"];
		if (hash.Contains("easetype")) _easetype = (string)hash["easetype"];
		if (hash.Contains("axis")) _axis = (string)hash["axis"];
		
	}
	
	protected override void OnInit()
	{
		_target = gameObject;
		string n = _target.name + "_anchor";
		
		// Another DoSwing here that already made a pivot with this name means the object is
		// already swinging, so this one removes itself.
		DoSwing[] dos = GetComponents<DoSwing>();
		for (int i = 0; i < dos.Length; i++)
		{
			if (dos[i]._emptyGo != null && dos[i]._emptyGo.name == n)
			{
				Destroy(this);
				return;
			}
		}
		
		_startPos = _target.transform.localPosition;
		_startAngle = _target.transform.localEulerAngles;
		
		if (!_hasPos)
		{
			// Bounds are in world units but are added to the local y; for a renderer 200 units
			// tall, the pivot sits 100 above the local position.
			float pos = _target.renderer.bounds.size.y/2;
			_pos = new Vector2(_target.transform.localPosition.x, _target.transform.localPosition.y + pos);
		}
		
		_emptyGo = new GameObject();
		_emptyGo.name = n;
		_emptyGo.transform.parent = _target.transform.parent;
		_emptyGo.transform.localPosition = _pos;
		
		// Reparenting keeps the target's world position, so its local position becomes relative to
		// the pivot.
		_target.transform.parent = _emptyGo.transform;
		
		// A zero-time tween that snaps the pivot to the starting angle.
		iTween.RotateTo (_emptyGo, iTween.Hash ("isLocal", true, _axis, _faza, "easetype", iTween.EaseType.linear, "time", 0f));
		
		if (_faza < 0) _dir = -1 * _dir;
		
	}
	
	IEnumerator RotateEmpty()
	{
		_canRotate = false;
		// With angle 10, the pivot tweens to +10, then -10, and so on, each leg taking _speed
		// seconds, so one full back-and-forth takes 2 × _speed.
		iTween.RotateTo (_emptyGo, iTween.Hash("isLocal", true, _axis, (_angle * _dir), "easetype", _easetype, "time", _speed));
		yield return new WaitForSeconds(_speed);
		_dir = -1 * _dir;
		
		StartCoroutine("RotateEmpty");
	}
	
	
	protected override void OnUpdate()
	{
		if (_canRotate)
		{
			StartCoroutine("RotateEmpty");
		}
	}
	
	
	protected override void OnKill()
	{
		StopCoroutine("RotateEmpty");
		// The target is moved back out before the pivot is destroyed, so it is not destroyed along
		// with it.
		_target.transform.parent = _emptyGo.transform.parent;
		
		_target.transform.localPosition = _startPos;
		_target.transform.localEulerAngles = _startAngle;
		Destroy(_emptyGo);
		CallbackAction();
	}
}	
