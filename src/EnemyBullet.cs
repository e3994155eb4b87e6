/*
 * Moves a pooled enemy projectile along a direction. Its speed blends from a starting to an ending
 * value over the pulse's lerp time, and each frame it checks for contact with the player. Populate
 * must run before the first Update, since it sets the pool, template and pulse that everything
 * else reads. A bullet returns to its pool after 30 seconds alive, or when it leaves the level's
 * vertical bounds; bouncing bullets instead reflect at y = ±16. ChangeSpeed, ChangeDirection and
 * ChangeTag let other code reshape a bullet in flight.
 */
using DG.Tweening;
using UnityEngine;
using Selrelia.ObjectPooling;

public class EnemyBullet : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _renderer;
    private BulletPatternPulse _pulseSettings;
    private BulletPatternBulletTemplate _bulletTemplate;
    private Vector2 _direction;
    public float AliveTime { get; private set; }
    private ObjectPool _pool;
    public string Tag;

    public void Populate(ObjectPool pool, Vector2 direction, BulletPatternPulse pulseSettings, BulletPatternBulletTemplate bulletTemplate, Sprite overrideSprite = null)
    {
        // An override sprite replaces the template art for this bullet only.
        if(overrideSprite != null)
            _renderer.sprite = overrideSprite;
        else
            _renderer.sprite = bulletTemplate.Art;

        _bulletTemplate = bulletTemplate;
        _pulseSettings = pulseSettings;
        _direction = direction;
        AliveTime = 0f;
        _pool = pool;
        Tag = _bulletTemplate.Tag;

        gameObject.SetActive(true);
        if (!_bulletTemplate.RotateToFace)
        {
            transform.rotation = Quaternion.identity;
        }
        else
        {
            RotateToDirection();
        }
    }

    private void Update()
    {
        // LerpSpeed is the blend time in seconds, and zero applies the ending speed at once.
        // Example: start 2, end 8 and lerp time 1 give speed 5 at 0.5 seconds alive.
        var lerpAmount = _pulseSettings.LerpSpeed == 0 ? 1 : Mathf.Clamp01(AliveTime / _pulseSettings.LerpSpeed);
        float currentSpeed = Mathf.Lerp(_pulseSettings.StartingSpeed, _pulseSettings.EndingSpeed, lerpAmount);
        var destination = (Vector2)transform.position;

        destination += _direction * currentSpeed * Time.deltaTime;
        
        // Lifetime cap that also covers bouncing bullets, which can never leave vertically.
        if (AliveTime >= 30f)
        {
            ReturnToPool();
            return;
        }

        if (_bulletTemplate.Bounce)
        {
            
            // Flips only when moving outward past the edge, so the bullet cannot flip back and
            // forth. The flip takes effect next frame, since this frame's destination is already
            // computed.
            if (_direction.y > 0 && transform.position.y > 16f)
            {
                _direction.y *= -1;
            }
            else if (_direction.y < 0 && transform.position.y < -16f)
            {
                _direction.y *= -1;
            }
        }
        else
        {
            // Non-bouncing bullets are removed, without moving, once the next position fails the
            // level's vertical bounds check.
            if (!LevelManager.Current.IsPointInBoundsY(destination, -1f))
            {
                ReturnToPool();
                return;
            }
        }
        
        transform.position = destination;
        AliveTime += Time.deltaTime;
        
        HandleCollision();

        if (_bulletTemplate.RotateToFace)
        {
            RotateToDirection();
        }
        else if (_bulletTemplate.RotationOverTime > 0)
        {
            RotateToTime();
        }
    }

    private void RotateToDirection()
    {
        float angle = Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void RotateToTime()
    {
        // The spin angle grows with alive time, with RotationOverTime in degrees per second.
        float angle = AliveTime * _bulletTemplate.RotationOverTime;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void HandleCollision()
    {
        var player = LevelManager.Current.Player;
        if (player == null)
            return;

        // Uses the player's bullet collision radius, which is separate from the radius enemy
        // bodies touch.
        if (MathUtils.CircleInCircle(transform.position, _bulletTemplate.CollisionRadius, player.transform.position, player.BulletCollisionRadius))
        {
            player.TryTakeDamage();
        }
    }

    public void Remove()
    {
        ReturnToPool();
    }
    
    private void ReturnToPool()
    {
        _pool.Return(this);
    }

    public void ChangeSpeed(float endingSpeed, float lerpTime)
    {
        // Captures the present speed as the new start and resets AliveTime, so the change ramps
        // from the current speed. This also restarts the 30 second lifetime and the spin angle.
        var lerpAmount = _pulseSettings.LerpSpeed == 0 ? 1 : Mathf.Clamp01(AliveTime / _pulseSettings.LerpSpeed);
        float currentSpeed = Mathf.Lerp(_pulseSettings.StartingSpeed, _pulseSettings.EndingSpeed, lerpAmount);
        AliveTime = 0;
        _pulseSettings.StartingSpeed = currentSpeed;
        _pulseSettings.EndingSpeed = endingSpeed;
        _pulseSettings.LerpSpeed = lerpTime;
    }

    public void ChangeDirection(Vector2 newDirection)
    {
        _direction = newDirection;
    }

    public void ChangeTag(string newTag)
    {
        Tag = newTag;
    }
}
