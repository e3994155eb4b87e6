// An enum containing every possible stat, for clarity when working with the stat system.
public enum Statistic
{
    // Projectiles
    Damage,
    FireRate,
    FrostDuration,
    Lifetime,
    Piercing,
    Bullets,
    Bounces,
    CritChance,
    CritBonus,
    ProjectileSpeed,
    StaminaCost,
    EffectSize,
    Knockback,

    // Global
    GlobalStaminaMax,
    GlobalStaminaRegen,
    GlobalMoveSpeed,
    GlobalLives,
    GlobalBombs,
    FrostSlow,
    PoisonDuration,
    PoisonDamage,
    BurnDuration,
    GlobalSpellCardSlots,
    GlobalExperience,
    GlobalHealthyDamage,
    /// <summary>
    /// Unity stores enum fields by their integer position, so add new stats after this one;
    /// inserting earlier would shift saved values.
    /// </summary>
    GlobalPoisonPunisher
}
