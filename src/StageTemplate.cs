/*
 * Asset describing a stage: its waves, its timed spawn events, and default duration, spawn
 * interval and health modifier.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "*** SCHEMA/Spawn Template",  order = 9999)]
public class StageTemplate : ScriptableObject
{
    [Space]
    public bool VictoryConditionIsEnemyTrigger;

    [Header("Zako Spawns")]
	public List<ZakoWave> ZakoStages;

	public List<SpawnEvent> Events;

	/// <summary>
	/// An index past the end reuses the last wave; with 3 waves, index 7 returns ZakoStages[2]. An
	/// empty list throws.
	/// </summary>
	public ZakoWave GetZakoStage(int index)
	{
		if (index >= ZakoStages.Count)
		{
			return ZakoStages[ZakoStages.Count - 1];
		}
		return ZakoStages[index];
	}

	public float HealthModifier = 1;
	public float DefaultStageDuration = 60;

	public float DefaultSpawnInterval = 1;
}
