// Stand-in for UnityEngine.ParticleSystem (engine not available here): it keeps its settings and its play clock and shows nothing;
// a system that does not loop stops playing once its duration has passed (on scaled time, at its simulation speed).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

	public partial class ParticleSystem : Component
	{
		internal bool emissionEnabled = true;
		internal bool loop = true;
		internal float duration = 5f;
		internal float simulationSpeed = 1f;
		internal bool externalForcesEnabled;
		internal MeshRenderer shapeMeshRenderer;
		bool playing;
		float playStartTime;
		float heldTime;

		public struct Particle
		{
			public Vector3 position { get; set; }
		}

		public struct EmissionModule
		{
			internal ParticleSystem system;

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}
		}

		public struct MainModule
		{
			internal ParticleSystem system;

			public bool loop
			{
				get { return system.loop; }
				set { system.loop = value; }
			}

			public float duration
			{
				get { return system.duration; }
				set { system.duration = value; }
			}

			public float simulationSpeed
			{
				get { return system.simulationSpeed; }
				set { system.simulationSpeed = value; }
			}
		}

		public struct ExternalForcesModule
		{
			internal ParticleSystem system;

			public bool enabled
			{
				get { return system.externalForcesEnabled; }
				set { system.externalForcesEnabled = value; }
			}
		}

		public struct ShapeModule
		{
			internal ParticleSystem system;

			public MeshRenderer meshRenderer
			{
				get { return system.shapeMeshRenderer; }
				set { system.shapeMeshRenderer = value; }
			}
		}

		public EmissionModule emission
		{
			get { return new EmissionModule { system = this }; }
		}

		public MainModule main
		{
			get { return new MainModule { system = this }; }
		}

		public ExternalForcesModule externalForces
		{
			get { return new ExternalForcesModule { system = this }; }
		}

		public ShapeModule shape
		{
			get { return new ShapeModule { system = this }; }
		}

		float Elapsed
		{
			get { return playing ? heldTime + (Time.time - playStartTime) * simulationSpeed : heldTime; }
		}

		bool Finished
		{
			get { return !loop && Elapsed >= duration; }
		}

		public bool isPlaying
		{
			get { return playing && !Finished; }
		}

		// Seconds into the current cycle.
		public float time
		{
			get
			{
				float t = Elapsed;
				if (duration <= 0f)
					return 0f;
				return loop ? t % duration : Mathf.Min(t, duration);
			}
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Family(withChildren))
				ps.PlayOne();
		}

		void PlayOne()
		{
			if (playing && !Finished)
				return;
			if (Finished)
				heldTime = 0f;
			playing = true;
			playStartTime = Time.time;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.playing = false;
				ps.heldTime = 0f;
			}
		}

		// There are no particles to remove.
		public void Clear(bool withChildren = true)
		{
		}

		// Moves the clock on by t seconds and leaves the system paused, as Unity does.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.heldTime = (restart ? 0f : ps.Elapsed) + t;
				ps.playing = false;
			}
		}

		// No particles are simulated, so none ever enter a trigger.
		public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
		{
			particles.Clear();
			return 0;
		}

		IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
