/*
 * Spawns enemies for the current stage. Start claims Instance and, after a three-second delay,
 * begins spawning with the run's stage template. Each Update, while spawning is active and the
 * game is not over, advances StageTime, broadcasts it, fires the timed events whose time has come
 * and runs the zako cycle. That cycle steps through timed waves, moves far enemies near the player
 * and tops up the enemy count on an interval. Spawn positions come from a random spawn area offset
 * by the player's x. SpawnEnemy takes enemies from pools and scales their health by the wave,
 * stage and difficulty modifiers.
 */
using System;
using System.Collections.Generic;
using Selrelia.ObjectPooling;
using DG.Tweening;
using UnityEngine;

public class WaveManager : MonoBehaviour
{
    public static WaveManager Instance;
    /// <summary>
    /// The cap applies only when respectEnemyLimits is true, so major enemies spawned by events
    /// ignore it.
    /// </summary>
    private const int MaximumEnemyCount = 300;
    
    /// <summary>
    /// Each area is relative to the player's x at y = 0, and GetSpawnPosition picks one per spawn.
    /// </summary>
    [SerializeField] public List<Bounds> _spawnAreas;

    public float StageTime { get; private set; }

    public static Action<float> OnStageTimeAdvanced; 
    
    private StageTemplate _stageTemplate;
    private float _nextZakoTime;

    private bool _isActive;

    public ZakoWave _zakoWave;
    public int _waveIndex;
    public float _nextWaveTime;
    
    public void Start()
    {
        Instance = this;

        StageTime = 0f;
        
        var sequence = DOTween.Sequence();
        // The delay uses DOTween's default scaled time.
        sequence.AppendInterval(3f);
        sequence.AppendCallback(() =>
        {
            BeginSpawning(RunProfile.Current.StageTemplate);
        });
    }

    public void BeginSpawning(StageTemplate stageTemplate)
    {
        _stageTemplate = stageTemplate;

        StageTime = 0f;
        
        _waveIndex = 0;
        _zakoWave = _stageTemplate.GetZakoStage(_waveIndex);

        // LoadCurrentWave replaces this value straight away. A zako time of zero makes the first
        // zako cycle run on the first Update.
        _nextWaveTime = 0f;
        
        _isActive = true;

        LoadCurrentWave();
        
        _nextZakoTime = 0f;
        
    }   

    private int _eventIndex;

    private void Update()
    {
        if (!_isActive)
            return;

        if (LevelManager.Current.IsGameOver)
            return;

        // Uses scaled deltaTime, so a zero time scale stops the stage clock.
        StageTime += Time.deltaTime;
        
        OnStageTimeAdvanced?.Invoke(StageTime);

        UpdateEventSpawning();

        UpdateZakoSpawning();
    }

    private void UpdateEventSpawning()
    {
        // Events must be ordered by Time. The loop stops at the first event still in the future,
        // so an earlier event listed after it waits.
        while (_stageTemplate.Events != null && _eventIndex < _stageTemplate.Events.Count)
        {
            var spawnEvent = _stageTemplate.Events[_eventIndex];
            if (StageTime < spawnEvent.Time)
                break;
            
            // The index moves on before the filters, so an event filtered out by difficulty or day
            // is used up and never tried again.
            _eventIndex++;
            
            if (RunProfile.Current.Difficulty.BulletPatternIndex >= spawnEvent.MinimumDifficultyIndex
                && RunProfile.Current.Difficulty.BulletPatternIndex <= spawnEvent.MaximumifficultyIndex)
            {
                if (spawnEvent.RequiredDayOfMonth > 0)
                {
                    int realDay = RunProfile.Current.StartDateTime.Day;
                    // With day 25 required, the event fires only when the run started on the 25th.
                    // With the inverse flag set, it fires on every other day instead.
                    if ((spawnEvent.RequiredDayOfMonth == realDay && spawnEvent.InverseDayOfMonthCheck)
                        || (spawnEvent.RequiredDayOfMonth != realDay && !spawnEvent.InverseDayOfMonthCheck))
                    {
                        continue;
                    }
                }

                if (spawnEvent.SpawnMajorEnemy != null && spawnEvent.SpawnMajorEnemy.Count > 0)
                {
                    // Either one random template spawns, or every template spawns, each at its own
                    // position.
                    if (spawnEvent.SpawnMajorEnemyIsRandomFromSelection)
                    {
                        var spawnPosition = GetSpawnPosition();
                        SpawnEnemy(spawnEvent.SpawnMajorEnemy.RandomElement(), spawnPosition, false);
                    }
                    else
                    {
                        foreach (var template in spawnEvent.SpawnMajorEnemy)
                        {
                            SpawnEnemy(template, GetSpawnPosition(), false);
                        }
                    }
                }
                
                if (spawnEvent.SpawnGameObjectAtPlayer != null)
                {
                    foreach (var prefab in spawnEvent.SpawnGameObjectAtPlayer)
                    {
                        // Spawns at the player's x with y = 0.
                        Instantiate(prefab, LevelManager.Current.PlayerPositionX, Quaternion.identity);
                    }
                }
            }
        }
    }
    
    private void UpdateZakoSpawning()
    {
        _nextZakoTime -= Time.deltaTime;
        _nextWaveTime -= Time.deltaTime;

        // The wave timer is reset rather than carried over, so each wave lasts its full duration
        // from the frame it loads.
        if (_nextWaveTime < 0f)
        {
            _waveIndex++;
            LoadCurrentWave();
        }
        
        if (_nextZakoTime <= 0f)
        {
            // Far enemies are moved on every zako tick, even when the wave's difficulty check
            // below fails.
            foreach (var enemy in LevelManager.Current.GetFarEnemies())
            {
                var spawnPosition = GetSpawnPosition();
                enemy.transform.position = spawnPosition;
            }
            
            if (RunProfile.Current.Difficulty.BulletPatternIndex >= _zakoWave.MinimumDifficultyIndex)
            {
                int modifiedMinimumCount = Mathf.FloorToInt(_zakoWave.MinimumCount 
                                                            * RunProfile.Current.Difficulty.SpawnModifier);
            
                // Spawns enough to refill up to the scaled minimum, and otherwise 0 or 1 at
                // random; minimum 20 with SpawnModifier 1.5 and 25 alive gives max(0..1, 5) = 5.
                // A scaled minimum of zero spawns nothing, and the interval still restarts below.
                int spawnCount = modifiedMinimumCount == 0 ? 0 : Mathf.Max(UnityEngine.Random.Range(0, 2), modifiedMinimumCount - LevelManager.AllActiveEnemies.Count);
                
                for (int i = 0; i < spawnCount; i++)
                {
                    var spawnPosition = GetSpawnPosition();
                    var zako = _zakoWave.ZakoEnemyTemplate.RandomElement();
                    SpawnEnemy(zako, spawnPosition);
                }
            }

            // Adding the interval keeps any overshoot. With an interval of 2 and a countdown at
            // -0.05, the next tick comes 1.95 seconds later.
            _nextZakoTime += _zakoWave.SpawnInterval > 0
                ? _zakoWave.SpawnInterval
                : _stageTemplate.DefaultSpawnInterval;
        }
    }

    private void LoadCurrentWave()
    {
        _zakoWave = _stageTemplate.GetZakoStage(_waveIndex);
        // A wave with no positive duration uses the stage's default duration.
        _nextWaveTime = _zakoWave.Duration > 0 ? _zakoWave.Duration : _stageTemplate.DefaultStageDuration;
    }
    
    public Vector3 GetSpawnPosition()
    {
        var playerPosition = LevelManager.Current.PlayerPositionX;

        var spawnBounds = _spawnAreas.RandomElement();
        
        // With the player at x 50 and an area centred at (20, 3), the point is taken from bounds
        // centred at (70, 3).
        return RandomUtils.RandomPointInBounds(new Bounds((Vector3)playerPosition + spawnBounds.center, spawnBounds.size));
    }
    
    public Enemy SpawnEnemy(EnemyTemplate enemyTemplate, Vector2 position, bool respectEnemyLimits = true)
    {
        // At 300 or more active enemies this returns null, but only when limits are respected.
        if (LevelManager.AllActiveEnemies.Count >= MaximumEnemyCount & respectEnemyLimits)
            return null;
        
        // Wave 1.5 × stage 1 × difficulty 2 gives triple health, and enemies that nuke the screen
        // on death also take the boss modifier.
        float healthModifier = 
            _zakoWave.HealthMultiplier *
            _stageTemplate.HealthModifier * 
            RunProfile.Current.Difficulty.HealthModifier;

        if (enemyTemplate.NukeScreenOnDeath)
        {
            healthModifier *= RunProfile.Current.Difficulty.BossHealthModifier;
        }
        
        var pool = ObjectPoolManager.GetPool(enemyTemplate.Prefabs.RandomElement());
        var enemy = pool.Get<Enemy>();
        // The enemy is activated and woken with its pool before it is positioned and set up.
        enemy.gameObject.SetActive(true);
        enemy.WakeFromPool(pool);
        enemy.transform.position = position;
        enemy.Setup(enemyTemplate, healthModifier, true);
        
        return enemy;
    }

    private void OnDrawGizmosSelected()
    {
        // Return outside playmode.
        if (!Application.isPlaying)
            return;

        var playerPos = (Vector3)LevelManager.Current.PlayerPositionX;
        
        if (_spawnAreas == null || _spawnAreas.Count == 0)
            return;

        Gizmos.color = Color.yellow;
        
        foreach (var spawnArea in _spawnAreas)
        {
            var bounds = new Bounds(playerPos + spawnArea.center, spawnArea.size);
            
            Gizmos.DrawWireCube(bounds.center, bounds.size);

            RandomUtils.RandomPointInBounds(bounds);
        }
    }
}
