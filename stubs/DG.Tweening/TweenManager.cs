// Stand-in for DOTween (DG.Tweening tween engine), written for this port: the list of running tweens
// and the hidden "[DOTween]" runner object (DontDestroyOnLoad) that advances them every frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        // The runner is made on first use and again when it has been destroyed (a host reboot);
        // tweens left from before such a reboot are dropped.
        static void EnsureRunner()
        {
            if (runner != null)
                return;
            if (!ReferenceEquals(runner, null))
                tweens.Clear();
            var go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<TweenRunner>();
        }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }

        // A tween put into a sequence is driven by it from then on; it cannot loop for ever there.
        internal static void Nest(Tween t, Sequence parent)
        {
            tweens.Remove(t);
            t.parent = parent;
            if (t.loops < 0)
                t.loops = 1;
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null)
                    continue;
                t.elapsed += t.isIndependentUpdate ? unscaledDeltaTime : deltaTime;
                t.Render(t.elapsed);
                if (t.doomed || t.isComplete)
                    Kill(t, false);
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (!t.active)
                return;
            if (complete && !t.doomed && !t.isComplete)
            {
                float end = t.loops < 0 ? t.delay + t.Duration * (t.completedLoops + 1) : t.FullDuration;
                t.Render(end);
            }
            t.active = false;
            t.Invoke(t.onKill);
        }
    }
}
