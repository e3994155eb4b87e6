/*
 * Tracks frost, burn and poison on one enemy and applies them through Tick, which must run each
 * frame. Frost is a plain timer with a slow factor. Burn and poison deal damage once per second
 * for a number of ticks, and each hit goes to the owner, the damage event and the run statistics.
 * Start and end events let a display follow each state.
 */
using System;
using UnityEngine;

public class EnemyDebuffs {
    public Enemy _owner;

    #region Frost
    public Action OnFrostStart;
    public Action OnFrostEnd;
    private float _frostDuration;
    public bool IsFrosty => _frostDuration > 0f;
    /// <summary>
    /// Speed multiplier set by AddFrost: 1 minus the FrostSlow stat. Example: a slow stat of 0.4
    /// gives 0.6, or 0.9 with ReducedFrostEffect.
    /// </summary>
    public float FrostSlow { get; private set; }
    #endregion

    #region Burn
    public Action OnBurnStart;
    public Action OnBurnEnd;
    private float _burnDuration;
    private int _burnTicks;
    private float _burnDamage;
    #endregion

    #region Poison
    public Action OnPoisonStart;
    public Action OnPoisonEnd;
    private float _poisonDuration;
    private int _poisonTicks;
    public bool IsPoisoned => _poisonDuration > 0f;
    #endregion

    public EnemyDebuffs(Enemy owner) {
        _owner = owner;
    }

    /// <summary>
    /// Clears all timers and fires every end event, even for states that were not active, so
    /// listeners switch their effects off.
    /// </summary>
    public void Reset() {
        _frostDuration = 0f;
        _burnDamage = 0f;
        _burnDuration = 0f;
        _burnTicks = 0;
        _poisonDuration = 0f;
        _poisonTicks = 0;
        OnFrostEnd?.Invoke();
        OnBurnEnd?.Invoke();
        OnPoisonEnd?.Invoke();
    }

    public void Tick() {
        if (_frostDuration > 0f) {
            _frostDuration -= Time.deltaTime;
            if (_frostDuration <= 0f) {
                OnFrostEnd?.Invoke();
            }
        }
        if (_burnDuration > 0f) {
            _burnDuration -= Time.deltaTime;
            if (_burnDuration <= 0f) {
                // A tick is spent when the one-second timer runs out. Adding 1 below keeps any
                // overshoot, so ticks stay one second apart.
                _burnTicks--;

                int dmg = Mathf.RoundToInt(_burnDamage);
                _owner.TryTakeDamage(dmg, Vector2.zero, 0.1f);
                PlayerAbility.OnDealDamage?.Invoke(_owner.transform.position, dmg, false);
                RunProfile.Current.StatisticsProfile.LogDamage(Game.Config.BurnDamageChip, dmg);

                if (_burnTicks > 0) {
                    _burnDuration += 1f;
                } else {
                    _burnDamage = 0f;
                    OnBurnEnd?.Invoke();
                }
            }
        }
        if (_poisonDuration > 0f) {
            _poisonDuration -= Time.deltaTime;
            if (_poisonDuration <= 0f) {
                _poisonTicks--;

                // Poison damage is read from the stat at each tick, so upgrades gained during a
                // poison apply at once.
                int dmg = Mathf.RoundToInt(RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.PoisonDamage));

                _owner.TryTakeDamage(dmg, Vector2.zero, 0.1f);
                PlayerAbility.OnDealDamage?.Invoke(_owner.transform.position, dmg, false);
                RunProfile.Current.StatisticsProfile.LogDamage(Game.Config.PoisonDamageChip, dmg);

                if (_poisonTicks > 0) {
                    _poisonDuration += 1f;
                } else {
                    OnPoisonEnd?.Invoke();
                }
            }
        }
    }

    public void AddFrost() {
        if (_frostDuration <= 0f) {
            OnFrostStart?.Invoke();
        }

        // ReducedFrostEffect scales both the duration and the slow to a quarter.
        float reductionMod = _owner.EnemyTemplate.ReducedFrostEffect ? 0.25f : 1f;

        // Reapplying keeps the longer duration rather than adding the two.
        _frostDuration = Mathf.Max(_frostDuration, RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.FrostDuration) * reductionMod);
        FrostSlow = 1f - (RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.FrostSlow) * reductionMod);
    }

    public void AddBurn(float damage) {
        // Damage per tick is the largest of 1, 30% of the hit and the current value. Example: a 20
        // damage hit gives 6, and a 2 damage hit gives 1.
        _burnDamage = Mathf.Max(new float[] { 1f, damage * 0.3f, _burnDamage });
        if (_burnDuration <= 0f) {
            _burnDuration = 1f;
            OnBurnStart?.Invoke();
        } else {
            // Reapplying never pushes the next tick more than one second away.
            _burnDuration = Mathf.Min(_burnDuration, 1f);
        }
        // The tick count is the larger of the ticks left and the BurnDuration stat. If the stat
        // rounds to 0, one tick still lands, because the count is checked only after it is
        // decremented.
        _burnTicks = Mathf.Max(_burnTicks, Mathf.RoundToInt(RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.BurnDuration)));
    }

    public void AddPoison() {
        if (_poisonDuration <= 0f) {
            _poisonDuration = 1f;
            OnPoisonStart?.Invoke();
        } else {
            _poisonDuration = Mathf.Min(_poisonDuration, 1f);
        }
        _poisonTicks = Mathf.Max(_poisonTicks, Mathf.RoundToInt(RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.PoisonDuration)));
    }
}
