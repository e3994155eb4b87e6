// Stands in for DOTween's DOTween class and its tween manager: creates tweens and advances them once
// a frame through UnityEngine.Engine.TweenUpdate (scaled and unscaled frame time).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly Action<float, float> update = Update;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(null, duration, () =>
            {
                float a = getter();
                return e => setter(a + (endValue - a) * e);
            }));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new Tweener(null, duration, () =>
            {
                int a = getter();
                return e => setter((int)Math.Round(a + (endValue - a) * (double)e));
            }));
        }

        // The tween list grows as needed, so capacities change nothing here.
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        internal static Tweener Make(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            return Add(new Tweener(target, duration, startup));
        }

        internal static T Add<T>(T t) where T : Tween
        {
            // Engine.Reset() clears the hook; tweens made before the reset are dropped when it is set again.
            if (Engine.TweenUpdate != update)
            {
                tweens.Clear();
                Engine.TweenUpdate = update;
            }
            tweens.Add(t);
            return t;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.killed && !t.inSequence && t.target is object && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        // Runs once a frame after LateUpdate. Tweens made during it start on the next frame.
        static void Update(float scaledDelta, float unscaledDelta)
        {
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                var t = tweens[i];
                if (t.killed || t.inSequence)
                    continue;
                t.elapsed += t.isIndependentUpdate ? unscaledDelta : scaledDelta;
                bool done;
                try
                {
                    done = t.Goto(t.elapsed);
                }
                catch (Exception e)
                {
                    Debug.LogError("Tween killed after an error: " + e);
                    t.killed = true;
                    continue;
                }
                if (done && !t.killed)
                    t.Complete();
            }
            tweens.RemoveAll(t => t.killed || t.inSequence);
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError("Error in a tween callback: " + e);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2
                        : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
                // Any ease not listed above falls back to OutQuad's curve here, which is DOTween's
                // default ease. DOTween instead gives each Ease value its own curve, so eases such
                // as InQuad or OutBack play as OutQuad in this stub.
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }
}
