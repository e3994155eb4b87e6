/*
 * Asset for one talent: its description, icon, save id, per-level costs, and the stats and tags it
 * grants.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenuAttribute(menuName = "*** SCHEMA/Talent Template",  order = 9999)]
public class TalentTemplate : ScriptableObject
{
	public string TalentDesc;
	public Sprite TalentIcon;
	public string UniqueSaveId;

	[Space]
	public List<int> Cost;
	public List<StatisticBonus> GivenStats;
	public List<string> GivenTags;

	public int MaxLevel
	{
		get
		{
			// Holds one cost entry per level, so a Cost list of 3 gives MaxLevel 3.
			return Cost.Count;
		}
	}
}
