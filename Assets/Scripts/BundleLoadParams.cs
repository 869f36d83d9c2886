/*
 * Holds the inputs and results of loading one asset bundle. Create builds the path pieces and a
 * file name that includes the language folder. BundleMgr.Load fills obj, go, bundle, size,
 * isLoaded and error, and BundleMgr.Unload releases them. GetPath and GetPathWithLang build the
 * same URL, except that GetPathWithLang inserts the language folder before the bundle name.
 */
using UnityEngine;
using System;
using ObteRia;

public class BundleLoadParams
{
	public string 	fileName;
	public string 	bundleName;
	public int 		size;
	
	public GameObject 	go;
	public UnityEngine.Object 	obj;
	public AssetBundle 	bundle;
	
	public bool 		isLoaded;
	public string 		error;

	public string 		prefix;
	public string 		local;
	public string 		relative;
	public string 		ext;

	public Vector3 		goPosition;

	public static BundleLoadParams Create(string name)
	{
		BundleLoadParams p = Create(name, Vector3.zero);
		return p;
	}
	
	public static BundleLoadParams Create(string name, Vector3 position)
	{
		BundleLoadParams p = new BundleLoadParams();
		p.bundleName = name;
		
		p.prefix 	= "file:///";
		// The trailing slash lets GetPathWithLang put this folder directly in front of the bundle
		// name.
		p.local 	= Reg.Get<string>("SETTINGS", "Language") + "/";
		p.relative 	= "/Load/Bundles" + PathUtils.GetPlanformSuf() + "/";
		p.ext 		= ".assetbundle";
		
		// fileName starts as the language path, and BundleMgr retries with GetPath if loading that
		// fails.
		p.fileName = p.GetPathWithLang();
		
		p.isLoaded = false;
		p.error = "";
		
		p.goPosition = position;
		
		return p;
	}
	
	public string GetPath()
	{
		string res = prefix + PathUtils.GetAppPath() + relative + bundleName + ext;
		return res;
	}
	
	public string GetPathWithLang()
	{
		string res = prefix + PathUtils.GetAppPath() + relative + local + bundleName + ext;
		return res;
	}
}
