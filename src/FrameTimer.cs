/*
 * Turns frame deltas into fixed-length ticks. While running, elapsed time accumulates, and each
 * whole frameTime in it fires onFrameUpdated; onTimeUpdated then gets the raw delta. Play resets
 * the leftover time, and Pause and Resume freeze and unfreeze it. SetAliveTo(false) halts ticking
 * without changing the running state. Subclasses may override Advance and both notifiers.
 */
using System;
using UnityEngine;

public class FrameTimer : MonoBehaviour
{
    private const float MinFrameTime = 0.01f;
    
    [NonSerialized]
    public Action<float> onFrameUpdated;
    [NonSerialized]
    public Action<float, float> onTimeUpdated;

    [SerializeField]
    protected bool isRunning;
    [SerializeField]
    protected bool isPaused;

    protected float elapsedTime;
    [SerializeField]
    protected float frameTime = 1f;
    protected bool isAlive = true;
    
    public bool IsRunning
    {
        get { return isRunning; }
    }
    public bool IsPaused
    {
        get { return isPaused; }
    }
    
    public float FrameTime
    {
        get { return frameTime; }
    }
    
    /// <summary>
    /// Dropping the callbacks on destroy releases the references held to listeners.
    /// </summary>
    protected virtual void OnDestroy()
    {
        onTimeUpdated = null;
        onFrameUpdated = null;
    }

    public void ChangeFrameTime(float frameTime)
    {
        this.frameTime = frameTime;
    }
    
    public void Play()
    {
        elapsedTime = 0;
        isRunning = true;
        isPaused = false;
    }

    public void Stop()
    {
        isRunning = false;
        isPaused = false;
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }
    
    public void SetAliveTo(bool isAlive)
    {
        this.isAlive = isAlive;
    }

    protected void Update()
    {
        Advance(Time.deltaTime);
    }

    protected virtual void Advance(float deltaTime)
    {
        if (!isAlive || !isRunning || isPaused || deltaTime <= 0)
            return;

        elapsedTime += deltaTime;
        float ft = Mathf.Max(MinFrameTime, frameTime);
        // With frameTime 0.25, a 0.6 s delta fires two ticks and keeps 0.1 s for the next call.
        // The 0.01 floor stops a zero or negative frameTime from looping forever.
        while (elapsedTime >= ft)
        {
            elapsedTime -= ft;
            OnFrameUpdated();
        }

        OnTimeUpdated(deltaTime);
    }

    protected virtual void OnFrameUpdated()
    {
        if(onFrameUpdated != null)
            onFrameUpdated(frameTime);
    }
    
    protected virtual void OnTimeUpdated(float deltaTime)
    {
        if(onTimeUpdated != null)
            onTimeUpdated(deltaTime, frameTime);
    }
}
