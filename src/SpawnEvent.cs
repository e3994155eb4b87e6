/*
 * Serializable data for one entry of StageTemplate.Events: a time, a difficulty index range, the
 * enemies and objects to spawn, and a day-of-month condition.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpawnEvent
{
	public float Time;

	public int MinimumDifficultyIndex;
	public int MaximumifficultyIndex = 3;

	public List<EnemyTemplate> SpawnMajorEnemy;
	public List<GameObject> SpawnGameObjectAtPlayer;

	[Space]
	public bool SpawnMajorEnemyIsRandomFromSelection;

	[Space]
	public int RequiredDayOfMonth;
	public bool InverseDayOfMonthCheck;
}
