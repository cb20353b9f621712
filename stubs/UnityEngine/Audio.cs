// Part of the stand-in for the Unity engine: audio. Nothing is heard: an AudioSource keeps its settings and is
// never playing; an AudioClip is a blank placeholder.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip()
		{
		}

		public float length { get { return 0f; } }
		public int channels { get { return 0; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioSource()
		{
		}

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		// No sound plays, so a source is never playing.
		public bool isPlaying { get { return false; } }

		public void Play()
		{
		}

		public void Play(ulong delay)
		{
		}

		public void Stop()
		{
		}
	}

	public class AudioListener : Behaviour
	{
		public AudioListener()
		{
		}
	}
}
