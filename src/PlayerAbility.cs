/*
 * Base for chip-driven abilities. Populate binds the chip, its template and the owning controller
 * and must precede OnHit. Subclasses report each landed hit to OnHit, which raises the static
 * OnDealDamage event, logs damage to the run statistics, fires triggers on chips connected to this
 * one, and applies debuffs from this chip's weapon effects.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public abstract class PlayerAbility : MonoBehaviour
{
    protected Chip Chip;
    protected ChipTemplate ChipTemplate;
    protected PlayerController PlayerController;

    public static System.Action<Vector3, int, bool> OnDealDamage;
    public static System.Action<ChipTemplate> OnAbilityReady, OnAbilityActivate;

    public abstract void ActivateAbility(Vector2 position);
    public abstract bool PlayerInput();
    public abstract float GetRemainingCooldownPercent();

    public void Populate(Chip chip, PlayerController playerController)
    {
        Chip = chip;
        ChipTemplate = Chip.ChipTemplate;
        PlayerController = playerController;
    }

    public void OnHit(int damage, bool landedCritical, Enemy enemy, Vector2 impactPoint)
    {
        // Callers in this document invoke OnHit after the damage is applied, so a lethal hit
        // counts as a kill here.
        var killedEnemy = !enemy.IsAlive;
        var enemyPoint = enemy.transform.position;

        OnDealDamage?.Invoke(impactPoint, damage, landedCritical);
        RunProfile.Current.StatisticsProfile.LogDamage(ChipTemplate, damage);

        // OnProc fires with this chip's ActivationChance, so 0 disables it and 0.3 fires on about
        // 30% of hits. OnCrit needs a crit and OnKill a dead enemy. A template holds one trigger,
        // so at most one branch fires per connected chip.
        foreach (var connectedChip in Chip.ConnectedChips)
        {
            //Proc Triggers
            if (connectedChip.ChipTemplate.WeaponTrigger == WeaponTrigger.OnProc && ChipTemplate.ActivationChance > 0f && Random.Range(0f, 1f) <= ChipTemplate.ActivationChance)
            {
                PlayerController.TryActivateWeaponTrigger(connectedChip, enemyPoint);
            }

            //Crit Triggers
            if (connectedChip.ChipTemplate.WeaponTrigger == WeaponTrigger.OnCrit && landedCritical)
            {
                PlayerController.TryActivateWeaponTrigger(connectedChip, enemyPoint);
            }

            //Kill Triggers
            if (connectedChip.ChipTemplate.WeaponTrigger == WeaponTrigger.OnKill && killedEnemy)
            {
                PlayerController.TryActivateWeaponTrigger(connectedChip, enemyPoint);
            }
        }

        if (Chip.WeaponEffects.Contains(WeaponEffect.Frost))
        {
            enemy.EnemyDebuffs.AddFrost();
        }

        if (Chip.WeaponEffects.Contains(WeaponEffect.Burn))
        {
            // Burn is seeded with this hit's damage.
            enemy.EnemyDebuffs.AddBurn(damage);
        }

        if (Chip.WeaponEffects.Contains(WeaponEffect.Poison))
        {
            enemy.EnemyDebuffs.AddPoison();
        }
    }
}
