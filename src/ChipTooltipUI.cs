/*
 * Shows a chip's tooltip. Awake stores the newest instance in Instance and hides it at once.
 * ShowTooltip refills the text, rebuilds one row per listed starting stat and snaps the group to
 * full alpha. HideTooltip either zeroes the alpha or fades it out over 0.1 seconds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The chip tooltip: name, description, type, level and one row per statistic the chip has,
/// each row shown and formatted as its StatisticTemplate asks.
/// </summary>
public class ChipTooltipUI : MonoBehaviour
{
    public static ChipTooltipUI Instance { get; private set; }

    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private TMP_Text _name;
    [SerializeField] private TMP_Text _description;
    [SerializeField] private TMP_Text _type;
    [SerializeField] private TMP_Text _level;
    [SerializeField] private Transform _statsContainer;
    [SerializeField] private ChipTooltipStatsRowUI _statsRowPrefab;

    private void Awake()
    {
        Instance = this;
        HideTooltip(true);
    }

    public void ShowTooltip(Chip chip)
    {
        ChipTemplate template = chip.ChipTemplate;
        _name.text = CardUtils.GetFormattedCardName(template);
        _description.text = Game.LangConfig.GetLocalisedString(template.Desc);
        _type.text = Game.LangConfig.GetLocalisedString(Game.Config.GetChipTypeString(template.ChipType).DisplayName);
        // Chip levels count from 0.
        _level.text = $"Lv{chip.Level + 1}";

        // Destroy takes effect at the end of the frame, so the old rows stay children until then,
        // and the new rows are added after them.
        foreach (Transform row in _statsContainer)
        {
            Destroy(row.gameObject);
        }

        foreach (StatisticBonus statisticBonus in template.StartingStats)
        {
            StatisticTemplate statistic = Game.Config.GetStatisticTemplate(statisticBonus.Statistic);
            float value = statisticBonus.GetBonusByLevel(chip.Level);
            // If the chip provides none of this statistic, bonus stays 0, and the bonus text stays
            // empty.
            chip.ProvidedStats.TryGetValue(statisticBonus.Statistic, out float bonus);

            // CareIfNotDefault hides rows at exactly the default value. CareIfBonus hides rows
            // below it: with a default of 1, a value of 0.8 is hidden and 1 is shown.
            if (statistic.StatDisplayRule == StatisticDisplayRule.CareIfNotDefault && value == statistic.DefaultValue)
            {
                continue;
            }
            if (statistic.StatDisplayRule == StatisticDisplayRule.CareIfBonus && value < statistic.DefaultValue)
            {
                continue;
            }

            string bonusText = "";
            if (bonus != 0f)
            {
                // A sign is always shown. For example, 0.15 as a percentage gives "+15%", and -2.5
                // as a plain value gives "-2.5".
                bonusText = statistic.DisplayBonusAsPercentage ? (bonus * 100f).ToString("+0.#;-0.#") + "%" : bonus.ToString("+0.##;-0.##");
                if (statistic.IsBonusCapped(bonus))
                {
                    // A bonus that IsBonusCapped accepts is wrapped in a yellow rich-text colour
                    // tag.
                    bonusText = "<color=#" + ColorUtility.ToHtmlStringRGB(Color.yellow) + ">" + bonusText + "</color>";
                }
            }

            // The base value shows no sign; 0.25 as a percentage gives "25%".
            string valueText = statistic.DisplayBaseAsPercentage ? (value * 100f).ToString("0.#") + "%" : value.ToString("0.##");
            Instantiate(_statsRowPrefab, _statsContainer).Populate(Game.LangConfig.GetLocalisedString(statistic.DisplayName), valueText, bonusText);
        }

        // DOKill stops any running fade first, so an earlier HideTooltip tween cannot pull the
        // alpha back toward 0.
        _canvasGroup.DOKill();
        _canvasGroup.alpha = 1f;
    }

    public void HideTooltip(bool instant)
    {
        _canvasGroup.DOKill();
        if (instant)
        {
            _canvasGroup.alpha = 0f;
        }
        else
        {
            // Unscaled, as the upgrade screen shows it while time is paused.
            _canvasGroup.DOFade(0f, 0.1f).SetUpdate(true);
        }
    }
}
