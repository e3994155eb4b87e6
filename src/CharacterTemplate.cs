/*
 * Describes a playable character: its gameplay prefab, scene, portrait, talent-tree use, ignored
 * statistics and usable chips.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "*** SCHEMA/Character Template", order = 9999)]
public class CharacterTemplate : ScriptableObject
{
    public PlayerController GameplayPrefab;
    public string Scene;

    public Sprite CharacterPortrait;

    [Space]
    public bool UseTalentTree;

    public List<Statistic> IgnoredStatistics;

    public List<ChipTemplate> UsedChipTemplates;
}
