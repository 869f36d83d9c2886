using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Create returns all four lists empty, never null, so CollectAnimationPart overrides can add to
/// them directly; the index of each entry is the variant number.
/// </summary>
public class PersAnim
{
    //Вспомогательный класс, объединяющий
    //в себе список GameObject-ов по частям туловища
    //каждый игровой объект соответствует варианту изменения этой части туловища персонажа
    public List<GameObject> brows;
    public List<GameObject> eyes;
    public List<GameObject> mouth;
    public List<GameObject> hands;
    public static PersAnim Create()
    {
        PersAnim persAnim = new PersAnim() { brows = new List<GameObject>(), eyes = new List<GameObject>(), mouth = new List<GameObject>(), hands = new List<GameObject>() };
        return persAnim;
    }

}
