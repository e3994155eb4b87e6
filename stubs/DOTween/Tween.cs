// Stands in for DOTween (namespace DG.Tweening): a small tween engine written from the game's calls.
// Tween, Tweener and Sequence; tweens play from the next engine update, on scaled time unless
// SetUpdate(true), and are advanced by DOTween's manager (see DOTween.cs).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // OutQuad is the default ease of a tweener; a sequence runs Linear.
    public enum Ease { Linear, OutQuad, InOutCirc, OutCirc }

    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool inSequence;
        internal float elapsed;

        // Length without the delay.
        internal abstract float Duration { get; }

        // Moves the tween to 'time' seconds after its start (delay included); true once at its end.
        internal abstract bool Goto(float time);

        internal void Complete()
        {
            killed = true;
            DOTween.Invoke(onComplete);
        }
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Action<float>> startup;
        Action<float> apply;

        // startup reads the start value (when the delay is over) and returns the setter of an eased 0..1 fraction.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration > 0 ? duration : 0;
            this.startup = startup;
        }

        internal override float Duration => duration;

        internal override bool Goto(float time)
        {
            if (target is object && target == null)
            {
                // The target was destroyed: the tween dies with it.
                killed = true;
                return false;
            }
            if (time < delay)
                return false;
            if (apply == null)
                apply = startup();
            float t = duration > 0 ? Math.Min(1f, (time - delay) / duration) : 1f;
            apply(DOTween.Evaluate(ease, t));
            return t >= 1f;
        }
    }

    public class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        float duration;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float Duration => duration;

        public Sequence Append(Tween t)
        {
            t.inSequence = true;
            items.Add(new Item { at = duration, tween = t });
            duration += t.delay + t.Duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, callback = callback });
            return this;
        }

        internal override bool Goto(float time)
        {
            if (time < delay)
                return false;
            float p = time - delay;
            if (duration > 0 && p < duration)
                p = duration * DOTween.Evaluate(ease, p / duration);
            // Items are in time order; a callback may kill this sequence, which stops it at once.
            for (int i = 0; i < items.Count && !killed; i++)
            {
                var item = items[i];
                if (item.done)
                    continue;
                if (p < item.at)
                    break;
                if (item.tween == null)
                {
                    item.done = true;
                    DOTween.Invoke(item.callback);
                }
                else if (item.tween.killed)
                    item.done = true;
                else if (item.tween.Goto(p - item.at))
                {
                    item.done = true;
                    item.tween.Complete();
                }
            }
            return !killed && p >= duration;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Tweens play from creation and nothing here pauses them, so Play has nothing left to start.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        // An extension, so a null tween is simply ignored.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed)
                return;
            if (complete)
            {
                t.Goto(float.MaxValue);
                if (!t.killed)
                    t.Complete();
            }
            t.killed = true;
        }
    }
}
