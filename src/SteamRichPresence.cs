/*
 * Keeps the player's Steam rich presence in step with the game. Level-ups and enabling refresh the
 * difficulty and level. A named enemy spawn switches to the versus display and blocks refreshes
 * until it despawns. Destroying the component clears the presence.
 */
using UnityEngine;
using Steamworks;

public class SteamRichPresence : MonoBehaviour
{
	private bool _lockedInMortalCombat = false;

	private void Start()
	{
		// Handlers are added in Start and removed in OnDestroy, so the static events stop calling
		// this component once it is destroyed.
		ExperienceProfile.OnLevelUp += LevelUp;
		Enemy.OnSpawnNamedEnemy += SpawnedNamedEnemy;
		Enemy.OnDespawnNamedEnemy += DespawnedNamedEnemy;
	}

	private void OnDestroy()
	{
		ExperienceProfile.OnLevelUp -= LevelUp;
		Enemy.OnSpawnNamedEnemy -= SpawnedNamedEnemy;
		Enemy.OnDespawnNamedEnemy -= DespawnedNamedEnemy;
		ClearRichPresence();
	}

	private void SpawnedNamedEnemy(string bossName, Enemy enemy)
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		if (string.IsNullOrEmpty(bossName))
		{
			return;
		}

		_lockedInMortalCombat = true;

		SteamFriends.SetRichPresence("named_enemy", bossName);
		SteamFriends.SetRichPresence("steam_display", "#VS");
	}

	private void DespawnedNamedEnemy(string bossName, Enemy enemy)
	{
		_lockedInMortalCombat = false;

		RefreshRichPresence();
	}


	private void OnEnable()
	{
		// OnEnable runs before Start, so this first refresh happens before the event handlers are
		// attached.
		RefreshRichPresence();
	}

	private void LevelUp(int newLevel)
	{
		RefreshRichPresence();
	}

	private void RefreshRichPresence()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		if (_lockedInMortalCombat)
		{
			return;
		}

		SteamFriends.SetRichPresence("difficulty", RunProfile.Current.Difficulty.BulletPatternIndex.ToString());
		SteamFriends.SetRichPresence("level", RunProfile.Current.ExperienceProfile.CurrentLevel.ToString());
		SteamFriends.SetRichPresence("steam_display", "#Status");
	}

	private void ClearRichPresence()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		_lockedInMortalCombat = false;

		SteamFriends.ClearRichPresence();
	}
}
