/*
 * Plays a starting track, then each frame checks the wave manager's stage time against the current
 * pair's trigger time. When that time is reached, it fades out and advances through the pairs in
 * order. _inTransition blocks repeated fades until the fade's callback runs NextTrack.
 */
using UnityEngine;

public class StageMusicPlayer : MonoBehaviour
{
    [SerializeField] private MusicPlayer _musicPlayer;
    [SerializeField] private AudioClip _startingTrack;
    [SerializeField] private StageMusicPlayerPair[] _stageMusicPair;

    private int _index;
    private bool _inTransition;
    private bool _isActive = true;

    private void Start()
    {
        _index = 0;
        _isActive = true;

        _musicPlayer.PlayTrack(_startingTrack);
    }

    private void Update()
    {
        if (!_isActive) return;

        float currentStageTriggerTime = _stageMusicPair[_index].StageTime;
        float currentStageTime = WaveManager.Instance.StageTime;

        if (!_inTransition && currentStageTime >= currentStageTriggerTime)
        {
            _inTransition = true;
            _musicPlayer.Fade(1.5f, NextTrack);
        }
    }

    private void NextTrack()
    {
        _musicPlayer.PlayTrack(_stageMusicPair[_index].Track);

        _index += 1;
        int length = _stageMusicPair.Length;

        // With four pairs and a BulletPatternIndex below 3, length becomes 3, so playback stops
        // after the third pair's track and the fourth is never played.
        if(RunProfile.Current.Difficulty.BulletPatternIndex < 3)
            length -= 1;

        if (_index >= length)
        {
            _isActive = false;
        }

        _inTransition = false;
    }

    [System.Serializable]
    public class StageMusicPlayerPair
    {
        public AudioClip Track;
        public float StageTime;
    }
}
