/*
 * Drives the experience bar, the level-up sequence and the pooled experience pickups. Start
 * registers the instance as Current, prewarms the pickup pool and subscribes to the
 * ExperienceProfile events, and OnDestroy unsubscribes from them. Each level-up adds to a pending
 * count and, if no sequence is already running, calls TimeManager.PauseLerp, whose callback
 * PopLevelUp opens the upgrade screen with the whole pending count. EndLevelSequence is handed to
 * that screen as its completion callback and restores the music snapshot and time. SpawnItem caps
 * live pickups at _maximumItems by merging new value into existing pickups instead of adding more.
 */
using System.Collections;
using DG.Tweening;
using Selrelia.ObjectPooling;
using TMPro;
using UnityEngine;

public class ExperienceManager : MonoBehaviour
{
    /// <summary>
    /// Number of pickups created in the pool up front in Start.
    /// </summary>
    [SerializeField] private int _prewarm = 10;
    /// <summary>
    /// Cap on active pickups; at or above it, SpawnItem merges values instead of creating new
    /// items.
    /// </summary>
    [SerializeField] private int _maximumItems = 300;
    /// <summary>
    /// When true, the pause before the upgrade screen waits two seconds in TrailerSequence;
    /// otherwise PauseLerp runs at once with a 0.75 duration.
    /// </summary>
    [SerializeField] private bool _delayLevelUpForTrailer = true;

    public static ExperienceManager Current;

    [SerializeField] private UpgradeScreenUI _upgradeScreen;

    [Space]
    [SerializeField] private ProgressBarUI _progressBar;
    [SerializeField] private TMP_Text _levelText;

    /// <summary>
    /// Set while a level-up sequence runs, so overlapping LevelUp events only add to the pending
    /// count and play the effect.
    /// </summary>
    private bool _isInLevelingSequence = false;

    /// <summary>
    /// Levels gained since the upgrade screen last opened; PopLevelUp passes this count to the
    /// screen and resets it to zero.
    /// </summary>
    private int _outstandingLevels = 0;

    [Space]
    [SerializeField] private ExperienceItem _item;
    private ObjectPool _experienceItemPool;

    [SerializeField] private RepoolAfterDelay _levelUpPrefab;
    
    [Space]
    [SerializeField] private AudioClip _levelUp;

    public bool IsMaxLevel => RunProfile.Current.UpgradeProfile.IsMaxLevel;

    private void Start() {
        Current = this;

        _progressBar.SetHealthBar(0f, true);

        ObjectPoolManager.Prewarm(_item, _prewarm);
        _experienceItemPool = ObjectPoolManager.GetPool(_item);

        ExperienceProfile.OnExperienceChanged += ExperienceChanged;
        ExperienceProfile.OnLevelUp += LevelUp;
    }

    private void OnDestroy() {
        ExperienceProfile.OnExperienceChanged -= ExperienceChanged;
        ExperienceProfile.OnLevelUp -= LevelUp;
    }

    private void Update() {
        // Editor-only debug keys: Space grants NextXP experience while unpaused, and holding the
        // right mouse button adds lives until MaximumLives.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.Space)) {
            if (!TimeManager.IsPaused) {
                RunProfile.Current.ExperienceProfile.ApplyXP(RunProfile.Current.ExperienceProfile.NextXP);
            }
        }

        if (Application.isEditor && Input.GetMouseButton(1)) {
            if (RunProfile.Current.UpgradeProfile.CurrentLives < RunProfile.Current.UpgradeProfile.MaximumLives) {
                RunProfile.Current.UpgradeProfile.DebugAddLives();
            }
        }
    }

    private void ExperienceChanged(float current, float required) {
        SetExperienceBar();
    }

    private void SetExperienceBar() {
        // While a level-up is pending or at max level the bar shows full, not partial progress
        // toward the next level.
        if (_outstandingLevels > 0 || IsMaxLevel) {
            _progressBar.SetHealthBar(1f, false);
            return;
        }

        _progressBar.SetHealthBar(RunProfile.Current.ExperienceProfile.ExperiencePercentage, false);
    }

    private void LevelUp(int level) {
        // Level-ups after game over are ignored entirely, with no effect, sound or pause.
        if (LevelManager.Current.IsGameOver) return;

        _outstandingLevels++;

        SetExperienceBar();

        StartLevelSequence();

        if (_levelUp != null) {
            SoundManager.PlaySoundOnce(_levelUp, 1f);
        }
    }

    public void StartLevelSequence() {
        // The pooled effect plays at the player for every level gained, even when a sequence is
        // already running.
        var pool = ObjectPoolManager.GetPool(_levelUpPrefab);
        var levelUpEffect = pool.Get<RepoolAfterDelay>();
        levelUpEffect.WakeFromPool(pool);
        levelUpEffect.transform.position = LevelManager.Current.PlayerPosition;

        // Only the first of overlapping level-ups sets up invincibility, music and the pause;
        // later ones just raise _outstandingLevels.
        if (_isInLevelingSequence) return;

        _isInLevelingSequence = true;

        LevelManager.Current.Player.SetInvincible(2f);

        MusicPlayer.Instance.ChangeSnapshot(MusicPlayer.Instance.PausedSnapshot, 0.75f);

        if (_delayLevelUpForTrailer) {
            StartCoroutine(TrailerSequence());
        }
        else {
            TimeManager.PauseLerp(() => { PopLevelUp();}, 0.75f);
        }
    }

    private IEnumerator TrailerSequence() {
        // Fixed two-second delay, then the pause and PopLevelUp follow with a zero lerp duration.
        yield return new WaitForSeconds(2f);
        
        TimeManager.PauseLerp(() => { PopLevelUp();}, 0f);
    }

    public void PopLevelUp() {
        if (LevelManager.Current.IsGameOver) return;

        // At max level no upgrade screen opens: pending levels are discarded and the sequence ends
        // directly.
        if (IsMaxLevel) {
            _outstandingLevels = 0;
            EndLevelSequence();
            return;
        }

        // Running tweens are killed and scale reset so repeated punches don't stack;
        // SetUpdate(true) lets the punch play on unscaled time while paused.
        _levelText.transform.DOKill();
        _levelText.transform.localScale = Vector3.one;
        _levelText.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 10, 1f).SetUpdate(true);
        _levelText.text = $"Lv{RunProfile.Current.ExperienceProfile.CurrentLevel}";
        // All pending levels go to one screen, e.g. three LevelUp events before this call give one
        // screen with a count of 3; EndLevelSequence runs when it closes.
        _upgradeScreen.ShowUpgradeScreen(_outstandingLevels, EndLevelSequence);

        _outstandingLevels = 0;
    }

    public void EndLevelSequence() {
        _isInLevelingSequence = false;

        // Reaching max level sends every remaining pickup homing in and keeps the bar full.
        if (IsMaxLevel) {
            CollectAllItems();
            SetExperienceBar();
        }

        // After game over, music and time are restored almost at once and abilities are not
        // refreshed.
        if (LevelManager.Current.IsGameOver) {
            MusicPlayer.Instance.ChangeSnapshot(MusicPlayer.Instance.UnpausedSnapshot, 0.01f);
            TimeManager.UnpauseLerp(null, 0.05f);
            return;
        }

        LevelManager.Current.Player.RefreshAbilities();

        _progressBar.SetHealthBar(RunProfile.Current.ExperienceProfile.ExperiencePercentage, true);

        MusicPlayer.Instance.ChangeSnapshot(MusicPlayer.Instance.UnpausedSnapshot, 0.75f);
        TimeManager.UnpauseLerp(null, 0.75f);
    }

    public void CollectAllItems() {
        if (LevelManager.Current.IsGameOver) return;

        // Items in the pool are cast to ExperienceItem, the only type this pool is built from.
        foreach (var experienceItem in _experienceItemPool.ActiveItems) {
            (experienceItem as ExperienceItem).BeginHoming();
        }
    }

    public void SpawnItem(Vector2 position, Vector2 direction, int count, int value) {
        // No pickups spawn at max level, or for a count of zero or less.
        if (count <= 0 || IsMaxLevel) return;

        for (int i = 0; i < count; i++) {
            // At the cap, the first active pickup outside BulletActiveArea is pooled and replaced
            // by one at the spawn point that carries both values, e.g. an off-area 5 and a new 3
            // become one pickup worth 8.
            if (_experienceItemPool.ActiveCount >= _maximumItems) {
                var found = false;

                foreach (var activeItem in _experienceItemPool.ActiveItems) {
                    var experience = activeItem as ExperienceItem;
                    if (!LevelManager.Current.IsPointInActiveArea(experience.transform.position, LevelManager.Current.BulletActiveArea)) {
                        var existingValue = experience.Value;
                        experience.CleanUpAndPool();

                        CreateItem(position, direction, existingValue + value);
                        found = true;
                        break;
                    }
                }

                // If every pickup is inside the area, a random active one absorbs the value
                // through AbsorbMaxSpawn.
                if (!found) {
                    var randomItem = _experienceItemPool.ActiveItems.RandomElement() as ExperienceItem;
                    randomItem.AbsorbMaxSpawn(value);
                }
                // Skips CreateItem, so the active count does not grow past the cap.
                continue;
            }

            CreateItem(position, direction, value);
        }
    }

    private void CreateItem(Vector2 position, Vector2 direction, int value) {
        var experience = _experienceItemPool.Get<ExperienceItem>();
        // The spawn point is clamped vertically to the level bounds with a margin of 1.
        experience.transform.position = LevelManager.Current.ConstrainPointInBoundsY(position, 1f);
        experience.gameObject.SetActive(true);
        experience.WakeFromPool(direction, value, CollectableType.XP, _experienceItemPool);
    }
}
