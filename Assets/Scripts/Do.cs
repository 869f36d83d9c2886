using System.Collections;
using UnityEngine;

using ObteRia;


/// <summary>
/// Основа эффектов "Do*", которые контрол подключает к объекту по имени (сообщения Plug / Unplug, частицы CreateChild):
/// SetCallback (необязательно) -> Parse -> Init -> OnUpdate каждый кадр -> Kill.
/// Наследник со своим Update (DoGrassSwiming) скрывает Update основы, как в Unity; после Kill компонент выключен.
/// </summary>
public class Do : MonoBehaviour
{
	protected BaseWindowControl	_wndCtrl;	// окно, которому принадлежит эффект
	protected GameObject		_wndGO;		// его объект

	private string	_callbackAction;
	private bool	_inited;
	private bool	_killed;

	#region Life cycle

	/// <summary>
	/// Окно и его действие, которое эффект вызовет по окончании (CallbackAction).
	/// </summary>
	public void SetCallback(BaseWindowControl wnd, string action)
	{
		_wndCtrl = wnd;
		_callbackAction = action;
	}

	/// <summary>
	/// Параметры эффекта.
	/// </summary>
	public void Parse(Hashtable hash)
	{
		// A null table becomes an empty one, so OnParse overrides can call Contains without a null
		// check.
		if (hash == null) hash = new Hashtable();

		OnParse(hash);
	}

	/// <summary>
	/// Находит окно и запускает эффект.
	/// </summary>
	public void Init()
	{
		// A window given through SetCallback wins; otherwise the nearest control up the hierarchy
		// decides.
		if (_wndCtrl == null) _wndCtrl = FindWindowControl();

		// With no window control found, only the window object is set, and CallbackAction then
		// does nothing.
		if (_wndCtrl != null)
			_wndGO = _wndCtrl.gameObject;
		else
			_wndGO = BaseControl.GetWindowGO(gameObject);

		_inited = true;

		OnInit();
	}

	/// <summary>
	/// Конец эффекта: OnKill, компонент выключен (свой Update наследника больше не идёт) и удалён (один раз).
	/// </summary>
	public void Kill()
	{
		// Kill is idempotent: OnKill, and any callback it makes, run once.
		if (_killed) return;
		_killed = true;

		OnKill();

		// Destroy takes effect only at the end of the frame; disabling first stops a subclass's
		// own Update in the meantime.
		enabled = false;
		Destroy(this);
	}

	#endregion

	#region Hooks

	protected virtual void OnParse(Hashtable hash) {}

	protected virtual void OnInit() {}

	protected virtual void OnUpdate() {}

	protected virtual void OnKill() {}

	#endregion

	#region Tools

	/// <summary>
	/// Вызывает действие окна, заданное в SetCallback.
	/// </summary>
	protected void CallbackAction()
	{
		if (_wndCtrl != null && !string.IsNullOrEmpty(_callbackAction))
		{
			_wndCtrl.CallAction(_callbackAction);
		}
	}

	/// <summary>
	/// На объекте уже есть такой же эффект.
	/// </summary>
	protected bool CheckDouble()
	{
		// Counts components of the exact runtime type, this one included, so more than one means a
		// duplicate.
		Component[] dos = gameObject.GetComponents(GetType());
		return dos.Length > 1;
	}

	private BaseWindowControl FindWindowControl()
	{
		// ближайший контрол вверх по иерархии, от него - окно
		Transform tr = transform;
		while (tr != null)
		{
			BaseControl ctrl = tr.gameObject.GetControl<BaseControl>();
			if (ctrl != null) return BaseControl.GetWindowControl(ctrl);

			tr = tr.parent;
		}
		return null;
	}

	#endregion

	#region Update

	private void Update()
	{
		// OnUpdate runs only between Init and Kill.
		if (_inited && !_killed) OnUpdate();
	}

	#endregion
}
