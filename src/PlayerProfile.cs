/*
 * Keeps the persistent player profile as a lazily loaded singleton, stored as JSON in the
 * persistent data folder. The first read of Current calls LoadProfile. That either creates and
 * saves a fresh profile with default preferences, or reads the file, migrates old save versions
 * and rebuilds the talent lookup. If the file fails to parse, it is copied aside and a fresh
 * profile is used. Completing a game raises the stored cleared-difficulty records and saves.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class PlayerProfile
{
	private static PlayerProfile _current;

	private const string SAVE_NAME = "profile.sav";

	public int SaveVersion;

	public string Lang;

	public int DifficultySelect;

	public int SpellCardSelect;

	public List<string> SeenCutscenes;

	public int HighestClearedDifficulty;

	public int HighestClearedDifficultyNoTalents;

	public CurrencyProfile Gold;

	public CurrencyProfile Books;

	public TalentProfile TalentProfile;

	public bool UsingTalents = true;

	/// <summary>
	/// Reading this property loads the profile if needed; IsLoaded checks without loading.
	/// </summary>
	public static PlayerProfile Current
	{
		get
		{
			if (_current == null)
			{
				LoadProfile();
			}
			return _current;
		}
	}

	public static bool IsLoaded => _current != null;

	/// <summary>
	/// Defaults for a new profile: the language follows the system culture, and the currencies use
	/// the configured starting and maximum values.
	/// </summary>
	private PlayerProfile()
	{
		SaveVersion = 2;
		SeenCutscenes = new List<string>();
		Lang = "en";
		Debug.Log(CultureInfo.CurrentCulture.Name);
		if (CultureInfo.CurrentCulture.Name == "ja-JP")
		{
			Lang = "jp";
		}
		UsingTalents = true;
		TalentProfile = new TalentProfile();
		Gold = new CurrencyProfile(Game.Config.StartingGold, Game.Config.MaximumGold);
		Books = new CurrencyProfile(Game.Config.StartingBooks, Game.Config.MaximumBooks);
	}

	private static void SetupPrefs()
	{
		Debug.Log("Setting up player prefs");
		PlayerPrefs.SetFloat("MasterVolume", 0.5f);
		PlayerPrefs.SetFloat("SoundVolume", 1f);
		PlayerPrefs.SetFloat("MusicVolume", 1f);
		PlayerPrefs.SetFloat("BulletTransparency", 1f);
		PlayerPrefs.SetInt("EnemyCircles", 0);
		PlayerPrefs.SetInt("BulletsMonochrome", 0);
		PlayerPrefs.SetInt("ShowCooldowns", 0);
		PlayerPrefs.SetInt("LowSpecMode", 0);
		PlayerPrefs.SetInt("AssistMode", 0);
		PlayerPrefs.SetInt("AssistAutoAim", 0);
		PlayerPrefs.SetInt("AssistAutoCollect", 0);
		PlayerPrefs.SetInt("AssistInfiniteLives", 0);
		PlayerPrefs.SetInt("AssistInfiniteStamina", 0);
		PlayerPrefs.SetFloat("AssistGameSpeed", 1f);
		PlayerPrefs.SetInt("AssistAchievements", 1);
		PlayerPrefs.SetInt("AssistDyslexicFont", 0);
	}

	public void CompleteGame(int difficultyIndex)
	{
		HighestClearedDifficulty = Mathf.Max(HighestClearedDifficulty, difficultyIndex);
		// The no-talents record moves only when TalentProfile.IsUsingTalents reports false for
		// this run.
		if (!TalentProfile.IsUsingTalents())
		{
			HighestClearedDifficultyNoTalents = Mathf.Max(HighestClearedDifficultyNoTalents, difficultyIndex);
		}
		SaveProfile();
	}

	private void Migrate()
	{
		// Version 1 saves have no no-talents record, so it is seeded from the overall record. The
		// version is bumped and saved straight away, so this runs once per file.
		if (SaveVersion == 1)
		{
			Debug.Log("Updating SaveVersion from 1 to 2");
			HighestClearedDifficultyNoTalents = HighestClearedDifficulty;
			SaveVersion = 2;
			SaveProfile();
		}
	}

	public static void LoadProfile()
	{
		if (!File.Exists(Application.persistentDataPath + "/" + SAVE_NAME))
		{
			// _current must be set before SaveProfile, because SaveProfile reads Current, which
			// would otherwise re-enter LoadProfile.
			_current = new PlayerProfile();
			SaveProfile();
			// Preferences are reset to defaults only when no save file exists.
			SetupPrefs();
			return;
		}
		string json = File.ReadAllText(Application.persistentDataPath + "/" + SAVE_NAME);
		try
		{
			PlayerProfile playerProfile = JsonUtility.FromJson<PlayerProfile>(json);
			Debug.LogFormat("Game Loaded ({0})\nData: {1}", Application.persistentDataPath + "/" + SAVE_NAME, json);
			_current = playerProfile;
			_current.Migrate();
			// Talent levels arrive as parallel id and level lists, and they must be rebuilt into
			// the template lookup before any talent is queried.
			_current.TalentProfile.LoadTalentProfile();
		}
		catch (System.Exception e)
		{
			Debug.LogFormat("<color=#ff0000>Game failed to load ({0})</color>\nData: {1}\n{2}", Application.persistentDataPath + "/" + SAVE_NAME, json, e);
			// The unreadable save is kept aside, since the fresh profile's next save replaces it.
			File.Copy(Application.persistentDataPath + "/" + SAVE_NAME, Application.persistentDataPath + "/" + SAVE_NAME + ".bak", true);
			// In this branch the fresh profile is not saved and SetupPrefs does not run, so stored
			// preferences keep their values.
			_current = new PlayerProfile();
		}
	}

	public static bool SaveProfile()
	{
		// Serialises through Current, so saving before any load first loads or creates the
		// profile.
		string json = JsonUtility.ToJson(Current);
		File.WriteAllText(Application.persistentDataPath + "/" + SAVE_NAME, json);
		Debug.LogFormat("Game Saved ({0})\nData: {1}", Application.persistentDataPath + "/" + SAVE_NAME, json);
		return true;
	}

	public static void FindProfile()
	{
	}
}
