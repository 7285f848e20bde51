// Stand-in for DOTween (DG.Tweening tween engine), written for this port: the chained settings and
// controls the game calls on tweens and sequences.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        // -1 loops for ever; each loop restarts from the start values.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
            if (t.parent != null && t.loops < 0)
                t.loops = 1;
            return t;
        }

        // true: the tween runs on unscaled time (it keeps going while Time.timeScale is 0).
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        // The end value is taken as an offset from the start value.
        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.isRelative = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        // Tweens play as soon as they are made and nothing here pauses them, so Play has nothing to do.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        // Tolerates null (the game kills tweens it may never have made). complete: jump to the end
        // first, running OnComplete. A tween inside a sequence just drops out of it.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
                return;
            if (t.parent != null)
            {
                t.active = false;
                return;
            }
            TweenManager.Kill(t, complete);
        }
    }
}
