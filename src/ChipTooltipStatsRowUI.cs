/*
 * Fills one row of a chip tooltip's stats table by writing three caller-supplied strings,
 * unchanged, into three serialized text fields.
 */
using TMPro;
using UnityEngine;

public class ChipTooltipStatsRowUI : MonoBehaviour
{
    [SerializeField] private TMP_Text _statistic;
    [SerializeField] private TMP_Text _levelValue;
    [SerializeField] private TMP_Text _bonus;
    
    public void Populate(string statistic, string levelValue, string bonus)
    {
        _statistic.text = statistic;
        _levelValue.text = levelValue;
        _bonus.text = bonus;
    }
}
