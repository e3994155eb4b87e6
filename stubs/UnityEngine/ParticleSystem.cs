// Stand-in for Unity's ParticleSystem: keeps whether it plays (with its child systems, as Unity does); draws nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying => m_Playing;

        public void Play() => SetPlaying(true);
        public void Stop() => SetPlaying(false);

        private void SetPlaying(bool playing)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                ps.m_Playing = playing;
        }
    }
}
