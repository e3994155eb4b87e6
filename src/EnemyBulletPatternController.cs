/*
 * Runs one enemy's attack cycle as a state machine that Tick advances every frame. Passive counts
 * down an aggro timer, Warning waits out a firing delay, Firing ticks every bullet pattern and
 * fires timed events, and Finished hands control back to the owner Enemy. Reset picks the pattern
 * and event templates for the current difficulty and sets how many finish signals end a cycle.
 * Each BulletPattern is given this controller, and BulletPatternFinished counts the signals.
 * Bullet events change live pooled bullets by tag and can run owner-specific triggers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selrelia.ObjectPooling;
using DG.Tweening;
using UnityEngine;

public class EnemyBulletPatternController {
    public Enemy Owner { get; private set; }
    /// <summary>
    /// True only while warning or firing; Passive, Finished and Stopped all count as inactive.
    /// </summary>
    public bool IsActive => _controllerState == ControllerState.Warning || _controllerState == ControllerState.Firing;

    private EnemyTemplate _enemyTemplate;
    private List<BulletPattern> _bulletPatterns = new List<BulletPattern>();
    private List<BulletPatternEventTemplate> _bulletEvents = new List<BulletPatternEventTemplate>();
    /// <summary>
    /// Subtracted from the horizontal distance to the player, so the enemy still counts as in range
    /// up to 0.5 units beyond IdealAggroRange.
    /// </summary>
    private const float _aggroRangeBuffer = 0.5f;

    private ControllerState _controllerState;

    private int _finishedBulletPatterns;
    private float _aggroTimeRemaining;
    private float _warningTimeRemaining;
    private float _eventTiming;
    /// <summary>
    /// Number of finish signals that end a firing cycle: one per bullet pattern plus one per
    /// triggered event. Example: two patterns and one event need three calls to
    /// BulletPatternFinished.
    /// </summary>
    private float _neededFinishEvents;

    public EnemyBulletPatternController(Enemy owner, EnemyTemplate enemyTemplate) {
        Owner = owner;
        _enemyTemplate = enemyTemplate;

        Reset();
    }

    /// <summary>
    /// Rebuilds state for a fresh cycle. Tick also calls it after a finished cycle when the enemy
    /// does not charge, so events removed while firing come back and the patterns are new
    /// instances.
    /// </summary>
    private void Reset() {
        _eventTiming = 0f;
        _aggroTimeRemaining = _enemyTemplate.AggroTime;

        _controllerState = ControllerState.Passive;

        _bulletPatterns.Clear();
        foreach (BulletPatternTemplateSelector patternSelector in _enemyTemplate.BulletPatternTemplateSelections) {
            BulletPatternTemplate patternTemplate = patternSelector.GetPattern(RunProfile.Current.Difficulty);

            if (patternTemplate != null) {
                _bulletPatterns.Add(new BulletPattern(patternTemplate, this));
            }
        }

        _bulletEvents.Clear();
        // A selector with no event for this difficulty is skipped, as patterns are above.
        foreach (BulletPatternEventSelector eventSelector in _enemyTemplate.BulletEventTemplateSelections) {
            BulletPatternEventTemplate bulletEvent = eventSelector.GetEvent(RunProfile.Current.Difficulty);

            if (bulletEvent != null) {
                _bulletEvents.Add(bulletEvent);
            }
        }

        // Counted before firing, so removing triggered events from _bulletEvents later does not
        // lower the target.
        _neededFinishEvents = _bulletPatterns.Count + _bulletEvents.Count;

        // With no patterns the owner is told to charge at once and the controller stops, even when
        // events exist.
        if(_bulletPatterns.Count == 0) {
            Owner.OnBulletPatternFinished(true);
            _controllerState = ControllerState.Stopped;
        }

        // If there are no bullet patterns, the object will just be a sit still and blow up
    }

    #region External controls
    /// <summary>
    /// Skips the aggro countdown. _eventTiming is left as it is, and the finished count is zeroed
    /// when the warning ends.
    /// </summary>
    public void StartAtWarning() {
        _controllerState = ControllerState.Warning;
        _warningTimeRemaining = _enemyTemplate.DelayBeforeFiring;
    }

    /// <summary>
    /// Only StartAtWarning moves the controller out of Stopped again, because Tick returns early in
    /// that state.
    /// </summary>
    public void Stop() {
        foreach (BulletPattern bulletPattern in _bulletPatterns) {
            bulletPattern.Reset();
        }

        _controllerState = ControllerState.Stopped;
    }
    #endregion

    #region BulletLogic
    // Called every frame
    public void Tick() {
        if(_controllerState == ControllerState.Stopped) {
            return;
        }

        // A finished cycle is handled on the next Tick: charging enemies stop, and the others
        // rearm in Passive with a fresh aggro timer and rebuilt lists.
        if(_controllerState == ControllerState.Finished) {
            if (_enemyTemplate.ShouldChargeAfterFiring) {
                this.Owner.OnBulletPatternFinished(true);
                _controllerState = ControllerState.Stopped;
            } else {
                this.Owner.OnBulletPatternFinished(false);
                _controllerState = ControllerState.Passive;
                Reset();
            }
            return;
        }

        if(_controllerState == ControllerState.Passive) {
            // Only the x distance counts. Example: enemy at x 10, player at x 4, IdealAggroRange
            // 5: 6 - 0.5 = 5.5 > 5, so the enemy is out of range.
            bool isInnerRange = (Mathf.Abs(Owner.transform.position.x - LevelManager.Current.PlayerPositionX.x) - _aggroRangeBuffer) <= _enemyTemplate.IdealAggroRange;

            // Out of range the timer drains at OutOfRangeAggroMod times normal speed. Example:
            // AggroTime 3 with a mod of 0.5 takes 6 seconds out of range and 3 in range.
            _aggroTimeRemaining -= isInnerRange ? Time.deltaTime : Time.deltaTime * _enemyTemplate.OutOfRangeAggroMod;

            if (_aggroTimeRemaining < 0f) {

                // Pooled warning particles are placed on the enemy and then follow it, and the
                // firing delay starts in the same frame.
                ObjectPool objectPool = ObjectPoolManager.GetPool(Game.Config.EnemyWarningParticles);
                RepoolAfterDelay warningParticles = objectPool.Get<RepoolAfterDelay>();
                warningParticles.transform.position = Owner.transform.position;
                warningParticles.WakeFromPool(objectPool);
                warningParticles.FollowTransform = Owner.transform;

                _controllerState = ControllerState.Warning;
                _warningTimeRemaining = _enemyTemplate.DelayBeforeFiring;
            }
            return;
        }

        if(_controllerState == ControllerState.Warning) {
            _warningTimeRemaining -= Time.deltaTime;
            if (_warningTimeRemaining < 0f) {
                // Zeroed here so each firing cycle counts its finish signals from scratch.
                _finishedBulletPatterns = 0;

                foreach(BulletPattern bulletPattern in _bulletPatterns) {
                    bulletPattern.Start();
                }

                _controllerState = ControllerState.Firing;
            }
            return;
        }

        if(_controllerState == ControllerState.Firing) {
            TickFiring();
        }
    }

    private enum ControllerState {
        Passive, 
        Warning,
        Firing,
        Finished,
        Stopped
    }

    private void TickFiring() {
        foreach (BulletPattern bulletPattern in _bulletPatterns) {
            bulletPattern.Tick(Time.deltaTime);
        }

        // Event time keeps counting through the whole Firing state and only Reset sets it back to
        // zero, so each TriggerTime is measured from firing after a Reset.
        _eventTiming += Time.deltaTime;
        if (_bulletEvents.Count > 0) {
            ObjectPool bulletPool = ObjectPoolManager.GetPool(Game.Config.EnemyBullet);

            // Triggered events are collected and removed after the loop, because removing from
            // _bulletEvents while enumerating it would throw. Removal also means each event fires
            // only once.
            List<BulletPatternEventTemplate> toRemove = new List<BulletPatternEventTemplate>();
            foreach(BulletPatternEventTemplate bulletEvent in _bulletEvents) {
                if(_eventTiming >= bulletEvent.TriggerTime) {
                    // Each triggered event counts as one finish signal toward _neededFinishEvents.
                    BulletPatternFinished();
                    toRemove.Add(bulletEvent);

                    if(bulletEvent.ParticlesOnOwner != null) {
                        GameObject particles = GameObject.Instantiate(bulletEvent.ParticlesOnOwner, Owner.transform.position, Quaternion.identity);
                        particles.transform.SetParent(Owner.transform);
                        // The particle instance is parented to the enemy and is destroyed after 10
                        // seconds.
                        GameObject.Destroy(particles, 10f);
                    }

                    if(bulletEvent.Sfx != null) {
                        SoundManager.PlaySoundOnce(bulletEvent.Sfx, 1f);
                    }

                    if (!string.IsNullOrEmpty(bulletEvent.AnimatorTrigger)) {
                        Owner.GetComponentInChildren<Animator>().SetTrigger(bulletEvent.AnimatorTrigger);
                    }

                    if (bulletEvent.MeilingTrigger) {
                        Owner.HackyMeilingTrigger();
                    }

                    if (bulletEvent.FlandreTrigger) {
                        FlandreSword flandreSword = this.Owner.GetComponent<FlandreSword>();
                        if(flandreSword != null) {
                            flandreSword.TriggerSword();
                        }
                    }

                    if (bulletEvent.SakuyaTrigger) {
                        HackySakuyaTrigger(bulletEvent);
                    }

                    if (bulletEvent.RumiaTrigger) {
                        this.Owner.HackyRumiaTrigger(bulletEvent.RumiaCanHomeTowards);
                    }

                    // Only active pooled bullets whose Tag equals the event's BulletTag are
                    // changed, and each change flag applies independently.
                    foreach (EnemyBullet activeBullet in bulletPool.ActiveItems) {
                        if (activeBullet.Tag != bulletEvent.BulletTag) {
                            continue;
                        }
                        if (bulletEvent.DoChangeTag) {
                            activeBullet.ChangeTag(bulletEvent.NewTag);
                        }
                        if (bulletEvent.DoChangeSpeed) {
                            activeBullet.ChangeSpeed(bulletEvent.EndSpeed, bulletEvent.LerpTime);
                        }
                        if (bulletEvent.DoRandomiseDirection) {
                            activeBullet.ChangeDirection(UnityEngine.Random.insideUnitCircle.normalized);
                        }
                    }
                }
            }

            foreach(BulletPatternEventTemplate item in toRemove) {
                _bulletEvents.Remove(item);
            }
        }
    }

    /// <summary>
    /// Pauses game time and plays a DOTween sequence set to ignore time scale, so it runs while
    /// paused: three waves of knives, then an unpause. Example: knifeCount 3 gives an interval of
    /// 2.3 / 4 = 0.575 s and waves at 0, 120 and 240 degrees (360 / 3 in integer division), with
    /// the unpause 2.3 s after the start.
    /// </summary>
    private void HackySakuyaTrigger(BulletPatternEventTemplate bulletEvent) {
        TimeManager.Pause();
        Sequence sakuyaSequence = DOTween.Sequence();
        sakuyaSequence.SetUpdate(true);

        int knifeCount = RunProfile.Current.Difficulty.BulletPatternIndex > 1 ? 3 : 3;
        float interval = 2.3f / (knifeCount + 1);

        float currentAngle = 0f;
        int totalAngle = 360;
        float angleDelta = totalAngle / knifeCount;
        for(int i = 0; i < knifeCount; i++) {
            // Copied on each iteration so that each callback keeps its own wave angle instead of
            // the value left after the loop.
            float waveAngle = currentAngle;
            sakuyaSequence.AppendInterval(interval);
            sakuyaSequence.AppendCallback(() => {
                SpawnSakuyaBullets(waveAngle, bulletEvent.BulletTag, bulletEvent);
            });
            currentAngle += angleDelta;
        }

        sakuyaSequence.AppendInterval(interval);
        sakuyaSequence.AppendCallback(() => {
            TimeManager.Unpause(true);
        });
        sakuyaSequence.Play();
    }
    /// <summary>
    /// Each bullet carrying the tag spawns one knife at its position, aimed at the player and then
    /// rotated by the wave angle, which is converted to radians.
    /// </summary>
    private void SpawnSakuyaBullets(float angle, string tag, BulletPatternEventTemplate bulletEvent) {
        ObjectPool bulletPool = ObjectPoolManager.GetPool(Game.Config.EnemyBullet);
        // Need to cast to list here to avoid enumeration issues
        foreach (EnemyBullet activeBullet in bulletPool.ActiveItems.ToList()) {
            if (activeBullet.Tag != tag) {
                continue;
            }

            Vector2 direction = (LevelManager.Current.PlayerPosition - (Vector2)activeBullet.transform.position).normalized;
            direction = MathUtils.RotateVector2(direction, angle * Mathf.Deg2Rad);

            EnemyBullet knife = bulletPool.Get<EnemyBullet>();
            knife.transform.position = (Vector2)activeBullet.transform.position;
            knife.Populate(bulletPool, direction, bulletEvent.SakuyaKnifePulse, bulletEvent.SakuyaKnifeBulletTemplate, null);
        }
    }

    /// <summary>
    /// Called here once per triggered event; BulletPattern instances are also given this
    /// controller. Once the count reaches _neededFinishEvents, the next Tick handles the Finished
    /// state.
    /// </summary>
    public void BulletPatternFinished() {
        _finishedBulletPatterns++;

        if(_finishedBulletPatterns >= _neededFinishEvents) {
            _controllerState = ControllerState.Finished;
        }
    }
    #endregion
}
