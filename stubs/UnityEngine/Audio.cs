// Stand-in for UnityEngine (audio): AudioClip, AudioSource, AudioListener hold their state and play nothing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        // A clip plays for its length (a looping one, or one of unknown length, until stopped).
        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && clip != null && clip.length > 0f && Time.unscaledTime - m_StartTime >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }
        public void Play() { m_Playing = clip != null; m_StartTime = Time.unscaledTime; }
        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }
    }

    public class AudioListener : Behaviour { }
}
