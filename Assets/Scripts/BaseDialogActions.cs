/*
 * Animates a dialog character's face. Init gets the window control, builds an empty PersAnim, lets
 * a subclass fill its part lists through CollectAnimationPart, and starts the blink loop. While
 * enabled, the component listens for TalkMessage, StopAll and StopTalk. A TalkMessage with a
 * positive DialogTime starts a talking loop after a 0.2 s pause; it swaps mouth and brow variants
 * at random intervals until the time runs out. Each part list holds alternative images of one
 * feature, and at most one of them is faded in at a time. Init must run before messages arrive,
 * because the handlers use windowControl and persAnim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class BaseDialogActions : MonoBehaviour
{
    #region MonoBehaviour
    private void OnEnable()
    {
        // Listeners are added here and removed in OnDisable, so a disabled dialog no longer reacts
        // to these messages.
        Msg.AddListener(gameObject, "TalkMessage", new MsgDelegate1(TalkMessage));
        Msg.AddListener(gameObject, "StopAll", new MsgDelegate1(StopAll));
        Msg.AddListener(gameObject, "StopTalk", new MsgDelegate1(StopTalk));
    }

    private void OnDisable()
    {
        Msg.RemoveListener(gameObject, "TalkMessage", new MsgDelegate1(TalkMessage));
        Msg.RemoveListener(gameObject, "StopAll", new MsgDelegate1(StopAll));
        Msg.RemoveListener(gameObject, "StopTalk", new MsgDelegate1(StopTalk));
    }
    #endregion

    protected BaseWindowControl windowControl;

    protected PersAnim persAnim;
    //время смены анимации (переменной) при моргании, "хмурости" и прочей мимике
    private float _changeTime = 0.05f;

    public void Init()
    {//этот метод будет вызван в глобальном скрипте финального диалога, соответственно там нужно поменять имя в блоке alias
        windowControl = gameObject.GetComponent<BaseWindowControl>();
        // The lists start empty; until CollectAnimationPart fills them, SetAnimPart loops over
        // nothing.
        persAnim = PersAnim.Create();
        CollectAnimationPart();
        StartCoroutine("EyeCor");
    }

    //перегружаем в "наследниках"
    protected virtual void CollectAnimationPart() { }

    private void TalkMessage(object paramHash)
    {
        Hashtable table = paramHash as Hashtable;
        if (table == null) { return; }

        // DialogTime is the talk length in seconds; zero or a negative value ends the handler
        // without animating.
        float tm = BaseControl.CfgRequiredVal<float>(windowControl.iName, table, "DialogTime");

        if (tm <= 0)
        {
            return;
        }

        // Started by name so that StopTalk and StopAll can stop it by name.
        StartCoroutine("MessageCor", tm);
    }

    protected virtual IEnumerator MessageCor(float tm)
    {
        yield return new WaitForSeconds(0.2f);
        // Checked after the pause so a dialog disabled in the meantime does not start talking.
        if (!enabled)
        {
            yield break;
        }

        yield return StartCoroutine("TalkCor", tm);
    }

    //can overrided for other case
    protected virtual void StopAll(object paramHash)
    {
        // Unlike StopTalk, StopAll also stops the blink loop.
        StopCoroutine("EyeCor");
        StopCoroutine("TalkCor");
        StopCoroutine("MessageCor");
        SoundMgr.StopDialogue();
    }

    private void StopTalk(object paramHash)
    {
        StopCoroutine("TalkCor");
        StopCoroutine("MessageCor");
        SoundMgr.StopDialogue();
    }

    //устанавливает мимику и жесты на основе указанных индексов
    protected void SetPersAnim(PersAnim persAn, int brows, int eyes, int mouth, int hands)
    {
        SetAnimPart(persAn.brows, brows);
        SetAnimPart(persAn.eyes, eyes);
        SetAnimPart(persAn.mouth, mouth);
        SetAnimPart(persAn.hands, hands);
    }

    //устанавливает анимацию по выбранному индексу, остальное скрывает
    protected void SetAnimPart(List<GameObject> path, int num)
    {
        // Exactly the variant at num fades in and every other one fades out; an index outside the
        // list, such as -1, hides them all.
        for (int i = 0; i < path.Count; i++)
        {
            if (i == num)
            {
                Sprt.FadeShow(path[i], true, 1, _changeTime, false, true);
            }
            else
            {
                Sprt.FadeShow(path[i], false, 1, _changeTime, false, true);
            }
        }
    }

    //устанавливает анимацию в режиме "говорения" - разговор на языке персонажей, без слов
    private int SetAnimPartExcept(List<GameObject> path, int num)
    {
        // Builds a list of every index except num and picks one at random, so the new variant
        // differs from the current one. Example: with 3 mouth variants and num 0, arr is {1, 2},
        // and the result is 1 or 2.
        List<int> arr = new List<int>();

        for (int i = 0; i < path.Count; i++)
        {
            if (i != num)
            {
                arr.Add(i);
            }
        }
        int k = Random.Range(0, arr.Count);
        int res = arr[k];
        arr.Clear();

        SetAnimPart(path, res);
        return res;
    }

    private static float GetMouthTime()
    {
        // Random.value lies in [0, 1], so the mouth holds for 0.05 to 0.15 s.
        return (Random.value* 0.1f) + 0.05f;
    }

    private static float GetBrowsTime()
    {
        // Brows hold for 2 to 2.5 s.
        return (Random.value * 0.5f) + 2;
    }

    //общие корутины
    protected IEnumerator EyeCor()
    {
        while (enabled)
        {
            // Index 1 shows for 0.2 s, then index 0 returns until the next cycle.
            SetAnimPart(persAnim.eyes, 1);
            yield return new WaitForSeconds(0.2f);
            if (!enabled)
            {
                yield break;
            }
            SetAnimPart(persAnim.eyes, 0);

            // Gives 5 to 10 s between cycles.
            float eyeTime = (Random.value * 5) + 5;
            yield return new WaitForSeconds(eyeTime);
        }
    }

    protected IEnumerator TalkCor(float tm)
    {
        // Both parts count as index 0 at the start, so the first change picks some other variant.
        int mouth = 0, brows = 0;
        float currTime = Time.time;
        float endTime = currTime + tm;

        float mouthTime = currTime + GetMouthTime();
        float browsTime = currTime + GetBrowsTime();
        //таким образом мы избегаем слишком быстрой смены анимации
        //интервал смены слегка меняется от вызова метода к вызову метода
        //таким образом исключается однообразие анимации

        while (enabled && currTime < endTime)
        {
            // Each part changes only once its own deadline has passed, and then gets a fresh
            // random deadline.
            if (currTime >= mouthTime)
            {//меняем значение

                mouth = SetAnimPartExcept(persAnim.mouth, mouth);
                mouthTime = currTime + GetMouthTime();
            }

            if (currTime >= browsTime)
            {
                //меняем значение

                brows = SetAnimPartExcept(persAnim.brows, brows);
                browsTime = currTime + GetBrowsTime();
            }

            // The loop ticks every 0.05 s, so a mouth deadline of 0.05 to 0.15 s lands on one to
            // three ticks.
            yield return new WaitForSeconds(0.05f);

            if (!enabled)
            {
                yield break;
            }

            // The time is refreshed after the wait, so the loop ends on the first tick at or past
            // endTime.
            currTime = Time.time;
        }
    }


}
