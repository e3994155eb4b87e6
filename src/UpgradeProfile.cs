/*
 * Tracks a run's installed chips on a hex grid together with lives and bombs, and derives each
 * chip's connections, level, stats, weapon effects and triggers. Every RefreshChipData call first
 * rebuilds adjacency from cell positions, then recomputes stats in phases: levels, global and
 * talent bonuses, neighbour buffs, effects, triggers, and finally the lives and bombs maximums.
 * Each phase reads what earlier phases wrote, so the order matters. AddChip does not recompute
 * anything, so callers refresh afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Settworks.Hexagons;

public class UpgradeProfile
{
    public List<Chip> InstalledChips { get; private set; }
    public int CurrentLives { get; private set; }
    public int MaximumLives { get; private set; }
    public int CurrentBombs { get; private set; }
    public int MaximumBombs { get; private set; }
    public bool IsMaxLevel { get; private set; }

    public Chip[] ButtonBinds;
    /// <summary>
    /// Holds summed bonuses only, not final values; GetGlobalStat combines them with each
    /// statistic's default.
    /// </summary>
    public Dictionary<Statistic, float> GlobalStats = new Dictionary<Statistic, float>();
    /// <summary>
    /// Holds the talent part of GlobalStats on its own; it is filled in the same loop.
    /// </summary>
    public Dictionary<Statistic, float> TalentStats = new Dictionary<Statistic, float>();

    public Action<UpgradeProfile> OnUpgradeProfileUpdated;
    public Action<UpgradeProfile> OnLivesOrBombsAdjusted;

    /// <summary>
    /// Reads statistic templates through Game.Config, so Game.Awake must have assigned the config
    /// first.
    /// </summary>
    public UpgradeProfile(ChipTemplate startingWeapon)
    {
        InstalledChips = new List<Chip>();

        Chip startingChip = new Chip(startingWeapon);
        // The starting weapon covers two adjacent cells, at offsets (0,0) and (1,0) from its
        // origin.
        startingChip.ComponentOffsets.Add(new HexCoord(0,0));
        startingChip.ComponentOffsets.Add(new HexCoord(1,0));
        InstalledChips.Add(startingChip);
        
        MaximumLives = (int)Game.Config.GetStatisticTemplate(Statistic.GlobalLives).DefaultValue;
        MaximumBombs = (int)Game.Config.GetStatisticTemplate(Statistic.GlobalBombs).DefaultValue;

        // Lives and bombs start full. The refresh below may move the maximums from the defaults,
        // and it shifts the current counts by the same amount.
        CurrentLives = MaximumLives;
        CurrentBombs = MaximumBombs;

        RefreshChipData();
    }

    public void RefreshChipData()
    {
        // Stat recalculation reads ConnectedChips, so connections must be rebuilt first.
        RefreshChipConnections();

        RecalculateChipStats();
    }

    /// <summary>
    /// Only a level of exactly 2 counts, and the search stops at the first such chip.
    /// </summary>
    public void CheckForUpgradeAchievements()
    {
        foreach(Chip chip in InstalledChips)
        {
            if(chip.Level == 2)
            {
                if(SteamAchievements.Instance != null)
                {
                    SteamAchievements.Instance.UnlockAchievement("cheevoUpgrade0");
                }

                return;
            }
        }
    }

    /// <summary>
    /// Maps each occupied cell, Origin plus each offset, to its chip; two chips covering one cell
    /// make Add throw. Every cell then links its chip to chips in neighbouring cells. Since both
    /// sides' cells are scanned, links end up mutual.
    /// </summary>
    private void RefreshChipConnections()
    {

        //Sync up connections
        Dictionary<HexCoord, Chip> chipByCell = new Dictionary<HexCoord, Chip>();
        foreach(Chip chip in InstalledChips)
        {
            // Links from the previous layout are dropped before rebuilding.
            chip.ConnectedChips.Clear();
            foreach(HexCoord offset in chip.ComponentOffsets)
            {
                HexCoord componentCoord = chip.Origin + offset;
                chipByCell.Add(componentCoord, chip);
            }
        }

        foreach(KeyValuePair<HexCoord, Chip> pair in chipByCell)
        {
            Chip chipA = pair.Value;
            foreach(HexCoord neighbor in pair.Key.Neighbors())
            {
                if(chipByCell.ContainsKey(neighbor))
                {
                    Chip chipB = chipByCell[neighbor];
                    // Cells of the same chip touch each other, and two chips may touch along
                    // several cells, so self-links and repeated links are skipped.
                    if(chipB != chipA && !chipA.ConnectedChips.Contains(chipB))
                    {
                        chipA.ConnectedChips.Add(chipByCell[neighbor]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds every derived chip value from the current connections, then updates lives and bombs
    /// and raises the events.
    /// </summary>
    private void RecalculateChipStats()
    {
        //Sync up bonus levels
        foreach(Chip chip in InstalledChips)
        {
            // A level is the sum of LevelBonus from adjacent stat-providing chips plus any other
            // global-providing chip, clamped after each step. With a maximum of 3 and two
            // neighbours giving 2 each, the level goes 2, then 3.
            chip.Level = 0;
            chip.UsedChips.Clear();
            int maxChipLevel = chip.GetMaximumLevel();
            foreach(Chip connectedChip in chip.ConnectedChips)
            {
                if(connectedChip.ChipTemplate.NeighbourStatRelationship == StatProvider.ProvidesStats && connectedChip.ChipTemplate.LevelBonus > 0)
                {
                    chip.UsedChips.Add(connectedChip);
                    chip.Level = Mathf.Clamp(chip.Level + connectedChip.ChipTemplate.LevelBonus, 0, maxChipLevel);
                }
            }
            foreach(Chip globalChip in InstalledChips)
            {
                if(globalChip != chip && globalChip.ChipTemplate.NeighbourStatRelationship == StatProvider.ProvideGlobalStats && globalChip.ChipTemplate.LevelBonus > 0)
                {
                    chip.UsedChips.Add(globalChip);
                    chip.Level = Mathf.Clamp(chip.Level + globalChip.ChipTemplate.LevelBonus, 0, maxChipLevel);
                }
            }
        }

        //Sync up global stats
        GlobalStats.Clear();
        // Global stats come from each global-providing chip, plus any statistic marked GlobalOnly
        // on any chip, read at the chip's level as set above.
        foreach(Chip chip in InstalledChips)
        {
            foreach(StatisticBonus bonus in chip.ChipTemplate.StartingStats)
            {
                StatisticTemplate template = Game.Config.GetStatisticTemplate(bonus.Statistic);
                if(chip.ChipTemplate.NeighbourStatRelationship == StatProvider.ProvideGlobalStats || template.GlobalOnly)
                {
                    AddOrCreateStat(ref GlobalStats, bonus.Statistic, bonus.GetBonusByLevel(chip.Level));
                }
            }
        }

        //Sync up talent stats
        TalentStats.Clear();
        // Talents run only when the profile uses them and a tree is set. A talent listed in
        // several tiers is counted once, and level 1 reads the first bonus entry.
        if(PlayerProfile.Current.UsingTalents && Game.Config.PatchyTalentTree != null)
        {
            TalentTreeTemplate tree = Game.Config.PatchyTalentTree;
            TalentProfile talentProfile = PlayerProfile.Current.TalentProfile;

            List<TalentTemplate> exploredTalents = new List<TalentTemplate>();

            foreach(TalentTreeTier tier in tree.Tiers)
            {
                foreach(TalentTemplate talent in tier.Talents)
                {
                    if(!exploredTalents.Contains(talent))
                    {
                        exploredTalents.Add(talent);

                        int talentLevel = talentProfile.GetTalentLevel(talent);
                        if(talentLevel > 0 && talent.GivenStats != null && talent.GivenStats.Count > 0)
                        {
                            foreach(StatisticBonus bonus in talent.GivenStats)
                            {
                                AddOrCreateStat(ref GlobalStats, bonus.Statistic, bonus.GetBonusByLevel(talentLevel -1));
                                AddOrCreateStat(ref TalentStats, bonus.Statistic, bonus.GetBonusByLevel(talentLevel -1));
                            }
                        }
                    }
                }
            }
        }

        //Process neighbour stat buffs
        List<Statistic> allowedStatistics = new List<Statistic>();
        // Every chip's Stats and ProvidedStats are rebuilt here; levels from the first phase are
        // final by now.
        foreach(Chip chip in InstalledChips)
        {
            chip.Stats.Clear();
            chip.ProvidedStats.Clear();

            // The run's starting weapon can get an extra 0.1 Damage in ProvidedStats, which is
            // combined below like any neighbour bonus.
            if(chip.ChipTemplate == RunProfile.Current.StartingWeapon)
            {
                if(RunProfile.Current.BuffStartingWeapon)
                {
                    AddOrCreateStat(ref chip.ProvidedStats, Statistic.Damage, 0.1f);
                }
            }

            // Receiving chips accept only the statistics listed in their own StartingStats.
            if(chip.ChipTemplate.NeighbourStatRelationship == StatProvider.RecievesStats)
            {
                allowedStatistics.Clear();
                foreach(StatisticBonus bonus in chip.ChipTemplate.StartingStats)
                {
                    allowedStatistics.Add(bonus.Statistic);
                }

                foreach(KeyValuePair<Statistic, float> globalStat in GlobalStats)
                {
                    if(allowedStatistics.Contains(globalStat.Key))
                    {
                        AddOrCreateStat(ref chip.ProvidedStats, globalStat.Key, globalStat.Value);
                    }
                }


                // Adjacent stat providers add their bonuses at the provider's own level.
                foreach(Chip connectedChip in chip.ConnectedChips)
                {
                    if(connectedChip.ChipTemplate.NeighbourStatRelationship == StatProvider.ProvidesStats)
                    {
                        foreach(StatisticBonus bonus in connectedChip.ChipTemplate.StartingStats)
                        {
                            if(allowedStatistics.Contains(bonus.Statistic))
                            {
                                chip.UsedChips.Add(connectedChip);
                                AddOrCreateStat(ref chip.ProvidedStats, bonus.Statistic, bonus.GetBonusByLevel(connectedChip.Level));
                            }
                        }
                    }
                }

                //Parse global stats that increases this chip only.
                foreach(Chip otherChip in InstalledChips)
                {
                    // Values from other global chips already arrive through GlobalStats above;
                    // here they are only recorded as used.
                    if(otherChip != chip && otherChip.ChipTemplate.NeighbourStatRelationship == StatProvider.ProvideGlobalStats)
                    {
                        foreach(StatisticBonus bonus in otherChip.ChipTemplate.StartingStats)
                        {
                            if(allowedStatistics.Contains(bonus.Statistic))
                            {
                                chip.UsedChips.Add(otherChip);
                            }
                        }
                    }
                }
            }

            // The final value is the chip's own bonus, either scaled or added to by the provided
            // bonus. With a base of 10 and a provided 0.2, the percentage mode gives 12 and the
            // additive mode gives 10.2. A statistic listed twice makes Stats.Add throw.
            foreach(StatisticBonus bonus in chip.ChipTemplate.StartingStats)
            {
                StatisticTemplate template = Game.Config.GetStatisticTemplate(bonus.Statistic);

                float value = bonus.GetBonusByLevel(chip.Level);
                if(chip.ProvidedStats.ContainsKey(bonus.Statistic))
                {
                    float providedBonus = chip.ProvidedStats[bonus.Statistic];
                    if(template.NeighouringChipsAddAsPercentage)
                    {
                        value *= 1.0f + providedBonus;
                    }else{
                        value += providedBonus;
                    }
                }
                chip.Stats.Add(bonus.Statistic, value);
            }
        }

        //Process weapon effects
        foreach(Chip chip in InstalledChips)
        {
            // Effects are the union of neighbours' added effects, filtered by what this chip can
            // receive, with no duplicates.
            chip.WeaponEffects.Clear();
            foreach(Chip connectedChip in chip.ConnectedChips)
            {
                if(connectedChip.ChipTemplate.AddedWeaponEffects == null || connectedChip.ChipTemplate.AddedWeaponEffects.Count == 0)
                {
                    continue;
                }

                foreach(WeaponEffect chipEffect in connectedChip.ChipTemplate.AddedWeaponEffects)
                {
                    if(chip.ChipTemplate.CanRecieveWeaponEffects.Contains(chipEffect) && !chip.WeaponEffects.Contains(chipEffect))
                    {
                        chip.WeaponEffects.Add(chipEffect);
                    }
                }
            }
        }

        //Process projectile triggers
        foreach(Chip chip in InstalledChips)
        {
            // Chips with an activation chance link adjacent OnProc triggers; spell cards also link
            // adjacent OnKill and OnCrit triggers.
            chip.ConnectedTriggers.Clear();
            if(chip.ChipTemplate.ActivationChance > 0.0f)
            {
                foreach(Chip otherChip in chip.ConnectedChips)
                {
                    if(otherChip.ChipTemplate.WeaponTrigger == WeaponTrigger.OnProc)
                    {
                        chip.ConnectedTriggers.Add(otherChip);
                        chip.UsedChips.Add(otherChip);
                    }
                }
            }

            //Process kill or crit triggers
            if(chip.ChipTemplate.CanFireWeaponTriggers)
            {
                foreach(Chip otherChip in chip.ConnectedChips)
                {
                    if(otherChip.ChipTemplate.WeaponTrigger == WeaponTrigger.OnKill || otherChip.ChipTemplate.WeaponTrigger == WeaponTrigger.OnCrit )
                    {
                        chip.ConnectedTriggers.Add(otherChip);
                        chip.UsedChips.Add(otherChip);
                    }
                }
            }
        }

        // Current lives shift by the same amount as the maximum. With a maximum of 3 and 2 current
        // lives, a new maximum of 4 gives 3 current lives, and removing that bonus takes the life
        // back.
        bool livesOrBombsChanged = false;
        int newMaximumLives = (int)GetGlobalStat(Statistic.GlobalLives);
        int deltaLives = newMaximumLives - MaximumLives;
        if(deltaLives != 0)
        {
            MaximumLives = newMaximumLives;
            CurrentLives += deltaLives;
            livesOrBombsChanged = true;
        }
        int newMaximumBombs = (int)GetGlobalStat(Statistic.GlobalBombs);
        int deltaBombs = newMaximumBombs - MaximumBombs;
        if(deltaBombs != 0)
        {
            MaximumBombs = newMaximumBombs;
            CurrentBombs += deltaBombs;
            livesOrBombsChanged = true;
        }

        if(livesOrBombsChanged)
        {
            OnLivesOrBombsAdjusted?.Invoke(this);
        }
        // Raised on every recalculation, after the lives and bombs event.
        OnUpgradeProfileUpdated?.Invoke(this);
    }

    /// <summary>
    /// With a default of 3 and a bonus of 1, the result is 4 in additive mode; in percentage mode a
    /// bonus of 0.5 gives 4.5. A statistic with no bonus returns the default unchanged.
    /// </summary>
    public float GetGlobalStat(Statistic statistic)
    {
        float defaultValue = Game.Config.GetStatisticTemplate(statistic).DefaultValue;
        float bonus;
        if(GlobalStats.TryGetValue(statistic, out bonus))
        {
            if(Game.Config.GetStatisticTemplate(statistic).NeighouringChipsAddAsPercentage)
            {
                return defaultValue * (1.0f + bonus);
            }else
            {
                return defaultValue + bonus;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// The clamp applies to the running total after each addition, not to each value added.
    /// </summary>
    private void AddOrCreateStat(ref Dictionary<Statistic, float> dictionary, Statistic key, float value)
    {
        StatisticTemplate template = Game.Config.GetStatisticTemplate(key);
        if(!dictionary.ContainsKey(key))
        {
            dictionary.Add(key, 0.0f);
        }

        float newValue = dictionary[key];
        newValue += value;
        newValue = template.ClampBonusValue(newValue);
        dictionary[key] = newValue;
    }

    private void UseBestOrCreateStat(ref Dictionary<Statistic, float> dictionary, Statistic key, float value)
    {
        StatisticTemplate template = Game.Config.GetStatisticTemplate(key);
        if(!dictionary.ContainsKey(key))
        {
            dictionary.Add(key, 0.0f);
        }

        float newValue = 0.0f;
        if(template.NegativeIsBetter)
        {
            newValue = Mathf.Max(dictionary[key], value);
        }else
        {
            newValue = Mathf.Min(dictionary[key], value);
        }

        newValue = template.ClampBonusValue(newValue);
        dictionary[key] = newValue;
    }

    /// <summary>
    /// Chips with no cell offsets are ignored. Connections and stats stay stale until
    /// RefreshChipData or LockInChips runs.
    /// </summary>
    public void AddChip(Chip chip)
    {
        if(chip.ComponentOffsets == null || chip.ComponentOffsets.Count == 0)
        {
            return;
        }

        InstalledChips.Add(chip);
    }

    /// <summary>
    /// Locks every installed chip, then recomputes all derived data.
    /// </summary>
    public void LockInChips()
    {
        foreach(Chip chip in InstalledChips)
        {
            chip.IsLocked = true;
        }

        RefreshChipData();
    }

    public void DebugAddLives()
    {
        CurrentLives = MaximumLives;
        OnLivesOrBombsAdjusted?.Invoke(this);

    }

    public void SubtractLife()
    {
        // No lower bound is applied here; listeners are told on every call.
        CurrentLives -= 1;
        OnLivesOrBombsAdjusted?.Invoke(this);
    }

    public void AddLife()
    {
        // Gaining a life never goes above the current maximum.
        CurrentLives = Mathf.Min(CurrentLives + 1, MaximumLives);
        OnLivesOrBombsAdjusted?.Invoke(this);
    }

    public void SubtractBombs()
    {
        CurrentBombs -= 1;
        OnLivesOrBombsAdjusted?.Invoke(this);
    }

    /// <summary>
    /// Only stores the flag; nothing in this class reads it.
    /// </summary>
    public void SetGridMaxed(bool gridMaxed)
    {
        IsMaxLevel = gridMaxed;
    }
}
