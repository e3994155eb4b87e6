/*
 * A pooled currency pickup that scatters, settles, merges and flies to the player. WakeFromPool
 * launches it with a randomised velocity that decays each physics step until it settles, and on
 * settling it merges with nearby items of the same type in its grid cell. After a short cooldown
 * FixedUpdate checks the player's distance to start homing or to collect. Collecting credits XP,
 * gold or books and returns the item to its pool. HandleGrid keeps the item listed in the
 * GridPartitionCell it stands in, and merging searches those lists.
 */
using Selrelia.ObjectPooling;
using UnityEngine;

public class ExperienceItem : MonoBehaviour {
    [Header("Bounce my pretties")]
    [SerializeField] private float _homingSpeed = 0.5f;
    [SerializeField] private float _scatterForce = 25f;
    [SerializeField] private float _startHomingForceMin = -25f;
    /// <summary>
    /// Both bounds are negative, so the first homing kick pushes the item away from the player
    /// before the growing pull brings it back.
    /// </summary>
    [SerializeField] private float _startHomingForceMax = -12.5f;

    [SerializeField] private float _homeDistance = 5f;
    [SerializeField] private float _collectDistance = 1f;
    [SerializeField] private float _collectCooldown = 1f;

    private ObjectPool _owningPool;
    private GridPartitionCell _currentCell;

    private bool _isSettled;
    private bool _isHoming;
    private float _noCollectTime;

    private Vector2 _velocity;
    private float _homeStrength;

    public CollectableType CollectableType { get; private set; }
    public int Value { get; private set; }
    public bool IsCombined { get; private set; }

    public void WakeFromPool(Vector2 direction, int value, CollectableType collectableType, ObjectPool objectPool) {
        gameObject.SetActive(true);
        _owningPool = objectPool;

        _isHoming = false;

        // The direction is jittered by up to 0.375, normalised, and then scaled by 75% to 125% of
        // _scatterForce; with 25 the speed is 18.75 to 31.25.
        _velocity = ((direction + UnityEngine.Random.insideUnitCircle * 0.375f).normalized) * UnityEngine.Random.Range(_scatterForce * 0.75f, _scatterForce * 1.25f);
        _noCollectTime = _collectCooldown;
        _homeStrength = 0f;

        CollectableType = collectableType;

        _isSettled = false;
        Value = value;
        IsCombined = false;
    }

    public void CleanUpAndPool() {
        _owningPool.Return(this);
    }

    public void AbsorbMaxSpawn(int additionalValue) {
        Value += additionalValue;
    }

    private void FixedUpdate() {
        // An item merged into another hands itself back to the pool on its next physics step.
        if(IsCombined) {
            CleanUpAndPool();
            return;
        }

        if (_isHoming) {
            ChasePlayer();
        } else {
            ScatterAcrossField();
        }

        HandleGrid();

        // During the cooldown the item still moves but can't be collected or start homing.
        if(_noCollectTime > 0f) {
            _noCollectTime -= Time.fixedDeltaTime;
            return;
        }

        // With both assist settings at 1, every item starts homing once its cooldown ends,
        // whatever its distance.
        if(!_isHoming && PlayerPrefs.GetInt("AssistMode") == 1 && PlayerPrefs.GetInt("AssistAutoCollect") == 1) {
            _isHoming = true;
        }

        Vector2 playerPos = LevelManager.Current.PlayerPosition;
        
        // Horrible horrible hack
        float xDiff = transform.position.x - playerPos.x;
        // Moves the item by a full 360 on x so that it lies within 180 of the player before the
        // distance tests.
        if(xDiff < -180f) {
            transform.position += new Vector3(360f, 0f, 0f);
        } else if(xDiff > 180f) {
            transform.position += new Vector3(-360f, 0f, 0f);
        }

        // With the default _homeDistance of 5 the test square has side 8. When the test fails, the
        // item returns before the exact distance is computed.
        if(!MathUtils.SquareInSquare(playerPos, Vector2.one, transform.position, Vector2.one * (_homeDistance - 1f) * 2f)) {
            return;
        }

        var dist = Vector2.Distance(playerPos, transform.position);

        // If it's close to the PlayerPosition, get it
        if(dist < _collectDistance) {
            Collect();
        }
        // If it's close enough to the player, home in onto it
        else if(dist < _homeDistance && !_isHoming) {
            BeginHoming();
        }
    }

    private void Collect() {
        if(Game.Config.SfxPickUp != null) {
            SoundManager.PlaySoundOnce(Game.Config.SfxPickUp, .5f);
        }

        if(CollectableType == CollectableType.XP) {
            RunProfile.Current.ExperienceProfile.ApplyXP(Value);
        } else if (CollectableType == CollectableType.Gold) {
            // Gold adds its Value, which grows when pickups merge; books add 1 each.
            PlayerProfile.Current.Gold.Adjust(Value);
        } else if(CollectableType == CollectableType.Book) {
            PlayerProfile.Current.Books.Adjust(1);

            if (SteamAchievements.Instance != null) {
                SteamAchievements.Instance.IncreaseStat("statBooksCollected");
            }
        }

        CurrencySpawnerManager.Current.TrackItemPickup(CollectableType, Value);

        CleanUpAndPool();
    }

    public void BeginHoming() {
        if(_isHoming) {
            return;
        }
        var dir = LevelManager.Current.PlayerPosition - (Vector2)transform.position;
        dir.Normalize();
        _velocity += dir * UnityEngine.Random.Range(_startHomingForceMin, _startHomingForceMax);
        _isHoming = true;
    }

    private void ChasePlayer() {
        var dir = (Vector2)(LevelManager.Current.Player.transform.position - transform.position);
        dir.Normalize();
        var homeVel = dir * _homeStrength;
        // The pull grows by _homingSpeed every physics step while the leftover velocity decays by
        // 10%, so the pull soon outweighs the kick.
        _homeStrength += _homingSpeed;

        _velocity *= 0.9f; // Gradually slow velocity from force until it nothing
        transform.Translate((_velocity + homeVel) * Time.fixedDeltaTime);
    }

    private void ScatterAcrossField() {
        if (_isSettled) {
            return;
        }

        transform.Translate(_velocity * Time.deltaTime);
        _velocity *= 0.9f; // Gradually slow velocity from force until it nothing
        
        // Example: starting from 25 and multiplying by 0.9 each step, the speed drops below 0.1
        // after 53 steps.
        if(_velocity.magnitude < 0.1f) {
            _velocity = Vector2.zero;
            _isSettled = true;
            TryCombineWithOtherPowerUps();
        }

        CheckScreenCollision();
    }

    /// <summary>
    /// Runs when the item settles and checks only items in the same grid cell, so an item in a
    /// neighbouring cell is not merged even if it is closer than 0.2.
    /// </summary>
    private void TryCombineWithOtherPowerUps() {
        if(_currentCell == null) {
            return;
        }

        foreach(ExperienceItem experienceItem in _currentCell.PowerUpItems) {
            if(experienceItem == this) {
                continue;
            }

            if (experienceItem.IsCombined) {
                continue;
            }

            if(CollectableType != experienceItem.CollectableType) {
                continue;
            }

            float distance = Vector2.Distance(transform.position, experienceItem.transform.position);
            // The surviving item takes the other's value. The other is zeroed and marked, so later
            // merges skip it and it pools itself.
            if(distance < 0.2f) {
                Value += experienceItem.Value;
                experienceItem.CombineErase();
            }
        }
    }

    public void CombineErase() {
        IsCombined = true;
        Value = 0;
    }

    private void CheckScreenCollision() {
        // Past 15.5 or -15.5 the item is clamped back and bounces at half its vertical speed.
        if (transform.position.y > 15.5f || transform.position.y < -15.5f) {
            _velocity.y *= -0.5f;
            var clampedPosition = transform.position;
            clampedPosition.y = Mathf.Clamp(clampedPosition.y, -15.5f, 15.5f);
            transform.position = clampedPosition;
        }
    }

    public void OnEnable() {
        HandleGrid();
    }

    /// <summary>
    /// Leaving the cell's list on disable keeps pooled items out of merge searches.
    /// </summary>
    public void OnDisable() {
        if(_currentCell != null) {
            _currentCell.PowerUpItems.Remove(this);
            _currentCell = null;
        }
    }

    /// <summary>
    /// Changes cell membership only when the cell changes; a null cell leaves the item unlisted.
    /// </summary>
    public void HandleGrid() {
        var cell = GridPartition.GetCellFromWorld(transform.position);

        if(cell == _currentCell) {
            return;
        }

        if(_currentCell != null) {
            _currentCell.PowerUpItems.Remove(this);
        }

        _currentCell = cell;

        if(_currentCell != null) {
            cell.PowerUpItems.Add(this);
        }
    }
}
