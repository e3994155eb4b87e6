/*
 * Drives the stamina bar's fill and colour from player events. Stamina changes and regeneration
 * ticks move the fill and set the warning flag. Exhaustion sets the regen flag, and trigger-type
 * ability events clear or restore a ready flag. CheckColours picks one colour by priority: regen,
 * then ready, then warning, then healthy. Start's subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStaminaUI : MonoBehaviour
{
    [SerializeField]
    private ProgressBarUI _progressBar;

    [SerializeField]
    private Image _fillBar;

    [SerializeField]
    private Color _readyColor;

    [SerializeField]
    private Color _healthyColor;

    [SerializeField]
    private Color _warningColor;

    [SerializeField]
    private float _warningThreshold = 0.25f;

    [SerializeField]
    private Color _regenColor;

    /// <summary>
    /// True when stamina is at or below _warningThreshold; with 0.25, a value of 0.25 warns and
    /// 0.26 does not.
    /// </summary>
    private bool _isWarning;

    private bool _isRegen;

    private bool _isAbilityReady;

    /// <summary>
    /// Seconds left before the ability counts as ready again; zero or less means no countdown is
    /// running.
    /// </summary>
    private float _readyDelay;

    private void Start()
    {
        PlayerController.OnStaminaAdjustment += OnStaminaAdjustment;
        PlayerController.OnStaminaExhausted += OnStaminaExhausted;
        PlayerController.OnStaminaChangedRegen += OnStaminaAdjustment;
        PlayerAbility.OnAbilityReady += OnAbilityReady;
        PlayerAbility.OnAbilityActivate += OnAbilityActivate;
        _isWarning = false;
        // The bar starts full, without animation, in the ready colour.
        _progressBar.SetHealthBar(1f, instant: true);
        _fillBar.color = _readyColor;
        _isAbilityReady = true;
        _readyDelay = 0f;
    }

    private void OnStaminaAdjustment(float staminaPercent)
    {
        _progressBar.SetHealthBar(staminaPercent, instant: false);
        _isWarning = staminaPercent <= _warningThreshold;
        CheckColours();
    }

    private void OnStaminaExhausted(bool isRegen)
    {
        _isRegen = isRegen;
        CheckColours();
    }

    private void OnAbilityReady(ChipTemplate chipTemplate)
    {
        // Only trigger chips affect the bar's ready state; other chip types are ignored here.
        if (chipTemplate.ChipType == ChipType.Trigger)
        {
            // Readiness is applied from Update once this 0.05 s countdown runs out, not
            // immediately.
            _readyDelay = 0.05f;
            CheckColours();
        }
    }

    private void OnAbilityActivate(ChipTemplate chipTemplate)
    {
        if (chipTemplate.ChipType == ChipType.Trigger)
        {
            // Cancels a pending ready countdown so Update cannot mark the ability ready after it
            // has just been used.
            _readyDelay = 0f;
            _isAbilityReady = false;
            CheckColours();
        }
    }

    private void Update()
    {
        if (_readyDelay > 0f)
        {
            _readyDelay -= Time.deltaTime;
            if (_readyDelay <= 0f)
            {
                _isAbilityReady = true;
                CheckColours();
            }
        }
    }

    private void CheckColours()
    {
        if (_isRegen)
        {
            _fillBar.color = _regenColor;
        }
        else if (_isAbilityReady)
        {
            _fillBar.color = _readyColor;
        }
        else if (_isWarning)
        {
            _fillBar.color = _warningColor;
        }
        else
        {
            _fillBar.color = _healthyColor;
        }
    }

    private void OnDestroy()
    {
        PlayerController.OnStaminaAdjustment -= OnStaminaAdjustment;
        PlayerController.OnStaminaExhausted -= OnStaminaExhausted;
        PlayerController.OnStaminaChangedRegen -= OnStaminaAdjustment;
        PlayerAbility.OnAbilityReady -= OnAbilityReady;
        PlayerAbility.OnAbilityActivate -= OnAbilityActivate;
    }
}
