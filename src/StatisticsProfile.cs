/*
 * Records a run's damage per chip template in 15-second time buckets, along with a count of
 * defeated enemies, and prints them as a tab-separated table. LogDamage maps the stage time to a
 * 1-based bucket and backfills skipped buckets with zeros for chips already seen. It then adds the
 * damage and tracks the largest single-bucket total. ToString prints a header of bucket times,
 * then one row per chip in first-use order.
 */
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
		// Bucket 1 covers 0 to under 15 seconds; e.g. a stage time of 37 gives floor(2.47) + 1 =
		// 3.
		int step = Mathf.FloorToInt(WaveManager.Instance.StageTime / StepInterval) + 1;
		if (MaximumTimeSteps - 1 != step)
		{
			// Buckets skipped since the last maximum received no damage, so they get zero rows;
			// e.g. after bucket 2, a hit in bucket 5 adds buckets 3 and 4.
			for (int i = MaximumTimeSteps + 1; i < step; i++)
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
		MaximumTimeSteps = Mathf.Max(MaximumTimeSteps, step);
		if (!LoggedDamage.ContainsKey(step))
		{
			LoggedDamage.Add(step, new Dictionary<ChipTemplate, int>());
		}
		Dictionary<ChipTemplate, int> stepDamage = LoggedDamage[step];
		if (!LoggedDamage[step].ContainsKey(chipTemplate))
		{
			stepDamage.Add(chipTemplate, damage);
		}
		else
		{
			stepDamage[chipTemplate] += damage;
		}
		// Each chip already used gets a zero entry in this bucket, so every row has a value for
		// it.
		foreach (ChipTemplate usedChipTemplate in UsedChipTemplates)
		{
			if (!LoggedDamage[step].ContainsKey(usedChipTemplate))
			{
				stepDamage.Add(usedChipTemplate, 0);
			}
		}
		// Holds the largest total that any one chip has reached within one bucket.
		MaximumDamage = Mathf.Max(MaximumDamage, stepDamage[chipTemplate]);
		if (!UsedChipTemplates.Contains(chipTemplate))
		{
			UsedChipTemplates.Add(chipTemplate);
		}
	}

	public override string ToString()
	{
		List<string> lines = new List<string>();
		lines.Add($"KO'd fairys (they're okay now): {DefeatedEnemies}");
		string header = "";
		foreach (KeyValuePair<int, Dictionary<ChipTemplate, int>> step in LoggedDamage)
		{
			// Labels are the step number times 15, so bucket 1 reads 15, the end of its interval.
			header = header + "\t" + (step.Key * 15).ToString();
		}
		lines.Add(header);
		foreach (ChipTemplate usedChipTemplate in UsedChipTemplates)
		{
			string row = Game.LangConfig.GetLocalisedString(usedChipTemplate.DisplayName);
			foreach (KeyValuePair<int, Dictionary<ChipTemplate, int>> step in LoggedDamage)
			{
				// A chip with no entry in a bucket prints as 0.
				int damage = 0;
				foreach (KeyValuePair<ChipTemplate, int> chipDamage in step.Value)
				{
					if (chipDamage.Key == usedChipTemplate)
					{
						damage = chipDamage.Value;
					}
				}
				row = row + "\t" + damage;
			}
			lines.Add(row);
		}
		string result = "";
		foreach (string line in lines)
		{
			result = result + line + "\n";
		}
		return result;
	}
}
