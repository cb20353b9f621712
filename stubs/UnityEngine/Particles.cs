// Part of the stand-in for the Unity engine: the particle components. No particle is ever alive.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public ParticleEmitter()
		{
		}

		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public int particleCount { get { return 0; } }

		public void Emit()
		{
		}

		public void ClearParticles()
		{
		}
	}

	public class ParticleRenderer : Renderer
	{
		public ParticleRenderer()
		{
		}
	}

	public class ParticleSystem : Component
	{
		public ParticleSystem()
		{
		}

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
