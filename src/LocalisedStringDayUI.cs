/*
 * Shows today's localised abilities text under the key "title" + day name + "Abilities", such as
 * "titleMondayAbilities". The day is read once in Start, and language changes re-run Refresh with
 * that same day.
 */
using UnityEngine;
using TMPro;
using System;

public class LocalisedStringDayUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _text;

    private string _dayString;

    private void Start()
    {
        Game.LangConfig.OnLangChanged += Refresh;
        _dayString = GetDayString();
        Refresh();
    }

    private void OnDestroy()
    {
        Game.LangConfig.OnLangChanged -= Refresh;
    }

    private void Refresh()
    {
        if (_text == null)
        {
            // Falls back to a TMP_Text on this object when none is assigned.
            _text = GetComponent<TMP_Text>();
        }
        _text.text = Game.LangConfig.GetLocalisedString("title" + _dayString + "Abilities");
    }

    public string GetDayString()
    {
        return DateTime.Now.DayOfWeek.ToString();
    }
}
