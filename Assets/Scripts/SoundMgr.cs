/*
 * Manages game audio as a lazily created singleton component. Sound clips are registered by name
 * in the Reg "SOUNDS" section: loaded from Resources, supplied as a ready AudioClip, or streamed
 * from .ogg files on disk by coroutine. Later calls look that name up again to play it. Playback
 * coroutines attach an AudioSource to a given or temporary GameObject and set its volume to the
 * element's ratio times a CONFIG volume. They record the source in one of two shared dictionaries,
 * music or sound, until playback ends. Dedicated music, ambient and dialogue players are created
 * on first use and reused, and volume, pause and stop calls act on the dictionaries, which
 * GetInstance creates.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using ObteRia;
using System.Xml;
using System.Collections.Generic;
using System;

public class SoundMgr : MonoBehaviour {
	/// <summary>
	/// Used only by the obsolete PlaySound throttle: playback is allowed once at least 1/40 s has
	/// passed since the last one.
	/// </summary>
	private const int maxSounds = 40;
	/// <summary>
	/// Seconds WaitLoad keeps polling the registry for a sound before giving up.
	/// </summary>
	private const float loadTimeout = 10f;

	/// <summary>
	/// Turns an absolute path into a file URL for the WWW loader.
	/// </summary>
	private const string prefix = "file:///";
	/// <summary>
	/// Folder under the application path holding external .ogg sounds; a language subfolder inside
	/// it is tried first.
	/// </summary>
	private const string relative = "/Load/Sounds/";

	private static SoundMgr _instance;
	private float _soundTime;
	private float _soundLastTime;
	private int _iter;
	/// <summary>
	/// Counter giving each temporary player GameObject a distinct name.
	/// </summary>
	private static int _sndplId;
	private float _maxDistance;
	
	/// <summary>
	/// Players created on first use by PlayMusic, PlayAmbient and PlayDialogue and kept for reuse;
	/// stopping destroys only their AudioSource, never the GameObject.
	/// </summary>
	private static GameObject _musicPlayer;
	private static GameObject _ambientPlayer;
	private static GameObject _dialoguePlayer;
	/// <summary>
	/// Sources currently tracked as music or as sounds, each mapped to the element it plays;
	/// ambient and dialogue count as sounds, so sound volume and pause reach them.
	/// </summary>
	private static Dictionary<AudioSource, SoundElement> _playedMusic;
	private static Dictionary<AudioSource, SoundElement> _playedSound;
	/// <summary>
	/// Last value passed to PauseSound.
	/// </summary>
	public static bool isPaused;
	
	/// <summary>
	/// Read from the registry when the component is created; the appended slash makes it a path
	/// segment for external sounds.
	/// </summary>
	private string lang = Reg.Get<string>("SETTINGS", "Language") + "/";
	
	private static GameObject _containerGO = null; //gameobject контейнер
	
	//=====================================================
	public static SoundMgr GetInstance()
	//=====================================================
	{
		// The two tracking dictionaries exist only after this first call, so playback, stop,
		// volume and pause methods need it to have run.
		if (_instance == null) {
			_containerGO = new GameObject("SoundMgr");
			_instance = _containerGO.Plug<SoundMgr>();
			_playedMusic = new Dictionary<AudioSource, SoundElement>();
			_playedSound = new Dictionary<AudioSource, SoundElement>();
		}
		
		return _instance;
	}
	
	//=====================================================
	//регистрация, проигрывание и выгрузка внутренних звуков resources
	public static void RegSoundElement(string sndname, float ratio)
	//=====================================================
	{
		// Skips work only when the name is registered with a loaded clip; an entry whose load
		// failed has a null clip, so a later call creates and loads it again.
		SoundElement se = Reg.Get<SoundElement>("SOUNDS", sndname);
		if (se != null && se.snd != null)
			return;
		
		se = SoundElement.Create(sndname, ratio, 15000f);
		LoadSoundElementInternal(se);
		// Stored even if loading failed, leaving the key with a null clip.
		Reg.Set<SoundElement>("SOUNDS", sndname, se);
	}
	
	//=====================================================
	public static void RegSoundElement(string sndname, AudioClip clip, float ratio)
	//=====================================================
	{
		SoundElement se = Reg.Get<SoundElement>("SOUNDS", sndname);
		if (se != null && se.snd != null) {
			Debug.Log ("RegSoundElement -> такой звук уже есть");
			return;
		}
		
		// Wraps an already loaded clip; nothing is read from Resources or disk.
		se = SoundElement.Create(clip, ratio);
		Reg.Set<SoundElement>("SOUNDS", sndname, se);
	}
	
	//=====================================================
	public static void UnregSoundElement(string sndname)
	//=====================================================
	{
		SoundElement se = Reg.Get<SoundElement>("SOUNDS", sndname);
		if (se != null && se.snd != null) {
			// Destroys the AudioClip object itself; Del is then called whether or not an entry was
			// found.
			GameObject.Destroy(se.snd);
		}
		
		Reg.Del("SOUNDS", sndname);
	}
	
	//=====================================================
	public static void RegExternalSoundElement(string sndname, float ratio)
	//=====================================================
	{
		// Returns at once; the name appears in the registry only when the coroutine finishes,
		// which WaitLoad can wait for.
		_instance.StartCoroutine(_instance.RegExternalSoundElementCor(sndname, ratio));
	}
	
	//=====================================================
	public IEnumerator RegExternalSoundElementCor(string sndname, float ratio)
	//=====================================================
	{
		SoundElement se = Reg.Get<SoundElement>("SOUNDS", sndname);
		if(se != null && se.snd != null)
			yield break;
		
		se = SoundElement.Create(sndname, ratio, 15000f);
		// Registration follows the end of the load, successful or not, so WaitLoad sees the key
		// only then; after a failure the entry holds a null clip and a later call retries.
		yield return StartCoroutine(_instance.LoadSoundElementExternal(se));
		Reg.Set<SoundElement>("SOUNDS", sndname, se);
	}
	
	//=====================================================
	private static void LoadSoundElementInternal(SoundElement se)
	//=====================================================
	{
		string path = "Sounds/" + se.filename;
		// Path is relative to a Resources folder, e.g. filename "click" loads Sounds/click; a
		// missing asset leaves snd null and only a debug log reports it.
		se.snd = Resources.Load(path) as AudioClip;
		if (se.snd == null || !se.snd.isReadyToPlay) {
			if (Stat.isDebug)
				Debug.LogError("Error loading audio: " + path);
			
		}
	}
	
	//=====================================================
	private IEnumerator LoadSoundElementExternal(SoundElement se)
	//=====================================================
	{
		string filename = PathUtils.GetAppPath() + relative + lang + se.filename + ".ogg";
		if (!File.Exists(filename)) {
			filename = prefix + PathUtils.GetAppPath() + relative + se.filename + ".ogg";
		} else {
			filename = prefix + filename;
		}
		
		LoadParams lp = LoadParams.Create(filename);
		yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
		
		// On a load error snd and size are left untouched.
		if (lp.err != null) {
			if (Stat.isDebug)
				Debug.LogError("Error loading audio " + filename + ": " + lp.err);
			
		} else {
			se.snd = lp.www.oggVorbis;
			se.size = lp.www.size;
			
			if (se.snd == null || !se.snd.isReadyToPlay) {
				if (Stat.isDebug)
					Debug.LogError("Error loading audio: " + filename);
				
			} else  {
				// Clip name is the filename made XML-name safe by XmlConvert.EncodeName.
				se.snd.name = XmlConvert.EncodeName(se.filename);
			}
		}
	}
	
	//=====================================================
	public static void StopSound(GameObject obj)
	//=====================================================
	{
		// Stops and untracks the AudioSource on obj, then destroys only that component; an object
		// without a source is left alone.
		if (obj == null) return;
		
		AudioSource asr = obj.GetComponent<AudioSource>();
		if (asr != null) {
			asr.Stop();
			if (_playedSound.ContainsKey(asr))
				_playedSound.Remove(asr);
			GameObject.Destroy(asr);
		}
	}
	
	//=====================================================
	public static void StopDialogue()
	//=====================================================
	{
		// Same pattern as StopSound for the dialogue player, whose source is tracked among sounds.
		if (_dialoguePlayer == null) return;
		
		AudioSource asr = _dialoguePlayer.GetComponent<AudioSource>();
		if (asr != null) {
			asr.Stop();
			if (_playedSound.ContainsKey(asr))
				_playedSound.Remove(asr);
			GameObject.Destroy(asr);
		}
	}
	
	//=====================================================
	public static void StopAmbient()
	//=====================================================
	{
		// Same pattern for the ambient player.
		if (_ambientPlayer == null) return;
		
		AudioSource asr = _ambientPlayer.GetComponent<AudioSource>();
		if (asr != null) {
			asr.Stop();
			if (_playedSound.ContainsKey(asr))
				_playedSound.Remove(asr);
			GameObject.Destroy(asr);
		}
	}
	
	//=====================================================
	public static void StopMusic()
	//=====================================================
	{
		// Music sources are untracked from the music dictionary instead.
		if (_musicPlayer == null) return;
		
		AudioSource asr = _musicPlayer.GetComponent<AudioSource>();
		if (asr != null) {
			Debug.Log("Oстанавливаем Music из StopMusic");
			asr.Stop();
			if (_playedMusic.ContainsKey(asr))
				_playedMusic.Remove(asr);
			GameObject.Destroy(asr);
		}
	}
	
	//=====================================================
	public static void StopMusicFade(float fade, string name = "")
	//=====================================================
	{
		if (_musicPlayer == null) return;
		
		// If an earlier stop already destroyed the source, nothing happens.
		AudioSource asr = _musicPlayer.GetComponent<AudioSource>();
		if (asr != null) {
			// FadeInOut changes the volume over time and, when asked to stop, untracks and
			// destroys the source at the end.
			_instance.StartFadeInOut(new FadeInOutPar(asr, 0f, fade, true, name));
		}
	}
	
	//=====================================================
	public static void PlaySound(GameObject obj, string sndname, bool loop = false, bool waitLoad = false, float sndvol = 999f, bool byPlaying = false)
	//=====================================================
	{
		// Effect volume is read from CONFIG on each call; byPlaying picks the coroutine that ends
		// when the source stops playing rather than after the clip length.
		float vol = Reg.Get<float>("CONFIG", "SndEffect");
		if (byPlaying) {
			_instance.StartCoroutine(_instance.PlaySoundElementByPlaying(obj,sndname, vol, sndvol, SoundType.Sound, loop, waitLoad));
		} else {
			_instance.StartCoroutine(_instance.PlaySoundElement(obj, sndname, vol, sndvol, SoundType.Sound, loop, waitLoad));
		}
	}
	
	//=====================================================
	public static void PlayMusic(string sndname, bool loop = true, bool waitLoad = true, float sndvol = 999f)
	//=====================================================
	{
		// Cancels any running fade first, so a fade that ends by stopping and destroying the music
		// source cannot hit the music started here.
		_instance.StopFadeInOut ();
		
		// After StopMusic or a stopping fade destroys the source, the GameObject stays;
		// GetComponent then returns null and PlaySoundElement adds a new source.
		if (_musicPlayer == null) {
			_musicPlayer = new GameObject("MusicPlayer");
			_musicPlayer.AddComponent<AudioSource>();
		}
		
		AudioSource asr = _musicPlayer.GetComponent<AudioSource>();
		
		SoundElement se = Reg.Get<SoundElement>("SOUNDS", sndname);
		float vol = Reg.Get<float>("CONFIG", "SndMusic");
		
		bool start = true;
		// Requesting the clip already on the music player does not restart it; only the volume is
		// updated.
		if (asr != null && se != null && asr.clip == se.snd)
			start = false;
			
		if (start) {
			_instance.StartCoroutine(_instance.PlaySoundElement(_musicPlayer, sndname, vol, sndvol, SoundType.Music, loop, waitLoad));
		} 
		else {
			// 999 means keep the stored ratio; any value up to 1 overwrites the element's ratio
			// for later plays too, e.g. sndvol 0.5 with SndMusic 0.8 gives volume 0.4.
			if (sndvol <= 1f) {
				se.ratio = sndvol;
			}
			asr.volume = se.ratio * vol;
		}
	}
	
	//=====================================================
	public static void PlayAmbient(string sndname, bool loop = true, bool waitLoad = true, float sndvol = 999f)
	//=====================================================
	{
		// Same restart rule as PlayMusic, but with the effect volume, tracked as a sound, and
		// without cancelling fades.
		if (_ambientPlayer == null) {
			_ambientPlayer = new GameObject("AmbientPlayer");
			_ambientPlayer.AddComponent<AudioSource>();
		}
		
		AudioSource asr = _ambientPlayer.GetComponent<AudioSource>();
		SoundElement se = Reg.Get<SoundElement>("SOUNDS", sndname);
		float vol = Reg.Get<float>("CONFIG", "SndEffect");
		
		bool start = true;
		if (asr != null && se != null && asr.clip == se.snd)
			start = false;
		
		if (start) {
			_instance.StartCoroutine(_instance.PlaySoundElement(_ambientPlayer,sndname, vol, sndvol, SoundType.Sound, loop, waitLoad));
		} else {
			if (sndvol <= 1f) {
				se.ratio = sndvol;
			}
			asr.volume = se.ratio * vol;
		}
	}
	
	//=====================================================
	public static void PlayDialogue(string sndname, bool loop = false, bool waitLoad = false, float sndvol = 999f)
	//=====================================================
	{
		if (_dialoguePlayer == null) {
			_dialoguePlayer = new GameObject("DialoguePlayer");
			_dialoguePlayer.AddComponent<AudioSource>();
		}
		
		float vol = Reg.Get<float>("CONFIG", "SndEffect");
		// No check for a clip already playing here; a non-looping request always restarts in
		// PlaySoundElement.
		_instance.StartCoroutine(_instance.PlaySoundElement(_dialoguePlayer, sndname, vol, sndvol, SoundType.Sound, loop, waitLoad));
	}
	
	//=====================================================
	public static bool IsSoundPlayed(string sndname)
	//=====================================================
	{
		// Matches tracked elements by filename; looping sounds started by PlaySoundElement stay
		// tracked until a stop call.
		foreach (SoundElement se in _playedSound.Values) {
			if (se.filename == sndname)
				return true;
		}
		return false;
	}
	
	//=====================================================
	public static bool IsMusicPlayed(string sndname)
	//=====================================================
	{
		// Same lookup over the music dictionary.
		foreach (SoundElement se in _playedMusic.Values) {
			if (se.filename == sndname)
				return true;
		}
		return false;
	}
	
	//=====================================================
	[Obsolete]
	public void PlaySound(GameObject obj, SoundElement sndElement)
	//=====================================================
	{
		// Scaling elapsed time by maxSounds makes the test "at least 1/40 s since the last play":
		// 0.02 s gives 0.8 and the call is ignored, 0.03 s gives 1.2 and it plays.
		float lastTime = (Time.time - _soundLastTime) * maxSounds;
		
		if (lastTime >= 1f && obj != null) {
			AudioSource audioSource = obj.GetComponent<AudioSource>();
			
			if (audioSource != null) {
				if (sndElement != null) {
					if (sndElement.snd != null) {
						audioSource.volume = sndElement.ratio * Reg.Get<float>("CONFIG", "SndEffect");
						audioSource.maxDistance = sndElement.maxDistance;
						audioSource.clip = sndElement.snd;
						audioSource.Play();
					} else if (Stat.isDebug) {
						Debug.LogError("SoundMgr.PlaySound: No AudioClip");
					}
				} else if (Stat.isDebug) {
					Debug.LogError("SoundMgr.PlaySound: No AudioClip");
				}
			}
			// Advances whenever the throttle passed with a non-null obj, even if nothing was
			// played.
			_soundLastTime = Time.time;
		}
	}
	
	//=====================================================
	public static void ChangeSoundRatio(string sndname, float ratio)
	//=====================================================
	{
		SoundElement se = Reg.Get<SoundElement>("SOUNDS", sndname);
		// Sources already playing keep their volume until the next SoundVolume or MusicVolume
		// call.
		if (se != null)
			se.ratio = ratio;
	}
	
	//=====================================================
	public IEnumerator WaitLoad(string sndname)
	//=====================================================
	{
		// Polls every 0.1 s until the name appears or loadTimeout passes, ending at once if this
		// component is disabled; it does not report which, so callers look the name up again and
		// handle a missing entry.
		float tm = Time.time;
		float endTm = tm + loadTimeout;
		while (true) {
			if (!enabled) {
				yield break;
			}
			
			SoundElement sndElement = Reg.Get<SoundElement>("SOUNDS", sndname);
			tm = Time.time;
			if (sndElement != null) {
				break;
			} else if (tm >= endTm) {
				if (Stat.isDebug)
					Debug.Log(">>> WaitLoad timeout sound [" + sndname+  "], time: " + tm);
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	//=====================================================
	public static void SoundVolume(float vol)
	//=====================================================
	{
		SoundElement se;
		// Recomputes each tracked source's volume as its ratio times the new volume; destroyed
		// sources compare equal to null and are skipped.
		foreach (AudioSource asr in _playedSound.Keys) {
			if (asr != null) {
				se = _playedSound[asr];
				if (se != null)
					asr.volume = se.ratio * vol;
			}
		}
	}
	
	//=====================================================
	public static void PauseSound(bool pause = true)
	//=====================================================
	{
		// Resuming plays only sources whose element carries the paused flag; the flag is then set
		// for every tracked element, and PlaySoundElement reads it to freeze its countdown.
		// Elements are shared per registered name, so one flag covers every source playing that
		// element.
		foreach (AudioSource asr in _playedSound.Keys) {
			if (asr) {
				SoundElement se = _playedSound[asr];
				if (pause) {
					asr.Pause();
				} else if (se.isPaused) {
					asr.Play();
				}
				se.isPaused = pause;
			}
		}
		isPaused = pause;
	}
	
	//=====================================================
	public static void MusicVolume(float vol)
	//=====================================================
	{
		SoundElement se;
		// Same as SoundVolume, for music sources.
		foreach (AudioSource asr in _playedMusic.Keys) {
			if (asr != null) {
				se = _playedMusic[asr];
				if (se != null)
					asr.volume = se.ratio * vol;
			}
		}
	}
	
	//=====================================================
	public void StartFadeInOut(FadeInOutPar par)
	//=====================================================
	{
		// Started by name so StopFadeInOut can stop it; that stops every fade started this way on
		// this component.
		StartCoroutine("FadeInOut", par);
	}
	
	//=====================================================
	public void StopFadeInOut()
	//=====================================================
	{
		StopCoroutine("FadeInOut");
	}
	
	
	//=====================================================
	public IEnumerator FadeInOut(FadeInOutPar par)
	//=====================================================
	{
		AudioSource asr= par.asr;
		float lastVol = par.lastVol;
		float fadeTime = par.fadeTime;
		bool stop = par.stop;
		
		if (asr != null) {
			// Total change needed to reach the target lastVol.
			float fadeLength = lastVol - asr.volume;

			// Linear ramp: e.g. from 0.8 to 0 over 2 s, a 0.02 s frame lowers the volume by 0.008.
			// The first pass adds nothing since oldTm starts equal to tm; with fadeTime 0 the loop
			// is skipped.
			float tm = Time.time;
			float fTime = tm + fadeTime;
			float oldTm = tm;
			
			while (tm < fTime) {
				float dTm = tm - oldTm;
				oldTm = tm;
				
				// Ends early if the source was destroyed meanwhile.
				if (asr == null) break;
				
				asr.volume += fadeLength * dTm / fadeTime;
				yield return null;

				tm = Time.time;
			}
			
			if (asr != null) {
				// Sets the exact target, removing drift left by frame-sized steps.
				asr.volume = lastVol;
				if (stop) {
					asr.Stop();
					if (_playedMusic.ContainsKey(asr))
						_playedMusic.Remove(asr);
					GameObject.Destroy(asr);
				}
			}
		}
	}
	
	//=====================================================
	private IEnumerator PlaySoundElement(GameObject obj, string sndname, float vol, float sndvol, SoundType type, bool loop, bool waitLoad)
	//=====================================================
	{
		
		// Records what this coroutine creates, so cleanup destroys only that: a temporary
		// GameObject when none was given, otherwise a source added here.
		bool destroyObj = false;
		bool destroyAsr = false;
		
		// If the game was already paused when this started, the countdown keeps running while the
		// element is flagged paused.
		bool afterPause = Reg.isPause;
		if (obj == null) {
			_sndplId++;
			obj = new GameObject("SoundPlayer" + _sndplId);
			destroyObj = true;
		}
		
		AudioSource asr = obj.GetComponent<AudioSource>();
		
		if (asr == null) {
			asr = obj.AddComponent<AudioSource>();
			destroyAsr = true;
		}
		
		asr.playOnAwake = false; //ОТРУБИЛИ ЗВУК
		
		// Gives an external load up to loadTimeout to register the name before the lookup.
		if (waitLoad)
			yield return StartCoroutine(WaitLoad(sndname));
		
		SoundElement sndElement = Reg.Get<SoundElement>("SOUNDS", sndname);
		
		
		//>>> Play sound
		float playTime = 0f;
		if (sndElement != null) {
			// A looping request for the clip already on this source leaves it playing; any
			// non-looping request restarts from the beginning.
			if (!loop || asr.clip != sndElement.snd) {
				if (sndElement.snd != null) {
					
					if (asr.isPlaying) {
						asr.Stop();
					}
					
					// Drives the non-looping wait below; it stays 0 when nothing was played, so
					// cleanup follows at once.
					playTime = sndElement.snd.length;
					asr.rolloffMode = AudioRolloffMode.Linear;
					// Linear rolloff, and panLevel 0 removes 3D positioning.
					asr.panLevel = 0;
					// Same ratio rule as PlayMusic.
					if (sndvol <= 1f) {
						sndElement.ratio = sndvol;
					}
					asr.volume = sndElement.ratio * vol;
					asr.maxDistance = sndElement.maxDistance;
					asr.loop = loop;
					asr.clip = sndElement.snd;
					// Tracked before Play so volume and pause calls reach it during playback.
					AddSoundToList(type, asr, sndElement);
					asr.Play();
				} else if (Stat.isDebug) {
					Debug.LogError("PlaySoundElement error: sound " + sndname + " in null");
				}
			}
		} else if (Stat.isDebug) {
			Debug.LogError("No SoundElement " + sndname + " in Reg");
		}
		
		// Looping playback is never cleaned up here: the source stays tracked and alive until a
		// stop call.
		if (!loop) {
			if (playTime != -1f) {
				float tmWait = playTime;
				
				// Counts the clip length down by frame time; while the element is flagged paused
				// the count stops, unless the game was paused when this began.
				while (tmWait > 0f) {
					if (!sndElement.isPaused)
						tmWait -= Time.deltaTime;
					else if (afterPause)
						tmWait -= Time.deltaTime;
					
					yield return null;
				}
				
				// If the music player now holds another clip, a later request owns the shared
				// source, so this exits without untracking or destroying it; e.g. "Musics/theme"
				// checks for "theme" in the clip name.
				if (type == SoundType.Music && asr != null && !asr.clip.name.Contains(sndname.Replace("Musics/", string.Empty))) {
					yield break;
				}
				
				RemoveSoundFromList(type, asr);
				
				// Destroys the whole temporary GameObject, or only the source added here.
				if (destroyObj) {
					GameObject.Destroy(obj);
				} else if (destroyAsr) {
					GameObject.Destroy(asr);
				}
			}
		}
	}
	
	//=====================================================
	private IEnumerator PlaySoundElementByPlaying(GameObject obj, string sndname, float vol, float sndvol, SoundType type, bool loop, bool waitLoad)
	//=====================================================
	{
		
		bool destroyObj = false;
		bool destroyAsr = false;
		
		if (obj == null) {
			_sndplId++;
			obj = new GameObject("SoundPlayer" + _sndplId);
			destroyObj = true;
		}
		
		AudioSource asr = obj.GetComponent<AudioSource>();
		
		if (asr == null) {
			asr = obj.AddComponent<AudioSource>();
			destroyAsr = true;
		}
		
		asr.playOnAwake = false; //ОТРУБИЛИ ЗВУК
		
		if (waitLoad)
			yield return StartCoroutine(WaitLoad(sndname));
		
		SoundElement sndElement = Reg.Get<SoundElement>("SOUNDS", sndname);
		
		
		//>>> Play sound
		if (sndElement != null) {
			// Unlike PlaySoundElement, a source already holding this clip is never restarted,
			// looping or not; the coroutine just waits for it to stop.
			if (asr.clip != sndElement.snd) {
				if (sndElement.snd != null) {
					
					if (asr.isPlaying) {
						asr.Stop();
					}
					
					asr.rolloffMode = AudioRolloffMode.Linear;
					asr.panLevel = 0;
					if (sndvol <= 1f) {
						sndElement.ratio = sndvol;
					}
					asr.volume = sndElement.ratio * vol;
					asr.maxDistance = sndElement.maxDistance;
					asr.loop = loop;
					asr.clip = sndElement.snd;
					AddSoundToList(type, asr, sndElement);
					asr.Play();
				} else if (Stat.isDebug) {
					Debug.LogError("PlaySoundElement error: sound " + sndname + " in null");
				}
			}
		} else if (Stat.isDebug) {
			Debug.LogError("No SoundElement " + sndname + " in Reg");
		}
		
		// Waits while the game is paused or the source plays; the first unpaused frame with the
		// source stopped ends it, so a looping sound ends only when something stops it.
		while (true) {
			if (Reg.isPause) {
				yield return null;
			} else {
				if (asr.isPlaying) {
					yield return null;
				} else {
					break;
				}
			}
		}
		
		RemoveSoundFromList(type, asr);
		
		if (destroyObj) {
			GameObject.Destroy(obj);
		} else if (destroyAsr) {
			GameObject.Destroy(asr);
		}
	}
	
	//=====================================================
	private static void AddSoundToList(SoundType type, AudioSource asr, SoundElement sndElement)
	//=====================================================
	{
		// Any other type value is not tracked.
		switch (type) {
		case SoundType.Music:
			_playedMusic.AddEx(asr, sndElement);
			break;
		case SoundType.Sound:
			_playedSound.AddEx(asr, sndElement);
			break;
		}
	}
	
	//=====================================================
	private static void RemoveSoundFromList(SoundType type, AudioSource asr)
	//=====================================================
	{
		// Removing an untracked source does nothing.
		switch (type) {
		case SoundType.Music:
			if (_playedMusic.ContainsKey(asr))
				_playedMusic.Remove(asr);
			break;
		case SoundType.Sound:
			if (_playedSound.ContainsKey(asr))
				_playedSound.Remove(asr);
			break;
		}
	}
	
}
