/*
 * Runs a timed flyby event anchored to the gameplay camera. Start builds a DOTween sequence of
 * bullet waves and then laser waves, with counts chosen by the difficulty's BulletPatternIndex and
 * clamped to each array's last entry. Each wave creates a warning UI whose completion callback
 * starts either a straight flyby of the enemy across the view or a horizontal beam that damages
 * the player inside its band. The height flips sign on every wave, and the side flips after each
 * flyby. When the sequence completes, the enemy is destroyed and this object five seconds later;
 * OnDestroy kills the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameEventMarisaFlyby : MonoBehaviour
{
    [SerializeField] private GameEventWarningUI _warningPrefab;
    
    [SerializeField] private Enemy _marisaFlyby;
    [SerializeField] private EnemyTemplate _marisaFlybyTemplate;

    [Space]
    [SerializeField] private LineRenderer _beam;
    [SerializeField] private ParticleSystem _warningParticles;
    [SerializeField] private ParticleSystem _laserParticles;

    [Space]
    [SerializeField] private AudioSource _masterSparkSfx;

    [Space]
    [SerializeField] private float _marisaWarningTime = 3f;
    [SerializeField] private float _marisaFlybyTime = 3f;
    [SerializeField] private float _marisaBreakTime = 3f;

    [SerializeField] private float _offsetStartX = -30f;
    [SerializeField] private float _offsetEndX = 60f;

    [Space]
    [SerializeField] private float[] _positionY = { 10f };

    [SerializeField] private float _warningDuration = 1f;
    [SerializeField] private float _laserDuration = 5f;
    [SerializeField] private float _laserGirth = 10f;

    [Header("Seperated")]
    [SerializeField] private int[] _bulletWaves = new[] { 3, 3, 3, 3};
    [SerializeField] private int[] _laserWaves = new [] { 1, 1, 1, 1 };

    private bool _isLaserActive = false;
    
    private bool _flipX = false;
    private float _height = 0f;

    private Sequence _sequence;

    private void Start() {
        _warningParticles.Stop();
        _laserParticles.Stop();
        _beam.SetActiveIfExists(false);
        _isLaserActive = false;

        _marisaFlyby.Setup(_marisaFlybyTemplate, 1f, false);
        // Unparented so LateUpdate's camera following doesn't drag it; the flyby tween places it
        // in world space.
        _marisaFlyby.transform.SetParent(null);
        _marisaFlyby.gameObject.SetActive(false);

        _height = _positionY.RandomElement();
        // The int range gives 0 to 99, so values 51 to 99 flip, slightly under half the time.
        _flipX = Random.Range(0, 100) > 50f;

        // One wave slot is warning, flyby and break, 3 + 3 + 3 = 9 seconds by default; laser slots
        // add 2.75 seconds.
        var waveTime = (_marisaWarningTime + _marisaFlybyTime + _marisaBreakTime);
        var sequence = _sequence = DOTween.Sequence();
        {
            var count = _bulletWaves[Mathf.Min(RunProfile.Current.Difficulty.BulletPatternIndex, _bulletWaves.Length - 1)];
            for (int i = 0; i < count; i++) {
                sequence.AppendCallback(() => { FlyByWarning(); });
                sequence.AppendInterval(waveTime);
            }
        }

        {
            var waves = _laserWaves[Mathf.Min(RunProfile.Current.Difficulty.BulletPatternIndex, _laserWaves.Length - 1)];
            for (int i = 0; i < waves; i++) {
                sequence.AppendCallback(() => { FlyByWarningLaser(); });
                sequence.AppendInterval(waveTime + 2.75f);
            }
        }

        sequence.OnComplete(() => {
            Destroy(_marisaFlyby.gameObject);
            Destroy(gameObject, 5f);
        });
    }

    private void OnDestroy() {
        _sequence.Kill();
    }

    private void FlyByWarning() {
        // The sign flips before each wave, so with the default 10 the first warning is at -10, the
        // next at 10, and so on.
        _height *= -1;

        var instance = Object.Instantiate(_warningPrefab);

        instance.Populate(_flipX, _height, FlyBy);
    }

    private void FlyBy() {
        // Offsets are mirrored when flipped: by default the enemy crosses from -30 to 60 relative
        // to the camera, or from 30 to -60.
        var offsetStart = _offsetStartX * (_flipX ? -1f : 1f);
        var offsetEnd = _offsetEndX * (_flipX ? -1f : 1f);

        var start = (Vector2) transform.position + new Vector2(offsetStart, _height);
        var end = (Vector2) transform.position + new Vector2(offsetEnd, _height);

        // Flipped after the path is computed, so the next flyby crosses the other way.
        _flipX = !_flipX;

        _marisaFlyby.gameObject.SetActive(true);
        _marisaFlyby.transform.position = start;

        _marisaFlyby.transform.DOMove(end, _marisaFlybyTime).SetEase(Ease.Linear).OnComplete(() => { FlybyEnd();});
        _marisaFlyby.HandleSpriteFlip(true);
    }

    private void FlybyEnd() {
        _marisaFlyby.gameObject.SetActive(false);
    }

    private void FlyByWarningLaser() {
        _height *= -1;

        var instance = Object.Instantiate(_warningPrefab);

        instance.Populate(_flipX, _height, FlyByLaserSequence);
    }

    private void FlyByLaserSequence() {
        StartCoroutine(FlyByLaserSequenceRoutine());
    }

    private IEnumerator FlyByLaserSequenceRoutine() {
        // Local positions relative to this object, which follows the camera, keep the beam on
        // screen.
        var position = new Vector2(0, _height);

        _warningParticles.transform.localPosition = position;
        _laserParticles.transform.localPosition = position;

        _warningParticles.Play();

        _beam.transform.localPosition = position;
        _beam.SetActiveIfExists(true);

        _beam.startWidth = 0f;
        _beam.endWidth = 0f;

        // The beam widens to a thin 0.25 warning line over 0.25 seconds, then after
        // _warningDuration - 0.25 seconds grows to width 10.
        DOTween.To(() => { return _beam.startWidth;}, (x) => { _beam.startWidth = x;}, 0.25f, 0.25f);
        DOTween.To(() => { return _beam.endWidth; }, (x) => {_beam.endWidth = x;}, 0.25f, 0.25f);

        yield return new WaitForSeconds(_warningDuration - 0.25f);

        DOTween.To(() => { return _beam.startWidth;}, (x) => { _beam.startWidth = x;}, 10f, 0.25f);
        DOTween.To(() => { return _beam.endWidth; }, (x) => {_beam.endWidth = x;}, 10f, 0.25f);

        _warningParticles.Stop();

        _masterSparkSfx.volume = SoundManager.FinalSoundVolume;
        _masterSparkSfx.Play();

        _laserParticles.Play();

        // Damage turns on 0.25 seconds after the widening starts, as the width tweens finish.
        yield return new WaitForSeconds(0.25f);

        _isLaserActive = true;

        yield return new WaitForSeconds(_laserDuration);

        _isLaserActive = false;
        _laserParticles.Stop();

        // The beam shrinks to nothing over one second after damage has stopped.
        DOTween.To(() => { return _beam.startWidth;}, (x) => { _beam.startWidth = x;}, 0f, 1f);
        DOTween.To(() => { return _beam.endWidth; }, (x) => {_beam.endWidth = x;}, 0f, 1f);

    }

    public void Update() {
        if (_isLaserActive) {
            // Only the vertical band is checked, with strict bounds: height 10 and girth 10 hit
            // when 5 < y < 15.
            var topBounds = _height + (_laserGirth / 2f);
            var bottomBounds = _height - (_laserGirth / 2f);

            var playerY = LevelManager.Current.PlayerPosition.y;

            if (playerY > bottomBounds && playerY < topBounds) {
                LevelManager.Current.Player.TryTakeDamage();
            }
        }
    }

    private void LateUpdate() {
        // Follows the camera on both axes every frame, after gameplay movement.
        transform.position = (Vector2) LevelManager.Current.GameplayCamera.transform.position;
    }
}
