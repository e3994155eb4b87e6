/*
 * Shows an animated side warning, then destroys itself and runs the given callback, which sets
 * when the event attacks.
 */
using DG.Tweening;
using UnityEngine;

public class GameEventWarningUI : MonoBehaviour
{
    [SerializeField] private RectTransform _frameTransform;

    [SerializeField] private float _startingOffset = 3f;
    [SerializeField] private float _positionX = 25.3f;

    [SerializeField] private AudioClip _warningClip;

    public void Populate(bool isRight, float height, System.Action callback) {
        transform.position = LevelManager.Current.PlayerPositionX;

        var position = new Vector2(isRight ? _positionX : -_positionX, height);

        var startingPosition = position;
        // The frame starts _startingOffset toward the centre and slides outward, e.g. on the right
        // from 22.3 to 25.3.
        startingPosition.x -= isRight ? _startingOffset : -_startingOffset;

        _frameTransform.localPosition = startingPosition;

        _frameTransform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 10, 1f);

        _frameTransform.DOLocalMove(position, 1f).SetDelay(0.1f).SetEase(Ease.InOutCirc);

        // After a two-second delay it shrinks over 0.25 seconds; Destroy takes effect at the end
        // of the frame, so the callback still runs.
        _frameTransform.DOScale(Vector3.zero, 0.25f).SetDelay(2f).OnComplete(() => { 
            Destroy(gameObject);
            callback?.Invoke();
        });

        SoundManager.PlaySound(_warningClip, 1f);
    }

    private void LateUpdate() {
        transform.position = (Vector2) LevelManager.Current.GameplayCamera.transform.position;
    }
}
