using UnityEngine;
using System.Collections.Generic;
using ObteRia;

// Скрипт диалога с незнакомцем в Loc_001 (окно Loc_001dlg): мимика персонажа из дочерних объектов окна
// browsN, eyesN, mouthN (N = 1, 2, ...); разговором управляет консоль (StartDialogue, TalkMessage, StopTalk).
public class Loc001dlgActions : BaseDialogActions
{
    private void Awake()
    {
        Init();
    }

    protected override void CollectAnimationPart()
    {
        Collect(persAnim.brows, "brows");
        Collect(persAnim.eyes, "eyes");
        Collect(persAnim.mouth, "mouth");
    }

    private void Collect(List<GameObject> part, string prefix)
    {
        // Collects prefix1, prefix2 and so on in order, stopping at the first missing number. A
        // gap therefore hides every later part.
        for (int i = 1; ; i++)
        {
            GameObject go = BaseControl.FindChildGO(gameObject, prefix + i, false);
            if (go == null)
            {
                break;
            }
            part.Add(go);
        }
    }
}
