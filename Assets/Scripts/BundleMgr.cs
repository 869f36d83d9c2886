/*
 * Finds a named prefab in Resources or in a downloaded asset bundle and places a copy of it in the
 * scene. Load runs LoadObject as a coroutine, and both write their results (obj, bundle, size,
 * error, isLoaded) into the shared BundleLoadParams, which Load then uses to instantiate obj at
 * goPosition. Unload undoes Load.
 */
using UnityEngine;
using System;
using System.Collections;
using ObteRia;

public class BundleMgr : MonoBehaviour {
	
	public static GameObject containerGO;

	/// <summary>
	/// The instance is created on first call so coroutines have a component to run on.
	/// </summary>
	public static BundleMgr GetInstance()
	{
		if (_instance == null)
		{
			containerGO = new GameObject("BundleMgr");
			_instance = containerGO.Plug<BundleMgr>();
		}
		return _instance;
	}
	
	public IEnumerator Load(BundleLoadParams bundleLoadParam) {

		yield return StartCoroutine(LoadObject(bundleLoadParam));

		if (bundleLoadParam.obj != null)
		{
			bundleLoadParam.go = UnityEngine.Object.Instantiate(bundleLoadParam.obj, bundleLoadParam.goPosition, Quaternion.identity) as GameObject;
			if (bundleLoadParam.go != null) {
				bundleLoadParam.go.name = bundleLoadParam.bundleName;
				bundleLoadParam.isLoaded = true;
			}
		}
		else if (string.IsNullOrEmpty(bundleLoadParam.error) && Stat.isDebug) {
			// An empty error means a bundle did load but its mainAsset was null.
			Debug.LogWarning("Bundle " + bundleLoadParam.bundleName + " load null mainAsset");
		}
	}
	
	private IEnumerator LoadObject(BundleLoadParams bundleLoadParam) {
		bundleLoadParam.isLoaded = false;
		bundleLoadParam.error = "";
		
		// Names without a Diary_ or Loc_ prefix try Resources first, for example "Shop" with
		// language "en" tries "Menu/Prefabs/Shop_en" and then "Menu/Prefabs/Shop".
		string bname = bundleLoadParam.bundleName;
		
		//for non-loc / loc window
		if (!bname.StartsWith("Diary_") && !bname.StartsWith("Loc_")) {//loc diary
			//local ext try
			bundleLoadParam.obj = Resources.Load("Menu/Prefabs/" + bname + "_" + Reg.GetLang());
			if (bundleLoadParam.obj != null) {
				bundleLoadParam.isLoaded = true;
				yield break;
			}
			
			bundleLoadParam.obj = Resources.Load("Menu/Prefabs/" + bname);
			if(bundleLoadParam.obj != null) {
				bundleLoadParam.isLoaded = true;
				yield break;
			}
		}
		
		LoadParams lp = LoadParams.Create(bundleLoadParam.fileName);
		yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
		
		//path error try
		if (lp.err != null) {
			//defaul ext try
			lp = LoadParams.Create(bundleLoadParam.fileName);
			// The retry replaces the file name with GetPath() and keeps the other settings from
			// Create.
			lp.fileName = bundleLoadParam.GetPath();
			yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
			
			if (lp.err != null) {
				bundleLoadParam.error = "Error load bundle " + bname + ": " + lp.err;
				
				if (Stat.isDebug) {
					Debug.LogWarning(bundleLoadParam.error);
				}
			}
		}
		
		// A success on either attempt reaches here.
		if (lp.err == null) {
			bundleLoadParam.bundle = lp.www.assetBundle;
			bundleLoadParam.obj = bundleLoadParam.bundle.mainAsset;
			bundleLoadParam.size = lp.www.size;
		}
	}
	
	public static void Unload(BundleLoadParams bundleLoadParam)
	{
		if (bundleLoadParam.go != null)
		{
			GameObject.Destroy(bundleLoadParam.go);
			bundleLoadParam.go = null;
		}
		bundleLoadParam.obj = null;
		if (bundleLoadParam.bundle != null)
		{
			// Passing true also destroys the assets loaded from the bundle, so obj is cleared
			// first.
			bundleLoadParam.bundle.Unload(true);
			bundleLoadParam.bundle = null;
		}
	}

	private static BundleMgr _instance = null;
}
