using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Delayed callbacks run by a coroutine on their owner, so they die with it; scaled or real time.
/// </summary>
public static class Timer
{
    public static Coroutine Schedule(float delay, Action action, MonoBehaviour owner)
    {
        return owner.StartCoroutine(Run(new WaitForSeconds(delay), action));
    }

    public static Coroutine ScheduleRealtime(float delay, Action action, MonoBehaviour owner)
    {
        return owner.StartCoroutine(Run(new WaitForSecondsRealtime(delay), action));
    }

    private static IEnumerator Run(object wait, Action action)
    {
        yield return wait;
        action();
    }
}
