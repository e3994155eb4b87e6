/*
 * Every _frequency seconds, scans the active enemy bullets in the shared pool. Each bullet whose
 * tag matches and whose age is above _minAliveTime and at most _maxAliveTime spawns new bullets
 * from its position: one bullet in a random direction, or a ring of 30 aimed at the player. The
 * shot sound plays once per tick if any bullet matched.
 */
using System.Linq;
using Selrelia.ObjectPooling;
using UnityEngine;

public class RemiliaEventHack : MonoBehaviour
{
    [SerializeField] private BulletPatternBulletTemplate _template;
    [SerializeField] private BulletPatternPulse _pulse;

    [SerializeField] private bool _remiSpawn = true;

    [SerializeField] private float _frequency;
    [SerializeField] private float _maxAliveTime;

    [SerializeField] private string _tag;
    [SerializeField] private bool _clearTag;
    [SerializeField] private float _minAliveTime;

    private ObjectPool _pool;

    private float _nextSpawn = 0f;

    private void Start() {
        _pool = ObjectPoolManager.GetPool(Game.Config.EnemyBullet);
    }

    private void Update() {
        _nextSpawn -= Time.deltaTime;
        // Carrying the remainder with += keeps the average rate at one scan per _frequency
        // seconds.
        if (_nextSpawn > 0) return;
        _nextSpawn += _frequency;

        // The loop runs over a copy, which the pool Get calls below leave unchanged.
        var active = _pool.ActiveItems.ToList();
        if (active.Count == 0) return;

        var found = false;
        foreach (EnemyBullet item in active) {
            // The age window excludes its minimum and includes its maximum.
            if (item.Tag == _tag && item.AliveTime <= _maxAliveTime && item.AliveTime > _minAliveTime) {
                found = true;

                // Clearing the tag stops the bullet matching on later ticks, so it spawns only
                // once.
                if (_clearTag) item.Tag = "";

                if (_remiSpawn) {
                    var direction = Random.insideUnitCircle.normalized;
                    var bullet = _pool.Get<EnemyBullet>();
                    bullet.transform.position = item.transform.position;
                    bullet.Populate(_pool, direction, _pulse, _template);
                } else {
                    var degree = 0f;
                    // 30 bullets spaced 12 degrees apart cover the full 360 degrees, starting at
                    // the direction to the player.
                    for (int i = 0; i < 30; i++) {
                        var direction = (LevelManager.Current.PlayerPosition - (Vector2) item.transform.position).normalized;
                        direction = MathUtils.RotateVector2(direction, degree * Mathf.Deg2Rad);
                        var bullet = _pool.Get<EnemyBullet>();
                        bullet.transform.position = item.transform.position;
                        bullet.Populate(_pool, direction, _pulse, _template);

                        degree += 12f;
                    }
                }
            }
        }

        if (Game.Config.SfxEnemyShot != null && found) {
            SoundManager.PlaySoundOnce(Game.Config.SfxEnemyShot, 1f);
        }
    }
}
