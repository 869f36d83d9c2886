using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ObteRia;


/// <summary>
/// Основа сценарных FX-префабов (Resources "FX/...", сообщение контрола AddFX / DelFX).
/// Префаб получает на свой объект сообщения: "SetCallback" (имя действия окна), "Init", "Kill".
/// На Init: находит контрол-хозяина (ctrl) и окно (wnd), OnInit, пока FX идёт - отключает интерактив контролов окна,
/// кроме workingControls (имена через запятую), затем OnStart; щелчки мыши передаются в OnClick.
/// Kill: OnKill, возврат интерактива, удаление объекта.
/// Наследники объявляют свои Update/Awake, поэтому FXPrefab не пользуется ни тем, ни другим.
/// </summary>
public class FXPrefab : MonoBehaviour
{
	protected BaseControl		ctrl;				// контрол, запустивший FX
	protected BaseWindowControl	wnd;				// его окно
	protected string			workingControls;	// контролы, которые работают во время FX

	private string	_callbackAction;
	private bool	_inited;
	private bool	_killed;
	private bool	_interactiveDisabled;
	private float	_clickTime = -1f;

	#region Messages

	private void OnEnable()
	{
		// Listeners follow enable state, so a disabled FX object ignores SetCallback, Init and
		// Kill.
		Msg.AddListener(gameObject, "SetCallback", SetCallback);
		Msg.AddListener(gameObject, "Init", Init);
		Msg.AddListener(gameObject, "Kill", KillMsg);

		// сопрограммы останавливаются вместе с объектом - возобновляем
		if (_inited && !_killed) StartCoroutine(ClickCor());
	}

	private void OnDisable()
	{
		Msg.RemoveListener(gameObject, "SetCallback", SetCallback);
		Msg.RemoveListener(gameObject, "Init", Init);
		Msg.RemoveListener(gameObject, "Kill", KillMsg);
	}

	private void SetCallback(object action)
	{
		_callbackAction = action as string;
	}

	private void Init()
	{
		// Init runs once; repeated Init messages are ignored.
		if (_inited) return;
		_inited = true;

		ctrl = FindOwnerControl();
		wnd = BaseControl.GetWindowControl(ctrl);

		// OnInit runs before interactivity is cut, so a subclass can set workingControls there.
		OnInit();

		if (wnd != null && !string.IsNullOrEmpty(workingControls))
		{
			List<string> names = new List<string>();
			foreach (string nm in workingControls.Split(','))
			{
				// Names are trimmed: "A, B" gives "A" and "B".
				names.Add(nm.Trim());
			}
			wnd.DisableInteractiveExceptList(names);
			// The flag makes Kill restore interactivity only when this FX took it away.
			_interactiveDisabled = true;
		}

		OnStart();

		// OnStart may already have called Kill; then no click polling starts.
		if (!_killed) StartCoroutine(ClickCor());
	}

	private void KillMsg()
	{
		Kill();
	}

	#endregion

	#region Hooks

	protected virtual void OnInit() {}		// инициализация

	protected virtual void OnStart() {}		// запуск

	protected virtual void OnClick() {}		// щелчок мыши

	protected virtual void OnKill() {}		// момент уничтожения

	#endregion

	#region Tools

	/// <summary>
	/// Вызывает действие окна, полученное в "SetCallback".
	/// </summary>
	protected void CallbackAction()
	{
		if (wnd != null && !string.IsNullOrEmpty(_callbackAction))
		{
			wnd.CallAction(_callbackAction);
		}
	}

	/// <summary>
	/// Конец FX: OnKill (один раз), интерактив окна возвращается, объект удаляется.
	/// </summary>
	protected void Kill()
	{
		// OnKill and the interactivity restore happen once, but the object is destroyed on every
		// Kill call.
		if (!_killed)
		{
			_killed = true;

			OnKill();

			if (_interactiveDisabled && wnd != null)
			{
				_interactiveDisabled = false;
				wnd.EnableInteractiveByList();
			}
		}

		Destroy(gameObject);
	}

	protected static GameObject FindChildGO(GameObject parentGO, string childName, bool errorLog = true)
	{
		return BaseControl.FindChildGO(parentGO, childName, errorLog);
	}

	private BaseControl FindOwnerControl()
	{
		// ближайший контрол вверх по иерархии (AddFX кладёт FX в объект контрола)
		Transform tr = transform.parent;
		// The search starts at the parent, so a control on the FX object itself is never the
		// owner.
		while (tr != null)
		{
			BaseControl owner = tr.gameObject.GetControl<BaseControl>();
			if (owner != null) return owner;

			tr = tr.parent;
		}
		return null;
	}

	private IEnumerator ClickCor()
	{
		while (!_killed)
		{
			// Waiting a frame first means a press in the frame Init ran is not passed to OnClick.
			yield return null;

			if (_killed) yield break;

			// не больше одного раза за кадр
			if (_clickTime == Time.time) continue;
			_clickTime = Time.time;

			if (Input.GetMouseButtonDown(0)) OnClick();
		}
	}

	#endregion
}
