using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public static class PixelArtUtils
{
    private static readonly Color FlashColour = Color.red;

    /// <summary>
    /// Each flashing sprite's own colour, so a flash over a flash still returns to it.
    /// </summary>
    private static readonly Dictionary<SpriteRenderer, Color> s_ownColours = new Dictionary<SpriteRenderer, Color>();

    /// <summary>
    /// Tints the sprite towards the flash colour by strength (0 to 1), holds it for holdSeconds,
    /// then tweens back to the sprite's own colour over fadeSeconds, all on scaled time.
    /// </summary>
    public static void FlashSprite(SpriteRenderer renderer, float strength, float holdSeconds, float fadeSeconds)
    {
        if (!s_ownColours.TryGetValue(renderer, out Color ownColour))
        {
            ownColour = renderer.color;
            s_ownColours[renderer] = ownColour;
        }

        renderer.DOKill();
        renderer.color = Color.Lerp(ownColour, FlashColour, strength);
        renderer.DOColor(ownColour, fadeSeconds).SetDelay(holdSeconds).OnComplete(() => s_ownColours.Remove(renderer));
    }
}
