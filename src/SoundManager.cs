/*
 * Keeps the game's audio settings as static state. Awake loads the master, sound and music volumes
 * from PlayerPrefs, and each New*Volume setter stores its value and saves it under the same key.
 * Both loading and every change raise OnVolumeChanged, which MusicPlayer uses to recompute its
 * source volume. PlaySound plays one-shot clips at PlayLocation, and PlaySoundOnce limits how
 * often a clip repeats through s_playedClips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static Action OnVolumeChanged;
    
    public static float MasterVolume { get; private set; } = .75f;
    public static float SoundVolume { get; private set; } = 1f;
    public static float MusicVolume { get; private set; } = 1f;

    public static float FinalSoundVolume => SoundVolume * MasterVolume;
    /// <summary>
    /// With every volume at its default, music comes out at 1 × 0.75 × 0.7 = 0.525.
    /// </summary>
    public static float FinalMusicVolume => MusicVolume * MasterVolume * 0.7f;

    public static Vector3 PlayLocation = Vector3.zero;

    /// <summary>
    /// Maps each clip to the seconds left before PlaySoundOnce may play it again. It is created in
    /// Awake.
    /// </summary>
    public static Dictionary<AudioClip, float> s_playedClips;
    
    public void Awake()
    {
        MasterVolume = PlayerPrefs.GetFloat("MasterVolume", .75f);
        SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 1f);
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);

        PlayLocation = transform.position;
        s_playedClips = new Dictionary<AudioClip, float>();

        OnVolumeChanged?.Invoke();
    }

    public void LateUpdate()
    {
        // Counts cooldowns down in unscaled time and never removes entries. A value can end
        // slightly below zero, and a 0.1 cooldown expires after about six frames at 60 fps.
        for (int i = 0; i < s_playedClips.Count; i++)
        {
            var entry = s_playedClips.ElementAt(i);
            if (entry.Value > 0f)
            {
                s_playedClips[entry.Key] = entry.Value - Time.unscaledDeltaTime;
            }
        }
    }

    public static void NewMasterVolume(float value)
    {
        MasterVolume = value;
        PlayerPrefs.SetFloat("MasterVolume", value);
        OnVolumeChanged?.Invoke();
    }

    public static void NewSoundVolume(float value)
    {
        SoundVolume = value;
        PlayerPrefs.SetFloat("SoundVolume", value);
        OnVolumeChanged?.Invoke();
    }

    public static void NewMusicVolume(float value)
    {
        MusicVolume = value;
        PlayerPrefs.SetFloat("MusicVolume", value);
        OnVolumeChanged?.Invoke();
    }

    public static void PlaySound(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
            return;

        volume = Mathf.Clamp01(volume * FinalSoundVolume);

        // While the game is paused, the time scale is set to 1 around the call and then put back
        // to 0.
        if (Time.timeScale == 0f)
        {
            Time.timeScale = 1f;
            AudioSource.PlayClipAtPoint(clip, PlayLocation, volume);
            Time.timeScale = 0f;
        }
        else
        {
            AudioSource.PlayClipAtPoint(clip, PlayLocation, volume);
        }
    }

    public static void PlaySoundOnce(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
            return;
        
        // The clip is skipped while its cooldown is still positive.
        if (s_playedClips.TryGetValue(clip, out float timeRemaining))
        {
            if (timeRemaining > 0f)
                return;
        }

        PlaySound(clip, volume);

        if (!s_playedClips.ContainsKey(clip))
            s_playedClips.Add(clip, 0f);

        // Each play starts a 0.1-second window during which repeat requests for the same clip are
        // dropped.
        s_playedClips[clip] = 0.1f;
    }
}
