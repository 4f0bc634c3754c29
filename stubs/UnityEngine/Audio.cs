// Stand-in for the Unity engine: audio components; there is no sound output, the members keep their values.
namespace UnityEngine
{
	public enum AudioReverbPreset
	{
		Off,
		Generic,
		PaddedCell,
		Room,
		Bathroom,
		Livingroom,
		Stoneroom,
		Auditorium,
		Concerthall,
		Cave,
		Arena,
		Hangar,
		CarpetedHallway,
		Hallway,
		StoneCorridor,
		Alley,
		Forest,
		City,
		Mountains,
		Quarry,
		Plain,
		ParkingLot,
		SewerPipe,
		Underwater,
		Drugged,
		Dizzy,
		Psychotic,
		User
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		bool paused;
		float startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public int priority { get; set; } = 128;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		// A clip plays for its length (a placeholder clip has none); a looping clip plays until stopped.
		public bool isPlaying
		{
			get
			{
				if (!playing || paused) return false;
				float length = (object)clip == null ? 0f : clip.length;
				// pitch is not used: a clip counts as playing for exactly its length at any pitch,
				// where Unity plays it faster or slower.
				return loop || Time.time - startedAt < length;
			}
		}

		public void Play()
		{
			playing = true;
			paused = false;
			startedAt = Time.time;
		}

		public void PlayDelayed(float delay)
		{
			Play();
			startedAt = Time.time + delay;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
		}

		public void Pause()
		{
			paused = true;
		}
	}

	public sealed class AudioReverbFilter : Behaviour
	{
		public AudioReverbPreset reverbPreset { get; set; } = AudioReverbPreset.User;
		public float dryLevel { get; set; }
		public float room { get; set; } = -1000f;
		public float roomHF { get; set; } = -100f;
		public float roomLF { get; set; }
		public float decayTime { get; set; } = 1.49f;
		public float decayHFRatio { get; set; } = 0.83f;
		public float reflectionsLevel { get; set; } = -2602f;
		public float reflectionsDelay { get; set; }
		public float reverbLevel { get; set; } = 200f;
		public float reverbDelay { get; set; } = 0.011f;
		public float hfReference { get; set; } = 5000f;
		public float lfReference { get; set; } = 250f;
		public float diffusion { get; set; } = 100f;
		public float density { get; set; } = 100f;
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
		public float lowpassResonanceQ { get; set; } = 1f;
	}

	public sealed class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
		public float highpassResonanceQ { get; set; } = 1f;
	}

	public sealed class AudioEchoFilter : Behaviour
	{
		public float delay { get; set; } = 500f;
		public float decayRatio { get; set; } = 0.5f;
		public float dryMix { get; set; } = 1f;
		public float wetMix { get; set; } = 1f;
	}

	public sealed class AudioDistortionFilter : Behaviour
	{
		public float distortionLevel { get; set; } = 0.5f;
	}

	public sealed class AudioChorusFilter : Behaviour
	{
		public float dryMix { get; set; } = 0.5f;
		public float wetMix1 { get; set; } = 0.5f;
		public float wetMix2 { get; set; } = 0.5f;
		public float wetMix3 { get; set; } = 0.5f;
		public float delay { get; set; } = 40f;
		public float rate { get; set; } = 0.8f;
		public float depth { get; set; } = 0.03f;
	}
}
