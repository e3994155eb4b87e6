/*
 * Fills a dropdown with the inspector's locale list and selects the entry matching the player's
 * saved language. On a new selection it stores, applies and saves the new language code.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LocaleDropdownUI : MonoBehaviour
{
    [System.Serializable]
    public class LocaleToString
    {
        public string text;

        public string code;
    }

    [SerializeField]
    private TMP_Dropdown _dropdown;


    [SerializeField]
    private LocaleToString[] _localeList;

    void Start()
    {
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        int currentIndex = 0;
        // Options are added in array order, so a dropdown index is also an index into _localeList,
        // which LocaleSelected depends on. With no matching code the first entry is selected, and
        // with duplicate codes the last match wins.
        for (int i = 0; i < _localeList.Length; i++)
        {
            LocaleToString locale = _localeList[i];

            var text = locale.text;

            if (PlayerProfile.Current.Lang == locale.code)
            {
                currentIndex = i;
            }

            options.Add(new TMP_Dropdown.OptionData(text));
        }

        _dropdown.options = options;
        _dropdown.value = currentIndex;

        // The listener is added after the initial value is set, so selecting the saved language
        // here does not trigger a save.
        _dropdown.onValueChanged.AddListener(LocaleSelected);
    }

    private void LocaleSelected(int index)
    {
        PlayerProfile.Current.Lang = _localeList[index].code;
        Game.LangConfig.ChangeLang(PlayerProfile.Current.Lang);
        PlayerProfile.SaveProfile();
    }
}
