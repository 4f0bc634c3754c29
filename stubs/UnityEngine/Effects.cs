// Stand-in for the Unity engine: particle systems and animators; nothing is simulated, play state and values are kept.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool playing;
		float startedAt;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startDelay { get; set; }
		public float startSize { get; set; } = 1f;
		public bool isPlaying => playing && (loop || Time.time - startedAt < duration + startDelay);
		public bool isStopped => !isPlaying;
		public bool isPaused => false;

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			playing = true;
			startedAt = Time.time;
			if (withChildren) foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Play(false);
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			playing = false;
			if (withChildren) foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Stop(false);
		}

		public void Clear()
		{
		}

		public void Clear(bool withChildren)
		{
		}

		public bool IsAlive(bool withChildren)
		{
			// With nothing simulated, IsAlive turns false once isPlaying does; in Unity it stays
			// true after Stop while particles emitted earlier still live.
			if (isPlaying) return true;
			if (withChildren) foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this && ps.isPlaying) return true;
			return false;
		}
	}

	public sealed class Animator : Behaviour
	{
		public string currentState { get; private set; }

		public void Play(string stateName)
		{
			currentState = stateName;
		}
	}
}
