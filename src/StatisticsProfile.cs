using System.Collections.Generic;
using UnityEngine;

public class StatisticsProfile
{
	public const float StepInterval = 15f;

	public Dictionary<int, Dictionary<ChipTemplate, int>> LoggedDamage { get; private set; }

	public int MaximumTimeSteps { get; private set; }

	public int MaximumDamage { get; private set; }

	public int DefeatedEnemies { get; private set; }

	public List<ChipTemplate> UsedChipTemplates { get; private set; }

	public StatisticsProfile()
	{
		LoggedDamage = new Dictionary<int, Dictionary<ChipTemplate, int>>();
		UsedChipTemplates = new List<ChipTemplate>();
	}

	public void LogDefeat()
	{
		DefeatedEnemies++;
	}

	public void LogDamage(ChipTemplate chipTemplate, int damage)
	{
		// Steps are 15-second buckets numbered from 1: stage time 0–14.9 is step 1, 15–29.9 is
		// step 2.
		int num = Mathf.FloorToInt(WaveManager.Instance.StageTime / 15f) + 1;
		// When time has advanced past earlier unseen steps, those gaps are filled with zero
		// entries for each known weapon so chart rows stay aligned.
		if (MaximumTimeSteps - 1 != num)
		{
			for (int i = MaximumTimeSteps + 1; i < num; i++)
			{
				if (!LoggedDamage.ContainsKey(i))
				{
					LoggedDamage.Add(i, new Dictionary<ChipTemplate, int>());
					foreach (ChipTemplate usedChipTemplate in UsedChipTemplates)
					{
						Debug.Log($"{usedChipTemplate.DisplayName} @ {i * 15} as 0");
						LoggedDamage[i].Add(usedChipTemplate, 0);
					}
				}
			}
		}
		MaximumTimeSteps = Mathf.Max(MaximumTimeSteps, num);
		if (!LoggedDamage.ContainsKey(num))
		{
			LoggedDamage.Add(num, new Dictionary<ChipTemplate, int>());
		}
		Dictionary<ChipTemplate, int> dictionary = LoggedDamage[num];
		if (!LoggedDamage[num].ContainsKey(chipTemplate))
		{
			dictionary.Add(chipTemplate, damage);
		}
		else
		{
			dictionary[chipTemplate] += damage;
		}
		// Every weapon gets an entry in the current step, zero if it dealt no damage here.
		foreach (ChipTemplate usedChipTemplate2 in UsedChipTemplates)
		{
			if (!LoggedDamage[num].ContainsKey(usedChipTemplate2))
			{
				dictionary.Add(usedChipTemplate2, 0);
			}
		}
		// Tracks the largest single step total for any weapon, used to scale the summary.
		MaximumDamage = Mathf.Max(MaximumDamage, dictionary[chipTemplate]);
		if (!UsedChipTemplates.Contains(chipTemplate))
		{
			UsedChipTemplates.Add(chipTemplate);
		}
	}

	/// <summary>
	/// Tab-separated table: a header row of step times in seconds, then one row per weapon.
	/// </summary>
	public override string ToString()
	{
		List<string> list = new List<string>();
		list.Add($"KO'd fairys (they're okay now): {DefeatedEnemies}");
		string text = "";
		foreach (KeyValuePair<int, Dictionary<ChipTemplate, int>> item3 in LoggedDamage)
		{
			text = text + "\t" + (item3.Key * 15).ToString();
		}
		list.Add(text);
		foreach (ChipTemplate usedChipTemplate in UsedChipTemplates)
		{
			string text2 = Game.LangConfig.GetLocalisedString(usedChipTemplate.DisplayName);
			foreach (KeyValuePair<int, Dictionary<ChipTemplate, int>> item4 in LoggedDamage)
			{
				int num = 0;
				foreach (KeyValuePair<ChipTemplate, int> item5 in item4.Value)
				{
					if (item5.Key == usedChipTemplate)
					{
						num = item5.Value;
					}
				}
				text2 = text2 + "\t" + num;
			}
			list.Add(text2);
		}
		string text3 = "";
		foreach (string item6 in list)
		{
			text3 = text3 + item6 + "\n";
		}
		return text3;
	}
}
