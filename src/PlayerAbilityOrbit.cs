/*
 * Spawns a ring of pooled particle projectiles that circle the player and damage the enemies they
 * overlap. ActivateAbility creates one PlayerAbilityOrbitProjectile per Bullets stat, or in
 * continuous mode refreshes the live ones; Update then moves each projectile along its orbit,
 * calls TryDealDamage, and returns it to the pool once its cleanup time runs out. Each projectile
 * passes through three phases: orbiting while LifeTime is positive, a stopped emitter for the
 * following second, then removal from _projectiles. _cooldown gates PlayerInput and raises
 * OnAbilityReady when it expires.
 */
using System.Collections.Generic;
using System.Linq;
using Selrelia.ObjectPooling;
using UnityEngine;

/// <summary>
/// State for one orbiting projectile: Direction is its unit offset from the player, Step its
/// angular speed in radians per second, and HitTargets the enemies it has damaged since it was
/// spawned or refreshed.
/// </summary>
public class PlayerAbilityOrbitProjectile
{
    public ParticleSystem Particles;
    public float LifeTime;
    public float CleanUpTime;
    public Vector2 Direction;
    public float Step;
    public List<Enemy> HitTargets = new List<Enemy>();
}
public class PlayerAbilityOrbit : PlayerAbility
{
    [Header("Gameplay")]
    [SerializeField, Tooltip("If true, when despawning we check player input and - if true, keep the existing projectiles alive instead of spawning new ones")] private bool _isContinuous;
    [SerializeField] private float _orbitStartingAngle;
    [SerializeField] private float _orbitSpacingAngle;
    [SerializeField] private float _orbitDistance;
    [SerializeField] private ParticleSystem _projectilePrefab;
    List<PlayerAbilityOrbitProjectile> _projectiles = new List<PlayerAbilityOrbitProjectile>();
    ObjectPool _projectilePool;
    float _cooldown;
    float _cooldownMax;

    private void Awake()
    {
        ObjectPoolManager.Prewarm(_projectilePrefab, 5);
        _projectilePool = ObjectPoolManager.GetPool(_projectilePrefab);
    }
    
    private void Update()
    {
        foreach (PlayerAbilityOrbitProjectile projectile in _projectiles)
        {
            UpdateProjectile(projectile);
        }

        // Projectiles returned to the pool this frame have a CleanUpTime below zero, so this
        // filter drops exactly those and each one is returned only once.
        _projectiles = _projectiles.Where(x => x.CleanUpTime >= 0).ToList();

        if (_cooldown < 0)
        {
            _cooldown = 0;
        }
        else if (_cooldown > 0)
        {
            _cooldown -= Time.deltaTime;
            if (_cooldown <= 0)
            {
                OnAbilityReady?.Invoke(ChipTemplate);
            }
        }
    }

    private void UpdateProjectile(PlayerAbilityOrbitProjectile p)
    {
        p.CleanUpTime -= Time.deltaTime;
        if (p.CleanUpTime < 0)
        {
            _projectilePool.Return(p.Particles);
        }
        else
        {
            // A negative LifeTime means the emitter has already been stopped and the projectile is
            // waiting out its cleanup second.
            if (p.LifeTime < 0)
            {
                //Do nothing
                return;
            }
            p.LifeTime -= Time.deltaTime;

            if (p.LifeTime <= 0)
            {
                p.Particles.Stop();
                return;
            }
            
            p.Direction = MathUtils.RotateVector2(p.Direction, p.Step * Time.deltaTime);
            // The position is rebuilt from the player's current position every frame, so the ring
            // follows the player at _orbitDistance.
            p.Particles.transform.position = (Vector2)transform.position + p.Direction * _orbitDistance;
            
            TryDealDamage(p);
        }
    }

    public override bool PlayerInput()
    {
        if (ChipTemplate.ChipType != ChipType.Trigger)
        {
            return false;
        }
        if (_cooldown <= 0)
        {
            // Stamina is paid here, so direct calls to ActivateAbility cost none.
            PlayerController.StaminaAdjust(-Chip.GetStat(Statistic.StaminaCost));
            ActivateAbility(transform.position);
            return true;
        }
        return false;
    }

    public override float GetRemainingCooldownPercent()
    {
        if (_cooldownMax == 0)
        {
            return 0;
        }
        return _cooldown / _cooldownMax;
    }

    public override void ActivateAbility(Vector2 activationPoint)
    {
        // Continuous mode refreshes the live projectiles instead of adding more; clearing
        // HitTargets lets each enemy be hit again after a refresh.
        if (_isContinuous && _projectiles.Count > 0)
        {
            foreach (var existingProjectile in _projectiles)
            {
                existingProjectile.LifeTime = Chip.GetStat(Statistic.Lifetime) + 0.1f;
                existingProjectile.CleanUpTime = existingProjectile.LifeTime + 1;
                existingProjectile.Particles.Play();
                existingProjectile.HitTargets.Clear();
            }
        }
        else
        {
            float bullets = Chip.GetStat(Statistic.Bullets);
            Vector2 direction = MathUtils.RotateVector2(Vector3.right, _orbitStartingAngle * Mathf.Deg2Rad);
            float orbitSpacing = _orbitSpacingAngle * Mathf.Deg2Rad;
            // ProjectileSpeed maps to 25 degrees per second per point and is negative before
            // mirroring, so a speed of 4 gives -100 degrees per second.
            float movementPerSecond = Chip.GetStat(Statistic.ProjectileSpeed) * -25 * Mathf.Deg2Rad;

            // With a facing x of -1, the start direction, the spacing and the spin are all
            // mirrored.
            direction.x *= LevelManager.Current.Player.FacingDirection.x;
            orbitSpacing *= LevelManager.Current.Player.FacingDirection.x;
            movementPerSecond *= LevelManager.Current.Player.FacingDirection.x;

            for (int i = 0; i < bullets; i++)
            {
                PlayerAbilityOrbitProjectile orbitProjectile = new PlayerAbilityOrbitProjectile();
                orbitProjectile.Particles = _projectilePool.Get<ParticleSystem>();
                orbitProjectile.Particles.transform.localScale = Vector3.one * Chip.GetStat(Statistic.EffectSize);
                orbitProjectile.Particles.gameObject.SetActive(true);
                // CleanUpTime allows one second after the emitter stops before the particles go
                // back to the pool.
                orbitProjectile.LifeTime = Chip.GetStat(Statistic.Lifetime) + (_isContinuous ? 0.1f : 0f);
                orbitProjectile.CleanUpTime = orbitProjectile.LifeTime + 1;
                orbitProjectile.Direction = direction;
                orbitProjectile.Step = movementPerSecond;
                _projectiles.Add(orbitProjectile);
            
                // Each projectile sits _orbitSpacingAngle further round than the last, so 3
                // bullets at 120 degrees form an even ring.
                direction = MathUtils.RotateVector2(direction, orbitSpacing);
            }
            
            if (Game.Config.SfxPlayerShot != null)
            {
                SoundManager.PlaySoundOnce(Game.Config.SfxPlayerShot);
            }
        }

        // The cooldown is charged even on a refresh, and FireRate 2 adds 0.5 seconds.
        _cooldownMax = 1f / Chip.GetStat(Statistic.FireRate);
        _cooldown += _cooldownMax;
        OnAbilityActivate?.Invoke(ChipTemplate);
    }

    public void TryDealDamage(PlayerAbilityOrbitProjectile projectile)
    {
        // Runs every frame for each orbiting projectile; HitTargets limits each enemy to one
        // successful hit per projectile until the next refresh.
        int damage = Mathf.RoundToInt(Chip.GetStat(Statistic.Damage));
        Vector2 explosionCenter = projectile.Particles.transform.position;
        float radius = Chip.GetStat(Statistic.EffectSize);
        float knockback = Chip.GetStat(Statistic.Knockback);

        float dewTickCooldown = 0.1f;

        // Above half stamina, the base damage is scaled by the global healthy-damage stat before
        // crits are applied.
        if (LevelManager.Current.Player.StaminaPercent > 0.5f)
        {
            damage = Mathf.RoundToInt(damage * RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalHealthyDamage));
        }
        
        foreach (var enemy in LevelManager.AllActiveEnemies)
        {
            // The overlap radius is half of EffectSize, the same radius the gizmo draws.
            if (projectile.HitTargets.Contains(enemy) == false &&
                MathUtils.CircleInCircle(enemy.transform.position, enemy.BulletCollisionRadius, explosionCenter, radius * 0.5f))
            {
                //Deal damage                    
                int triggerDamage = damage;
                bool isCritical = Random.Range(0f, 1f) < Chip.GetStat(Statistic.CritChance);
                if (isCritical)
                {
                    // Crit damage is truncated by the cast, while the other multipliers are
                    // rounded.
                    triggerDamage = (int)(triggerDamage * Chip.GetStat(Statistic.CritBonus));
                }

                if (enemy.EnemyDebuffs.IsPoisoned)
                {
                    triggerDamage = Mathf.RoundToInt(triggerDamage * RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalPoisonPunisher));
                }

                // The hit is recorded only when TryTakeDamage reports success, so a rejected hit
                // is tried again on later frames.
                bool hit = enemy.TryTakeDamage(triggerDamage, explosionCenter, dewTickCooldown);
                if (hit)
                {
                    //Apply knockback away from explosion radius
                    Vector2 knockbackDirection = ((Vector2)enemy.transform.position - explosionCenter).normalized;
                    enemy.TryTakeKnockback(knockbackDirection, knockback);
                    
                    Vector2 midPosition = (explosionCenter + (Vector2)enemy.transform.position) / 2f;
                    OnHit(Mathf.RoundToInt(triggerDamage), isCritical, enemy, midPosition);

                    //Keep track of units hit
                    projectile.HitTargets.Add(enemy);
                }
            }
        }
        
    }
    
    private void OnDrawGizmos()
    {
        if (ChipTemplate == null)
        {
            return;
        }

        foreach (PlayerAbilityOrbitProjectile projectile in _projectiles)
        {
            // Stopped projectiles are skipped, so only orbiting ones are drawn.
            if (projectile.LifeTime < 0)
            {
                continue;
            }
            Vector3 explosionCenter = projectile.Particles.transform.position;
        
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(explosionCenter, Chip.GetStat(Statistic.EffectSize) * 0.5f);
        }        
    }
}
