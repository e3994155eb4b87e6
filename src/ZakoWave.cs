/*
 * Serializable settings for one wave: enemy templates, duration, spawn interval, minimum
 * difficulty, health multiplier and minimum count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ZakoWave
{
	public List<EnemyTemplate> ZakoEnemyTemplate;
	public float Duration;

	[Space]
	public float SpawnInterval;

    public int MinimumDifficultyIndex;
    public float HealthMultiplier = 1;
	public int MinimumCount = 50;
}
