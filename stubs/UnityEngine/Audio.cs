// Stand-in for the Unity engine: AudioClip and AudioSource; no sound, a source plays from Play until Stop.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length => 0f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		internal override void ResetEngineState() { isPlaying = false; }
	}
}
