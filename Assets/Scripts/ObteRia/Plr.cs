/*
 * Keeps player profiles as XML files in per-slot form, where a player file name is its one-based
 * slot number plus the player name encoded as four hex digits per character, and a leading
 * underscore marks the active player. Init scans the folder, fills `names` and `idx`, and then
 * loads either that player's tables or the template tables into Reg sections. ChangeActive, SetCE,
 * Create and Delete rename, copy and delete these files and then reload through LoadProfile. The
 * Save methods write Reg sections back to the same paths. Every path is built from `path`,
 * `pathConfig`, `idx` and `names`, so those fields must agree before any load or save. LoadConfig
 * keeps a separate Config.xml and clears the players folder when its stored build differs from the
 * running one.
 */
using UnityEngine;
using System.Collections;

namespace ObteRia
{
  /// <summary>
  /// Класс для работы с профилями игроков.
  /// </summary>
  public class Plr: MonoBehaviour
  {
    /// <summary>
    /// Scratch table for the PLAYER section; LoadActive fills it from disk and SaveActive refills
    /// it from Reg before writing.
    /// </summary>
    private static Hashtable        _hash;                // Хэш для работы с игроками.

    /// <summary>
    /// Zero-based slot; the slot number in file and folder names is idx + 1.
    /// </summary>
    public  static int              idx                 = -1; // Индекс активного игрока. -1 - не активен.
    /// <summary>
    /// Folder that player files and slot folders are read from and written to; SetCE switches it
    /// between pathConfig/Players and pathConfig/PlayersCE.
    /// </summary>
    public  static string           path;                     // Путь к папке с профайлами игроков.
    public  static string           pathConfig;               // Путь к папке с настройками.
    private static bool             _isInitialized;           // Флаг инициализации.
    /// <summary>
    /// Holds full paths from Directory.GetFiles, which FileToList then cuts down in place to the
    /// bare encoded name.
    /// </summary>
    private static string[]         _files;                   // Массив для файлов профайлов.
    /// <summary>
    /// Indexed by slot; an empty or null entry means a free slot.
    /// </summary>
    public  static string[]         names;                    // Имена игровых профайлов.
    /// <summary>
    /// Read from SETTINGS in Init and used as the length of names, so it must be set before
    /// ClearNames runs.
    /// </summary>
    public  static int              max;                      // Максимальное количество профайлов.
    /// <summary>
    /// True while path points at PlayersCE; SetCE only switches when this differs from the
    /// requested mode.
    /// </summary>
    public  static bool             inCE;                     // Флаг игры в режиме CE.

    /// <summary>
    /// Runs its body once per process. If no file carries the active underscore, the six template
    /// tables are loaded into Reg instead, so Reg holds a PLAYER section even with idx at -1.
    /// </summary>
    public static void Init()
    {
      if (!_isInitialized)
      {
        _hash = new Hashtable();
        // Загрузка общих настроек
        SetPathConfig();
        // Загрузка профайлов
        path  = pathConfig + "/Players";
        max   = Reg.Get<int>("SETTINGS", "MaxPlayers");
        if (!System.IO.Directory.Exists(path))
        {
          System.IO.Directory.CreateDirectory(path);
        }
        var active = GetList();
        if (active)
        {
          LoadProfile();
        }
        else
        {
          LoadStandartActive();
          LoadStandartShared();
          LoadStandartObjects();
          LoadStandartHints();
          LoadStandartSecrets();
          LoadStandartTasks();
        }
        _isInitialized = true;
      }
    }

    /// <summary>
    /// Загрузка игрового профайла.
    /// </summary>
    /// <returns></returns>
    public static bool LoadProfile()
    {
      // The non-short-circuit & makes all six loaders run even after one fails, so every section
      // is refreshed; the result is true only if each loader returned true.
      return LoadActive() & 
             LoadShared() & 
             LoadObjects() & 
             LoadHints() &
             LoadSecrets() &
             LoadTasks();
    }

    /// <summary>
    /// Установка игры из ССЕ или наоборот.
    /// </summary>
    /// <param name="ce"></param>
    public static void SetCE(bool ce)
    {
      if (Stat.isDebug) Debug.LogWarning("SetCE: " + ce + " inCE: " + inCE);
      // The PLAYER Minigames entry is read before the switch and written back after it, so it
      // carries over into whichever PLAYER section LoadProfile installs.
      var worklist = Reg.Get<ArrayList>("PLAYER", "Minigames");
			if (ce)
			{
				// Entering CE needs an active player and does nothing when already in CE. The
				// saves run before path changes, so they write to the folder being left.
				if (Plr.idx != -1 && !inCE)
				{
				  if (Stat.isDebug) Debug.Log("Enter CE player " + Plr.names[Plr.idx]);
				  Plr.SaveActive();
				  Plr.SaveObjects();
				  WindowMgr.UnloadLocations();
					// Смена профайла
				  path = pathConfig + "/PlayersCE";
          if (!System.IO.Directory.Exists(path))
          {
            System.IO.Directory.CreateDirectory(path);
          }
				  // Same naming as the main folder, e.g. slot 0 named "Ann" gives
				  // "1_0041006E006E"; the CE copy keeps the player's slot and name.
				  var player = (idx + 1) + "_" + NameToFile(names[idx]);
				  var fileCE = path + "/" + player + ".xml";
          var fileInactive = path + "/_" + player + ".xml";
				  // A CE player file is copied from the PlayerCE template only when neither its
				  // inactive nor its active form exists, so an earlier CE save is kept.
				  if (!System.IO.File.Exists(fileCE) &&
              !System.IO.File.Exists(fileInactive))
					{
            var fileProfile = PList.Url("PlayerCE");
            System.IO.File.Copy(fileProfile, fileCE, true);
					}
				  // The slot folder is filled with template tables only when it does not exist
				  // yet; an existing folder keeps its saved tables.
				  var playerDir = path + "/" + (idx + 1);
          if (!System.IO.Directory.Exists(playerDir))
          {
            System.IO.Directory.CreateDirectory(playerDir);
            // Копируем таблицу Shared
            var file = PList.Url("Shared");
            var name = playerDir + "/Shared.xml";
            System.IO.File.Copy(file, name, true);
            // The SHARED section is removed from Reg after the fresh Shared copy; LoadProfile
            // below installs it again.
            Reg.DelSection("SHARED");

            // Копируем таблицу Objects
            file = PList.Url("Objects");
            name = playerDir + "/Objects.xml";
            System.IO.File.Copy(file, name, true);

            // Копируем таблицу Hints
            file = PList.Url("Hints");
            name = playerDir + "/Hints.xml";
            System.IO.File.Copy(file, name, true);

            // Копируем таблицу Secrets
            file = PList.Url("Secrets");
            name = playerDir + "/Secrets.xml";
            System.IO.File.Copy(file, name, true);

            // Копируем таблицу Tasks
            file = PList.Url("Tasks");
            name = playerDir + "/Tasks.xml";
            System.IO.File.Copy(file, name, true);
          }
          // Renames to the active form only when the file is still unprefixed; NameActive now
          // works inside PlayersCE because path was switched above.
          if (!System.IO.File.Exists(fileInactive) &&
               System.IO.File.Exists(fileCE)) NameActive(idx, true);
          // LoadProfile reads the active file and slot tables from PlayersCE, so idx and names
          // must still describe the same player.
          LoadProfile();
          inCE = true;
				}
			}
			else
			{
        if (inCE)
				{
				  if (Stat.isDebug) Debug.Log("Enter Main player " + Plr.names[Plr.idx]);
          // Saved while path still points at PlayersCE, so CE progress goes to the CE files before
          // switching back.
          Plr.SaveActive();
          Plr.SaveObjects();
          WindowMgr.UnloadLocations();
          // The main folder's active file was never renamed while in CE, so LoadProfile finds it
          // under the same name.
          path = pathConfig + "/Players";
          LoadProfile();
          inCE = false;
				}
			}
      // Restores the Minigames entry captured at the start into the newly loaded PLAYER section.
      Reg.Set("PLAYER", "Minigames", worklist);
		}

    /// <summary>
    /// Формирует список имеющихся профайлов.
    /// Возвращает true, если есть активный профайл.
    /// </summary>
    /// <returns></returns>
    private static bool GetList()
    {
      var active = false;
      // Only the top-level XML files are listed; the numbered slot folders and their tables are
      // not matched.
      _files = System.IO.Directory.GetFiles(path, "*.xml");
      ClearNames();
      for (int i = 0; i < _files.Length; i++)
      {
        // Once one file is marked active, later results are ignored, but FileToList still runs to
        // fill their names and to demote any extra active file.
        if (active)
        {
          FileToList(i);
        }
        else
        {
          active = FileToList(i);
        }
      }
      return active;
    }

    private static void ClearNames()
    {
      idx   = -1;
      // Every slot starts empty and idx is reset, so a rescan rebuilds the list from the files
      // alone.
      names = new string[max];
    }

    /// <summary>
    /// Преобразует файлы в список имен.
    /// </summary>
    private static bool FileToList(int index)
    {
      var active = false;
      // Cuts the entry down to the file stem, e.g. "…/_1_0041006E006E.xml" becomes
      // "_1_0041006E006E".
      _files[index] = System.IO.Path.GetFileNameWithoutExtension(_files[index]);
      // A leading underscore marks the active profile; it is stripped so the rest parses the same
      // as an inactive file.
      if (_files[index][0].Equals('_'))
      {
        active         = true;
        _files[index] = _files[index].Substring(1);
      }
      // Only names whose second character is an underscore are accepted, so the slot is the single
      // digit before it; other files are skipped with false.
      if (_files[index][1].Equals('_'))
      {
        // "1_0041006E006E" gives pos 1, which maps to names[0].
        var pos = System.Convert.ToInt32(_files[index].Substring(0, 1));
        if (pos > 0 && pos <= max && active)
        {
          // The first active file found takes idx. Any later active file is renamed to the
          // inactive form and reported as not active, so at most one profile stays active.
          if (idx == -1)
          {
            idx = pos - 1;
          }
          else
          {
            active = false;
            FileActive(index, false); //переименовываем некорректный файл
          }
        }
        // Drops the digit and underscore, leaving only the hex name for FileToName.
        _files[index] = _files[index].Substring(2);
        names[pos-1]  = FileToName(_files[index]);
        if (Stat.isDebug) Debug.Log("Player " + pos + ": " + names[pos - 1] + " active: " + active);
        return active;
      }
      // Reached for files that do not follow the slot naming; they add no name and never count as
      // active.
      return  false;
    }

    /// <summary>
    /// Преобразование имени файла в имя игрока.
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    private static string FileToName(string filename)
    {
      // Decodes the NameToFile form: each group of four hex digits is one UTF-16 code unit. A
      // length that is not a multiple of four yields an empty name.
      var res = string.Empty;
      // Вычислим количество символов
      var length = (int)(filename.Length * 0.25f);
      // Проверим имя файла
      var check = filename.Length % 4;
      if (check.Equals(0))
      {
        for (int i = 0; i < length; i++)
        {
          // Вычленим 4 символа.
          var simbol = filename.Substring(i * 4, 4);
          // Преобразуем 4 HEX символа в UCS2
          var key    = System.Convert.ToUInt16(simbol, 16);
          // E.g. "0041006E006E" splits into 0041, 006E, 006E and gives "Ann".
          res       += System.Convert.ToChar(key);
        }
      }
      return res;
    }

    /// <summary>
    /// Устанавливает или отменяет флаг активности для указанного файла.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="active"></param>
    private static void FileActive(int index,bool active)
    {
      // Renames the entry's file between "x.xml" and "_x.xml". It expects _files[index] to hold
      // the stem without the leading underscore, as it does when FileToList calls it. Failures are
      // caught and only logged in debug builds.
      if (_files[index] != null)
      {
        var file = _files[index];
        try
        {
          if (active) // Переименование с активацией
          {
            System.IO.Directory.Move(path + "/" + file + ".xml", path + "/_" + file + ".xml");
          }
          else // Переименование с де активацией
          {
            System.IO.Directory.Move(path + "/_" + file + ".xml", path + "/" + file + ".xml");
          }
        }
        catch (System.Exception e)
        {
           if (Stat.isDebug) Debug.LogError(e);
        }
      }
    }
  

    /// <summary>
    /// Создание нового персонажа.
    /// Копируется профайл по умолчанию.
    /// </summary>
    /// <param name="username"></param>
    public static bool Create(string username, int index)
    {
      // Refuses index -1 and a slot that already has a name; the new file is written without the
      // active underscore, so it does not become active here.
      if (index != -1)
      {
         if (string.IsNullOrEmpty(names[index]))
         {
           // The file name is built the same way SaveActive and LoadActive build it, with slot
           // index + 1 and the hex-encoded name.
           var name = (index + 1) + "_" + NameToFile(username);
           var file = path + "/" + name + ".xml";
           var orig = PList.Url("Player");
           System.IO.File.Copy(orig, file, true);
           names[index] = username;
           // Если такой каталог есть - удаляем
           if (System.IO.Directory.Exists(path + "/" + (index + 1)))
             System.IO.Directory.Delete(path + "/" + (index + 1), true);
           // Создаем каталог
           System.IO.Directory.CreateDirectory(path + "/" + (index + 1));
           // Копируем таблицу Shared
           var url = PList.Url("Shared");
           file = path + "/" + (index + 1) + "/Shared.xml";
           System.IO.File.Copy(url, file, true);
           // Any SHARED section left in Reg is dropped after the slot gets its template Shared
           // table.
           Reg.DelSection("SHARED");

           // Копируем таблицу Objects
           url = PList.Url("Objects");
           file = path + "/" + (index + 1) + "/Objects.xml";
           System.IO.File.Copy(url, file, true);

           // Копируем таблицу Hints
           url = PList.Url("Hints");
           file = path + "/" + (index + 1) + "/Hints.xml";
           System.IO.File.Copy(url, file, true);

           // Копируем таблицу Secrets
           url = PList.Url("Secrets");
           file = path + "/" + (index + 1) + "/Secrets.xml";
           System.IO.File.Copy(url, file, true);

           // Копируем таблицу Tasks
           url = PList.Url("Tasks");
           file = path + "/" + (index + 1) + "/Tasks.xml";
           System.IO.File.Copy(url, file, true);

           if (Stat.isDebug) Debug.Log("Player: " + username + " created");
           // The slot folder is deleted and recreated first, so leftover tables from an earlier
           // player in this slot never carry over.
           return true;
         }
         if (Stat.isDebug) Debug.LogError("Player " + username + " not saved, slot " + index + " is not empty");
      }
      return false;
    }

    /// <summary>
    /// Преобразование имени игрока в имя файла.
    /// </summary>
    /// <param name="playername"></param>
    /// <returns></returns>
    private static string NameToFile(string playername)
    {
      string res = string.Empty;
      for (int i = 0; i < playername.Length; i++)
      {
        // Each character becomes four uppercase hex digits, padded with spaces; 'A' (65) gives "
        // 41", which the Replace turns into "0041".
        res += string.Format("{0,4:X}", System.Convert.ToUInt16(playername[i]));
      }
      // Turns the space padding from the format into zeros so FileToName can parse every group.
      res = res.Replace(" ", "0");
      return res;
    }

    /// <summary>
    /// Смена активного профайла. Возвращает true, если такой профиль существует.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="save"></param>
    /// <returns></returns>
    public static bool ChangeActive(int index, bool save = true)
    {
      // With save true, only the PLAYER and OBJECTS sections are written; the other tables keep
      // whatever was last saved. The old file loses its underscore before the new one gains it.
      if (idx != -1)
      {
        if (save)
        {
          SaveActive();
          SaveObjects();
        }
        WindowMgr.UnloadLocations();
        // Must run while idx still names the old slot, since NameActive builds the path from
        // names[idx].
        NameActive(idx,false);
      }
      NameActive(index, true);
      idx = index;
      // The result reports whether all six tables loaded, not only whether the rename worked,
      // because rename errors are caught inside NameActive.
      return LoadProfile();
    }

    /// <summary>
    /// Сохраняем Main Character.
    /// </summary>
    public static bool SaveActive()
    {
      if (idx == -1)
      {
        if (Stat.isDebug) Debug.LogError("Active player not found");
        return false;
      }
      // Writes the whole PLAYER section to the active file, whose name has the underscore prefix.
      _hash       = Reg.GetSection("PLAYER");
      var result  = PList.Save(path + "/_" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml",
                               _hash, false);
      if (result != string.Empty)
      {
        Debug.LogError("Player " + names[idx] + " not saved: " + result);
      }
      // Once a player is active this returns true even when PList.Save reported an error; the
      // error is only logged.
      return true;
    }

    /// <summary>
    /// Загружаем plist файл активного профайла.
    /// </summary>
    /// <param name="plistName"></param>
    /// <returns></returns>
    private static Hashtable LoadPlist(string plistName)
    {
      if (idx != -1)
      {
        Hashtable hash = new Hashtable();
        // Tables live in a folder named by slot number, e.g. path/1/Shared.xml for idx 0.
        var file       = path + "/" + (idx + 1) + "/" + plistName + ".xml";
        var result     = PList.Load( file, hash );
        if (result == string.Empty)
        {
          return hash;
        }
        else
        {
          if (Stat.isDebug) Debug.LogError("Plist [" + plistName + "] not loaded: " + result);
          return null;
        }
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Player not found. Try load plist [" + plistName + "]");
        return null;
      }
    }

    /// <summary>
    /// Сохраняет plist файл в профайл игрока.
    /// </summary>
    /// <param name="plistName"></param>
    /// <param name="plistHash"></param>
    public static bool SavePlist(string plistName, Hashtable plistHash)
    {
      if (idx != -1)
      {
        // Null is returned by LoadPlist and false here when no player is active, so callers fall
        // back or skip the write.
        var file    = path + "/" + (idx + 1) + "/" + plistName + ".xml";
        var result  = PList.Save( file, plistHash, false );
        if (result == string.Empty)
        {
          return true;
        }
        else
        {
          if (Stat.isDebug) Debug.LogError("Plist [" + plistName + "] not saved: " + result);
          return false;
        }
      }
      return false;
    }

    private static void NameActive(int index, bool active)
    {
      // An empty slot is skipped with no rename. Delete relies on this when it clears the deleted
      // name before ChangeActive.
      if (!string.IsNullOrEmpty(names[index]))
      {
        // Same stem as in FileActive, built from the stored name instead of the scanned file list.
        var name = (index + 1) + "_" + NameToFile(names[index]);
        try
        {
          if (active) // Переименование с активацией
          {
            System.IO.Directory.Move(path + "/" + name + ".xml", path + "/_" + name + ".xml");
          }
          else // Переименование с де активацией
          {
            System.IO.Directory.Move(path + "/_" + name + ".xml", path + "/" + name + ".xml");
          }
        }
        catch (System.Exception e)
        {
          if (Stat.isDebug) Debug.LogError(e);
        }
      }
    }

    /// <summary>
    /// Loads the CONFIG section from pathConfig/Config.xml and builds it from the template when the
    /// file is missing.
    /// </summary>
    public static bool LoadConfig()
    {
      SetPathConfig();
      var result = string.Empty;
      var file   = pathConfig + "/Config.xml";
      Hashtable hash = null;
      // Профайл отсутствует - создаем новый
      if (!System.IO.File.Exists(file))
      {
        result = CreateConfig();
      }
      else
      {
        hash   = new Hashtable();
        // The CONFIG section is installed in Reg before the version check, which reads Build from
        // it.
        result = PList.Load(file, hash);
        if (result == string.Empty)
        {
          // Если файл из другой версии игры - уничтожаем его и пересоздаем.
          Reg.SetSection("CONFIG", hash);
          // On a build mismatch, CheckConfigVersion has already removed or moved the Players
          // folder before the config is rebuilt.
          if (!CheckConfigVersion())
          {
            if (Stat.isDebug) Debug.Log("Config from another build. Create new");
            CreateConfig();
          }
        }
      }

      // Success is judged by the first load or create result; the CreateConfig call after a
      // mismatch does not change result.
      if (result == string.Empty)
      {
        if (Stat.isDebug) Debug.Log("Config profile loaded");
        return true;
      }
      Debug.LogError("Unable to open Config profile: " + result);
      return false;
    }

    /// <summary>
    /// Создаем config-файл для новой игры или при не совпадении версий.
    /// </summary>
    /// <returns></returns>
    private static string CreateConfig()
    {
      // The template config is loaded into CONFIG, stamped with the running build and written
      // straight to disk, so the next LoadConfig passes the version check.
      var url    = PList.Url("Config");
      var result = Reg.Load("CONFIG", url);
      Reg.Set<string>("CONFIG", "Build", Reg.Get<string>("SETTINGS", "Build"));
      SaveConfig();
      return result;
    }

    public static bool SaveConfig()
    {
      var hash   = Reg.GetSection("CONFIG");
      var result = PList.Save(pathConfig + "/Config.xml", hash, false);
      if (result == string.Empty)
      {
        if (Stat.isDebug) Debug.Log("Config saved");
        return true;
      }
      Debug.LogError("Config profile not saved: " + result);
      return false;
    }

    private static bool CheckConfigVersion()
    {
      var build       = Reg.Get<string>("SETTINGS", "Build");
      var configBuild = Reg.Get<string>("CONFIG", "Build");
      // Compares the build stored in CONFIG with the one in SETTINGS. A missing Build in either
      // section only matches when both are missing.
      if (build == configBuild)
      {
        return true;
      }
      else// Версия не совпадает. Удаляем каталог с игроками.
      {
        // Debug builds keep the old profiles by moving the folder aside, e.g. Players becomes
        // Players.0.00 when the config had no build.
        if (Stat.isDebug) // переименовываем в тестовом режиме
        {
          if (string.IsNullOrEmpty(configBuild)) configBuild = "0.00";
          System.IO.Directory.Move(pathConfig + "/Players", pathConfig + "/Players." + configBuild);
        }
        else// Стираем в релизе
        {
          // Release builds delete every profile recursively; Init recreates an empty Players
          // folder when it runs afterwards.
          System.IO.Directory.Delete(pathConfig + "/Players", true);
        }
        return false;
      }
    }

    private static void SetPathConfig()
    {
      // The path is computed only while pathConfig is empty, so the Extend and Survey settings are
      // read once, and the later checks keep that value.
      if (string.IsNullOrEmpty(pathConfig))
      {
        pathConfig = PathUtils.GetUserPath();
        // Both suffixes can apply, giving user path + "/CE/Survey".
        if (Reg.Get<bool>("SETTINGS", "Extend"))
        {
          pathConfig += "/CE";
        }
        if (Reg.Get<bool>("SETTINGS", "Survey"))
        {
          pathConfig += "/Survey";
        }
      }

      // Runs on every call, so a folder removed after the first call is created again.
      if (!System.IO.Directory.Exists(pathConfig))
      {
        System.IO.Directory.CreateDirectory(pathConfig);
      }
    }

    /// <summary>
    /// Загружает файл Main Character
    /// </summary>
    /// <returns></returns>
    private static bool LoadActive()
    {
      if (idx == -1)
      {
        if (Stat.isDebug) Debug.LogError("Active player not found");
        return false;
      }
      // A fresh table is used so no keys from a previous player survive into the new PLAYER
      // section.
      _hash = new Hashtable();
      var result = PList.Load(path + "/_" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml", _hash);
      if (result == string.Empty)
      {
        // CheckAchievements reads PLAYER from Reg, so the section must be set before it runs.
        Reg.SetSectionUnsafe("PLAYER", _hash);
        CheckAchievements();
        if (Stat.isDebug) Debug.Log("Active player " + names[idx] + " profile loaded");
        return true;
      }
      Debug.LogError("Unable to open active player profile: " + result);
      return false;
    }

    /// <summary>
    /// Проверяем секцию Achievements в сохраненных играх
    /// </summary>
    private static void CheckAchievements()
    {
      var asp = Reg.GetSection("PLAYER");
      if (asp == null)
      {
        if (Stat.isDebug) Debug.LogError("Section PLAYER not found in Reg");
        return;
      }

      // Profiles with no Achievements table get a default one; an existing table is left as it is,
      // even if it lacks some of these keys.
      var atm = asp["Achievements"] as Hashtable;
      if (atm == null)
      {
        // 27 entries: the counters start at 0 and every other entry starts as false.
        atm= new Hashtable();
        atm.Add("MG1", false);
        atm.Add("MG10", false);  
        atm.Add("MG_All", false);
        atm.Add("MGCounter", 0);

        atm.Add("HO1", false);
        atm.Add("HO10", false);  
        atm.Add("HO_All", false);
        atm.Add("HOCounter", 0);

        atm.Add("Upgrade1", false);
        atm.Add("Upgrade10", false);  
        atm.Add("UpgradeAll", false);
        atm.Add("UpgradeCounter", 0);

        atm.Add("TrophyAll", false);

        atm.Add("SecretsAll", false);

        atm.Add("gameplay12", false);
        atm.Add("gameplay13", false);
        atm.Add("gameplay14", false);
        atm.Add("gameplay15", false);
        atm.Add("gameplay16", false); 
        atm.Add("gameplay17", false); 
        atm.Add("gameplay18", false); 
        atm.Add("gameplay19", false); 
        atm.Add("gameplay20", false); 
        atm.Add("gameplay21", false); 
        atm.Add("gameplay22", false); 
        atm.Add("gameplay23", false); 
        atm.Add("gameplay24", false); 

        // The new table is saved at once, so the active file contains it on the next load.
        Reg.Set("PLAYER", "Achievements", atm);
        SaveActive();
      }
    }

    /// <summary>
    /// Загружает Shared таблицу
    /// </summary>
    private static bool LoadShared()
    {
      // Each Load* table method follows the same pattern: take the player's file, or fall back to
      // the template when it is missing or unreadable.
      var file   = LoadPlist("Shared");
      if (file != null)
      {
        Reg.SetSectionUnsafe("SHARED", file);
        if (Stat.isDebug) Debug.Log("Player's Shared table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Player's Shared table not found");
        // The fallback fills SHARED from the template but leaves the player's folder untouched
        // until SaveShared writes it.
        return LoadStandartShared();
      }
    }

    private static bool LoadStandartActive()
    {
      // Fills PLAYER from the default profile; Init uses this when no profile is active.
      var result = Reg.Load("PLAYER", PList.Url("Player"));
      if (!(string.IsNullOrEmpty(result)))
      {
        if (Stat.isDebug) Debug.LogError("Error load standart Player profile: " + result);
        return false;
      }
      return true;
    }
    
    /// <summary>
    /// Загружает таблицу из resources
    /// </summary>
    private static bool LoadStandartShared()
    {
      var result = Reg.Load("SHARED", PList.Url("Shared"));
      if (string.IsNullOrEmpty(result))
      {
        if (Stat.isDebug) Debug.Log("Standart Shared table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Error load standart Shared table: " + result);
        return false;
      }
    }

    /// <summary>
    /// Сохраняет Shared таблицу
    /// </summary>
    public static bool SaveShared()
    {
      // Each Save* table method writes its Reg section to the active slot folder and returns false
      // when no player is active or the write fails.
      return SavePlist("Shared", Reg.GetSection("SHARED"));
    }

    /// <summary>
    /// Загружает Objects таблицу
    /// </summary>
    public static bool LoadObjects()
    {
      var file   = LoadPlist("Objects");
      if (file != null)
      {
        Reg.SetSectionUnsafe("OBJECTS", file);
        if (Stat.isDebug) Debug.Log("Player's Objects table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Player's Objects table not found");
        return LoadStandartObjects();
      }
    }

    /// <summary>
    /// Загружает таблицу из resources
    /// </summary>
    public static bool LoadStandartObjects()
    {
      var result = Reg.Load("OBJECTS", PList.Url("Objects"));
      if (string.IsNullOrEmpty(result))
      {
        if (Stat.isDebug) Debug.Log("Standart Objects table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Error load standart Objects table: " + result);
        return false;
      }
    }

    /// <summary>
    /// Сохраняет Objects таблицу
    /// </summary>
    public static bool SaveObjects()
    {
      // ChangeActive and SetCE call this and SaveActive before switching players.
      return SavePlist("Objects", Reg.GetSection("OBJECTS"));
    }

    /// <summary>
    /// Загружает Hints таблицу
    /// </summary>
    public static bool LoadHints()
    {
      var file = LoadPlist("Hints");
      if (file != null)
      {
        Reg.SetSectionUnsafe("HINTS", file);
        if (Stat.isDebug) Debug.Log("Player's Hints table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Player's Hints table not found");
        return LoadStandartHints();
      }
    }

    /// <summary>
    /// Загружает таблицу из resources
    /// </summary>
    public static bool LoadStandartHints()
    {
      var result = Reg.Load("HINTS", PList.Url("Hints"));
      if (string.IsNullOrEmpty(result))
      {
        if (Stat.isDebug) Debug.Log("Standart Hints table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Error load standart Hints table: " + result);
        return false;
      }
    }

    /// <summary>
    /// Сохраняет Hints таблицу
    /// </summary>
    public static bool SaveHints()
    {
      return SavePlist("Hints", Reg.GetSection("HINTS"));
    }

    /// <summary>
    /// Загружает Tasks таблицу
    /// </summary>
    public static bool LoadTasks()
    {
      var file = LoadPlist("Tasks");
      if (file != null)
      {
        Reg.SetSectionUnsafe("TASKS", file);
        if (Stat.isDebug) Debug.Log("Player's Tasks table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Player's Tasks table not found");
        return LoadStandartTasks();
      }
    }

    /// <summary>
    /// Загружает таблицу из resources
    /// </summary>
    public static bool LoadStandartTasks()
    {
      var result = Reg.Load("TASKS", PList.Url("Tasks"));
      if (string.IsNullOrEmpty(result))
      {
        if (Stat.isDebug) Debug.Log("Standart Tasks table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Error load standart Tasks table: " + result);
        return false;
      }
    }

    /// <summary>
    /// Сохраняет Tasks таблицу
    /// </summary>
    public static bool SaveTasks()
    {
      return SavePlist("Tasks", (Reg.GetSection("TASKS")));
    }

    /// <summary>
    /// Загружает Secrets таблицу
    /// </summary>
    public static bool LoadSecrets()
    {
      var file = LoadPlist("Secrets");
      if (file != null)
      {
        Reg.SetSectionUnsafe("SECRETS", file);
        if (Stat.isDebug) Debug.Log("Player's Secrets table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Player's Secrets table not found");
        return LoadStandartSecrets();
      }
    }

    /// <summary>
    /// Загружает таблицу из resources
    /// </summary>
    public static bool LoadStandartSecrets()
    {
      var result = Reg.Load("SECRETS", PList.Url("Secrets"));
      if (string.IsNullOrEmpty(result))
      {
        if (Stat.isDebug) Debug.Log("Standart Secrets table loaded");
        return true;
      }
      else
      {
        if (Stat.isDebug) Debug.LogError("Error load standart Secrets table: " + result);
        return false;
      }
    }

    /// <summary>
    /// Сохраняет Secrets таблицу
    /// </summary>
    public static bool SaveSecrets()
    {
      return SavePlist("Secrets", (Reg.GetSection("SECRETS")));
    }

    /// <summary>
    /// Возвращает имя активного профайла
    /// </summary>
    /// <returns></returns>
    public static string GetActive()
    {
      // An empty string rather than null signals that no profile is active.
      if (idx != -1)
      {
        return names[idx];
      }
      return string.Empty;
    }
    
    /// <summary>
    /// Удаляет активный профиль
    /// </summary>
    /// <returns></returns>
    public static bool Delete(bool ce = true)
    {
      if (Stat.isDebug) Debug.Log("Delete active: " + idx + ". " + names[idx] + ". Delete CE: " + ce);
      if (idx != -1)
      {
        try
        {
          // Both the active and inactive file names are deleted, since the deleted player may be
          // in either state.
          System.IO.File.Delete(path + "/_" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml");
          System.IO.File.Delete(path + "/" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml");
          if (System.IO.Directory.Exists(path + "/" + (idx + 1)))
            System.IO.Directory.Delete(path + "/" + (idx + 1), true);
          // The CE files are addressed under pathConfig/PlayersCE directly, whatever folder path
          // currently points to.
          if (ce)
          {
            // Удаляем НЕактивный CE-профайл
            if (System.IO.File.Exists(pathConfig + "/PlayersCE/_" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml"))
              System.IO.File.Delete(pathConfig + "/PlayersCE/_" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml");
            // Удаляем активный CE-профайл
            if (System.IO.File.Exists(pathConfig + "/PlayersCE/" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml"))
              System.IO.File.Delete(pathConfig + "/PlayersCE/" + (idx + 1) + "_" + NameToFile(names[idx]) + ".xml");
            // Удаляем каталог CE-профайлов
            if (System.IO.Directory.Exists(pathConfig + "/PlayersCE/" + (idx + 1)))
              System.IO.Directory.Delete(pathConfig + "/PlayersCE/" + (idx + 1), true);
          }
        }
        catch (System.Exception e)
        {
          Debug.LogError(e);
        }
        if (Stat.isDebug) Debug.Log("Player " + names[idx] + " destroyed. Delete CE: " + ce);
        // The name is cleared before ChangeActive, so its NameActive call on the old slot finds an
        // empty name and renames nothing.
        names[idx] = string.Empty;
        // Если есть профиль ниже - загружаем
        var find = false;
        // The nearest lower occupied slot is tried first, then higher slots; e.g. deleting slot 2
        // with slots 1 and 3 filled makes slot 1 active.
        for (int i = idx - 1; i >= 0; i--)
        {
          if (!string.IsNullOrEmpty(names[i]))
          {
            find = true;
            // save is false because the old profile's files are already gone.
            ChangeActive(i, false);
            break;
          }
        }
        // Если есть профиль выше по списку - загружаем
        if (!find)
        {
          for (int i = idx + 1; i < max; i++)
          {
            if (!string.IsNullOrEmpty(names[i]))
            {
              find = true;
              ChangeActive(i, false);
              break;
            }
          }
        }
        // With no other profile left, idx becomes -1 and Reg still holds the deleted player's
        // sections.
        if (!find)
        {
          idx = -1;
        }
        return true;
      }
      if (Stat.isDebug) Debug.LogError("Player " + names[idx] + " not found");
      return false;
    }

    public static bool Delete(int idxPlayer, bool ce = true)
    {
      if (Stat.isDebug) Debug.Log("Delete " + idxPlayer + ". " + names[idxPlayer] + " active: " + idx + ". " + names[idx]);
      // Needs some active player even to delete another slot; a new active player is picked only
      // when the deleted slot was the active one.
      if (idx != -1)
      {
        try
        {
          System.IO.File.Delete(path + "/_" + (idxPlayer + 1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
          System.IO.File.Delete(path + "/" + (idxPlayer + 1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
          if (System.IO.Directory.Exists(path + "/" + (idxPlayer + 1)))
            System.IO.Directory.Delete(path + "/" + (idxPlayer + 1), true);
          if (ce)
          {
            // Удаляем НЕактивный CE-профайл
            if (System.IO.File.Exists(pathConfig + "/PlayersCE/_" + (idxPlayer + 1) + "_" + NameToFile(names[idxPlayer]) + ".xml"))
              System.IO.File.Delete(pathConfig + "/PlayersCE/_" + (idxPlayer + 1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
            // Удаляем активный CE-профайл
            if (System.IO.File.Exists(pathConfig + "/PlayersCE/" + (idxPlayer + 1) + "_" + NameToFile(names[idxPlayer]) + ".xml"))
              System.IO.File.Delete(pathConfig + "/PlayersCE/" + (idxPlayer + 1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
            // Удаляем каталог CE-профайлов
            if (System.IO.Directory.Exists(pathConfig + "/PlayersCE/" + (idxPlayer + 1)))
              System.IO.Directory.Delete(pathConfig + "/PlayersCE/" + (idxPlayer + 1), true);
          }
        }
        catch (System.Exception e)
        {
          Debug.LogError(e);
        }
        if (Stat.isDebug) Debug.Log("Player " + names[idxPlayer] + " destroyed");
        names[idxPlayer] = string.Empty;
        // Deleting a slot that is not active leaves idx and the loaded sections unchanged.
        if (idx == idxPlayer)
        {
          // Если есть профиль ниже - загружаем
          var find = false;
          for (int i = idx - 1; i >= 0; i--)
          {
            if (!string.IsNullOrEmpty(names[i]))
            {
              find = true;
              ChangeActive(i, false);
              break;
            }
          }
          // Если есть профиль выше по списку - загружаем
          if (!find)
          {
            for (int i = idx + 1; i < max; i++)
            {
              if (!string.IsNullOrEmpty(names[i]))
              {
                find = true;
                ChangeActive(i, false);
                break;
              }
            }
          }
          if (!find)
          {
            idx = -1;
          }
        }
        return true;
      }
      if (Stat.isDebug) Debug.LogError("Player " + names[idx] + " not found");
      return false;
    }
    
    /// <summary>
    /// Проверяет есть ли такое имя в профилях игроков.
    /// </summary>
    /// <param name="playername"></param>
    /// <returns></returns>
    public static bool IsDouble(string playername)
    {
      for (int i = 0; i < names.Length; i++)
      {
        // Case-insensitive, so "ann" matches an existing "Ann"; null entries in free slots never
        // match a non-null name.
        if (string.Compare(names[i], playername, true) == 0) return true;
      }
      return false;
    }

    public static bool NamesIsEmpty()
    {
      for (int i = 0; i < names.Length; i++)
      {
        // A slot counts as used only when its name is neither null nor empty.
        if (!string.IsNullOrEmpty(names[i])) return false;
      }
      return true;
    }
  }
}
