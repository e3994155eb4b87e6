/*
 * Defines a chip asset, meaning its type, art, size range, ability prefab, how it shares stats
 * with neighbours, its weapon effects and triggers, and its starting statistic bonuses, each
 * listed per chip level.
 */
using System.Collections.Generic;
using Settworks.Hexagons;
using UnityEngine;

[System.Serializable]
public class StatisticBonus
{
    public Statistic Statistic;
    public List<float> BonusesByChipLevel;

    /// <summary>
    /// Levels beyond the list reuse the last entry: with three bonuses, level 5 reads index 2. An
    /// empty list makes the index -1 and the read throws.
    /// </summary>
    public float GetBonusByLevel(int level)
    {
        int capped = Mathf.Min(level, BonusesByChipLevel.Count-1);
        return BonusesByChipLevel[capped];
    }
}

[CreateAssetMenu(menuName = "*** SCHEMA/Chip Template", order = 9999)]
public class ChipTemplate : ScriptableObject
{
    public string DisplayName;
    public string Desc;
    public List<SpellCardNameComponent> SpellCardPrefix;
    public ChipType ChipType;
    public Sprite Image;

    public Color GraphColor;
    
    [Tooltip("Unique items can only show up once (Weapons and Triggers are automatically unique")]
    [SerializeField] private bool _isUnique = false;
    public bool IsUniqueEvenWithTalent;

    public bool IsDisabled = false;

    [Space]
    public int MinimumSize = 1;
    public int MaximumSize = 3;

    [Header("Weapon Component (For Active Skills & Triggers")]
    public PlayerAbility GameplayPrefab;

    [Header("Links")]
    public List<WeaponEffect> CanRecieveWeaponEffects;
    /// <summary>
    /// Decides how this chip takes part in neighbour and global stat sharing during
    /// UpgradeProfile's recalculation.
    /// </summary>
    public StatProvider NeighbourStatRelationship;

    public WeaponTrigger WeaponTrigger;
    [Space]
    public float ActivationChance;

    /// <summary>
    /// Any value above zero makes the chip raise the level of the chips it supplies, and
    /// GameConfigTemplate colours its card as a catalyst.
    /// </summary>
    public int LevelBonus = 0;

    [Space]
    public List<WeaponEffect> AddedWeaponEffects;
    
    [Space]
    public List<StatisticBonus> StartingStats;

    /// <summary>
    /// Spell cards and triggers count as unique whatever _isUnique holds.
    /// </summary>
    public bool IsUnique =>  ChipType == ChipType.SpellCard || ChipType == ChipType.Trigger || _isUnique;
    public bool CanFireWeaponTriggers => ChipType == ChipType.SpellCard;
}
