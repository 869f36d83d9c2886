/*
 * Loads movie textures either from Resources or from .ogv files under the application's Load/Video
 * folder and stores each one in Reg under the VIDEO section, keyed by name. It then plays them on
 * a GameObject's material through a coroutine. _playedVideo maps each object to the element
 * playing on it, and PlayVideoElement adds a placeholder entry first so that a repeated request
 * for the same object and name is ignored while it waits. GetInstance must run before any static
 * method that uses _instance or _playedVideo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ObteRia;

public class VideoMgr : MonoBehaviour {
	private const float loadTimeout = 10f;
	private const string prefix = "file:///";
	private const string relative = "/Load/Video/";
	private const string sect = "VIDEO";
	private static VideoMgr _instance;
	/// <summary>
	/// Created only in GetInstance; holds at most one element per GameObject.
	/// </summary>
	private static Dictionary<GameObject, VideoElement> _playedVideo;
	
	public static bool isPause;

	private static GameObject _containerGO = null;


    /// <summary>
    /// Builds the host GameObject and the dictionary on the first call, and returns the same
    /// instance afterwards.
    /// </summary>
    public static VideoMgr GetInstance()
    {
        if (_instance == null)
        {
			_containerGO = new GameObject("VideoMgr");
			_instance = _containerGO.Plug<VideoMgr>();
			_playedVideo = new Dictionary<GameObject, VideoElement>();
		}
		return _instance;
	}

	public static void RegVideoElement(string videoname) {
		var ve = Reg.Get<VideoElement>(sect, videoname);
		// An existing entry whose video is null does not count and is replaced.
		if (ve != null && ve.video != null) return;
		ve = VideoElement.Create(videoname);
		LoadVideoElementInternal(ve);
		Reg.Set(sect, videoname, ve);
	}

	public static void RegVideoElement(string videoname, MovieTexture video) {
		var ve = Reg.Get<VideoElement>(sect, videoname);
		if (ve != null && ve.video != null) return;
		ve = VideoElement.Create(video);
		Reg.Set(sect, videoname, ve);
	}

	/// <summary>
	/// Resources-loaded videos are unloaded, others are destroyed after 0.1 s; the registry entry
	/// is deleted in both cases.
	/// </summary>
	public static void UnregVideoElement(string videoname) {
		var ve = Reg.Get<VideoElement>(sect, videoname);
		if (ve != null && ve.video != null) {
			if (ve.Internal) {
				Resources.UnloadAsset(ve.video);
			} else {
				Destroy(ve.video, 0.1f);
			}
		}
		Reg.Del(sect, videoname);
	}

	public static void RegExternalVideoElement(string videoname) {
		_instance.StartCoroutine(_instance.RegExternalVideoElementCor(videoname));
	}

	public static void RegInternalVideoElement(string videoname) {
		var ve = Reg.Get<VideoElement>(sect, videoname);
		if (ve != null && ve.video != null) return;
		ve = VideoElement.Create(videoname);
		ve.Internal = true;
		LoadVideoElementInternal(ve);
		Reg.Set(sect, videoname, ve);
	}

	public IEnumerator RegExternalVideoElementCor(string videoname) {
		var ve = Reg.Get<VideoElement>(sect, videoname);
		if (ve != null && ve.video != null) yield break;
		ve = VideoElement.Create(videoname);
		// The element is stored after the load coroutine ends even if loading failed, leaving
		// video null.
		yield return StartCoroutine(_instance.LoadVideoElementExternal(ve));
		Reg.Set(sect, videoname, ve);
	}

	private static void LoadVideoElementInternal(VideoElement ve) {
		string filename = "Video/" + ve.filename;
		ve.video = Resources.Load(filename) as MovieTexture;
		if (ve.video == null || !ve.video.isReadyToPlay) {
			if (Stat.isDebug) Debug.LogError("Error loading Internal video: " + filename);
		}
	}

	private IEnumerator LoadVideoElementExternal(VideoElement ve) {
		string filename = PathUtils.GetAppPath() + relative + ve.filename + ".ogv";
		if (!System.IO.File.Exists(filename))
			filename = prefix + PathUtils.GetAppPath() + relative + ve.filename + ".ogv";
		else
            filename = prefix + filename;
		var lp = LoadParams.Create(filename);
		yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
		if (lp.err != null) {
			if (Stat.isDebug) Debug.LogError("Error loading video " + filename + ": " + lp.err);
		} else {
			ve.video = lp.www.movie;
			ve.size = lp.www.size;
			if (ve.video == null || !ve.video.isReadyToPlay) {
				if (Stat.isDebug) Debug.LogError("Error loading video: " + filename);
			} else {
				// EncodeName escapes characters not valid in XML names, so a space becomes
				// _x0020_.
				ve.video.name = XmlConvert.EncodeName(ve.filename);
			}
		}
	}

	/// <summary>
	/// Polls every 0.1 s until the name is registered, 10 s pass or the component is disabled; the
	/// caller is not told which.
	/// </summary>
	public IEnumerator WaitLoad(string videoname) {
		float tm = Time.time;
		float endTm = tm + loadTimeout;
		while (enabled) {
			if (Reg.Get<VideoElement>(sect, videoname) != null) break;
			tm = Time.time;
			if (tm >= endTm) {
				if (Stat.isDebug) Debug.Log(">>> WaitLoad timeout video [" + videoname + "], time: " + tm); break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Matches only the same object with the same filename, so a different name on the same object
	/// returns false.
	/// </summary>
	private bool IsVideoExists(GameObject obj, string videoname) {
		bool exists = false;
		foreach (var go in _playedVideo.Keys) {
			if (go == obj && _playedVideo[obj].filename == videoname) {
				exists = true;
				break;
			}
		}
		return exists;
	}

	public static void PlayVideo(GameObject obj, string videoname, VideoParam videoParam) {
		_instance.StartCoroutine(_instance.PlayVideoElement(obj, videoname, videoParam));
	}

	private IEnumerator PlayVideoElement(GameObject obj, string videoname, VideoParam videoParam) {
		if (IsVideoExists(obj, videoname)) yield break;
		var mat = obj.renderer.material;
        // Placeholder entry with no video, so a second call for the same object and name exits at
        // the check above while this one waits.
        AddVideoToList(obj, new VideoElement { filename = videoname });
		if (mat == null && Stat.isDebug) Debug.LogWarning("Material is null!", obj);
		// Without waitLoad the element must already be registered, or playback stops at the next
		// check.
		if (videoParam.waitLoad) yield return StartCoroutine(WaitLoad(videoname));
        RemoveVideoFromList(obj);
		var ve = Reg.Get<VideoElement>(sect, videoname);
		if (ve == null) {
			if (Stat.isDebug) Debug.LogWarning("VideoElement " + videoname + " not found!", obj);
			yield break;
		}
		var video = ve.video;
		if (!video) {
			if (Stat.isDebug) Debug.LogWarning("Video in VideoElement" + videoname + " is null!", obj);
			yield break;
		}
		video.loop = videoParam.loop;
		ve.loop = videoParam.loop;
		var clip = video.audioClip;
		// Uses either the movie's own audio track, registered as a sound under the video name, or
		// a separate audio file.
		if (videoParam.sound && clip) {
			Debug.Log("videoParam.sound && clip = " + true);
			Debug.Log("clip.length =" + video.duration);
			clip.name = videoname;
			SoundMgr.RegSoundElement(videoname, clip, videoParam.volume);

			SoundMgr.PlaySound(null, videoname, videoParam.loop, videoParam.waitLoad,
				videoParam.volume, true);
		} else if (videoParam.fileAudio.Length > 0) {
			SoundMgr.PlaySound(null, videoParam.fileAudio, videoParam.loop, videoParam.waitLoad,
				videoParam.volume, true);
		}

		video.Stop();
		video.Play();

		AddVideoToList(obj, ve);
		Sprt.FadeShow(obj, true, 1, videoParam.show);

		// Waits one frame after the fade starts before the texture is assigned and the renderer
		// enabled.
		yield return null;

		mat.mainTexture = video;
		obj.renderer.enabled = true;
		ve.isPlayed = true;
		// Paused videos count as active so pausing does not end playback; the loop ends when the
		// video stops or is destroyed, or RemoveVideoFromList clears isPlayed.
		while (true) {
			bool check = false;
			if (video && video.isPlaying && ve.isPlayed) {
				check = true;
			} else if (ve.isPaused) {
				check = true;
			}
			if (!check) {
				break;
			}
			yield return null;
		}
		ve.isPlayed = false;

		// With a fade time the object fades out over that many seconds and the video is stopped
		// afterwards.
		if (videoParam.fade > 0) {
			Sprt.FadeShow(obj, false, 1, videoParam.fade);
			yield return new WaitForSeconds(videoParam.fade);
			if (video) video.Stop();
		}

		yield return null;
		if (videoParam.sound && clip) {
			// Removes the sound entry registered from the movie's audio track.
			Reg.Del("SOUNDS", videoname);
		}
		StartCoroutine(StopExtSoundCor(videoParam));
		RemoveVideoFromList(obj);
		if (videoParam.destroy) Destroy(obj);
	}

	private IEnumerator StopExtSoundCor(VideoParam videoParam) {
		if (videoParam.fileAudio.Length > 0) {
			// The external audio stays registered for delaySound seconds after playback ends.
			yield return new WaitForSeconds(videoParam.delaySound);
			SoundMgr.UnregSoundElement(videoParam.fileAudio);
		}
	}

	public static bool IsVideoPaused(GameObject obj) {
		var ret = false;
		if (_playedVideo.ContainsKey(obj)) {
			ret = _playedVideo[obj].isPaused;
		}
		return ret;
	}

	public static void StopVideo(GameObject obj, string videoname, VideoParam videoParam) {
		// Clearing isPlayed ends the play loop on its next frame.
		RemoveVideoFromList(obj);
		if (obj) Destroy(obj);
	}

	/// <summary>
	/// Looping videos keep playing but are still flagged paused; isPause is left unchanged when no
	/// video is playing.
	/// </summary>
	public static void PauseVideo(bool pause = true) {
		foreach (var ve in _playedVideo.Values) {
			if (ve.isPlayed) {
				var video = ve.video;
				if (video != null) {
					if (pause) {
						if (!ve.loop) {
							video.Pause();
						}
					} else {
						video.Play();
					}
					ve.isPaused = pause;
					isPause = pause;
				}
			}
		}
	}

	/// <summary>
	/// Placeholder entries still waiting for loading also count as played.
	/// </summary>
	public static bool IsVideoPlayed(string videoname) {
		foreach (var ve in _playedVideo.Values) {
			if (ve.filename == videoname) {
				return true;
			}
		}
		return false;
	}

	private static void AddVideoToList(GameObject go, VideoElement videoElement) {
		_playedVideo.AddEx(go, videoElement);
	}

	private static void RemoveVideoFromList(GameObject obj) {
		if (_playedVideo.ContainsKey(obj)) {
			_playedVideo[obj].isPlayed = false;
			_playedVideo.Remove(obj);
		}
	}

}
