using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Owns Time.timeScale during a run: a hard pause, eased pauses on unscaled time, and the run's
/// normal scale (the assist game speed while assist mode is on).
/// </summary>
public static class TimeManager
{
    public static bool IsPaused { get; private set; }

    private static float s_normalScale = 1f;
    private static Tween s_lerp;

    public static void Pause()
    {
        IsPaused = true;
        Time.timeScale = 0f;
    }

    /// <summary>
    /// With restoreTimeScale false the scale is left where it is, for a lerp to bring back.
    /// </summary>
    public static void Unpause(bool restoreTimeScale)
    {
        IsPaused = false;
        if (restoreTimeScale)
        {
            Time.timeScale = s_normalScale;
        }
    }

    /// <summary>
    /// Eases the scale down to 0 over seconds of unscaled time, then pauses and calls onDone.
    /// </summary>
    public static void PauseLerp(Action onDone, float seconds)
    {
        Lerp(0f, seconds, () =>
        {
            Pause();
            onDone?.Invoke();
        });
    }

    /// <summary>
    /// Unpauses and eases the scale back to normal over seconds of unscaled time.
    /// </summary>
    public static void UnpauseLerp(Action onDone, float seconds)
    {
        Unpause(false);
        Lerp(s_normalScale, seconds, onDone);
    }

    /// <summary>
    /// Stops a running lerp without calling its onDone; unless paused, the normal scale returns.
    /// </summary>
    public static void CancelLerp()
    {
        s_lerp.Kill();
        s_lerp = null;
        if (!IsPaused)
        {
            Time.timeScale = s_normalScale;
        }
    }

    public static void Refresh()
    {
        s_normalScale = PlayerPrefs.GetInt("AssistMode") == 1 ? PlayerPrefs.GetFloat("AssistGameSpeed", 1f) : 1f;
        if (!IsPaused)
        {
            Time.timeScale = s_normalScale;
        }
    }

    public static void Reset()
    {
        s_lerp.Kill();
        s_lerp = null;
        IsPaused = false;
        Time.timeScale = 1f;
    }

    private static void Lerp(float target, float seconds, Action onDone)
    {
        s_lerp.Kill();
        // A hard pause made meanwhile keeps the scale at 0 until it is lifted.
        s_lerp = DOTween.To(() => Time.timeScale, x => { if (!IsPaused) Time.timeScale = x; }, target, seconds)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                s_lerp = null;
                onDone?.Invoke();
            });
    }
}
