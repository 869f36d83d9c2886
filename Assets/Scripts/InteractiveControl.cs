using UnityEngine;

using ObteRia;

// Общая основа интерактивных (вводных) компонентов: мышь (MouseInteractiveControl и его наследники) и клавиатура
// (KeyboardInteractiveControl). Всё нужное им уже есть в BaseInteractiveControl.
public class InteractiveControl : BaseInteractiveControl
{
}
