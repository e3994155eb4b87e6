// Stand-in for Unity's UnityEngine.Audio mixer: no sound; a mixer keeps the snapshot it was last sent to.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // snapshots made without a mixer share this one (the game has a single mixer)
        internal static readonly AudioMixer Shared = new AudioMixer { name = "AudioMixer" };

        internal AudioMixerSnapshot m_ActiveSnapshot;

        // not Unity's: the snapshot the last TransitionTo went to, for the host and tests
        public AudioMixerSnapshot activeSnapshot => m_ActiveSnapshot;
    }

    public class AudioMixerSnapshot : Object
    {
        private AudioMixer m_AudioMixer;

        public AudioMixerSnapshot() { }
        public AudioMixerSnapshot(AudioMixer mixer) { m_AudioMixer = mixer; }

        public AudioMixer audioMixer => m_AudioMixer ?? AudioMixer.Shared;

        public void TransitionTo(float timeToReach)
        {
            audioMixer.m_ActiveSnapshot = this;
        }
    }
}
