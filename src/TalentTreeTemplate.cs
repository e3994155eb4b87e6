/*
 * Asset that groups talents into tiers, each tier holding its talents and one cost.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenuAttribute(menuName = "*** SCHEMA/Talent Tree Template",  order = 9999)]
public class TalentTreeTemplate : ScriptableObject
{
	public List<TalentTreeTier> Tiers;
}

[System.Serializable]
public class TalentTreeTier
{
	public List<TalentTemplate> Talents;
	public int Cost;
}
