/*
 * Holds one video's MovieTexture with its filename, file size and playback flags; the Create
 * overloads set only the filename and texture, using an empty filename or null texture where one
 * is not given, and leave size 0 and the flags false.
 */
using UnityEngine;

public class VideoElement
{
	public MovieTexture video = null; //текстура со спрайтами
	public string filename; //имя файла звука
	public int size; //размер файла
	public bool loop; //зацикленный проигрыватель
	public bool isPlayed; //флаг воспроизведения
	public bool isPaused; //флаг поставлен на паузу
	public bool Internal; //встроенный
	
	//=====================================================
	public static VideoElement Create(string iFilename, MovieTexture iVideo)
	//=====================================================
	{
		VideoElement se = new VideoElement();
		se.filename = iFilename;
		se.video = iVideo;
		return se;
	}
	
	//=====================================================
	public static VideoElement Create(string iFilename)
	//=====================================================
	{
		return Create(iFilename, null);
	}
	
	//=====================================================
	public static VideoElement Create(MovieTexture iVideo)
	//=====================================================
	{
		return Create(string.Empty, iVideo);
	}
}
