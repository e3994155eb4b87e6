/*
 * Spawns gold and book pickups from two pools and tallies what the player collects. Start stores
 * the instance in Current and prewarms both pools, so spawning before it runs has no pool to draw
 * from. Gold drops on a chance roll with a count that grows with stage time, books come from
 * bosses plus a difficulty bonus, and each pickup reported through TrackItemPickup updates the
 * totals and raises CollectedMetaItem.
 */
using System;
using UnityEngine;
using Selrelia.ObjectPooling;

public class CurrencySpawnerManager : MonoBehaviour
{
    [SerializeField]
    private ExperienceItem _goldItem;
    [SerializeField]
    private ExperienceItem _bookItem;

    [SerializeField]
    private int _prewarm = 10;

    [SerializeField]
    private int _maximumItems = 300;

    private ObjectPool _goldItemPool;
    private ObjectPool _bookItemPool;

    public int CollectedGold { get; private set; }
    public int CollectedBooks { get; private set; }

    public static CurrencySpawnerManager Current;

    public static Action CollectedMetaItem;

    private void Start()
    {
        Current = this;

        CollectedGold = 0;
        CollectedBooks = 0;        

        ObjectPoolManager.Prewarm(_goldItem, 100);
        _goldItemPool = ObjectPoolManager.GetPool(_goldItem);

        ObjectPoolManager.Prewarm(_bookItem, 10);
        _bookItemPool = ObjectPoolManager.GetPool(_bookItem);
    }

    public void ConsiderSpawningGold(Vector2 position, Vector2 direction)
    {
        float roll = UnityEngine.Random.Range(0f, 1f);

        // The roll is uniform in 0 to 1, so a chance of 0.2 drops gold about one time in five.
        if (roll > Game.Config.SpawnGoldChance)
        {
            return;
        }

        DifficultyTemplate difficulty = RunProfile.Current.Difficulty;

        // Progress is a fraction of GoldMaxTime; Mathf.Lerp clamps it, so past GoldMaxTime the count
        // stays at GoldEnd. With GoldStart 1, GoldEnd 5 and half the time gone, Lerp gives 3.
        float stageProgress = WaveManager.Instance.StageTime / difficulty.GoldMaxTime;

        // The cast truncates, so a Lerp result of 3.8 spawns 3 coins.
        int goldCount = (int)Mathf.Lerp(difficulty.GoldStart, difficulty.GoldEnd, stageProgress);

        SpawnGold(position, direction, goldCount, 1);
    }

    private void SpawnGold(Vector2 position, Vector2 direction, int count, int value)
    {
        // The cap is checked once before the loop, so one call can take the active count above the
        // maximum by up to count minus one.
        if (_goldItemPool.ActiveCount >= _maximumItems)
        {
            return;
        }

        for (int i = 0; i < count; i++)
        {
            ExperienceItem item = _goldItemPool.Get<ExperienceItem>();

            item.transform.position = LevelManager.Current.ConstrainPointInBoundsY(position, 1f);
            item.gameObject.SetActive(true);
            item.WakeFromPool(direction, value, CollectableType.Gold, _goldItemPool);
        }
    }

    public void SpawnBossBooks(Vector2 position, Vector2 direction, int count)
    {
        count += RunProfile.Current.Difficulty.AdditionalBooks;

        SpawnBooks(position, direction, count, 1);
    }

    private void SpawnBooks(Vector2 position, Vector2 direction, int count, int value)
    {
        if (_bookItemPool.ActiveCount >= _maximumItems)
        {
            return;
        }

        for (int i = 0; i < count; i++)
        {
            ExperienceItem item = _bookItemPool.Get<ExperienceItem>();

            item.transform.position = LevelManager.Current.ConstrainPointInBoundsY(position, 1f);
            item.gameObject.SetActive(true);
            item.WakeFromPool(direction, value, CollectableType.Book, _bookItemPool);
            // Books home toward the player at once; gold here homes only through CollectAllGold.
            item.BeginHoming();
        }
    }

    public void TrackItemPickup(CollectableType type, int value)
    {
        // Only Nothing is ignored; a book counts as one whatever its value, gold adds its value,
        // and any other type still raises the event.
        if(type == CollectableType.Nothing)
        {
            return;
        }
        else if (type == CollectableType.Book)
        {
            CollectedBooks++;
        }
        else if (type == CollectableType.Gold)
        {
            CollectedGold += value;
        }

        CollectedMetaItem?.Invoke();
    }

    internal void CollectAllGold()
    {
        // Once the game is over, gold left on the field is not pulled in.
        if (LevelManager.Current.IsGameOver)
        {
            return;
        }

        foreach(ExperienceItem item in _goldItemPool.ActiveItems)
        {
            item.BeginHoming();
        }
    }
}
