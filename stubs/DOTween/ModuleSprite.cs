// Stands in for DOTween's Sprite module: the SpriteRenderer colour tween (PixelArtUtils.FlashSprite).
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                Color a = target.color;
                return e => target.color = Color.Lerp(a, endValue, e);
            });
        }
    }
}
