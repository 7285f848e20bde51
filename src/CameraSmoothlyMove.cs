/*
 * After a fixed 0.6 second delay, slides this object's x and y from a start object's position
 * toward an end object's position plus an offset, then calls the stop callback. StartMoving snaps
 * to the start and resets both timers. Update first waits out the delay, then steps with
 * MoveTowards. The axis flags are read by StartMoving, so set them before calling it.
 */
using System;
using UnityEngine;

public class CameraSmoothlyMove : MonoBehaviour
{
    private bool isStarting;
    private Vector3 from;
    private Vector3 to;
    private float timeTotal;
    private float delayTotal;
    private float offsetX;
    private float offsetY;

    private float speed = 1;
    private float delay = 0.6f;
    private bool isMoveX = true;
    private bool isMoveY = true;

    private Action OnStop;

    // Update is called once per frame
    void Update()
    {
        if (!isStarting)
            return;

        //Delay first && then move
        if (delayTotal < delay)
        {
            delayTotal += Time.deltaTime;
            return;
        }

        timeTotal += Time.deltaTime;

        Vector3 toPosition = transform.position;
        if (isMoveX)
            toPosition.x = to.x + offsetX;
        if (isMoveY)
            toPosition.y = to.y + offsetY;
        // z is copied, but SetPosition writes only x and y, so the object's z never changes.
        toPosition.z = to.z;

        // The step is speed times total moving time, so the motion speeds up. With speed 1 the
        // step is 0.1 after 0.1 s and 0.5 after 0.5 s.
        var markerPosition = Vector3.MoveTowards(transform.position, toPosition, speed * timeTotal);

        SetPosition(markerPosition);

        if (IsPositionEquals(toPosition))
        {
            StopMoving();
        }
    }

    public void StartMoving(GameObject from, GameObject to, float speed, Action actionStop)
    {
        this.from = from.transform.position;
        this.to = to.transform.position;
        var markerPosition = transform.position;
        if (isMoveX) markerPosition.x = this.from.x;
        if (isMoveY) markerPosition.y = this.from.y;
        markerPosition.z = this.from.z;

        SetPosition(markerPosition);
        OnStop = actionStop;
        this.speed = speed;
        delayTotal = 0;
        timeTotal = 0;
        isStarting = true;
    }

    public void SetIsMoveX(bool isMoveX)
    {
        this.isMoveX = isMoveX;
    }

    public void SetIsMoveY(bool isMoveY)
    {
        this.isMoveY = isMoveY;
    }

    public void SetMoveOffset(float x, float y)
    {
        offsetX = x;
        offsetY = y;
    }

    /// <summary>
    /// The flag is cleared before the callback runs, so the callback can call StartMoving again.
    /// </summary>
    public void StopMoving()
    {
        isStarting = false;
        if (OnStop != null)
            OnStop();
    }

    public bool IsMoving()
    {
        return isStarting;
    }

    private void SetPosition(Vector3 markerPosition)
    {
        var position = transform.position;
        position.x = markerPosition.x;
        position.y = markerPosition.y;
        transform.position = position;
    }

    /// <summary>
    /// With x movement on, both x and y must be within 0.01 of the target. With it off, only y is
    /// checked.
    /// </summary>
    private bool IsPositionEquals(Vector3 targetPosition)
    {
        var sub = transform.position - targetPosition;

        if (isMoveX)
            return Math.Abs(sub.x) <= 0.01f && Math.Abs(sub.y) <= 0.01f;
        else
            return Math.Abs(sub.y) <= 0.01f;
    }
}
