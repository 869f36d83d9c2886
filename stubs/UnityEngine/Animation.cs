// Stand-in for UnityEngine.Animation, AnimationState and WrapMode: named clip states created on demand (placeholder assets carry
// no clip data, so every clip is 1 s long); a playing state advances by deltaTime * speed each frame and ends by its wrap mode.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class AnimationState
	{
		internal const float DefaultLength = 1f;
		internal bool playing;

		internal AnimationState(string name, WrapMode wrapMode)
		{
			this.name = name;
			this.wrapMode = wrapMode;
			speed = 1f;
			length = DefaultLength;
		}

		public string name { get; private set; }
		public float speed { get; set; }
		public float time { get; set; }
		public float length { get; private set; }
		public WrapMode wrapMode { get; set; }

		internal void Advance(float dt)
		{
			time += dt * speed;
			switch (wrapMode)
			{
				case WrapMode.Loop:
				case WrapMode.PingPong:
					return;
				case WrapMode.ClampForever:
					if (time > length) time = length;
					if (time < 0f) time = 0f;
					return;
				default: // Once / Clamp / Default: ends at the end (or start, played backwards) and rewinds
					if (time >= length || time < 0f)
					{
						playing = false;
						time = 0f;
					}
					return;
			}
		}
	}

	public sealed class Animation : Behaviour
	{
		// The states, with the Animation they belong to: a copy made by Object.Instantiate gets its own states on first use.
		sealed class StateSet
		{
			internal Animation owner;
			internal readonly List<AnimationState> list = new List<AnimationState>();
		}

		StateSet _set;
		WrapMode _wrapMode;

		List<AnimationState> _states
		{
			get
			{
				if (_set == null || _set.owner != this)
				{
					var set = new StateSet { owner = this };
					if (_set != null)
					{
						foreach (AnimationState s in _set.list)
							set.list.Add(new AnimationState(s.name, s.wrapMode) { speed = s.speed, time = s.time, playing = s.playing });
					}
					_set = set;
				}
				return _set.list;
			}
		}

		// The state of the named clip (created the first time it is named).
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in _states) if (s.name == name) return s;
				var state = new AnimationState(name, _wrapMode);
				_states.Add(state);
				return state;
			}
		}

		// Also the wrap mode of every state.
		public WrapMode wrapMode
		{
			get { return _wrapMode; }
			set
			{
				_wrapMode = value;
				foreach (AnimationState s in _states) s.wrapMode = value;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in _states) if (s.playing) return true;
				return false;
			}
		}

		// Plays the default clip: the first one named on this component; false if none.
		public bool Play()
		{
			return _states.Count > 0 && Play(_states[0].name);
		}

		// Plays the clip, stopping the others (a clip already playing goes on without rewinding).
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			foreach (AnimationState s in _states)
			{
				if (s != state && s.playing)
				{
					s.playing = false;
					s.time = 0f;
				}
			}
			state.playing = true;
			return true;
		}

		internal override void EngineUpdate()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in _states) if (s.playing) s.Advance(dt);
		}
	}
}
