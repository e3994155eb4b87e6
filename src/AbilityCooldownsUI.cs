/*
 * Fills a fixed row of cooldown elements in the order that chips are installed, and shows or hides
 * the whole row from the ShowCooldowns preference. Start hides every slot and subscribes to the
 * install and settings events. Each install that passes the trigger filter takes the next free
 * slot. Chips that arrive after all slots are used are counted but not shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AbilityCooldownsUI : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    private AbilityCooldownElementUI[] _element;

    /// <summary>
    /// When this is false, trigger-type chips get no slot and do not advance the slot index.
    /// </summary>
    [SerializeField]
    private bool _allowTriggers;

    // ============================================
    // PRIVATE FIELDS
    // ============================================

    private int index = 0;

    // ============================================
    // UNITY: Start
    // ============================================

    private void Start()
    {
        for (int i = 0; i < _element.Length; ++i)
        {
            GameObjectUtils.SetActiveIfExists(_element[i], false);
        }

        PlayerController.OnChipAbilityInstalled += ChipInstalled;

        GameplaySettingsUI.OnSettingsChanged += RefreshVisibility;

        // Applies the saved preference once at start, because the settings event only fires on
        // later changes.
        RefreshVisibility();
    }

    // ============================================
    // METHOD: RefreshVisibility
    // ============================================

    private void RefreshVisibility()
    {
        // GetInt with no default returns 0 for a missing key, so the row stays hidden until the
        // setting has been saved as 1.
        GameObjectUtils.SetActiveIfExists(gameObject, PlayerPrefs.GetInt("ShowCooldowns") == 1);
    }

    // ============================================
    // METHOD: ChipInstalled
    // ============================================

    private void ChipInstalled(Chip chip, PlayerAbility ability)
    {
        if (!_allowTriggers && chip.ChipTemplate.ChipType == ChipType.Trigger)
        {
            return;
        }

        // The index keeps growing past the array, so with 4 slots the 5th and later chips are
        // skipped without an error.
        if (index < _element.Length)
        {
            _element[index].Populate(chip.ChipTemplate, ability);
            GameObjectUtils.SetActiveIfExists(_element[index], true);

            // Logs the remaining cooldown as a whole percentage; for example, 0.375 logs as 38.
            Debug.Log($"Installed: {Game.LangConfig.GetLocalisedString(chip.ChipTemplate.DisplayName)}, " +
                $"cooldown = {Mathf.RoundToInt(ability.GetRemainingCooldownPercent() * 100.0f)}");
        }
        index++;
    }

    // ============================================
    // UNITY: OnDestroy
    // ============================================

    private void OnDestroy()
    {
        GameplaySettingsUI.OnSettingsChanged -= RefreshVisibility;
        PlayerController.OnChipAbilityInstalled -= ChipInstalled;
    }
}
