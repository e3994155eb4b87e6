/*
 * Holds global game settings in one asset: economy limits, character and difficulty links, grid
 * size, shared prefabs and sounds, card colours, per-weekday chip lists, display strings and
 * statistic templates. Chip-type strings and statistic templates are turned into dictionaries on
 * first lookup, and those dictionaries are kept for later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeekTemplate
{
    /// <summary>
    /// One day's chip pool, indexed by weekday in _weekTemplates.
    /// </summary>
    public List<ChipTemplate> Templates = new List<ChipTemplate>();
}

[Serializable]
public class ChipTypeString
{
    public ChipType ChipType;
    public string DisplayName;
    public string DisplayDesc;
}

[Serializable]
public class SpellCardName
{
    public SpellCardNameComponent Component;
    public string LocIdentifier;
    public bool ShouldRecolour;
    public Color Color;
}

[CreateAssetMenu(menuName = "*** SCHEMA/Game Config", order = 9999)]
public class GameConfigTemplate : ScriptableObject
{
    [Header("Meta Settings")]
    public int StartingGold = 0;
    public int MaximumGold = 100000;
    public int StartingBooks = 0;
    public int MaximumBooks = 300;
    public float SpawnGoldChance = 0.1f;
    public TalentTreeTemplate PatchyTalentTree;
    public ChipTemplate PlusTwoChip;

    [Header("Character Settings")]
    public CharacterTemplate PatchouliCharacterTemplate;
    public StageTemplate LibraryStageTemplate;
    public ChipTemplate ExpandWeaponCardChip;
    public List<DifficultyTemplate> DifficultyTemplates;
    
    [Header("Gameplay Settings")]
    public Vector3Int GridDimensions = new Vector3Int(4, 5, 4);
    public float GridCellSize = 70.0f;
    public int ExpandForceChipAtLevel = 20;
    public string SpellCardSeparatorId = "SpellCardSeparator";

    [Header("Shared Prefabs")]
    public RepoolAfterDelay EnemyWarningParticles;
    public RepoolAfterDelay EnemyPopParticles;
    public RepoolAfterDelay EnemyScreenClearParticles;
    public EnemyBullet EnemyBullet;
    public BulletPatternBulletTemplate SuicideBulletTemplate;

    [Header("Cards")]
    public CardView CardView;
    public ChipTemplate PlusOneChip;

    [SerializeField] public Color _colorSpellCard;
    [SerializeField] public Color _colorTrigger;
    [SerializeField] public Color _colorModifier;
    [SerializeField] public Color _colorCatalyst;
    [SerializeField] public Color _colorGlobal;

    [Header("Logging")]
    public ChipTemplate BurnDamageChip;
    public ChipTemplate PoisonDamageChip;

    [Header("Strings")]
    public List<ChipTypeString> _chipTypeStrings;
    /// <summary>
    /// Stays null until the first GetChipTypeString call builds it from _chipTypeStrings; later
    /// edits to that list are not picked up.
    /// </summary>
    private Dictionary<ChipType, ChipTypeString> _chipTypeStringLookUpDictionary;
    public List<SpellCardName> SpellCardNaming;

    [Header("Day Loadout (Starting from Sunday)")]
    [SerializeField] private WeekTemplate[] _weekTemplates;

    [Header("Shared SFX")]
    public AudioClip SfxPlayerShot;
    public AudioClip SfxPickUp;
    public AudioClip SfxEnemyDamage;
    public AudioClip SfxEnemyDie;
    public AudioClip SfxEnemyShot;
    public AudioClip SfxHeal;

    [Header("Generated")]
    public List<StatisticTemplate> StatisticsTemplates;
    /// <summary>
    /// Built on the first GetStatisticTemplate call from StatisticsTemplates, then reused.
    /// </summary>
    private Dictionary<Statistic, StatisticTemplate> _statisticLookUpDictionary;

    /// <summary>
    /// Grows linearly: level 1 needs 250, level 2 needs 750, level 3 needs 1250, and level 0 gives
    /// -250.
    /// </summary>
    public float GetExperienceForLevel(int currentLevel)
    {
        return -250 + currentLevel * 500;
    }

    public Color GetCardColor(ChipTemplate template)
    {
        // A level bonus takes priority over chip type, so a modifier chip with LevelBonus 1 still
        // gets the catalyst colour.
        if(template.LevelBonus > 0)
        {
            return _colorCatalyst;
        }
        
        switch(template.ChipType)
        {
            case ChipType.SpellCard:
                return _colorSpellCard;
            case ChipType.Trigger:
                return _colorTrigger;
            case ChipType.Modifier:
                return _colorModifier;
            // Every type not named above, including globals, uses the global colour.
            default:
                return _colorGlobal;
        }
    }

    /// <summary>
    /// A weekday at or past the array length returns null, so callers must handle a day with no
    /// configured pool.
    /// </summary>
    public List<ChipTemplate> GetTodaysTemplates(int weekday)
    {
        if(weekday <_weekTemplates.Length)
        {
            return _weekTemplates[Mathf.Min(weekday, _weekTemplates.Length -1)].Templates;
        }
        return null;
    }

    public ChipTypeString GetChipTypeString(ChipType chipType)
    {
        // Two entries with the same ChipType make Add throw while the dictionary is being built. A
        // type with no entry makes the final indexer throw KeyNotFoundException.
        if(_chipTypeStringLookUpDictionary == null)
        {
            Debug.Log("Creating WeaponTriggerString Look Up Dictionary");
            _chipTypeStringLookUpDictionary = new Dictionary<ChipType, ChipTypeString>();
            foreach(ChipTypeString chipTypeString in _chipTypeStrings)
            {
                _chipTypeStringLookUpDictionary.Add(chipTypeString.ChipType, chipTypeString);
            }
        }

        return _chipTypeStringLookUpDictionary[chipType];
    }

    public StatisticTemplate GetStatisticTemplate(Statistic statistic)
    {
        // Duplicate RelatedStatistic values throw while building. Unlike the chip-type lookup, an
        // unknown statistic returns null, and callers such as UpgradeProfile then read fields on
        // that result.
        if(_statisticLookUpDictionary == null)
        {
            Debug.Log("Creating Statistic Look Up Dictionary");
            _statisticLookUpDictionary = new Dictionary<Statistic, StatisticTemplate>();
            foreach(StatisticTemplate template in StatisticsTemplates)
            {
                _statisticLookUpDictionary.Add(template.RelatedStatistic, template);
            }
        }

        if(_statisticLookUpDictionary.ContainsKey(statistic))
        {
            return _statisticLookUpDictionary[statistic];
        }else
        {
            return null;
        }
    }
}
