/*
 * Runs one gameplay level through a scene-wide singleton. Awake publishes the instance in Current
 * and takes the camera's orthographic size as the vertical half-extent, and a coroutine spawns the
 * player from the run's character template at the end of the first frame. The static enemy list
 * feeds the far, nearest and random enemy lookups, and a box centred on the player decides which
 * enemies count as far. ClearScreen turns live enemy bullets into pickups. GameOver and
 * EndGameAndShowDialog end the run, saving stats and the profile before the ending screen is
 * filled in after an optional delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class uses this value; other code reads it through WrapX.
    /// </summary>
    [SerializeField] private float _wrapX = 360f;
    
    /// <summary>
    /// Set in Awake, so the last LevelManager to wake is the one other scripts such as WaveManager
    /// reach through this field.
    /// </summary>
    public static LevelManager Current;
    
    [Header("Player")]
    [SerializeField] private Transform _spawnPosition;

    [Header("Player")]
    [SerializeField] private GridPartition _gridPartitionSystem;

    [SerializeField] private Camera _gameplayCamera;

    /// <summary>
    /// This list is static, so it outlives any single LevelManager. The methods here only read it,
    /// and the enemy lookups return null or an empty list when it is empty.
    /// </summary>
    public static List<Enemy> AllActiveEnemies = new List<Enemy>();
    /// <summary>
    /// Null until DelayedPlayerSpawn runs. Until then PlayerPosition falls back to the origin.
    /// </summary>
    public PlayerController Player { get; private set; }

    [Header("Level Constraints")]
    
    private float _screenBoundsY;
    
    /// <summary>
    /// Full width and height of a box centred on the player's x and on y = 0. IsPointInActiveArea
    /// halves each component.
    /// </summary>
    [SerializeField] private Vector2 _bulletActiveArea;
    [SerializeField] private Vector2 _enemyActiveArea;
    
    public Vector2 PlayerPosition => Player != null ? (Vector2)Player.transform.position : Vector2.zero;
    /// <summary>
    /// Drops the player's y, so spawn areas and bounds follow the player horizontally only.
    /// </summary>
    public Vector2 PlayerPositionX => new Vector2(PlayerPosition.x, 0f);
    public bool IsGameOver { get; private set; }

    public Camera GameplayCamera => _gameplayCamera;
    public Vector2 BulletActiveArea => _bulletActiveArea;
    public Vector2 EnemyActiveArea => _enemyActiveArea;
    public float WrapX => _wrapX;

    [Header("LOL")]
    [SerializeField] private EndingScreen _endingScreen;

    private void Awake()
    {
        Current = this;

        if (_spawnPosition == null) _spawnPosition = transform;

        // Orthographic size is half the visible height. A size of 5 gives vertical bounds from -5
        // to 5.
        _screenBoundsY = _gameplayCamera.orthographicSize;
        
        StartCoroutine(DelayedPlayerSpawn());
        
        TimeManager.Refresh();
    }

    private IEnumerator DelayedPlayerSpawn()
    {
        // Waiting for the end of the frame leaves Player null for the rest of the first frame.
        yield return new WaitForEndOfFrame();

        Player = Instantiate(RunProfile.Current.CharacterTemplate.GameplayPrefab, _spawnPosition.position, Quaternion.identity);

        if (_gridPartitionSystem != null)
        {
            _gridPartitionSystem.TrackEntity = Player.transform;
        }
    }
    
    /// <summary>
    /// Returns enemies that are outside the player-centred EnemyActiveArea and also report
    /// CanRelocate. WaveManager moves each returned enemy to a new spawn position.
    /// </summary>
    public List<Enemy> GetFarEnemies()
    {
        var enemies = new List<Enemy>();
        
        foreach (var enemy in AllActiveEnemies)
        {
            if (!IsPointInActiveArea(enemy.transform.position, EnemyActiveArea) && enemy.CanRelocate())
            {
                enemies.Add(enemy);
            }
        }

        return enemies;
    }
    
    public Enemy GetNearestEnemyToPoint(Vector2 point, bool ignoreUntargetable = true)
    {
        if (AllActiveEnemies.Count == 0)
            return null;

        float nearestDistance = float.MaxValue;
        Enemy nearestEnemy = null;

        foreach (var enemy in AllActiveEnemies)
        {
            if (ignoreUntargetable && !enemy.CanHomeTowards)
                continue;
            
            // The Vector2 point becomes a Vector3 with z = 0, so any z offset on an enemy adds to
            // its distance.
            float distance = Vector3.Distance(enemy.transform.position, point);
            // The comparison is strict, so on a tie the enemy that comes first in the list is
            // kept.
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestEnemy = enemy;
            }
        }
        
        return nearestEnemy;
    }

    public Vector3 ConstrainPointInBoundsY(Vector3 point, Vector3 size) => ConstrainPointInBoundsY(point, size.y);
    
    public Vector3 ConstrainPointInBoundsY(Vector3 point, float halfHeight)
    {
        var constrainedPoint = point;
        // With bounds 5 and halfHeight 1, y is held to the range -4 to 4, so a point at y 6 comes
        // back at y 4.
        constrainedPoint.y = Mathf.Clamp(constrainedPoint.y, -_screenBoundsY + halfHeight, _screenBoundsY - halfHeight);
        return constrainedPoint;
    }

    /// <summary>
    /// Uses the same range as ConstrainPointInBoundsY, and points exactly on an edge count as
    /// inside.
    /// </summary>
    public bool IsPointInBoundsY(Vector3 point, float halfHeight)
    {
        if (point.y < -_screenBoundsY + halfHeight)
            return false;

        if (point.y > _screenBoundsY - halfHeight)
            return false;
        
        return true;
    }
    
    public static Enemy GetRandomEnemy(bool ignoreUntargetable = true)
    {
        if (AllActiveEnemies.Count == 0)
            return null;

        if (ignoreUntargetable)
        {
            // Makes up to five random draws and returns null if none of them can be homed towards,
            // even when other enemies in the list could be.
            for (int i = 0; i < 5; i++)
            {
                var enemy = AllActiveEnemies.RandomElement();
                if (enemy.CanHomeTowards)
                {
                    return enemy;
                }
            }

            return null;
        }
        
        return AllActiveEnemies.RandomElement();
    }

    /// <summary>
    /// With the player at x 10 and an area of (20, 8), a point is inside when x is between 0 and 20
    /// and y is between -4 and 4, edges included.
    /// </summary>
    public bool IsPointInActiveArea(Vector2 point, Vector2 area)
    {
        if (point.x < Player.transform.position.x - area.x / 2f)
            return false;
        
        if (point.x > Player.transform.position.x + area.x / 2f)
            return false;

        if (point.y < -area.y / 2f)
            return false;

        if (point.y > area.y / 2f)
            return false;
        
        return true;
    }

    public void ClearScreen()
    {
        // ToList copies the pool's active items, so the loop does not enumerate the live
        // collection while bullets are removed.
        var enemyBullets = Selrelia.ObjectPooling.ObjectPoolManager.GetPool(Game.Config.EnemyBullet).ActiveItems.ToList();

        int valuePerItem = RunProfile.Current.Difficulty.PickUpValueOnClear;
        
        foreach (EnemyBullet item in enemyBullets)
        {
            item.Remove();
    
            var position = item.transform.position;
            // Points each pickup toward the player. A bullet sitting exactly on the player gives a
            // zero direction.
            var direction = (PlayerPosition - (Vector2)position).normalized;
            
            ExperienceManager.Current.SpawnItem(item.transform.position, direction, 1, valuePerItem);
        }
        
        Player.SetInvincible(1f);
        
        ExperienceManager.Current.CollectAllItems();

        CurrencySpawnerManager.Current.CollectAllGold();
    }

    public void GameOver()
    {
        // The guard means the time, music and save steps below run only on the first call.
        if (IsGameOver)
            return;
        
        IsGameOver = true;
 
        TimeManager.CancelLerp();

        // Fades the music to silence over half a second of unscaled time.
        MusicPlayer.Instance.Fade(0.5f);
        
        // Update statistics
        if (SteamAchievements.Instance != null)
        {
            SteamAchievements.Instance.SaveStats();
        }
        
        PlayerProfile.SaveProfile();
    }

    public void EndGameAndShowDialog(bool victory, float delay = 0f)
    {
        // GameOver does its work only the first time, but the victory handling and ending screen
        // below run on every call to this method.
        GameOver();

        if (victory)
        {
            RunProfile.Current.CompleteGame();
        }
        
        if (victory && SteamAchievements.Instance != null)
        {
            SteamAchievements.Instance.CompleteDay();
            SteamAchievements.Instance.UnlockAchievement(RunProfile.Current.Difficulty.AchievementID);

            // Checked in addition to the difficulty achievement, so a victory without talents
            // unlocks both.
            if (!PlayerProfile.Current.TalentProfile.IsUsingTalents())
            {
                SteamAchievements.Instance.UnlockAchievement(RunProfile.Current.Difficulty.AchievementID_NoTalents);
            }
        }

        // This sequence keeps DOTween's default scaled-time update, so the delay stretches or
        // stops with Time.timeScale.
        var sequence = DOTween.Sequence();
        sequence.AppendInterval(delay);
        sequence.AppendCallback(() =>
        {
            _endingScreen.Populate(victory);
        });
        sequence.Play();
    }
}
