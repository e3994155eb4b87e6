/*
 * Binds the gameplay settings controls to PlayerPrefs. Start loads each saved value into its
 * control and only then sets _setup. The public change handlers write the new value back and raise
 * the static OnSettingsChanged, so listeners such as the cooldown row reread their preferences.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class GameplaySettingsUI : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    private Toggle _enemyCircles;

    [SerializeField]
    private Toggle _bulletsMonochrome;

    [SerializeField]
    private Slider _bulletTransparency;

    [SerializeField]
    private Toggle _showCooldowns;

    // ============================================
    // PRIVATE FIELDS
    // ============================================

    public static Action OnSettingsChanged;
    /// <summary>
    /// False until Start has loaded every control. Setting a toggle's isOn or a slider's value
    /// raises its change event, and this flag keeps those loads from being written back or
    /// broadcast.
    /// </summary>
    private bool _setup;

    // ============================================
    // UNITY: Start
    // ============================================

    private void Start()
    {
        // Boolean settings read a missing key as off.
        _enemyCircles.isOn = PlayerPrefs.GetInt("EnemyCircles", 0) == 1;
        _bulletsMonochrome.isOn = PlayerPrefs.GetInt("BulletsMonochrome", 0) == 1;
        // The transparency slider defaults to 1.0 when nothing has been saved.
        _bulletTransparency.value = PlayerPrefs.GetFloat("BulletTransparency", 1.0f);
        _showCooldowns.isOn = PlayerPrefs.GetInt("ShowCooldowns", 0) == 1;
        _setup = true;
    }

    // ============================================
    // METHOD: EnemyCirclesChanged
    // ============================================

    public void EnemyCirclesChanged(bool newValue)
    {
        if (!_setup)
        {
            return;
        }

        // Booleans are stored as 1 or 0, matching the == 1 reads in Start.
        PlayerPrefs.SetInt("EnemyCircles", (newValue ? 1 : 0));

        OnSettingsChanged?.Invoke();
    }

    // ============================================
    // METHOD: BulletsMonochromeChanged
    // ============================================

    public void BulletsMonochromeChanged(bool newValue)
    {
        if (!_setup)
        {
            return;
        }

        PlayerPrefs.SetInt("BulletsMonochrome", (newValue ? 1 : 0));

        OnSettingsChanged?.Invoke();
    }

    // ============================================
    // METHOD: BulletsTransparencyChanged
    // ============================================

    public void BulletsTransparencyChanged(float newValue)
    {
        if (!_setup)
        {
            return;
        }

        PlayerPrefs.SetFloat("BulletTransparency", newValue);

        OnSettingsChanged?.Invoke();
    }

    // ============================================
    // METHOD: ShowCooldownsChanged
    // ============================================

    public void ShowCooldownsChanged(bool newValue)
    {
        if (!_setup)
        {
            return;
        }

        // This is the key that AbilityCooldownsUI reads to show or hide its row.
        PlayerPrefs.SetInt("ShowCooldowns", (newValue ? 1 : 0));

        OnSettingsChanged?.Invoke();
    }
}
