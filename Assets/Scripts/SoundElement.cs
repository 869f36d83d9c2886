/*
 * Plain data holders for audio. FadeInOutPar carries an AudioSource together with a volume, a fade
 * time and a stop flag for a fade, and SoundElement pairs a clip or file name with a ratio and a
 * maximum distance. Every Create overload passes through to the four-argument one, which fills
 * those fields and leaves size and isPaused at their defaults.
 */
using UnityEngine;

public class FadeInOutPar
{
  public AudioSource asr;
  public float lastVol;
  public float fadeTime;
  public bool stop;
  public string name = string.Empty;

  public FadeInOutPar (AudioSource asr, float lastVol, float fadeTime, bool stop = false, string name = "")
  {
    this.asr = asr;
    this.lastVol = lastVol;
    this.fadeTime = fadeTime;
    this.stop = stop;
    this.name = name;
  }
}

public class SoundElement
{
  /// <summary>
  /// Default maximum distance passed on by each Create overload when no other value is given.
  /// </summary>
  public const float maxDistanceRolloff = 15000;
  public AudioClip snd;
  public float ratio;
  public float maxDistance;

  public string filename;
  public int size;

  public bool isPaused;

  public static SoundElement Create(string iFilename, AudioClip iSnd, float iRatio, float iMaxDistance = maxDistanceRolloff)
  {
    var soundElement = new SoundElement();
    soundElement.filename = iFilename;
    soundElement.snd = iSnd;
    soundElement.ratio = iRatio;
    soundElement.maxDistance = iMaxDistance;

    return soundElement;
  }

  public static SoundElement Create(AudioClip iSnd, float iRatio)
  {
    return Create(string.Empty, iSnd, iRatio, maxDistanceRolloff);
  }

  /// <summary>
  /// For sounds known only by file name; the clip stays null.
  /// </summary>
  public static SoundElement Create(string iFilename, float iRatio, float iMaxDistance = maxDistanceRolloff)
  {
    return Create(iFilename, null, iRatio, iMaxDistance);
  }
}
