/*
 * Mirrors SoundManager's master, music and sound volumes on three sliders and forwards slider
 * changes back. Master and sound changes also play a throttled test clip.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundSettingsUI : MonoBehaviour
{
    [SerializeField]
    private Slider _masterVolumeSlider;

    [SerializeField]
    private Slider _musicVolumeSlider;

    [SerializeField]
    private Slider _soundVolumeSlider;

    [SerializeField]
    private AudioClip _sfxSoundAdjust;

    [SerializeField]
    private float _sfxCooldown;

    private float nextSFXTime = 0;

    private bool _isSetup = false;

    /// <summary>
    /// Reloads the volumes on every enable, so the sliders show volumes changed elsewhere.
    /// </summary>
    void OnEnable()
    {
        _masterVolumeSlider.value = SoundManager.MasterVolume;
        _musicVolumeSlider.value = SoundManager.MusicVolume;
        _soundVolumeSlider.value = SoundManager.SoundVolume;

        // PlaySound stays silent until this is set, so value changes raised while the sliders are
        // first loaded play no clip.
        _isSetup = true;
    }

    public void OnMasterVolumeChanged(float value)
    {
        SoundManager.NewMasterVolume(value);

        PlaySound();
    }

    public void OnMusicVolumeChanged(float value)
    {
        SoundManager.NewMusicVolume(value);
    }

    public void OnSoundVolumeChanged(float value)
    {
        SoundManager.NewSoundVolume(value);

        PlaySound();
    }

    void PlaySound()
    {
        // Throttles the clip: with a 0.2 cooldown, a play at 5.0 seconds blocks further plays
        // until 5.2, so dragging a slider gives spaced clips rather than one per change. Unscaled
        // time keeps this working while the game is paused.
        if (nextSFXTime > Time.unscaledTime || !_isSetup)
        {
            return;
        }

        nextSFXTime = Time.unscaledTime + _sfxCooldown;

        if (_sfxSoundAdjust != null)
        {
            AudioSource.PlayClipAtPoint(_sfxSoundAdjust, SoundManager.PlayLocation, SoundManager.FinalSoundVolume);
        }
    }
}
