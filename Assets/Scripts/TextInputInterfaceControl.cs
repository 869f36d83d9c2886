using ObteRia;
using UnityEngine;

// i = {Input, { Exit, InputText } }
/// <summary>
/// Обслуживает интерфейс типа [Текстовый]. Таким образом идет ввод текста.
/// </summary>
public class TextInputInterfaceControl : MasterInterfaceControl
{
    // Период мигания курсора
    private const float cursorBlinkTime = 0.3f;

    // Маркер времени анимации для правильного срабатывания события
    private float _changeTime;


    /// <summary>
    /// Init value string.
    /// </summary>
    /// <remarks>
    /// Dynamic changeable field.
    /// </remarks>
    public string inputText = string.Empty;


    /// <summary>
    /// Init value max string length.
    /// </summary>
    /// <remarks>
    /// Dynamic changeable field.
    /// </remarks>
    public int maxTextLenght = 256;


    /// <summary>
    /// Init value.
    /// </summary>
    /// <remarks>
    /// Dynamic changeable field.
    /// </remarks>
    public bool resetIfPress;


    // Cursor char
    private string _textCursor = "|";


    //------------------------------------------
    // Обязательные методы
    //

    /// <summary>
    /// Метод инициализирует управляемый интерфейс при создании.<br/>
    /// </summary>
    protected override void DoInit()
    {
        base.DoInit();

        if (iConfig.Contains("MaxTextLenght"))
        {
            maxTextLenght = (int)iConfig["MaxTextLenght"];
        }
    }


    /// <summary>
    /// Добавляет скрипт необходимый для выполнения действий клавиатуры.
    /// </summary>
    protected override BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        // Check existing component
        KeyboardInteractiveControl keybrdCtrl = receiver.GetComponent<KeyboardInteractiveControl>();
        if (keybrdCtrl == null)
        {
            // Add keyboard interactive component to object
            keybrdCtrl = receiver.AddComponent<KeyboardInteractiveControl>();
        }

        return keybrdCtrl;
    }



    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        if (iAlive)
        {
            // Check time
            float timeS = Time.time;
            // _changeTime starts at 0, so the first live Update toggles at once. After that it
            // toggles every 0.3 s, which gives a full blink cycle of 0.6 s.
            if (timeS >= _changeTime)
            {
                _changeTime = timeS + cursorBlinkTime;

                CursorBlink();
            }
        }
    }


    /// <summary>
    /// Cursor blink.
    /// </summary>
    public void CursorBlink()
    {
        // Alternates between a space and a bar. The shown text always ends with one cursor
        // character.
        if (_textCursor == " "[0].ToString())
        {
            _textCursor = "|"[0].ToString();
        }
        else
        {
            _textCursor = " "[0].ToString();
        }

        UpdateText();
    }


    /// <summary>
    /// Update text in control.
    /// </summary>
    public void UpdateText()
    {
        gameObject.SpriteTextSet(inputText + _textCursor);
    }


    /// <summary>
    /// Обработчик событий от клавиатуры.
    /// </summary>
    //------------------------------------------
    protected override void DoKeyboardInput()
    {
        // The first keyboard input after the flag is set wipes the old text once, then normal
        // editing resumes.
        if (resetIfPress)
        {
            resetIfPress = false;
            inputText = string.Empty;
        }

        char chr;

        string ns = Input.inputString;
        // One frame may carry several characters, and they are applied in order.
        for (int i = 0; i < ns.Length; i++)
        {
            chr = ns[i];
            if (chr == "\b"[0])
            {
                // Delete last char
                if (inputText.Length != 0)
                {
                    inputText = inputText.Substring(0, inputText.Length - 1);

                    // Update caption
                    UpdateText();

                    CallAction("KeyboardInput");
                }
            }
            else if (chr == "\n"[0] || chr == "\r"[0])
            {
                // Enter key
                CallAction("KeyboardEnter");
            }
            else
            {
                // Add char
                if (inputText.Length < maxTextLenght)
                {
                    // Only letters and digits are kept. Spaces and punctuation are ignored.
                    if (char.IsLetter(chr) || char.IsDigit(chr))
                    {
                        // Generate new string
                        inputText = inputText + chr;

                        // Update caption
                        UpdateText();

                        CallAction("KeyboardInput");
                    }
                }
            }
        }
    }
}
