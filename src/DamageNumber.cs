/*
 * Shows one pooled damage value that pops, rises and fades; WakeFromPool starts the tweens, and
 * the end of the fade hands the object back to the pool it came from.
 */
using UnityEngine;
using DG.Tweening;
using Selrelia.ObjectPooling;
using TMPro;

public class DamageNumber : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _text;

    [SerializeField]
    private float _normalSize = 1f;

    [SerializeField]
    private float _critSize = 1.5f;

    private ObjectPool _pool;

    public void WakeFromPool(int value, bool isCrit, ObjectPool pool)
    {
        _pool = pool;
        _text.text = value.ToString();
        _text.fontSize = isCrit ? _critSize : _normalSize;
        gameObject.SetActive(true);

        // Killing tweens left from an earlier use keeps an old fade from returning the object
        // while it is shown again.
        _text.DOKill();
        transform.DOKill();

        float riseDuration = isCrit ? 1f : 0.5f;

        _text.alpha = 1f;
        // The object returns at 0.625 s, before a crit's one-second rise completes.
        _text.DOFade(0f, 0.125f).SetDelay(0.5f).OnComplete(ReturnToPool);
        transform.DOMove(transform.position + Vector3.up, riseDuration);
        transform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 10);
    }

    private void LateUpdate()
    {
    }

    public void ReturnToPool()
    {
        _pool.Return(this);
    }
}
