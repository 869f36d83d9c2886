// Stand-in for UnityEngine.AudioClip, AudioSource and AudioRolloffMode: silent playback that lasts the clip's length in game time.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public sealed class AudioClip : Object
	{
		readonly float _length;

		internal AudioClip(float length)
		{
			_length = length;
			name = string.Empty;
		}

		public float length { get { return _length; } }
		/// <summary>
		/// Always true in this stub, unlike Unity, where it reports whether the clip's audio data
		/// has finished loading.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }
	}

	public sealed class AudioSource : Behaviour
	{
		bool _playing, _paused;
		float _time;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float panLevel { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		public bool isPlaying { get { return _playing && !_paused; } }

		// Plays the clip from its start, or resumes it after Pause.
		public void Play()
		{
			if (clip == null) return;
			if (!_playing || !_paused) _time = 0f;
			_playing = true;
			_paused = false;
		}

		public void Pause()
		{
			if (_playing) _paused = true;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_time = 0f;
		}

		internal override void EngineUpdate()
		{
			if (!isPlaying) return;
			if (clip == null)
			{
				Stop();
				return;
			}
			_time += Time.deltaTime;
			if (_time < clip.length) return;
			if (loop && clip.length > 0f) _time %= clip.length;
			else Stop();
		}
	}
}
