/*
 * Throttles WWW downloads: a coroutine waits until fewer than maxLoadsCount loads are registered,
 * registers its LoadParams, starts the request and, through WaitWWW, polls it every frame until it
 * finishes or timeOut seconds pass. WaitWWW fills err and unregisters the load, which frees a slot
 * for waiting callers. StartWWW registers and starts a request without waiting, so a caller using
 * it must run WaitWWW afterwards for the slot to be released.
 */
using ObteRia; using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-request record shared between the caller and LoadMgr: the caller creates it, and WaitWWW
/// writes err once the request finishes or fails.
/// </summary>
public class LoadParams
{
  public string fileName;
  public WWW www;
  public string err;
  public bool isLoaded;

  public static LoadParams Create(string filename)
  {
    var loadParams = new LoadParams();
    loadParams.fileName = filename;
    loadParams.isLoaded = false;
    loadParams.err = null;

    return loadParams;
  }
}

public class LoadMgr : MonoBehaviour
{
  public const float timeOut = 15f;

  /// <summary>
  /// This list is static while the count beside it belongs to the component; ListAdd and ListRemove
  /// change the two together.
  /// </summary>
  private static List<LoadParams> _currentLoadsList = new List<LoadParams>();

  public int maxLoadsCount = 10;
  public int currentLoadsCount;
  private static GameObject _containerGO;
  private static LoadMgr _instance;
  public bool isDebug;

  public static LoadMgr GetInstance()
  {
    if (_instance == null)
    {
      _containerGO = new GameObject("LoadMgr");
      _instance = _containerGO.Plug<LoadMgr>();
    }
    return _instance;
  }

  public IEnumerator StartWWW(LoadParams lp)
  {
    if (isDebug && ObteRia.Stat.isDebug)
    {
      Debug.Log("Wait for start WWW: " + lp.fileName);
    }
    yield return StartCoroutine(WaitIfMany(lp));

    if (isDebug && ObteRia.Stat.isDebug)
    {
      Debug.LogWarning("Start WWW(load " + currentLoadsCount + "): " + lp.fileName);
    }
    lp.www = new WWW(lp.fileName);
  }

  public IEnumerator LoadWWW(LoadParams lp)
  {
    if (isDebug && ObteRia.Stat.isDebug)
    {
      Debug.Log("Wait for start WWW: " + lp.fileName);
    }
    yield return StartCoroutine(WaitIfMany(lp));

    if (isDebug && ObteRia.Stat.isDebug)
    {
      Debug.LogWarning("Start WWW(load " + currentLoadsCount + "): " + lp.fileName);
    }
    lp.www = new WWW(lp.fileName);

    yield return StartCoroutine(WaitWWW(lp));
  }

  public IEnumerator WaitWWW(LoadParams lp)
  {
    // The timeout runs in game time from the start of waiting, so a wait that starts at Time.time
    // 10 gives up after 25.
    float endTime = Time.time + timeOut;
    bool isLoaded = false;

    if (lp.www != null)
    {
      isLoaded = lp.www.isDone;
    }

    while (!isLoaded)
    {
      yield return null;

      if (Time.time > endTime)
      {
        break;
      }

      if (lp.www != null)
      {
        isLoaded = lp.www.isDone;
      }
    }

    // When the request has not completed, err reports either that no request existed or that it
    // timed out; a request error set below overrides either message.
    if (!isLoaded)
    {
      if (lp.www == null)
      {
        lp.err = "WWW is null: " + lp.fileName;
      }
      else if (lp.www.error == null)
      {
        lp.err = "Timeout loading: " + lp.fileName;
      }
    }

    if (lp.www != null && lp.www.error != null)
    {
      lp.err = lp.www.error;
    }

    if (isDebug && ObteRia.Stat.isDebug)
    {
      Debug.Log("End WWW: " + lp.fileName);
    }
    ListRemove(lp);
  }

  /// <summary>
  /// Polls once per frame and takes the slot only after the loop ends; ListAdd ignores a LoadParams
  /// that is already registered.
  /// </summary>
  private IEnumerator WaitIfMany(LoadParams lp)
  {
    while (currentLoadsCount >= maxLoadsCount)
    {
      yield return null;
    }
    ListAdd(lp);
  }

  private void ListAdd(LoadParams lp)
  {
    if (!_currentLoadsList.Contains(lp))
    {
      _currentLoadsList.Add(lp);
      currentLoadsCount++;
    }
  }

  private void ListRemove(LoadParams lp)
  {
    if (_currentLoadsList.Contains(lp))
    {
      currentLoadsCount--;
      _currentLoadsList.Remove(lp);
    }
  }
}
