/*
 * Stores localised text as identifier/English/Japanese entries and, on ChangeLang, builds a
 * dictionary for one language, then notifies listeners. GetLocalisedString reads that dictionary,
 * so ChangeLang must run first; Game.Awake calls it at startup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LangString
{
    public string identifier;
    public string en;
    public string jp;
}

[CreateAssetMenu(menuName = "*** SCHEMA/Lang Config", order = 9999)]
public class LangConfigTemplate : ScriptableObject
{
    [SerializeField] private bool DebugShowIds = false;

    /// <summary>
    /// Raised after every ChangeLang call so UI can refresh its text.
    /// </summary>
    public Action OnLangChanged;

    [SerializeField] private List<LangString> _strings;
    private Dictionary<string, string> _stringLookUpDictionary;


    /// <summary>
    /// The dictionary is rebuilt from scratch on every call. Any code other than "en" or "jp" maps
    /// every identifier to an empty string, and a duplicate identifier makes Add throw.
    /// </summary>
    public void ChangeLang(string code)
    {
        Debug.Log("Creating Statistic Look Up Dictionary");
        // Clearing this lets missing-string warnings appear again for the new language.
        _invalidStrings.Clear();

        _stringLookUpDictionary = new Dictionary<string, string>();
        foreach(LangString langString in _strings)
        {
            string result = "";
            if(code == "en") {result = langString.en;}
            if(code == "jp") {result = langString.jp;}

            _stringLookUpDictionary.Add(langString.identifier, result);
        }
        
        OnLangChanged?.Invoke();
    }
    
    private List<string> _invalidStrings = new List<string>();

    /// <summary>
    /// Before any ChangeLang call the dictionary is null, and lookups throw. In the editor each
    /// missing identifier is warned about once, tracked in _invalidStrings.
    /// </summary>
    public string GetLocalisedString(string identifier, string fallback = null)
    {
        if(Application.isEditor && !_stringLookUpDictionary.ContainsKey(identifier) && !_invalidStrings.Contains(identifier))
        {
            _invalidStrings.Add(identifier);
            Debug.LogWarning("Missing string <color=#ff00ff>" + identifier + "</color>!");
        }

        // The id view replaces all text, including strings that do exist.
        if(Application.isEditor && DebugShowIds)
        {
            return "id: <color=#ff00ff>" + identifier + "</color>";
        }

        if(_stringLookUpDictionary.ContainsKey(identifier))
        {
            return _stringLookUpDictionary[identifier];
        }else if(!String.IsNullOrEmpty(fallback))
        {
            return "<color=#ff00ff>" + fallback + "</color>";
        }else
        {
            return "<color=#ff00ff>" + identifier + "</color>";
        }
    }

    /// <summary>
    /// Every occurrence of fromString is replaced by the localised text for toIdentifier.
    /// </summary>
    public string ReplaceLocalised(string input, string fromString, string toIdentifier)
    {
        string toString = GetLocalisedString(toIdentifier);
        return input.Replace(fromString, toString);
    }
}
