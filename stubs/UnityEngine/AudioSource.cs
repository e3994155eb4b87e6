// Stand-in for Unity's AudioSource and AudioClip: no sound is played; a source keeps its clip, volume and
// whether it plays, and PlayClipAtPoint logs the clip.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length;

        public float length => m_Length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private float m_Volume = 1f;
        private bool m_Playing;

        public AudioClip clip;
        public bool loop;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool isPlaying => m_Playing;

        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            Debug.Log($"Sound {(clip == null ? "(none)" : clip.name)} at {position}, volume {volume:0.##}");
        }
    }
}
