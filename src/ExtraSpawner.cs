/*
 * Spawns extra enemies from one template on a repeating timer, then destroys itself after
 * _duration seconds. Each time the countdown drops below zero, the interval and the spawn count
 * are read from arrays indexed by the difficulty's BulletPatternIndex, clamped to the last entry,
 * and the enemies appear at positions from WaveManager.
 */
using UnityEngine;

public class ExtraSpawner : MonoBehaviour
{
    [SerializeField] private int[] _count = new[] {1, 1, 2, 3};
    /// <summary>
    /// _nextSpawn starts at zero, so the first frame always spawns; an interval of 9999 means those
    /// indices spawn only that once within the 240-second duration.
    /// </summary>
    [SerializeField] private float[] _frequency = new[] {9999f, 9999f, 20f, 15f};
    [SerializeField] private float _duration = 240f;

    [SerializeField] private EnemyTemplate enemyTemplate;

    private float _aliveTime = 0f;
    private float _nextSpawn = 0f;

    private void Update() {
        _aliveTime += Time.deltaTime;
        _nextSpawn -= Time.deltaTime;

        if (_nextSpawn < 0f) {
            var interval = _frequency[Mathf.Min(_frequency.Length - 1, RunProfile.Current.Difficulty.BulletPatternIndex)];
            // Adding to the timer, not resetting it, carries any overshoot into the next interval.
            _nextSpawn += interval;

            var count = _count[Mathf.Min(_count.Length - 1, RunProfile.Current.Difficulty.BulletPatternIndex)];
            for (int i = 0; i < count; i++) {
                var position = WaveManager.Instance.GetSpawnPosition();
                WaveManager.Instance.SpawnEnemy(enemyTemplate, position, false);
            }
        }

        if (_aliveTime > _duration) {
            Object.Destroy(gameObject);
        }
    }
}
