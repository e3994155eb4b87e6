/*
 * Fires a chip-driven volley of pooled bullets. Input or an external activation point leads to
 * SpawnBullets, which picks a direction for each bullet, fans the bullets across an angle, and
 * queues each spawn on a DOTween sequence spaced by DelayBetweenBullets. Two timers are shared:
 * _cooldown gates PlayerInput for Trigger chips and is lengthened by the volley's duration, while
 * _activateCooldown blocks any activation for half a second. Update counts both down and raises
 * OnAbilityReady when the input cooldown expires.
 */
using System;
using System.Linq;
using Selrelia.ObjectPooling;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerAbilityBullet : PlayerAbility
{
    /// <summary>
    /// Per-ability tuning set in the inspector; angles are in degrees, and DistanceOffsetMin and
    /// DistanceOffsetMax bound the random spawn distance from the origin.
    /// </summary>
    [Serializable]
    public class ShotSettings
    {
        [Header("Shot Settings")]
        public BulletTemplate BulletTemplate;
        public float DistanceOffsetMin = 1.8f;
        public float DistanceOffsetMax = 1.8f;
        /// <summary>
        /// Full width of the random jitter: each bullet is turned by a value in ±AngleRandomness/2
        /// degrees, so 10 gives ±5.
        /// </summary>
        public float AngleRandomness = 10.0f;
        [Space]
        public float DelayBetweenBullets;
        /// <summary>
        /// Spread value in degrees; SpawnBullets turns it into per-bullet offsets in one of two
        /// ways, depending on SpreadAcrossAngle.
        /// </summary>
        public float Angle;
        public bool SpreadAcrossAngle;
        public bool ReaimEachBullet;
        [Space]
        public bool CompletelyRandomSpawnPosition;
        [Space]
        public bool RandomiseFirstShot;
    }

    private Sequence FiringSequence;

    [Header("Arts")]
    [SerializeField] private ParticleSystem _muzzle;

    [Header("Gameplay")]
    [SerializeField] private ShotSettings _shotSettings;
    [SerializeField] private PlayerAttackTargetting _targetting;
    [SerializeField] private bool _originIsPassedImpactLocation;
    /// <summary>
    /// Seconds until PlayerInput may fire again; Update only counts it down for Trigger chips.
    /// </summary>
    private float _cooldown;
    /// <summary>
    /// Seconds during which ActivateAbility ignores calls; it is reset to TriggerCooldown on each
    /// successful activation and counted down for every chip type.
    /// </summary>
    private float _activateCooldown;
    /// <summary>
    /// Length of the last input cooldown, used as the divisor in GetRemainingCooldownPercent.
    /// </summary>
    private float _cooldownMax;
    private const float TriggerCooldown = 0.5f;

    /// <summary>
    /// A negative _cooldown is clamped back to zero one frame after it expires, so the countdown
    /// branch and OnAbilityReady run once per expiry.
    /// </summary>
    private void Update()
    {
        if (_activateCooldown > 0)
        {
            _activateCooldown -= Time.deltaTime;
        }
        if (ChipTemplate.ChipType != ChipType.Trigger)
        {
            return;
        }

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

    private void OnDestroy()
    {
        FiringSequence.Kill();
    }

    public override bool PlayerInput()
    {
        if (ChipTemplate.ChipType != ChipType.Trigger)
        {
            return false;
        }
        if (_cooldown <= 0)
        {
            // FireRate is shots per second, so a rate of 2 gives a 0.5 second cooldown; adding
            // instead of assigning folds in the small negative overshoot left by the last frame.
            _cooldownMax = 1f / Chip.GetStat(Statistic.FireRate);
            _cooldown += _cooldownMax;
            ActivateAbility(transform.position);
            return true;
        }
        return false;
    }

    public override float GetRemainingCooldownPercent()
    {
        // Trigger chips report the short activation lock instead of _cooldown, so 0.25 seconds
        // left gives 0.5.
        if (ChipTemplate.ChipType == ChipType.Trigger)
        {
            if (_activateCooldown <= 0)
            {
                return 0;
            }
            else
            {
                return _activateCooldown / TriggerCooldown;
            }
        }
        if (_cooldownMax == 0)
        {
            return 0;
        }
        return _cooldown / _cooldownMax;
    }

    public override void ActivateAbility(Vector2 activationPoint)
    {
        // While the lock is active nothing fires; otherwise the volley starts at activationPoint
        // only when _originIsPassedImpactLocation is set, and at this object's position otherwise.
        if (_activateCooldown <= 0)
        {
            _activateCooldown = TriggerCooldown;
            if (_originIsPassedImpactLocation)
            {
                SpawnBullets(activationPoint);
            }
            else
            {
                SpawnBullets(transform.position);
            }

            OnAbilityActivate?.Invoke(ChipTemplate);
        }
    }

    private void SpawnBullets(Vector2 origin)
    {
        if (_shotSettings == null)
        {
            return;
        }

        if (_muzzle != null)
        {
            _muzzle.Play();
        }

        // Stamina is paid once per volley, before any bullet spawns; Bullets is floored at 1 so a
        // volley has at least one shot.
        PlayerController.StaminaAdjust(-Chip.GetStat(Statistic.StaminaCost));
        float bullets = Mathf.Max(1, Chip.GetStat(Statistic.Bullets));
        float bulletRadius = Chip.GetStat(Statistic.EffectSize) * 0.5f;

        //Compute the angle offset for each bullet
        float totalAngle = _shotSettings.Angle * (bullets - 1);
        // With Angle 10 and 3 bullets, totalAngle is 20, the offset starts at -10 and steps by 5;
        // because the loop adds the step before use, the bullets aim at -5, 0 and 5 degrees.
        var angleOffset = -totalAngle / 2;
        var angleStepAmount = totalAngle / (bullets + 1);

        // Spread mode fans the bullets over Angle starting one step in, so Angle 90 with 3 bullets
        // gives offsets of 30, 60 and 90 degrees.
        if (_shotSettings.SpreadAcrossAngle)
        {
            angleOffset = 0;
            angleStepAmount = _shotSettings.Angle / bullets;
        }

        // Killing the previous sequence drops any of its spawns that have not run yet, so a new
        // volley replaces an unfinished one.
        FiringSequence.Kill();
        FiringSequence = DOTween.Sequence();

        // Aim is taken once here; ReaimEachBullet asks again for each bullet while the sequence is
        // being built, not when the delayed spawn runs.
        Vector2 cachedAimDirection = GetBulletDirection(origin);
        
        //Spawn the bullets, with an interval between each using a sequence
        for (int i = 0; i < bullets; i++)
        {
            Vector2 direction;
            if (_shotSettings.ReaimEachBullet)
            {
                direction = GetBulletDirection(origin);
            }
            else
            {
                direction = cachedAimDirection;
            }
            
            //Ignore randomness if this is the first bullet of the shot
            float angleOffsetRandomness = (i == 0 && !_shotSettings.RandomiseFirstShot) ? 0 : Random.Range(-_shotSettings.AngleRandomness, _shotSettings.AngleRandomness) / 2;
            
            // Only angleOffset carries over between iterations, so jitter never accumulates.
            angleOffset += angleStepAmount;
            float fireAngle = angleOffset + angleOffsetRandomness;

            //Rotate the direction by the angle offset so ever bullet is pointed a bit differently
            direction = MathUtils.RotateVector2(direction, fireAngle * Mathf.Deg2Rad);
                
            //Append each bullet spawn in the sequence
            FiringSequence.AppendCallback(()=>
            {
                // The check runs when the callback fires, so delayed bullets are skipped if the
                // player can no longer fire, unless the chip is a Trigger; direction is declared
                // inside the loop, so each callback keeps its own value.
                if (PlayerController.CanFire || ChipTemplate.ChipType == ChipType.Trigger)
                {
                    // The spawn position is computed when the callback runs, so each bullet gets
                    // its own random offset.
                    Vector2 spawnPosition = GetBulletSpawnPosition(origin, direction, bulletRadius);

                    //Spawn the bullet
                    ObjectPool pool = ObjectPoolManager.GetPool(_shotSettings.BulletTemplate.BulletPrefab);
                    Bullet bullet = pool.Get<Bullet>();
                    bullet.transform.position = spawnPosition;
                    bullet.PopulatePlayerBullet(pool, _shotSettings.BulletTemplate, Chip, this, direction);
                    
                    if (Game.Config.SfxPlayerShot != null)
                    {
                        SoundManager.PlaySoundOnce(Game.Config.SfxPlayerShot);
                    }
                }
            });

            //Brief wait between each shot
            FiringSequence.AppendInterval(_shotSettings.DelayBetweenBullets);
        }
        
        //Apply an additional wait at the end of the shot
        _cooldown += (bullets - 1) * _shotSettings.DelayBetweenBullets;
        
        // The cooldown grows by the volley's length: 3 bullets with a 0.1 second delay add 0.2
        // seconds, the time the sequence takes to reach its last spawn.
        FiringSequence.Play();
    }

    //Spawn bullets at an offset from the origin, or at a random spot across the active area for dew spears
    private Vector2 GetBulletSpawnPosition(Vector2 origin, Vector2 direction, float bulletRadius)
    {
        float offsetDistance;
        // Dew spears ignore origin and direction: x is random within ±40% of the active area width
        // around the player, and y is half the active area height.
        if (_targetting == PlayerAttackTargetting.DewSpears)
        {
            Vector2 bulletActiveArea = LevelManager.Current.BulletActiveArea;
            return new Vector2(Random.Range(bulletActiveArea.x * -0.4f, bulletActiveArea.x * 0.4f) + LevelManager.Current.PlayerPosition.x, bulletActiveArea.y * 0.5f);
        }

        // The extra bulletRadius * 0.5 is a quarter of EffectSize, so EffectSize 2 with an offset
        // of 1.8 places the bullet 2.3 units out.
        offsetDistance = Random.Range(_shotSettings.DistanceOffsetMin, _shotSettings.DistanceOffsetMax);
        // Random mode picks a random unit direction for placement only; the bullet still flies
        // along direction.
        if (_shotSettings.CompletelyRandomSpawnPosition)
        {
            return origin + (Random.insideUnitCircle.normalized * (offsetDistance + bulletRadius * 0.5f));
        }
        else
        {
            return origin + (direction * (offsetDistance + bulletRadius * 0.5f));
        }
    }

    //Get the direction the bullet will fly in, aiming at player aim direction or targeting a random enemy for example
    private Vector2 GetBulletDirection(Vector2 origin)
    {
        // useFallback sends failed enemy searches to the random-target branch; if that also finds
        // nothing, the result is a random unit vector.
        bool useFallback = false;
        if (_targetting == PlayerAttackTargetting.FacingDirection)
        {
            return PlayerController.FacingDirection;
        }
        else if (_targetting == PlayerAttackTargetting.AimDirection)
        {
            // Auto-aim needs both player preferences set to 1; the search starts from origin, but
            // the returned vector is measured from this object's position.
            if (PlayerPrefs.GetInt("AssistMode") == 1 && PlayerPrefs.GetInt("AssistAutoAim") == 1)
            {
                Enemy enemy = LevelManager.Current.GetNearestEnemyToPoint(origin, false);
                if (enemy != null)
                {
                    Vector3 direction = enemy.transform.position - transform.position;
                    return direction.normalized;
                }
                else
                {
                    useFallback = true;
                }
            }
            else
            {
                return PlayerController.AimDirection;
            }
        }
        else if (_targetting == PlayerAttackTargetting.RandomDirection)
        {
            return Random.insideUnitCircle.normalized;
        }
        else if (_targetting == PlayerAttackTargetting.DewSpears)
        {
            // The result points mostly straight down: x in ±0.25 against y of -1 keeps the tilt
            // within about 14 degrees.
            return new Vector2(Random.Range(-1f / 4, 1f / 4), -1).normalized;
        }
        else if (_targetting == PlayerAttackTargetting.NearestTarget)
        {
            Enemy enemy = LevelManager.Current.GetNearestEnemyToPoint(origin, true);
            if (enemy != null)
            {
                return (enemy.transform.position - transform.position).normalized;
            }
            else
            {
                useFallback = true;
            }
        }

        if (_targetting == PlayerAttackTargetting.RandomTarget || useFallback)
        {
            Enemy randomTarget = LevelManager.GetRandomEnemy(true);
            if (randomTarget != null)
            {
                return ((Vector2)randomTarget.transform.position - origin).normalized;
            }
        }

        return Random.insideUnitCircle.normalized;
    }
}
