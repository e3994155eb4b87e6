/*
 * Animates a blade when TriggerSword is called: the blade grows from _startingScale to
 * _endingScale over _extendDuration, spins around the pivot for _spinDuration, and shrinks back
 * over another _extendDuration. Reset then hides it at zero scale. The spin direction and a
 * starting angle of 0 or 180 degrees are picked at random on each trigger.
 */
using UnityEngine;

public class FlandreSword : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _spriteRenderer;

    [SerializeField] private Transform _blade;
    [SerializeField] private Transform _pivotPoint;

    [Space]
    [SerializeField] private Vector3 _startingScale;
    [SerializeField] private Vector3 _endingScale;

    [Space]
    [SerializeField] private float _extendDuration;
    [SerializeField] private float _spinDuration;

    [Space]
    [SerializeField] private float _spinSpeed;

    private bool _isLive;
    private float _sequenceTime;
    private Vector3 _rotation;
    private float _directionMod;
    private void Start() {
        Reset();
    }

    public void TriggerSword() {
        _isLive = true;
        _sequenceTime = 0f;
        // Range(0, 100) yields 0 to 99, and only 51 to 99 are above 50, so +1 comes up 49% of the
        // time.
        _directionMod = UnityEngine.Random.Range(0, 100) > 50 ? 1f : -1f;

        float originalRotation = UnityEngine.Random.Range(0, 100) > 50 ? 0f : 180f;
        _rotation = new Vector3(0f, 0f, originalRotation);
        _pivotPoint.transform.localRotation = Quaternion.Euler(_rotation);
    }

    private void Update() {
        if (_isLive == false) {
            return;
        }

        _sequenceTime += Time.deltaTime;

        // Example: an extend of 0.5 and a spin of 2 give a sequence of 3 seconds.
        if (_sequenceTime > _extendDuration + _spinDuration + _extendDuration) {
            Reset();
            return;
        }

        // Blade extension
        if(_sequenceTime < _extendDuration) {
            Vector3 scale = Vector3.Lerp(_startingScale, _endingScale, Mathf.Clamp01(_sequenceTime / _extendDuration));
            _blade.transform.localScale = scale;
            // The blade's local y offset equals its y scale, so it moves outward from the pivot as
            // it grows.
            _blade.transform.localPosition = new Vector3(0f, scale.y, 0f);
        // Blade shrink
        } else if(_sequenceTime > _extendDuration + _spinDuration) {
            float lerpTime = Mathf.Clamp01((_sequenceTime - _extendDuration - _spinDuration) / _extendDuration);
            Vector3 scale = Vector3.Lerp(_endingScale, _startingScale, lerpTime);
            _blade.transform.localScale = scale;

            _blade.transform.localPosition = new Vector3(0f, scale.y, 0f);

        // Blade spin
        } else {
            _blade.transform.localScale =_endingScale;
            _blade.transform.localPosition = new Vector3(0f, _endingScale.y, 0f);
            // _spinSpeed is in degrees per second, signed by the random direction. The angle is
            // applied to the pivot below in every phase.
            _rotation.z += _spinSpeed * Time.deltaTime * _directionMod;

        }
        _pivotPoint.transform.localRotation = Quaternion.Euler(_rotation);
    }

    private void Reset() {
        _isLive = false;
        // Zero scale hides the blade until the next trigger; Start calls this so the blade begins
        // hidden.
        _blade.transform.localScale = Vector3.zero;
        _blade.transform.localPosition = Vector3.zero;
    }

    private void OnDrawGizmos() {
        if (!Application.isPlaying) {
            return;
        }

        if (!_isLive) {
            return;
        }
    }
}
