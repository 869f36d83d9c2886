// Stand-in for Unity 4's legacy particles (ParticleEmitter, ParticleAnimator, Particle): particles simulated in the emitter's local
// space, emitted while `emit` at minEmission..maxEmission per second, living minEnergy..maxEnergy seconds, moving at worldVelocity.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		internal Vector3 velocity;
		internal float startEnergy;
		internal float size;
		internal Color color;

		public Vector3 position { get; set; }
		public float energy { get; set; }
	}

	public class ParticleEmitter : Component
	{
		Particle[] _particles = new Particle[0];
		float _toEmit;
		internal float minEnergy = 3f;

		// Unity's defaults for a new emitter.
		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public Vector3 worldVelocity { get; set; }

		public Particle[] particles
		{
			get { return (Particle[])_particles.Clone(); }
			set { _particles = value == null ? new Particle[0] : (Particle[])value.Clone(); }
		}

		public void ClearParticles()
		{
			_particles = new Particle[0];
		}

		// Runs the system for that many seconds at once.
		public void Simulate(float deltaTime)
		{
			Advance(deltaTime);
		}

		internal override void EngineUpdate()
		{
			Advance(Time.deltaTime);
		}

		void Advance(float dt)
		{
			var alive = new List<Particle>(_particles.Length);
			ParticleAnimator animator = GetComponent<ParticleAnimator>();
			Color[] colors = animator != null ? animator.colorAnimation : null;
			foreach (Particle p0 in _particles)
			{
				Particle p = p0;
				p.energy -= dt;
				if (p.energy <= 0f) continue;
				p.position = p.position + p.velocity * dt;
				if (colors != null && colors.Length > 0 && p.startEnergy > 0f)
				{
					float age = 1f - p.energy / p.startEnergy;
					p.color = colors[System.Math.Min(colors.Length - 1, (int)(age * colors.Length))];
				}
				alive.Add(p);
			}
			if (emit)
			{
				_toEmit += Random.Range(minEmission, maxEmission) * dt;
				for (; _toEmit >= 1f; _toEmit -= 1f)
				{
					var p = new Particle();
					p.energy = p.startEnergy = Random.Range(minEnergy, maxEnergy);
					p.size = Random.Range(minSize, maxSize);
					p.velocity = worldVelocity;
					p.position = Vector3.zero;
					p.color = colors != null && colors.Length > 0 ? colors[0] : Color.white;
					alive.Add(p);
				}
			}
			else _toEmit = 0f;
			_particles = alive.ToArray();
		}
	}

	// Colours particles over their lifetime (the emitter of the same object reads colorAnimation).
	public sealed class ParticleAnimator : Component
	{
		Color[] _colors = { Color.white, Color.white, Color.white, Color.white, Color.white };

		public Color[] colorAnimation
		{
			get { return (Color[])_colors.Clone(); }
			set { _colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}
	}
}
