/*
 * Colours a card's inner and outer images and fades a drop shadow in or out. Populate sets both
 * colours and clears the shadow, so a later ShowShadow call is what makes the shadow visible. The
 * inner image and the shadow are optional; the outer image is used without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CardComponent : MonoBehaviour
{
    // ============================================
    // INSPECTOR FIELDS
    // ============================================

    public Image _innerImage;

    public Image _outerImage;

    public Image _shadow;

    // ============================================
    // METHOD: Populate
    // ============================================

    public void Populate(Color inner, Color outer)
    {
        if (_innerImage != null)
        {
            _innerImage.color = inner;
        }

        _outerImage.color = outer;

        if (_shadow != null)
        {
            // The shadow becomes fully transparent here; ShowShadow fades its alpha back to 1.
            _shadow.color = Color.clear;
        }
    }

    // ============================================
    // METHOD: ShowShadow
    // ============================================

    public void ShowShadow(bool instant)
    {
        if (_shadow == null)
        {
            return;
        }

        // Killing any running shadow tween stops an older fade from overwriting this one or the
        // clear in HideShadow.
        _shadow.DOKill();
        // With instant the duration is 0. SetUpdate(true) keeps the fade on unscaled time.
        _shadow.DOFade(1.0f, instant ? 0.0f : 0.1f).SetUpdate(true);
    }

    // ============================================
    // METHOD: HideShadow
    // ============================================

    public void HideShadow()
    {
        if (_shadow == null)
        {
            return;
        }

        _shadow.DOKill();
        _shadow.color = Color.clear;
    }

    // ============================================
    // METHOD: SetShadowParent
    // ============================================

    public void SetShadowParent(Transform shadowParent)
    {
        if (_shadow == null)
        {
            return;
        }

        // Moves only the shadow's transform; the card itself keeps its parent.
        _shadow.transform.SetParent(shadowParent);
    }
}
