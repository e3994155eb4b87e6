/*
 * Holds one chip's placement and per-instance data: its template, origin hex, component hex
 * offsets, stat values, link lists and level. Stats are filled from the template's starting
 * bonuses at level 0, and GetStat falls back to the configured default for any statistic that was
 * never filled. GenerateRandomComponentOffsets builds the chip's footprint as the origin offset
 * plus at most one neighbouring offset.
 */
using System.Collections.Generic;
using Settworks.Hexagons;
using UnityEngine;

public class Chip
{
	public ChipTemplate ChipTemplate { get; private set; }
	public List<Chip> ConnectedChips = new List<Chip>();
	public List<HexCoord> ComponentOffsets = new List<HexCoord>();
	public Dictionary<Statistic, float> Stats = new Dictionary<Statistic, float>();
	public Dictionary<Statistic, float> ProvidedStats = new Dictionary<Statistic, float>();
	public List<WeaponEffect> WeaponEffects = new List<WeaponEffect>();
	public List<Chip> ConnectedTriggers = new List<Chip>();
	public bool IsLocked;
	public HexCoord Origin;
	public int Level;
	public HashSet<Chip> UsedChips = new HashSet<Chip>();
	public Chip(ChipTemplate chipTemplate, HexCoord origin)
	{
		ChipTemplate = chipTemplate;
		Origin = origin;
		IsLocked = false;
	}

	public Chip(ChipTemplate chipTemplate)
	{
		ChipTemplate = chipTemplate;
		IsLocked = false;
	}

	public void FillDefaultStats()
	{
		foreach (StatisticBonus startingStat in ChipTemplate.StartingStats)
		{
			// Dictionary.Add throws if the statistic is already present, so calling this twice
			// fails, as does a template that lists the same statistic twice.
			Stats.Add(startingStat.Statistic, startingStat.GetBonusByLevel(0));
		}
	}

	public float GetStat(Statistic statistic)
	{
		if (Stats.TryGetValue(statistic, out var value))
		{
			return value;
		}
		return Game.Config.GetStatisticTemplate(statistic).DefaultValue;
	}

	public int GetMaximumLevel()
	{
		int result = 0;
		foreach (StatisticBonus startingStat in ChipTemplate.StartingStats)
		{
			// The top level is the longest bonus list minus one, because index 0 is level 0; e.g.
			// lists of 3 and 5 entries give 4. A template with no starting stats gives 0.
			result = Mathf.Max(result, startingStat.BonusesByChipLevel.Count - 1);
		}
		return result;
	}

	public void GenerateRandomComponentOffsets(int size)
	{
		ComponentOffsets.Clear();
		ComponentOffsets.Add(HexCoord.zero);
		// size - 1 is clamped to 0 or 1, so a size of 1 or less yields only the origin offset, and
		// any size of 2 or more yields exactly two offsets; e.g. size 5 becomes 1.
		size = System.Math.Clamp(size - 1, 0, 1);
		if (size > 0)
		{
			// The integer overload of Random.Range excludes its upper bound, so this picks index
			// 0, 1 or 2.
			int index = Random.Range(0, attachmentPoints.Length);
			ComponentOffsets.Add(attachmentPoints[index]);
		}
	}

	private static readonly HexCoord[] attachmentPoints = new HexCoord[]
	{
		new HexCoord(1, 0),
		new HexCoord(0, -1),
		new HexCoord(1, -1)
	};
}
