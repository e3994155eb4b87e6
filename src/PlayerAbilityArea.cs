/*
 * A timed circular damage area. Activation opens a window of _activeTime seconds; during it each
 * Update damages every active enemy whose collision circle overlaps the area, at most once per
 * activation. The centre is either the activation point or the object's current position.
 * PlayerInput acts only for Trigger chips, spending stamina and activating once the window has
 * closed. ActivateAbility itself is throttled by _activateCooldown, and OnAbilityReady fires when
 * the window ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using DG.Tweening;

public class PlayerAbilityArea : PlayerAbility
{
    [SerializeField] private float _activeTime = 1f;

    [Header("Arts")]
    [SerializeField] private ParticleSystem _particles;

    [Header("Gameplay")]
    [SerializeField] private bool _originIsPassedImpactLocation;

    /// <summary>
    /// _cooldown is the active time left; _activateCooldown throttles back-to-back activations.
    /// </summary>
    private float _cooldown, _activateCooldown;

    private Vector2 _activationPoint;

    private List<Enemy> _hitTargets = new();

    private void Awake()
    {
        if (_particles != null)
        {
            _particles.Stop();
        }
    }

    private void Update()
    {
        // The countdown usually overshoots below zero, e.g. 0.01 - 0.016 = -0.006. That frame
        // still fires OnAbilityReady and deals damage; the next frame snaps to zero, shrinks and
        // stops the particles.
        if (_cooldown < 0)
        {
            _cooldown = 0;

            if (_particles != null)
            {
                _particles.transform.DOScale(Vector3.zero, 0.1f);
                _particles.Stop();
            }

            return;
        }

        if (_cooldown > 0)
        {
            _cooldown -= Time.deltaTime;
            if (_cooldown <= 0)
            {
                OnAbilityReady?.Invoke(ChipTemplate);
            }

            // No damage is dealt while time is paused.
            if (Time.deltaTime > 0)
            {
                TryDealDamage();
            }
        }

        if (_activateCooldown > 0)
        {
            _activateCooldown -= Time.deltaTime;
        }
    }

    public override bool PlayerInput()
    {
        if (ChipTemplate.ChipType != ChipType.Trigger)
        {
            return false;
        }

        if (_cooldown <= 0f)
        {
            PlayerController.StaminaAdjust(-Chip.GetStat(Statistic.StaminaCost));

            ActivateAbility(transform.position);
            return true;
        }

        return false;
    }

    public override void ActivateAbility(Vector2 activationPoint)
    {
        if(_activateCooldown > 0)
        {
            return;
        }

        // OnCrit areas wait 0.45 s between activations, others 0.2 s.
        if(ChipTemplate.WeaponTrigger == WeaponTrigger.OnCrit)
        {
            _activateCooldown = 0.45f;
        }
        else
        {
            _activateCooldown = 0.2f;
        }

        _activationPoint = activationPoint;

        var duration = _activeTime;

        // Active time stacks: with 0.3 s left and a 1 s duration it becomes 1.3 s. Max guarantees
        // at least a full duration when the value had overshot below zero, e.g. -0.006 + 1 → 1.
        _cooldown += duration;
        _cooldown = Mathf.Max(_cooldown, duration);

        // Reactivating clears the list, so enemies already hit can be hit again.
        _hitTargets.Clear();
        OnAbilityActivate?.Invoke(ChipTemplate);

        if(_particles != null)
        {
            _particles.transform.DOKill();
            _particles.transform.localScale = Vector3.one * Chip.GetStat(Statistic.EffectSize) * 0.5f;
            _particles.Play();
        }
    }

    public void TryDealDamage()
    {
        // Damage is computed once per frame; crits are rolled per enemy, crit damage is truncated
        // and poison damage rounded, as in Bullet.
        int damage = Mathf.RoundToInt(Chip.GetStat(Statistic.Damage));
        Vector2 position = _originIsPassedImpactLocation ? _activationPoint : (Vector2)transform.position;
        float size = Chip.GetStat(Statistic.EffectSize);
        float knockback = Chip.GetStat(Statistic.Knockback);        
        var bonusHitPause = 0.1f;

        if (LevelManager.Current.Player.StaminaPercent > 0.5f)
        {
            damage = Mathf.RoundToInt(damage * RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalHealthyDamage));
        }

        foreach (var enemy in LevelManager.AllActiveEnemies)
        {
            if (!_hitTargets.Contains(enemy) && MathUtils.CircleInCircle(enemy.transform.position, enemy.BulletCollisionRadius,  position, size * 0.5f))
            {
                int calculatedDamage = damage;
                bool landedCrit = (Random.Range(0f, 1f) < Chip.GetStat(Statistic.CritChance));
                if (landedCrit)
                {
                    calculatedDamage = (int)(calculatedDamage * Chip.GetStat(Statistic.CritBonus));
                }

                if (enemy.EnemyDebuffs != null && enemy.EnemyDebuffs.IsPoisoned)
                {
                    calculatedDamage = Mathf.RoundToInt(calculatedDamage * RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalPoisonPunisher));
                }

                if (enemy.TryTakeDamage(calculatedDamage, position, bonusHitPause))
                {
                    // Knockback points away from the centre; an enemy exactly at the centre gets a
                    // zero direction.
                    var direction = ((Vector2)enemy.transform.position - position).normalized;
                    enemy.TryTakeKnockback(direction, knockback, false);
                    Vector2 impactPoint = (position + (Vector2)enemy.transform.position) / 2f;

                    // Enemies that refuse damage are not listed, so they are retried on later
                    // frames while the area is active.
                    OnHit(Mathf.RoundToInt(calculatedDamage), landedCrit, enemy, impactPoint);
                    _hitTargets.Add(enemy);
                }
            }
        }
    }

    public override float GetRemainingCooldownPercent()
    {
        return 0f;
    }

    /// <summary>
    /// Shows the damage circle only while the area is active.
    /// </summary>
    private void OnDrawGizmos()
    {
        if(ChipTemplate == null)
        {
            return;
        }

        if(_cooldown <= 0f)
        {
            return;
        }

        Vector2 position = _originIsPassedImpactLocation ? _activationPoint : (Vector2)transform.position;
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(position, Chip.GetStat(Statistic.EffectSize) * 0.5f);
    }
}
