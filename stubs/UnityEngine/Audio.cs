// Stand-in for Unity's audio: sources keep clip, volume, loop and playing state over game time; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		float start;
		bool playing;

		// A clip without loop stops once its length has passed in game time.
		public bool isPlaying => playing && (loop || clip == null || Time.time - start < clip.length);
		public void Play() { playing = true; start = Time.time; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
		public void Stop() => playing = false;
	}
}
