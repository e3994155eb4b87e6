/*
 * Turns every damage event into a floating number drawn from the pool of its prefab, for as long
 * as this component exists.
 */
using Selrelia.ObjectPooling;
using TMPro;
using UnityEngine;

public class DamageNumberManager : MonoBehaviour
{
    [SerializeField]
    private DamageNumber _damageNumberPrefab;

    private void Start()
    {
        PlayerAbility.OnDealDamage += OnDealDamage;
    }

    private void OnDestroy()
    {
        // The event is static, so without this it would keep calling a destroyed component.
        PlayerAbility.OnDealDamage -= OnDealDamage;
    }
    
    private void OnDealDamage(Vector3 point, int damage, bool isCrit)
    {
        ObjectPool pool = ObjectPoolManager.GetPool(_damageNumberPrefab);
        DamageNumber damageNumber = pool.Get<DamageNumber>();

        // An offset of up to one unit spreads out numbers for hits on the same point.
        damageNumber.transform.position = point + (Vector3)UnityEngine.Random.insideUnitCircle;
        damageNumber.WakeFromPool(damage, isCrit, pool);
    }
}
