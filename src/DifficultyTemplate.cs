/*
 * Asset holding the settings of one difficulty: its shown text, the scenes to load, unlock rules,
 * achievement ids, and multipliers for health, spawns, speed, pickups and gold.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "*** Schema/Difficulty Template",  order = 9999)]
public class DifficultyTemplate : ScriptableObject
{
	public string DisplayName;
	public string Desc;
	[Space]
	public int BulletPatternIndex;
	public bool FireSuicideBullets;

	[Space]
	public string AchievementID;
	public string AchievementID_NoTalents;

	[Space]
	public int AdditionalBooks;

	[Space]
	[Tooltip("Yeah, it's actually very stupid that this is defined here. But it was the easiest place to retrofit")]
	public StageTemplate StageTemplate;

	public string IntroScene;
	public string OutroScene;
	public string GameScene;

	[Space]
	public bool IsLocked;
	public int UnlockLevel;
	public string LockedDesc;

	[Space]
	public float HealthModifier = 1;
	[Tooltip("Mutliplicative with the above")]
	public float BossHealthModifier = 1;
	public float SpawnModifier = 1;

	public float SpeedModifier = 1;

	// Power Ups
	public int PickUpValue = 8;
	public int PickUpValueOnClear = 1;

	[Space]
	// Gold
	public float GoldMaxTime = 12;
	public float GoldStart = 1;
	public float GoldEnd = 5;
}
