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
            foreach (string snd in new string[] { "ButtonCursorUp", "ButtonPressed", "No", "ConsoleSlideUp", "HintFly", "WritingPen", "HiddenObjectPenalty", "SoundTest", "ElectroSparks", "ElectroSparks2", "ElectroSparks3", "SecretFound", "ElectroSparks1", "FireLoop", "Crow1", "Crow2" })
            {
                SoundMgr.RegSoundElement(snd, 1f);//общие звуки интерфейса (Resources/Sounds)
            }
            foreach (string fnt in new string[] { "FontTexture1", "FontTexture2", "FontTexture3", "FontTexture4" })
            {
                Texture2D tex = Resources.Load("Fonts/" + fnt) as Texture2D;
                // A missing texture is skipped, and its key stays unset.
                if (tex != null) Reg.Set("COMMON", fnt, tex);//текстуры спрайтовых шрифтов (Resources/Fonts), их ждут тексты (WaitFntTexture)
            }
            VideoMgr.GetInstance();
            InventoryMgr.GetInstance();
            // Start reads it back under the same "MANAGERS"/"WindowMgr" keys.
            Reg.Set("MANAGERS", "WindowMgr", WindowMgr.GetInstance());

            gameObject.AddComponent<DelayInput>();//гасит ввод 0.2 с после клика и Escape (раньше InputMgr в кадре)
            if (Application.isEditor)
            {
                // игровой редактор: только в редакторе (как и клавиши читов InputMgr), включён, пока включены читы
                // (его Start берёт список всех предметов, который InventoryMgr грузит по CheatsEnable)
                _editor = gameObject.AddComponent<GameEditor>();
                _editor.enabled = Reg.GetCheatMode();
                // Both messages share one handler, which rereads the mode instead of assuming on
                // or off.
                Msg.AddListener("CheatsEnable", new MsgDelegate0(CheatsSwitched));
                Msg.AddListener("CheatsDisable", new MsgDelegate0(CheatsSwitched));
            }
        }

        private GameEditor _editor;

        /// <summary>
        /// It is subscribed only in the editor, after _editor is assigned, so _editor is never null
        /// here.
        /// </summary>
        private void CheatsSwitched()
        {
            _editor.enabled = Reg.GetCheatMode();
        }

        /// <summary>
        /// Start runs after every Awake in the scene, so all the managers created above exist
        /// before the menu opens.
        /// </summary>
        void Start()
        {
            // главное меню; без профиля оно само покажет создание профиля (CheckProfileNew)
            Reg.Get<WindowMgr>("MANAGERS", "WindowMgr").Show("MainMenu");
        }
    }
}
