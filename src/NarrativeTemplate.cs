/*
 * Describes a narrative sequence: a skip key, an option for a separate lunatic skip key, and
 * entries of artwork with string ids and colours.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NarrativeEntry
{
    public Sprite Artwork;
    public List<string> stringIds;
    public List<Color> colorIds;

    /// <summary>
    /// Marks an entry to be shown only in lunatic mode.
    /// </summary>
    public bool LunaticModeOnly;
}

[CreateAssetMenu(menuName = "*** Schema/Narrative Template", order = 9999)]
public class NarrativeTemplate : ScriptableObject
{
    public string SkipKey;
    public bool SeperateSkipKeyForLunatic;
    
    [Space]
    public List<NarrativeEntry> NarrativeEntries;
}
