using UnityEngine;

namespace ObteRia
{
    public class GameStart : MonoBehaviour // старт игры: висит на главном объекте первой сцены
    {
        void Awake()
        {
            Reg.Init();//реестр с настройками по умолчанию
            Plr.LoadConfig();//настройки игры
            Plr.Init();//профили игроков
            Reg.Load("TEXTS", PList.Url("Language/" + Reg.GetLang() + "/Texts"));//тексты языка

            InputMgr.GetInstance();
            SoundMgr.GetInstance();
            foreach (string snd in new string[] { "ButtonCursorUp", "ButtonPressed", "No", "ConsoleSlideUp", "HintFly", "WritingPen", "HiddenObjectPenalty", "SoundTest", "ElectroSparks", "ElectroSparks2", "ElectroSparks3", "SecretFound" })
            {
                SoundMgr.RegSoundElement(snd, 1f);//общие звуки интерфейса (Resources/Sounds)
            }
            VideoMgr.GetInstance();
            InventoryMgr.GetInstance();
            Reg.Set("MANAGERS", "WindowMgr", WindowMgr.GetInstance());
        }

        void Start()
        {
            // главное меню; без профиля оно само покажет создание профиля (CheckProfileNew)
            Reg.Get<WindowMgr>("MANAGERS", "WindowMgr").Show("MainMenu");
        }
    }
}
