// Stand-in for DOTween (DG.Tweening tween engine), written for this port from how the game's files call it:
// tweens and sequences that interpolate over the stand-in's frames, with delays, loops, eases,
// callbacks and Kill. The game drives them through DOTween.Sequence(), the Sequence builders, the
// settings extensions (TweenSettingsExtensions.cs) and the shortcuts (ShortcutExtensions.cs).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only a subset of DOTween's eases is defined here. DOTween also has the Sine, Quart, Quint
    /// and Elastic families, among others.
    /// </summary>
    public enum Ease
    {
        Linear, OutQuad, OutCubic, InOutCirc, InExpo, OutExpo, InBack, OutBack, InBounce, OutBounce,
        Flash, InOutFlash
    }

    public enum RotateMode
    {
        /// <summary>
        /// Fast is the only rotate mode here, while DOTween also has FastBeyond360, WorldAxisAdd
        /// and LocalAxisAdd.
        /// </summary>
        Fast
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }
    }

    // A tween's clock: "t" is the time since it was started (its delay included); one loop lasts
    // Duration; loops < 0 repeat for ever (loops restart from the start values).
    public abstract class Tween
    {
        internal object target;
        internal Sequence parent;
        internal bool active = true;
        internal bool isIndependentUpdate;
        internal bool isRelative;
        internal float delay;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal float elapsed;
        internal bool started;
        internal int completedLoops;
        internal bool isComplete;
        // Set when a target is destroyed (DOTween's safe mode) or a callback throws: the root dies.
        internal bool doomed;

        internal abstract float Duration { get; }
        internal abstract void Startup();
        internal abstract void GotoLoopPosition(float position);
        // Puts back the values of the loop's start, without callbacks.
        internal abstract void RewindLoop();

        internal Tween Root
        {
            get { return parent == null ? this : parent.Root; }
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + Duration * loops; }
        }

        internal bool TargetLost
        {
            get
            {
                var obj = target as UnityEngine.Object;
                return !ReferenceEquals(obj, null) && obj == null;
            }
        }

        internal void Render(float t)
        {
            if (!active || isComplete || Root.doomed)
                return;
            if (TargetLost)
            {
                Root.doomed = true;
                return;
            }
            if (t < delay)
                return;
            if (!started)
            {
                started = true;
                Startup();
                if (Root.doomed)
                    return;
            }
            float d = Duration;
            float lt = t - delay;
            if (d <= 0f)
            {
                GotoLoopPosition(0f);
                completedLoops = loops < 0 ? 1 : loops;
                Finish();
                return;
            }
            while (active && !Root.doomed)
            {
                float loopEnd = (completedLoops + 1) * d;
                if (lt < loopEnd)
                {
                    GotoLoopPosition(lt - completedLoops * d);
                    return;
                }
                GotoLoopPosition(d);
                if (!active || Root.doomed)
                    return;
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Finish();
                    return;
                }
                RewindLoop();
            }
        }

        void Finish()
        {
            if (Root.doomed)
                return;
            isComplete = true;
            Invoke(onComplete);
        }

        // Back to the start values for a sequence's next loop; the captured start values stay.
        internal void Rewind()
        {
            if (!started)
                return;
            completedLoops = 0;
            isComplete = false;
            RewindLoop();
        }

        internal void Invoke(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("DOTween callback error: " + e);
                Root.doomed = true;
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal float duration;

        internal override float Duration
        {
            get { return duration; }
        }
    }

    // Interpolates one value from its start (read when the tween starts) to its end.
    internal class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        readonly Func<T, T, T> prepareEnd;
        readonly T endValue;
        T start;
        T end;

        public ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> prepareEnd)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            this.prepareEnd = prepareEnd;
        }

        internal override void Startup()
        {
            start = getter();
            end = isRelative && add != null ? add(start, endValue) : endValue;
            if (prepareEnd != null)
                end = prepareEnd(start, end);
        }

        internal override void RewindLoop()
        {
            if (!TargetLost)
                setter(start);
        }

        internal override void GotoLoopPosition(float position)
        {
            float p = duration <= 0f ? 1f : position / duration;
            setter(lerp(start, end, Easing.Evaluate(ease, p)));
        }
    }

    public class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float duration;
        float lastTweenAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float Duration
        {
            get { return duration; }
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        // Join runs the tween alongside the previously added one.
        public Sequence Join(Tween t)
        {
            return Insert(lastTweenAt, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null)
                return this;
            TweenManager.Nest(t, this);
            items.Add(new Item { at = atPosition, tween = t });
            lastTweenAt = atPosition;
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(duration, callback);
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Startup() { }

        /// <summary>
        /// The sequence's own ease is never read here: each position goes to the items unchanged.
        /// DOTween, by contrast, eases a whole sequence's timeline when SetEase is called on it.
        /// </summary>
        internal override void GotoLoopPosition(float position)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (!active || Root.doomed)
                    return;
                var item = items[i];
                if (position < item.at)
                    continue;
                if (item.callback != null)
                {
                    if (!item.fired)
                    {
                        item.fired = true;
                        Invoke(item.callback);
                    }
                }
                else
                {
                    item.tween.Render(position - item.at);
                }
            }
        }

        internal override void RewindLoop()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].fired = false;
                if (items[i].tween != null)
                    items[i].tween.Rewind();
            }
        }
    }

    internal static class Easing
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
                return 0f;
            if (t >= 1f)
                return 1f;
            switch (ease)
            {
                case Ease.Linear:
                case Ease.Flash: // flash eases are approximated by plain curves here
                    return t;
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.InOutFlash:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutCubic:
                    return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f
                        : ((float)Math.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
                case Ease.InExpo:
                    return (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack:
                    return (Overshoot + 1f) * t * t * t - Overshoot * t * t;
                case Ease.OutBack:
                    float u = t - 1f;
                    return 1f + (Overshoot + 1f) * u * u * u + Overshoot * u * u;
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                default:
                    return t;
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d)
                return n * t * t;
            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
