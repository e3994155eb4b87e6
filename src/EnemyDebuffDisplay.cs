/*
 * Shows an enemy's frost, burn and poison states by playing and stopping one particle system for
 * each, driven by the start and end events of an EnemyDebuffs. Populate wires the handlers,
 * OnDestroy unwires them, and OnEnable stops every system so a re-enabled display starts with no
 * effects shown.
 */
using UnityEngine;

public class EnemyDebuffDisplay : MonoBehaviour {
    [SerializeField] private ParticleSystem _frostParticles;
    [SerializeField] private ParticleSystem _burnParticles;
    [SerializeField] private ParticleSystem _poisonParticles;

    private EnemyDebuffs _enemyDebuffs;
    
    /// <summary>
    /// Subscribes to the debuff events; OnDestroy removes the same handlers so the debuffs object
    /// holds no dead display, and a display populated again leaves its previous debuffs first.
    /// </summary>
    public void Populate(EnemyDebuffs enemyDebuffs) {
        OnDestroy();
        _enemyDebuffs = enemyDebuffs;

        _enemyDebuffs.OnFrostStart += FrostStart;
        _enemyDebuffs.OnFrostEnd += FrostEnd;

        _enemyDebuffs.OnBurnStart += BurnStart;
        _enemyDebuffs.OnBurnEnd += BurnEnd;

        _enemyDebuffs.OnPoisonStart += PoisonStart;
        _enemyDebuffs.OnPoisonEnd += PoisonEnd;
    }

    /// <summary>
    /// Stops all three systems without checking the debuff state, so an effect shows again only on
    /// its next start event.
    /// </summary>
    public void OnEnable() {
        FrostEnd();
        BurnEnd();
        PoisonEnd();
    }

    private void OnDestroy() {
        // Null until Populate runs, so a display destroyed before being populated unsubscribes
        // nothing.
        if(_enemyDebuffs == null) {
            return;
        }

        _enemyDebuffs.OnFrostStart -= FrostStart;
        _enemyDebuffs.OnFrostEnd -= FrostEnd;

        _enemyDebuffs.OnBurnStart -= BurnStart;
        _enemyDebuffs.OnBurnEnd -= BurnEnd;

        _enemyDebuffs.OnPoisonStart -= PoisonStart;
        _enemyDebuffs.OnPoisonEnd -= PoisonEnd;
    }

    private void PoisonStart() {
        _poisonParticles.Play();
    }
    private void PoisonEnd() {
        _poisonParticles.Stop();
    }

    private void BurnStart() {
        _burnParticles.Play();
    }
    private void BurnEnd() {
        _burnParticles.Stop();
    }

    private void FrostStart() {
        _frostParticles.Play();
    }
    private void FrostEnd() {
        _frostParticles.Stop();
    }
}
