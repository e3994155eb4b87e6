/*
 * Asset describing one enemy type: its stats, prefabs and sound, knockback and frost flags, when
 * and what it fires, and what happens on its death. It also names the stats and achievements its
 * defeat feeds. Lists can point at other EnemyTemplate assets, so one template can spawn others on
 * defeat.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "*** Schema/Enemy Template",  order = 9999)]
public class EnemyTemplate : ScriptableObject
{
	public float Health = 10;
	public bool CanTakeDamage = true;
	public float Speed = 3;
	public int PowerDrops = 1;

	public List<Enemy> Prefabs;
	public AudioClip PopSound;

	[Space]
	public EnemyBehaviour EnemyBehaviour;

	public float DespawnTime;

	[Space]
	public bool ReducedKnockback;
	public bool IgnoresAllKnockback;
	public bool IgnoresKnockbackWhileFiring;

	[Space]
	public bool ReducedFrostEffect;

	[Space]
	public bool RevengeBulletsOnDeath;
	public bool NukeScreenOnDeath;

	[Space]
	public string StatisticOnDefeat;
	public string AchievementOnDefeat;
	[Tooltip("This relates to STEAM RICH PRESENCE and NOT a lang string")]
	public string NamedEnemyString;

	[Space]
	public List<DifficultyTemplate> EndGameIfDifficulty;

	[Header("Meta")]
	public int Books;
	public bool GravitateToCentre;
	[Tooltip("Aggro tick modifier for when out of range")]
	public float OutOfRangeAggroMod;
	public bool ShouldHaltWhileFiring;
	[Tooltip("Forces behaviour to Charge after firing")]
	public bool ShouldChargeAfterFiring;

	[Header("Bullet Pattern")]
	public float IdealAggroRange = 12;
	public float IdealRestingRange = 10;
	[Tooltip("Seconds within aggro range before firing")]
	public float AggroTime = 3;
	public float DelayBeforeFiring = 3;

	public List<BulletPatternTemplateSelector> BulletPatternTemplateSelections;
	public List<BulletPatternEventSelector> BulletEventTemplateSelections;

	[Space]
	public List<EnemyTemplate> SpawnOnDefeat = new();
	public float SpawnOnDefeatDistance;

	[Tooltip("Entities removed this way should just be despawned, not defeated")]
	public string KillOthersByNameOnDeath;
}
