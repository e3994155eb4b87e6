/*
 * Bridges game events to Steam stats and achievements. OnEnable registers Steam callbacks, and
 * Update requests the user's stats until Steam accepts the request. Once OnUserStatsRecieved loads
 * the three counters, Update writes them back whenever _storeStats is set. IncreaseStat and
 * SaveStats only change the counters or the flag, while UnlockAchievement calls Steam directly and
 * stores at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class SteamAchievements : MonoBehaviour
{
    public static bool HasAchievements = true;

	/// <summary>
	/// Ids unlocked this session, kept so repeat calls skip Steam. It starts empty each time the
	/// component is created.
	/// </summary>
	public List<string> _unlockedCheevos = new List<string>();

	[SerializeField] private bool _disableAchievements;

	[SerializeField] private bool _debugSpam;

	/// <summary>
	/// Built from the app id in OnEnable and compared with each callback's game id.
	/// </summary>
	private CGameID _gameId;

	/// <summary>
	/// _requestedStats stops repeated requests, _statsValid holds back writes until Steam has sent
	/// the current values, and _storeStats asks Update to write the counters.
	/// </summary>
	private bool _requestedStats;
	private bool _statsValid;
	private bool _storeStats;

	private int _cirnoDefeats;
	private int _opponentDefeats;
	private int _booksCollected;

	protected Callback<UserStatsReceived_t> _onUserStatsReceived;
	protected Callback<UserStatsStored_t> _onUserStatsStored;
	protected Callback<UserAchievementStored_t> _onUserAchievementStored;

	public static SteamAchievements Instance { get; private set; }

	public void OnEnable()
	{
		// Instance is set even when Steam is not initialized, so callers can always reach this
		// component.
		Instance = this;

		if (!SteamManager.Initialized)
		{
			return;
		}

		_gameId = new CGameID(SteamUtils.GetAppID());

		_onUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsRecieved);
		_onUserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		_onUserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);

		// Resetting both flags on every enable makes Update request the stats again and wait for
		// them.
		_requestedStats = false;
		_statsValid = false;

		Debug.Log("Achievements Listener Ready");

        MigrateAchievements();
	}

    private void Update()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		if (!_requestedStats)
		{
			// RequestCurrentStats returns false when the request can't be sent, so Update retries
			// it on the next frame.
			_requestedStats = SteamUserStats.RequestCurrentStats();
		}

		if (!_statsValid)
		{
			return;
		}

		if (_storeStats)
		{
			// SetStat only changes Steam's local copy. The values are uploaded by the next
			// SteamUserStats.StoreStats call, such as the one after an achievement unlock.
			SteamUserStats.SetStat("statCirnoDefeats", _cirnoDefeats);
			SteamUserStats.SetStat("statOpponentDefeats", _opponentDefeats);
			SteamUserStats.SetStat("statBooksCollected", _booksCollected);

			if (_debugSpam)
			{
				Debug.Log(string.Format("Stored Stat: statCirnoDefeats = {0}", _cirnoDefeats));
				Debug.Log(string.Format("Stored Stat: statOpponentDefeats = {0}", _opponentDefeats));
				Debug.Log(string.Format("Stored Stat: statBooksCollected = {0}", _booksCollected));
			}

			_storeStats = false;
		}
	}

	private void OnUserStatsRecieved(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)_gameId == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");
				// Marking the stats valid lets Update start writing from the next frame.
				_statsValid = true;

				SteamUserStats.GetStat("statCirnoDefeats", out _cirnoDefeats);
				SteamUserStats.GetStat("statOpponentDefeats", out _opponentDefeats);
				SteamUserStats.GetStat("statBooksCollected", out _booksCollected);

				if (_debugSpam)
				{
					Debug.Log(string.Format("Get stats: statCirnoDefeats = {0}", _cirnoDefeats));
					Debug.Log(string.Format("Get stats: statOpponentDefeats = {0}", _opponentDefeats));
					Debug.Log(string.Format("Get stats: statBooksCollected = {0}", _booksCollected));
				}
			}
			else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)_gameId == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				if (_debugSpam)
				{
					Debug.Log("StoreStats - success");
				}

			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)_gameId;

				OnUserStatsRecieved(callback);
			}
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	private void OnUserAchievementStored(UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)_gameId == pCallback.m_nGameID)
		{
			// A max progress of zero means the achievement itself was unlocked; otherwise the
			// callback reports progress toward it.
			if (0 == pCallback.m_nMaxProgress)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}

	public void CompleteDay()
	{
		if (RunProfile.Current == null)
		{
			Debug.LogError("RunProfile is null");
			return;
		}

		if (!RunProfile.Current.BuffStartingWeapon)
		{
			return;
		}

		var startDateTime = RunProfile.Current.StartDateTime;
		// DayOfWeek counts from Sunday as 0, so a run started on a Wednesday unlocks cheevoDay3.
		int day = (int)startDateTime.DayOfWeek;

		UnlockAchievement(string.Format("cheevoDay{0}", day));
	}

	public void UnlockAchievement(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return;
		}

		if (_disableAchievements)
		{
			Debug.Log("Achievements disabled but was trying to unlock: " + id);
			return;
		}

		// PlayerPrefs.GetInt returns 0 for a missing key, so with assist mode on, unlocks stay
		// blocked until AssistAchievements is saved as nonzero.
		if (PlayerPrefs.GetInt("AssistMode") == 1 && PlayerPrefs.GetInt("AssistAchievements") == 0)
		{
			Debug.Log("Achievements disabled via assist mode, but was trying to unlock: " + id);
			return;
		}

		if (_unlockedCheevos.Contains(id))
		{
			return;
		}

		if (!SteamManager.Initialized)
		{
			Debug.LogWarning("Steamworks not initialised");
			return;
		}

		bool worked = SteamUserStats.SetAchievement(id);

		Debug.Log(string.Format("Asked Steam to unlock {0}: Result: {1}", id, worked));

		// Only successful calls are cached, so a failed id is tried again on its next unlock.
		if (worked)
		{
			// add to unlocked list
			_unlockedCheevos.Add(id);

			SteamUserStats.StoreStats();
		}
	}


	public void IncreaseStat(string id)
	{
		if (PlayerPrefs.GetInt("AssistMode") == 1 && PlayerPrefs.GetInt("AssistAchievements") == 0)
		{
			return;
		}

		// Only this stat sets _storeStats. The other two counters reach Steam once something else
		// sets it, such as SaveStats.
		if (id == "statCirnoDefeats")
		{
			_cirnoDefeats++;
			_storeStats = true;
		}

		if (id == "statOpponentDefeats")
		{
			_opponentDefeats++;
		}

		if (id == "statBooksCollected")
		{
			_booksCollected++;
		}
	}

	public void SaveStats()
	{
		_storeStats = true;
	}

	private void MigrateAchievements()
    {
        if (PlayerProfile.Current == null)
        {
            return;
        }

        // Grants an achievement already earned by saved progress: a clear of difficulty 3 or
        // higher without talents.
        if (PlayerProfile.Current.HighestClearedDifficultyNoTalents >= 3)
        {
            UnlockAchievement("cheevoDifficulty3_NoTalents");
        }
    }
}
