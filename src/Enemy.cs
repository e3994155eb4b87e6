/*
 * Drives a pooled enemy. Setup loads stats from an EnemyTemplate, and WakeFromPool activates the
 * object. Each frame, Update runs the movement routine for the current EnemyBehaviour, then
 * refreshes the grid cell, tests body contact with the player, flips the sprite and ticks the
 * bullet pattern controller. The behaviour can change at run time: timeouts and game over switch
 * it to Despawn, a finished pattern can turn Danmaku into Charge, and the Meiling trigger runs a
 * dash that ends in Danmaku. A fatal hit in TryTakeDamage schedules Die after the remaining hit
 * pause. Die pays out rewards, spawns follow-up enemies and returns the enemy to its pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selrelia.ObjectPooling;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// An enemy that follows the player around.
/// </summary>
public class Enemy : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _renderer;

    /// <summary>
    /// Radius used by bullet hit tests against this enemy. It is kept separate from the body radius
    /// used for contact with the player.
    /// </summary>
    public float BulletCollisionRadius => _bulletCollisionRadius;
    [Header("Hitbox")]
    [SerializeField] private float _bulletCollisionRadius = 0.750f;
    /// <summary>
    /// Body radius tested against the player's CollisionRadius in HandleBodyCollision; an overlap
    /// damages the player.
    /// </summary>
    [SerializeField] private float _bodyColliisonRadius = 0.5f;

    [Header("Bullet Pattern stuff")]
    [SerializeField] private Transform[] _optionTransforms;
    /// <summary>
    /// Created anew by every Setup call, so it is null until Setup has run. Update, CanRelocate and
    /// TryTakeDamage all read it.
    /// </summary>
    private EnemyBulletPatternController _bulletPatternController;
    public Transform[] OptionTransforms => _optionTransforms;
    
    /// <summary>
    /// Starts true and changes only through HackyRumiaTrigger.
    /// </summary>
    public bool CanHomeTowards { get; private set; } = true;

    private ObjectPool _owningPool;
    private EnemyBehaviour _enemyBehaviour;
    private float _maxHealth;
    private float _health;
    private float _speed;
    /// <summary>
    /// Power drop count handed to ExperienceManager on death; it is zero when Setup was told not to
    /// drop items.
    /// </summary>
    private int _drops;
    /// <summary>
    /// Pending displacement that TryTakeKnockback adds to and FixedUpdate applies and decays.
    /// </summary>
    private Vector2 _knockbackForce;
    /// <summary>
    /// Scales each new knockback and shrinks after every hit, so repeated hits push less. Setup
    /// resets it to 1.
    /// </summary>
    private float _knockbackModifier;

    private float _aliveTime;
    /// <summary>
    /// Seconds of stun left. Charge and Danmaku movement waits until it reaches zero, and a fatal
    /// hit delays death by this amount.
    /// </summary>
    private float _hitPauseRemaining;
    /// <summary>
    /// Pending delayed death. OnDisable kills it, so an enemy removed before it fires never runs
    /// Die.
    /// </summary>
    private Sequence _deathSequence;

    private bool _isSineTravellingRight;
    private float _spawnY;
    private float _sineTimeOffset;

    /// <summary>
    /// Static hooks raised only for templates with a non-empty NamedEnemyString: spawn from Setup
    /// and despawn from ReturnToPool.
    /// </summary>
    public static Action<string, Enemy> OnSpawnNamedEnemy;
    public static Action<string, Enemy> OnDespawnNamedEnemy;

    public EnemyDebuffs EnemyDebuffs;
    [SerializeField] private EnemyDebuffDisplay _enemyDebuffDisplay;
    
    public EnemyTemplate EnemyTemplate { get; private set; }

    /// <summary>
    /// Clamped to 0..1 because overkill drives health negative; 150 max health with -20 health
    /// reads as 0.
    /// </summary>
    public float HealthPercentage => Mathf.Clamp01(_health / _maxHealth);

    public bool IsAlive { get; private set; }

    public GridPartitionCell CurrentCell { get; private set; }

    public void Start()
    {
        // Debuffs are built once per object and reused each time the pool hands the object out;
        // Setup only resets them.
        EnemyDebuffs = new EnemyDebuffs(this);
        if (_enemyDebuffDisplay != null)
        {
            _enemyDebuffDisplay.Populate(EnemyDebuffs);
        }
    }

    /// <summary>
    /// Set up this enemy.
    /// </summary>
    public void Setup(EnemyTemplate template, float healthModifier, bool dropsItems)
    {
        EnemyTemplate = template;
        _enemyBehaviour = EnemyTemplate.EnemyBehaviour;
        _drops = dropsItems ? template.PowerDrops : 0;

        // Example: template health 100 with modifier 1.5 gives 150 for both max and current
        // health.
        _maxHealth = template.Health * healthModifier;
        _health = _maxHealth;
        // Base speed is scaled by the run's difficulty here, and by frost later in GetSpeed.
        _speed = template.Speed * RunProfile.Current.Difficulty.SpeedModifier;
        _knockbackForce = Vector2.zero;
        _knockbackModifier = 1f;

        // Sine movement oscillates around this height, so the position must be set before Setup is
        // called.
        _spawnY = transform.position.y;
        _aliveTime = 0f;
        IsAlive = true;

        _bulletPatternController = new EnemyBulletPatternController(this, EnemyTemplate);

        // EnemyDebuffs is still null when Setup runs before Start on a new object. Start then
        // builds fresh debuffs, so there is nothing to reset.
        if (EnemyDebuffs != null)
            EnemyDebuffs.Reset();
        
        if (!string.IsNullOrEmpty(template.NamedEnemyString))
            OnSpawnNamedEnemy?.Invoke(template.NamedEnemyString, this);
    }

    public void SetupSine(float timeOffset)
    {
        // Only logs a warning; the sine setup still proceeds.
        if (_enemyBehaviour != EnemyBehaviour.SineWave)
            Debug.LogWarning($"{name} is not sine controlled but is called sine setup");

        // The enemy travels toward the player's side: one spawned left of the player moves right.
        _isSineTravellingRight = transform.position.x < LevelManager.Current.PlayerPosition.x;
        _sineTimeOffset = timeOffset;
        // Forced because sine enemies skip the per-frame flip, so this is where they turn to face
        // the player.
        HandleSpriteFlip(true);
    }

    public void WakeFromPool(ObjectPool objectPool)
    {
        gameObject.SetActive(true);
        _owningPool = objectPool;
        IsAlive = true;
        // HandleGrid already ran in OnEnable during SetActive; this second call returns early when
        // the cell is unchanged.
        HandleGrid();
    }
    
    /// <summary>
    /// A little hook that lets <see cref="EnemySpawner"/> reject the request to reposition.
    /// </summary>
    public bool CanRelocate()
    {
        // Refuses while a pattern is firing, or for any behaviour that moves along its own path.
        // Only Charge and Danmaku enemies can be moved, and only when they are not firing.
        if (_bulletPatternController.IsActive)
            return false;
        
        if (_enemyBehaviour == EnemyBehaviour.ScriptControlled)
            return false;
        
        if (_enemyBehaviour == EnemyBehaviour.Despawn)
            return false;
        
        if (_enemyBehaviour == EnemyBehaviour.SineWave)
            return false;
        
        if (_enemyBehaviour == EnemyBehaviour.MeilingDash)
            return false;

        return true;
    }

    /// <summary>
    /// Return this enemy to it's pool.
    /// </summary>
    public void ReturnToPool()
    {
        // This also runs the OnDisable cleanup directly: it kills any pending death sequence,
        // leaves the grid cell and leaves the active enemy list.
        _owningPool.Return(this);
        if (!string.IsNullOrEmpty(EnemyTemplate.NamedEnemyString))
            OnDespawnNamedEnemy?.Invoke(EnemyTemplate.NamedEnemyString, this);
        OnDisable();
    }

    public void Update()
    {
        // Per-frame order: timers and debuffs, behaviour movement, behaviour switches, then grid,
        // contact, sprite flip and bullet pattern.
        _aliveTime += Time.deltaTime;
        EnemyDebuffs.Tick();
        
        if (_hitPauseRemaining > 0)
        {
            _hitPauseRemaining -= Time.deltaTime;
        }

        // Sine movement ignores hit pause. Sine enemies also fall through the chain below, where
        // no branch moves them.
        if (_enemyBehaviour == EnemyBehaviour.SineWave)
        {
            HandleSineAI();
        }

        // Despawn and dash movement run whatever the hit pause; only Charge and Danmaku wait for
        // the stun to expire.
        if (_enemyBehaviour == EnemyBehaviour.Despawn)
        {
            DespawnAI();
            
        }
        else if (_enemyBehaviour == EnemyBehaviour.MeilingDash)
        {
            HandleDashAI();
        }
        else if (_hitPauseRemaining <= 0f)
        {
            if (EnemyTemplate.ShouldHaltWhileFiring && _bulletPatternController.IsActive)
            {
                // If we have some flag set up that prevents us from moving until we shoot off some bullets, honour that. 
                // Don't move.
            }
            else
            {
                if (_enemyBehaviour == EnemyBehaviour.Charge)
                {
                    HandleChargeAI();
                }
                else if (_enemyBehaviour == EnemyBehaviour.Danmaku)
                {
                    HandleDanmakuAI();
                }
            }
        }

        // A DespawnTime of zero or less means the enemy never times out. Otherwise it switches to
        // fleeing once it has been alive that long, but only between patterns, so a volley is not
        // cut short.
        if (EnemyTemplate.DespawnTime > 0f && _aliveTime >= EnemyTemplate.DespawnTime)
        {
            if (!_bulletPatternController.IsActive)
            {
                _bulletPatternController.Stop();
                _enemyBehaviour = EnemyBehaviour.Despawn;
            }
        }
        
        // If the game is over, but we were spawned before that, despawn. Script controlled enemies
        // belong to no pool, so their script keeps them.
        if (LevelManager.Current.IsGameOver && !_bulletPatternController.IsActive && _enemyBehaviour != EnemyBehaviour.ScriptControlled)
        {
            _bulletPatternController.Stop();
            _enemyBehaviour = EnemyBehaviour.Despawn;
        }

        // The cell is refreshed after movement so spatial lookups see this frame's position.
        HandleGrid();
        HandleBodyCollision();
        HandleSpriteFlip();
        _bulletPatternController.Tick();
    }

    private void FixedUpdate()
    {
        // Knockback runs at the fixed rate. The whole pending force is added to the position, then
        // it decays by 10% per step and is zeroed at 0.1 or less. Example: a force of 2 applies 2,
        // 1.8, 1.62 and so on, about 19 units in total.
        if (EnemyTemplate.IgnoresAllKnockback)
            return;
        
        // Firing enemies with this flag throw away any knockback gathered so far instead of
        // storing it.
        if (EnemyTemplate.IgnoresKnockbackWhileFiring && _bulletPatternController.IsActive)
        {
            _knockbackForce = Vector2.zero;
            return;
        }
        
        var intendedPosition = (Vector2)transform.position + _knockbackForce;
        _knockbackForce *= 0.9f;  
        if (_knockbackForce.magnitude <= 0.1f)
        {
            _knockbackForce = Vector2.zero;
        }
        transform.position = intendedPosition;
    }

    private void HandleChargeAI()
    {
        // Heads straight at the player each frame at the frost-adjusted speed.
        var direction = (LevelManager.Current.PlayerPosition) - (Vector2)transform.position;
        direction.Normalize();
        var speed = GetSpeed();
        transform.Translate(direction * (speed * Time.deltaTime));
    }

    private void DespawnAI()
    {
        // Fly away from the player...
        var direction = (LevelManager.Current.PlayerPosition) - (Vector2)transform.position;
        direction.Normalize();
        // Reversed so the enemy flees directly away from the player.
        direction *= -1;
        var speed = GetSpeed();
        transform.Translate(direction * (speed * Time.deltaTime));
        
        // ... but if we leave the enemy's activation area, despawn.
        if (!LevelManager.Current.IsPointInActiveArea(transform.position, LevelManager.Current.EnemyActiveArea))
        {
            // Leaving the enemy active area ends the flight. Going through ReturnToPool also
            // raises the despawn hook for named enemies.
            ReturnToPool();
        }
    }

    private void HandleDanmakuAI()
    {
        var playerPosition = LevelManager.Current.PlayerPosition;
        float targetX;
        // Picks a resting spot IdealRestingRange away from the player, on the enemy's own side.
        // Example: player x 10, enemy x 3 and range 4 give a target x of 6.
        if (transform.position.x < playerPosition.x)
        {
            targetX = playerPosition.x - EnemyTemplate.IdealRestingRange;
        }
        else
        {
            targetX = playerPosition.x + EnemyTemplate.IdealRestingRange;
        }

        var destination = new Vector2(targetX, playerPosition.y);
        // With this flag the enemy holds y = 0 instead of matching the player's height.
        if (EnemyTemplate.GravitateToCentre)
            destination.y = 0;
        destination.x = targetX;
            
        // Adds a circular drift of radius 0.5 around the resting spot, one loop per 2π seconds
        // alive.
        destination.x += Mathf.Sin(_aliveTime) * 0.5f;
        destination.y += Mathf.Cos(_aliveTime) * 0.5f;

        var speed = GetSpeed();
        // Speed doubles while the enemy is more than half the resting range from its target
        // horizontally; with range 4, that means more than 2 units off. The red debug line spans
        // the two possible resting spots.
        if (Mathf.Abs(destination.x - transform.position.x) > EnemyTemplate.IdealRestingRange * 0.5f)
        {
            speed *= 2f;
            Debug.DrawLine(new Vector2(playerPosition.x - EnemyTemplate.IdealRestingRange + Mathf.Sin(_aliveTime) * 0.5f, playerPosition.y + Mathf.Cos(_aliveTime) * 0.5f), new Vector2(playerPosition.x + EnemyTemplate.IdealRestingRange + Mathf.Sin(_aliveTime) * 0.5f, playerPosition.y + Mathf.Cos(_aliveTime) * 0.5f), Color.red);
        }
        transform.position = Vector2.MoveTowards(transform.position, destination, speed * Time.deltaTime);
    }

    private float GetSpeed()
    {
        var outputSpeed = _speed;
        // FrostSlow acts as a multiplier here; a value of 0.5 would halve speed while frosty.
        if (EnemyDebuffs.IsFrosty)
            outputSpeed *= EnemyDebuffs.FrostSlow;
        return outputSpeed;
    }

    private void HandleSineAI()
    {
        // The five-second grace period lets an enemy that spawns outside the active area fly in
        // before the bounds check can remove it.
        if (_aliveTime > 5.0f && !LevelManager.Current.IsPointInActiveArea(transform.position, LevelManager.Current.EnemyActiveArea))
        {
            ReturnToPool();
            return;
        }
        
        var destination = Vector2.zero;
        // Horizontal travel is linear in the chosen direction. Height follows a sine of amplitude
        // 2.5 around the spawn height, so the path spans spawnY-2.5 to spawnY+2.5; the time offset
        // staggers enemies that share a wave.
        var displacement = GetSpeed() * Time.deltaTime * (_isSineTravellingRight ? 1f : -1f);
        destination.x = transform.position.x + displacement;
        destination.y = _spawnY + Mathf.Sin(_sineTimeOffset + _aliveTime) * 2.5f;
        transform.position = destination;
    }

    /// <summary>
    /// Earliest time another flip is allowed; flips are throttled to one per 0.25 seconds.
    /// </summary>
    private float _nextSpriteFlipTime = 0f;
    public void HandleSpriteFlip(bool forceUpdate = false)
    {
        // Without forceUpdate, only Charge and Danmaku enemies turn to face the player.
        if (!forceUpdate && _enemyBehaviour != EnemyBehaviour.Charge && _enemyBehaviour != EnemyBehaviour.Danmaku)
            return;

        if (Time.time < _nextSpriteFlipTime)
            return;

        var currentlyFlipped = _renderer.flipX;
        
        // flipX is set when the player is to the left of the enemy.
        var shouldFlip = LevelManager.Current.PlayerPosition.x < transform.position.x;
        if (currentlyFlipped != shouldFlip)
        {
            _renderer.flipX = shouldFlip;
            // Ugh, hack. I need to look less twitchy.
            _nextSpriteFlipTime = Time.time + 0.25f;
        }       
    }

    private void HandleBodyCollision()
    {
        var player = LevelManager.Current.Player;
        // A fatally hit enemy waiting out its hit pause no longer hurts the player.
        if (player == null || !IsAlive)
            return;

        // Circle overlap between the body radius and the player's collision radius; the player's
        // own TryTakeDamage decides the outcome.
        if (MathUtils.CircleInCircle(transform.position, _bodyColliisonRadius, player.transform.position, player.CollisionRadius))
        {
            player.TryTakeDamage();
        }
    }
    
    /// <summary>
    /// Allows the player's bullets to do damage to this enemy, and stun them in place.
    /// </summary>
    public bool TryTakeDamage(float damage, Vector2 attackerPosition, float stun)
    {
        // Returns false only for dead enemies. Templates that cannot take damage return true, so
        // the hit still counts as landed but deals no damage or stun.
        if (!IsAlive)
            return false;
        if (!EnemyTemplate.CanTakeDamage)
            return true;
        
        // Stun is applied before health so the death delay below uses the updated hit pause.
        AddHitStun(stun);
        
        _health -= damage;
        SoundManager.PlaySoundOnce(Game.Config.SfxEnemyDamage, 0.15f);
        // IsAlive turns false here, so death is scheduled once: later hits return early and the
        // body stops hurting the player.
        if (_health <= 0f)
        {
            IsAlive = false;
            _bulletPatternController.Stop();
            RunProfile.Current.StatisticsProfile.LogDefeat();
            var fatalHitDirection = ((Vector2)transform.position - attackerPosition).normalized;
            // Death waits for the remaining hit pause, letting the flash play out before drops
            // appear; leaving the field before then cancels it (see OnDisable).
            _deathSequence = DOTween.Sequence().SetDelay(_hitPauseRemaining).OnComplete(() => Die(fatalHitDirection));
        }
        
        return true;
    }

    public void OnBulletPatternFinished(bool charge)
    {
        if (_enemyBehaviour == EnemyBehaviour.Danmaku)
        {
            if (charge)
            {
                _enemyBehaviour = EnemyBehaviour.Charge;
                var repulsionEntity = GetComponent<RepulsionEntity>();
                if (repulsionEntity != null)
                {
                    repulsionEntity.CanBeRepulsed = true;
                    repulsionEntity.CanRepulseOthers = true;
                }
            }
        }
    }

    private void AddHitStun(float stun)
    {
        // Stun does not stack: a 0.3 stun with 0.5 remaining keeps 0.5.
        _hitPauseRemaining = Mathf.Max(_hitPauseRemaining, stun);
        PixelArtUtils.FlashSprite(_renderer, 1, _hitPauseRemaining, 0.2f);
    }

    /// <summary>
    /// Defeat this enemy.
    /// </summary>
    private void Die(Vector2 fatalHitDirection)
    {
        // Once the game is over, Die skips every reward, effect and the return to the pool.
        if (LevelManager.Current.IsGameOver)
            return;

        var spawnedPickupValue = RunProfile.Current.Difficulty.PickUpValue;
        // The difficulty's base pickup value is scaled by the global experience stat and rounded;
        // 2 times 1.3 gives 2.6, which rounds to 3.
        spawnedPickupValue = Mathf.RoundToInt(spawnedPickupValue * RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalExperience));
        ExperienceManager.Current.SpawnItem(transform.position, fatalHitDirection, _drops, spawnedPickupValue);
        // Templates that carry books drop boss books instead of the usual chance of gold.
        if (EnemyTemplate.Books > 0)
        {
            CurrencySpawnerManager.Current.SpawnBossBooks(transform.position, fatalHitDirection, EnemyTemplate.Books);
        }
        else
        {
            CurrencySpawnerManager.Current.ConsiderSpawningGold(transform.position, fatalHitDirection);
        }

        // The heal needs a screen-clearing enemy that spawns nothing on defeat, and a player who
        // owns the talent with that tag.
        if (EnemyTemplate.SpawnOnDefeat.Count == 0 && EnemyTemplate.NukeScreenOnDeath && PlayerProfile.Current.TalentProfile.HasTalentTag("healBoss"))
        {
            SoundManager.PlaySoundOnce(Game.Config.SfxHeal);
            RunProfile.Current.HealDamage();
        }

        // Pop up some visual effects.
        if (EnemyTemplate.NukeScreenOnDeath)
        {
            // Screen-clearing deaths use the larger particle effect and clear the screen; other
            // deaths may fire a revenge bullet instead.
            var deathParticles = ObjectPoolManager.GetPool(Game.Config.EnemyScreenClearParticles).Get<RepoolAfterDelay>();
            deathParticles.WakeFromPool(ObjectPoolManager.GetPool(Game.Config.EnemyScreenClearParticles));
            deathParticles.transform.position = transform.position;
            LevelManager.Current.ClearScreen();
        }
        else
        {
            var deathParticles = ObjectPoolManager.GetPool(Game.Config.EnemyPopParticles).Get<RepoolAfterDelay>();
            deathParticles.WakeFromPool(ObjectPoolManager.GetPool(Game.Config.EnemyPopParticles));
            deathParticles.transform.position = transform.position;
            
            if (EnemyTemplate.RevengeBulletsOnDeath)
            {
                FireSuicideBullets();
            }
        }

        // Track defeats for Steam stats.
        if (SteamAchievements.Instance != null)
        {
            // Stats and achievements are reported only when the achievements singleton exists.
            SteamAchievements.Instance.IncreaseStat("statOpponentDefeats");

            if (!string.IsNullOrEmpty(EnemyTemplate.StatisticOnDefeat))
                SteamAchievements.Instance.IncreaseStat(EnemyTemplate.StatisticOnDefeat);

            if (!string.IsNullOrEmpty(EnemyTemplate.AchievementOnDefeat))
                SteamAchievements.Instance.UnlockAchievement(EnemyTemplate.AchievementOnDefeat);
        }

        // A few post-hit checks.
        if (EnemyTemplate.EndGameIfDifficulty != null && EnemyTemplate.EndGameIfDifficulty.Contains(RunProfile.Current.Difficulty))
            LevelManager.Current.EndGameAndShowDialog(true, 5.0f);

        // A template's own pop sound replaces the shared death sound.
        if (EnemyTemplate.PopSound != null)
            SoundManager.PlaySoundOnce(EnemyTemplate.PopSound);
        else if (Game.Config.SfxEnemyDie != null)
            SoundManager.PlaySoundOnce(Game.Config.SfxEnemyDie, 0.6f);

        // Spawn any enemies on defeat... apply recursively.
        if (EnemyTemplate.SpawnOnDefeat != null)
        {
            // Each child is a full enemy built through Spawn, so its own death can spawn more in
            // turn.
            foreach (var spawnOnDefeat in EnemyTemplate.SpawnOnDefeat)
            {
                Spawn(spawnOnDefeat);
            }
        }
       
        if (!string.IsNullOrEmpty(EnemyTemplate.KillOthersByNameOnDeath))
        {
            Debug.Log($"Clearing up {EnemyTemplate.KillOthersByNameOnDeath}'s!");
            // Copied to a list because returning an enemy to its pool removes it from
            // AllActiveEnemies during the loop.
            var all = LevelManager.AllActiveEnemies.ToList();
            for (var i = 0; i < all.Count; i++)
            {
                var enemy = all[i];
                if(enemy == this)
                    continue;
                
                // Matches other enemies whose templates share the same KillOthersByNameOnDeath
                // string.
                if (enemy.EnemyTemplate.KillOthersByNameOnDeath == EnemyTemplate.KillOthersByNameOnDeath)
                {
                    var deathParticles = ObjectPoolManager.GetPool(Game.Config.EnemyScreenClearParticles).Get<RepoolAfterDelay>();
                    deathParticles.WakeFromPool(ObjectPoolManager.GetPool(Game.Config.EnemyScreenClearParticles));
                    deathParticles.transform.position = enemy.transform.position;
                    enemy.ReturnToPool();
                }
            }
        }
        // Returned last so the position and template stay valid for every step above.
        ReturnToPool();
    }

    private void Spawn(EnemyTemplate template)
    {
        // A prefab is picked at random from the template. The child lands within
        // SpawnOnDefeatDistance of this enemy, with a health modifier of 1 and drops enabled.
        var pool = ObjectPoolManager.GetPool(template.Prefabs.RandomElement());
        var point = (Vector2)transform.position;
        point += UnityEngine.Random.insideUnitCircle * template.SpawnOnDefeatDistance;
        var enemy = pool.Get<Enemy>();
        // Position is set before Setup because Setup records the spawn height used by sine
        // movement.
        enemy.transform.position = point;
        enemy.Setup(template, 1.0f, true);
        enemy.WakeFromPool(pool);
    }
    
    public void TryTakeKnockback(Vector2 direction, float force, bool forceBulletDirection = false)
    {
        // When the player's flag is set, the push points straight away from the player instead of
        // along the given direction, unless forceBulletDirection is true.
        if (LevelManager.Current.Player.KnockbackDirectionIsFromPatchy && !forceBulletDirection)
        {
            var patchyPos = LevelManager.Current.PlayerPosition;
            direction = ((Vector2) transform.position - patchyPos).normalized;
        }

        // Example with normal knockback: force 4 adds 2 on the first hit. The modifier then drops
        // to 0.7, so the next equal hit adds 1.4, then 0.98, bottoming out at 0.1 of the base.
        var knockbackMultiplier = EnemyTemplate.ReducedKnockback ? 0.05f : 0.5f;
        knockbackMultiplier *= _knockbackModifier;
        _knockbackForce += direction * force * knockbackMultiplier;
        _knockbackModifier = Mathf.Max(0.1f, _knockbackModifier * 0.7f);
    }

    private void FireSuicideBullets()
    {
        var steps = new float[]
        {
            1
        };
        
        if (!RunProfile.Current.Difficulty.FireSuicideBullets)
            return;

        var pool = ObjectPoolManager.GetPool(Game.Config.EnemyBullet);
        var bullet = pool.Get<EnemyBullet>();
        // Aimed once, at the player's position at the moment of death.
        var direction = (LevelManager.Current.PlayerPosition - (Vector2)transform.position).normalized;
        for (var i = 0; i < steps.Length; i++)
        {
            bullet.transform.position = transform.position;
            var pulse = new BulletPatternPulse(0 * steps[i], 5 * steps[i], 3);
            bullet.Populate(pool, direction, pulse, Game.Config.SuicideBulletTemplate);
        }
        
        if(Game.Config.SfxEnemyShot)
            SoundManager.PlaySoundOnce(Game.Config.SfxEnemyShot);
    }

    private void OnEnable()
    {
        // Registration in the active list and grid here is paired with removal in OnDisable.
        LevelManager.AllActiveEnemies.Add(this);
        HandleGrid();
    }

    private void OnDisable()
    {
        // Cancelling the delayed death means an enemy removed during its hit pause never pays out
        // its rewards.
        _deathSequence.Kill();
        if (CurrentCell != null)
        {
            CurrentCell.Enemies.Remove(this);
            CurrentCell = null;
        }
        LevelManager.AllActiveEnemies.Remove(this);
    }

    public void HandleGrid()
    {
        // Cell membership changes only when the enemy crosses into another cell; a null cell
        // leaves it in no cell.
        var cell = GridPartition.GetCellFromWorld(transform.position);
        if (cell == CurrentCell)
        {
            return;
        }
        if (CurrentCell != null)
            CurrentCell.Enemies.Remove(this);
        CurrentCell = cell;
        if (CurrentCell != null)
            cell.Enemies.Add(this);
    }

    /// <summary>
    /// Dash state used only by the MeilingDash behaviour.
    /// </summary>
    private float _dashTime = 0;
    private Vector2 _dashDirection;

    public void HackyMeilingTrigger()
    {
        _enemyBehaviour = EnemyBehaviour.MeilingDash;
        // The direction is fixed at trigger time, so the enemy does not steer toward the player
        // mid-dash.
        _dashDirection = (LevelManager.Current.PlayerPosition - (Vector2)transform.position).normalized;
        _dashTime = 0;
    }
    
    public void HackyRumiaTrigger(bool rumiaCanHomeTowards)
    {
        CanHomeTowards = rumiaCanHomeTowards;
    }

    private void HandleDashAI()
    {
        _dashTime += Time.deltaTime;
        
        // Timeline: a 0.25 s wind-up standing still, a dash until 1.5 s, a rest until 1.75 s, then
        // back to Danmaku. At 30 units per second the dash covers about 37.5 units.
        if (_dashTime > 0.25f && _dashTime <= 1.5f)
        {
            float speed = 30;
            if (EnemyDebuffs.IsFrosty)
            {
                // Frost uses its own formula here: with FrostSlow 0.5 the dash speed is 25 instead
                // of 30.
                speed = 20 + 10f * EnemyDebuffs.FrostSlow;
            }

            var displacement = _dashDirection * speed * Time.deltaTime;
            var destination = (Vector2)transform.position + displacement;
            transform.position = destination;
        }

        if (_dashTime > 1.75f)
        {
            _enemyBehaviour = EnemyBehaviour.Danmaku;
        }
    }
}
