// Stand-in for UnityEngine.AudioSource (Unity engine): holds clip and volume; Play marks it playing (when it has a
// clip) until Stop or Pause; no sound is made.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }
}
