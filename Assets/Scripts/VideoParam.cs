/*
 * Serializable set of video playback options; Create copies each argument into the field of the
 * same name and sets nothing else.
 */
using System;
using UnityEngine;

[Serializable]
public class VideoParam
{
	public bool loop;
	public bool waitLoad;
	public float show;
	public float fade;
	public bool sound;
	public bool input;
	public float volume;
	public bool destroy;
	public string fileAudio;
	public float delaySound;
	
	public static VideoParam Create(bool loop, bool waitLoad, float show, float fade, bool sound, bool input, float volume, bool destroy, string fileAudio, float delaySound)
	{
		return new VideoParam { loop = loop, waitLoad = waitLoad, show = show, fade = fade, sound = sound, input = input, volume = volume, destroy = destroy, fileAudio = fileAudio, delaySound = delaySound };
	}
}
