/*
 * Draws the run's lives as a row of child icons and flashes a splat overlay on damage. Lives
 * changes from the upgrade profile rebuild the row through Refresh, and damage events from
 * RunProfile drive the flash.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HealthTrackerUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _splat;

    [SerializeField]
    private Image _healthyPrefab;

    [SerializeField]
    private Image _damagedPrefab;

    void Start()
    {
        RunProfile.Current.UpgradeProfile.OnLivesOrBombsAdjusted += Refresh;
        RunProfile.Current.OnTakeDamage += TakeDamageFlash;

        Refresh(RunProfile.Current.UpgradeProfile);

        RedrawHealthBar(RunProfile.Current.UpgradeProfile.CurrentLives, RunProfile.Current.UpgradeProfile.MaximumLives);

        if (_splat != null)
        {
            _splat.alpha = 0;
        }
    }

    private void OnDestroy()
    {
        RunProfile.Current.UpgradeProfile.OnLivesOrBombsAdjusted -= Refresh;
        RunProfile.Current.OnTakeDamage -= TakeDamageFlash;
    }

    private void Refresh(UpgradeProfile profile)
    {
        RedrawHealthBar(profile.CurrentLives, profile.MaximumLives);
    }

    private void TakeDamageFlash(int currentLives, int maximumLives)
    {
        if (_splat != null)
        {
            // Killing the old fade lets repeated hits restart the flash at 0.5 alpha, which then
            // fades to zero over 1.5 seconds on unscaled time.
            _splat.DOKill();
            _splat.alpha = 0.5f;

            _splat.DOFade(0, 1.5f).SetUpdate(true);
        }
    }

    private void RedrawHealthBar(int current, int maximum)
    {
        // The row is rebuilt from scratch: every child is destroyed, then one icon is added for
        // each maximum life.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < maximum; i++)
        {
            // The first current slots are healthy and the rest damaged, so current 2 and maximum 3
            // give healthy, healthy, damaged. Current above maximum shows all healthy, and a
            // maximum of zero draws nothing.
            if (i < current)
            {
                Image.Instantiate(_healthyPrefab, transform);
            }
            else
            {
                Image.Instantiate(_damagedPrefab, transform);
            }
        }
    }
}
