// WaveManager's timed events: due in list order, filtered by difficulty range and day of month;
// the zako spawn clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WaveManagerTests
{
	// Records the events that fired: each event spawns a prefab named after it.
	class Marker : MonoBehaviour
	{
		public static List<string> Fired = new List<string>();
		void Awake() => Fired.Add(name.Replace("(Clone)", ""));
	}

	static SpawnEvent Event(string name, float time, int min = 0, int max = 3, int day = 0, bool inverse = false)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		prefab.AddComponent<Marker>();
		return new SpawnEvent { Time = time, MinimumDifficultyIndex = min, MaximumifficultyIndex = max, RequiredDayOfMonth = day, InverseDayOfMonthCheck = inverse, SpawnGameObjectAtPlayer = new List<GameObject> { prefab } };
	}

	[Fact]
	public void DueEventsFireWithinTheirDifficultyRangeAndOnTheirDay()
	{
		TestGame.Start();
		RunProfile run = TestGame.Run("Normal"); // difficulty index 1
		TestGame.Set(run, "StartDateTime", new DateTime(2026, 3, 14));
		TestGame.Arena();
		Marker.Fired.Clear();
		StageTemplate stage = ScriptableObject.CreateInstance<StageTemplate>();
		stage.Events = new List<SpawnEvent>
		{
			Event("easyOnly", 1f, 0, 0),
			Event("normal", 1f, 1, 1),
			Event("hardUp", 1f, 2, 3),
			Event("onTheDay", 2f, day: 14),
			Event("otherDay", 2f, day: 15),
			Event("notOnTheDay", 2f, day: 14, inverse: true),
			Event("notOtherDay", 2f, day: 15, inverse: true),
			Event("later", 50f),
			Event("unsorted", 3f),
		};
		WaveManager waves = WaveManager.Instance;
		TestGame.Set(waves, "_stageTemplate", stage);

		TestGame.Set(waves, "StageTime", 10f);
		TestGame.Call(waves, "UpdateEventSpawning");
		Assert.Equal(new[] { "normal", "onTheDay", "notOtherDay" }, Marker.Fired);

		TestGame.Set(waves, "StageTime", 60f);
		TestGame.Call(waves, "UpdateEventSpawning");
		Assert.Equal(new[] { "normal", "onTheDay", "notOtherDay", "later", "unsorted" }, Marker.Fired);
	}

	// A wave whose scaled minimum is zero spawns nothing, but its spawn clock still runs, so the
	// next wave does not make up for every interval it skipped.
	[Fact]
	public void AWaveThatSpawnsNothingKeepsItsSpawnClock()
	{
		TestGame.Start();
		TestGame.Run("Normal");
		TestGame.Arena();
		StageTemplate stage = ScriptableObject.CreateInstance<StageTemplate>();
		stage.ZakoStages = new List<ZakoWave> { new ZakoWave { Duration = 5f, SpawnInterval = 1f, MinimumCount = 0 } };
		WaveManager waves = WaveManager.Instance;
		waves.BeginSpawning(stage);
		Engine.Step(0.5f); // every call below advances half a second
		for (int i = 0; i < 8; i++)
			TestGame.Call(waves, "UpdateZakoSpawning");
		Assert.True((float)TestGame.Get(waves, "_nextZakoTime") > 0f);
	}
}
