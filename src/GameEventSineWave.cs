/*
 * Shows one side warning, then spawns a row of pooled enemies that move in a sine pattern. Start
 * picks a random side and height and builds a sequence whose callback creates the warning UI,
 * whose own completion callback is Spawn. The object destroys itself five seconds after the
 * sequence completes.
 */
using DG.Tweening;
using UnityEngine;
using Selrelia.ObjectPooling;

public class GameEventSineWave : MonoBehaviour
{
    [SerializeField] private GameEventWarningUI _warningPrefab;
    
    [SerializeField] private Enemy _enemyPrefab;
    [SerializeField] private EnemyTemplate _enemyTemplate;

    [Space]
    [SerializeField] private float _warningTime = 3f;

    [SerializeField] private float _offsetStartX = -30f;

    [SerializeField] private int _spawns = 1;
    [SerializeField] private float _spawnSpacing = 1f;
    [SerializeField] private float _spawnHeightSpacing = 1f;

    [Space]
    [SerializeField] private float[] _positionY = { 10f };

    private bool flipX = false;

    private float _sign = 1f;
    private float _height = 0f;

    private void Start() {
        flipX = Random.Range(0f, 1f) > 0.5f;
        _sign = flipX ? -1f : 1f;

        _height = _positionY.RandomElement();

        var sequence = DOTween.Sequence();
        {
            sequence.AppendCallback(() => { FlyByWarning();});
            sequence.AppendInterval(_warningTime);
        }

        sequence.OnComplete(() => {
            Destroy(gameObject, 5f);
        });
    }

    private void FlyByWarning() {
        var instance = Object.Instantiate(_warningPrefab);

        instance.Populate(flipX, _height, Spawn);
    }

    private void Spawn() {
        var pool = ObjectPoolManager.GetPool(_enemyPrefab);

        var position = new Vector2(transform.position.x + _offsetStartX * _sign, _height);

        var sineStart = 0f;

        // Spacing points away from the entry side: with sign 1 the row starts at -30 from the
        // anchor and, with spacing 1, runs at -30, -31, -32.
        _spawnSpacing *= -_sign;

        for (int i = 0; i < _spawns; i++) {
            var enemy = pool.Get<Enemy>();
            enemy.transform.position = position;
            enemy.Setup(_enemyTemplate, 1f, true);
            enemy.SetupSine(sineStart);
            enemy.WakeFromPool(pool);

            position.x += _spawnSpacing;
            // Each enemy's sine phase is offset by _spawnHeightSpacing so the row forms a wave,
            // not a line.
            sineStart += _spawnHeightSpacing;
        }
    }

    private void LateUpdate() {
        // Keeps the anchor on LevelManager's PlayerPositionX every frame.
        transform.position = LevelManager.Current.PlayerPositionX;
    }
}
