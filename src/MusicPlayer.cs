/*
 * Plays background music from a list of clips through one instance. Start claims Instance and
 * destroys any later duplicate, subscribes to volume changes, switches the mixer to the unpaused
 * snapshot, and can shuffle the list and play the first clip. When looping is off, Update counts
 * down the current clip's length and moves to the next index.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

public class MusicPlayer : MonoBehaviour
{
    [SerializeField] private AudioSource _musicSource;
    [SerializeField] private AudioClip[] _clips;
	[SerializeField] private bool _shuffleOnStart;

    [SerializeField] private AudioMixerSnapshot _unpausedSnapshot;
    [SerializeField] private AudioMixerSnapshot _pausedSnapshot;

	[SerializeField] private float _volumeMax = 0.75f;
	[SerializeField] private bool _loop = true;
	[SerializeField] private bool _autoPlay = true;

	public static MusicPlayer Instance { get; private set; }
	
	private int _currentIndex;
	private float _timeUntilNextTrack;
	
	public AudioMixerSnapshot UnpausedSnapshot => _unpausedSnapshot;
	public AudioMixerSnapshot PausedSnapshot => _pausedSnapshot;
	
	private void Start()
	{
		// A duplicate is destroyed before it subscribes. Its OnDestroy then removes a handler that
		// was never added, which C# ignores.
		if (Instance != null)
		{
			Debug.LogWarning("Only one music player should be in the scene");
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		
		SoundManager.OnVolumeChanged += RefreshVolume;

		RefreshVolume();
		
		ChangeSnapshot(_unpausedSnapshot, 0.01f);
		
		_currentIndex = 0;
		
		if (_shuffleOnStart)
		{
			_clips.Shuffle();
		}

		if (_autoPlay)
		{
			PlayTrack(_currentIndex);
		}
	}

	private void Update()
	{
		_timeUntilNextTrack -= Time.unscaledDeltaTime;
		// When _loop is true the source repeats the clip by itself, so this branch never runs and
		// the countdown simply goes negative.
		if (_timeUntilNextTrack <= 0f && _clips.Length != 0 && !_loop)
		{
			_currentIndex++;
			// With 3 clips, leaving index 2 wraps to index 0.
			if (_currentIndex >= _clips.Length)
			{
				_currentIndex = 0;
			}
			
			PlayTrack(_currentIndex);
		}
	}

	private void OnDestroy()
	{
		SoundManager.OnVolumeChanged -= RefreshVolume;
	}

	private void PlayTrack(int index)
	{
		if (_clips.Length == 0)
		{
			Debug.Log("No music clips in Music Player");
			_musicSource.Stop();
			// A countdown of MaxValue keeps Update from ever advancing.
			_timeUntilNextTrack = float.MaxValue;
			return;
		}

		_currentIndex = index;
		var clipToPlay = _clips[Mathf.Min(_currentIndex, _clips.Length - 1)];

		PlayTrack(clipToPlay);
	}

	public void PlayTrack(AudioClip clip)
	{
		RefreshVolume();
		
		_musicSource.clip = clip;
		_musicSource.Play();
		_timeUntilNextTrack = clip.length;
		_musicSource.loop = _loop;
	}

	public void ChangeSnapshot(AudioMixerSnapshot snapshot, float duration)
	{
		snapshot.TransitionTo(duration);
	} 

	public void Fade(float duration, Action callback = null)
	{
		// SetUpdate(true) makes the fade ignore Time.timeScale, so it still completes while the
		// game is paused.
		_musicSource.DOFade(0f, duration).SetUpdate(true).OnComplete(() =>
		{
			callback?.Invoke();
		});
	}
	
	private void RefreshVolume()
	{
		// With music at 1 and master at 0.75, the final music volume is 0.525. Scaled by
		// _volumeMax 0.75, that gives about 0.394.
		_musicSource.volume = Mathf.Clamp01(SoundManager.FinalMusicVolume * _volumeMax); 
	}
}
