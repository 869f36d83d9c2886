/*
 * Plays a video on a plane created inside the window. OnParse reads the file, placement, blend
 * mode and playback flags, plus timed events from "eventN"/"timeN" key pairs, and packs the
 * playback settings into a VideoParam. OnInit resolves duplicate DoVideo components, picks a
 * material, builds the plane and hands it to VideoMgr. OnUpdate kills the action once VideoMgr
 * says the video is not playing; otherwise, while not paused, it counts down the events and fires
 * each through the window controller. OnKill stops playback and destroys the plane.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ObteRia;



public class DoVideo:Do
{
	/// <summary>
	/// One timed event: the window action name and the seconds left until it fires.
	/// </summary>
	class VideoEvent
	{
		public string key;
		public string name;
		public float time;
		public bool started;
		
		public VideoEvent(string key, string name)
		{
			this.key = key;
			this.name = name;
		}
	}
	
private List<VideoEvent> listEvent = new List<VideoEvent>();

#region Private
	// constant
	private const string prefix				= "file:///";
	private const string relative			= "/Load/Video/";
	/// <summary>
	/// Resource paths for the materials LoadMaterial picks from.
	/// </summary>
	private string _strMatDouble			= "Materials/Video";
	private string _strMat					= "Materials/SimpleTransparent";
	private string _strMatAdditive			= "Materials/ParticlesAdditive";

	[SerializeField]
	private Material _mat;
	private MovieTexture _movieTexture;
	[SerializeField]
	private GameObject _mainPlane;

	private static Dictionary<string, int> ml;

	[SerializeField]
	private string _strVideo;
	[SerializeField]
	private string _strAudio;
	[SerializeField]
	private float _delaySound;
	[SerializeField]
	private Vector3 _pos		= Vector3.zero;
	[SerializeField]
	private Vector2 _size 		= Vector2.zero;
	[SerializeField]
	private Vector2 _scale 		= Vector2.one;
	[SerializeField]
	private VideoParam _videoParam;

	[SerializeField] private string blend;
	[SerializeField] private bool _proclick = true;
	

#endregion
	
	#region Constructor
	public DoVideo() {}
	#endregion
	
	protected override void OnParse(Hashtable hash)
	{

		if (hash.Contains("file")) _strVideo = hash["file"] as string;

		_strAudio = string.Empty;
		if (hash.Contains("fileAudio")) _strAudio = hash["fileAudio"] as string;
		if (hash.Contains("delaySound")) _delaySound = (float)hash["delaySound"];
		
		if (Stat.isDebug && string.IsNullOrEmpty(_strVideo)) Debug.LogError("Parameters must contains (string) video");
		if (hash.Contains("pos")) _pos = (Vector3)hash["pos"];
		// A zero pos is reported in debug even when it was given explicitly, and the same holds
		// for a zero size.
		if (Stat.isDebug && _pos == Vector3.zero) Debug.LogError("Parameters must contains (Vector3) pos");
		if (hash.Contains("size")) _size = (Vector2)hash["size"];
		if (Stat.isDebug && _size == Vector2.zero) Debug.LogError("Parameters must contains (Vector2) size");
		if (hash.Contains("scale")) _scale = (Vector2)hash["scale"];

		if (hash.Contains("blend")) blend = (string)hash["blend"];

		float _show = 0;
		if (hash.Contains("show")) _show = (float)hash["show"];
		float _f = 0;
		if (hash.Contains("fade")) _f = (float)hash["fade"];
		float _v = 1;
		if (hash.Contains("volume")) _v = (float)hash["volume"];
		// Each flag is false when its key is absent; when present, its value must be a boxed bool.
		bool _l = hash.Contains("loop");
		if (_l) _l = (bool)hash["loop"];
		bool _wl = hash.Contains("waitLoad");
		if (_wl) _wl = (bool)hash["waitLoad"];
		bool _s = hash.Contains("sound");
		if (_s) _s = (bool)hash["sound"];
		bool _i = hash.Contains("input");
		if (_i) _i = (bool)hash["input"];
		bool _d = hash.Contains("destroy");
		if (_d) _d = (bool)hash["destroy"];

		if (hash.Contains("proclick")) _proclick = (bool)hash["proclick"];

		// Any key containing "event" counts, and its value must be a string naming a window
		// action; "event1" is paired with "time1".
		foreach (string key in hash.Keys)
		{
			if (key.Contains("event"))
			{
				listEvent.Add(new VideoEvent(key, (string)hash[key]));
			}
		}

		if (listEvent.Count > 0)
		{
			foreach (VideoEvent ve in listEvent)
			{
				string tmValue = "time" + ve.key.Replace("event", string.Empty);
				if (hash.Contains(tmValue))
				{
					ve.time = (float)hash[tmValue];
				}
				else
				{
					// Without a time the event keeps 0 and never fires, because OnUpdate only
					// counts down positive times.
					Debug.LogError("Cant find time for '" + ve.name + "' event");
				}
			}
		}

		_videoParam = VideoParam.Create(_l, _wl, _show, _f, _s, _i, _v, _d, _strAudio, _delaySound);
	}
	
	protected override void OnInit()
	{
		// Runs before anything is built, so a discarded duplicate creates no plane.
		if (CheckDoubleLocal()) return;

		LoadMaterial();
		PreparePlane();

		VideoMgr.PlayVideo(_mainPlane, _strVideo, _videoParam);
	}

	private void PreparePlane()
	{
		_mainPlane = Sprt.Create (Vector3.zero, _size);
		_mainPlane.name = _strVideo;
		_mainPlane.transform.parent = _wndGO.transform;
		_mainPlane.transform.localPosition = _pos;
		_mainPlane.transform.localScale = new Vector3(_scale.x, _scale.y, 1f);

		// Only sizes above both thresholds get a collider and input components: 1366×768 does,
		// 1024×768 does not.
		if (_size.x > 1365f && _size.y > 767f)
		{
			_mainPlane.AddComponent<BoxCollider>();
			_mainPlane.AddComponent<ButtonInterfaceControl>();
			_mainPlane.AddComponent<MouseListener>();
		}

		// The plane's own material is destroyed before the loaded one is assigned.
		Destroy(_mainPlane.renderer.material);
		_mainPlane.renderer.material = _mat;
		_mainPlane.renderer.enabled = false;
		
		Sprt.SetColor(_mainPlane, Color.white);
		Sprt.FadeShow(_mainPlane, false, 1.0f, 0.0f, false, true);
	}
	
	private void LoadMaterial()
	{
		// Video names ending in "_double" always use the alpha material, whatever "blend" says.
		if (_strVideo.EndsWith("_double")) blend = "alpha";

		// A missing or unknown blend falls back to the SimpleTransparent material.
		switch (blend)
		{
		case "alpha":
			_mat = Resources.Load(_strMatDouble) as Material;
			break;
		case "light":
			_mat = Resources.Load(_strMatAdditive) as Material;
			break;
		default:
			_mat = Resources.Load(_strMat) as Material;
			break;
		}
		
		if (Stat.isDebug && !_mat) Debug.LogError("Error loading material", gameObject);
	}
	
	protected override void OnUpdate()
	{
		if (!VideoMgr.IsVideoPlayed(_strVideo))
		{
			Kill();
		}
		else
		{
			if (listEvent.Count > 0 && !Reg.isPause)
			{
				foreach (VideoEvent ve in listEvent)
				{
					if (ve.time > 0)
					{
						ve.time -= Time.deltaTime;
						// Once the time drops to zero or below it is no longer counted down, so
						// each event fires once; time 2.5 fires after 2.5 s of unpaused frames.
						if (ve.time <= 0) _wndCtrl.CallAction(ve.name);
					}
				}
			}
		}
	}
	
	protected override void OnKill()
	{
		VideoMgr.StopVideo(_mainPlane, _strVideo, _videoParam);

		// Unity's null check skips cleanup when the plane was never created or is already
		// destroyed.
		if (_mainPlane)
		{
			Destroy(_mainPlane.renderer.material);
			Destroy(_mainPlane);
		}

		CallbackAction();
	}



	#region Support Functions

	/// <summary>
	/// With several DoVideo components on the object, a newcomer is discarded when its params set
	/// input and the video is already playing. Otherwise the first component GetComponents returns
	/// is killed. Returns true only when this component removed itself.
	/// </summary>
	private bool CheckDoubleLocal()
	{
		DoVideo[] dos = GetComponents<DoVideo>();
		if (dos.Length > 1)
		{
			if (_videoParam.input && VideoMgr.IsVideoPlayed(_strVideo))
			{
				Destroy(this);
				return true;
			}
			else
			{
				dos[0].Kill();
			}
		}
		return false;
	}

	#endregion
}
