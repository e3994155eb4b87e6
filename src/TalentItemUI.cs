/*
 * Displays one talent. Populate stores the template, sets the icon and tooltip key, wires the
 * button and calls RefreshCost. RefreshCost reads the level from the player's talent profile and
 * shows "level/max". It also shows either the next cost or a max marker, and one of three
 * backgrounds. OnClick levels up only when the profile allows it and the gold spend succeeds, then
 * refreshes and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TalentItemUI : MonoBehaviour
{
    [SerializeField]
    private Image _icon;

    [SerializeField]
    private TMP_Text _costText;

    [SerializeField]
    private TMP_Text _levelText;

    [Space]
    [SerializeField]
    private GameObject _bgNotLevelled;

    [SerializeField]
    private GameObject _bgLevelled;

    [SerializeField]
    private GameObject _bgMaxLevel;

    [Space]
    [SerializeField]
    private GameObject _costOn;

    [SerializeField]
    private GameObject _costMax;

    [Space]
    [SerializeField]
    private GenericButtonUI _button;

    [SerializeField]
    private AudioClip _purchaseSFX;

    [Space]
    [SerializeField]
    private TalentTooltipUI _tooltip;

    private TalentTemplate _template;

    private int _level;

    /// <summary>
    /// Price of the next level, cached by RefreshCost; it is not updated once the talent is at max
    /// level.
    /// </summary>
    private int _cost;

    public void Populate(TalentTemplate talent)
    {
        _template = talent;
        _icon.sprite = _template.TalentIcon;
        _tooltip.id = talent.TalentDesc;
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnClick);
        RefreshCost();
    }

    private void RefreshCost()
    {
        TalentProfile talentProfile = PlayerProfile.Current.TalentProfile;
        _level = talentProfile.GetTalentLevel(_template);
        int maxLevel = _template.MaxLevel;
        _levelText.text = string.Format("{0}/{1}", _level, maxLevel);
        if (_level < maxLevel)
        {
            // Cost has an entry for each level still to buy; at level 1 of 3 the price is Cost[1].
            _cost = _template.Cost[_level];
            _costText.text = _cost.ToString();
            _costOn.SetActiveIfExists(active: true);
            _costMax.SetActiveIfExists(active: false);
        }
        else
        {
            _costOn.SetActiveIfExists(active: false);
            _costMax.SetActiveIfExists(active: true);
        }
        // Level 0 is tested before max, so a talent with MaxLevel 0 shows the not-levelled
        // background.
        if (_level == 0)
        {
            _bgNotLevelled.SetActiveIfExists(active: true);
            _bgLevelled.SetActiveIfExists(active: false);
            _bgMaxLevel.SetActiveIfExists(active: false);
        }
        else if (_level == maxLevel)
        {
            _bgNotLevelled.SetActiveIfExists(active: false);
            _bgLevelled.SetActiveIfExists(active: false);
            _bgMaxLevel.SetActiveIfExists(active: true);
        }
        else
        {
            _bgNotLevelled.SetActiveIfExists(active: false);
            _bgLevelled.SetActiveIfExists(active: true);
            _bgMaxLevel.SetActiveIfExists(active: false);
        }
    }

    public void OnClick()
    {
        TalentProfile talentProfile = PlayerProfile.Current.TalentProfile;
        // The level check runs first, and && short-circuits, so no gold is spent on a talent that
        // cannot be levelled.
        if (talentProfile.CanLevelTalent(_template) && PlayerProfile.Current.Gold.TrySpend(_cost))
        {
            talentProfile.LevelUpTalent(_template);
            RefreshCost();
            SoundManager.PlaySound(_purchaseSFX);
        }
    }
}
