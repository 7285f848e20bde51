using UnityEngine;

/// <summary>
/// A part of a challenge target (ChallengeItem) that the ball scores on; what a hit scores depends
/// on the part (ChallengeController.OnObstacleTouched).
/// </summary>
public class Obstacle : MonoBehaviour
{
    public enum Part
    {
        Body,
        Head,
        PolePoint,
    }

    public ChallengeItem target;

    public Part part;
}
