/*
 * Shows one ability's cooldown on a card. Populate fills in the icon and card colours once, and
 * Update then polls the ability every frame to set the radial fill and switch a dimmer on or off.
 * A stamina-exhausted event from PlayerController sets a flag that overrides the polling and shows
 * the element fully cooled down and dimmed. Populate must run before the first Update, because
 * Update reads the ability that Populate stores.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class AbilityCooldownElementUI : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    private CardComponent _cardComponent;

    [SerializeField]
    private Image _icon;

    [SerializeField]
    private Image _cooldown;

    [SerializeField]
    private Image _unavailableDimmer;

    // ============================================
    // PRIVATE FIELDS
    // ============================================

    private PlayerAbility _ability;
    /// <summary>
    /// Set by the stamina-exhausted event. While it is true, Update ignores the ability's own
    /// cooldown.
    /// </summary>
    private bool _forcedRegen;
    /// <summary>
    /// Seconds left before the dimmer may hide once the cooldown has reached zero.
    /// </summary>
    private float _dimDelay;

    // ============================================
    // UNITY: Start
    // ============================================

    private void Start()
    {
        // This is paired with the unsubscribe in OnDestroy, so the static event stops calling this
        // element after it is destroyed.
        PlayerController.OnStaminaExhausted += ForcedRegenChanged;
    }

    // ============================================
    // METHOD: Populate
    // ============================================

    public void Populate(ChipTemplate chipTemplate, PlayerAbility ability)
    {
        // Set initial values
        _ability = ability;
        _icon.sprite = chipTemplate.Image;

        Color colorBase = Game.Config.GetCardColor(chipTemplate);
        // The outer colour is the base colour moved a quarter of the way toward black; for
        // example, (0.8, 0.4, 0) becomes (0.6, 0.3, 0).
        _cardComponent.Populate(colorBase, Color.Lerp(colorBase, Color.black, 0.25f));
        _cardComponent.ShowShadow(true);

        // The fill starts empty until the first Update reads the ability.
        _cooldown.fillAmount = 0.0f;
    }

    // ============================================
    // METHOD: ForcedRegenChanged
    // ============================================

    private void ForcedRegenChanged(bool isForcedRegen)
    {
        _forcedRegen = isForcedRegen;
    }

    // ============================================
    // UNITY: Update
    // ============================================

    private void Update()
    {
        // If forced regen, nothing will be able to fire, so just cooldown them all
        if (_forcedRegen)
        {
            _cooldown.fillAmount = 1.0f;
            GameObjectUtils.SetActiveIfExists(_unavailableDimmer, true);
        }
        else
        {
            bool showDimmer = true;
            float remainingCooldownPercent = _ability.GetRemainingCooldownPercent();
            _cooldown.fillAmount = _ability.GetRemainingCooldownPercent();
            if (remainingCooldownPercent <= 0)
            {
                // The cooldown is over, so the grace delay counts down in scaled frame time.
                _dimDelay -= Time.deltaTime;
                if (_dimDelay <= 0.0f)
                {
                    showDimmer = false;
                }
            }
            else
            {
                // While the cooldown is running, the delay is reset, so the dimmer clears 0.05 s
                // after the cooldown ends, which is about three frames at 60 fps.
                _dimDelay = 0.05f;
            }

            GameObjectUtils.SetActiveIfExists(_unavailableDimmer, showDimmer);
        }
    }

    // ============================================
    // UNITY: OnDestroy
    // ============================================

    private void OnDestroy()
    {
        PlayerController.OnStaminaExhausted -= ForcedRegenChanged;
    }
}
