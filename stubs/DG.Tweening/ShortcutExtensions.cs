// Stand-in for DOTween (DG.Tweening tween engine), written for this port: the DO... shortcuts the game
// calls on Transform, RectTransform, Graphic (Image/Text), SpriteRenderer and CanvasGroup. Each makes a
// tween on that component that reads its start value when it starts and plays at once.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly Func<float, float, float, float> LerpFloat = (a, b, t) => a + (b - a) * t;
        static readonly Func<float, float, float> AddFloat = (a, b) => a + b;
        static readonly Func<Vector3, Vector3, float, Vector3> LerpVector3 = Vector3.LerpUnclamped;
        static readonly Func<Vector3, Vector3, Vector3> AddVector3 = (a, b) => a + b;

        // RotateMode.Fast: each axis turns the short way round to the end angle.
        static readonly Func<Vector3, Vector3, Vector3> ShortestAngles = (s, e) =>
            new Vector3(s.x + DeltaAngle(s.x, e.x), s.y + DeltaAngle(s.y, e.y), s.z + DeltaAngle(s.z, e.z));

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
                d -= 360f;
            else if (d <= -180f)
                d += 360f;
            return d;
        }

        static Tweener Make<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> prepareEnd = null)
        {
            var t = new ValueTweener<T>(target, getter, setter, end, duration, lerp, add, prepareEnd);
            TweenManager.Add(t);
            return t;
        }

        static Tweener MakeFloat(UnityEngine.Object target, Func<float> getter, Action<float> setter, float end, float duration,
            bool snapping = false)
        {
            Action<float> set = snapping ? (v => setter((float)Math.Round(v))) : setter;
            return Make(target, getter, set, end, duration, LerpFloat, AddFloat);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, LerpVector3, AddVector3);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.localScale.y,
                v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v, endValue, duration, LerpVector3, AddVector3);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.position.x,
                v => { var p = target.position; p.x = v; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.position.y,
                v => { var p = target.position; p.y = v; target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.localPosition.x,
                v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.localPosition.y,
                v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration);
        }

        /// <summary>
        /// The mode argument is ignored, and every rotation takes each axis the short way. In
        /// DOTween the mode chooses the path, and FastBeyond360, for example, lets a turn go past
        /// 360 degrees.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration,
                LerpVector3, AddVector3, ShortestAngles);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                LerpVector3, AddVector3, ShortestAngles);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return MakeFloat(target, () => target.anchoredPosition.x,
                v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return MakeFloat(target, () => target.anchoredPosition.y,
                v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration, snapping);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.color.a,
                v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.color.a,
                v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return MakeFloat(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }
    }
}
