// Stand-in for UnityEngine.MovieTexture: a movie that plays for its duration in game time (Time.time), with its audio clip.
namespace UnityEngine
{
	public sealed class MovieTexture : Texture
	{
		readonly float _duration;
		readonly AudioClip _audioClip;
		bool _playing;
		float _startTime;  // Time.time at which the movie (would have) started from its beginning
		float _pausedAt;   // position kept while paused or stopped

		internal MovieTexture(float duration, AudioClip audioClip)
		{
			_duration = duration;
			_audioClip = audioClip;
			_width = AssetImport.DefaultTextureSize;
			_height = AssetImport.DefaultTextureSize;
		}

		public float duration { get { return _duration; } }
		public AudioClip audioClip { get { return _audioClip; } }
		public bool isReadyToPlay { get { return true; } }
		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!_playing) return false;
				if (!loop && Time.time - _startTime >= _duration)
				{
					_playing = false;
					_pausedAt = 0f;
				}
				return _playing;
			}
		}

		// Starts (or resumes after Pause) playing.
		public void Play()
		{
			if (isPlaying) return;
			_startTime = Time.time - _pausedAt;
			_playing = true;
		}

		public void Pause()
		{
			if (!isPlaying) return;
			_pausedAt = (Time.time - _startTime) % _duration;
			_playing = false;
		}

		public void Stop()
		{
			_playing = false;
			_pausedAt = 0f;
		}
	}
}
