using Selrelia.ObjectPooling;
using UnityEngine;

/// <summary>
/// A pooled effect: shown and its particles played on waking, returned to its pool once the
/// delay (scaled time) has passed. While FollowTransform is set it stays on that transform.
/// </summary>
public class RepoolAfterDelay : MonoBehaviour
{
    public Transform FollowTransform;

    [SerializeField] private float _delay = 1f;

    private ObjectPool _pool;
    private float _remaining;

    public void WakeFromPool(ObjectPool pool)
    {
        _pool = pool;
        _remaining = _delay;
        gameObject.SetActive(true);

        var particles = GetComponentInChildren<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
        }
    }

    private void LateUpdate()
    {
        if (FollowTransform != null)
        {
            transform.position = FollowTransform.position;
        }

        _remaining -= Time.deltaTime;
        if (_remaining <= 0f)
        {
            FollowTransform = null;
            _pool.Return(this);
        }
    }
}
