/*
 * Copies the tracked transform's x and y, plus the offsets, onto this object for each enabled
 * axis; z and disabled axes stay unchanged. Following runs from StartFollowing until StopFollowing
 * or until the tracked object is destroyed.
 */
using UnityEngine;

public class FollowBall : MonoBehaviour
{
    private bool isFollowing;
    private Transform player;
    private float offsetX;
    private float offsetY;
    private bool isMoveX = true;
    private bool isMoveY = true;

    /// <summary>
    /// LateUpdate runs after all Update calls, so any movement made there this frame is already
    /// applied.
    /// </summary>
    void LateUpdate()
    {
        if (!isFollowing || player == null)
            return;

        var playerPosition = player.transform.position;

        var position = transform.position;
        if (isMoveX)
            position.x = playerPosition.x + offsetX;
        if (isMoveY)
            position.y = playerPosition.y + offsetY;

        transform.position = position;
    }

    public void StartFollowing(Transform ball)
    {
        player = ball;
        isFollowing = true;
    }

    public void StopFollowing()
    {
        isFollowing = false;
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
}
