/*
 * Shows a health bar and life icons for enemies that spawn under one configured name. Start builds
 * one life icon per configured life and hides the panel. The spawn and despawn events then track
 * matching enemies, and the panel fades in on the first spawn. Update shows the lowest health
 * among tracked enemies. Each despawn outside a short time window removes one life icon, and the
 * panel fades out with the last one. The window lets several enemies despawn together, as when
 * phases swap, while costing only one life.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class BossUI : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    [SerializeField]
    private string _enemyName = "Flandre";

    [SerializeField]
    private int _lives;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private ProgressBarUI _healthBar;

    [SerializeField]
    private Transform _livesBar;

    [SerializeField]
    private GameObject _livesPrefab;

    // ============================================
    // PRIVATE FIELDS
    // ============================================

    private List<Enemy> _trackedEnemies = new List<Enemy>();
    private List<GameObject> _livesObjects = new List<GameObject>();
    /// <summary>
    /// Time before which further despawns do not remove a life. It is set 0.2 s after each despawn
    /// that does remove one.
    /// </summary>
    public float _nextHealthBlipTimeHack = 0;

    // ============================================
    // UNITY: Start
    // ============================================

    private void Start()
    {
        Enemy.OnSpawnNamedEnemy += SpawnNamedEnemy;
        Enemy.OnDespawnNamedEnemy += DespawnNamedEnemy;

        // Destroy any existing lives UI
        foreach (Transform t in _livesBar)
        {
            // Clears any existing children, so only the generated icons make up the lives bar.
            Destroy(t.gameObject);
        }

        // Generate lives UI
        for (int i = 0; i < _lives; i++)
        {
            GameObject lifeIcon = Instantiate(_livesPrefab, _livesBar);
            _livesObjects.Add(lifeIcon);
        }

        _healthBar.SetHealthBar(1.0f, true);
        _canvasGroup.alpha = 0;
    }

    // ============================================
    // UNITY: OnDestroy
    // ============================================

    private void OnDestroy()
    {
        Enemy.OnSpawnNamedEnemy -= SpawnNamedEnemy;
        Enemy.OnDespawnNamedEnemy -= DespawnNamedEnemy;
    }

    // ============================================
    // METHOD: SpawnNamedEnemy
    // ============================================

    private void SpawnNamedEnemy(string name, Enemy enemy)
    {
        if (_enemyName != name)
        {
            return;
        }

        // Fades in only while fully hidden, so later phase spawns do not restart the tween.
        if (_canvasGroup.alpha == 0)
        {
            // SetUpdate(true) runs the fade on unscaled time, so it still plays while the time
            // scale is zero.
            _canvasGroup.DOFade(1.0f, 1.0f).SetUpdate(true);
        }

        _trackedEnemies.Add(enemy);
    }

    // ============================================
    // METHOD: DespawnNamedEnemy
    // ============================================

    private void DespawnNamedEnemy(string name, Enemy enemy)
    {
        if (_enemyName != name)
        {
            return;
        }

        // Tracking is dropped before the time check, so the enemy leaves the health calculation
        // even when no life is lost.
        _trackedEnemies.Remove(enemy);

        // Ignore as this is the same fame we shifted enemies to different phases
        if (Time.time < _nextHealthBlipTimeHack)
        {
            return;
        }

        // Update lives only if this is a killed enemy and not new phase spawn
        if (_livesObjects.Count > 0)
        {
            // On the last life, the bar is emptied and the panel fades out before the final icon
            // goes.
            if (_livesObjects.Count == 1)
            {
                _healthBar.SetHealthBar(0, true);
                _canvasGroup.DOFade(0.0f, 0.25f);
            }

            GameObject lifeIcon = _livesObjects[0];
            _livesObjects.Remove(lifeIcon);
            Destroy(lifeIcon.gameObject);
        }
        // For example, a despawn at 10.0 s sets this to 10.2, and a second despawn at 10.1 s is
        // only untracked. The window is not extended by despawns that were skipped.
        _nextHealthBlipTimeHack = Time.time + 0.2f;
    }

    // ============================================
    // UNITY: Update
    // ============================================

    private void Update()
    {
        // When there's no enemies then fill the boss UI to max to be help out the illusion
        if (_trackedEnemies.Count == 0)
        {
            // Only when the boss state is finished
            if (_livesObjects.Count > 0)
            {
                // With nothing tracked but lives left, the bar shows full between phases.
                _healthBar.SetHealthBar(1, false);
            }
        }
        else
        {
            // Starting at 1 caps the shown value; with enemies at 0.6 and 0.3, the bar shows 0.3.
            float minimumHealth = 1.0f;
            foreach (Enemy enemy in _trackedEnemies)
            {
                minimumHealth = Mathf.Min(minimumHealth, enemy.HealthPercentage);
            }
            _healthBar.SetHealthBar(minimumHealth, false);
        }
    }
}
