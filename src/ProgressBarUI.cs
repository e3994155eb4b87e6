/*
 * Shows a value and its latest change with two stacked fill images. On a drop, the lower image
 * jumps to the new value while the upper one tweens down over 0.25 s in the negative colour. On a
 * rise, the upper image jumps and the lower tweens up, with the positive colour. Instant mode sets
 * both with no tween, and an unchanged value does nothing. Tweens ignore Time.timeScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarUI : MonoBehaviour
{
    [SerializeField]
    private Image _lowestValue;

    [SerializeField]
    private Image _highestValue;

    [SerializeField]
    private Color _fillNegative;

    [SerializeField]
    private Color _fillPositive;

    public void SetHealthBar(float t, bool instant)
    {
        if (instant)
        {
            _lowestValue.fillAmount = t;
            _highestValue.fillAmount = t;
        }
        else if (t < _lowestValue.fillAmount)
        {
            // Killing earlier tweens first stops an older animation from overriding the new
            // target.
            _lowestValue.DOKill();
            _lowestValue.fillAmount = t;
            _highestValue.DOKill();
            _highestValue.DOFillAmount(t, 0.25f).SetUpdate(isIndependentUpdate: true);
            _highestValue.color = _fillNegative;
        }
        else if (t > _lowestValue.fillAmount)
        {
            _highestValue.DOKill();
            _highestValue.fillAmount = t;
            _lowestValue.DOKill();
            _lowestValue.DOFillAmount(t, 0.25f).SetUpdate(isIndependentUpdate: true);
            _highestValue.color = _fillPositive;
        }
    }
}
