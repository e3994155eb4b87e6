/*
 * Moves a pooled projectile, collides it with nearby enemies and returns it to its pool when it
 * expires, leaves the play area or runs out of pierces and bounces. PopulatePlayerBullet reads the
 * chip's stats and then PopulateCommon resets per-shot state. Both must run before the first
 * Update or FixedUpdate, since those dereference _template and _chip. FixedUpdate shapes _velocity
 * with deceleration, acceleration and gravity, while Update moves the bullet, handles vertical
 * bounces, homing and lifetime. HandleCollisionVsEnemies reads enemies from GridPartition cells
 * and reports each landed hit to the PlayerAbilityBullet through OnHit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Selrelia.ObjectPooling;
using DG.Tweening;

public class Bullet : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _renderer;
    [SerializeField] private ParticleSystem _mainParticles;

    /// <summary>
    /// Pool that CleanUpAndPool hands this instance back to.
    /// </summary>
    private ObjectPool _owningPool;
    private BulletTemplate _template;
    /// <summary>
    /// Set during a non-instant CleanUpAndPool; Update does nothing for the second before the
    /// bullet is returned.
    /// </summary>
    private bool _isDespawning;
    
    private Chip _chip;
    private PlayerAbilityBullet _playerAbility;

    private float _size;

    /// <summary>
    /// Kept so accelerating bullets keep building speed along the launch direction even after
    /// homing or bouncing has turned _velocity.
    /// </summary>
    private Vector2 _startingDirection;
    private Vector2 _velocity;

    /// <summary>
    /// Seconds left, counted down in Update only while positive. A value of 0 or less never expires
    /// the bullet, and then _timeAlive never advances, so hang-time conditions in FixedUpdate never
    /// pass.
    /// </summary>
    private float _lifeTime;
    private float _timeAlive;

    private int _piercing;
    private int _bounces;

    private float _damage;

    private Enemy _homingTarget;
    /// <summary>
    /// While positive, Update returns early, so the bullet neither moves nor ages during a hit
    /// pause.
    /// </summary>
    private float _hitPauseRemaining;
    /// <summary>
    /// Countdown to the next clearing of _hitTargets for damage-zone bullets.
    /// </summary>
    private float _resetTargetsCooldown;
    
    public Team Team { get; private set; }

    public void PopulatePlayerBullet(ObjectPool objectPool, BulletTemplate bulletTemplate, Chip chip, PlayerAbilityBullet ability, Vector2 direction)
    {
        _chip = chip;
        _lifeTime = _chip.GetStat(Statistic.Lifetime);
        _playerAbility = ability;

        // Fractional stats round up, so 1.2 pierces becomes 2.
        _piercing = Mathf.CeilToInt(chip.GetStat(Statistic.Piercing));
        _bounces = Mathf.CeilToInt(chip.GetStat(Statistic.Bounces));

        _size = _chip.GetStat(Statistic.EffectSize);
        _damage = _chip.GetStat(Statistic.Damage);

        // Above half stamina the damage is scaled by the healthy-damage global stat and rounded,
        // e.g. 10 × 1.5 = 15.
        if (LevelManager.Current.Player.StaminaPercent > 0.5f)
        {
            _damage = Mathf.RoundToInt(_damage * RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalHealthyDamage));
        }

        // EffectSize acts as a diameter: the same value scales the sprite, and half of it is the
        // collision radius and the bounds margin.
        transform.localScale = Vector3.one * _size;

        Team = Team.Player;
        PopulateCommon(objectPool, bulletTemplate, direction);
    }

    private void PopulateCommon(ObjectPool objectPool, BulletTemplate bulletTemplate, Vector2 direction)
    {
        gameObject.SetActive(true);

        _owningPool = objectPool;
        _template = bulletTemplate;

        if (_renderer != null && bulletTemplate.Sprite != null)
        {
            _renderer.sprite = bulletTemplate.Sprite;
        }

        _startingDirection = direction;
        // Velocity is direction times ProjectileSpeed; accelerating bullets instead start at rest
        // and FixedUpdate builds them up to that speed.
        _velocity = direction * _chip.GetStat(Statistic.ProjectileSpeed);
        if (_template.Accelerating)
        {
            _velocity = Vector2.zero;
        }

        _hitPauseRemaining = 0f;
        // Pooled instances keep their lists between uses, so hits from a previous shot must be
        // forgotten here.
        _hitTargets.Clear();
        _homingTarget = null;

        _timeAlive = 0f;

        _isDespawning = false;

        if (_mainParticles != null)
        {
            _mainParticles.Play();
        }

        if (_template.DamageZone)
        {
            _resetTargetsCooldown = _template.DamageZoneResetTime;
        }
    }

    /// <summary>
    /// Each effect waits until _timeAlive reaches AccelerateHangTime. Decelerating lerps 15% toward
    /// zero per fixed step, so after 10 steps about 0.85^10 ≈ 0.2 of the speed remains.
    /// Accelerating adds ProjectileSpeed per second along the launch direction and clamps at that
    /// speed. Gravity removes 75 units per second from vertical speed.
    /// </summary>
    public void FixedUpdate()
    {
        if (_template.Decelerating && _timeAlive >= _template.AccelerateHangTime)
        {
            _velocity = Vector2.Lerp(_velocity, Vector2.zero, 0.15f);
        }

        if (_template.Accelerating && _timeAlive >= _template.AccelerateHangTime)
        {
            var maxSpeed = _chip.GetStat(Statistic.ProjectileSpeed);
            _velocity += _startingDirection * maxSpeed * Time.fixedDeltaTime;
            _velocity = Vector2.ClampMagnitude(_velocity, maxSpeed);
        }

        if (_template.UseGravity && _timeAlive >= _template.AccelerateHangTime)
        {
            _velocity.y -= 75f * Time.fixedDeltaTime;
        }
    }

    public void Update()
    {
        if (_isDespawning)
        {
            return;
        }        

        // Damage zones clear their hit list every DamageZoneResetTime seconds so the same enemies
        // can be hit again; adding the period rather than setting it keeps frame overshoot from
        // drifting the timing.
        if (_template.DamageZone && _resetTargetsCooldown > 0f)
        {
            _resetTargetsCooldown -= Time.deltaTime;
            if (_resetTargetsCooldown <= 0f)
            {
                _hitTargets.Clear();
                _resetTargetsCooldown += _template.DamageZoneResetTime;
            }
        }

        if (_hitPauseRemaining > 0f)
        {
            _hitPauseRemaining -= Time.deltaTime;
            if (_hitPauseRemaining > 0f)
            {
                return;
            }
        }

        if (_lifeTime > 0f)
        {
            _lifeTime -= Time.deltaTime;
            _timeAlive += Time.deltaTime;

            if (_lifeTime <= 0f)
            {
                CleanUpAndPool(false);
                return;
            }
        }

        // The candidate position is computed first so the bounds checks below can bounce or
        // despawn before it is applied.
        Vector3 updatedPosition = transform.position + (Vector3)_velocity * Time.deltaTime;

        // Only non-homing bullets with bounces left reflect off the vertical bounds. Gravity
        // bullets reflect only once their current y is below 0, and keep 65% of vertical speed,
        // e.g. -20 becomes 13. Clearing _hitTargets lets a bounced bullet hit the same enemies
        // again.
        if (_bounces > 0 && !_template.Homing && !LevelManager.Current.IsPointInBoundsY(updatedPosition, _size * 0.5f))
        {
            if (!_template.UseGravity || transform.position.y < 0f)
            {
                _bounces--;
                if(_template.UseGravity)
                {
                    _velocity.y *= -0.65f;
                }
                else
                {
                    _velocity.y *= -1;
                }
                updatedPosition = LevelManager.Current.ConstrainPointInBoundsY(updatedPosition, _size * 0.5f);
                _hitTargets.Clear();
            }
        }
        else if (!_template.Homing && !LevelManager.Current.IsPointInActiveArea(updatedPosition, LevelManager.Current.BulletActiveArea))
        {
            if (!_template.UseGravity || transform.position.y < 0f)
            {
                CleanUpAndPool(false);
                return;
            }
        }

        // Up to five random picks look for a target that can be homed on, so the target can stay
        // null. Steering turns the direction by at most 3.5 radians per second and keeps the
        // speed; the new velocity first affects next frame's movement.
        if (_template.Homing)
        {
            if (_homingTarget == null || !_homingTarget.CanHomeTowards)
            {
                if (LevelManager.AllActiveEnemies.Count > 0)
                {
                    for (int attempt = 0; attempt < 5; attempt++)
                    {
                        var enemy = LevelManager.AllActiveEnemies.RandomElement();
                        if (enemy.CanHomeTowards)
                        {
                            _homingTarget = enemy;
                            break;
                        }
                    }
                }
            }

            if (_homingTarget != null)
            {
                var magnitude = _velocity.magnitude;
                var direction = _velocity.normalized;
                var targetDirection = (_homingTarget.transform.position - transform.position).normalized;

                _velocity = Vector3.RotateTowards(direction, targetDirection, 3.5f * Time.deltaTime, 0f) * magnitude;
            }
        }

        if (_template.RotateTowardsFacingOnUpdate)
        {
            // Atan2 gives the angle from the +x axis, so a velocity of (0, 1) faces 90 degrees.
            var direction = _velocity.normalized;
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }

        transform.position = updatedPosition;

        if (Team == Team.Player)
        {
            HandleCollisionVsEnemies(updatedPosition);
        }

        transform.position = updatedPosition;
    }

    /// <summary>
    /// Enemies already damaged by this bullet; a listed enemy is skipped until a bounce, a
    /// damage-zone reset or the next shot clears the list.
    /// </summary>
    private List<Transform> _hitTargets = new();
    private List<Enemy> _potentialEnemies = new();

    /// <summary>
    /// Gathers enemies from the 3×3 block of cells around the position; a point outside the grid
    /// yields no cell and no collisions. Sorting by horizontal distance makes the closest enemies
    /// in x take hits first, which decides who is hit before pierces run out.
    /// </summary>
    private void HandleCollisionVsEnemies(Vector2 position)
    {
        var gridCell = GridPartition.GetCellFromWorld(position);
        if (gridCell == null)
        {
            return;
        }

        _potentialEnemies.Clear();
        foreach (var cell in gridCell.NeighboursAndSelf)
        {
            _potentialEnemies.AddRange(cell.Enemies);
        }

        if (_potentialEnemies.Count > 1) 
        {
            _potentialEnemies = _potentialEnemies.OrderBy(x => Mathf.Abs(transform.position.x - x.transform.position.x)).ToList();
        }

        foreach (var enemy in _potentialEnemies)
        {
            if (MathUtils.CircleInCircle(enemy.transform.position, enemy.BulletCollisionRadius, position, _size * 0.5f) && !_hitTargets.Contains(enemy.transform))
            {
                // Crits multiply the rounded damage and truncate, e.g. 7 × 1.5 = 10.5 becomes 10;
                // the poison multiplier is applied after and rounded.
                bool landedCrit = (UnityEngine.Random.Range(0f, 1f) < _chip.GetStat(Statistic.CritChance));
                int damage = Mathf.RoundToInt(_damage);
                if (landedCrit)
                {
                    damage = (int)(damage * _chip.GetStat(Statistic.CritBonus));
                }

                if (enemy.EnemyDebuffs != null && enemy.EnemyDebuffs.IsPoisoned)
                {
                    damage = Mathf.RoundToInt(damage * RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalPoisonPunisher));
                }

                // Damage zones use a shorter pause, 0.075 s against 0.1 s, both for the enemy and
                // for this bullet's own pause.
                var bonusHitPause = _template.DamageZone ? 0.075f : 0.1f;
                // A refused hit does not add the enemy to _hitTargets, so it can be tried again
                // next frame.
                if (enemy.TryTakeDamage(damage, position, bonusHitPause))
                {
                    var direction = _velocity.normalized;
                    // The direction's vertical part is replaced by -1, e.g. (1, 0) becomes about
                    // (0.707, -0.707).
                    if (_template.AlwaysKnockbackDownwards)
                    {
                        enemy.TryTakeKnockback(new Vector2(direction.x, -1f).normalized, _chip.GetStat(Statistic.Knockback), true);
                    }
                    else
                    {
                        enemy.TryTakeKnockback(direction, _chip.GetStat(Statistic.Knockback), false);
                    }

                    Vector2 impactPoint = (position + (Vector2)enemy.transform.position) / 2f;
                    int roundedDamage = Mathf.RoundToInt(damage);
                    _playerAbility.OnHit(roundedDamage, landedCrit, enemy, impactPoint);

                    _homingTarget = null;
                    // Each landed hit retargets homing and cuts damage by 10%, e.g. 20, 18, 16.2
                    // for successive hits.
                    _damage *= 0.9f;

                    _hitTargets.Add(enemy.transform);
                    _hitPauseRemaining = Mathf.Max(_hitPauseRemaining, bonusHitPause);

                    // With Sweep, a kill does not consume a pierce or bounce; damage zones never
                    // consume them. Otherwise a pierce goes first, then a bounce, then the bullet
                    // despawns and stops checking the remaining enemies.
                    if (!_chip.WeaponEffects.Contains(WeaponEffect.Sweep) || enemy.IsAlive)
                    {
                        if (!_template.DamageZone)
                        {
                            if (_piercing > 0)
                            {
                                _piercing--;
                            }
                            else if (_bounces > 0)
                            {
                                _bounces--;
                                Bounce();
                            }
                            else
                            {
                                CleanUpAndPool(false);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reverses velocity, adds a random offset of up to 0.5 and restores the original speed, so
    /// slow bullets scatter more. Gravity bullets keep only a quarter of their vertical speed.
    /// </summary>
    private void Bounce()
    {
        var speed = _velocity.magnitude;
        _velocity *= -Vector2.one;
        _velocity += UnityEngine.Random.insideUnitCircle * 0.5f;
        _velocity = _velocity.normalized * speed;

        if (_template.UseGravity)
        {
            _velocity.y *= 0.25f;
        }
    }

    /// <summary>
    /// Instant returns, or bullets without particles, go back to the pool at once. Otherwise the
    /// bullet stops emitting, shrinks over 0.1 s and is returned after 1 s, letting emitted
    /// particles play out.
    /// </summary>
    public void CleanUpAndPool(bool instant = true)
    {
        if (instant || _mainParticles == null)
        {
            _owningPool.Return(this);
        }
        else
        {
            _isDespawning = true;
            _mainParticles.Stop();
            transform.DOScale(0f, 0.1f);

            DOTween.Sequence().SetDelay(1f).OnComplete(() =>
            {
                _owningPool.Return(this);
            });
        }
    }
}
