/*
 * Builds the list of chip templates offered on an upgrade screen and formats spell card names for
 * display. GetUpgradeTemplates copies the character's enabled chip templates into a pool and
 * prunes it: installed uniques go, and spell and trigger cards go once their shared slots are
 * full. It then fills the offer in a fixed order: an optional slot-expansion chip, a plus-one chip
 * and/or one global, up to two spell or trigger cards, then random picks from the rest, and
 * finally shuffles. Each forced pick spends one unit of count, so the result can be shorter than
 * requested when the pool runs dry. GetColor and GetFormattedCardName both match a template's name
 * components against SpellCardNaming entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CardUtils
{
    
    public static List<ChipTemplate> GetUpgradeTemplates(int count)
    {
        var templates = new List<ChipTemplate>();
        
        // Copy the template list so removing entries never alters the character template's own
        // list.
        var pool = new List<ChipTemplate>(RunProfile.Current.CharacterTemplate.UsedChipTemplates);
        var installedSpellCards = 0;

        pool = pool.Where(x => !x.IsDisabled).ToList();
        
        var expLevel = RunProfile.Current.ExperienceProfile.CurrentLevel;

        // The doubleUniques talent lets a second copy of unique modifier and global chips be
        // offered.
        var uniqueCopyLimit = PlayerProfile.Current.TalentProfile.HasTalentTag("doubleUniques") ? 2 : 1;
        
        // Number of installed copies of each template, used below to decide whether a unique may
        // still be offered.
        var uniqueCounts = new Dictionary<ChipTemplate, int>();

        foreach (var chip in RunProfile.Current.UpgradeProfile.InstalledChips)
        {
            if (uniqueCounts.ContainsKey(chip.ChipTemplate))
            {
                uniqueCounts[chip.ChipTemplate]++;
            }
            else
            {
                uniqueCounts[chip.ChipTemplate] = 1;
            }
        }
        
        foreach (var chip in RunProfile.Current.UpgradeProfile.InstalledChips)
        {
            if (chip.ChipTemplate.ChipType == ChipType.SpellCard || chip.ChipTemplate.ChipType == ChipType.Trigger)
            {
                installedSpellCards++;
            }
            
            if (chip.ChipTemplate.IsUnique)
            {
                var uniqueCount = uniqueCounts[chip.ChipTemplate];
                if (uniqueCount == 0)
                {
                    continue;
                }

                // Non-modifier, non-global uniques leave the pool after one installed copy.
                // Modifier and global uniques leave once the copy limit is reached or
                // IsUniqueEvenWithTalent is set. For example, with doubleUniques one installed
                // unique modifier gives 1 < 2, so it stays offerable, and a second copy removes
                // it.
                if ((chip.ChipTemplate.ChipType != ChipType.Modifier &&
                     chip.ChipTemplate.ChipType != ChipType.Global)
                    || (uniqueCount >= uniqueCopyLimit || chip.ChipTemplate.IsUniqueEvenWithTalent))
                {
                    pool.Remove(chip.ChipTemplate);
                }
                
            }
        }

        // The stat is cast to int, so any fractional part is dropped.
        var maxWeaponCards = (int)RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalSpellCardSlots);
        
        // Spell cards and triggers share the slot count, so both are filtered out together once
        // the slots are full.
        if (installedSpellCards >= maxWeaponCards)
        {
            pool = pool.Where(x => x.ChipType != ChipType.SpellCard && x.ChipType != ChipType.Trigger).ToList();
        }

        // The expansion chip is forced only while the slot stat still equals its default value and
        // the level threshold is reached. It uses up one of the requested offers.
        if ((Game.Config.ExpandWeaponCardChip != null) && 
            maxWeaponCards == Game.Config.GetStatisticTemplate(Statistic.GlobalSpellCardSlots).DefaultValue &&
            expLevel >= Game.Config.ExpandForceChipAtLevel)
        {
            templates.Add(Game.Config.ExpandWeaponCardChip);
            pool.Remove(Game.Config.ExpandWeaponCardChip);
            count--;
        }
        
        //if the deck is empty we CANNOT get unique items or positional cards
        if (RunProfile.Current.UpgradeProfile.InstalledChips.Count == 0)
        {
            pool = pool.Where(x => x.ChipType == ChipType.SpellCard).ToList();
        }

        // Random.Range with ints excludes the upper bound, so the roll is 0 to 99. Values 51 to 99
        // offer the plus-one chip and 0 to 50 offer a global. From level 40 onward both branches
        // run.
        var extraRoll = Random.Range(0, 100);
        if (extraRoll > 50 || expLevel >= 40)
        {
            count--;
            var plus = Game.Config.PlusOneChip;
            templates.Add(plus);
            // Removed from the pool so the final random fill cannot offer it a second time.
            pool.Remove(plus);
        }

        if (extraRoll <= 50 || expLevel >= 40)
        {
            var poolGlobal = pool.Where(x => x.ChipType == ChipType.Global).ToList();
            if (poolGlobal.Count > 0)
            {
                count--;
                var globalCard = poolGlobal.RandomElement();
                templates.Add(globalCard);
                // All remaining globals are dropped, so at most one global appears per offer.
                pool = pool.Where(x => x.ChipType != ChipType.Global).ToList();
            }
        }

        var spellCardsOffered = 0;
        
        var poolSpellCards = pool.Where(x => x.ChipType == ChipType.SpellCard || x.ChipType == ChipType.Trigger).ToList();
        var maxSpellCardOffers = 2;
        // Spell offers are halved on even levels once three or more are installed. For example,
        // three installed at level 12 allows one offer, while at level 13 it allows two.
        if (installedSpellCards >= 3 && expLevel % 2 == 0)
        {
            maxSpellCardOffers = 1;
        }
        for (var offer = 0; offer < maxSpellCardOffers; offer++)
        {
            if (poolSpellCards.Count > 0)
            {
                spellCardsOffered++;
                count--;
                var spellCard = poolSpellCards.RandomElement();
                templates.Add(spellCard);
                pool.Remove(spellCard);
                poolSpellCards.Remove(spellCard);
            }
        }

        // Spell and trigger cards that were not picked above are removed, so the final fill never
        // adds a third one.
        pool = pool.Where(x => (x.ChipType != ChipType.SpellCard && x.ChipType != ChipType.Trigger)).ToList();

        for (var i = 0; i < count; i++)
        {
            if (pool.Count == 0)
            {
                // Returns what has been collected so far.
                return templates;
            }

            var chipTemplate = pool.RandomElement();
            pool.Remove(chipTemplate);

            //if globs used check remove glob;
            if (chipTemplate.ChipType == ChipType.Global)
            {
                // Picking one global removes the others, just as the forced global step does.
                pool = pool.Where(x => x.ChipType != ChipType.Global).ToList();
            }
            templates.Add(chipTemplate);
        }

        // With superCatalyst the plus-one chip is swapped for the plus-two chip after every pick
        // is made.
        if (PlayerProfile.Current.TalentProfile.HasTalentTag("superCatalyst") && templates.Contains(Game.Config.PlusOneChip))
        {
            templates.Remove(Game.Config.PlusOneChip);
            templates.Add(Game.Config.PlusTwoChip);
        }
        
        // Forced picks were added first, so shuffling keeps them from always appearing in the
        // leading slots.
        templates.Shuffle();
        return templates;
    }

    /// <summary>
    /// Uses the colour of the naming entry that matches the template's first prefix component, and
    /// white if no entry matches.
    /// </summary>
    internal static Color GetColor(ChipTemplate chipTemplate)
    {
        foreach (var cardNameComponent in Game.Config.SpellCardNaming)
        {
            if (cardNameComponent.Component == chipTemplate.SpellCardPrefix[0])
            {
                return cardNameComponent.Color;
            }
        }

        return Color.white;
    }
    
    /// <summary>
    /// The name is built from each prefix component plus a trailing Sign, each one localised,
    /// optionally coloured and followed by the localised separator, with the display name appended
    /// last. The newline is added only when some prefix text was produced.
    /// </summary>
    public static string GetFormattedCardName(ChipTemplate template, bool newLine = false, bool recolour = false)
    {
        var cardName = "";

        if (template.SpellCardPrefix != null && template.SpellCardPrefix.Count > 0)
        {
            var elements = new List<SpellCardNameComponent>(template.SpellCardPrefix);
            elements.Add(SpellCardNameComponent.Sign);
            for (var i = 0; i < elements.Count; i++)
            {
                var element = elements[i];
                foreach (var cardNameComponent in Game.Config.SpellCardNaming)
                {
                    // Components without a naming entry add nothing. The break below means only
                    // the first matching entry is used.
                    if (element != cardNameComponent.Component) continue;
                    var part = Game.LangConfig.GetLocalisedString(cardNameComponent.LocIdentifier);
                    if (cardNameComponent.ShouldRecolour && recolour)
                    {
                        part = "<color=#" + ColorUtility.ToHtmlStringRGB(cardNameComponent.Color) + ">" + part + "</color>";
                    }

                    part += Game.LangConfig.GetLocalisedString(Game.Config.SpellCardSeparatorId);
                    
                    cardName += part;
                    break;
                }
            }
        }

        if (!string.IsNullOrEmpty(cardName) && newLine)
        {
            cardName += "\n";
        }
        
        cardName += Game.LangConfig.GetLocalisedString(template.DisplayName);
        return cardName;
    }
    
    
}
