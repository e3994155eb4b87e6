/*
 * Fires one enemy's bullet pattern over time, wave by wave, from an object pool. After
 * construction nothing happens until Start arms it with the template's starting delay; Tick, given
 * the elapsed time, then counts a timer down and, each time it runs out, either begins a new wave
 * or fires bullets. NewWave sets the shared state Tick reads: the base direction, the current
 * pulse, the bullets left and the fan of angles. When the template's wave count is reached the
 * controller is told and the pattern stops; a negative count repeats waves forever.
 */
using Selrelia.ObjectPooling;
using UnityEngine;

[System.Serializable]
public class BulletPattern
{
    private BulletPatternTemplate _template;
    private EnemyBulletPatternController _controller;

    private float _nextTrigger;
    private int _bulletsRemaining;

    private int _wave;

    private Vector2 _direction;
    private BulletPatternPulse _pulseCurrent;

    private float _angleCurrent;
    private float _angleStep;

    public bool IsPlaying { get; private set; }

    public BulletPattern(BulletPatternTemplate template, EnemyBulletPatternController controller)
    {
        _template = template;
        _controller = controller;
        Reset();
    }

    public void Reset()
    {
        IsPlaying = false;
    }

    public void Start()
    {
        IsPlaying = true;
        _wave = 0;
        _bulletsRemaining = 0;

        _pulseCurrent = _template.Pulse;
        
        _nextTrigger = _template.StartingDelay;
    }

    private void Finished()
    {
        _controller.BulletPatternFinished();
        Reset();
    }

    private void NewWave()
    {
        _wave++;

        // && binds tighter than ||, so the first-wave-only modes match only on wave 1; on later
        // waves no branch matches and the previous direction is kept.
        if (_template.Aiming == BulletPatternTemplate.BulletPatternAiming.RandomFirstWaveOnly && _wave == 1 ||
            _template.Aiming == BulletPatternTemplate.BulletPatternAiming.RandomAngleEachWave)
        {
            _direction = UnityEngine.Random.insideUnitCircle.normalized;
        }
        else if (_template.Aiming == BulletPatternTemplate.BulletPatternAiming.PlayerFirstWave && _wave == 1 ||
            _template.Aiming == BulletPatternTemplate.BulletPatternAiming.PlayerEachWave)
        {
            _direction = (LevelManager.Current.PlayerPosition - GetOrigin()).normalized;
        }
        else if (_template.Aiming == BulletPatternTemplate.BulletPatternAiming.Absolute)
        {
            _direction = Vector2.right;
        }
        else if (_template.Aiming == BulletPatternTemplate.BulletPatternAiming.OptionAngle)
        {
            _direction = GetOptionAngle();
        }

        // Normalizing a zero vector gives zero, for example when the player stands exactly on the
        // origin, so a random direction is used instead.
        if (_direction == Vector2.zero)
        {
            _direction = UnityEngine.Random.insideUnitCircle.normalized;
        }

        if(_wave == 1)
        {
            // Wave 1 copies the template pulse; later waves apply PulseMod to the running pulse,
            // so the change compounds from wave to wave.
            _pulseCurrent = new BulletPatternPulse(_template.Pulse);
        }
        else if(_template.PulseLogic == BulletPatternTemplate.BulletPatternPulseLogic.Add)
        {
            _pulseCurrent += _template.PulseMod;
        }
        else
        {
            _pulseCurrent *= _template.PulseMod;
        }

        // A fractional count rounds up: 2.3 bullets fires 3.
        _bulletsRemaining = Mathf.CeilToInt(_pulseCurrent.Bullets);

        if(_bulletsRemaining <= 1)
        {
            _angleCurrent = 0f;
            _angleStep = 0f;
        }
        else
        {
            // A full circle uses one step per bullet so the first and last do not overlap at ±180.
            // With 90 degrees and 4 bullets: count 3, start -45, step 30, giving -45, -15, 15, 45;
            // with 360 degrees and 4 bullets: -180, -90, 0, 90.
            int count = _pulseCurrent.AcrossAngle == 360f ? _bulletsRemaining : _bulletsRemaining - 1;
            _angleCurrent = _pulseCurrent.AcrossAngle / -2f;
            _angleStep = _pulseCurrent.AcrossAngle / Mathf.Max(count, 1);
        }
    }

    public void Tick(float delta)
    {
        if(IsPlaying == false)
        {
            return;
        }

        _nextTrigger -= delta;

        if(_nextTrigger > 0)
        {
            return;
        }

        if(_bulletsRemaining <= 0)
        {
            // Waves is 0: the first trigger finishes at once without firing.
            if (_wave < _template.Waves || _template.Waves < 0)
            {
                if (LevelManager.Current.IsGameOver)
                {
                    // On game over the pattern stops without notifying the controller.
                    Reset();
                    return;
                }

                // NewWave leaves the timer at or below zero, so the next Tick fires the wave's
                // first shot.
                NewWave();
                return;
            }
            else
            {
                Finished();
                return;
            }
        }

        // A ShotDelay of zero or less fires the whole wave in one Tick; otherwise one bullet per
        // trigger.
        int bulletsToFire = _pulseCurrent.ShotDelay <= 0 ? _bulletsRemaining : 1;

        Sprite sprite = null;
        if(_template.WaveBulletSpriteOverride != null && _template.WaveBulletSpriteOverride.Length > 0)
        {
            // Sprites cycle by wave: with 3 overrides, wave 4 uses index 0.
            int index = (_wave - 1) % _template.WaveBulletSpriteOverride.Length;
            sprite = _template.WaveBulletSpriteOverride[index];
        }

        for(int i = 0; i < bulletsToFire; i++)
        {
            ObjectPool pool = ObjectPoolManager.GetPool(Game.Config.EnemyBullet);
            EnemyBullet bullet = pool.Get<EnemyBullet>();

            Vector2 direction = MathUtils.RotateVector2(_direction, Mathf.Deg2Rad * _angleCurrent);
            direction = MathUtils.RotateVector2(direction, Mathf.Deg2Rad * _pulseCurrent.OffsetAngle);
            if (_pulseCurrent.RandomAngle != 0f)
            {
                // The jitter spans half of RandomAngle each way: 20 gives ±10 degrees.
                direction = MathUtils.RotateVector2(direction, Mathf.Deg2Rad * UnityEngine.Random.Range(-_pulseCurrent.RandomAngle, +_pulseCurrent.RandomAngle) * 0.5f);
            }

            Vector2 origin;
            if(_template.UseOptions == false || _template.FireFromOriginNotOption == true)
            {
                origin = _controller.Owner.transform.position;
            }
            else
            {
                origin = GetOrigin();
            }

            // The bullet is pushed out along its own final direction, so a fan spawns on an arc.
            origin += _template.SpawnDistance * direction;

            bullet.transform.position = origin;
            bullet.Populate(pool, direction, _pulseCurrent, _template.BulletTemplate, sprite);

            _bulletsRemaining--;
            _angleCurrent += _angleStep;
        }

        if(Game.Config.SfxEnemyShot != null)
        {
            SoundManager.PlaySoundOnce(Game.Config.SfxEnemyShot);
        }

        // Adding rather than assigning carries any overshoot: at -0.02 with ShotDelay 0.1 the next
        // shot comes in 0.08. After the wave's last bullet, WaveDelay passes before the next wave
        // starts.
        _nextTrigger += _bulletsRemaining > 0 ? _pulseCurrent.ShotDelay : _pulseCurrent.WaveDelay;
    }

    public Vector2 GetOrigin()
    {
        if(_template.UseOptions == false)
        {
            return _controller.Owner.transform.position;
        }

        return _controller.Owner.OptionTransforms[_template.OptionIndex].transform.position;
    }

    public Vector2 GetOptionAngle()
    {
        Vector2 origin = GetOrigin();
        // Points from the option toward the owner; without options both positions match, the
        // result is zero and NewWave picks a random direction.
        return ((Vector2)_controller.Owner.transform.position - origin).normalized;
    }
}
