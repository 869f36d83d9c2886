using System;
using System.Globalization;
using ObteRia;
using UnityEngine;
using System.IO;
using System.Collections;

/// <summary>
/// Sprite font table.
/// </summary>
public class FontDict
{
    /// <summary>
    /// Filename.
    /// </summary>
    private string _filePath;


    /// <summary>
    /// FileFullName.
    /// </summary>
    private string _fileFullName;


    /// <summary>
    /// Сингл.
    /// </summary>
    private static FontDict _instance;


    /// <summary>
    /// Данные.
    /// </summary>
    private Hashtable _dict;


    /// <summary>
    /// Разделители ключа и значений в строке файла.
    /// </summary>
    private readonly string[] _fraseSeparators = new string[] { " ", " ", "=", "," };


    /// <summary>
    /// Создает экземпляр объекта <see cref="T:System.Object"/>.
    /// </summary>
    public FontDict()
    {

    }




    /// <summary>
    /// Создает экземпляр класса.<br/>
    /// Перезагрузка переводов.
    /// </summary>
    public static void Create(string languageName)
    {
        // Create always replaces any existing table; the old one is cleared before the new file is
        // read.
        if (_instance != null)
        {
            _instance._dict.Clear();
            _instance._dict = null;
            _instance = null;

            if (Stat.isDebug)
            {
                Debug.Log("-- Old FontDict instance destroyed --");
            }
        }

        // Create new instance
        _instance = new FontDict();

        // Создаем хранилище для тегов и строк
        _instance._dict = new Hashtable();

        // Load L10N
        _instance._filePath = PathUtils.GetAppPath() + "/Load/Language/" + languageName + "/";

        // Path is <app>/Load/Language/<language>/FontTable.dict.
        _instance._fileFullName = _instance._filePath + "FontTable.dict";

        // Read errors inside Load are caught and logged only in debug builds; the table then keeps
        // whatever lines were read before the error.
        _instance.Load(_instance._fileFullName);

        if (Stat.isDebug)
        {
            Debug.Log("FontDict instance created.");
        }
    }



    /// <summary>
    /// Экземпляр ФонтДикт.
    /// </summary>
    public static FontDict I()
    {
        if (_instance == null)
        {
            // First access without an explicit Create loads the English table.
            Create("English");
        }

        return _instance;
    }


    /// <summary>
    /// Reload this instance.
    /// </summary>
    public static void Reload()
    {
        FontDict fdi = I();
        // Reload rereads into the same table: keys in the file overwrite old values, while keys no
        // longer in the file stay.
        fdi.Load(fdi._fileFullName);
    }



    /// <summary>
    /// Получить фразу по тегу.<br/>
    /// Т.е. получить значения с даннымы для юникода.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <returns>Возвращает значение или null.</returns>
    public object Get(object key)
    {
        // Missing keys give null; stored values are a string for two-token lines or a string[2]
        // for longer ones.
        if (_dict.Contains(key))
        {
            return _dict[key];
        }
        else
        {
            return null;
        }
    }



    /// <summary>
    /// Cont the specified key.
    /// </summary>
    /// <param name="key">Key.</param>
    public bool Cont(object key)
    {
        if (_dict.Contains(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }



    /// <summary>
    /// Добавляет или заменяет значение.
    /// </summary>
    /// <param name="key">Ключ.</param>
    /// <param name="val">Значение.</param>
    private void Set(object key, object val)
    {
        // A later line with the same key overrides an earlier one.
        if (_dict.Contains(key))
        {
            _dict[key] = val;
        }
        else
        {
            _dict.Add(key, val);
        }
    }


    /// <summary>
    /// Загружает из файла.
    /// </summary>
    /// <param name="fileName">Полный путь к файлу.</param>
    private void Load(string fileName)
    {
        string line = "-";

        int findPos;
        string[] frase;
        string[] str;


        // Открываем
        StreamReader streamReader = new StreamReader(fileName);
        try
        {
            // Начинаем поиск строк
            line = streamReader.ReadLine().Trim();

            while (line != null)
            {
                // Text from the first ";" onward is cut when ";" is not in the first column; e.g.
                // "0041 = 3, 0.5 ; A" becomes "0041 = 3, 0.5 ".
                findPos = line.IndexOf(";");
                if (findPos > 0)
                {
                    // Отсекаем комментарий.
                    line = line.Replace(line.Substring(findPos), string.Empty);
                }

                // Разбиваем строку на ключ и значения.
                frase = line.Split(_fraseSeparators, StringSplitOptions.RemoveEmptyEntries);

                // Three or more tokens store the key with the next two as a string[2], and later
                // tokens are ignored; e.g. "0041 = 3, 0.5" stores "0041" -> {"3", "0.5"}.
                if (frase.Length >= 3)
                {
                    // Если больше, то записываем
                    if (frase[0] != null && frase[1] != null && frase[2] != null)
                    {
                        // Записываем два значения в 1 запись.
                        str = new string[] { frase[1], frase[2] };
                        Set(frase[0], str);
                    }
                }
                else if (frase.Length == 2)
                {
                    // Если просто 1:1, то записываем
                    if (frase[0] != null && frase[1] != null)
                    {
                        // Записываем сразу 1X1
                        Set(frase[0], frase[1]);
                    }
                }

                line = streamReader.ReadLine();
            }

            // Закрываем
            streamReader.Close();

            if (Stat.isDebug)
            {
                Debug.Log("FontDict.Loaded " + fileName);
            }

        }
        catch (Exception e)
        {
            if (Stat.isDebug)
            {
                Debug.LogError("FontDict.Load failed: " + e.Message);
            }
        }

    }



}




/// <summary>
/// Only select special and need!
/// </summary>
public class SpriteFontDecode
{
    /// <summary>
    /// Key of symbol not found in resource.<br/>
    /// E.g by default need define symbol rectangle. "NotFound" : "1104 1x1"
    /// </summary>
    public const string undefinedSymbolKey = "NotFound";


    /// <summary>
    /// Undefined symbol local value of symbol.
    /// </summary>
    public const string undefinedSymbolVal = "0";


    /// <summary>
    /// Синглюлятор. Загружает данные о шрифте...
    /// </summary>
    private static SpriteFontDecode _instance;



    #region VAR

    #region FONT
    /// <summary>
    /// Колво символов по X.
    /// </summary>
    public int texX = 16;


    /// <summary>
    /// Aolво символов по Y.
    /// </summary>
    public int texY = 16;
    #endregion


    #endregion


    /// <summary>
    /// Создает экземпляр объекта <see cref="T:System.Object"/>.
    /// </summary>
    public SpriteFontDecode()
    {

    }



    /// <summary>
    /// Single...
    /// </summary>
    public static SpriteFontDecode I()
    {
        if (_instance == null)
        {
            // The default atlas grid is 16 by 16 cells.
            Create(16, 16);
        }

        return _instance;
    }


    /// <summary>
    /// Create the new instance.
    /// </summary>
    /// <param name="fontX">Font X.</param>
    /// <param name="fontY">Font Y.</param>
    public static void Create(int fontX, int fontY)
    {
        if (_instance != null)
        {
            _instance = null;
            if (Stat.isDebug)
            {
                Debug.Log("-- Old SpriteFontDecode instance destroyed --");
            }
        }

        // Create new instance
        _instance = new SpriteFontDecode();

        // texX is the number of columns and texY the number of rows in the atlas grid, as GetTexUV
        // uses them.
        _instance.texX = fontX;
        _instance.texY = fontY;

        if (Stat.isDebug)
        {
            Debug.Log("SpriteFontDecode instance created.");
        }
    }




    /// <summary>
    /// Вычисляет ширину символа в шрифте.
    /// </summary>
    /// <param name="fdi">Дата фонта.</param>
    /// <param name="utf">Требуемый символ.</param>
    public float GetFontWidth(FontDict fdi, char utf)
    {
        // The key is the character code as four uppercase hex digits: 'A' (65) formats as "  41",
        // and the spaces become zeros, giving "0041".
        string hexKey = String.Format("{0,4:X}", Convert.ToInt32(utf));
        hexKey = hexKey.Replace(" ", "0");

        // Characters without an entry use the NotFound entry; if that is missing too, the width is
        // 1.
        if (!fdi.Cont(hexKey))
        {
            hexKey = undefinedSymbolKey;
        }

        // Поиск по тегам в файле языка (H)
        string[] cd = GetEntry(fdi, hexKey);
        if (cd != null)
        {
            // Single-value entries come back with an empty width, meaning a full cell, 1.
            if (cd[1] == string.Empty)
            {
                // Символ с полной мерностью

                return 1f;
            }
            else
            {
                // Символ с отличной от полной мерностью

                float rectLen = Convert.ToSingle(cd[1], CultureInfo.InvariantCulture);

                return rectLen;
            }

        }
        else
        {
            // Не найдено
            return 1f;
        }
    }


    /// <summary>
    /// Вычисляет UV тектурирования символов в шрифте.
    /// </summary>
    /// <param name="fdi">Дата фонта.</param>
    /// <param name="utf">Требуемый символ.</param>
    public Rect GetSpriteUV(FontDict fdi, char utf)
    {
        // "2196": "0"

        string hexKey = String.Format("{0,4:X}", Convert.ToInt32(utf));
        hexKey = hexKey.Replace(" ", "0");

        if (!fdi.Cont(hexKey))
        {
            // level down
            hexKey = undefinedSymbolKey;
        }

        // Поиск по тегам в файле языка (H)
        int texN;
        float texW;
        string[] cd = GetEntry(fdi, hexKey);
        // Empty parts default to atlas cell 0 and full width; a cell index that fails to parse
        // also leaves texN at 0.
        if (cd != null)
        {
            // Номер атласа
            if (cd[0] == string.Empty) cd[0] = "0";

            // Растяжение атласа
            if (cd[1] == string.Empty) cd[1] = "1.0";
            
            // От текста к цифре
            int.TryParse(cd[0], out texN);
            texW = Convert.ToSingle(cd[1], CultureInfo.InvariantCulture);
        }
        else
        {
            // Undefined symbol

            // Assign level-down values
            // Номер атласа
            int.TryParse(undefinedSymbolVal, out texN);
            texW = 1.0f;
        }

        // Missing entries and the NotFound fallback end here alike, with a cell index and a width
        // factor.
        return GetTexUV(texN, texW);
    }


    /// <summary>
    /// Calculates current texture.
    /// </summary>
    /// <returns>The tex U.</returns>
    /// <param name="texN">Tex N.</param>
    /// <param name="texW">Tex W.</param>
    private Rect GetTexUV(int texN, float texW)
    {
        // 8x8/64 chain
        // comp by [0..255]
        // 16x16/256 chain
        // comp by [0..4095]

        // Длина шага atlas[texX * texN]
        Vector2 fontXY = new Vector2(1f / texX, 1f / texY);

        // ny holds the column and nx the row; the cell index runs along a row first.
        int ny = texN % texX;
        int nx = texN / texX;

        // Example with a 16 by 16 grid, texN = 18 and texW = 0.5: cell size 0.0625, column 2, row
        // 1, width 0.03125.
        float xw = fontXY.x * texW;
        // A narrow glyph is centred in its cell: 2 * 0.0625 + (0.0625 - 0.03125) * 0.5 = 0.140625.
        float uvX = ny * fontXY.x + (fontXY.x - xw) * 0.5f;
        // Rows count from the top while UV y grows upward, so row 1 gives 1 - 0.0625 - 0.0625 =
        // 0.875.
        float uvY = 1f - nx * fontXY.y - fontXY.y;
        // Height is always one full cell; only the width is scaled by texW.
        float u = fontXY.y;
        Rect res = new Rect(uvX, uvY, xw, u);

        return res;
    }


    /// <summary>
    /// Returns the entry values; a single value is returned with an empty second value.
    /// </summary>
    private static string[] GetEntry(FontDict fdi, string key)
    {
        object v = fdi.Get(key);
        string s = v as string;
        // A single string is wrapped into a new array {s, ""}, so callers that write into it leave
        // the table untouched; a missing key gives null.
        return s != null ? new string[] { s, string.Empty } : (string[])v;
    }

}





/// <summary>
/// Sprite text.
/// </summary>
public class SpriteText
{
    /// <summary>
    /// The go.
    /// </summary>
    public GameObject go;
    /// <summary>
    /// The stm.
    /// </summary>
    public SpriteTextMesh stm;


    /// <summary>
    /// Create the simple instance.
    /// </summary>
    /// <remarks>
    /// Recomended use create with controller name,
    /// to manipulate gameobject exepr.
    /// </remarks>
    public static SpriteText Create()
    {
        // The three Create overloads differ only in the object name (default "Sprite Text") and
        // the value passed to ReCreateWithMaterial.
        SpriteText newSpriteText = new SpriteText();

        // Generate new GAMEOBJECT mesh object
        newSpriteText.go = new GameObject();

        // What no name?
        newSpriteText.go.name = "Sprite Text";
        newSpriteText.stm = newSpriteText.go.AddComponent<SpriteTextMesh>();
        newSpriteText.stm.ReCreateWithMaterial(false);

        return newSpriteText;
    }


    /// <summary>
    /// Create the simple instance.
    /// </summary>
    /// <remarks>
    /// Recomended use create with controller name,
    /// to manipulate gameobject exepr.
    /// </remarks>
    public static SpriteText Create(string tname)
    {
        SpriteText newSpriteText = new SpriteText();

        // Generate new GAMEOBJECT mesh object
        newSpriteText.go = new GameObject();

        // What's name, please?
        newSpriteText.go.name = tname;
        newSpriteText.stm = newSpriteText.go.AddComponent<SpriteTextMesh>();
        newSpriteText.stm.ReCreateWithMaterial(false);

        return newSpriteText;
    }


    /// <summary>
    /// Create the simple instance.
    /// </summary>
    /// <remarks>
    /// Recomended use create with controller name,
    /// to manipulate gameobject exepr.
    /// </remarks>
    public static SpriteText Create(string tname, bool sharemesh)
    {
        SpriteText newSpriteText = new SpriteText();

        // Generate new GAMEOBJECT mesh object
        newSpriteText.go = new GameObject();

        // What's name, please?
        newSpriteText.go.name = tname;
        newSpriteText.stm = newSpriteText.go.AddComponent<SpriteTextMesh>();
        newSpriteText.stm.ReCreateWithMaterial(sharemesh);

        return newSpriteText;
    }

}





public static class SpriteTextMeshExtentions
{



    /// <summary>
    /// Устанавливает <see cref="UnityEngine.GameObject"/> значение.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="text">Value.</param>
    public static void SpriteTextSet(this GameObject go, string text)
    {
        // Every helper here does nothing, or returns a default, when the object is null or has no
        // SpriteTextMesh.
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // Apply
                stm.Text = text;
            }
        }
    }


    /// <summary>
    /// Возвращает <see cref="UnityEngine.GameObject"/> значение.
    /// </summary>
    /// <param name="go">Go.</param>
    public static string SpriteTextGet(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                return stm.Text;
            }
        }

        // Empty string, not null, for a missing object or component.
        return string.Empty;
    }


    /// <summary>
    /// Возвращает <see cref="UnityEngine.GameObject"/> компонент <see cref="SpriteTextMesh"/>.
    /// </summary>
    /// <param name="go">Go.</param>
    public static SpriteTextMesh SpriteTextGetComponent(this GameObject go)
    {
        SpriteTextMesh stm = null;

        if (go != null)
        {
            stm = go.GetComponent<SpriteTextMesh>();
        }

        return stm;
    }


    /// <summary>
    /// Проверяет является ли <see cref="UnityEngine.GameObject"/> <see cref="SpriteTextMesh"/>.
    /// </summary>
    /// <param name="go">Тестовый <see cref="UnityEngine.GameObject"/>.</param>
    /// <returns>Возвращает {true}, если {go} <see cref="SpriteTextMesh"/>.</returns>
    public static bool IsSpriteText(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// <see cref="SpriteTextMesh"/> re-create fast метод.
    /// </summary>
    /// <param name="go">Go.</param>
    public static void SpriteTextRebuild(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                stm.ReCreateFast();
            }
        }
    }



    /// <summary>
    /// <see cref="SpriteTextMesh"/> re-create size метод.
    /// </summary>
    /// <param name="go">Go.</param>
    public static void SpriteTextRebuildSize(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                stm.ReCreateSize();
            }
        }
    }


    /// <summary>
    /// Устанавливает vertexColor.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="vertexColor">Color.</param>
    public static void SpriteTextVertexColor(this GameObject go, Color vertexColor)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // Apply
                stm.VertexColor = vertexColor;
            }
        }
    }



    /// <summary>
    /// Возвращает vertexColor.
    /// </summary>
    /// <param name="go">Go.</param>
    public static Color SpriteTextGetVertexColor(this GameObject go)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                return stm.VertexColor;
            }
        }

        // White is the fallback colour when no SpriteTextMesh is found.
        return Color.white;
    }



    /// <summary>
    /// Устанавливает alpha of vertexColor.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="vertexAlpha">Сolor alpha value.</param>
    public static void SpriteTextVertexAlpha(this GameObject go, float vertexAlpha)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // Only alpha changes; the current RGB is kept.
                Color stc = stm.VertexColor;
                stc.a = vertexAlpha;

                // Apply
                stm.VertexColor = stc;
            }
        }
    }


    /// <summary>
    /// Устанавливает characterSize.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="characterSize">Character size.</param>
    public static void SpriteTextCharacterSize(this GameObject go, float characterSize)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // Apply
                stm.CharacterSize = characterSize;
            }
        }
    }

    /// <summary>
    /// Устанавливает anchor.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="anchor">TextAnchor.</param>
    public static void SpriteTextAnchor(this GameObject go, TextAnchor anchor)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // Apply
                stm.Anchor = anchor;
            }
        }
    }


    /// <summary>
    /// Устанавливает alignment.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="alignment">TextAlignment.</param>
    public static void SpriteTextAlignment(this GameObject go, TextAlignment alignment)
    {
        if (go != null)
        {
            SpriteTextMesh stm = go.GetComponent<SpriteTextMesh>();
            if (stm != null)
            {
                // Apply
                stm.Alignment = alignment;
            }
        }
    }

}
