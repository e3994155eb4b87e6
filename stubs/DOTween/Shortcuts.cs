// Stands in for DOTween's shortcut extensions (core, UI module, audio module and the TextMeshPro
// module) that the game calls: each makes a tweener on its target, which dies with the target.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random shakeRandom = new System.Random();

        // Kills the running tweens made on this target (not those inside sequences); returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        // snapping (rounding to whole units) is never asked for and not done.
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () =>
            {
                Vector3 a = target.position;
                return e => target.position = Vector3.Lerp(a, endValue, e);
            });
        }

        /// <summary>
        /// snapping is ignored here, as it is in DOMove, DOLocalMove and DOLocalMoveY. In DOTween,
        /// a true value makes the tween snap its values to whole numbers.
        /// </summary>
        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () =>
            {
                float a = target.position.z;
                return e =>
                {
                    Vector3 p = target.position;
                    p.z = a + (endValue - a) * e;
                    target.position = p;
                };
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () =>
            {
                Vector3 a = target.localPosition;
                return e => target.localPosition = Vector3.Lerp(a, endValue, e);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(target, duration, () =>
            {
                float a = target.localPosition.y;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    p.y = a + (endValue - a) * e;
                    target.localPosition = p;
                };
            });
        }

        // Fast: the shortest way round to the end rotation.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // mode is ignored, so every rotation takes the shortest way from the start rotation.
            // In DOTween, FastBeyond360 can turn past 360 degrees, and WorldAxisAdd and
            // LocalAxisAdd add endValue to the current rotation.
            return DOTween.Make(target, duration, () =>
            {
                Quaternion a = target.rotation;
                Quaternion b = Quaternion.Euler(endValue);
                return e => target.rotation = Slerp(a, b, e);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                Vector3 a = target.localScale;
                return e => target.localScale = Vector3.Lerp(a, endValue, e);
            });
        }

        // Swings the scale by punch and back, fading out; elasticity scales the swings to the other side.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            int swings = Math.Max(2, (int)(vibrato * duration));
            return DOTween.Make(target, duration, () =>
            {
                Vector3 a = target.localScale;
                return e =>
                {
                    float s = (float)Math.Sin(e * swings * Math.PI) * (1 - e);
                    if (s < 0)
                        s *= elasticity;
                    target.localScale = a + punch * s;
                };
            });
        }

        // Jitters the position up to strength on each axis (fading out if asked) and ends where it began.
        // vibrato and randomness only shape DOTween's shake pattern; here each frame takes a random offset.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // snapping is ignored here too. In DOTween, a true value rounds the shaken position to
            // whole units.
            return DOTween.Make(target, duration, () =>
            {
                Vector3 a = target.position;
                return e =>
                {
                    float k = e >= 1 ? 0 : fadeOut ? 1 - e : 1;
                    target.position = a + new Vector3(strength.x * Jitter(), strength.y * Jitter(), strength.z * Jitter()) * k;
                };
            });
        }

        static float Jitter()
        {
            return (float)(shakeRandom.NextDouble() * 2 - 1);
        }

        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float wa = 1 - t, wb = t;
            if (dot < 0.9995f)
            {
                double angle = Math.Acos(dot), sin = Math.Sin(angle);
                wa = (float)(Math.Sin((1 - t) * angle) / sin);
                wb = (float)(Math.Sin(t * angle) / sin);
            }
            float x = a.x * wa + b.x * wb, y = a.y * wa + b.y * wb, z = a.z * wa + b.z * wb, w = a.w * wa + b.w * wb;
            float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion(x / n, y / n, z / n, w / n);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                float a = target.alpha;
                return e => target.alpha = a + (endValue - a) * e;
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                float a = target.color.a;
                return e =>
                {
                    Color c = target.color;
                    c.a = a + (endValue - a) * e;
                    target.color = c;
                };
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                Color a = target.color;
                return e => target.color = Color.Lerp(a, endValue, e);
            });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                float a = target.fillAmount;
                return e => target.fillAmount = a + (endValue - a) * e;
            });
        }
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                float a = target.volume;
                return e => target.volume = a + (endValue - a) * e;
            });
        }
    }

    // DOTween Pro's TextMeshPro shortcut.
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return DOTween.Make(target, duration, () =>
            {
                float a = target.color.a;
                return e =>
                {
                    Color c = target.color;
                    c.a = a + (endValue - a) * e;
                    target.color = c;
                };
            });
        }
    }
}
