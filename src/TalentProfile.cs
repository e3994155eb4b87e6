/*
 * Stores talent levels two ways: for the save file as parallel lists of ids and levels, and at
 * runtime as a lookup from talent template to level with a derived tag list. LoadTalentProfile
 * rebuilds the lookup from the lists against the configured talent tree. Each level-up, tier
 * unlock or refund then recomputes the tags where needed, rewrites the lists through RefreshExport
 * and saves the player profile. Static events tell listeners about changes, and the tag and usage
 * checks return false while the player has talents switched off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TalentProfile
{
	public List<string> TalentIds = new List<string>();

	public List<int> TalentLevels = new List<int>();

	public int UnlockedTiers;

	/// <summary>
	/// Not saved; LoadTalentProfile rebuilds it from the two lists.
	/// </summary>
	private Dictionary<TalentTemplate, int> _talentLevelsDict = new Dictionary<TalentTemplate, int>();

	private List<string> _talentTags = new List<string>();

	public static Action TalentProfileChanged;

	public static Action TalentTierChanged;

	public void LoadTalentProfile()
	{
		TalentTreeTemplate patchyTalentTree = Game.Config.PatchyTalentTree;
		// Mismatched lengths are logged, and only the pairs both lists cover are read; e.g. 5 ids
		// and 3 levels load 3 talents.
		int count = Mathf.Min(TalentIds.Count, TalentLevels.Count);
		if (TalentIds.Count != TalentLevels.Count)
		{
			Debug.LogError("Talents: Number of talents and levels in save do not match.");
		}
		if (count == 0)
		{
			Debug.Log("Talents: Talent progress is apparently zero. Hopefully this is correct.");
		}
		for (int i = 0; i < count; i++)
		{
			string talentId = TalentIds[i];
			bool found = false;
			foreach (TalentTreeTier tier in patchyTalentTree.Tiers)
			{
				foreach (TalentTemplate talent in tier.Talents)
				{
					// Only the first match per template is taken. A duplicate id in the save finds
					// its template already filled and is logged as not found.
					if (talent.UniqueSaveId == talentId && !_talentLevelsDict.ContainsKey(talent))
					{
						// Saved levels are clamped to the range 0 to MaxLevel; e.g. 7 against a
						// max of 5 loads as 5.
						_talentLevelsDict[talent] = Mathf.Clamp(TalentLevels[i], 0, talent.MaxLevel);
						found = true;
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
			if (!found)
			{
				Debug.LogError("Talents: Did not find talent id for " + talentId);
			}
		}
		CheckTags();
		// Clamped to the last tier index, so a tree of 4 tiers allows 0 to 3.
		UnlockedTiers = Mathf.Clamp(UnlockedTiers, 0, patchyTalentTree.Tiers.Count - 1);
	}

	public void LevelUpTalent(TalentTemplate talent)
	{
		if (!CanLevelTalent(talent))
		{
			Debug.LogWarning("Levelling a talent we cannot level");
			return;
		}
		if (!_talentLevelsDict.ContainsKey(talent))
		{
			// A talent missing from the lookup counts as level 0, so its first level-up adds it at
			// level 1.
			_talentLevelsDict.Add(talent, 1);
		}
		else
		{
			_talentLevelsDict[talent] += 1;
		}
		CheckTags();
		Debug.Log($"Talents: Levelled up {talent.UniqueSaveId} -> {_talentLevelsDict[talent]}");
		RefreshExport();
	}

	private void CheckTags()
	{
		_talentTags.Clear();
		foreach (KeyValuePair<TalentTemplate, int> item in _talentLevelsDict)
		{
			if (item.Key.GivenTags == null || item.Key.GivenTags.Count <= 0)
			{
				continue;
			}
			// A talent at level n contributes the first n entries of GivenTags; e.g. level 2 adds
			// tags 0 and 1.
			for (int i = 0; i < item.Value; i++)
			{
				_talentTags.Add(item.Key.GivenTags[i]);
				Debug.Log("Tag: " + item.Key.GivenTags[i]);
			}
		}
	}

	public void UnlockNextTalentTier()
	{
		// Stops at the last tier index, which matches the clamp in LoadTalentProfile.
		if (UnlockedTiers >= Game.Config.PatchyTalentTree.Tiers.Count - 1)
		{
			Debug.LogWarning("Unlocking a tier that does not exist");
			return;
		}
		UnlockedTiers++;
		TalentTierChanged?.Invoke();
		RefreshExport();
	}

	public bool CanLevelTalent(TalentTemplate talent)
	{
		if (!_talentLevelsDict.ContainsKey(talent))
		{
			return true;
		}
		if (_talentLevelsDict[talent] < talent.MaxLevel)
		{
			return true;
		}
		return false;
	}

	public int GetTalentLevel(TalentTemplate talent)
	{
		if (_talentLevelsDict.TryGetValue(talent, out var value))
		{
			return value;
		}
		return 0;
	}

	public bool HasTalentTag(string tag)
	{
		if (!PlayerProfile.Current.UsingTalents)
		{
			return false;
		}
		return _talentTags.Contains(tag);
	}

	public void RefundTalents()
	{
		int refund = 0;
		foreach (KeyValuePair<TalentTemplate, int> item in _talentLevelsDict)
		{
			// Sums Cost for every level held, from the top down; e.g. level 3 refunds Cost[2] +
			// Cost[1] + Cost[0]. Adjust caps the total at the gold maximum.
			for (int level = item.Value - 1; level >= 0; level--)
			{
				refund += item.Key.Cost[level];
				Debug.Log($"{item.Key.TalentDesc} refund level {level} for {item.Key.Cost[level]}");
			}
		}
		Debug.Log($"Refund gold: {refund}");
		PlayerProfile.Current.Gold.Adjust(refund);
		TalentIds.Clear();
		TalentLevels.Clear();
		_talentLevelsDict.Clear();
		CheckTags();
		// Unlocked tiers are kept; only the talent levels are cleared.
		TalentTierChanged?.Invoke();
		RefreshExport();
	}

	public bool IsUsingTalents()
	{
		if (!PlayerProfile.Current.UsingTalents)
		{
			return false;
		}
		// An empty lookup counts as not using talents, even when talents are switched on.
		if (_talentLevelsDict.Count == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Rewrites the save lists from the lookup and then saves the whole player profile, so every
	/// level-up, tier unlock and refund goes to disk at once.
	/// </summary>
	public void RefreshExport()
	{
		TalentIds.Clear();
		TalentLevels.Clear();
		foreach (KeyValuePair<TalentTemplate, int> item in _talentLevelsDict)
		{
			TalentIds.Add(item.Key.UniqueSaveId);
			TalentLevels.Add(item.Value);
		}
		TalentProfileChanged?.Invoke();
		PlayerProfile.SaveProfile();
	}

	public override string ToString()
	{
		string entries = "";
		foreach (KeyValuePair<TalentTemplate, int> item in _talentLevelsDict)
		{
			entries += $"{item.Key.UniqueSaveId}: {item.Value}";
		}
		return "Talents:\n" + entries;
	}
}
