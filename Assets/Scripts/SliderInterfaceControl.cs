using UnityEngine;
using ObteRia;

// s = {Slider, { Active, Marker } }

/// <summary>
/// Обслуживает интерфейс типа [Слайдер].
/// </summary>
public class SliderInterfaceControl : MasterInterfaceControl
{
    // Отступ маркера от краёв слайдера
    private const int sliderOffset = 25;

    /// <summary>
    /// Init value float (0..1).
    /// Dynamic changeable field.
    /// </summary>
    public float iValue;


    //------------------------------------------
    // Обязательные методы
    //

    /// <summary>
    /// Добавляет скрипт необходимый для выполнения действий мыши.
    /// </summary>
    /// <param name="receiver">GO Object.</param>
    protected override BaseInteractiveControl AddInteractiveControl(GameObject receiver)
    {
        // Check existing component
        DragMouseInteractiveControl mouseCtrl = receiver.GetComponent<DragMouseInteractiveControl>();
        // Reuses an existing component so repeated initialisation never stacks duplicate drag
        // handlers.
        if (mouseCtrl == null)
        {
            // Add mouse interactive component to object
            mouseCtrl = receiver.AddComponent<DragMouseInteractiveControl>();
        }

        return mouseCtrl;
    }


    /// <summary>
    /// Обработчик простых событий мыши (общий).<br/>
    /// (события требующие обработки в каждом индивидуальном случае)
    /// </summary>
    //------------------------------------------

    protected override void DoMouseEnter()
    {
        TuneCursor(iName);
        SoundMgr.PlaySound(null, "ButtonCursorUp");
        CallAction("MouseEnter");
    }


    protected override void DoMouseExit()
    {
        Cur.Set(Cur.Types.Default);
        CallAction("MouseExit");
    }


    protected override void DoMouseDown()
    {
        TuneCursor(iName);
        SoundMgr.PlaySound(null, "ButtonPressed");
        CallAction("MouseDown");
    }


    protected override void DoMouseUp()
    {
        Cur.Set(Cur.Types.Default);
        CallAction("MouseUp");
    }



    protected override void DoMouseDownWrong()
    {
        TuneCursor(iName);
        SoundMgr.PlaySound(null, "ButtonPressed");
        CallAction("MouseDownWrong");
    }


    protected override void DoMouseDownStar()
    {
        TuneCursor(iName);
        SoundMgr.PlaySound(null, "ButtonPressed");
        CallAction("MouseDownStar");
    }


    protected override void DoMouseUpWrong()
    {
        Cur.Set(Cur.Types.Default);
        CallAction("MouseUpWrong");
    }


    protected override void DoMouseUpStar()
    {
        Cur.Set(Cur.Types.Default);
        CallAction("MouseUpStar");
    }


    /// <summary>
    /// Обработчик простых событий мыши.
    /// </summary>
    /// <remarks>
    /// Двигается вместе с указателем мыши при нажатой клавише.
    /// </remarks>
    protected override void DoMouseDrag()
    {
        // hack!
        ChangeState(InterfaceState.Marker);
        // ChangeState moves the marker and refreshes iValue first, so the MouseDrag handler sees
        // the new value.
        CallAction("MouseDrag");
    }


    /// <summary>
    /// Метод переключает состояние интейфейса.
    /// </summary>
    /// <param name="toState">Новое состояние.</param>
    protected override void ChangeState(InterfaceState toState)
    {
        // Base method
        base.ChangeState(toState);


        GameObject markerGO, activeGO;

        switch (toState)
        {

            // Only the Marker state repositions anything. Other states just fall through after the
            // base switch.
            case InterfaceState.Marker:
                {
                    // Marker
                    markerGO = GetStateGO(InterfaceState.Marker);
                    activeGO = GetStateGO(InterfaceState.ActiveVisible);
                    // The value here is recalculated from where the marker was placed, not from an
                    // earlier Set.
                    iValue = SetSliderPosition(activeGO, markerGO);
                    break;
                }

        }


    }


    /// <summary>
    /// Преобразует экранные координаты курсора мыши в локальные координаты объекта-маркера слайдера.
    /// </summary>
    /// <param name="activeGO">Игровой объект сеттера слайдера.</param>
    /// <param name="markerGO">Игровой объект маркера слайдера.</param>
    /// <returns>Возвращает значение позиции маркера (0..1).</returns>   
    private static float SetSliderPosition(GameObject activeGO, GameObject markerGO)
    {
        MeshFilter mf = activeGO.GetComponent<MeshFilter>();
        if (mf != null)
        {
            Mesh mesh = mf.sharedMesh;
            if (mesh != null)
            {
                Vector3 newPos = Scr.cam.ScreenToWorldPoint(Input.mousePosition);

                Vector3 markerPos = markerGO.transform.position;

                // Only x follows the cursor. The marker keeps its own y and z.
                markerPos.x = newPos.x;

                // Mesh bounds are in mesh space, so they are shifted by the object's world x and
                // then inset by sliderOffset on each side. For example, bounds of -100..100 at x =
                // 0 give a track of -75..75.
                float sliderMinX = mesh.bounds.min.x + activeGO.transform.position.x + sliderOffset;
                float sliderMaxX = mesh.bounds.max.x + activeGO.transform.position.x - sliderOffset;

                if (markerPos.x < sliderMinX) markerPos.x = sliderMinX;
                if (markerPos.x > sliderMaxX) markerPos.x = sliderMaxX;

                // Normalises to 0..1 over the inset track. With the example above, a marker at x =
                // 0 gives 75 / 150 = 0.5. The mesh must be wider than 2 * sliderOffset, or the
                // divisor is zero or negative.
                float val = (markerPos.x - sliderMinX) / (mesh.bounds.size.x - sliderOffset * 2);

                markerGO.transform.position = markerPos;
                return val;
            }
        }

        // Without a MeshFilter or mesh the marker stays put, and the caller stores 0 as the value.
        return 0f;
    }


    /// <summary>
    /// Устанавливает позицию слайдера.
    /// </summary>
    /// <param name="activeGO">Игровой объект сеттера слайдера.</param>
    /// <param name="markerGO">Игровой объект маркера слайдера.</param>
    /// <param name="xpos">Позиция курсора мыши на слайдере (0..1).</param>
    public static void SetSlider(GameObject activeGO, GameObject markerGO, float xpos)
    {
        MeshFilter mf = activeGO.GetComponent<MeshFilter>();
        if (mf != null)
        {
            Mesh mesh = mf.sharedMesh;
            if (mesh != null)
            {
                float sliderRange = mesh.bounds.size.x - sliderOffset * 2;

                Vector3 markerPos = markerGO.transform.position;

                float sliderMinX = mesh.bounds.min.x + activeGO.transform.position.x + sliderOffset;
                float sliderMaxX = mesh.bounds.max.x + activeGO.transform.position.x - sliderOffset;


                // The marker position is clamped to the track, so values outside 0..1 park the
                // marker at an end.
                markerPos.x = sliderRange * xpos + sliderMinX;

                if (markerPos.x < sliderMinX) markerPos.x = sliderMinX;
                if (markerPos.x > sliderMaxX) markerPos.x = sliderMaxX;


                markerGO.transform.position = markerPos;
            }
        }
    }


    /// <summary>
    /// Устанавливает текущее значение слайдера (0..1).
    /// </summary>
    /// <param name="val">Текущее значение (в программе).</param>
    public void Set(float val)
    {
        // The value is stored unclamped, so Get can return a number outside 0..1 even though the
        // marker sits at an end.
        iValue = val;

        GameObject markerGO = GetStateGO(InterfaceState.Marker);
        GameObject activeGO = GetStateGO(InterfaceState.ActiveVisible);

        SetSlider(activeGO, markerGO, iValue);
    }


    /// <summary>
    /// Возвращает текущее значение слайдера (0..1).
    /// </summary>
    /// <returns>Возвращает значение слайдера (0..1)</returns>
    public float Get()
    {
        return iValue;
    }
}
